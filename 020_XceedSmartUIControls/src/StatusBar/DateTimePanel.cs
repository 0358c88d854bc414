using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.SmartUI.Controls.StatusBar
{
	/// <summary>
	/// Represents a SmartItem designed to be used as a panel that displays the date and time 
	/// for the SmrtStatusBar SmartControl.
	/// </summary>
	[Description("Represents a SmartItem designed to be used as a panel that displays the date and time for the SmrtStatusBar SmartControl.")]
	public class DateTimePanel : Panel
	{
		#region Constructors

		/// <summary>
		/// Text stays unset until the first tick, about 300 ms after construction, or until Format
		/// changes.
		/// </summary>
		public DateTimePanel()
		{
			this.Initialize();
		}
		#endregion

		public DateTimePanel( int imageIndex ) : base( imageIndex )
		{
			this.Initialize();
		}


		#region Private Members

    private System.Windows.Forms.Timer m_timer = null;

		#endregion

		#region Format Property
		private static readonly object FormatPropertyKey = new object();

		/// <summary>
		/// Raised when the value if the Format property is changed.
		/// </summary>
    [Description( "Raised when the value if the Format property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler FormatChanged;

    /// <summary>
    /// A string that defines the culturally appropriate format of displaying dates and times.
    /// </summary>
    [TypeConverter( "Xceed.SmartUI.Design.DateTimeFormatConverter, Xceed.SmartUI.Design, Version=3.5.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6" )]
    [DefaultValue( "m" )]
    [Description( "A string that defines the culturally appropriate format of displaying dates and times." )]
    [MergableProperty( true )]
    [Localizable( true )]
    [Category( "Appearance" )]
    [Browsable( true )]
    public string Format
    {
      get
      {
        // "m" is the standard month/day pattern of DateTime formatting.
        return ( string )this.GetPropertyValue( FormatPropertyKey, "m" );
      }
      set
      {
        if( this.Format != value )
        {
          // The text is refreshed at once with the new format. A format DateTime rejects throws
          // FormatException here, before it is stored.
          string text = DateTime.Now.ToString( value, CultureInfo.CurrentCulture );
          this.SetPropertyValue( FormatPropertyKey, value );
          this.OnFormatChanged( EventArgs.Empty );
          base.Text = text;
        }
      }
    }

    /// <summary>
    /// Raises the event when the value if the Format property is changed.
    /// </summary>
    /// <param name="e">An EventArgs instance that contains the event data.</param>
    protected virtual void OnFormatChanged( EventArgs e )
    {
      if( this.FormatChanged != null )
        this.FormatChanged( this, e );
    }
		#endregion 

		/// <summary>
		/// The timer drives the text, so setting it always throws. It is hidden from the designer
		/// so it is never serialized and replayed into this setter.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				throw new NotSupportedException( "It is not possible to set the text of the DateTimePanel." );
			}
		}

		protected override void Dispose( bool disposing ) 
		{
			if( disposing )
			{
				// The field is nulled so a second Dispose skips the timer.
				if( m_timer != null )
				{
					m_timer.Dispose();
					m_timer = null;
				}
			}

			base.Dispose( disposing );
		}

		private void timer_Tick( object sender, System.EventArgs e )
		{			
			// Culture and format are read on every tick, so a culture or Format change shows
			// within one interval.
			base.Text = DateTime.Now.ToString( this.Format, CultureInfo.CurrentCulture );
		} 

		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so the tick handler sets Text without
		/// marshalling.
		/// </summary>
		private void Initialize()
		{
			// Create a timer to update the date/time.
      
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 300; // 300 ms = 1/3 second, so as to always keep the time synchronized (in case of system regional time change)
			m_timer.Enabled = true;
			m_timer.Tick += new System.EventHandler( this.timer_Tick );
		}

	}
}
