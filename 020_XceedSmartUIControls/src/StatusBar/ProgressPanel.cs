using System;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using Xceed.SmartUI.UIStyle;
using Xceed.SmartUI;


namespace Xceed.SmartUI.Controls.StatusBar
{
	/// <summary>
	/// Represents a SmartItem designed to be used as a progress bar for 
	/// the SmartStatusBar SmartControl.
	/// </summary>
  [Description( "Represents a SmartItem designed to be used as a progress bar for the SmartStatusBar SmartControl." )]
	public class ProgressPanel : Panel
	{
		#region Constructors

		public ProgressPanel() : base()
		{
		}


		public ProgressPanel( string text ) : base( text )
		{
		}


		public ProgressPanel( int imageIndex ) : base( imageIndex )
		{
		}


		public ProgressPanel( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		#endregion Constructors



		#region Minimum Property
		private static readonly object MinimumPropertyKey = new object();

		/// <summary>
		/// Raised when the value of the Minimum property is changed.
		/// </summary>
    [Description( "Raised when the value of the Minimum property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler MinimumChanged;

    /// <summary>
    /// The minimum value of the range of the progress bar.
    /// </summary>
    [RefreshProperties( RefreshProperties.All )]
    [Description( "The minimum value of the range of the progress bar." )]
    [DefaultValue( 0 )]
    [MergableProperty( false )]
    [Localizable( false )]
    [Category( "Behavior" )]
    [Browsable( true )]
    public int Minimum
    {
      get
      {
        return ( int )this.GetPropertyValue( MinimumPropertyKey, 0 );
      }
      set
      {
        // Negative minimums are rejected before anything is stored.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "Minimum", value,
            "The minimum value must be greater than or equal to zero." );

        if( this.Minimum != value )
        {
          this.SetPropertyValue( MinimumPropertyKey, value );

          // This keeps Minimum <= Value <= Maximum. Maximum must move before Value, because the
          // Value setter throws above Maximum. For example, Min 0, Max 100, Value 50, then Min =
          // 150, gives Max 150 and Value 150.
          if( this.Minimum > this.Maximum )
            this.Maximum = this.Minimum;
          if( this.Value < this.Minimum )
            this.Value = this.Minimum;

          // This event fires after the range is consistent, and after any MaximumChanged or
          // ValueChanged it triggered.
          this.OnMinimumChanged( EventArgs.Empty );

          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Raises the MinimumChanged event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected virtual void OnMinimumChanged( EventArgs e )
    {
      if( this.MinimumChanged != null )
        this.MinimumChanged( this, e );
    }
		#endregion 


		#region Maximum Property
		private static readonly object MaximumPropertyKey = new object();

		/// <summary>
		/// Raised when the value of the Maximum property is changed.
		/// </summary>
    [Description( "Raised when the value of the Maximum property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler MaximumChanged;

    /// <summary>
    /// The maximum value of the range of the progress bar.
    /// </summary>
    [RefreshProperties( RefreshProperties.All )]
    [Description( "The maximum value of the range of the progress bar." )]
    [DefaultValue( 100 )]
    [MergableProperty( false )]
    [Localizable( false )]
    [Category( "Behavior" )]
    [Browsable( true )]
    public int Maximum
    {
      get
      {
        return ( int )this.GetPropertyValue( MaximumPropertyKey, 100 );
      }
      set
      {
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "Maximum", value, "The maximum value must be greater than or equal to zero." );

        if( this.Maximum != value )
        {
          this.SetPropertyValue( MaximumPropertyKey, value );

          // This mirrors Minimum. Minimum must come down before Value, because the Value setter
          // throws below Minimum. For example, Min 50, Max 100, Value 60, then Max = 20, gives Min
          // 20 and Value 20.
          if( this.Maximum < this.Minimum )
            this.Minimum = this.Maximum;
          if( this.Value > this.Maximum )
            this.Value = this.Maximum;

          this.OnMaximumChanged( EventArgs.Empty );

          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Raises the MaximumChanged event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected virtual void OnMaximumChanged( EventArgs e )
    {
      if( this.MaximumChanged != null )
        this.MaximumChanged( this, e );
    }
		#endregion 

		#region Value Property

		private static readonly object ValuePropertyKey = new object();

		/// <summary>
		/// Raised when the value of the Value property is changed.
		/// </summary>
    [Description( "Raised when the value of the Value property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler ValueChanged;

    /// <summary>
    /// Raises the ValueChanged event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected virtual void OnValueChanged( EventArgs e )
    {
      if( this.ValueChanged != null )
        this.ValueChanged( this, e );
    }

    /// <summary>
    /// The value of the SmartItem.
    /// </summary>
    [Description( "The value of the SmartItem." )]
    [DefaultValue( 0 )]
    [MergableProperty( false )]
    [Localizable( false )]
    [Category( "Behavior" )]
    [Browsable( true )]
    public int Value
    {
      get
      {
        return ( int )this.GetPropertyValue( ValuePropertyKey, 0 );
      }
      set
      {
        // Throws an exception if the value is invalid.
        if( ( value > this.Maximum ) || ( value < this.Minimum ) )
          throw new ArgumentOutOfRangeException( "Value", value, "Value must be between " + Minimum.ToString( CultureInfo.CurrentUICulture ) + " and " + Maximum.ToString( CultureInfo.CurrentUICulture ) + "." );

        // An unchanged value raises no event and causes no repaint.
        if( value != ( int )this.GetPropertyValue( ValuePropertyKey, 0 ) )
        {
          this.SetPropertyValue( ValuePropertyKey, value );

          this.OnValueChanged( EventArgs.Empty );

          double percent = this.CalculatePercent( value );

          // Repaints happen only when the fraction has moved more than the threshold since the
          // last repaint, or reaches 0 or 1, so both ends are always drawn. Before the first paint
          // the threshold is 0, so every change repaints.
          if( ( percent > m_percent + m_threshold ) || ( percent < m_percent - m_threshold ) || ( percent <= 0 ) || ( percent >= 1 ) )
          {
            m_percent = percent;

            this.Invalidate();
          }
        }
      }
    }
		#endregion 

		#region Step Property
    private static readonly object StepPropertyKey = new object();

    /// <summary>
    /// Raised when the value of the Step property is changed.
    /// </summary>
    [Description( "Raised when the value of the Step property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler StepChanged;

    /// <summary>
    /// The amount by which a call to the PerformStep method increases the 
    /// current position of the progress bar.
    /// </summary>
    [Description( "The amount by which a call to the PerformStep method increases the current position of the progress bar." )]
    [DefaultValue( 10 )]
    [MergableProperty( false )]
    [Localizable( false )]
    [Category( "Behavior" )]
    [Browsable( true )]
    public int Step
    {
      get
      {
        return ( int )this.GetPropertyValue( StepPropertyKey, 10 );
      }
      set
      {
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "Step", value, "Step must be greater than or equal to zero." );

        if( value != this.Step )
        {
          this.SetPropertyValue( StepPropertyKey, value );

          this.OnStepChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Raises the StepChanged event.
    /// </summary>
    /// <param name="e">An EventArgs instance containing event data.</param>
    protected virtual void OnStepChanged( EventArgs e )
    {
      if( this.StepChanged != null )
        this.StepChanged( this, e );
    }
		#endregion

		#region Interface

		#region Protected
		#region Methods

		/// <summary>
		/// Creates an accessibility object for the ProgressPanel.
		/// </summary>
    /// <returns>An AccessibleObject instance for this ProgressPanel</returns>
    [EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			return new ProgressPanelAccessibleObject( this );
		}


		#endregion 
		#endregion 
		#endregion 


		#region Private Members

    /// <summary>
    /// This is the fraction at the last repaint. -1 guarantees the first change repaints.
    /// </summary>
    private double m_percent = -1;
    private int m_savedWidth = -1;
    /// <summary>
    /// It stays 0 until a paint has measured the bar width.
    /// </summary>
    private double m_threshold = 0;

		#endregion 


		/// <summary>
		/// Stepping is clamped to Maximum, so stepping at the end never throws. Step is never
		/// negative.
		/// </summary>
		public void PerformStep()
		{
			// Increment value by the step.
			this.Value = Math.Min( this.Maximum, this.Value + this.Step );
		}

    private double CalculatePercent( int aValue )
    {
      double percent;
 
      int minimum = this.Minimum;
      int maximum = this.Maximum;

      // The result lies in [0, 1]. Values at or below Minimum, or an empty range, give 0. For
      // example, Min 20, Max 120, Value 45 gives 0.25.
      if( ( aValue > minimum ) && ( maximum > minimum ) )
        percent = (double)( aValue - minimum ) / ( maximum - minimum );
      else
        percent = 0;

      return percent;
    }

    /// <summary>
    /// Paints the foreground of the Panel.
    /// </summary>
    /// <param name="e">The information needed to render the image of the SmartItem.</param>
		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			base.PaintForeground( e );

			// The text area is measured as the base paints it: text + 4, plus the image and a
			// 2-pixel gap.
			int strWidth = e.SmartPaint.GetStringWidth( Text ) + 4;
			
			if( base.HasImage )
				strWidth += base.ImageSize.Width + 2;

			// With neither text nor image, the bar starts at the left edge.
			if( Text.Length == 0 && !base.HasImage )
				strWidth = 0;

			// The bar starts 2 pixels past the text area, with a 2-pixel margin at the right, top
			// and bottom. For example, 200x22 bounds with strWidth 60 give X 62, width 136, height
			// 18.
			Rectangle r = new Rectangle( strWidth + 2, 2, e.Bounds.Width - strWidth - 4, e.Bounds.Height - 4 );


			if( this.HasGripper == true )
			{
				// This uses the same 13-pixel floor the base uses, so the bar stops where the
				// panel's content does.
				int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

				if( scrollBarWidth < 13 )
					scrollBarWidth = 13;

				r.Width -= scrollBarWidth;
			}
			// Styles other than VisualStudio2005 draw a sunken border and inset the bar inside it.
			if( ( e.SmartPaint.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2005 ) &&
				( e.SmartPaint.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2005Unmanaged ) )
			{
				r.Inflate( -2, -1 );

				// Draw the border around the text area.
        e.SmartPaint.DrawBorder( SystemColors.ControlDark, SystemColors.ControlLightLight, r );

				r.Inflate( -2, -2 );
			}

      // Draw the progress bar.
			
      // Recalculate threshold if the width of progress bar has been changed
      int width = r.Width;
      // A zero or negative width keeps the previous threshold.
      if( ( width > 0 ) && ( width != m_savedWidth ) )
      {
        m_savedWidth = width;
        // The threshold is 8 pixels of bar as a fraction. For example, a 200-pixel bar gives 0.04.
        m_threshold = 8 / (double)m_savedWidth;
      }

			// The bar is drawn from the current Value, not from the last repainted fraction.
			e.SmartPaint.DrawProgressBar( r, this.CalculatePercent( Value ) );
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
      Size size = base.CalculateSize( graphics, font, format );

      // The bar always gets 90 pixels. With no text or image, the width is exactly 90, which drops
      // the base's padding and grip strip, while the height comes from the base.
      if( this.Text.Length > 0 || this.HasImage == true )
      {
        size.Width += 90;
      }
      else
      {
        size.Width = 90;
      }

      return size;
    }
	}
}
