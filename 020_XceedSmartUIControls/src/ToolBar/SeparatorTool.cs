/*
 * Declares the toolbar separator item, which forwards every member it redeclares to its base class
 * while hiding the text, font, color and image members from the property grid, IntelliSense and
 * designer code generation. Its visible work is in three overrides. PaintForeground picks a
 * horizontal or vertical line from the shape of the item's bounds and draws it in one of four ways
 * according to the active UI style. CalculateSize reports a fixed size regardless of font or text.
 * CreateAccessibilityInstance hands screen readers an accessible object that reports the separator
 * role.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.ToolBar
{
  [Description( "Represents a SmartItem designed to be used as a separator tool for the SmartToolBar SmartControl." )]
  public class SeparatorTool : SmartItem
  {
    #region Constructor

      public SeparatorTool() : base()
      {
      }

    #endregion Constructor

    #region CanBeSelected Property

      /// <summary>
      /// Selection follows the base SmartDesignMode flag, so the separator can be picked only while
      /// that flag is true and is skipped at run time otherwise.
      /// </summary>
      public override bool CanBeSelected
      {
        get
        {
          return base.SmartDesignMode;
        }
      }
    
    #endregion CanBeSelected Property

    #region Action-List Hidden members

      #region DisabledImageIndex Hidden members

        /// <summary>
        /// Each redeclared event in this region only adds or removes the handler on the base event.
        /// Subscribing still works exactly as on the base item; the attributes only hide the event
        /// from the property grid and from code completion.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler DisabledImageIndexChanged
        {
          add
          {
            base.DisabledImageIndexChanged += value;
          }
          remove
          {
            base.DisabledImageIndexChanged -= value;
          }
        }

        /// <summary>
        /// Hidden serialization keeps the designer from writing this value into generated code. The
        /// getter and setter still pass straight through to the base, so values set in code still
        /// take effect.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        EditorBrowsable( EditorBrowsableState.Never ),
        Browsable( false )]
        public new int DisabledImageIndex
        {
          get
          {
            return base.DisabledImageIndex;
          }
          set
          {
            base.DisabledImageIndex = value;
          }
        }

        /// <summary>
        /// The override only calls the base, so the changed event is still raised; it exists only
        /// to carry the EditorBrowsable attribute.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnDisabledImageIndexChanged( EventArgs e )
        {
          base.OnDisabledImageIndexChanged( e );
        }
      
      #endregion DisabledImageIndex Hidden members

      #region DownImageIndex Hidden members

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler DownImageIndexChanged
        {
          add
          {
            base.DownImageIndexChanged += value;
          }
          remove
          {
            base.DownImageIndexChanged -= value;
          }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        EditorBrowsable( EditorBrowsableState.Never ),
        Browsable( false )]
        public new int DownImageIndex
        {
          get
          {
            return base.DownImageIndex;
          }
          set
          {
            base.DownImageIndex = value;
          }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnDownImageIndexChanged( EventArgs e )
        {
          base.OnDownImageIndexChanged( e );
        }
      
      #endregion DownImageIndex Hidden members

      #region Font Hidden members

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler FontChanged
        {
          add
          {
            base.FontChanged += value;
          }
          remove
          {
            base.FontChanged -= value;
          }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new Font Font
        {
          get
          {
            return base.Font;
          }
          set
          {
            base.Font = value;
          }
        }

        /// <summary>
        /// Reset methods are redeclared with new so the hidden versions, not the base ones, are
        /// what code completion sees. They still reset through the base.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new void ResetFont()
        {
          base.ResetFont();
        }

        [EditorBrowsable( EditorBrowsableState.Never ), 
        Browsable( false )]
        protected override void OnFontChanged( EventArgs e )
        {
          base.OnFontChanged( e );
        }
      
      #endregion Font Hidden members

      #region ForeColor Hidden members

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler ForeColorChanged
        {
          add
          {
            base.ForeColorChanged += value;
          }
          remove
          {
            base.ForeColorChanged -= value;
          }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new Color ForeColor
        {
          get
          {
            return base.ForeColor;
          }
          set
          {
            base.ForeColor = value;
          }
        }

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new void ResetForeColor()
        {
          base.ResetForeColor();
        }

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        protected override void OnForeColorChanged( EventArgs e )
        {
          base.OnForeColorChanged( e );
        }

        /// <summary>
        /// Returns the base default unchanged. Overriding it here only hides the member from
        /// editors.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        protected override Color DefaultForeColor
        {
          get
          {
            return base.DefaultForeColor;
          }
        }

        /// <summary>
        /// Redeclared with new rather than override. It still answers through the base method, but
        /// with the property hidden from serialization the designer does not write ForeColor for
        /// this item anyway.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        protected new bool ShouldSerializeForeColor()
        {
          return base.ShouldSerializeForeColor();
        }
      
      #endregion ForeColor Hidden members

      #region FitHeightToLayout Hidden members

        /// <summary>
        /// Unlike the hidden members around it, this changes behavior. The default for
        /// FitHeightToLayout on a separator is true, where the other members in this region keep
        /// the base values.
        /// </summary>
        protected override bool DefaultFitHeightToLayout
        {
          get
          {
            return true;
          }
        }

      #endregion FitHeightToLayout Hidden members

      #region Image Hidden members

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler ImageChanged
        {
          add
          {
            base.ImageChanged += value;
          }
          remove
          {
            base.ImageChanged -= value;
          }
        }
      
        /// <summary>
        /// Hiding Image together with ImageIndex, DownImageIndex, DisabledImageIndex and
        /// OverImageIndex means none of the image sources can be set from the designer.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new Image Image
        {
          get
          {
            return base.Image;
          }
          set
          {
            base.Image = value;
          }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnImageChanged( EventArgs e )
        {
          base.OnImageChanged( e );
        }
      
      #endregion Image Hidden members

      #region ImageIndex Hidden members

        [EditorBrowsable( EditorBrowsableState.Never ),
         Browsable( false )]
        public new event EventHandler ImageIndexChanged
        {
          add
          {
            base.ImageIndexChanged += value;
          }
          remove
          {
            base.ImageIndexChanged -= value;
          }
        }
      
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new int ImageIndex
        {
          get
          {
            return base.ImageIndex;
          }
          set
          {
            base.ImageIndex = value;
          }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnImageIndexChanged( EventArgs e )
        {
          base.OnImageIndexChanged( e );
        }
      
      #endregion ImageIndex Hidden members

      #region OverFont Hidden members

        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        public new event EventHandler OverFontChanged
        {
          add
          {
            base.OverFontChanged += value;
          }
          remove
          {
            base.OverFontChanged -= value;
          }
        }
      
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new Font OverFont
        {
          get
          {
            return base.OverFont;
          }
          set
          {
            base.OverFont = value;
          }
        }
      
        [Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new void ResetOverFont()
        {
          base.ResetOverFont();
        }
      
        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnOverFontChanged( EventArgs e )
        {
          base.OnOverFontChanged( e );
        }
      
      #endregion OverFont Hidden members

      #region OverForeColor Hidden members

        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        public new event EventHandler OverForeColorChanged
        {
          add
          {
            base.OverForeColorChanged += value;
          }
          remove
          {
            base.OverForeColorChanged -= value;
          }
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new Color OverForeColor
        {
          get
          {
            return base.OverForeColor;
          }
          set
          {
            base.OverForeColor = value;
          }
        }

        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnOverForeColorChanged( EventArgs e )
        {
          base.OnOverForeColorChanged( e );
        }
      
      #endregion OverForeColor Hidden members

      #region OverImageIndex Hidden members

        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        public new event EventHandler OverImageIndexChanged
        {
          add
          {
            base.OverImageIndexChanged += value;
          }
          remove
          {
            base.OverImageIndexChanged -= value;
          }
        }
      
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new int OverImageIndex
        {
          get
          {
            return base.OverImageIndex;
          }
          set
          {
            base.OverImageIndex = value;
          }
        }
      
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnOverImageIndexChanged( EventArgs e )
        {
          base.OnOverImageIndexChanged( e );
        }
      
      #endregion OverImageIndex Hidden members

      #region Text Hidden members

        [Browsable( false ),
         EditorBrowsable( EditorBrowsableState.Never )]
        public new event EventHandler TextChanged
        {
          add
          {
            base.TextChanged += value;
          }
          remove
          {
            base.TextChanged -= value;
          }
        }
      
        /// <summary>
        /// Text is hidden along with Font, ForeColor and UseMnemonic. CalculateSize ignores the
        /// font and format it is given, so text would not change the separator's size.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new string Text
        {
          get
          {
            return base.Text;
          }
          set
          {
            base.Text = value;
          }
        }
      
        /// <summary>
        /// Only code completion is affected. Calling ResetText still resets the base text.
        /// </summary>
        [ EditorBrowsable( EditorBrowsableState.Never )]
        public new void ResetText()
        {
          base.ResetText();
        }
      
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnTextChanged( EventArgs e )
        {
          base.OnTextChanged( e );
        }
      
      #endregion Text Hidden members

      #region UseMnemonic Hidden members

        [Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new event EventHandler UseMnemonicChanged
        {
          add
          {
            base.UseMnemonicChanged += value;
          }
          remove
          {
            base.UseMnemonicChanged -= value;
          }
        }
      
        /// <summary>
        /// Mnemonics depend on text, which this item hides, so the flag is hidden as well.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
        Browsable( false ),
        EditorBrowsable( EditorBrowsableState.Never )]
        public new bool UseMnemonic
        {
          get
          {
            return base.UseMnemonic;
          }
          set
          {
            base.UseMnemonic = value;
          }
        }
      
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected override void OnUseMnemonicChanged( EventArgs e )
        {
          base.OnUseMnemonicChanged( e );
        }
      
      #endregion UseMnemonic Hidden members
    #endregion Action-List Hidden members

    #region AccessibleDefaultActionDescription Override

      /// <summary>
      /// Returning null gives the separator no default action description for accessibility
      /// clients.
      /// </summary>
      protected override string DefaultAccessibleDefaultActionDescription
      {
        get
        {
          return null;
        }
      }
    
    #endregion AccessibleDefaultActionDescription Override

    #region CreateAccessibilityInstance Override

      /// <summary>
      /// Supplies the accessible object whose role is Separator, so assistive tools announce this
      /// item as a divider rather than as a generic item.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      protected override SmartItemAccessibleObject CreateAccessibilityInstance()
      {
        return new SeparatorToolAccessibleObject( this );
      }

    #endregion CreateAccessibilityInstance Override

    #region PaintForeground Override

      /// <summary>
      /// Draws only a line within e.Bounds. The line's direction comes from the bounds and its look
      /// from e.SmartPaint.UIStyle.
      /// </summary>
      protected override void PaintForeground( SmartItemPaintEventArgs e )
      {
        // Orientation comes only from the shape of the bounds. A strictly wider item draws a
        // horizontal line; a square or taller item draws a vertical one. For example, the 5 by 20
        // size from CalculateSize gives 5 > 20, which is false, so the line is vertical.
        bool width_gt_height = ( e.Bounds.Width > e.Bounds.Height );

        switch( e.SmartPaint.UIStyle )
        {
          // Both themed styles hand the whole bounds to the theme painter. The theme part, not
          // this code, decides line positions.
          case UIStyle.UIStyle.Office2003:
          case UIStyle.UIStyle.Office2007:
          {
            if( width_gt_height )
            {
              e.SmartPaint.DrawThemePart( ThemePart.SeparatorToolHorizontal, e.Bounds );
            }
            else
            {
              e.SmartPaint.DrawThemePart( ThemePart.SeparatorToolVertical, e.Bounds );
            }
            break;
          }

          case UIStyle.UIStyle.Default:
          {
            // An empty color on the containing collection means no color was set there, so the
            // parent control's BackColor is used instead. The cast assumes the parent smart
            // control derives from Control.
            Color bg_color = this.ContainingCollection.BackColor;
            if( bg_color.IsEmpty )
              bg_color = ((Control)this.ParentSmartControl).BackColor;

            // Two shades derived from the background produce an etched look: a dark line with a
            // very light line right beside it.
            Color dark_color = ControlPaint.Dark( bg_color );
            Color light_light_color = ControlPaint.LightLight( bg_color );

            if( width_gt_height )
            {
              e.SmartPaint.DrawLine( dark_color,
                new Point( e.Bounds.Left, e.Bounds.Top + 2 ),
                new Point( e.Bounds.Right, e.Bounds.Top + 2 ) );
              e.SmartPaint.DrawLine( light_light_color,
                new Point( e.Bounds.Left, e.Bounds.Top + 3 ),
                new Point( e.Bounds.Right, e.Bounds.Top + 3 ) );
            }
            else
            {
              e.SmartPaint.DrawLine( dark_color,
                new Point( e.Bounds.Left + 2, e.Bounds.Top ),
                new Point( e.Bounds.Left + 2, e.Bounds.Bottom ) );
              e.SmartPaint.DrawLine( light_light_color,
                new Point( e.Bounds.Left + 3, e.Bounds.Top ),
                new Point( e.Bounds.Left + 3, e.Bounds.Bottom ) );
            }
            break;
          }
          // This style uses a theme border color paired with a white line. The ends are shortened
          // and offset by one pixel so the two lines are staggered.
          case UIStyle.UIStyle.Office2007Custom:
          {
            if(width_gt_height)
            {
              e.SmartPaint.DrawLine( e.SmartPaint.GetColorFromTheme( ThemeColor.TextBorderColorBack ),
                new Point( e.Bounds.Left, e.Bounds.Top + 2 ),
                new Point( e.Bounds.Right - 2, e.Bounds.Top + 2 ) );
              e.SmartPaint.DrawLine( Color.White,
                new Point( e.Bounds.Left + 1, e.Bounds.Top + 3 ),
                new Point( e.Bounds.Right, e.Bounds.Top + 3 ) );
            }
            else
            {
              // The vertical pair is inset from both ends. With Top = 0 and Bottom = 20, the theme
              // line runs from y = 4 to y = 16 and the white line from y = 5 to y = 17.
              e.SmartPaint.DrawLine( e.SmartPaint.GetColorFromTheme( ThemeColor.TextBorderColorBack ),
                new Point( e.Bounds.Left + 2, e.Bounds.Top + 4 ),
                new Point( e.Bounds.Left + 2, e.Bounds.Bottom - 4 ) );
              e.SmartPaint.DrawLine( Color.White,
                new Point( e.Bounds.Left + 3, e.Bounds.Top + 5 ),
                new Point( e.Bounds.Left + 3, e.Bounds.Bottom - 3 ) );
            }
            break;
          }
          default:
          {
            // XP
            if( width_gt_height )
            {
              e.SmartPaint.DrawLine( e.SmartPaint.GetColorFromTheme( ThemeColor.SeparatorColor ),
                new Point( e.Bounds.Left,
                e.Bounds.Top + 2 ),
                new Point( e.Bounds.Right,
                e.Bounds.Top + 2 ) );
            }
            else
            {
              e.SmartPaint.DrawLine( e.SmartPaint.GetColorFromTheme( ThemeColor.SeparatorColor ),
                new Point( e.Bounds.Left + 2, e.Bounds.Top ),
                new Point( e.Bounds.Left + 2, e.Bounds.Bottom ) );
            }
            break;
          }
        }
      }

    #endregion PaintForeground Override

    #region CalculateSize Override

      /// <summary>
      /// The size is fixed at 5 wide by 20 tall. The graphics, font and format arguments are
      /// ignored, so the hidden text and font settings cannot affect it.
      /// </summary>
      protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
      {
        return new Size( 5, 20 );
      }

    #endregion CalculateSize Override
  }
}
