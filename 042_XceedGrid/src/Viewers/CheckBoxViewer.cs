/*
 * Shows a grid cell's value as a themed 13×13 check box image, or copies it into a hosted check
 * box control when one is supplied. GetImageCore, SetControlValueCore and SetControlAppearanceCore
 * are the overrides the viewer base calls. The first two both turn the cell value into a
 * CheckState through the overridable GetCheckState, so the painted image and the control agree.
 * Rendered bitmaps go into a static table shared by every instance and keyed by theme and check
 * state. The image layout properties are hidden from the designer and property grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid.Editors;
using Xceed.UI;
using Margins = Xceed.UI.Margins;

namespace Xceed.Grid.Viewers
{
  public class CheckBoxViewer : CellViewerManager
  {
    /// <summary>
    /// Key for the shared bitmap cache. Two keys are equal only when both the theme reference and
    /// the check state match, so the table holds at most one bitmap per theme and state.
    /// </summary>
    private struct CachedCheckBoxKey
    {
      public Theme Theme;
      public CheckState CheckState;

      public CachedCheckBoxKey( Theme theme, CheckState checkState )
      {
        this.Theme = theme;
        this.CheckState = checkState;
      }

      /// <summary>
      /// The cast binds before the shift and the shift before XOR, so the state goes into the high
      /// half. For example, Checked (1) XORs the theme hash with 65536, and Indeterminate (2) XORs
      /// it with 131072.
      /// </summary>
      public override int GetHashCode()
      {
        return ( this.Theme.GetHashCode() ^ ( int )this.CheckState << 16 );
      }

      public override bool Equals( object obj )
      {
        if( ! ( obj is CheckBoxViewer.CachedCheckBoxKey ) )
          return false;

        CheckBoxViewer.CachedCheckBoxKey key = ( CheckBoxViewer.CachedCheckBoxKey )obj;

        if( this.Theme != key.Theme )
          return false;

        if( this.CheckState != key.CheckState )
          return false;

        return true;
      }
    }

    public CheckBoxViewer()
    {
    }

    /// <summary>
    /// Passes an empty string to the base with the control. A viewer built with the parameterless
    /// constructor has no control to update.
    /// </summary>
    public CheckBoxViewer( WinCheckBox control )
      : base( control, string.Empty )
    {
    }

    /// <summary>
    /// Returns null when the base holds no control or holds a control of another type.
    /// </summary>
    [Browsable( false )]
    public WinCheckBox Control
    {
      get
      {
        return base.Control as WinCheckBox;
      }
    }

    #region ImageAlignment PROPERTY

    /// <summary>
    /// This property and the other image layout members below are redeclared with new only to
    /// change their designer attributes. Each one reads and writes the base value unchanged.
    /// </summary>
    [
      Description( "The alignment of the image in the ImageArea." ),
      Category( "Appearance" ),
      Localizable( true ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public new ViewerImageAlignment ImageAlignment
    {
      get
      {
        return base.ImageAlignment;
      }
      set
      {
        base.ImageAlignment = value;
      }
    }

    [
      Description( "Raised when the value of the ImageAlignment property is changed." ),
      Category( "Property Changed" ),
      Browsable( false )
    ]
    public new event EventHandler ImageAlignmentChanged
    {
      add
      {
        base.ImageAlignmentChanged += value;
      }
      remove
      {
        base.ImageAlignmentChanged  -= value;
      }
    }

    #endregion ImageAlignment PROPERTY

    #region ImageArea PROPERTY

    [
      Description( "The area where the viewer's image is displayed." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public new ImageArea ImageArea
    {
      get
      {
        return base.ImageArea;
      }
      set
      {
        base.ImageArea = value;
      }
    }

    /// <summary>
    /// The image fills all content by default instead of the base default.
    /// </summary>
    protected override ImageArea DefaultImageArea
    {
      get
      {
        return ImageArea.AllContent;
      }
    }

    [
     Description( "Raised when the value of the ImageArea property is changed." ),
     Category( "Property Changed" ),
     Browsable( false )
    ]
    public new event EventHandler ImageAreaChanged
    {
      add
      {
        base.ImageAreaChanged += value;
      }
      remove
      {
        base.ImageAreaChanged  -= value;
      }
    }

    #endregion ImageArea PROPERTY

    #region ImagePadding PROPERTY

    [
      Description( "The padding surrounding the viewer's image." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public new Margins ImagePadding
    {
      get
      {
        return base.ImagePadding;
      }
      set
      {
        base.ImagePadding = value;
      }
    }

    [
      Description( "Raised when the value of the ImagePadding property is changed." ),
      Category( "Property Changed" ),
      Browsable( false )
    ]
    public new event EventHandler ImagePaddingChanged
    {
      add
      {
        base.ImagePaddingChanged += value;
      }
      remove
      {
        base.ImagePaddingChanged  -= value;
      }
    }

    #endregion ImagePadding PROPERTY

    #region ImageSize PROPERTY

    [
      Description( "The size of the viewer's image." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public new Size ImageSize
    {
      get
      {
        return base.ImageSize;
      }
      set
      {
        base.ImageSize = value;
      }
    }

    protected override Size DefaultImageSize
    {
      get
      {
        return StaticDefaultImageSize;
      }
    }

    [
      Description( "Raised when the value of the ImageSize property is changed." ),
      Category( "Property Changed" ),
      Browsable( false )
    ]
    public new event EventHandler ImageSizeChanged
    {
      add
      {
        base.ImageSizeChanged += value;
      }
      remove
      {
        base.ImageSizeChanged  -= value;
      }
    }

    /// <summary>
    /// Equals the fixed bitmap size drawn in GetImageCore, so the default layout size matches the
    /// rendered image.
    /// </summary>
    private static readonly Size StaticDefaultImageSize = new Size( 13, 13 );

    #endregion ImageSize PROPERTY

    #region ImageStyle PROPERTY

    [
      Description( "Indicates the style with which the image is displayed." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Localizable( true )
    ]
    public new ImageStyle ImageStyle
    {
      get
      {
        return base.ImageStyle;
      }
      set
      {
        base.ImageStyle = value;
      }
    }

    [
      Description( "Raised when the value of the ImageStyle property is changed." ),
      Category( "Property Changed" ),
      Browsable( false )
    ]
    public new event EventHandler ImageStyleChanged
    {
      add
      {
        base.ImageStyleChanged += value;
      }
      remove
      {
        base.ImageStyleChanged  -= value;
      }
    }

    #endregion ImageStyle PROPERTY

    #region PreserveImageAspectRatio PROPERTY

    [
      Description( "Indicates if the image should preserve its aspect ratio." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public new bool PreserveImageAspectRatio
    {
      get
      {
        return base.PreserveImageAspectRatio;
      }
      set
      {
        base.PreserveImageAspectRatio = value;
      }
    }

    [
      Description( "Raised when the value of the PreserveImageAspectRatio property is changed." ),
      Category( "Property Changed" ),
      Browsable( false )
    ]
    public new event EventHandler PreserveImageAspectRatioChanged
    {
      add
      {
        base.PreserveImageAspectRatioChanged += value;
      }
      remove
      {
        base.PreserveImageAspectRatioChanged  -= value;
      }
    }

    #endregion PreserveImageAspectRatio PROPERTY

    /// <summary>
    /// Converts the value to a check state and returns the cached bitmap for that theme and state
    /// if there is one. Otherwise it paints a new bitmap, stores it and returns it. The bitmap it
    /// returns is the shared cached instance.
    /// </summary>
    protected override System.Drawing.Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
    {
      Theme theme = formatInfo.Theme;
      Color backColor = formatInfo.BackColor;
      Color foreColor = formatInfo.ForeColor;

      // Missing colors and theme fall back to system window colors and the classic Windows theme,
      // so the painting below always has usable values.
      if( backColor == Color.Empty )
        backColor = SystemColors.Window;

      if( foreColor == Color.Empty )
        foreColor = SystemColors.WindowText;

      if( theme == null )
        theme = ThemeCache.WindowsClassic;

      CheckState checkState = this.GetCheckState( value, formatInfo, gridElement );

      CachedCheckBoxKey checkBoxKey = new CachedCheckBoxKey( theme, checkState );
      // The lookup key holds only the theme and state. Colors are used only when the bitmap for a
      // key is first painted.
      Bitmap image = m_cachedCheckBox[ checkBoxKey ] as Bitmap;

      if( image != null )
        return image;

      CheckBoxUIState state;

      // Maps WinForms check states to the theme's UI state flags. Unchecked goes to the default
      // branch, which has no flags set (0).
      switch( checkState )
      {
        case System.Windows.Forms.CheckState.Checked:
          state = new CheckBoxUIState( CheckBoxUIState.Checked );
          break;
        case System.Windows.Forms.CheckState.Indeterminate:
          state = new CheckBoxUIState( CheckBoxUIState.Mixed );
          break;
        default:
          state = new CheckBoxUIState( 0 );
          break;
      }

      // The size is fixed to match the rectangle passed to PaintCheckBox below. Black is made
      // transparent before painting.
      image = new Bitmap( 13, 13 );
      image.MakeTransparent( Color.Black );

      using( Graphics graphics = Graphics.FromImage( image ) )
      {
        theme.PaintCheckBox(
          graphics,
          new Rectangle( 0, 0, 13, 13 ),
          state,
          foreColor,
          backColor,
          ( double )1.0 );
      }

      // Stored only after painting completes, so a bitmap goes into the table only once it has
      // been drawn.
      m_cachedCheckBox[ checkBoxKey ] = image;

      return image;
    }

    protected override void SetControlValueCore( Cell cell )
    {
      this.Control.CheckState = this.GetCheckState( cell.Value, CellTextFormatInfo.CreateFromCell( cell ), cell );
    }

    /// <summary>
    /// Null, DBNull, an empty string or the format's NullValue give Indeterminate. The null test
    /// comes first, so Equals is never called on a null value. Other values go through
    /// Convert.ToBoolean with the format provider: true or "True" gives Checked, and 0 or "false"
    /// gives Unchecked. A value Convert cannot parse, such as "yes", throws.
    /// </summary>
    protected virtual CheckState GetCheckState( object value, CellTextFormatInfo formatInfo, GridElement gridElement )
    {
      if( ( value == null )
        || ( value == DBNull.Value )
        || ( string.Empty.Equals( value ) )
        || ( value.Equals( formatInfo.NullValue ) ) )
      {
        return CheckState.Indeterminate;
      }
      else if( Convert.ToBoolean( value, formatInfo.FormatProvider ) )
      {
        return CheckState.Checked;
      }
      else
      {
        return CheckState.Unchecked;
      }
    }

    /// <summary>
    /// Reuses the check box editor's appearance routine, so the viewer control looks like the
    /// editor for the same cell.
    /// </summary>
    protected override void SetControlAppearanceCore( Cell cell )
    {
      CheckBoxEditor.CommonSetControlAppearance( this.Control, cell );
    }

    #region PRIVATE & INTERNAL 

    #region CheckBoxViewerType INTERNAL CONSTANT FIELD

    /// <summary>
    /// Cached Type of this class, available to other code in the assembly.
    /// </summary>
    internal static readonly Type CheckBoxViewerType = typeof( CheckBoxViewer );

    #endregion CheckBoxViewerType INTERNAL CONSTANT FIELD

    #region m_cachedCheckBox PRIVATE STATIC FIELD

    /// <summary>
    /// Static and shared by all CheckBoxViewer instances. The initial capacity of 6 covers three
    /// check states across two themes, and the table grows if more themes are used.
    /// </summary>
    private static Hashtable m_cachedCheckBox = new Hashtable( 6 );

    #endregion m_cachedCheckBox PRIVATE STATIC FIELD

    #endregion PRIVATE & INTERNAL
  }
}
