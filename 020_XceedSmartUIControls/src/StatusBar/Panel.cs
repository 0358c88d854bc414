using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.UIStyle;
using System.Security.Permissions;

namespace Xceed.SmartUI.Controls.StatusBar
{
	/// <summary>
	/// Represents a SmartItem designed to be used as a panel for the SmartStatusBar SmartControl.
	/// </summary>
	[Description("Represents a SmartItem designed to be used as a panel for the SmartStatusBar SmartControl.")]
	public class Panel : SmartItem
	{
		#region Constructors

		/// <summary>
		/// Text and image are left empty; they are set through the SmartItem properties.
		/// </summary>
		public Panel()
		{
		}

		public Panel( string text )
			: base( text )
		{
		}

		public Panel( int imageIndex )
			: base( imageIndex )
		{
		}

		public Panel( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		#endregion

		#region BackColor Property
		/// <summary>
		/// Transparent doubles as the "no back colour" marker. The VisualStudio2005 paint branch
		/// skips its fill when BackColor equals it.
		/// </summary>
		private static readonly Color DefaulBackColor = Color.Transparent;
		private static readonly object BackColorPropertyKey = new object();

		/// <summary>
		/// Raised when the value of the BackColor property is changed.
		/// </summary>
    [Description( "Raised when the value of the BackColor property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler BackColorChanged;

    /// <summary>
    /// The background color of the SmartItem.
    /// </summary>
    [DefaultValue( typeof( Color ), "Transparent" )]
    [Description( "The background color of the SmartItem." )]
    [MergableProperty( true )]
    [Localizable( false )]
    [Category( "Appearance" )]
    [Browsable( true )]
    public Color BackColor
    {
      get
      {
        return ( Color )this.GetPropertyValue( BackColorPropertyKey, DefaulBackColor );
      }
      set
      {
        // Assigning the current colour again raises no event and causes no repaint.
        if( this.BackColor != value )
        {
          // Color.Empty is stored as Transparent, so once assigned the getter never returns Empty.
          this.SetPropertyValue( BackColorPropertyKey, ( value == Color.Empty ) ? DefaulBackColor : value );
          this.OnBackColorChanged( EventArgs.Empty );
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Raises the event when the value of the BackColor property is changed.
    /// </summary>
    /// <param name="e">An EventArgs instance that contains the event data.</param>
    protected virtual void OnBackColorChanged( EventArgs e )
    {
      if( this.BackColorChanged != null )
        this.BackColorChanged( this, e );
    }

		#endregion

		#region BorderColor Property
		private static readonly object BorderColorPropertyKey = new object();

		/// <summary>
		/// Raised when the value of the BorderColor property is changed.
		/// </summary>
    [Description( "Raised when the value of the BorderColor property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler BorderColorChanged;

		/// <summary>
		/// The color of the panel's border.
		/// </summary>
		[Description("The color of the panel's border.")]
    [MergableProperty( true )]
    [Localizable( false )]
    [Category( "Appearance" )]
    [Browsable( true )]
		public Color BorderColor
		{
			get
			{
				// With nothing stored, the theme colour is used, and that is Empty while the panel
				// has no parent control.
				return ( Color )this.GetPropertyValue( BorderColorPropertyKey, this.DefaultBorderColor );
			}
			set
			{
				if( this.BorderColor != value )
				{
					this.SetPropertyValue( BorderColorPropertyKey, value );
					this.OnBorderColorChanged( EventArgs.Empty );
					this.Invalidate();
				}
			}
		}


		/// <summary>
		/// True only for an explicitly assigned colour. The VisualStudio2005 paint branch also uses
		/// this, so it never draws a border for the themed default.
		/// </summary>
		private bool ShouldSerializeBorderColor()
		{
			return ( this.GetPropertyValue( BorderColorPropertyKey, null ) != null );
		}

		private void ResetBorderColor()
		{
			// Storing null makes the getter fall back to DefaultBorderColor again.
			this.SetPropertyValue( BorderColorPropertyKey, null );
		}


    /// <summary>
    /// Raises the event when the value of the BorderColor property is changed.
    /// </summary>
    /// <param name="e">An EventArgs instance that contains the event data.</param>
    protected virtual void OnBorderColorChanged( EventArgs e )
    {
      if( this.BorderColorChanged != null )
        this.BorderColorChanged( this, e );
    }


		/// <summary>
		/// Gets the default border color of the SmartItem.
		/// </summary>
		protected virtual Color DefaultBorderColor
		{
			get
			{
				SmartControl smartControl = this.ParentSmartControl;

				// With no parent control there is no theme to read a colour from.
				if( smartControl == null )
					return Color.Empty;

				return SmartPaint.GetColorFromTheme( ThemeColor.StatusBarBorder, smartControl );
			}
		}

		#endregion


		/// <summary>
		/// Determines if the Panel can be selected when a user clicks on it.
		/// Always true when SmartDesignMode is true.
		/// </summary>
		public override bool CanBeSelected
		{
			get
			{
				// Panels can be selected only in design mode.
				return base.SmartDesignMode;
			}
		}


		/// <summary>
		/// Used by the smart layout object to determine if a SmartItem has a 
		/// default height that should be adjusted when the SmartControl 
		/// is set up to size SmartItems to fit the height of their parent container.
		/// </summary>
		protected override bool DefaultFitHeightToLayout
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Creates a new accessibility object for this Panel instance.
		/// </summary>
		/// <returns>A new AccessibleObject for this Panel instance.</returns>
    [EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			return new PanelAccessibleObject( this );
		}


		/// <summary>
		/// Gets the default accessible description of the Panel.
		/// </summary>
		protected override string DefaultAccessibleDefaultActionDescription
		{
			get
			{
				return null;
			}
		}


    /// <summary>
    /// Raises the MouseEnter event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected override void OnMouseEnter( EventArgs e )
    {
      // Each mouse transition repaints the panel before the base handler raises the event.
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    /// <summary>
    /// Raises the MouseLeave event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected override void OnMouseLeave( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Raises the MouseDown event.
    /// </summary>
    /// <param name="e">A MouseEventArgs instance containing event data.</param>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseDown( e );
    }

    /// <summary>
    /// Raises the MouseUp event.
    /// </summary>
    /// <param name="e">A MouseEventArgs instance containing event data.</param>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseUp( e );
    }


    /// <summary>
    /// Paints the foreground of the panel.
    /// </summary>
    /// <param name="e">The information needed to render the image of the SmartItem.</param>
		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			// The strip kept for the size grip follows the system scroll bar width, with a floor
			// of 13 pixels. This leaves room for the 12-pixel grip drawn at the right edge. For
			// example, a 17-pixel scroll bar takes 17 pixels off the content width.
			int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

			if( scrollBarWidth < 13 )
				scrollBarWidth = 13;

			Rectangle r = e.Bounds;
			// Text that does not fit ends in an ellipsis instead of being cut mid-character.
			e.SmartPaint.StringFormat.Trimming = StringTrimming.EllipsisCharacter;


      switch( e.SmartPaint.UIStyle )
      {
        case Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2005:
        case Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2005Unmanaged:

          // The themed background and the grip cover the full bounds. The width is reduced
          // afterwards, so the border and fill stop short of the grip.
          if( this.HasGripper == true )
          {
            e.SmartPaint.DrawThemePart( ThemePart.StatusBarPanelNormal, r );
            e.SmartPaint.DrawThemePart( ThemePart.GripperNormal, r );
            r.Width -= scrollBarWidth;
          }
          else
          {
            e.SmartPaint.DrawThemePart( ThemePart.StatusBarPanelHot, r );
          }						

          if( this.ShouldSerializeBorderColor() )
          {
            e.SmartPaint.DrawRectangle( this.BorderColor, r );
          }


          // The fill is drawn only for a non-default colour, so Transparent leaves the themed
          // background visible.
          if( this.BackColor != DefaulBackColor )
          {
            e.SmartPaint.FillRectangle( this.BackColor, new Rectangle( 1, 1, r.Width - 2, r.Height - 2 ) );
          }

          break;


        case Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2003:
        {
          if( this.HasGripper == true )
          {
            r.Width -= scrollBarWidth;
          }

          // The border's dark and light edges are derived from the back colour, so the 3D edge
          // follows it.
          Color dark = ControlPaint.Dark( this.BackColor );
          Color lightLight = ControlPaint.LightLight( this.BackColor );

          e.SmartPaint.FillRectangle( this.BackColor, r );
          e.SmartPaint.DrawBorder( dark, lightLight, r );


          if( this.HasGripper == true )
          {
            // The grip is placed from e.Bounds, not r, so it lands in the strip reserved at the
            // right edge.
            e.SmartPaint.DrawSizeGrip( new Rectangle( e.Bounds.Right - 12, e.Bounds.X, 12, e.Bounds.Height ), this.BackColor );
          }
          break;
        }


        case Xceed.SmartUI.UIStyle.UIStyle.OfficeXP:
        default:
        {
          if( this.HasGripper == true )
          {
            r.Width -= scrollBarWidth;
          }

          e.SmartPaint.DrawRectangle( this.BorderColor, r );
          e.SmartPaint.FillRectangle( this.BackColor, new Rectangle( 1, 1, r.Width - 2, r.Height - 2 ) );

          if( this.HasGripper == true )
          {
            SmartControl parentControl = this.ParentSmartControl;
            
            // Here the grip uses the parent control's back colour, not the panel's.
            e.SmartPaint.DrawSizeGrip( new Rectangle( e.Bounds.Right - 12, e.Bounds.X, 12, e.Bounds.Height ), parentControl.BackColor );
          }
          break;
        }
      }// end switch


			// With both text and image, the content is inset 3 pixels per side and the text starts
			// past the image. For example, bounds X 0 and width 100 give r X 3 and width 94. A
			// 16-pixel image then puts the text at X 19.
			if( base.Text.Length > 0 && base.HasImage == true )
			{
				r.Inflate( -3, 0 );

				e.SmartPaint.DrawImage( r, ContentAlignment.MiddleLeft );

				r.X += base.ImageSize.Width;

				e.SmartPaint.DrawString( base.Text, r, ContentAlignment.MiddleLeft );
			}
			else
			{
				// With only one of text or image, or neither, the inset is 2 pixels and each is
				// drawn at the left.
				r.Inflate( -2, 0 );

				if( base.Text.Length > 0 )
					e.SmartPaint.DrawString( base.Text, r, ContentAlignment.MiddleLeft );

				if( base.HasImage == true )
					e.SmartPaint.DrawImage( r, ContentAlignment.MiddleLeft );
			}
		}


		/// <summary>
		/// Gets a value indicating whether or not the gripper is visible
		/// on the panel.
		/// </summary>
		protected bool HasGripper
		{
			get
			{
				// A grip is shown only when every condition holds. The panel must be in a
				// collection and be its last visible item. The control must be docked at the
				// bottom. Its form must be in the Normal state with a sizable border.
				if( this.ContainingCollection != null )
				{
					SmartControl smartControl = this.ParentSmartControl;

					if( smartControl != null )
					{
						Form form = smartControl.FindForm();

						if( ( this.ContainingCollection.GetLastItem( SmartItemState.Visible ) == this ) && 
								( smartControl.Dock == DockStyle.Bottom ) )
						{
							if( form != null )
							{
								if( form.WindowState == FormWindowState.Normal &&
								  ( form.FormBorderStyle == FormBorderStyle.Sizable || 
							    form.FormBorderStyle == FormBorderStyle.SizableToolWindow ) )
								{
									return true;
								}
							}
						}
					}
				}

				return false;
			}
		}



    ///<summary>
    ///This method returns the size that is required to draw the smart item if these parameters are used.
    ///</summary>
    ///<param name="graphics">A GDI Graphics object.</param>
    ///<param name="font">A Font object used to calculate the size.</param>
    ///<param name="format">A StringFormat object used to calculate the size.</param>
    ///<returns>A Size instance.</returns>
    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size size = new Size();

      int imageHeight = base.ImageSize.Height;

      // Panels without an image still reserve the height of a 16-pixel image.
      if (imageHeight == 0)
		imageHeight = 16;

      // The height is the larger of image + 5 and font height + 2. For example, a 16-pixel image
      // and a 13-pixel font give max(21, 15) = 21.
      size.Height = Math.Max( imageHeight + 5  , (int)Math.Ceiling( font.GetHeight( graphics ) ) + 2 );

      size.Width = (int)Math.Ceiling( SmartPaint.MeasureString( graphics, Text, font, format ).Width ) + 4;

      if( base.HasImage == true )
      {
        size.Width += base.ImageSize.Width + 2;
      }

      if( this.HasGripper == true )
      {
        // Widening by the grip strip keeps the measured text width clear of the grip.
        size.Width += SystemInformation.VerticalScrollBarWidth;
      }

      return size;
    }
	}
}
