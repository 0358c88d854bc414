/*
 * Draws and hit-tests one month of a calendar as a six-by-seven grid of day cells inside a
 * WinCalendar, and passes clicks, hover and painting to that owner as day events. Locate builds
 * the grid from Month, the owner's first day of week and PreviewDaysVisibility, and caches it in
 * m_cachedEntries. Invalidate(true) drops that cache, so any change that moves cells must go
 * through it. OnPaint, DayAtPoint and GetDayRectangle all read the cached grid. Mouse handlers
 * track one hot day, move CurrentDate while the left button is held, and select a day when the
 * left button is released, switching Month when a preview day is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Xceed.Editors
{
	/// <summary>
	/// Holds no selected date of its own: SelectedDate reads the owning WinCalendar, and writes to
	/// it for non-code sources; the owner also supplies the range, colors, cell sizes and headers.
	/// </summary>
	[ToolboxItem(false)]
	internal class SingleMonthCalendar : VisualElement
	{
		/// <summary>
		/// Mirrors the Win32 TRACKMOUSEEVENT layout and is passed by reference to TrackMouseEvent;
		/// with sequential layout the fields must stay in this order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TRACKMOUSEEVENT
		{
			[MarshalAs(UnmanagedType.U4)]
			public int cbSize;
			[MarshalAs(UnmanagedType.U4)]
			public uint dwFlags;
			public IntPtr hwndTrack;
			[MarshalAs(UnmanagedType.U4)]
			public int dwHoverTime;
		}

		/// <summary>
		/// Identity keys: the first indexes the inherited property bag and the other two index the
		/// event handler list; only their reference identity matters.
		/// </summary>
		private static readonly object PreviewDaysVisibilityPropertyKey = new object();
		private static readonly object MonthChangedEventKey = new object();
		private static readonly object SelectedDateChangedEventKey = new object();

		private DateTime m_monthValue = DateTime.MinValue;
		/// <summary>
		/// Grid built by Locate; it is null until first built and again after Invalidate(true).
		/// Entries may be null when the grid was cut short at the end of the DateTime range.
		/// </summary>
		private ValueDayRenderStyle[] m_cachedEntries;
		/// <summary>
		/// Day currently flagged Hot. The flag is toggled with XOR, so it must be flipped exactly
		/// once when a day becomes hot and once when it stops being hot.
		/// </summary>
		private ValueDayRenderStyle m_hotEntry;
		private WinCalendar m_winCalendar;
		/// <summary>
		/// TME_HOVER asks for a single hover notification, and SPI_GETMOUSEHOVERTIME reads the
		/// system hover delay.
		/// </summary>
		private static readonly uint TME_HOVER = 1;
		private static readonly int SPI_GETMOUSEHOVERTIME = 0x0066;

		[DllImport("user32.dll", EntryPoint = "TrackMouseEvent")]
		public static extern bool TrackMouseEvent(
			[In, Out, MarshalAs(UnmanagedType.Struct)]
			ref TRACKMOUSEEVENT lpEventTrack
		);
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto)]
		public static extern bool SystemParametersInfo(int uAction, int uParam, ref int lpvParam, int fuWinIni);



		public SingleMonthCalendar( WinCalendar winCalendar )
			: base( winCalendar )
		{
			m_winCalendar = winCalendar;
			// Bounds start at the origin with the owner's MonthSize.
			this.Bounds = new Rectangle( Point.Empty, winCalendar.MonthSize );

			// Goes through the full selection path, so it repaints and raises SelectedDateChanged;
			// with the Code source the owner's date is not written.
			this.SelectedDate = DateTime.Today;
		}

		public PreviewDaysVisibility PreviewDaysVisibility
		{
			get
			{
				object value = this.Properties[ PreviewDaysVisibilityPropertyKey ];
				return ( value == null ) ? PreviewDaysVisibility.None : ( PreviewDaysVisibility )value;
			}
			set
			{
				// Returns early when the stored value is already the same, so nothing is
				// repainted.
				if( value.Equals( this.GetPropertyValue( PreviewDaysVisibilityPropertyKey ) ) )
					return;

				// None is kept by removing the entry, which matches the getter's fallback from
				// null to None.
				if( value == PreviewDaysVisibility.None )
				{
					this.RemovePropertyValue( PreviewDaysVisibilityPropertyKey );
				}
				else
				{
					this.Properties[ PreviewDaysVisibilityPropertyKey ] = value;
				}

				// Invalidate(true) is needed because Locate derives the preview-day flags from
				// this value.
				this.Invalidate( true );
			}
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the Month property is changed." )]
		public event EventHandler MonthChanged
		{
			add
			{
				this.Events.AddHandler( MonthChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( MonthChangedEventKey, value );
			}
		}

		public DateTime Month
		{
			get
			{
				return m_monthValue;
			}
			set
			{
				// Day is at least 1, so this moves to the 1st of the month and keeps the time of
				// day: the 17th gives AddDays(-16).
				if( value.Day > 0 )
				{
					value = value.AddDays( -value.Day + 1 );
				}

				// The bounds are normalized the same way, so any month that overlaps
				// MinValue..MaxValue is accepted, even one whose 1st is before MinValue.
				DateTime cachedMin = m_winCalendar.MinValue;

				if( cachedMin.Day > 0 )
				{
					cachedMin = cachedMin.AddDays( -cachedMin.Day + 1 );
				}

				DateTime cachedMax = m_winCalendar.MaxValue;

				if( cachedMax.Day > 0 )
				{
					cachedMax = cachedMax.AddDays( -cachedMax.Day + 1 );
				}

				// Out-of-range or unchanged months are ignored silently, with no repaint and no
				// MonthChanged.
				if( value >= cachedMin && value <= cachedMax && !value.Equals( m_monthValue ) )
				{
					m_monthValue = value;

					// update title button if any

					WinButton titleButton = m_winCalendar.MonthHeader.TitleButton;

					// The button text is only set when the button sits on this element's parent
					// control.
					if( titleButton != null && titleButton.Parent == this.ParentControl )
					{
						FormatTitleButtonTextEventArgs formatTitleButtonTextEventArgs =
							new FormatTitleButtonTextEventArgs
								(
								this.Month,
								this.Month.ToString
									(
									"MMMM yyyy",
									new CultureInfo( (int)SystemRegionalConstants.GetUserDefaultLCID(), true )
									)
								);

						// Handlers of the owner's FormatTitleButtonText may replace the default
						// localized "MMMM yyyy" text before it is applied.
						m_winCalendar.OnFormatTitleButtonText( formatTitleButtonTextEventArgs );

						titleButton.Text = formatTitleButtonTextEventArgs.Text;
					}

					// Drops the cached grid so that the next Locate lays out the new month, and
					// does so before MonthChanged handlers run.
					this.Invalidate( true );

					this.OnMonthChanged( EventArgs.Empty );
				}
			}
		}

		protected virtual void OnMonthChanged( EventArgs e )
		{
			this.RaiseEvent( MonthChangedEventKey, e );
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectedDate property is changed." )]
		public event SelectedDateChangedEventHandler SelectedDateChanged
		{
			add
			{
				this.Events.AddHandler( SelectedDateChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( SelectedDateChangedEventKey, value );
			}
		}

		public DateTime SelectedDate
		{
			get
			{
				return m_winCalendar.SelectedDate;
			}
			set
			{
				this.InternalSetSelectedDate( value, SelectedDateChangedSource.Code );
			}
		}

		/// <summary>
		/// Dates outside the owner's range are dropped with no repaint and no event.
		/// </summary>
		internal void InternalSetSelectedDate( DateTime value, SelectedDateChangedSource changeSource )
		{
			if( value < m_winCalendar.MinValue || value > m_winCalendar.MaxValue )
				return;

			this.Invalidate( true );

			// Only non-Code sources are pushed to the owner, so a Code set repaints and raises
			// SelectedDateChanged while SelectedDate still returns the owner's value.
			if( changeSource != SelectedDateChangedSource.Code )
				m_winCalendar.InternalSetSelectedDate( value, changeSource );

			this.OnSelectedDateChanged( new SelectedDateChangedEventArgs( changeSource ) );
		}

		protected virtual void OnSelectedDateChanged( SelectedDateChangedEventArgs e )
		{
			this.RaiseEvent( SelectedDateChangedEventKey, e );
		}

		public Size DefaultSize
		{
			get { return new Size( 150, 142 ); }
		}

		/// <summary>
		/// Passing true also discards the cached grid; the mouse handlers pass false when only one
		/// cell's colors change.
		/// </summary>
		public void Invalidate( Rectangle rc, bool invalidateChildren )
		{
			if( invalidateChildren )
				m_cachedEntries = null;

			base.Invalidate( rc );
		}

		public void Invalidate( bool invalidateChildren )
		{
			if( invalidateChildren )
				m_cachedEntries = null;

			base.Invalidate();
		}

		protected internal override void OnDoubleClick( EventArgs e )
		{
			// Hit-tests with the current cursor position converted to client coordinates, not with
			// event data.
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			if( clientDay != null )
				m_winCalendar.OnDayDoubleClick( new DayEventArgs( clientDay.Value ) );

			base.OnDoubleClick( e );
		}

		protected internal override void OnClick( EventArgs e )
		{
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			if( clientDay != null )
				m_winCalendar.OnDayClick( new DayEventArgs( clientDay.Value ) );

			base.OnClick( e );
		}

		protected internal override void OnMouseHover( EventArgs e )
		{
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			if( clientDay != null )
				m_winCalendar.OnDayMouseHover( new DayEventArgs( clientDay.Value ) );

			base.OnMouseHover( e );
		}

		protected internal override void OnMouseDown( MouseEventArgs e )
		{
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			if( e.Button == MouseButtons.Left )
			{
				// A left press focuses the owner first, when the owner can take focus and can
				// select.
				if( ((Control)m_winCalendar).CanFocus && m_winCalendar.CanSelect )
					((Control)m_winCalendar).Focus();

				// CurrentDate follows the pressed day if it is in range or equals NullDate, and
				// only that cell is repainted.
				if( clientDay != null
					&& ( ( clientDay.Value >= m_winCalendar.MinValue && clientDay.Value <= m_winCalendar.MaxValue )
					|| clientDay.Value == m_winCalendar.NullDate ) )
				{
					m_winCalendar.CurrentDate = clientDay.Value;
					this.Invalidate( clientDay.DayRectangle, false );
				}
			}

			// DayMouseDown is raised for every button, after the focus and CurrentDate handling.
			if( clientDay != null )
				m_winCalendar.OnDayMouseDown( new DayMouseEventArgs( clientDay.Value, e ) );

			base.OnMouseDown( e );
		}

		protected internal override void OnMouseUp( MouseEventArgs e )
		{
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			if( e.Button == MouseButtons.Left )
			{
				if( clientDay != null )
				{
					this.Invalidate( clientDay.DayRectangle, false );

					// Releasing on a preview day switches Month to that day's month first; the
					// Month setter drops the grid, so later lookups see the new layout.
					if( clientDay.RenderStyle.UIState.IsPreviewDay )
					{
						this.Month = clientDay.Value;
					}

					// DayMouseUp is raised before the owner's selected date is set to the released
					// day.
					m_winCalendar.OnDayMouseUp( new DayMouseEventArgs( clientDay.Value, e ) );
					this.InternalSetSelectedDate( clientDay.Value, SelectedDateChangedSource.Mouse );
				}
			}

			// Other buttons only raise DayMouseUp; for the left button it was raised above.
			if( clientDay != null && e.Button != MouseButtons.Left )
				m_winCalendar.OnDayMouseUp( new DayMouseEventArgs( clientDay.Value, e ) );

			base.OnMouseUp( e );
		}

		/// <summary>
		/// Arms a one-shot Win32 hover notification on the parent control's window, using the
		/// system hover delay. It is called each time a new day becomes hot, so OnMouseHover can
		/// fire again for each day.
		/// </summary>
		private void ResetHoverTimer()
		{
			// Mono's WinForms tracks hover (WM_MOUSEHOVER) on its own; user32 is not there.
			if( Xceed.Utils.Win32.User32.IsUnix )
				return;

			TRACKMOUSEEVENT tme = new TRACKMOUSEEVENT();
			tme.dwFlags = TME_HOVER;

			int hoverTime = 0;
			SystemParametersInfo( SPI_GETMOUSEHOVERTIME, 0, ref hoverTime, 0 );
			tme.dwHoverTime = hoverTime;

			tme.hwndTrack = ((Control)ParentControl).Handle;
			tme.cbSize = 16;

			TrackMouseEvent( ref tme );
		}

		protected internal override void OnMouseMove( MouseEventArgs e )
		{
			ValueDayRenderStyle clientDay = this.DayAtPoint( this.PointToClient( Control.MousePosition ) );

			// When the cursor leaves the hot day, its cell is repainted. If the cursor is over no
			// day at all, the hot state is cleared here and the method returns early, skipping the
			// drag update below.
			if( m_hotEntry != null && ( clientDay != m_hotEntry ) )
			{
				this.Invalidate( m_hotEntry.DayRectangle, false );

				if( clientDay == null )
				{
					m_hotEntry.RenderStyle.UIState = new CalendarDayUIState( m_hotEntry.RenderStyle.UIState.ToInt() ^ CalendarDayUIState.Hot );
					m_winCalendar.OnDayMouseLeave( new DayEventArgs( m_hotEntry.Value ) );
					m_hotEntry = null;
					base.OnMouseMove( e );
					return;
				}
			}

			// Entering a day that is not yet hot: the previous hot day, if any, loses its flag and
			// gets DayMouseLeave; then the new day gets DayMouseEnter, a hover re-arm and the Hot
			// flag. Moving within the hot day only raises DayMouseMove.
			if( clientDay != null && !clientDay.RenderStyle.UIState.IsHot )
			{
				this.Invalidate( clientDay.DayRectangle, false );

				if( m_hotEntry != null && ( clientDay != m_hotEntry ) )
				{
					m_hotEntry.RenderStyle.UIState = new CalendarDayUIState( m_hotEntry.RenderStyle.UIState.ToInt() ^ CalendarDayUIState.Hot );
					m_winCalendar.OnDayMouseLeave( new DayEventArgs( m_hotEntry.Value ) );
				}

				m_hotEntry = clientDay;

				m_winCalendar.OnDayMouseEnter( new DayEventArgs( m_hotEntry.Value ) );

				this.ResetHoverTimer();

				m_hotEntry.RenderStyle.UIState = new CalendarDayUIState( m_hotEntry.RenderStyle.UIState.ToInt() ^ CalendarDayUIState.Hot );
			}
			else if( clientDay != null )
			{
				m_winCalendar.OnDayMouseMove( new DayMouseEventArgs( clientDay.Value, e ) );
			}


			// While the left button is held, CurrentDate follows the in-range day under the cursor
			// and is otherwise cleared to NullDate; the early return above skips this when the
			// cursor leaves the grid from a hot day.
			if( m_winCalendar.CanSelect && Control.MouseButtons == MouseButtons.Left )
			{
				if( clientDay != null && clientDay.Value >= m_winCalendar.MinValue && clientDay.Value <= m_winCalendar.MaxValue )
				{
					m_winCalendar.CurrentDate = clientDay.Value;
				}
				else
				{
					// clear the current date
					m_winCalendar.CurrentDate = m_winCalendar.NullDate;
				}
			}

			base.OnMouseMove( e );
		}


		protected internal override void OnMouseLeave( EventArgs e )
		{
			// Clears the hot state as the cursor leaves, with the same XOR toggle that was applied
			// on enter.
			if( m_hotEntry != null )
			{
				this.Invalidate( m_hotEntry.DayRectangle, false );

				m_hotEntry.RenderStyle.UIState = new CalendarDayUIState( m_hotEntry.RenderStyle.UIState.ToInt() ^ CalendarDayUIState.Hot );
				m_winCalendar.OnDayMouseLeave( new DayEventArgs( m_hotEntry.Value ) );

				m_hotEntry = null;
			}

			base.OnMouseLeave( e );
		}

		/// <summary>
		/// Repaints without clearing the cached grid, so cell rectangles stay as Locate last built
		/// them.
		/// </summary>
		protected void OnResize( EventArgs e )
		{
			this.Invalidate();
		}

		protected internal override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );

			Canvas canvas = new Canvas( e );

			// Nothing is painted when the canvas reports Empty, and the Flush at the end is
			// skipped as well.
			if( canvas.Empty )
				return;

			Graphics g = canvas.Graphics;
			Rectangle clientRect = this.ClientRectangle;

			// draw calendar background

			using( SolidBrush bkgBrush = new SolidBrush( BackColor ) )
			{
				g.FillRectangle( bkgBrush, clientRect );

				// draw month borders

				DaysBorders daysBorders = m_winCalendar.DaysBorders;

				// draw all 4 borders of the month calendar month grid

				BorderInfo borderInfo = daysBorders.Top;

				using( Pen p = new Pen( borderInfo.ForeColor ) )
				{
					// The grid is 7 columns by 6 rows. With CellWidth 20, CellHeight 16 and all
					// day margins 2, it is 140 by 96 and the bordered box is 144 by 100.
					Size monthGridSize =
						new Size
						(
							7 * m_winCalendar.CellWidth,
							6 * m_winCalendar.CellHeight
						);

					Size daysBordersSize =
						new Size
						(
							monthGridSize.Width + m_winCalendar.MonthDaysMargins.Left + m_winCalendar.MonthDaysMargins.Right,
							monthGridSize.Height
							+ m_winCalendar.MonthDaysMargins.Top + m_winCalendar.MonthDaysMargins.Bottom
						);

					// The box starts inside MonthMargins, below the month header and the week-day
					// header.
					Rectangle daysBordersRectangle =
						new Rectangle
						(
							new Point
							(
								m_winCalendar.MonthMargins.Left,
								m_winCalendar.MonthMargins.Top + m_winCalendar.MonthHeader.Height
								+ m_winCalendar.WeekDaysHeader.Height
							),
							daysBordersSize
						);

					// Each border is drawn separately with its own color and dash style, reusing
					// one pen.
					if( borderInfo.Visible )
					{
						p.DashStyle = borderInfo.DashStyle;
						p.Color = borderInfo.ForeColor;
						g.DrawLine
						(
							p,
							daysBordersRectangle.Left,
							daysBordersRectangle.Top,
							daysBordersRectangle.Right,
							daysBordersRectangle.Top
						);
					}

					borderInfo = daysBorders.Bottom;

					if( borderInfo.Visible )
					{
						p.DashStyle = borderInfo.DashStyle;
						p.Color = borderInfo.ForeColor;
						g.DrawLine
						(
							p,
							daysBordersRectangle.Left,
							daysBordersRectangle.Bottom,
							daysBordersRectangle.Right,
							daysBordersRectangle.Bottom
						);
					}

					borderInfo = daysBorders.Left;

					if( borderInfo.Visible )
					{
						p.DashStyle = borderInfo.DashStyle;
						p.Color = borderInfo.ForeColor;
						g.DrawLine
						(
							p,
							daysBordersRectangle.Left,
							daysBordersRectangle.Top,
							daysBordersRectangle.Left,
							daysBordersRectangle.Bottom
						);
					}

					borderInfo = daysBorders.Right;

					if( borderInfo.Visible )
					{
						p.DashStyle = borderInfo.DashStyle;
						p.Color = borderInfo.ForeColor;
						g.DrawLine
						(
							p,
							daysBordersRectangle.Right,
							daysBordersRectangle.Top,
							daysBordersRectangle.Right,
							daysBordersRectangle.Bottom
						);
					}

				}

				// adjust the first day of the week based on week days header first day
				// to adapt it to the LocalizedMonthCalendarUI that considers Sunday as
				// the first day of the week

				int dayOfWeekIndex = ( ( int )m_winCalendar.WeekDaysHeader.FirstDayOfWeek + 6 ) % 7;

				bkgBrush.Color = ( ( Control )m_winCalendar ).ForeColor;

				// DayNames is read starting at (FirstDayOfWeek + 6) % 7, so Monday (1) starts at
				// index 0 and Sunday (0) at index 6; the index then wraps modulo the name count.
				string[] names = m_winCalendar.WeekDaysHeader.DayNames;
				string name;
				int count = names.GetLength( 0 );
				int maxChar = m_winCalendar.WeekDaysHeader.MaxDayNameChars;

				// paint the month title button, if any

				if( m_winCalendar.MonthHeader.TitleButton != null && m_winCalendar.MonthHeader.Height > 0 )
				{
					// The title button paints at the origin, so the transform shifts it into the
					// margins and is undone afterwards.
					g.TranslateTransform( m_winCalendar.MonthMargins.Left, m_winCalendar.MonthMargins.Top );

					FormatTitleButtonTextEventArgs formatTitleButtonTextEventArgs =
						new FormatTitleButtonTextEventArgs
							(
							this.Month,
							this.Month.ToString
								(
								"MMMM yyyy",
								new CultureInfo( (int)SystemRegionalConstants.GetUserDefaultLCID() )
								)
							);

					m_winCalendar.OnFormatTitleButtonText( formatTitleButtonTextEventArgs );

					m_winCalendar.MonthHeader.TitleButton.PaintIdleButton
					(
						new PaintEventArgs
						(
							g,
							new Rectangle
								(
								0,
								0,
								this.Bounds.Width
								- m_winCalendar.MonthMargins.Left
								- m_winCalendar.MonthMargins.Right,
								m_winCalendar.MonthHeader.Height
							)
						),
						formatTitleButtonTextEventArgs.Text
					);

					g.TranslateTransform
					( -m_winCalendar.MonthMargins.Left, -m_winCalendar.MonthMargins.Top );
				}

				int calWeekDayTop =
					m_winCalendar.MonthMargins.Top + m_winCalendar.MonthHeader.Height;

				Font hourHeadersFont = m_winCalendar.WeekDaysHeader.Font;
				int borderLeft = m_winCalendar.MonthMargins.Left;
				int borderRight = m_winCalendar.CellWidth;

				int monthDaysMarginLeft = m_winCalendar.MonthDaysMargins.Left;

				int hourHeadersHeight = m_winCalendar.WeekDaysHeader.Height;

				// Column x is MonthMargins.Left + CellWidth * column + MonthDaysMargins.Left; with
				// 2, 20 and 2, the column at index 2 starts at 44.
				for( int weekDay = 0; weekDay < count; weekDay++ )
				{
					// draw the same indexed labels as the sunday

					Rectangle calHeaderRect =
						new Rectangle
						(
							borderLeft + borderRight * weekDay + monthDaysMarginLeft,
							calWeekDayTop,
							borderRight,
							hourHeadersHeight
						);

					name = names[ dayOfWeekIndex ];

					// Owner handlers draw the name, which is first cut to MaxDayNameChars; with a
					// limit of 3, "Monday" arrives as "Mon".
					PaintWeekDayNameEventArgs paintWeekDayNameEventArgs = new PaintWeekDayNameEventArgs( g, calHeaderRect );

					// truncate the day title if needed
					paintWeekDayNameEventArgs.Name = ( name.Length > maxChar ) ? name.Substring( 0, maxChar ) : name;

					// setup the title rendering style
					WeekDayNameRenderStyle renderStyle = new WeekDayNameRenderStyle();
					renderStyle.FontStyle = hourHeadersFont.Style;
					renderStyle.ForeColor = ( ( Control )m_winCalendar ).ForeColor;
					renderStyle.StringFormat = new StringFormat();
					renderStyle.StringFormat.Alignment = StringAlignment.Far;
					renderStyle.StringFormat.LineAlignment = StringAlignment.Center;
					renderStyle.StringFormat.Trimming = StringTrimming.Character;

					// uses the currently selected text color and alignment by default	
					paintWeekDayNameEventArgs.RenderStyle = renderStyle;

					// event calback
					m_winCalendar.OnPaintWeekDayName( paintWeekDayNameEventArgs );

					dayOfWeekIndex = ( dayOfWeekIndex + 1 ) % count;
				}

				// Colors are chosen in priority order: selected, then today when highlighted, then
				// preview or disabled, then hot; any other day uses the element's own colors.
				ValueDayRenderStyle[] items = this.Locate();

				// iterate through the cached entries to determine where to draw the DayStrings

				foreach( ValueDayRenderStyle day in items )
				{
					// ignore invisible, or unpainted items

					if( day == null || !day.RenderStyle.UIState.IsVisible )
						continue;

					// Entries outside the clip rectangle are skipped, so invalidating a single
					// cell repaints only that day.
					Rectangle rect = day.DayRectangle;

					// ignore those items that do not intersect the clipping rectangle

					if( !rect.IntersectsWith( e.ClipRectangle ) )
						continue;
					// paint the Day


					day.RenderStyle.ForeColor = ForeColor;
					day.RenderStyle.BackColor = BackColor;
					// selection colors
					if( ( day.Value == this.SelectedDate ) && ( day.Value != m_winCalendar.NullDate ) )
					{
						day.RenderStyle.ForeColor = m_winCalendar.SelectionForeColor;
						day.RenderStyle.BackColor = m_winCalendar.SelectionBackColor;
					}
					// today colors
					else if( ( day.Value == DateTime.Today ) && m_winCalendar.HighlightToday )
					{
						day.RenderStyle.ForeColor = m_winCalendar.TodayForeColor;
						day.RenderStyle.BackColor = m_winCalendar.TodayBackColor;
					}
					else if( day.RenderStyle.UIState.IsPreviewDay || day.RenderStyle.UIState.IsDisabled )
					{
						day.RenderStyle.ForeColor = m_winCalendar.PreviewDaysForeColor;
						day.RenderStyle.BackColor = m_winCalendar.PreviewDaysBackColor;
					}
					// hot colors
					else if( day.RenderStyle.UIState.IsHot )
					{
						day.RenderStyle.ForeColor = m_winCalendar.HotForeColor;
						day.RenderStyle.BackColor = m_winCalendar.HotBackColor;
					}

					// ready to paint! precreate the even args since they are the same for the caller

					PaintDayEventArgs paintDayEventArgs = new PaintDayEventArgs( g, rect );

					// setup the Day rendering style
					day.RenderStyle.FontStyle = Font.Style;

					paintDayEventArgs.Value = day.Value;
					paintDayEventArgs.RenderStyle = day.RenderStyle;

					paintDayEventArgs.RenderStyle.StringFormat = new StringFormat();
					paintDayEventArgs.RenderStyle.StringFormat.Alignment = StringAlignment.Far;
					paintDayEventArgs.RenderStyle.StringFormat.LineAlignment = StringAlignment.Center;

					// The background and foreground callbacks share one argument object, so
					// changes made in the first reach the second.
					m_winCalendar.OnPaintDayBackground( paintDayEventArgs );
					m_winCalendar.OnPaintDay( paintDayEventArgs );

				}

			}

			canvas.Flush();
		}

		private ValueDayRenderStyle DayAtPoint( Point point )
		{
			// Scans the cached grid in order and returns the first visible entry that contains the
			// point, or null over margins, headers or empty cells.
			foreach( ValueDayRenderStyle e in this.Locate() )
			{
				//ignore invisible, or unpainted items
				if( e == null || !e.RenderStyle.UIState.IsVisible )
					continue;

				Rectangle rect = e.DayRectangle;

				if( rect.Contains( point ) )
					return e;
			}

			return null;
		}

		public Rectangle GetDayRectangle( DateTime date )
		{
			foreach( ValueDayRenderStyle e in this.Locate() )
			{
				// Matches on the calendar date, ignoring time, and skips empty rectangles.
				if( e.Value.Date == date.Date && !e.DayRectangle.IsEmpty )
					return e.DayRectangle;
			}

			return Rectangle.Empty;
		}


		/// <summary>
		/// Builds or returns the cached 42-cell grid. It starts on the last FirstDayOfWeek at or
		/// before the 1st of Month and walks forward one day per cell, row by row. A toggle flips
		/// on every 1st it passes: days before the first 1st and after the next 1st get PreviewDay,
		/// and are also flagged InVisible when PreviewDaysVisibility lacks Previous or Next
		/// respectively.
		/// </summary>
		private ValueDayRenderStyle[] Locate()
		{
			if( m_cachedEntries != null )
				return m_cachedEntries;

			ValueDayRenderStyle[] dayList = new ValueDayRenderStyle[ 42 ];

			DateTime calRunDate = Month;
			DateTime currDate = new DateTime( calRunDate.Year, calRunDate.Month, 1 );

			int borderRight = m_winCalendar.CellWidth;
			int borderBottom = m_winCalendar.CellHeight;

			DayOfWeek firstDayOfWeek = m_winCalendar.WeekDaysHeader.FirstDayOfWeek;

			try
			{
				// Steps back to the first day of the week; if that would go below DateTime's
				// range, the walk stops on the earliest reachable day.
				while( firstDayOfWeek != currDate.DayOfWeek )
				{
					currDate = currDate.AddDays( -1 );
				}
			}
			catch( ArgumentOutOfRangeException )
			{
				m_cachedEntries = null;
			}

			int flags = 0;

			// draw the previous month bits?
			bool visible = true;
			// disable preview days? sometimes they are still "visible"
			bool disabled = ( this.PreviewDaysVisibility & PreviewDaysVisibility.Previous ) == 0;

			Rectangle box = new Rectangle
			                (
			                    m_winCalendar.MonthMargins.Left + m_winCalendar.MonthDaysMargins.Left,
			                    m_winCalendar.MonthMargins.Top + m_winCalendar.WeekDaysHeader.Height
			                    + m_winCalendar.MonthHeader.Height + m_winCalendar.MonthDaysMargins.Top,
			                    borderRight,
			                    borderBottom
			                );

			int row = 0;
			int col = 0;
			// Normally 0, because the walk reached FirstDayOfWeek. After a stopped walk, a
			// Wednesday (3) against Sunday (0) gives 3 leading cells with Rectangle.Empty; a
			// negative value gives none.
			int leadingSpaces = ( int )currDate.DayOfWeek - ( int )firstDayOfWeek;

			try
			{
				for( row = 0; row < 6; row++ )
				{
					box.X = m_winCalendar.MonthMargins.Left + m_winCalendar.MonthDaysMargins.Left;

					for( col = 0; col < 7; col++ )
					{
						ValueDayRenderStyle rs = new ValueDayRenderStyle();

						// render the leading spaces of the first dow column
						if( row * 7 + col < leadingSpaces )
						{
							rs.DayRectangle = Rectangle.Empty;
							box.X += borderRight;
							dayList[ row * 7 + col ] = rs;
						}
						else
						{
							// determine up to two visible month blocks
							if( currDate.Day == 1 )
							{
								// When the month starts on FirstDayOfWeek, the very first cell
								// already flips to non-preview.
								visible = !visible;
								// disable preview days? sometimes they are still "visible"
								disabled = visible ? ( this.PreviewDaysVisibility & PreviewDaysVisibility.Next ) == 0 : false;
							}

							rs.Value = currDate;

							flags = 0;

							if( visible )
								flags |= CalendarDayUIState.PreviewDay;
							if( disabled )
								flags |= CalendarDayUIState.InVisible;

							rs.DayRectangle = box;
							rs.RenderStyle.UIState = new CalendarDayUIState( flags );
							rs.Value = currDate;
							box.X += borderRight;
							dayList[ row * 7 + col ] = rs;

							// Stepping past the upper end of DateTime's range throws here and ends
							// the grid early.
							currDate = currDate.AddDays( 1 );
						}
					}

					box.Y += borderBottom;
				}
			}
			catch( ArgumentOutOfRangeException )
			{
				// The grid is cut short where the date range ran out, and a shortened copy is
				// cached and returned.
				ValueDayRenderStyle[] resizedList
					= new ValueDayRenderStyle[ ( ( row + 1 ) * 7 ) + col ];

				Array.Copy( dayList, 0, resizedList, 0, ( ( row + 1 ) * 7 ) + col );
				m_cachedEntries = resizedList;

				return resizedList;
			}

			m_cachedEntries = dayList;
			return dayList;
		}
	}
}
