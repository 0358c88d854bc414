/*
 * Displays cell values as check boxes, turning each value into a CheckState and then into either a
 * 13x13 themed bitmap or the state of a hosted WinCheckBox. GetCheckState is the one mapping both
 * paths use: GetImageCore calls it with the paint format info, and SetControlValueCore calls it
 * with format info built from the cell. Rendered bitmaps go into a static Hashtable shared by all
 * instances and keyed by theme and check state, so each combination is painted once. The
 * image-related properties and events are redeclared with new and marked Browsable(false), and
 * each get, set, add and remove forwards to the base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Xceed.Editors;
using Xceed.UI;

namespace Xceed.Grid.Viewers
{
   public class CheckBoxViewer : CellViewerManager
   {
      public CheckBoxViewer()
         : base()
      {
      }

      public CheckBoxViewer( WinCheckBox control )
         : base( control, "" )
      {
      }

      // Viewers used as templates in the User Interface must explicitly override
      // all inherited properties marked Browsable(false). Otherwise, the property
      // grid will shadow (and display) the inherited properties.

      [Browsable( false )]
      public new WinCheckBox Control
      {
         get
         {
            return base.Control as WinCheckBox;
         }
      }

      [
      Description( "The alignment of the image in the ImageArea." ),
      Category( "Appearance" ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Localizable( true )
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
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler ImageAlignmentChanged
      {
         add
         {
            base.ImageAlignmentChanged += value;
         }
         remove
         {
            base.ImageAlignmentChanged -= value;
         }
      }

      [
      Description( "The area where the viewer's image is displayed." ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Category( "Appearance" )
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
      /// Defaults the image area to the cell's whole content area.
      /// </summary>
      protected override ImageArea DefaultImageArea
      {
         get
         {
            return Xceed.Grid.ImageArea.AllContent;
         }
      }

      [
      Description( "Raised when the value of the ImageArea property is changed." ),
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler ImageAreaChanged
      {
         add
         {
            base.ImageAreaChanged += value;
         }
         remove
         {
            base.ImageAreaChanged -= value;
         }
      }

      [
      Description( "The padding surrounding the viewer's image." ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Category( "Appearance" )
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
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler ImagePaddingChanged
      {
         add
         {
            base.ImagePaddingChanged += value;
         }
         remove
         {
            base.ImagePaddingChanged -= value;
         }
      }

      [
      Description( "The size of the viewer's image." ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Category( "Appearance" )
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

      /// <summary>
      /// Same dimensions as the bitmap GetImageCore creates and paints into.
      /// </summary>
      protected override Size DefaultImageSize
      {
         get
         {
            return StaticDefaultImageSize;
         }
      }

      [
      Description( "Raised when the value of the ImageSize property is changed." ),
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler ImageSizeChanged
      {
         add
         {
            base.ImageSizeChanged += value;
         }
         remove
         {
            base.ImageSizeChanged -= value;
         }
      }


      [
      Description( "Indicates the style with which the image is displayed." ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Category( "Appearance" ),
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
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler ImageStyleChanged
      {
         add
         {
            base.ImageStyleChanged += value;
         }
         remove
         {
            base.ImageStyleChanged -= value;
         }
      }

      [
      Description( "Indicates if the image should preserve its aspect ratio." ),
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Category( "Appearance" )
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
      Browsable( false ),
      Category( "Property Changed" )
      ]
      public new event EventHandler PreserveImageAspectRatioChanged
      {
         add
         {
            base.PreserveImageAspectRatioChanged += value;
         }
         remove
         {
            base.PreserveImageAspectRatioChanged -= value;
         }
      }

      internal static readonly Type CheckBoxViewerType = typeof( CheckBoxViewer );
      private static readonly Size StaticDefaultImageSize = new Size( 13, 13 );
      /// <summary>
      /// Shared by every CheckBoxViewer instance; GetImageCore is the only code that reads or
      /// writes it, and it only adds entries, never removes them.
      /// </summary>
      private static System.Collections.Hashtable m_cachedCheckBox = new System.Collections.Hashtable( 6 );

      /// <summary>
      /// Substitutes defaults for missing colors and theme, builds a key from the theme and the
      /// value's CheckState, and returns the cached bitmap on a hit; on a miss it paints a new
      /// 13x13 check box and stores it under that key before returning it.
      /// </summary>
      protected override Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
      {
         Theme theme = formatInfo.Theme;
         Color backColor = formatInfo.BackColor;
         Color foreColor = formatInfo.ForeColor;

         // Color.Empty means the format info supplied no color, so the standard window colors are
         // used and PaintCheckBox always receives concrete colors.
         if( backColor == Color.Empty )
            backColor = SystemColors.Window;
         if( foreColor == Color.Empty )
            foreColor = SystemColors.WindowText;

         // The cast to object forces a reference comparison with null, bypassing any == operator
         // that Theme may define.
         if( ( object )theme == null )
            theme = ThemeCache.WindowsClassic;

         CachedCheckBoxKey key = new CachedCheckBoxKey( theme, this.GetCheckState( value, formatInfo, gridElement ) );
         Bitmap cachedCheck = m_cachedCheckBox[ key ] as Bitmap;

         // The same Bitmap instance is returned to every caller with an equal key, so it belongs
         // to the cache and callers must not dispose or alter it.
         if( cachedCheck != null )
            return cachedCheck;

         CheckBoxUIState state;

         // Checked maps to the Checked UI flag and Indeterminate to Mixed, while Unchecked falls
         // to the default case with no flags set, which draws an empty box.
         switch( key.CheckState )
         {
            case CheckState.Checked:
               state = new CheckBoxUIState( CheckBoxUIState.Checked );
               break;
            case CheckState.Indeterminate:
               state = new CheckBoxUIState( CheckBoxUIState.Mixed );
               break;
            default:
               state = new CheckBoxUIState( 0 );
               break;
         }

         // These 13x13 dimensions must match both the paint rectangle below and
         // StaticDefaultImageSize.
         cachedCheck = new Bitmap( 13, 13 );
         cachedCheck.MakeTransparent( Color.Black );

         // The using block disposes only the Graphics wrapper, so the bitmap stays valid for the
         // cache.
         using( Graphics buffer = Graphics.FromImage( cachedCheck ) )
         {
            theme.PaintCheckBox( buffer, new Rectangle( 0, 0, 13, 13 ), state, foreColor, backColor, 1d );
         }

         m_cachedCheckBox[ key ] = cachedCheck;

         return cachedCheck;
      }

      protected override void SetControlValueCore( Cell cell )
      {
         // Format info is built from the cell, so the cell's own NullValue and FormatProvider
         // decide the control's state.
         this.Control.CheckState = this.GetCheckState( cell.Value, CellTextFormatInfo.CreateFromCell( cell ), cell );
      }

      /// <summary>
      /// Null, DBNull, an empty string and the format's NullValue all give Indeterminate; any other
      /// value goes through Convert.ToBoolean, so "True" or 5 gives Checked, while "False" or 0
      /// gives Unchecked.
      /// </summary>
      protected virtual CheckState GetCheckState( object value, Xceed.Grid.CellTextFormatInfo formatInfo, GridElement gridElement )
      {
         if( ( value == null ) || ( value == System.DBNull.Value ) || ( string.Empty.Equals( value ) ) || ( value.Equals( formatInfo.NullValue ) ) )
            return CheckState.Indeterminate;

         // If the cell contains a "True" value, draw a check mark.
         if( System.Convert.ToBoolean( value, formatInfo.FormatProvider ) )
            return CheckState.Checked;

         // Reached when Convert.ToBoolean yields false, for example for false, "False" or 0.
         return CheckState.Unchecked;
      }

      protected override void SetControlAppearanceCore( Cell cell )
      {
         // Reuses the check box editor's appearance routine, so viewer and editor controls are
         // configured the same way for a cell.
         Xceed.Grid.Editors.CheckBoxEditor.CommonSetControlAppearance( this.Control, cell );
      }

      /// <summary>
      /// Keys are equal only when they hold the very same Theme object and the same CheckState, so
      /// two distinct but similar Theme instances get separate cache entries.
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

         public override int GetHashCode()
         {
            // The CheckState is shifted into the upper bits before the XOR: with Indeterminate
            // (2), the theme's hash is XORed with 2 << 16 = 131072, so the three states of one
            // theme hash differently.
            return this.Theme.GetHashCode() ^ ( ( int )this.CheckState << 16 );
         }

         public override bool Equals( object obj )
         {
            if( !( obj is CachedCheckBoxKey ) )
               return false;

            CachedCheckBoxKey key = ( CachedCheckBoxKey )obj;

            // This is a reference comparison, matching the reference-based null check on the theme
            // in GetImageCore.
            if( ( object )this.Theme != ( object )key.Theme )
               return false;

            if( this.CheckState != key.CheckState )
               return false;

            return true;
         }
      }
   }
}
