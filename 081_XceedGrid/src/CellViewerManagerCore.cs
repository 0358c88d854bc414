/*
 * Picks the default cell viewer for a column's data type, either as a ready CellViewerManager or
 * as the System.Type of one. SupportsCellViewerManager decides whether viewer managers apply at
 * all. The creating methods first unwrap Nullable types. Every method returns null for a type that
 * has no default, so callers must handle a null result. NullType is the key that
 * CellViewerManagerDictionary stores in place of a null type.
 */
using System;


namespace Xceed.Grid
{
  internal class CellViewerManagerCore
  {
    /// <summary>
    /// A non-null grid's own flag decides; only when no grid is given does the Licenser setting
    /// apply.
    /// </summary>
    internal static bool SupportsCellViewerManager( GridControl gridControl )
    {
      if( gridControl != null )
        return gridControl.AllowCellViewerManager;

      return Licenser.AllowCellViewerManager;
    }

    #region type declaration
    internal static readonly System.Type NullType = typeof( NullClass );
    internal static readonly System.Type ImageType = typeof( System.Drawing.Image );
    internal static readonly System.Type ByteArrayType = typeof( System.Byte[] );
    internal static readonly System.Type GridImageBoxType = typeof( Editors.GridImageBox );
    internal static readonly System.Type GridCheckBoxType = typeof( Editors.GridCheckBox );
    internal static readonly System.Type GridDateTimePickerType = typeof( Editors.GridDateTimePicker );

    /// <summary>
    /// Only its Type is used, as the dictionary key that stands for a null type, because a
    /// Hashtable cannot hold a null key.
    /// </summary>
    internal class NullClass //Used to find the default editormanager
    { }

    #endregion type declaration

    #region Default Manager Declaration

    /// <summary>
    /// Wraps an editor control: GridCheckBox for Boolean, GridImageBox for any Image-derived type,
    /// and null otherwise. For example, typeof(bool?) unwraps to Boolean and yields the check box,
    /// while typeof(string) yields null.
    /// </summary>
    internal static Viewers.CellViewerManager CreateDefaultICellViewerManager( System.Type type )
    {
      Viewers.CellViewerManager defaultViewerManager = null;

      System.Type underlyingType = null;
      // Nullable.GetUnderlyingType returns null for a type that is not Nullable, so the type is
      // kept as given. A null type reaches the checks unchanged and matches none of them.
      if( type != null )
        underlyingType = System.Nullable.GetUnderlyingType( type );

      if( underlyingType != null )
        type = underlyingType;

      if( type == Utils.SystemTypes.BooleanType )
      {
        Editors.GridCheckBox editor = new Editors.GridCheckBox();
        editor.BindingContext = new System.Windows.Forms.BindingContext();
        defaultViewerManager = new Viewers.CellViewerManager( editor );
      }
      else if( ImageType.IsAssignableFrom( type ) )
      {
        Editors.GridImageBox editor = new Editors.GridImageBox();
        defaultViewerManager = new Viewers.CellViewerManager( editor );
      }

      return defaultViewerManager;
    }

    internal static Viewers.CellViewerManager CreateDefaultCellViewerManager( System.Type type, GridControl gridControl )
    {
      Viewers.CellViewerManager defaultViewManager = null;

      System.Type underlyingType = null;
      if( type != null )
        underlyingType = System.Nullable.GetUnderlyingType( type );

      if( underlyingType != null )
        type = underlyingType;

      // Checks run in order: Boolean, DateTime, eleven numeric types, then Image-derived types and
      // byte[]. The first match wins, and any other type, such as string or char, returns null.
      if( type == Utils.SystemTypes.BooleanType )
        defaultViewManager = new Viewers.CheckBoxViewer();
      else if( type == Utils.SystemTypes.DateTimeType )
        defaultViewManager = new Viewers.DateViewer();
      else if(
        ( type == Utils.SystemTypes.ByteType ) ||
        ( type == Utils.SystemTypes.DecimalType ) ||
        ( type == Utils.SystemTypes.DoubleType ) ||
        ( type == Utils.SystemTypes.Int16Type ) ||
        ( type == Utils.SystemTypes.Int32Type ) ||
        ( type == Utils.SystemTypes.Int64Type ) ||
        ( type == Utils.SystemTypes.SByteType ) ||
        ( type == Utils.SystemTypes.SingleType ) ||
        ( type == Utils.SystemTypes.UInt16Type ) ||
        ( type == Utils.SystemTypes.UInt32Type ) ||
        ( type == Utils.SystemTypes.UInt64Type ) )
      {
        defaultViewManager = new Viewers.NumericViewer();
      }
      else if(
        ( ImageType.IsAssignableFrom( type ) ) ||
        ( type == ByteArrayType ) )
      {
        // For example, a Bitmap column or a byte[] column gets an ImageViewer, and decimal?
        // unwraps to decimal and gets a NumericViewer above.
        defaultViewManager = new Viewers.ImageViewer();
      }

      return defaultViewManager;
    }

    /// <summary>
    /// Type-only counterpart of CreateDefaultICellViewerManager, but it does not unwrap Nullable,
    /// so typeof(bool?) gives null here while the creating method gives a check box.
    /// </summary>
    internal static System.Type GetDefaultIViewerManagerType( System.Type type )
    {
      System.Type defaultICellViewerManagerType = null;

      if( type == Utils.SystemTypes.BooleanType )
      {
        defaultICellViewerManagerType = GridCheckBoxType;
      }
      else if( ImageType.IsAssignableFrom( type ) )
      {
        defaultICellViewerManagerType = GridImageBoxType;
      }

      return defaultICellViewerManagerType;
    }

    /// <summary>
    /// Same order of checks as CreateDefaultCellViewerManager, returning the viewer's type. It also
    /// skips Nullable unwrapping, so a column typed int? returns null.
    /// </summary>
    internal static System.Type GetDefaultViewerManagerType( System.Type type )
    {
      System.Type defaultViewerManagerType = null;

      if( type == Utils.SystemTypes.BooleanType )
        defaultViewerManagerType = Viewers.CheckBoxViewer.CheckBoxViewerType;
      else if( type == Utils.SystemTypes.DateTimeType )
        defaultViewerManagerType = Viewers.DateViewer.DateViewerType;
      else if(
        ( type == Utils.SystemTypes.ByteType ) ||
        ( type == Utils.SystemTypes.DecimalType ) ||
        ( type == Utils.SystemTypes.DoubleType ) ||
        ( type == Utils.SystemTypes.Int16Type ) ||
        ( type == Utils.SystemTypes.Int32Type ) ||
        ( type == Utils.SystemTypes.Int64Type ) ||
        ( type == Utils.SystemTypes.SByteType ) ||
        ( type == Utils.SystemTypes.SingleType ) ||
        ( type == Utils.SystemTypes.UInt16Type ) ||
        ( type == Utils.SystemTypes.UInt32Type ) ||
        ( type == Utils.SystemTypes.UInt64Type ) )
      {
        defaultViewerManagerType = Viewers.NumericViewer.NumericViewerType;
      }
      else if(
        ( ImageType.IsAssignableFrom( type ) ) ||
        ( type == ByteArrayType ) )
      {
        defaultViewerManagerType = Viewers.ImageViewer.ImageViewerType;
      }

      return defaultViewerManagerType;
    }
    #endregion Default Manager Declaration
  }
}
