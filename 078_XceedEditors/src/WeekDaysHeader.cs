using System;
using System.Drawing;

namespace Xceed.Editors
{
	/// <summary>
	/// Settings of the header row that displays the names of the week days.
	/// </summary>
	public sealed class WeekDaysHeader
	{
		private WinCalendar m_winCalendar;
		private Font m_font = null;
		private string[] m_dayNames = null;
		private DayNamesMode m_defaultDayNamesMode = DayNamesMode.Full;

		private int m_height = -1;
		private int m_firstDayOfWeek = -1;
		private int m_maxDayNameChars = -1;

		internal WeekDaysHeader( WinCalendar winCalendar )
		{
			m_winCalendar = winCalendar;
		}

		/// <summary>
		/// Copies the settings of another header for a different calendar. The day-name array is
		/// cloned, but the Font instance is shared.
		/// </summary>
		internal WeekDaysHeader( WeekDaysHeader template, WinCalendar winCalendar )
		{
			m_winCalendar = winCalendar;

			m_height = template.m_height;
			m_font = template.m_font;

			if( template.m_dayNames != null )
				m_dayNames = (string[])template.m_dayNames.Clone();

			m_firstDayOfWeek = template.m_firstDayOfWeek;
			m_maxDayNameChars = template.m_maxDayNameChars;
			m_defaultDayNamesMode = template.m_defaultDayNamesMode;
		}

		#region Public properties and methods

		/// <summary>
		/// Resets the 'FirstDayOfWeek' value to the Calendar's default value.
		/// </summary>
		public void ResetFirstDayOfWeek()
		{
			m_firstDayOfWeek = -1;
			this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
		}

		private DayOfWeek DefaultFirstDayOfWeek
		{
			get
			{
				// LOCALE_IFIRSTDAYOFWEEK counts 0 as Monday, but DayOfWeek counts 0 as Sunday, so
				// one is added modulo 7: regional 0 (Monday) gives 1, and regional 6 (Sunday)
				// gives 0. The value is read again on every get.
				return (DayOfWeek)
					( ( ( ushort.Parse( SystemRegionalConstants.GetRegionalParam( SystemRegionalConstants.LOCALE_IFIRSTDAYOFWEEK ) ) + 1 )
					% 7 ) );
			}
		}

		private bool ShouldSerializeFirstDayOfWeek()
		{
			return ( m_firstDayOfWeek != -1 );
		}

		/// <summary>
		/// Gets or sets the first day of week.
		/// </summary>
		[System.ComponentModel.Localizable( true )]
		public DayOfWeek FirstDayOfWeek
		{
			get
			{
				if( m_firstDayOfWeek == -1 )
				{
					return this.DefaultFirstDayOfWeek;
				}
				return (DayOfWeek)m_firstDayOfWeek;
			}
			set
			{
				// -1 is the "unset" marker, so assigning it clears the custom value and does not
				// throw.
				if( value == (DayOfWeek)( -1 ) )
				{
					this.ResetFirstDayOfWeek();
					return;
				}

				if( !Enum.IsDefined( typeof( DayOfWeek ), value ) )
					throw new System.ComponentModel.InvalidEnumArgumentException( "FirstDayOfWeek", (int)value, typeof( DayOfWeek ) );

				// A value equal to the current one returns early with no notification. Setting the
				// current default explicitly still stores it, and from then on it no longer
				// follows regional settings.
				if( (int)value == m_firstDayOfWeek )
					return;

				m_firstDayOfWeek = (int)value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Gets or sets the 'DefaultDayNamesMode'.
		/// </summary>
		[System.ComponentModel.Localizable( true )]
		public DayNamesMode DefaultDayNamesMode
		{
			get
			{
				return m_defaultDayNamesMode;
			}
			set
			{
				if( value == m_defaultDayNamesMode )
					return;

				m_defaultDayNamesMode = value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Sets the day names mode to the default value.
		/// </summary>
		public void ResetDefaultDayNamesMode()
		{
			m_defaultDayNamesMode = DayNamesMode.Full;
			this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeDefaultDayNamesMode()
		{
			return ( m_defaultDayNamesMode != DayNamesMode.Full );
		}

		/// <summary>
		/// A new array is built from CurrentCulture on each get, so the default names follow a
		/// culture change, and a caller that edits the returned array changes nothing here.
		/// </summary>
		private string[] DefaultDayNames
		{
			get
			{
				string[] dayNames = new string[ 7 ];

				string[] orderedDayNames;
				// Adjust start day in list...
				switch( m_defaultDayNamesMode )
				{
					case DayNamesMode.Abbreviated:
						orderedDayNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
						break;
					case DayNamesMode.Shortest:
						orderedDayNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortestDayNames;
						break;
					default:
						orderedDayNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
						break;
				}

				// CurrentCulture lists names starting with Sunday. Moving Sunday to the last slot
				// gives a Monday-first array, so index 0 is Monday whatever FirstDayOfWeek is set
				// to.
				dayNames[ 6 ] = orderedDayNames[ 0 ];
				Array.Copy( orderedDayNames, 1, dayNames, 0, 6 );

				return dayNames;
			}
		}

		private bool ShouldSerializeDayNames()
		{
			return ( m_dayNames != null );
		}

		/// <summary>
		/// Resets the 'DayNames' value to the Calendar's default value.
		/// </summary>
		public void ResetDayNames()
		{
			m_dayNames = null;
			this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Gets or sets the day names.
		/// </summary>
		[System.ComponentModel.Localizable( true )]
		public string[] DayNames
		{
			get
			{
				if( m_dayNames == null )
					return this.DefaultDayNames;

				return m_dayNames;
			}

			set
			{
				if( value == null )
				{
					this.ResetDayNames();
					return;
				}

				if( value.Length != 7 )
					throw new System.ArgumentException( "DayNames must contain 7 days." );

				// The caller's array is stored without a copy, so later edits to it reach this
				// header and raise no change notification.
				m_dayNames = value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Resets the 'MaxDayNameChars' value to the Calendar's default value.
		/// </summary>
		public void ResetMaxDayNameChars()
		{
			m_maxDayNameChars = -1;
			this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
		}

		private int DefaultMaxDayNameChars
		{
			get
			{
				return 1;
			}
		}

		private bool ShouldSerializeMaxDayNameChars()
		{
			return ( m_maxDayNameChars != -1 );
		}

		/// <summary>
		/// Gets or sets the maximum number of chars per day name.
		/// </summary>
		[System.ComponentModel.Localizable( true )]
		public int MaxDayNameChars
		{
			get
			{
				if( m_maxDayNameChars == -1 )
				{
					return this.DefaultMaxDayNameChars;
				}
				return m_maxDayNameChars;
			}
			set
			{
				if( value < 0 )
					throw new System.ArgumentOutOfRangeException( "MaxDayNameChars", value, "MaxDayNameChars must be greater than or equal to 0." );

				// Comparing with the stored field means setting 1 while unset stores 1, even
				// though the getter already returned 1.
				if( value == m_maxDayNameChars )
					return;

				m_maxDayNameChars = value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Gets or sets the Font assigned to the WeekDaysHeader.
		/// </summary>
		public Font Font
		{
			get
			{
				if( m_font != null )
					return m_font;

				// With no font of its own, the header uses the calendar's font, so a change to the
				// calendar's font applies here too.
				return m_winCalendar.Font;
			}
			set
			{
				// Null clears the custom font. The change is reported even when the value is
				// unchanged.
				m_font = value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		private int DefaultHeight
		{
			get
			{
				return m_winCalendar.CellHeight;
			}
		}

		/// <summary>
		/// Resets the 'Height' value to the Calendar's default value.
		/// </summary>
		public void ResetHeight()
		{
			m_height = -1;
			this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeHeight()
		{
			return ( m_height > -1 );
		}

		/// <summary>
		/// Gets or sets the height of the WeekDaysHeader.
		/// </summary>
		public int Height
		{
			get
			{
				// A stored height of 0 counts as unset here and falls back to the cell height,
				// while ShouldSerializeHeight still treats 0 as a set value.
				if( m_height > 0 )
					return m_height;

				return this.DefaultHeight;
			}
			set
			{
				// Any negative value clears the custom height and does not throw, unlike
				// MaxDayNameChars.
				if( value < 0 )
				{

					this.ResetHeight();
					return;
				}

				m_height = value;
				this.InvokeWeekDaysHeaderChanged( EventArgs.Empty );
			}
		}

		#endregion

		private void InvokeWeekDaysHeaderChanged( EventArgs e )
		{
			// Every setting change goes through here so the owning calendar can update.
			m_winCalendar.InvokeWeekDaysHeaderChangedInternal( EventArgs.Empty );
		}
	}
}
