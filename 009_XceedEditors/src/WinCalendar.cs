/*
 * A Windows Forms calendar control that arranges a grid of SingleMonthCalendar children, one month
 * each, and keeps them in step with its own SelectedDate, CurrentDate and FirstMonth. Most
 * settings live in the inherited Properties store under static key objects: a missing entry means
 * the matching Default… member applies, ShouldSerialize… tests whether an entry exists, and Reset…
 * removes it and raises the …Changed event. A change that affects size runs through
 * UpdateMonthSize. It measures a day cell from the font, snaps the control to whole months when
 * IntegralWidth or IntegralHeight is on, and then has RepositionCalendars create, move or drop
 * children. Mouse, keyboard and paint input reaching the control is forwarded to the child under
 * the pointer, in that child's own coordinates. The one set of month header buttons is moved onto
 * whichever child the mouse is over.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using Xceed.UI;
using Xceed;

namespace Xceed.Editors
{
   /// <summary>
   /// The designer, default event and default property attributes only affect design-time tooling.
   /// Runtime state sits in the Properties store and in the private fields below; events are held
   /// in the inherited Events list under their own static keys, so a handler that is never attached
   /// costs no field.
   /// </summary>
   [DefaultEvent( "SelectedDateChanged" )]
   [DefaultProperty( "Value" )]
   [Designer("Xceed.Editors.Design.WinCalendarDesigner,Xceed.Editors.Design")]
   [ToolboxBitmap( typeof( WinCalendar ) )]
   [ToolboxItem(true)]
   public class WinCalendar : ThemedContainerControl, ISupportIntegralResizing, ICloneable
   {
      #region Data

      // Private members
      private static readonly object		SelectedDatePropertyKey					= new object(); 
      private static readonly object		SelectedDateChangedEventKey				= new object();
      private static readonly object		CurrentDatePropertyKey		            = new object(); 
      private static readonly object		CurrentDateChangedEventKey				= new object();
      private static readonly object		NullDatePropertyKey				         = new object(); 
      private static readonly object		NullDateChangedEventKey				      = new object();
      private static readonly object		FirstMonthPropertyKey						= new object(); 
      private static readonly object		FirstMonthChangedEventKey				   = new object();
      private static readonly object		MinValuePropertyKey						   = new object(); 
      private static readonly object		MinValueChangedEventKey					   = new object();
      private static readonly object		MaxValuePropertyKey						   = new object(); 
      private static readonly object		MaxValueChangedEventKey					   = new object();
      /// <summary>
      /// MonthHeader, WeekDaysHeader and DaysBorders are held in fields rather than in Properties,
      /// so they have only a change-event key and no property key.
      /// </summary>
      private static readonly object		MonthHeaderChangedEventKey			         = new object();
      
      private static readonly object		NoneButtonPropertyKey			            = new object(); 
      private static readonly object		NoneButtonChangedEventKey		            = new object();
      private static readonly object		TodayButtonPropertyKey			            = new object(); 
      private static readonly object		TodayButtonChangedEventKey		            = new object();
      private static readonly object		WeekDaysHeaderChangedEventKey		      = new object();
      
      private static readonly object		BackColorPropertyKey			               = new object(); 
      private static readonly object		BackColorChangedEventKey		            = new object();
      private static readonly object		DaysBordersChangedEventKey		            = new object();

      private static readonly object		BorderStylePropertyKey			            = new object(); 
      private static readonly object		BorderStyleChangedEventKey		            = new object();
      private static readonly object		IntegralHeightPropertyKey		            = new object(); 
      private static readonly object		IntegralHeightChangedEventKey	            = new object();
      private static readonly object		IntegralWidthPropertyKey		            = new object(); 
      private static readonly object		IntegralWidthChangedEventKey	            = new object();
      private static readonly object		HorizontalSpacingPropertyKey	            = new object(); 
      private static readonly object		HorizontalSpacingChangedEventKey		      = new object();
      private static readonly object		VerticalSpacingPropertyKey		            = new object(); 
      private static readonly object		VerticalSpacingChangedEventKey		      = new object();
      private static readonly object		DayMarginsChangedEventKey		            = new object();
      /// <summary>
      /// These margin keys drop the PropertyKey suffix but work the same way: each Properties entry
      /// holds a Margins value, and an absent entry means the Default… margins apply.
      /// </summary>
      private static readonly object		DayMarginsKey				               = new object(); 
      private static readonly object		MonthDaysMarginsChangedEventKey		      = new object();
      private static readonly object		MonthDaysMarginsKey			               = new object(); 
      private static readonly object		MonthMarginsChangedEventKey	            = new object();
      private static readonly object		MonthMarginsKey				               = new object(); 
      private static readonly object		MarginsChangedEventKey		               = new object();
      private static readonly object		MarginsKey						            = new object(); 
      
      private static readonly object		SelectionForeColorPropertyKey	            = new object(); 
      private static readonly object		SelectionForeColorChangedEventKey		   = new object();
      private static readonly object		SelectionBackColorPropertyKey	            = new object(); 
      private static readonly object		SelectionBackColorChangedEventKey		   = new object();
      private static readonly object		TodayForeColorPropertyKey			         = new object(); 
      private static readonly object		TodayForeColorChangedEventKey			      = new object();
      private static readonly object		TodayBackColorPropertyKey			         = new object(); 
      private static readonly object		TodayBackColorChangedEventKey			      = new object();
      
      private static readonly object		ShowPreviewDaysPropertyKey		            = new object(); 
      private static readonly object		ShowPreviewDaysChangedEventKey               = new object();
      private static readonly object		HighlightTodayPropertyKey		            = new object(); 
      private static readonly object		HighlightTodayChangedEventKey	            = new object();
      
      private static readonly object		HotBackColorPropertyKey			            = new object(); 
      private static readonly object		HotBackColorChangedEventKey		            = new object();
      private static readonly object		HotForeColorPropertyKey			            = new object(); 
      private static readonly object		HotForeColorChangedEventKey				   = new object();
      private static readonly object		PreviewDaysBackColorPropertyKey	            = new object(); 
      private static readonly object		PreviewDaysBackColorChangedEventKey		   = new object();
      private static readonly object		PreviewDaysForeColorPropertyKey	            = new object(); 
      private static readonly object		PreviewDaysForeColorChangedEventKey		   = new object();
      
      private static readonly object		EnableMultipleMonthsPropertyKey				= new object(); 
      private static readonly object		EnableMultipleMonthsChangedEventKey			= new object();
      
      
      /// <summary>
      /// Keys for the formatting and painting events; the matching On… methods do their default
      /// drawing first and raise the event afterwards, so handlers draw on top.
      /// </summary>
      private static readonly object		FormatTitleButtonTextEventKey		         = new object();
      private static readonly object		PaintWeekDayNameEventKey			         = new object();
      private static readonly object		PaintDayBackgroundEventKey				   = new object();
      private static readonly object		PaintDayEventKey				               = new object();
      
      /// <summary>
      /// Keys for the per-day mouse events, raised only through the protected internal OnDay…
      /// methods further down.
      /// </summary>
      private static readonly object		DayMouseEnterEventKey						= new object();
      private static readonly object		DayMouseLeaveEventKey						= new object();
      private static readonly object		DayMouseMoveEventKey						   = new object();
      private static readonly object		DayMouseDownEventKey						   = new object();
      private static readonly object		DayMouseUpEventKey							= new object();
      private static readonly object		DayMouseHoverEventKey					   = new object();
      private static readonly object		DayClickEventKey							   = new object();
      private static readonly object		DayDoubleClickEventKey						= new object();
      
      /// <summary>
      /// One SingleMonthCalendar per visible month, in row-major order. Index 0 shows FirstMonth
      /// and each later entry shows the next month, so an index is also a month offset from
      /// FirstMonth.
      /// </summary>
      private ArrayList m_calendars = new ArrayList( 0 );
      
		/// <summary>
		/// Grid size set by RecalculateHeight/RecalculateWidth or
		/// GetPreferredHeight/GetPreferredWidth with the update flag; RepositionCalendars reads
		/// both to decide how many children to keep.
		/// </summary>
		private int m_numberCalendarRows;
      private int m_numberCalendarColumns;
      
		/// <summary>
		/// Raised while this control pushes values into its children, so the children's change
		/// events echoing back are ignored instead of re-entering the setters.
		/// </summary>
		private bool m_synchronizingCalendarValues;

      /// <summary>
      /// The header and border objects are handed this control in their constructors and are
      /// replaced wholesale by the Reset… methods.
      /// </summary>
      private MonthHeader m_monthHeader;
		private WeekDaysHeader m_weekDaysHeader;
      private DaysBorders m_daysBorders;

		/// <summary>
		/// The child currently under the mouse; the month header buttons are positioned on it and
		/// the title button shows its month.
		/// </summary>
		private SingleMonthCalendar m_activeCalendar;
      /// <summary>
      /// Day cell size in pixels. The values set here apply until UpdateMonthSize recomputes them
      /// from the font and DayMargins once a handle exists.
      /// </summary>
      internal int CellWidth = 17;
      internal int CellHeight = 13;
      
		/// <summary>
		/// Built by OnNotifyMessage from the raw button-up or double-click message. OnClick and
		/// OnDoubleClick read it for the click position and button, and mouse enter and leave clear
		/// it.
		/// </summary>
		private MouseEventArgs m_lastMouseClickEventArgs;
		/// <summary>
		/// Kept because an XButton up message is recorded with the button from the preceding
		/// XButton down message.
		/// </summary>
		private MouseButtons m_lastMouseButtonDown;
      
		/// <summary>
		/// The child under the pointer at mouse down. A click is forwarded only when the click
		/// lands on this same child, or when both are null.
		/// </summary>
		private SingleMonthCalendar m_elementOnMouseDown;
      
      /// <summary>
      /// The auto-repeat scroll timer and the month list picker are kept in Properties under these
      /// keys rather than in fields; each handler looks them up and removes the entry once done
      /// with it.
      /// </summary>
      private static readonly object TimerKey = new object();
      private static readonly object MonthListKey = new object();
      /// <summary>
      /// Signature used to marshal AdjustToUserPreferences onto the UI thread through
      /// Control.Invoke.
      /// </summary>
      private delegate void AdjustToUserPreferencesHandler( UserPreferenceChangedEventArgs e );

      #endregion Data

		#region Constructors

		[EditorBrowsable(EditorBrowsableState.Never)]
		public WinCalendar( Type callerType, bool createTodayButton, bool createNoneButton )
		{
			// Creation of the headers, borders and optional buttons is delegated to
			// Initialize(bool, bool).
			this.Initialize( createTodayButton, createNoneButton );
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public WinCalendar( Type callerType )
		{
			// The headers and borders are created before Initialize so that its HideMonthHeader
			// call finds the header buttons to hide.
			m_monthHeader = new MonthHeader( this );
			m_weekDaysHeader = new WeekDaysHeader( this );
			m_daysBorders = new DaysBorders( this );
			this.Initialize();
		}
      
		public WinCalendar()
		{
			m_monthHeader = new MonthHeader( this );
			m_weekDaysHeader = new WeekDaysHeader( this );
			m_daysBorders = new DaysBorders( this );
			this.Initialize();
		}
		
		/// <summary>
		/// Public form of the button-creating constructor; all setup happens in Initialize(bool,
		/// bool).
		/// </summary>
		public WinCalendar( bool createTodayButton, bool createNoneButton )
		{
			this.Initialize( createTodayButton, createNoneButton );
		}

		/// <summary>
		/// Builds the same state as the parameterless constructor, then adds the optional Today and
		/// None buttons along the bottom edge.
		/// </summary>
		private void Initialize( bool createTodayButton, bool createNoneButton )
		{
			m_monthHeader = new MonthHeader( this );
			m_weekDaysHeader = new WeekDaysHeader( this );
			m_daysBorders = new DaysBorders( this );
			this.Initialize();
			// The bottom margin of 17 keeps a strip under the months free for the 17-pixel-high
			// buttons placed at Height - 20.
			this.Margins = new Margins( 1, 1, 1, 17 );
         
			if( createTodayButton )
			{
				// The button is created with this control's type. CanSelect is off, so clicking it
				// does not take focus from the calendar, and the bottom anchor keeps it in the
				// reserved strip when the height changes.
				this.TodayButton = new WinButton( this.GetType() );
				this.TodayButton.Text = "Today";
				this.TodayButton.BackColor = SystemColors.Control;
				this.TodayButton.CanSelect = false;
				this.TodayButton.Anchor = AnchorStyles.Bottom;

				// With both buttons, Today sits at x 3 and None at x 65; a button shown alone sits
				// at x 35. Each is 59 wide, so both fit inside the 129-pixel DefaultSize.
				if( createNoneButton )
				{
					this.TodayButton.Location = new Point( 3, this.Height - 20 );
				}
				else
				{
					this.TodayButton.Location = new Point( 35, this.Height - 20 );
				}

				this.TodayButton.Size = new Size( 59, 17 );
				// Assigning TodayButton above also hooks TodayButton_Click; adding it to Controls
				// makes it visible as a child.
				this.Controls.Add( this.TodayButton );
			}

			if( createNoneButton )
			{
				this.NoneButton = new WinButton( this.GetType() );
				this.NoneButton.Text = "None";
				this.NoneButton.BackColor = SystemColors.Control;
				this.NoneButton.CanSelect = false;
				this.NoneButton.Anchor = AnchorStyles.Bottom;

				// Mirrors the placement rule used for the Today button so the two never overlap.
				if( createTodayButton )
				{
					this.NoneButton.Location = new Point( 65, this.Height - 20 );
				}
				else
				{
					this.NoneButton.Location = new Point( 35, this.Height - 20 );
				}
            
				this.NoneButton.Size = new Size( 59, 17 );
				this.Controls.Add( this.NoneButton );
			}
		}

		/// <summary>
		/// Copy constructor used by Clone. base(template) is expected to have filled this.Controls;
		/// each header or footer button is found by its index in the template's Controls and the
		/// control at that same index here is taken as its counterpart, or null when the template's
		/// button is not one of its children.
		/// </summary>
		protected WinCalendar( WinCalendar template ) : base( template )
		{
			int index = template.Controls.IndexOf( template.MonthHeader.NextButton );
			WinButton nextButton = ( index < 0 ) ? null : this.Controls[index] as WinButton;

			index = template.Controls.IndexOf( template.MonthHeader.PreviousButton );
			WinButton prevButton = ( index < 0 ) ? null : this.Controls[index] as WinButton;

			index = template.Controls.IndexOf( template.MonthHeader.TitleButton );
			WinButton titleButton = ( index < 0 ) ? null : this.Controls[index] as WinButton;

			index = template.Controls.IndexOf( template.TodayButton );
			WinButton todayButton = ( index < 0 ) ? null : this.Controls[index] as WinButton;

			index = template.Controls.IndexOf( template.NoneButton );
			WinButton noneButton = ( index < 0 ) ? null : this.Controls[index] as WinButton;

			// The header copy gets the counterpart buttons, so the clone's header drives its own
			// buttons rather than the template's.
			m_monthHeader = new MonthHeader( template.m_monthHeader, titleButton, nextButton, prevButton, this );
			m_weekDaysHeader = new WeekDaysHeader( template.m_weekDaysHeader, this );
			m_daysBorders = new DaysBorders( template.m_daysBorders, this );
			this.Initialize();
			
         
			// A counterpart found among the copied children becomes this calendar's None button,
			// and the setter attaches NoneButton_Click to it.
			if( noneButton != null )
			{
				this.NoneButton = noneButton;
			}
			else
			{
				// Without a copied counterpart, null is assigned first so the setter's detach path
				// runs on whatever is current. The template's own button is then shared, and its
				// Click is wired to this calendar's NoneButton_Click as well.
				this.NoneButton = null;
				this.NoneButton = template.NoneButton;
			}
         
			if( todayButton != null )
			{
				this.TodayButton = todayButton;
			}
			else
			{
				// Same fallback as for the None button: the Today button of the template is shared
				// and wired to this calendar's TodayButton_Click.
				this.TodayButton = null;
				this.TodayButton = template.TodayButton;
			}
		}
		#endregion Constructors

      #region Initialize

		/// <summary>
		/// UserPaint with DoubleBuffer and AllPaintingInWmPaint makes OnPaintBackground and OnPaint
		/// draw all months into one buffer, and ResizeRedraw repaints on every resize.
		/// EnableNotifyMessage is what lets OnNotifyMessage see the raw mouse messages that OnClick
		/// depends on. The UserPreferenceChanged subscription is static, so Dispose removes it.
		/// </summary>
		private void Initialize()
		{
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.EnableNotifyMessage, true );

			// The month header buttons stay hidden until the mouse enters a month, which then
			// calls UpdateMonthHeaderPosition.
			this.HideMonthHeader();
      
			// delegate for notification of user preference changes
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );
		}
		#endregion  Initialize

		#region Public

		/// <summary>
		/// 129 by 135 pixels; SetBoundsCore and UpdateMonthSize snap this to a whole number of
		/// months once the handle exists.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size( 129, 135 );
			}
		}

		#region SelectedDate

      /// <summary>
      /// Handlers receive SelectedDateChangedEventArgs, which carries where the change came from
      /// (code, mouse and so on) as passed to InternalSetSelectedDate.
      /// </summary>
      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SelectedDate property is changed." )]
      public event Xceed.Editors.SelectedDateChangedEventHandler SelectedDateChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.SelectedDateChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.SelectedDateChangedEventKey , value );
         }
      }

	/// <summary>
	/// Found by the designer by naming convention: only an explicitly stored date is written to
	/// generated code.
	/// </summary>
	private bool ShouldSerializeSelectedDate()
	{
		return this.IsPropertyDefined( WinCalendar.SelectedDatePropertyKey );
	}

		/// <summary>
		/// Read on every get while SelectedDate is unset, so an unset SelectedDate follows the
		/// system date.
		/// </summary>
		protected virtual DateTime DefaultSelectedDate
		{
			get
			{
				return DateTime.Today;
			}
		}

		/// <summary>
		/// Removing the entry makes SelectedDate fall back to DefaultSelectedDate. The children are
		/// then updated, and the event is raised with source Code.
		/// </summary>
		public void ResetSelectedDate()
		{
			if( this.IsPropertyDefined( WinCalendar.SelectedDatePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.SelectedDatePropertyKey );
				this.SynchronizeCalendarsValues();
				this.OnSelectedDateChanged( new SelectedDateChangedEventArgs( SelectedDateChangedSource.Code ) );
			}
		}

		[Description("The selected date (the day which is currently selected/highlighted).")]
		[Category("Data")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		public DateTime SelectedDate
		{
			// A stored value wins; otherwise the virtual default applies, which a subclass can
			// override.
			get
			{
				object value = this.Properties[ WinCalendar.SelectedDatePropertyKey ];
				if( value != null )
					return (DateTime)value;

				return this.DefaultSelectedDate;
			}
			set
			{
				// Code assignments are tagged SelectedDateChangedSource.Code. The mouse paths (the
				// children and the Today/None buttons) call InternalSetSelectedDate with their own
				// source.
				this.InternalSetSelectedDate( value, SelectedDateChangedSource.Code );
			}
		}

	/// <summary>
	/// Shared setter for every SelectedDate change. It checks the range, stores the value, pushes
	/// it into all children and then raises SelectedDateChanged tagged with changeSource.
	/// </summary>
	internal void InternalSetSelectedDate( DateTime value, SelectedDateChangedSource changeSource )
	{
		object oldValue = this.Properties[ WinCalendar.SelectedDatePropertyKey ];
		// oldValue is the boxed stored value, or null when unset. DateTime.Equals(object) is false
		// for null, so the first assignment always goes through, even when it equals today's
		// default.
		if( value.Equals( oldValue ) )
			return;
         
		// NullDate is exempt from the range check, so assigning it (the None button does this)
		// clears the selection even when it lies outside MinValue..MaxValue.
		if (value!=this.NullDate)
			if( ((value) < this.MinValue) || ((value) > this.MaxValue) )
				throw new ArgumentException( "SelectedDate must be between MinValue and MaxValue or equal to NullDate.", "value" );
         
		// Stored before SynchronizeCalendarsValues, because that method reads SelectedDate to push
		// the new date into every child.
		this.Properties[ WinCalendar.SelectedDatePropertyKey ] = value;
		this.SynchronizeCalendarsValues();
		this.OnSelectedDateChanged( new SelectedDateChangedEventArgs(changeSource) );
	}
	
		/// <summary>
		/// Override point for subclasses; calling base raises the SelectedDateChanged handlers.
		/// </summary>
		protected virtual void OnSelectedDateChanged( SelectedDateChangedEventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.SelectedDateChangedEventKey , e );
		}
      
		#endregion SelectedDate

		#region CurrentDate

      /// <summary>
      /// Raised by InternalSetCurrentDate and ResetCurrentDate, with the source of the change in
      /// the event args.
      /// </summary>
      [Description( "Raised when the value of the CurrentDate property is changed." )]
      [Category( "Property Changed" )]
      public event Xceed.Editors.CurrentDateChangedEventHandler CurrentDateChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.CurrentDateChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.CurrentDateChangedEventKey , value );
         }
      }

	/// <summary>
	/// The designer writes CurrentDate only when a value has been stored explicitly.
	/// </summary>
	private bool ShouldSerializeCurrentDate()
	{
		return this.IsPropertyDefined( WinCalendar.CurrentDatePropertyKey );
	}

		/// <summary>
		/// While CurrentDate is unset, the focus rectangle sits on today's date.
		/// </summary>
		protected virtual DateTime DefaultCurrentDate
		{
			get
			{
				return DateTime.Today;
			}
		}

		/// <summary>
		/// Reverting to the default also resynchronizes the children and reports the change as
		/// coming from code.
		/// </summary>
		public void ResetCurrentDate()
		{
			if( this.IsPropertyDefined( WinCalendar.CurrentDatePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.CurrentDatePropertyKey );
				this.SynchronizeCalendarsValues();
				this.OnCurrentDateChanged( new CurrentDateChangedEventArgs(CurrentDateChangedSource.Code) );
			}
		}

		[Description("The current date (the day which currently has the focus rectangle).")]
		[Category("Data")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		public DateTime CurrentDate
		{
			// The stored value is returned when present; otherwise the virtual default applies.
			get
			{
				object value = this.Properties[ WinCalendar.CurrentDatePropertyKey ];
				if( value != null )
					return (DateTime)value;

				return this.DefaultCurrentDate;
			}
			set
			{
				// Assignments from code, including the keyboard handlers in OnKeyDown, arrive here
				// tagged CurrentDateChangedSource.Code.
				this.InternalSetCurrentDate( value, CurrentDateChangedSource.Code );
			}
		}

	/// <summary>
	/// Same flow as InternalSetSelectedDate, but for the date carrying the focus rectangle. An
	/// equal stored value returns early, and a date outside MinValue..MaxValue throws
	/// ArgumentException unless it equals NullDate.
	/// </summary>
	internal void InternalSetCurrentDate( DateTime value, CurrentDateChangedSource changeSource )
	{
		object oldValue = this.Properties[ WinCalendar.CurrentDatePropertyKey ];
		if( value.Equals( oldValue ) )
			return;

		if (value!=this.NullDate)
			if( (value < this.MinValue) || (value > this.MaxValue) )
				throw new ArgumentException( "CurrentDate must be between MinValue and MaxValue or equal to NullDate.", "value" );
         
		// The date is stored before SynchronizeCalendarsValues runs; that method pushes only
		// SelectedDate, and the new CurrentDate is read from this control when OnPaintDay draws
		// the focus rectangle.
		this.Properties[ WinCalendar.CurrentDatePropertyKey ] = value;
		this.SynchronizeCalendarsValues();
		this.OnCurrentDateChanged( new CurrentDateChangedEventArgs(changeSource) );
	}
	
		protected virtual void OnCurrentDateChanged( CurrentDateChangedEventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.CurrentDateChangedEventKey , e );
		}

		#endregion CurrentDate
		
		#region NullDate

		/// <summary>
		/// Override point that raises the NullDateChanged handlers.
		/// </summary>
		protected virtual void OnNullDateChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.NullDateChangedEventKey , e );
		}

      [Description( "Raised when the value of the NullDate property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler NullDateChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.NullDateChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.NullDateChangedEventKey , value );
         }
      }

		/// <summary>
		/// Routed through WouldSerializeNullDate, so a subclass that overrides this can still reach
		/// the plain presence test.
		/// </summary>
		internal virtual bool ShouldSerializeNullDate()
		{
			return( this.WouldSerializeNullDate() );
		}

		internal bool WouldSerializeNullDate()
		{
			return( this.IsPropertyDefined( WinCalendar.NullDatePropertyKey ) );
		}

		/// <summary>
		/// The sentinel date standing for no selection. SelectedDate and CurrentDate may equal it
		/// regardless of the range, and painting skips the selection and focus marks for it.
		/// </summary>
		[Description("The DateTime value assigned to the calendar when its SelectedDate is null (Nothing in Visual Basic).")]
		[Category("Data")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		[Bindable( false )]
		public DateTime NullDate
		{
			get
			{
				object value = this.Properties[ WinCalendar.NullDatePropertyKey ];
				if( value != null )
					return (DateTime)value;
						
				return this.DefaultNullDate;
			}
			set
			{
				// Assigning the value already in effect does nothing and raises no event.
				if( DateTime.Equals( this.NullDate, value ) )
					return;

				else if( value.Equals( this.DefaultNullDate ) )
				{
					// Assigning the default removes any stored entry instead of storing a copy, so
					// ShouldSerializeNullDate stays false.
					this.ResetNullDate();
					return;
				}
				
				// After storing, the size is recomputed and the control repainted, because the day
				// equal to NullDate stops getting selection or focus marks.
				this.Properties[ WinCalendar.NullDatePropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();

				this.OnNullDateChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Removes the stored sentinel and raises NullDateChanged; unlike the setter it does not
		/// resize or repaint.
		/// </summary>
		public void ResetNullDate()
		{
			if( this.IsPropertyDefined( WinCalendar.NullDatePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.NullDatePropertyKey );

				this.OnNullDateChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// DateTime.MinValue, which is also DefaultMinValue, so by default the sentinel sits at the
		/// bottom of the allowed range.
		/// </summary>
		protected virtual DateTime DefaultNullDate
		{
			get
			{
				return DateTime.MinValue;
			}
		}

		#endregion NullDate

		#region FirstMonth

		/// <summary>
		/// Runs whether or not a value was stored: the children return to the current month and
		/// FirstMonthChanged is always raised.
		/// </summary>
		public void ResetFirstMonth()
		{
			this.RemovePropertyValue( WinCalendar.FirstMonthPropertyKey );
			this.SynchronizeCalendarsMonths();
			this.OnFirstMonthChanged( System.EventArgs.Empty );
		}

		/// <summary>
		/// The designer writes FirstMonth only when a month has been stored explicitly.
		/// </summary>
		internal bool ShouldSerializeFirstMonth()
		{
			return this.IsPropertyDefined( WinCalendar.FirstMonthPropertyKey );
		}
		
		/// <summary>
		/// The first day of the current month. Day is never below 1, so AddDays(-Day + 1) always
		/// moves back to the 1st; the 17th, for example, goes back 16 days.
		/// </summary>
		protected internal virtual DateTime DefaultFirstMonth
		{
			get
			{
				DateTime today = DateTime.Today;
				
				if( today.Day > 0 )
					return today.AddDays( -today.Day + 1 );
				
				return today;
			}
		}

		/// <summary>
		/// The month shown by the first child. The setter normalizes every value to the 1st of a
		/// month and clamps it so that all visible months stay inside MinValue..MaxValue.
		/// </summary>
		[Description("The first month displayed in the calendar.")]
		[Category("Appearance")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		public DateTime FirstMonth
		{
			get
			{
				object value = this.Properties[ WinCalendar.FirstMonthPropertyKey ];
				if( value != null )
					return (DateTime)value;
						
				return this.DefaultFirstMonth;
			}
			set
			{
				// Truncates to the 1st of the month: the 17th becomes AddDays(-16).
				if( value.Day > 0 )
					value = value.AddDays( -value.Day + 1 );
            
				// Clamping to MaxValue happens before clamping to MinValue, so if MinValue were
				// later than MaxValue the MinValue month would win.
				if( value > this.MaxValue )
				{
					value = this.MaxValue;
					if( value.Day > 0 )
						value = value.AddDays( -value.Day + 1 );
				}
            
				// A MinValue in mid-month still yields that month's 1st, which can lie before
				// MinValue; the month is kept so that it can be displayed.
				if( value < this.MinValue )
				{
					value = this.MinValue;
					if( value.Day > 0 )
						value = value.AddDays( -value.Day + 1 );
				}
            
				// With N children the last visible month is value + (N - 1) months. If that passes
				// MaxValue, the first month is pulled back: three children and a MaxValue in month
				// M give FirstMonth = the 1st of M - 2.
				if( m_calendars.Count > 0 )
				{
					bool size = false;
					try
					{
						// AddMonths throws ArgumentOutOfRangeException past DateTime.MaxValue, and
						// the catch treats that the same as running past MaxValue.
						size = value.AddMonths( m_calendars.Count - 1 ) > this.MaxValue;
					}
					catch
					{
						size = true;
					}
					if( size )
					{
						value = this.MaxValue;
						if( value.Day > 0 )
							value = value.AddDays( -value.Day + 1 );
						value = value.AddMonths( -m_calendars.Count + 1 );
					}
				}

				// Stored before SynchronizeCalendarsMonths, which reads FirstMonth and gives each
				// child its month in order.
				this.Properties[ WinCalendar.FirstMonthPropertyKey ] = value;
				this.SynchronizeCalendarsMonths();

				// While the mouse is over a child, the title button text is refreshed. It is built
				// as the "MMMM yyyy" text of that child's month in the culture from
				// SystemRegionalConstants.GetUserDefaultLCID, and a FormatTitleButtonText handler
				// may replace it.
				WinButton button = this.MonthHeader.TitleButton;
				if( ( m_activeCalendar != null ) && ( button != null ) )
				{
					//Raise the event FormatTitleButtonText to check if the text should be changed.
					FormatTitleButtonTextEventArgs eventArgs = new FormatTitleButtonTextEventArgs( m_activeCalendar.Month, m_activeCalendar.Month.ToString( "MMMM yyyy", new CultureInfo( (int)SystemRegionalConstants.GetUserDefaultLCID() ) ) );
					this.OnFormatTitleButtonText( eventArgs );
					button.Text = eventArgs.Text;
				}

				// Raised on every assignment, even when normalizing left the month unchanged.
				this.OnFirstMonthChanged( System.EventArgs.Empty );
			}
		}
		
      [Description( "Raised when the value of the FirstMonth property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler FirstMonthChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.FirstMonthChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.FirstMonthChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the FirstMonthChanged handlers.
		/// </summary>
		protected virtual void OnFirstMonthChanged( System.EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.FirstMonthChangedEventKey , e );
		}

		#endregion FirstMonth

		#region MinValue

		/// <summary>
		/// Delegates to WouldSerializeMinValue, so the presence test stays reachable when this
		/// method is overridden.
		/// </summary>
		internal virtual bool ShouldSerializeMinValue()
		{
			return( this.WouldSerializeMinValue() );
		}

		internal bool WouldSerializeMinValue()
		{
			return( this.IsPropertyDefined( WinCalendar.MinValuePropertyKey ) );
		}

		/// <summary>
		/// DateTime.MinValue; it is also DefaultNullDate, so by default NullDate passes the range
		/// check anyway.
		/// </summary>
		protected virtual DateTime DefaultMinValue
		{
			get
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Override point that raises the MinValueChanged handlers.
		/// </summary>
		protected virtual void OnMinValueChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MinValueChangedEventKey , e );
		}

		[Category("Property Changed")]
		[Description("Raised when the value of the MinValue property is changed.")]
		public event EventHandler MinValueChanged
		{
			add
			{
				this.Events.AddHandler( WinCalendar.MinValueChangedEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.MinValueChangedEventKey , value );
			}
		}

		/// <summary>
		/// Lower bound for SelectedDate, CurrentDate and FirstMonth. The setter raises SelectedDate
		/// and FirstMonth to the new bound before storing it.
		/// </summary>
		[Description("The minimum datetime value that can be assigned to the calendar.")]
		[Category("Behavior")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		public DateTime MinValue
		{
			get
			{
				object value = this.Properties[ WinCalendar.MinValuePropertyKey ];
				if( value != null )
					return (DateTime)value;
						
				return this.DefaultMinValue;
			}
			set
			{
				// Crossing bounds are refused with ArgumentOutOfRangeException, so lower MaxValue
				// before raising MinValue past it.
				if( (value) > this.MaxValue )
					throw( new ArgumentOutOfRangeException( "MinValue", value, "MinValue must be less than or equal to MaxValue." ) );
         
				// SelectedDate is raised first so it never lies below the new bound; this goes
				// through InternalSetSelectedDate and raises SelectedDateChanged.
				if( value > this.SelectedDate )
					this.SelectedDate = value;

				// FirstMonth is pulled forward, and its setter then truncates the value to the 1st
				// of that month.
				if( value > this.FirstMonth )
					this.FirstMonth = value;
            
				// Assigning the default while a different value is stored removes the entry
				// instead of storing a copy; the reset raises MinValueChanged itself.
				if( this.DefaultMinValue.Equals( value ) )
					if( !this.MinValue.Equals( value ) )
					{
						this.ResetMinValue();
						return;
					}

				// Reached both for a non-default value and for the default when it is already in
				// effect, so MinValueChanged is raised in both cases.
				this.Properties[ WinCalendar.MinValuePropertyKey ] = value;

				this.OnMinValueChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Returns MinValue to DateTime.MinValue and raises MinValueChanged only when a value had
		/// been stored.
		/// </summary>
		public void ResetMinValue()
		{
			if( this.IsPropertyDefined( WinCalendar.MinValuePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.MinValuePropertyKey );

				this.OnMinValueChanged( System.EventArgs.Empty );
			}
		}

		#endregion MinValue

		#region MaxValue

		/// <summary>
		/// Delegates to WouldSerializeMaxValue so subclasses keep access to the plain presence
		/// test.
		/// </summary>
		internal virtual bool ShouldSerializeMaxValue()
		{
			return( this.WouldSerializeMaxValue() );
		}

		internal bool WouldSerializeMaxValue()
		{
			return( this.IsPropertyDefined( WinCalendar.MaxValuePropertyKey ) );
		}

		/// <summary>
		/// DateTime.MaxValue. AddMonths near this bound throws, which is why FirstMonth,
		/// RepositionCalendars and the keyboard handlers catch exceptions.
		/// </summary>
		protected virtual DateTime DefaultMaxValue
		{
			get
			{
				return DateTime.MaxValue;
			}
		}

		/// <summary>
		/// Override point that raises the MaxValueChanged handlers.
		/// </summary>
		protected virtual void OnMaxValueChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MaxValueChangedEventKey , e );
		}

		[Category("Property Changed")]
		[Description("Raised when the value of the MaxValue property is changed.")]
		public event EventHandler MaxValueChanged
		{
			add
			{
				this.Events.AddHandler( WinCalendar.MaxValueChangedEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.MaxValueChangedEventKey , value );
			}
		}

		/// <summary>
		/// Upper bound for the dates. Unlike MinValue, the setter adjusts only SelectedDate and
		/// then resynchronizes the months so that any past the bound are dropped.
		/// </summary>
		[Description("The maximum datetime value that can be assigned to the calendar.")]
		[Category("Behavior")]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
		public DateTime MaxValue
		{
			get
			{
				object value = this.Properties[ WinCalendar.MaxValuePropertyKey ];
				if( value != null )
					return (DateTime)value;
						
				return this.DefaultMaxValue;
			}
			set
			{
				// The bounds may not cross: a value below MinValue throws
				// ArgumentOutOfRangeException.
				if( (value) < this.MinValue )
					throw( new ArgumentOutOfRangeException( "MaxValue", value, "MaxValue must be greater than or equal to MinValue." ) );
            
				// A selection past the new bound is pulled down to it through the SelectedDate
				// setter, raising SelectedDateChanged.
				if( value < this.SelectedDate )
					this.SelectedDate = value;
            
				// Assigning the default while another value is stored removes the entry; the reset
				// then resynchronizes and raises MaxValueChanged.
				if( this.DefaultMaxValue.Equals( value ) )
					if( !this.MaxValue.Equals( value ) )
					{
						this.ResetMaxValue();
						return;
					}

				this.Properties[ WinCalendar.MaxValuePropertyKey ] = value;

				// SynchronizeCalendarsMonths stops at the first month beyond MaxValue and trims
				// the children after it.
				this.SynchronizeCalendarsMonths();

				this.OnMaxValueChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Removing the bound can make months available again, so the children are resynchronized
		/// before MaxValueChanged is raised.
		/// </summary>
		public void ResetMaxValue()
		{
			if( this.IsPropertyDefined( WinCalendar.MaxValuePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.MaxValuePropertyKey );
            
				this.SynchronizeCalendarsMonths();

				this.OnMaxValueChanged( System.EventArgs.Empty );
			}
		}

		#endregion MaxValue

		#region MonthHeader

		/// <summary>
		/// Replaces the header object with a fresh one and then runs the same resize, hide and
		/// notify steps as a change made inside the header.
		/// </summary>
		public void ResetMonthHeader()
		{
			m_monthHeader = new MonthHeader( this );
			this.InvokeMonthHeaderChangedInternal( System.EventArgs.Empty );
		}

		[Description("The header that displays the month and year of the calendar as well as the next and previous navigation buttons.")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
		public MonthHeader MonthHeader
		{
			// Read-only: the header object itself is modified, and it reports back through
			// InvokeMonthHeaderChangedInternal.
			get
			{
				return m_monthHeader;
			}
		}

		/// <summary>
		/// Override point that raises the MonthHeaderChanged handlers.
		/// </summary>
		protected virtual void OnMonthHeaderChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MonthHeaderChangedEventKey , e );
		}

      [Description( "Raised when the value of the MonthHeader property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler MonthHeaderChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.MonthHeaderChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.MonthHeaderChangedEventKey , value );
         }
      }

		/// <summary>
		/// Entry point for the header object to report that it changed. The month size depends on
		/// the header height, so the layout is recomputed before listeners are told.
		/// </summary>
		internal void InvokeMonthHeaderChangedInternal( EventArgs e )
		{
			// Nothing is done during disposal, when Dispose is tearing down the header and a
			// resize would touch a dying control.
			if( this.Disposing )
				return;
            
			this.UpdateMonthSize();
			// The buttons are hidden after a header change; they reappear on the next
			// UpdateMonthHeaderPosition call when the mouse enters a month.
			this.HideMonthHeader();

			this.OnMonthHeaderChanged( e );
		}

		#endregion MonthHeader

		#region NoneButton

	/// <summary>
	/// The designer writes NoneButton only when a button has been assigned.
	/// </summary>
	private bool ShouldSerializeNoneButton()
	{
		return this.IsPropertyDefined( WinCalendar.NoneButtonPropertyKey );
	}

		/// <summary>
		/// No None button unless one is assigned or created by the (bool, bool) constructors.
		/// </summary>
		protected virtual WinButton DefaultNoneButton
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Override point that raises the NoneButtonChanged handlers.
		/// </summary>
		protected virtual void OnNoneButtonChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.NoneButtonChangedEventKey , e );
		}

      [Description( "Raised when the value of the NoneButton property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler NoneButtonChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.NoneButtonChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.NoneButtonChangedEventKey , value );
         }
      }

		/// <summary>
		/// The external button whose Click sets SelectedDate to NullDate. Assigning a button only
		/// wires its Click; adding it to Controls is left to the caller, as Initialize(bool, bool)
		/// does.
		/// </summary>
		[Description("The WinButton control used as the None button.")]
		[Category("Appearance")]
		public WinButton NoneButton
		{
			get
			{
				object noneButton = this.Properties[ WinCalendar.NoneButtonPropertyKey ];
				if( noneButton != null )
					return (WinButton)noneButton;
                  
				return this.DefaultNoneButton;
			}
			set
			{
				// Assigning the same instance does nothing, so NoneButton_Click is never attached
				// twice.
				WinButton oldValue = this.NoneButton;
				if( oldValue == value )
					return;
            
				// The handler is detached from the outgoing button before anything else, so a
				// replaced or removed button no longer clears the selection.
				if( oldValue != null )
					oldValue.Click -= new EventHandler( this.NoneButton_Click );
            
				// Assigning null removes the stored entry through ResetNoneButton, which raises
				// NoneButtonChanged.
				if( (value == null) && (this.NoneButton != null) )
				{
					this.ResetNoneButton();
					return;
				}

				this.Properties[ WinCalendar.NoneButtonPropertyKey ] = value;

				// Attaching NoneButton_Click to the new button is what makes it work as a None
				// button; the store on the line below repeats the one above.
				value.Click += new EventHandler( this.NoneButton_Click );
            
				this.Properties[ WinCalendar.NoneButtonPropertyKey ] = value;
				this.OnNoneButtonChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Removes the stored button and raises NoneButtonChanged; detaching the Click handler is
		/// done by the setter, not here.
		/// </summary>
		public void ResetNoneButton()
		{
			if( this.IsPropertyDefined( WinCalendar.NoneButtonPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.NoneButtonPropertyKey );

				this.OnNoneButtonChanged( System.EventArgs.Empty );
			}
		}

		#endregion NoneButton
      
		#region TodayButton

	/// <summary>
	/// The designer writes TodayButton only when a button has been assigned.
	/// </summary>
	private bool ShouldSerializeTodayButton()
	{
		return this.IsPropertyDefined( WinCalendar.TodayButtonPropertyKey );
	}

		/// <summary>
		/// No Today button unless one is assigned or created by the (bool, bool) constructors.
		/// </summary>
		protected virtual WinButton DefaultTodayButton
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Override point that raises the TodayButtonChanged handlers.
		/// </summary>
		protected virtual void OnTodayButtonChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.TodayButtonChangedEventKey , e );
		}

      [Description( "Raised when the value of the TodayButton property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler TodayButtonChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.TodayButtonChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.TodayButtonChangedEventKey , value );
         }
      }

		/// <summary>
		/// The external button whose Click selects today and scrolls it into view. It follows the
		/// same wiring rules as NoneButton.
		/// </summary>
		[Category("Appearance")]
		[Description("The WinButton control used as the Today button.")]
		public WinButton TodayButton
		{
			get
			{
				object todayButton = this.Properties[ WinCalendar.TodayButtonPropertyKey ];
				if( todayButton != null ) 
					return (WinButton)todayButton;
                  
				return this.DefaultTodayButton;
			}
			set
			{
				// Assigning the same instance returns early, keeping a single TodayButton_Click
				// subscription per button.
				WinButton oldValue = this.TodayButton;
            
				if( oldValue == value )
					return;
            
				// The outgoing button is unhooked first, so it no longer changes the selection.
				if( oldValue != null )
					oldValue.Click -= new EventHandler( this.TodayButton_Click );
            
				// Null goes through ResetTodayButton, which removes the entry and raises
				// TodayButtonChanged.
				if( (value == null) && (this.TodayButton != null) )
				{
					this.ResetTodayButton();
					return;
				}

				this.Properties[ WinCalendar.TodayButtonPropertyKey ]	= value;

				// Hooking Click is the only coupling between the button and the calendar.
				value.Click += new EventHandler( this.TodayButton_Click );
            
				this.Properties[ WinCalendar.TodayButtonPropertyKey ] = value;
				this.OnTodayButtonChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Removes the stored button and notifies listeners; the Click handler was already removed
		/// by the setter.
		/// </summary>
		public void ResetTodayButton()
		{
			if( this.IsPropertyDefined( WinCalendar.TodayButtonPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.TodayButtonPropertyKey );
				this.OnTodayButtonChanged( System.EventArgs.Empty );
			}
		}

		#endregion TodayButton

		#region WeekDaysHeader
		/// <summary>
		/// A new header takes the old one's place with its default settings. Unlike
		/// OnDaysBordersChanged, this path does not resize or repaint the control itself.
		/// </summary>
		public void ResetWeekDaysHeader()
		{
			m_weekDaysHeader = new WeekDaysHeader( this );
			this.OnWeekDaysHeaderChanged( System.EventArgs.Empty );
		}

		[Description("The header that displays the names of the days of the week. (Sunday, Monday, Tuesday, etc...).")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
		public WeekDaysHeader WeekDaysHeader
		{
			// Read-only: the header object is changed in place and reports back through
			// InvokeWeekDaysHeaderChangedInternal.
			get
			{
				return m_weekDaysHeader;
			}
		}

		/// <summary>
		/// Override point that raises the WeekDaysHeaderChanged handlers.
		/// </summary>
		protected virtual void OnWeekDaysHeaderChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.WeekDaysHeaderChangedEventKey , e );
		}
      
      [Description("Raised when the value of the WeekDaysHeader property is changed.")]
      [Category("Property Changed")]
      public event EventHandler WeekDaysHeaderChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.WeekDaysHeaderChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.WeekDaysHeaderChangedEventKey , value );
         }
      }
      
		/// <summary>
		/// Called by the week-days header after it changes. Its height enters MonthSize, so the
		/// layout is recomputed and the control repainted before listeners are told.
		/// </summary>
		internal void InvokeWeekDaysHeaderChangedInternal( EventArgs e )
		{
			this.UpdateMonthSize();
			this.Invalidate();
			this.OnWeekDaysHeaderChanged( e );
		}

		#endregion WeekDaysHeader

		#region BackColor

		/// <summary>
		/// The default background colour; DefaultHotBackColor and DefaultPreviewDaysBackColor read
		/// BackColor, so they follow whatever background is in effect.
		/// </summary>
		protected internal virtual Color DefaultBackColor
		{
			get
			{
				return SystemColors.ControlLightLight;
			}
		}

		/// <summary>
		/// Overrides Control.ResetBackColor so the designer's reset returns to DefaultBackColor and
		/// the months are repainted.
		/// </summary>
		public override void ResetBackColor()
		{
			if( this.IsPropertyDefined( WinCalendar.BackColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.BackColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnBackColorChanged( System.EventArgs.Empty );
			}
		}
      
		/// <summary>
		/// The designer writes BackColor only when a colour has been stored explicitly.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return this.IsPropertyDefined( WinCalendar.BackColorPropertyKey );
		}

      [Description( "Raised when the value of the BackColor property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler BackColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.BackColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.BackColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Raises this class's BackColorChanged handlers from its own event list;
		/// base.OnBackColorChanged is not called here.
		/// </summary>
		protected override void OnBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( WinCalendar.BackColorChangedEventKey , e );
		}

		/// <summary>
		/// Read from this control's Properties store rather than from Control.BackColor, so a
		/// parent's background is not inherited.
		/// </summary>
		[Description("The background color of the calendar")]
		[Category("Appearance")]
		public override Color BackColor
		{
			get
			{
				//See public void ResetBackColor()
				object color = this.GetPropertyValue( WinCalendar.BackColorPropertyKey );
				if( color != null )
					return (Color)color;
                  
				return this.DefaultBackColor;
			}
			set
			{
				// Color.Empty means no explicit colour, so the stored entry is removed and
				// DefaultBackColor applies.
				if( value.IsEmpty )
				{
					this.ResetBackColor();
					return;
				}
				
				// Assigning the colour already stored does nothing; the default colour, when
				// unset, is not stored, so assigning it explicitly does store it.
				if( value.Equals( this.GetPropertyValue( WinCalendar.BackColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.BackColorPropertyKey ] = value;
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnBackColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion BackColor

		#region DaysBorders

		/// <summary>
		/// Raised by OnDaysBordersChanged after the layout has been refreshed.
		/// </summary>
		[Description("Raised when the value of the DaysBorders property is changed.")]
		[Category("Property Changed")]
		public event EventHandler DaysBordersChanged
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DaysBordersChangedEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DaysBordersChangedEventKey , value );
			}
		}

		/// <summary>
		/// A new borders object takes the place of the old one, and the change is handled like any
		/// other border change.
		/// </summary>
		public void ResetDaysBorders()
		{
			m_daysBorders = new DaysBorders( this );
			this.OnDaysBordersChanged( System.EventArgs.Empty );
		}

		/// <summary>
		/// Also called by the borders object when it changes. Border widths can change cell
		/// spacing, so the size is recomputed and the control repainted before the event is raised.
		/// </summary>
		protected internal virtual void OnDaysBordersChanged( EventArgs e )
		{
			this.UpdateMonthSize();
			this.Invalidate();
			this.RaiseEvent( WinCalendar.DaysBordersChangedEventKey , e );
		}

		/// <summary>
		/// Read-only: the borders object is changed in place and reports back through
		/// OnDaysBordersChanged.
		/// </summary>
		[Description("The borders surrounding the days in the calendar month(s).")]
      [Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
		public DaysBorders DaysBorders
		{
			get
			{
				return m_daysBorders;
			}
		}

		#endregion DaysBorders 

		#region BorderStyle

		/// <summary>
		/// FixedSingle, which CreateParams turns into a one-pixel WS_BORDER.
		/// </summary>
		protected internal virtual BorderStyle DefaultBorderStyle
		{
			get
			{
				return BorderStyle.FixedSingle;
			}
		}

		/// <summary>
		/// Reverting needs UpdateStyles so the window re-reads CreateParams and drops the old
		/// border style.
		/// </summary>
		public void ResetBorderStyle()
		{
			if( this.IsPropertyDefined( WinCalendar.BorderStylePropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.BorderStylePropertyKey );

				this.UpdateStyles();
				this.OnBorderStyleChanged(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// The designer writes BorderStyle only when a non-default style is stored.
		/// </summary>
		private bool ShouldSerializeBorderStyle()
		{
			return this.IsPropertyDefined( WinCalendar.BorderStylePropertyKey );
		}

      [Description( "Raised when the value of the BorderStyle property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler BorderStyleChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.BorderStyleChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.BorderStyleChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the BorderStyleChanged handlers.
		/// </summary>
		protected virtual void OnBorderStyleChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.BorderStyleChangedEventKey , e );
		}

		/// <summary>
		/// Chooses the window border set in CreateParams; GetPreferredWidth and GetPreferredHeight
		/// add 2 pixels for FixedSingle and 4 for Fixed3D.
		/// </summary>
		[Description("The border style of the calendar.")]
		[Category("Appearance")]
		public BorderStyle BorderStyle
		{
			get
			{
				//See public void ResetBorderStyle()
				object value = this.GetPropertyValue( WinCalendar.BorderStylePropertyKey );
				if( value != null )
					return( (BorderStyle)value );
						
				return this.DefaultBorderStyle;
			}
			set
			{
				// Undefined enum values and the default style both fall back to the reset path, so
				// only a defined non-default style is ever stored.
				if( !Enum.IsDefined( typeof( BorderStyle ), value ) || ( value == this.DefaultBorderStyle ) )
				{
					this.ResetBorderStyle();
					return;
				}
				
				if( value.Equals( this.GetPropertyValue( WinCalendar.BorderStylePropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.BorderStylePropertyKey ] = value;

				// UpdateStyles reapplies the window styles, which rebuilds the border from
				// CreateParams.
				this.UpdateStyles();
				this.OnBorderStyleChanged( System.EventArgs.Empty );
			}
		}

		#endregion BorderStyle

		#region IntegralHeight

		/// <summary>
		/// Returns IntegralHeight to true and resizes the control so its height snaps to whole
		/// months again.
		/// </summary>
		public void ResetIntegralHeight()
		{
			if( this.IsPropertyDefined( WinCalendar.IntegralHeightPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.IntegralHeightPropertyKey );
				this.UpdateMonthSize();
				this.OnIntegralHeightChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the IntegralHeight property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler IntegralHeightChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.IntegralHeightChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.IntegralHeightChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the IntegralHeightChanged handlers.
		/// </summary>
		protected virtual void OnIntegralHeightChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.IntegralHeightChangedEventKey , e );
		}

		/// <summary>
		/// When true, RecalculateHeight snaps the height to fit whole rows of months; when false
		/// the height is kept and the rows are centred by CalculateTopLeftOffset.
		/// </summary>
		[Description("Indicates if the height of the control should be adjusted to completely display the last visible item.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool IntegralHeight
		{
			get
			{
				//See public void ResetIntegralHeight()
				object value = this.GetPropertyValue( WinCalendar.IntegralHeightPropertyKey );

				// Only false is ever stored, so a missing entry reads as true.
				return ( value == null ) || ( (bool)value );
			}
			set
			{
				// true is the default, so assigning it removes any stored false.
				if( value )
				{
					this.ResetIntegralHeight();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinCalendar.IntegralHeightPropertyKey ) ) )
					return;

				this.Properties[ WinCalendar.IntegralHeightPropertyKey ] = value;
				this.UpdateMonthSize();
				
				this.OnIntegralHeightChanged( System.EventArgs.Empty );
			}
		}

		#endregion IntegralHeight

		#region IntegralWidth

		/// <summary>
		/// Returns IntegralWidth to true and resizes so the width snaps to whole months.
		/// </summary>
		public void ResetIntegralWidth()
		{
			if( this.IsPropertyDefined( WinCalendar.IntegralWidthPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.IntegralWidthPropertyKey );
				this.UpdateMonthSize();
				this.OnIntegralWidthChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the IntegralWidth property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler IntegralWidthChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.IntegralWidthChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.IntegralWidthChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the IntegralWidthChanged handlers.
		/// </summary>
		protected virtual void OnIntegralWidthChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.IntegralWidthChangedEventKey , e );
		}

		/// <summary>
		/// When true, RecalculateWidth snaps the width to whole columns of months; when false the
		/// width is kept and the columns are centred.
		/// </summary>
		[Description("Indicates if the width of the control should be adjusted to completely display the visible items.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool IntegralWidth
		{
			get
			{
				//See public void ResetIntegralWidth()
				object value = this.GetPropertyValue( WinCalendar.IntegralWidthPropertyKey );
				// Only false is stored, so a missing entry reads as true.
				return ( value == null ) || ( (bool)value );
			}
			set
			{
				// Assigning the default true removes the stored entry instead of storing it.
				if( value )
				{
					this.ResetIntegralWidth();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinCalendar.IntegralWidthPropertyKey ) ) )
					return;

				this.Properties[ WinCalendar.IntegralWidthPropertyKey ] = value;
				this.UpdateMonthSize();

				this.OnIntegralWidthChanged( System.EventArgs.Empty );
			}
		}

		#endregion IntegralWidth

      #region HorizontalSpacing

		/// <summary>
		/// Removes the stored gap and relays out, since spacing enters the column count and
		/// positions.
		/// </summary>
		public void ResetHorizontalSpacing()
		{
			if( this.IsPropertyDefined( WinCalendar.HorizontalSpacingPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.HorizontalSpacingPropertyKey );
				this.UpdateMonthSize();
				this.OnHorizontalSpacingChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the HorizontalSpacing property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler HorizontalSpacingChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.HorizontalSpacingChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.HorizontalSpacingChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the HorizontalSpacingChanged handlers.
		/// </summary>
		protected virtual void OnHorizontalSpacingChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.HorizontalSpacingChangedEventKey , e );
		}

		/// <summary>
		/// Pixels between adjacent month columns. It is added once fewer times than there are
		/// columns, so a single column has no gap.
		/// </summary>
		[Description("The horizontal spacing between months, in pixels.")]
      [Category("Appearance")]
		[DefaultValue(0)]
		public int HorizontalSpacing
		{
			get
			{
				//See public void ResetHorizontalSpacing()
				object value = this.GetPropertyValue( WinCalendar.HorizontalSpacingPropertyKey );

				// No stored value means 0 pixels.
				return ( value == null ) ? 0 : (int)value ;
			}
			set
			{
				// Zero is the default and is never stored; assigning it clears any stored gap.
				if( value == 0 )
				{
					this.ResetHorizontalSpacing();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinCalendar.HorizontalSpacingPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.HorizontalSpacingPropertyKey ] = value;
				this.UpdateMonthSize();

				this.OnHorizontalSpacingChanged( System.EventArgs.Empty );
			}
		}

		#endregion HorizontalSpacing

		#region VerticalSpacing

		/// <summary>
		/// Removes the stored gap and relays out the rows.
		/// </summary>
		public void ResetVerticalSpacing()
		{
			if( this.IsPropertyDefined( WinCalendar.VerticalSpacingPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.VerticalSpacingPropertyKey );
				this.UpdateMonthSize();
				this.OnVerticalSpacingChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the VerticalSpacing property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler VerticalSpacingChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.VerticalSpacingChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.VerticalSpacingChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the VerticalSpacingChanged handlers.
		/// </summary>
		protected virtual void OnVerticalSpacingChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.VerticalSpacingChangedEventKey , e );
		}

		/// <summary>
		/// Pixels between month rows; it enters GetPreferredNumberRows, GetPreferredHeight,
		/// CalculateTopLeftOffset and the row positions in RepositionCalendars.
		/// </summary>
		[Description("The vertical spacing between months, in pixels.")]
      [Category("Appearance")]
		[DefaultValue(0)]
		public int VerticalSpacing
		{
			get
			{
				//See public void ResetVerticalSpacing()
				object value = this.GetPropertyValue( WinCalendar.VerticalSpacingPropertyKey );

				// No stored value means 0 pixels.
				return ( value == null ) ? 0 : (int)value ;
			}
			set
			{
				// Zero is never stored; assigning it removes any stored gap.
				if( value == 0 )
				{
					this.ResetVerticalSpacing();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinCalendar.VerticalSpacingPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.VerticalSpacingPropertyKey ] = value;
				this.UpdateMonthSize();

				this.OnVerticalSpacingChanged( System.EventArgs.Empty );
			}
		}

		#endregion VerticalSpacing

		#region DayMargins

		/// <summary>
		/// No padding inside a day cell by default. A new instance is returned on each call.
		/// </summary>
		protected internal virtual Margins DefaultDayMargins
		{
			get
			{
				return( new Margins( 0, 0, 0, 0 ) );
			}
		}

		/// <summary>
		/// Compares the current DayMargins with a freshly built default and acts only when they
		/// differ.
		/// </summary>
		public void ResetDayMargins()
		{
			if( this.DayMargins != this.DefaultDayMargins )
			{
				this.RemovePropertyValue( WinCalendar.DayMarginsKey );

				this.UpdateMonthSize();
				this.OnDayMarginsChanged( System.EventArgs.Empty );
			}
		}

	/// <summary>
	/// The designer writes DayMargins only when they differ from the defaults.
	/// </summary>
	private bool ShouldSerializeDayMargins()
	{
		return this.DayMargins != this.DefaultDayMargins;
	}

      [Description( "Raised when the value of the DayMargins property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler DayMarginsChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.DayMarginsChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.DayMarginsChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the DayMarginsChanged handlers.
		/// </summary>
		protected virtual void OnDayMarginsChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.DayMarginsChangedEventKey , e );
		}

		/// <summary>
		/// Padding inside each day cell. UpdateMonthSize adds it to the measured cell size, and
		/// OnPaintDay shrinks the text rectangle by it.
		/// </summary>
		[Description("The margins surrounding each day in the calendar months.")]
		[Category("Appearance")]
		public Margins DayMargins
		{
			get
			{
				//See public void ResetDayMargins()
				object margins = this.GetPropertyValue( WinCalendar.DayMarginsKey );
				if( margins != null )
					return (Margins)margins;
                  
				return this.DefaultDayMargins;
			}
			set
			{
				// Equal margins do nothing, so no resize or event happens.
				if( value.Equals( this.DayMargins ) )
					return;
				
				// Assigning the default removes the stored entry instead of storing it.
				if( value == this.DefaultDayMargins )
				{
					this.ResetDayMargins();
					return;
				}
				
				this.Properties[ WinCalendar.DayMarginsKey ] = value;

				this.UpdateMonthSize();
				this.OnDayMarginsChanged( System.EventArgs.Empty );
			}
		}

		#endregion DayMargins

		#region MonthDaysMargins

		/// <summary>
		/// Padding around each month's 7 by 6 block of days: 1, 1, 1 and 2 pixels as passed to
		/// Margins.
		/// </summary>
		protected internal virtual Margins DefaultMonthDaysMargins
		{
			get
			{
				return( new Margins( 1, 1, 1, 2 ) );
			}
		}

		/// <summary>
		/// Reverts only when the current margins differ from the default, then relays out and
		/// notifies.
		/// </summary>
		public void ResetMonthDaysMargins()
		{
			if( this.MonthDaysMargins != this.DefaultMonthDaysMargins )
			{
				this.RemovePropertyValue( WinCalendar.MonthDaysMarginsKey );

				this.UpdateMonthSize();
				this.OnMonthDaysMarginsChanged( System.EventArgs.Empty );
			}
		}

	/// <summary>
	/// The designer writes these margins only when they differ from the default.
	/// </summary>
	private bool ShouldSerializeMonthDaysMargins()
	{
		return this.MonthDaysMargins != this.DefaultMonthDaysMargins;
	}

      [Description( "Raised when the value of the MonthDaysMargins property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler MonthDaysMarginsChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.MonthDaysMarginsChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.MonthDaysMarginsChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the MonthDaysMarginsChanged handlers.
		/// </summary>
		protected virtual void OnMonthDaysMarginsChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MonthDaysMarginsChangedEventKey , e );
		}

		/// <summary>
		/// Enters MonthSize: the left and right values are added to the width, and the top and
		/// bottom values to the height.
		/// </summary>
		[Description("The width, in pixels, of the margins surrounding the days in the calendar.")]
		[Category("Appearance")]
		public Margins MonthDaysMargins
		{
			get
			{
				//See public void ResetMonthDaysMargins()
				object margins = this.GetPropertyValue( WinCalendar.MonthDaysMarginsKey );
				if( margins != null )
					return (Margins)margins;

				return this.DefaultMonthDaysMargins;
			}
			set
			{
				// Assigning margins equal to the current ones does nothing.
				if( value.Equals( this.MonthDaysMargins ) )
					return;
				
				// The default is never stored; assigning it removes any stored margins.
				if( value == this.DefaultMonthDaysMargins )
				{
					this.ResetMonthDaysMargins();
					return;
				}
				
            this.Properties[ WinCalendar.MonthDaysMarginsKey ] = value;

				this.UpdateMonthSize();
				this.OnMonthDaysMarginsChanged( System.EventArgs.Empty );
			}
		}

		#endregion MonthDaysMargins

		#region MonthMargins

		/// <summary>
		/// Padding around each whole month, inside its bounds: 2, 2, 0 and 4 pixels as passed to
		/// Margins.
		/// </summary>
		protected internal virtual Margins DefaultMonthMargins
		{
			get
			{
				return( new Margins( 2, 2, 0, 4 ) );
			}
		}

		/// <summary>
		/// Reverts only when the current margins differ from the default.
		/// </summary>
		public void ResetMonthMargins()
		{
			if( this.MonthMargins != this.DefaultMonthMargins )
			{
				this.RemovePropertyValue( WinCalendar.MonthMarginsKey );

				this.UpdateMonthSize();
				this.OnMonthMarginsChanged( System.EventArgs.Empty );
			}
		}

	/// <summary>
	/// The designer writes MonthMargins only when they differ from the default.
	/// </summary>
	private bool ShouldSerializeMonthMargins()
	{
		return this.MonthMargins != this.DefaultMonthMargins;
	}

      [Description( "Raised when the value of the MonthMargins property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler MonthMarginsChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.MonthMarginsChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.MonthMarginsChangedEventKey , value );
         }
      }
      
		/// <summary>
		/// Override point that raises the MonthMarginsChanged handlers.
		/// </summary>
		protected virtual void OnMonthMarginsChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MonthMarginsChangedEventKey , e );
		}

		/// <summary>
		/// Enters MonthSize and also UpdateMonthHeaderPosition, which insets the header buttons by
		/// the left, top and right values.
		/// </summary>
		[Description("The width, in pixels, of the margins surrounding each month in the calendar.")]
		[Category("Appearance")]
		public Margins MonthMargins
		{
			get
			{
				//See public void ResetMonthMargins()
				object margins = this.GetPropertyValue( WinCalendar.MonthMarginsKey );
				if( margins != null )
					return (Margins)margins;

				return this.DefaultMonthMargins;
			}
			set
			{
				// Assigning margins equal to the current ones does nothing.
				if( value.Equals( this.MonthMargins ) )
					return;
				
				// The default is never stored; assigning it removes any stored margins.
				if( value == this.DefaultMonthMargins )
				{
					this.ResetMonthMargins();
					return;
				}
				
				this.Properties[ WinCalendar.MonthMarginsKey ] = value;

				this.UpdateMonthSize();
				this.OnMonthMarginsChanged( System.EventArgs.Empty );
			}
		}

		#endregion MonthMargins

		#region Margins

		/// <summary>
		/// One pixel on every side. Initialize(bool, bool) replaces this with a 17-pixel bottom
		/// margin to make room for the buttons.
		/// </summary>
		protected internal virtual Margins DefaultMargins
		{
			get
			{
				return( new Margins( 1, 1, 1, 1 ) );
			}
		}

		/// <summary>
		/// Reverts only when the current margins differ from the default.
		/// </summary>
		public void ResetMargins()
		{
			if( this.Margins != this.DefaultMargins )
			{
				this.RemovePropertyValue( WinCalendar.MarginsKey );

				this.UpdateMonthSize();
				this.OnMarginsChanged( System.EventArgs.Empty );
			}
		}

	/// <summary>
	/// The designer writes Margins only when they differ from the default.
	/// </summary>
	private bool ShouldSerializeMargins()
	{
		return this.Margins != this.DefaultMargins;
	}

      [Description( "Raised when the value of the Margins property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler MarginsChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.MarginsChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.MarginsChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the MarginsChanged handlers.
		/// </summary>
		protected virtual void OnMarginsChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.MarginsChangedEventKey , e );
		}

		/// <summary>
		/// Space between the border and the grid of months. It is subtracted before counting how
		/// many months fit and added back in GetPreferredWidth and GetPreferredHeight.
		/// </summary>
		[Description("The width of the margins, in pixels, of the calendar.")]
		[Category("Appearance")]
		public Margins Margins
		{
			get
			{
				//See public void ResetMargins()
				object margins = this.GetPropertyValue( WinCalendar.MarginsKey );
				if( margins != null )
					return (Margins)margins;
                  
				return this.DefaultMargins;
			}
			set
			{
				// Assigning margins equal to the current ones does nothing.
				if( value.Equals( this.Margins ) )
					return;
				
				// The default is never stored; assigning it removes any stored margins.
				if( value == this.DefaultMargins )
				{
					this.ResetMargins();
					return;
				}

				this.Properties[ WinCalendar.MarginsKey ] = value;

				this.UpdateMonthSize();
				this.OnMarginsChanged( System.EventArgs.Empty );
			}
		}

		#endregion Margins

		#region SelectionForeColor

		/// <summary>
		/// The system highlight text colour.
		/// </summary>
		protected internal virtual Color DefaultSelectionForeColor
		{
			get
			{
				return SystemColors.HighlightText;
			}
		}

		/// <summary>
		/// Removes the stored colour and repaints with the default.
		/// </summary>
		public void ResetSelectionForeColor()
		{
			if( this.IsPropertyDefined( WinCalendar.SelectionForeColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.SelectionForeColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnSelectionForeColorChanged( System.EventArgs.Empty );
			}
		}
      
		/// <summary>
		/// The designer writes SelectionForeColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeSelectionForeColor()
		{
			return this.IsPropertyDefined( WinCalendar.SelectionForeColorPropertyKey );
		}

      [Description( "Raised when the value of the SelectionForeColor property is changed.." )]
      [Category( "Property Changed" )]
      public event System.EventHandler SelectionForeColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.SelectionForeColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.SelectionForeColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the SelectionForeColorChanged handlers.
		/// </summary>
		protected virtual void OnSelectionForeColorChanged( EventArgs e )
		{
			this.RaiseEvent( WinCalendar.SelectionForeColorChangedEventKey , e );
		}

		[Description("The selection foreground color of the calendar.")]
		[Category("Appearance")]
		public Color SelectionForeColor
		{
			get
			{
				//See public void ResetSelectionForeColor()
				object color = this.GetPropertyValue( WinCalendar.SelectionForeColorPropertyKey );
				if( color != null )
					return (Color)color;

				return this.DefaultSelectionForeColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed and the default applies.
				if( value.IsEmpty )
				{
					this.ResetSelectionForeColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.SelectionForeColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.SelectionForeColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnSelectionForeColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion SelectionForeColor

		#region SelectionBackColor

		/// <summary>
		/// The system highlight colour.
		/// </summary>
		protected internal virtual Color DefaultSelectionBackColor
		{
			get
			{
				return SystemColors.Highlight;
			}
		}

		/// <summary>
		/// Removes the stored colour and repaints with the default.
		/// </summary>
		public void ResetSelectionBackColor()
		{
			if( this.IsPropertyDefined( WinCalendar.SelectionBackColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.SelectionBackColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnSelectionBackColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes SelectionBackColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeSelectionBackColor()
		{
			return this.IsPropertyDefined( WinCalendar.SelectionBackColorPropertyKey );
		}

      [Description( "Raised when the value of the SelectionBackColor property is changed.." )]
      [Category( "Property Changed" )]
      public event System.EventHandler SelectionBackColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.SelectionBackColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.SelectionBackColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the SelectionBackColorChanged handlers.
		/// </summary>
		protected virtual void OnSelectionBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( WinCalendar.SelectionBackColorChangedEventKey , e );
		}

		[Description("The selection background color of the calendar.")]
		[Category("Appearance")]
		public Color SelectionBackColor
		{
			get
			{
				//See public void ResetSelectionBackColor()
				object color = this.GetPropertyValue( WinCalendar.SelectionBackColorPropertyKey );
				if( color != null )
					return (Color)color;
						
				return this.DefaultSelectionBackColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetSelectionBackColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.SelectionBackColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.SelectionBackColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnSelectionBackColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion SelectionBackColor

		#region TodayForeColor

		/// <summary>
		/// Follows ForeColor, so while this is unset today's text colour changes along with the
		/// control's foreground.
		/// </summary>
		protected virtual Color DefaultTodayForeColor
		{
			get
			{
				return this.ForeColor;
			}
		}

		/// <summary>
		/// Removes the stored colour so TodayForeColor again follows ForeColor, then repaints.
		/// </summary>
		public void ResetTodayForeColor()
		{
			if( this.IsPropertyDefined( WinCalendar.TodayForeColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.TodayForeColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnTodayForeColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes TodayForeColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeTodayForeColor()
		{
			return this.IsPropertyDefined( WinCalendar.TodayForeColorPropertyKey );
		}

      [Description( "Raised when the value of the TodayForeColor property is changed.." )]
      [Category( "Property Changed" )]
      public event System.EventHandler TodayForeColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.TodayForeColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.TodayForeColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the TodayForeColorChanged handlers.
		/// </summary>
		protected virtual void OnTodayForeColorChanged( EventArgs e )
		{
			this.RaiseEvent( WinCalendar.TodayForeColorChangedEventKey , e );
		}

		[Description("The foreground color of the present date (DateTime.Now).")]
		[Category("Appearance")]
		public Color TodayForeColor
		{
			get
			{
				//See public void ResetTodayForeColor()
				object color = this.GetPropertyValue( WinCalendar.TodayForeColorPropertyKey );
				if( color != null )
					return (Color)color;
						
				return this.DefaultTodayForeColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetTodayForeColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.TodayForeColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.TodayForeColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnTodayForeColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion TodayForeColor
      
		#region TodayBackColor

		/// <summary>
		/// The system control colour.
		/// </summary>
		protected internal virtual Color DefaultTodayBackColor
		{
			get
			{
				return SystemColors.Control;
			}
		}

		/// <summary>
		/// Removes the stored colour and repaints with the default.
		/// </summary>
		public void ResetTodayBackColor()
		{
			if( this.IsPropertyDefined( WinCalendar.TodayBackColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.TodayBackColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnTodayBackColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes TodayBackColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeTodayBackColor()
		{
			return this.IsPropertyDefined( WinCalendar.TodayBackColorPropertyKey );
		}

      [Description( "Raised when the value of the TodayBackColor property is changed.." )]
      [Category( "Property Changed" )]
      public event System.EventHandler TodayBackColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.TodayBackColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.TodayBackColorChangedEventKey , value );
         }
      }
      
		/// <summary>
		/// Override point that raises the TodayBackColorChanged handlers.
		/// </summary>
		protected virtual void OnTodayBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( WinCalendar.TodayBackColorChangedEventKey , e );
		}

		[Description("The background color of the present date (DateTime.Now).")]
		[Category("Appearance")]
		public Color TodayBackColor
		{
			get
			{
				//See public void ResetTodayBackColor()
				object color = this.GetPropertyValue( WinCalendar.TodayBackColorPropertyKey );
				if( color != null )
					return (Color)color;

				return this.DefaultTodayBackColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetTodayBackColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.TodayBackColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.TodayBackColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnTodayBackColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion TodayBackColor

		#region ShowPreviewDays

		/// <summary>
		/// Compares values rather than testing for a stored entry; the setter never stores the
		/// default, so the two tests agree.
		/// </summary>
		private bool ShouldSerializeShowPreviewDays()
		{
			return( this.ShowPreviewDays != this.DefaultShowPreviewDays );
		}

		/// <summary>
		/// Removes the stored entry; UpdateMonthSize then reapplies the preview flags on the first
		/// and last month.
		/// </summary>
		public void ResetShowPreviewDays()
		{
			if( this.IsPropertyDefined( WinCalendar.ShowPreviewDaysPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.ShowPreviewDaysPropertyKey );
				this.UpdateMonthSize();
				this.OnShowPreviewDaysChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the ShowPreviewDays property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler ShowPreviewDaysChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.ShowPreviewDaysChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.ShowPreviewDaysChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the ShowPreviewDaysChanged handlers.
		/// </summary>
		protected virtual void OnShowPreviewDaysChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.ShowPreviewDaysChangedEventKey , e );
		}

		/// <summary>
		/// Preview days are shown unless a subclass overrides this default.
		/// </summary>
		protected virtual bool DefaultShowPreviewDays
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether days of the neighbouring months are drawn. Only the first month can show
		/// previous-month days and only the last next-month days, as set in OnLayout and
		/// UpdateMonthSize.
		/// </summary>
		[Description("Indicates if the days from the previous and next months should be displayed.")]
		[Category("Appearance")]
		public bool ShowPreviewDays
		{
			get
			{
				//See public void ResetShowPreviewDays()
				object show = this.GetPropertyValue( WinCalendar.ShowPreviewDaysPropertyKey );
				if( show != null )
					return (bool)show;
						
				return this.DefaultShowPreviewDays;
			}
			set
			{
				// The default is never stored; assigning it removes the stored entry.
				if( value == this.DefaultShowPreviewDays )
				{
					this.ResetShowPreviewDays();
					return;
				}
				
				// Assigning the value already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.ShowPreviewDaysPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.ShowPreviewDaysPropertyKey ] = value;

				this.UpdateMonthSize();

				// Every child's preview flags are cleared. Only the false value gets this far,
				// since true is the default and takes the reset path above.
				int count = m_calendars.Count;
				for( int i = 0; i < count; i++ )
				{
					( (SingleMonthCalendar)m_calendars[ i ] ).PreviewDaysVisibility = PreviewDaysVisibility.None;
				}

				this.OnShowPreviewDaysChanged( System.EventArgs.Empty );
			}
		}

		#endregion ShowPreviewDays

		#region HighlightToday

		/// <summary>
		/// Returns HighlightToday to true; today's cell is then painted with the hot button
		/// background again.
		/// </summary>
		public void ResetHighlightToday()
		{
			if( this.IsPropertyDefined( WinCalendar.HighlightTodayPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.HighlightTodayPropertyKey );
				this.UpdateMonthSize();
				this.OnHighlightTodayChanged( System.EventArgs.Empty );
			}
		}

      [Description( "Raised when the value of the HighlightToday property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler HighlightTodayChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.HighlightTodayChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.HighlightTodayChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the HighlightTodayChanged handlers.
		/// </summary>
		protected virtual void OnHighlightTodayChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.HighlightTodayChangedEventKey , e );
		}

		/// <summary>
		/// Read by OnPaintDayBackground, which paints today's cell with the hot button style unless
		/// today is also the selected date.
		/// </summary>
		[Description("Indicates if the present date (DateTime.Now) should be highlighted.")]
		[Category("Appearance")]
		[DefaultValue( true )]
		public bool HighlightToday
		{
			get
			{
				//See public void ResetHighlightToday()
				object value = this.GetPropertyValue( WinCalendar.HighlightTodayPropertyKey );
				
				// Only false is stored, so a missing entry reads as true.
				return ( value == null ) || ( (bool)value );
			}
			set
			{
				// Assigning true removes the stored entry.
				if( value )
				{
					this.ResetHighlightToday();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinCalendar.HighlightTodayPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.HighlightTodayPropertyKey ] = value;

				this.UpdateMonthSize();
				this.OnHighlightTodayChanged( System.EventArgs.Empty );
			}
		}

		#endregion HighlightToday

		#region HotBackColor

		/// <summary>
		/// Follows BackColor, so until it is set the hover background matches the calendar
		/// background.
		/// </summary>
		protected internal virtual Color DefaultHotBackColor
		{
			get
			{
				return( this.BackColor );
			}
		}

		/// <summary>
		/// Removes the stored colour so HotBackColor follows BackColor again.
		/// </summary>
		public void ResetHotBackColor()
		{
			if( this.IsPropertyDefined( WinCalendar.HotBackColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.HotBackColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnHotBackColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes HotBackColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeHotBackColor()
		{
			return this.IsPropertyDefined( WinCalendar.HotBackColorPropertyKey );
		}

      [Description( "Raised when the value of the HotBackColor property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler HotBackColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.HotBackColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.HotBackColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the HotBackColorChanged handlers.
		/// </summary>
		protected virtual void OnHotBackColorChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.HotBackColorChangedEventKey , e );
		}

		[Description("The background color displayed when the mouse passes over a day.")]
		[Category("Appearance")]
		public Color HotBackColor
		{
			get
			{
				//See public void ResetHotBackColor()
				object color = this.GetPropertyValue( WinCalendar.HotBackColorPropertyKey );
				if( color != null )
					return (Color)color;
                  
				return this.DefaultHotBackColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetHotBackColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.HotBackColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.HotBackColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnHotBackColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion HotBackColor

		#region HotForeColor

		/// <summary>
		/// The system window text colour.
		/// </summary>
		protected internal virtual Color DefaultHotForeColor
		{
			get
			{
				return SystemColors.WindowText;
			}
		}

		/// <summary>
		/// Removes the stored colour and repaints.
		/// </summary>
		public void ResetHotForeColor()
		{
			if( this.IsPropertyDefined( WinCalendar.HotForeColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.HotForeColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnHotForeColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes HotForeColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializeHotForeColor()
		{
			return this.IsPropertyDefined( WinCalendar.HotForeColorPropertyKey );
		}

      [Description( "Raised when the value of the HotForeColor property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler HotForeColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.HotForeColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.HotForeColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the HotForeColorChanged handlers.
		/// </summary>
		protected virtual void OnHotForeColorChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.HotForeColorChangedEventKey , e );
		}

		[Description("The foreground color displayed when the mouse passes over a day.")]
		[Category("Appearance")]
		public Color HotForeColor
		{
			get
			{
				//See public void ResetHotForeColor()
				object color = this.GetPropertyValue( WinCalendar.HotForeColorPropertyKey );
				if( color != null )
					return (Color)color;
                  
				return this.DefaultHotForeColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetHotForeColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.HotForeColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.HotForeColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnHotForeColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion HotForeColor

		#region PreviewDaysBackColor

		/// <summary>
		/// Follows BackColor, so until set the preview days share the calendar background.
		/// </summary>
		protected internal virtual Color DefaultPreviewDaysBackColor
		{
			get
			{
				return( this.BackColor );
			}
		}

		/// <summary>
		/// Removes the stored colour so the preview background follows BackColor again.
		/// </summary>
		public void ResetPreviewDaysBackColor()
		{
			if( this.IsPropertyDefined( WinCalendar.PreviewDaysBackColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.PreviewDaysBackColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnPreviewDaysBackColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes PreviewDaysBackColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializePreviewDaysBackColor()
		{
			return this.IsPropertyDefined( WinCalendar.PreviewDaysBackColorPropertyKey );
		}

      [Description( "Raised when the value of the PreviewDaysBackColor property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler PreviewDaysBackColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.PreviewDaysBackColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.PreviewDaysBackColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the PreviewDaysBackColorChanged handlers.
		/// </summary>
		protected virtual void OnPreviewDaysBackColorChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.PreviewDaysBackColorChangedEventKey , e );
		}

		[Description("The background color used for the preview days displayed in the calendar.")]
		[Category("Appearance")]
		public Color PreviewDaysBackColor
		{
			get
			{
				//See public void ResetPreviewDaysBackColor()
				object color = this.GetPropertyValue( WinCalendar.PreviewDaysBackColorPropertyKey );
				if( color != null )
					return (Color)color;
                  
				return this.DefaultPreviewDaysBackColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetPreviewDaysBackColor();
					return;
				}
				
				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.PreviewDaysBackColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.PreviewDaysBackColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnPreviewDaysBackColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion PreviewDaysBackColor

		#region PreviewDaysForeColor

		/// <summary>
		/// The system control dark colour, which sets preview days apart from the current month's
		/// days.
		/// </summary>
		protected internal virtual Color DefaultPreviewDaysForeColor
		{
			get
			{
				return SystemColors.ControlDark;
			}
		}

		/// <summary>
		/// Removes the stored colour and repaints.
		/// </summary>
		public void ResetPreviewDaysForeColor()
		{
			if( this.IsPropertyDefined( WinCalendar.PreviewDaysForeColorPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.PreviewDaysForeColorPropertyKey );
				this.UpdateMonthSize();
				this.Invalidate();
				this.OnPreviewDaysForeColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes PreviewDaysForeColor only when a colour is stored.
		/// </summary>
		private bool ShouldSerializePreviewDaysForeColor()
		{
			return this.IsPropertyDefined( WinCalendar.PreviewDaysForeColorPropertyKey );
		}

      [Description( "Raised when the value of the PreviewDaysForeColor property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler PreviewDaysForeColorChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.PreviewDaysForeColorChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.PreviewDaysForeColorChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the PreviewDaysForeColorChanged handlers.
		/// </summary>
		protected virtual void OnPreviewDaysForeColorChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.PreviewDaysForeColorChangedEventKey , e );
		}

		[Description("The foreground color used for the preview days displayed in the calendar.")]
		[Category("Appearance")]
		public Color PreviewDaysForeColor
		{
			get
			{
				//See public void ResetPreviewDaysForeColor()
				object color = this.GetPropertyValue( WinCalendar.PreviewDaysForeColorPropertyKey );
				if( color != null )
					return (Color)color;
                  
				return this.DefaultPreviewDaysForeColor;
			}
			set
			{
				// Color.Empty means unset, so the stored entry is removed.
				if( value.IsEmpty )
				{
					this.ResetPreviewDaysForeColor();
					return;
				}

				// Assigning the colour already stored does nothing.
				if( value.Equals( this.GetPropertyValue( WinCalendar.PreviewDaysForeColorPropertyKey ) ) )
					return;
				
				this.Properties[ WinCalendar.PreviewDaysForeColorPropertyKey ] = value;

				this.UpdateMonthSize();
				this.Invalidate();
				this.OnPreviewDaysForeColorChanged( System.EventArgs.Empty );
			}
		}

		#endregion PreviewDaysForeColor

		#region EnableMultipleMonths

		/// <summary>
		/// Several months are allowed unless a subclass overrides this default.
		/// </summary>
		protected internal virtual bool DefaultEnableMultipleMonths
		{
			get
			{
				return( true );
			}
		}

		/// <summary>
		/// Returns to the multi-month layout and relays out the grid.
		/// </summary>
		public void ResetEnableMultipleMonths()
		{
			if( this.IsPropertyDefined( WinCalendar.EnableMultipleMonthsPropertyKey ) )
			{
				this.RemovePropertyValue( WinCalendar.EnableMultipleMonthsPropertyKey );
				this.UpdateMonthSize();
				this.OnEnableMultipleMonthsChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// The designer writes EnableMultipleMonths only when false is stored.
		/// </summary>
		private bool ShouldSerializeEnableMultipleMonths()
		{
			return this.IsPropertyDefined( WinCalendar.EnableMultipleMonthsPropertyKey );
		}

      [Description( "Raised when the value of the EnableMultipleMonths property is changed." )]
      [Category( "Property Changed" )]
      public event System.EventHandler EnableMultipleMonthsChanged
      {
         add
         {
            this.Events.AddHandler( WinCalendar.EnableMultipleMonthsChangedEventKey , value );
         }
         remove
         {
            this.Events.RemoveHandler( WinCalendar.EnableMultipleMonthsChangedEventKey , value );
         }
      }

		/// <summary>
		/// Override point that raises the EnableMultipleMonthsChanged handlers.
		/// </summary>
		protected virtual void OnEnableMultipleMonthsChanged( EventArgs e )
		{
			//signal that the value of this property has changed
			this.RaiseEvent( WinCalendar.EnableMultipleMonthsChangedEventKey , e );
		}

		/// <summary>
		/// When false, GetPreferredNumberColumns and GetPreferredNumberRows both return 1, and
		/// RepositionCalendars keeps a single child.
		/// </summary>
		[Description("Indicates if multiple months can be displayed in the calendar.")]
		[Category("Behavior")]
		public bool EnableMultipleMonths
		{
			get
			{
				//See public void ResetEnableMultipleMonths()
				object enable = this.GetPropertyValue( WinCalendar.EnableMultipleMonthsPropertyKey );
				if( enable != null )
					return (bool)enable;
                  
				return this.DefaultEnableMultipleMonths;
			}
			set
			{
				// true is the default and takes the reset path, so only false is ever stored.
				if( value )
				{
					this.ResetEnableMultipleMonths();
					return;
				}
				
				if( value.Equals( this.GetPropertyValue( WinCalendar.EnableMultipleMonthsPropertyKey ) ) )
					return;

				// false is stored directly; UpdateMonthSize then reduces the grid to one month.
				this.Properties[ WinCalendar.EnableMultipleMonthsPropertyKey ] = false;
				this.UpdateMonthSize();
				this.OnEnableMultipleMonthsChanged( System.EventArgs.Empty );
			}
		}

		#endregion EnableMultipleMonths

		#region Text

	/// <summary>
	/// Hidden from the designer, the property grid and IntelliSense; get and set pass straight to
	/// the base Text.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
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
		
		#endregion Text

		/// <summary>
		/// SystemEvents may raise UserPreferenceChanged on a thread other than the one that owns
		/// this control. The call is marshalled with Invoke, so layout and painting run on the UI
		/// thread.
		/// </summary>
		private void SystemEvents_UserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e )
		{
			if( this.InvokeRequired )
			{
				this.Invoke( new WinCalendar.AdjustToUserPreferencesHandler( this.AdjustToUserPreferences ), new object[] { e } );
				return;
			}
			this.AdjustToUserPreferences( e );
		}
		
		/// <summary>
		/// General preference changes, or a null argument, trigger a new measure and repaint; other
		/// categories are ignored.
		/// </summary>
		private void AdjustToUserPreferences( UserPreferenceChangedEventArgs e )
		{
			// handle a change in the user preferences
			if( (  e == null ) || ( e.Category == UserPreferenceCategory.General ) )
			{
				this.UpdateMonthSize();
				this.Invalidate();
			}   
		}

		/// <summary>
		/// Creates a copy through the protected copy constructor; subclasses with extra state
		/// override this.
		/// </summary>
		public virtual object Clone()
		{
			return new WinCalendar( this );
		}

		// Defines the preferred width of a control
		public int GetPreferredWidth( int width )
		{
			// The width this control would snap to for a requested width. Passing false leaves
			// m_numberCalendarColumns unchanged.
			return ( this.GetPreferredWidth( width, false ) );
		}

		// Defines the preferred height of a control
		public int GetPreferredHeight( int height )
		{
			// The height this control would snap to for a requested height, without changing
			// m_numberCalendarRows.
			return ( this.GetPreferredHeight( height, false ) );
		}

		// Returns the calendar month at the current point
		private SingleMonthCalendar GetMonthCalendarAtPoint( Point point )
		{
			// Linear search over the children in grid order; the first whose bounds contain the
			// point wins, and null means the point lies in a margin or gap.
			if( m_calendars != null )
			{
				foreach( SingleMonthCalendar calendar in m_calendars )
				{
					if( calendar.Bounds.Contains( point ) )
						return calendar;
				}
			}
         
			return null;
		}

		// Get the bounding rectangle of the day specified by date
		public Rectangle GetDayRectangle( DateTime date )
		{
			// Returns the first child whose month number equals the date's month, with its day
			// rectangle converted from child coordinates through screen coordinates into this
			// control's client coordinates. Rectangle.Empty means no child matched.
			if( m_calendars != null )
			{
				foreach( SingleMonthCalendar calendar in m_calendars )
				{
					if( calendar.Month.Month == date.Month )
						return( this.RectangleToClient( calendar.RectangleToScreen( calendar.GetDayRectangle( date ) ) ) );
				}
			}
         
			return Rectangle.Empty;
		}
      #endregion Public
      #region Protected

      /// <summary>
      /// The focus rectangle is drawn only while the control is focused, so the area of the child
      /// showing CurrentDate is invalidated to add it.
      /// </summary>
      protected override void OnGotFocus( EventArgs e )
		{
			if( ( this.CurrentDate != this.NullDate ) && ( m_calendars != null ) )
			{
				foreach( SingleMonthCalendar calendar in m_calendars )
				{
					if( calendar.Month.Month == this.CurrentDate.Month )
						if( this.CurrentDate.Year == calendar.Month.Year )
							this.Invalidate( calendar.Bounds );
				}
			}

			base.OnGotFocus( e );
		}

		/// <summary>
		/// The child showing CurrentDate repaints itself to remove the focus rectangle that
		/// OnPaintDay draws only while focused.
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			if( ( this.CurrentDate != this.NullDate ) && ( m_calendars != null ) )
			{
				foreach( SingleMonthCalendar calendar in m_calendars )
				{
					if( calendar.Month.Month == this.CurrentDate.Month )
						if( this.CurrentDate.Year == calendar.Month.Year )
							calendar.Invalidate();
				}
			}

			base.OnLostFocus( e );
		}
      #endregion  
		#region Method

		/// <summary>
		/// The children are laid out only once a window handle exists; before that, OnHandleCreated
		/// runs UpdateMonthSize, which does the first layout.
		/// </summary>
		protected override void OnLayout( LayoutEventArgs levent )
		{
			base.OnLayout(levent);

			// if we are still loading we should not attemp to re-position
			// the months or layout the calendars

			if( ! this.IsHandleCreated )
				return;
			// The top-left offset is computed from the current size and the row and column counts
			// set by the most recent recalculation.
			this.RepositionCalendars( this.Width, this.Height , this.CalculateTopLeftOffset(this.Width, this.Height) );

			// All preview flags are cleared, then the first month gets Previous and the last gets
			// Next, so neighbouring-month days appear only at the outer edges of the grid.
			if( this.ShowPreviewDays )
			{
				int count = m_calendars.Count;
				if( count > 0 )
				{
					for( int i = 0; i < count; i++ )
					{
						( (SingleMonthCalendar)m_calendars[ i ] ).PreviewDaysVisibility = PreviewDaysVisibility.None;
					}
					( (SingleMonthCalendar)m_calendars[ 0 ] ).PreviewDaysVisibility |= PreviewDaysVisibility.Previous;
					( (SingleMonthCalendar)m_calendars[ count - 1 ] ).PreviewDaysVisibility |= PreviewDaysVisibility.Next;
				}
			}
		}

		/// <summary>
		/// Adds nothing to the base behaviour; relayout on resize comes from ResizeRedraw and
		/// OnLayout.
		/// </summary>
		protected override void OnResize( EventArgs e )
		{
			base.OnResize(e);
		}

		#endregion Method

		#region Overrides

		// Prepares the calendar to render with the specified bounding rectangle.
		protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified ) 
		{
			// Once the handle exists, every resize request is snapped to whole months by
			// RecalculateHeight and RecalculateWidth. These also refresh m_numberCalendarRows and
			// m_numberCalendarColumns, which RepositionCalendars reads in the following layout
			// pass.
			if( this.IsHandleCreated )
			{
				height = this.RecalculateHeight( height );
				width = this.RecalculateWidth( width );
			}

#pragma warning disable 618      
			base.SetBoundsCore( x, y, width, height, specified );
#pragma warning restore 618

		}

		/// <summary>
		/// The navigation keys are claimed as input keys so they reach OnKeyDown instead of being
		/// used for dialog navigation such as moving focus.
		/// </summary>
		protected override bool IsInputKey( Keys keyData )
		{
			switch( keyData )
			{
				case Keys.Escape:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Space:
				case ( Keys.Control | Keys.Left ):
				case ( Keys.Control | Keys.Right ):
				case ( Keys.Control | Keys.Up ):
				case ( Keys.Control | Keys.Down ):
				return true;
			}
         
			return base.IsInputKey( keyData );
		}
		/// <summary>
		/// Each key moves CurrentDate and, when it leaves the visible months, scrolls FirstMonth.
		/// AddMonths or AddDays past the DateTime range throws ArgumentOutOfRangeException, and the
		/// catch blocks ignore the key press.
		/// </summary>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown(e);

			// A handler attached to KeyDown can set Handled to stop the built-in navigation.
			if( e.Handled )
				return;
         
			switch( e.KeyData )
			{
				// Page Down moves both CurrentDate and FirstMonth forward by as many months as
				// there are children; with two children, both move by two months. Only CurrentDate
				// is checked against MaxValue, and the FirstMonth setter clamps the view itself.
				case Keys.PageDown:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( m_calendars.Count );
						DateTime firstMonthDate = this.FirstMonth.AddMonths( m_calendars.Count );
                  
						if( currentDate <= this.MaxValue )
						{
							// FirstMonth is assigned before CurrentDate, so by the time
							// CurrentDate changes the view already shows its new month.
							this.FirstMonth	= firstMonthDate;
							this.CurrentDate	= currentDate;
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch(ArgumentOutOfRangeException)
					{
					}
				}
				break;
            
				// Page Up mirrors Page Down: both move back by the child count, provided the new
				// CurrentDate is not below MinValue.
				case Keys.PageUp:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( -m_calendars.Count );
						DateTime firstMonthDate = this.FirstMonth.AddMonths( -m_calendars.Count );
                  
						if( currentDate >= this.MinValue )
						{
							this.FirstMonth	= firstMonthDate;
							this.CurrentDate	= currentDate;
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Down moves one week forward.
				case Keys.Down:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddDays( 7 );
                  
						if( currentDate <= this.MaxValue )
						{
							this.CurrentDate	= currentDate;
							
							// If the new date lies past the start of the month after the last
							// visible one, FirstMonth is set to CurrentDate minus (count - 1)
							// months, and the setter moves that to the 1st, so the date's month
							// becomes the last visible one.
							if( this.CurrentDate > this.FirstMonth.AddMonths( m_calendars.Count ) )
								this.FirstMonth = this.CurrentDate.AddMonths( -m_calendars.Count + 1 );
                     
								this.UpdateMonthSize();
								this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Up moves one week back; a date before FirstMonth makes its own month the first
				// shown, after the setter truncates it to the 1st.
				case Keys.Up:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddDays( -7 );
                  
						if( currentDate >= this.MinValue )
						{
							this.CurrentDate = currentDate;
                     
							if( this.CurrentDate < this.FirstMonth )
								this.FirstMonth = this.CurrentDate;
                     
							this.UpdateMonthSize();
							// Invalidate(true) also repaints child controls such as the header
							// buttons.
							this.Invalidate(true);
						}
					}
					catch(ArgumentOutOfRangeException)
					{
					}
				}
				break;
            
				// Left moves back one day and scrolls so the new date's month is first when it
				// falls before FirstMonth.
				case Keys.Left:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddDays( -1 );
                  
						if( currentDate >= this.MinValue )
						{
							this.CurrentDate = currentDate;
                     
							if( this.CurrentDate < this.FirstMonth )
								this.FirstMonth = this.CurrentDate;
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Right moves forward one day.
				case Keys.Right:
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddDays( 1 );
                  
						if( currentDate <= this.MaxValue )
						{
							this.CurrentDate	= currentDate;
                     
							// Reaching the month after the last visible one scrolls so the new
							// date's month becomes the last shown: FirstMonth = CurrentDate minus
							// (count - 1) months.
							if( this.CurrentDate >= this.FirstMonth.AddMonths( m_calendars.Count ) )
								this.FirstMonth = this.CurrentDate.AddMonths( -m_calendars.Count + 1 );
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Ctrl+Left moves back one month, keeping the day when the target month has it.
				case ( Keys.Control | Keys.Left ):
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( -1 );
                  
						if( currentDate >= this.MinValue )
						{
							this.CurrentDate = currentDate;
                     
							if( this.CurrentDate < this.FirstMonth )
								this.FirstMonth = this.CurrentDate;
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Ctrl+Right moves forward one month.
				case ( Keys.Control | Keys.Right ):
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( 1 );
                  
						if( currentDate <= this.MaxValue )
						{
							this.CurrentDate	= currentDate;

							// Here the view scrolls by a single month rather than jumping, so the
							// new month appears at the end of the grid.
							if( this.CurrentDate >= this.FirstMonth.AddMonths( m_calendars.Count ) )
								this.FirstMonth = this.FirstMonth.AddMonths( 1 );
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Ctrl+Up moves back by the number of columns, which is one row up in the grid:
				// with three columns, three months.
				case ( Keys.Control | Keys.Up ):
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( -this.NumberCalendarColumns );
                  
						if( currentDate >= this.MinValue )
						{
							this.CurrentDate = currentDate;
                     
							// Scrolling back by a whole row keeps each month in the same column it
							// occupied before.
							if( this.CurrentDate < this.FirstMonth )
								this.FirstMonth = this.FirstMonth.AddMonths( -this.NumberCalendarColumns );
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Ctrl+Down moves forward by one grid row of months and scrolls a row at a time
				// when the new date leaves the view.
				case ( Keys.Control | Keys.Down ):
				{
					e.Handled = true;
					try
					{
						DateTime currentDate = this.CurrentDate.AddMonths( this.NumberCalendarColumns );
                  
						if( currentDate <= this.MaxValue )
						{
							this.CurrentDate = currentDate;
                     
							if( this.CurrentDate >= this.FirstMonth.AddMonths( m_calendars.Count ) )
								this.FirstMonth = this.FirstMonth.AddMonths( this.NumberCalendarColumns );
                     
							this.UpdateMonthSize();
							this.Invalidate();
						}
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Escape brings the focus rectangle back to SelectedDate and scrolls so that
				// date's month is first when it lies outside the visible range.
				case Keys.Escape:
				{
					e.Handled = true;
					try
					{
						this.CurrentDate = this.SelectedDate;

						if( this.CurrentDate >= this.FirstMonth.AddMonths( m_calendars.Count ) || this.CurrentDate < this.FirstMonth )
							this.FirstMonth = this.CurrentDate;
                  
						this.UpdateMonthSize();
						this.Invalidate();
					}
					catch( ArgumentOutOfRangeException )
					{
					}
				}
				break;
            
				// Space selects the focused date. It goes through the public setter, so the change
				// is reported with source Code.
				case Keys.Space:
				{
					e.Handled = true;
					this.SelectedDate = this.CurrentDate;
				}
				break;
			}
		}

		/// <summary>
		/// The cell size depends on the font, so it is recomputed before the base raises
		/// FontChanged.
		/// </summary>
		protected override void OnFontChanged( EventArgs e )
		{
			this.UpdateMonthSize();
			base.OnFontChanged( e );
		}
      
		/// <summary>
		/// Hover is forwarded to the child under the current mouse position; the control's own
		/// MouseHover is raised only outside every child.
		/// </summary>
		protected override void OnMouseHover( EventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;

			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( this.PointToClient( Control.MousePosition ) );
			if( calendar == null )
			{
				base.OnMouseHover( e );
				return;
			}

			calendar.OnMouseHover( e );
		}

		/// <summary>
		/// The child under the pointer is remembered for OnClick and OnDoubleClick, which forward a
		/// click only to that same child.
		/// </summary>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( this.IsDisposed || this.Disposing )
				return;
				
			m_elementOnMouseDown = this.GetMonthCalendarAtPoint( new Point( e.X, e.Y ) );

			// Clicking takes focus, which makes OnPaintDay draw the focus rectangle and lets the
			// keys reach OnKeyDown.
			if(!this.Focused && this.CanFocus && this.CanSelect)
				this.Focus();

			if( m_elementOnMouseDown == null )
			{
				base.OnMouseDown( e );
				return;
			}
         
			// The event is rebuilt in the child's coordinates with ParentPointToClient before it
			// is forwarded; the control's own MouseDown is not raised in this case.
			Point clientPosition = m_elementOnMouseDown.ParentPointToClient( new Point( e.X, e.Y ) );
			MouseEventArgs newArgs = new MouseEventArgs( e.Button, e.Clicks, clientPosition.X, clientPosition.Y, e.Delta );
			m_elementOnMouseDown.OnMouseDown( newArgs );
		}

		/// <summary>
		/// The button-up is forwarded to the child under the pointer, whichever child received the
		/// mouse down.
		/// </summary>
		protected override void OnMouseUp( MouseEventArgs e )
		{
			if( this.IsDisposed || this.Disposing )
				return;
         
			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( new Point( e.X, e.Y ) );
			if( calendar == null )
			{
				base.OnMouseUp( e );
				return;
			}
         
			Point clientPosition = calendar.ParentPointToClient( new Point( e.X, e.Y ) );
			MouseEventArgs newArgs = new MouseEventArgs( e.Button, e.Clicks, clientPosition.X, clientPosition.Y, e.Delta );
			calendar.OnMouseUp( newArgs );
		}

		/// <summary>
		/// Records the button, click count and position of each button-up and double-click message,
		/// because OnClick and OnDoubleClick receive plain EventArgs without a position. Down
		/// messages only record which button was pressed.
		/// </summary>
		protected override void OnNotifyMessage( Message m )
		{
			int clicks = 0;
			MouseButtons button = MouseButtons.None;
			
			switch( m.Msg )
			{
				case NativeMethods.WM_LBUTTONDOWN:
				{
					this.m_lastMouseButtonDown = MouseButtons.Left;
				}
				break;
				
				case NativeMethods.WM_LBUTTONUP:
				{
					clicks	= 1;
					button	= MouseButtons.Left;
				}
				break;
				
				case NativeMethods.WM_LBUTTONDBLCLK:
				{
					clicks	= 2;
					button	= MouseButtons.Left;
				}
				break;

				case NativeMethods.WM_RBUTTONDOWN:
				{
					this.m_lastMouseButtonDown = MouseButtons.Right;
				}
				break;
				
				case NativeMethods.WM_RBUTTONUP:
				{
					clicks	= 1;
					button	= MouseButtons.Right;
				}
				break;
				
				case NativeMethods.WM_RBUTTONDBLCLK:
				{
					clicks	= 2;
					button	= MouseButtons.Right;
				}
				break;

				case NativeMethods.WM_MBUTTONDOWN:
				{
					this.m_lastMouseButtonDown = MouseButtons.Middle;
				}
				break;
				
				case NativeMethods.WM_MBUTTONUP:
				{
					clicks	= 1;
					button	= MouseButtons.Middle;
				}
				break;
				
				case NativeMethods.WM_MBUTTONDBLCLK:
				{
					clicks	= 2;
					button	= MouseButtons.Middle;
				}
				break;
			
				// When bit 0x20 of WParam is set the button is recorded as XButton1, otherwise as
				// XButton2; the following XBUTTONUP reuses it.
				case NativeMethods.WM_XBUTTONDOWN:
				{
					if( ( m.WParam.ToInt32() & 0x20 ) != 0 )
						this.m_lastMouseButtonDown = MouseButtons.XButton1;
					else
						this.m_lastMouseButtonDown = MouseButtons.XButton2;
				}
				break;
			
				// The XBUTTONUP message is not decoded here; the button remembered from the
				// preceding XBUTTONDOWN is used.
				case NativeMethods.WM_XBUTTONUP:
				{
					clicks	= 1;
					button	= this.m_lastMouseButtonDown;
				}
				break;
			
				case NativeMethods.WM_XBUTTONDBLCLK:
				{
					clicks	= 2;
					if( ( m.WParam.ToInt32() & 0x20 ) != 0 )
						button = MouseButtons.XButton1;
					else
						button = MouseButtons.XButton2;
				}
				break;
			}

			// Down messages leave clicks at 0 and do not touch the stored click args.
			if( clicks != 0 )
			{
				int lParam = m.LParam.ToInt32();
            
				// The low 16 bits of LParam hold x and the next 16 bits hold y, in client
				// coordinates; masking with 0xffff keeps each half non-negative.
				this.m_lastMouseClickEventArgs = new MouseEventArgs( button, clicks, lParam & 0xffff, ( lParam >> 16 ) & 0xffff, 0 );
			}
		}

		/// <summary>
		/// Forwards a click to the child under the last recorded button-up position, as long as
		/// that is the child from the mouse down.
		/// </summary>
		protected override void OnClick( EventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;

			// With no recorded message (cleared by OnMouseEnter or OnMouseLeave) the click is
			// treated as a plain control click.
			if(this.m_lastMouseClickEventArgs == null)
			{
				base.OnClick( e );
				return;
			}

			// Pressing in one month and releasing in another produces no click at all, neither on
			// a child nor on the control.
			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( new Point( this.m_lastMouseClickEventArgs.X, this.m_lastMouseClickEventArgs.Y ) );
			// ensure the calendar on the mouse down is the same as the one under the mouse click
			if( this.m_elementOnMouseDown != calendar )
				return;

			if( calendar != null )
			{
				Point clientPosition = calendar.ParentPointToClient( new Point( this.m_lastMouseClickEventArgs.X, this.m_lastMouseClickEventArgs.Y ) );
				MouseEventArgs newArgs = new MouseEventArgs( this.m_lastMouseClickEventArgs.Button, this.m_lastMouseClickEventArgs.Clicks, clientPosition.X, clientPosition.Y, this.m_lastMouseClickEventArgs.Delta );
				calendar.OnClick( newArgs );
			}
			else
			{
				// A press and release both outside every child raise the control's own Click with
				// the recorded MouseEventArgs.
				base.OnClick( this.m_lastMouseClickEventArgs );
			}
		}

		/// <summary>
		/// Same routing as OnClick, but for double-clicks; the recorded args carry a click count of
		/// 2.
		/// </summary>
		protected override void OnDoubleClick( EventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;
         
			if( this.m_lastMouseClickEventArgs == null )
			{
				base.OnDoubleClick( e );
				return;
			}

			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( new Point( this.m_lastMouseClickEventArgs.X, this.m_lastMouseClickEventArgs.Y ) );
			// ensure the calendar on the mouse down is the same as the one under the mouse click
			if( this.m_elementOnMouseDown != calendar )
				return;  

			if( calendar != null )
			{
				Point clientPosition = calendar.ParentPointToClient( new Point( this.m_lastMouseClickEventArgs.X, this.m_lastMouseClickEventArgs.Y ) );
				MouseEventArgs newArgs = new MouseEventArgs( this.m_lastMouseClickEventArgs.Button, this.m_lastMouseClickEventArgs.Clicks, clientPosition.X, clientPosition.Y, this.m_lastMouseClickEventArgs.Delta );
				calendar.OnDoubleClick( newArgs );
			}
			else
			{
				base.OnDoubleClick( this.m_lastMouseClickEventArgs );
			}
		}

		/// <summary>
		/// Only a focused calendar scrolls with the wheel; the base handler still runs either way.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if( this.Focused )
			{
				// A Delta of 120 is one wheel notch. With three columns, one notch forward gives
				// -3 and scrolls back one row, and one notch backward gives +3. Deltas smaller
				// than a notch can give 0 and do nothing.
				int multiplier = ( -this.NumberCalendarColumns * e.Delta ) / 120;
				if( multiplier != 0 )
				{
					try
					{
						this.FirstMonth = this.FirstMonth.AddMonths(multiplier);
					}
					catch(Exception) // Just to catch any possible "Arithmetic overflow" exception.
					{
					}
				}
			}

			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Tracks which child is under the pointer and simulates enter and leave for the children,
		/// since they receive no mouse messages of their own.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;

			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( new Point( e.X, e.Y ) );

			if( calendar != null )
			{
				// Moving within the active child forwards the move in that child's coordinates.
				if( calendar == this.m_activeCalendar )
				{
					Point clientPosition = calendar.ParentPointToClient( new Point( e.X, e.Y ) );
					MouseEventArgs newArgs = new MouseEventArgs( e.Button, e.Clicks, clientPosition.X, clientPosition.Y, e.Delta );
					calendar.OnMouseMove( newArgs );
				}
				else
				{
					// Crossing straight into another child sends a leave to the old one and hides
					// the header. The header is then moved to the new child, shown, and an enter
					// sent.
					if( this.m_activeCalendar != null )
					{
						this.m_activeCalendar.OnMouseLeave( System.EventArgs.Empty );
						this.m_activeCalendar = null;
						this.HideMonthHeader();
					}

					this.m_activeCalendar = calendar;
					this.UpdateMonthHeaderPosition( calendar, true );
					calendar.OnMouseEnter( System.EventArgs.Empty );
				}
			}
			else if( this.m_activeCalendar != null )
			{
				this.m_activeCalendar.OnMouseLeave( System.EventArgs.Empty );
				this.m_activeCalendar = null;
				this.HideMonthHeader();
				base.OnMouseEnter( System.EventArgs.Empty );
			}
			else
			{
				base.OnMouseMove( e );
			}
		}

		/// <summary>
		/// Stale click data is dropped on entry, so a click started outside the control is not
		/// replayed.
		/// </summary>
		protected override void OnMouseEnter( EventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;

			this.m_lastMouseClickEventArgs = null;
         
			Point mousePosition = this.PointToClient( Control.MousePosition );
         
			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( mousePosition );
			if( calendar == null )
			{
				base.OnMouseEnter( e );
				return;
			}
         
			// Entering directly onto a month makes it active and shows the header buttons on it at
			// once.
			this.m_activeCalendar = calendar;
			this.UpdateMonthHeaderPosition( calendar, true );
			calendar.OnMouseEnter( System.EventArgs.Empty );
		}

		/// <summary>
		/// Clears the recorded click data, then hides the header only when the pointer is really
		/// outside every month. The pointer may have moved onto a header button, which is a child
		/// control and makes the calendar itself report a leave.
		/// </summary>
		protected override void OnMouseLeave( EventArgs e )
		{
			if( this.IsDisposed	|| this.Disposing )
				return;

			this.m_lastMouseClickEventArgs = null;

			if( this.m_activeCalendar == null )
			{
				base.OnMouseLeave( e );
				return;
			}

			Point mousePosition = this.PointToClient( Control.MousePosition );

			SingleMonthCalendar calendar = this.GetMonthCalendarAtPoint( mousePosition );
			if( calendar == null )
			{
				this.HideMonthHeader();
				this.m_activeCalendar = null;
			}
		}

		/// <summary>
		/// Raised before the title text is assigned; a handler can change the Text in the args, and
		/// that text is what the title button shows.
		/// </summary>
		protected internal virtual void OnFormatTitleButtonText( FormatTitleButtonTextEventArgs e )
		{
			//e used to change the text of Month Header Title Button 
			this.RaiseEvent( WinCalendar.FormatTitleButtonTextEventKey, e );
		}

		[Description("Raised when the text in the MonthHeader's TitleButton is about to be painted.")]
		[Category("Appearance")]
		public event FormatTitleButtonTextEventHandler FormatTitleButtonText
		{
			add
			{
				this.Events.AddHandler( WinCalendar.FormatTitleButtonTextEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( WinCalendar.FormatTitleButtonTextEventKey, value );
			}
		}

      /// <summary>
      /// User painting.
      /// </summary>
		protected override void OnPaint( PaintEventArgs pevent )
		{
			// Each child overlapping the clip area is painted through a translated Graphics. The
			// clip rectangle is converted into the child's coordinates first, so the child draws
			// as if at its own origin.
			base.OnPaint( pevent );

			foreach( SingleMonthCalendar calendar in m_calendars )
			{
				if( pevent.ClipRectangle.IntersectsWith( calendar.Bounds ) )
				{
					// With a child at (25, 1) and a clip covering it, the clip is shifted by (-25,
					// -1) and the Graphics origin moved by (+25, +1).
					Point offset = calendar.ClientPosition;
					Rectangle clipRectangle = Rectangle.Intersect( calendar.Bounds, pevent.ClipRectangle );
               
					if( clipRectangle != Rectangle.Empty )
					{
						clipRectangle.Offset( -offset.X, -offset.Y );
						pevent.Graphics.TranslateTransform( offset.X, offset.Y );
						calendar.OnPaint( new PaintEventArgs( pevent.Graphics, clipRectangle ) );
					}

					// The translation is undone after each child, so the next child starts from
					// the control's own origin.
					pevent.Graphics.TranslateTransform( -offset.X, -offset.Y );
				}
			}
		}
		
		/// <summary>
		/// The clip area is filled with this control's BackColor before the base painting runs.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			using( Brush clientBackgroundBrush = new SolidBrush( this.BackColor ) )
            pevent.Graphics.FillRectangle( clientBackgroundBrush, pevent.ClipRectangle );      			
			
			base.OnPaintBackground( pevent );
		}

		/// <summary>
		/// Default week-day name drawing: the header's font is used, restyled when the render style
		/// asks for another style, and then the PaintWeekDayName handlers run to draw over it.
		/// </summary>
		protected internal virtual void OnPaintWeekDayName( PaintWeekDayNameEventArgs e )
		{
			Font weekDayFont = this.WeekDaysHeader.Font;
			// A font is built only when the requested style differs from this control's font
			// style.
			if( e.RenderStyle.FontStyle != Font.Style )
			{
				weekDayFont = new Font( weekDayFont, e.RenderStyle.FontStyle );
			}

			using( Brush foreColorBrush = new SolidBrush( e.RenderStyle.ForeColor ) )
			e.Graphics.DrawString( e.Name, weekDayFont, foreColorBrush, e.ClipRectangle, e.RenderStyle.StringFormat );
         
			// Handlers run after the default text is drawn, so they can only paint over it.
			this.RaiseEvent( WinCalendar.PaintWeekDayNameEventKey , e );
		}

		[Description("Raised when a weekday name is about to be painted.")]
		[Category("Appearance")]
		public event PaintWeekDayNameEventHandler PaintWeekDayName
		{
			add
			{
				this.Events.AddHandler( WinCalendar.PaintWeekDayNameEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.PaintWeekDayNameEventKey , value );
			}
		}

		/// <summary>
		/// Default background of a day cell. The selected date (unless it is NullDate) gets a
		/// button caption background, today gets a hot toolbar background while HighlightToday is
		/// on, and other days are filled with the render style's BackColor.
		/// </summary>
		protected internal virtual void OnPaintDayBackground( PaintDayEventArgs e )
		{
			Rectangle clipRectangle = e.ClipRectangle;
			Color backColor = e.RenderStyle.BackColor;
			Color foreColor = e.RenderStyle.ForeColor;
			Graphics grfx = e.Graphics;

			using( SolidBrush backColorBrush = new SolidBrush( backColor ) )
			{
				if( e.Value == this.SelectedDate && e.Value != this.NullDate)
				{
               WinButton.PaintBackground( e, this.Theme, foreColor, backColor, e.ClipRectangle, new ButtonUIState( 0 ), null, ContentAlignment.MiddleCenter, ButtonBackgroundImageType.Caption, ImageStyle.Stretch, 1.0 );
				}
				else if( e.Value == DateTime.Today && this.HighlightToday )
				{
					// Today's highlight applies only when today is not the selected date, because
					// the selected branch is tested first.
					WinButton.PaintBackground( e, this.Theme, foreColor, backColor, e.ClipRectangle, new ButtonUIState( ButtonUIState.Hot ), null, ContentAlignment.MiddleCenter, ButtonBackgroundImageType.ToolBar, ImageStyle.Stretch, 1.0 );
				}
				else
				{
					grfx.FillRectangle( backColorBrush, clipRectangle );
				}
            
				// PaintDayBackground handlers run after the default fill, so they can draw over
				// it.
				this.RaiseEvent( WinCalendar.PaintDayBackgroundEventKey , e );
			}
		}

		[Description("Raised when the background of a day is about to be painted.")]
		[Category("Appearance")]
		public event PaintDayEventHandler PaintDayBackGround
		{
			add
			{
				this.Events.AddHandler( WinCalendar.PaintDayBackgroundEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.PaintDayBackgroundEventKey , value );
			}
		}

		/// <summary>
		/// Default drawing of a day's number: a focus rectangle when the day is CurrentDate and the
		/// control is focused, then the day number inside the cell shrunk by DayMargins.
		/// </summary>
		protected internal virtual void OnPaintDay( PaintDayEventArgs e )
		{
			Rectangle clipRectangle = e.ClipRectangle;
			Color backColor = e.RenderStyle.BackColor;
			Color foreColor = e.RenderStyle.ForeColor;
			Graphics grfx = e.Graphics;

			using( SolidBrush backColorBrush = new SolidBrush( backColor ) )
			{
				//If the Calendar has the focus and the day is focused, paint the focus rectangle.
				if( e.Value == this.CurrentDate && this.Focused && this.CurrentDate != this.NullDate )
				{
					ControlPaint.DrawFocusRectangle( grfx, clipRectangle, foreColor, backColor );
				}

				Font dayFont = this.Font;
				if( e.RenderStyle.FontStyle != Font.Style )
				{
					dayFont = new Font( dayFont, e.RenderStyle.FontStyle );
				}

            // The brush made for the background is recoloured with the foreground colour and
            // reused for the text.
            backColorBrush.Color = foreColor;

            // The text rectangle is shrunk by the margins on both sides and moved right and down
            // by the left and top margins, so the number sits inside the padding UpdateMonthSize
            // added to the cell.
            clipRectangle.Width = clipRectangle.Width - this.DayMargins.Left - this.DayMargins.Right;
            clipRectangle.Height = clipRectangle.Height - this.DayMargins.Top - this.DayMargins.Bottom;
            clipRectangle.Offset( this.DayMargins.Left , this.DayMargins.Top );

				grfx.DrawString( e.Value.Day.ToString(), dayFont, backColorBrush, clipRectangle, e.RenderStyle.StringFormat);
			}
         
			// PaintDay handlers run after the number is drawn, so they draw on top of it.
			this.RaiseEvent( WinCalendar.PaintDayEventKey , e );
		}

		[Description("Raised when a day is about to be painted.")]
		[Category("Appearance")]
		public event PaintDayEventHandler PaintDay
		{
			add
			{
				this.Events.AddHandler( WinCalendar.PaintDayEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.PaintDayEventKey , value );
			}
		}

		/// <summary>
		/// Both border bits are cleared first and the one matching BorderStyle is set again, so
		/// switching styles through UpdateStyles never leaves both borders on. Any other style
		/// keeps whatever the base set.
		/// </summary>
		protected override CreateParams CreateParams 
		{
			get
			{
				CreateParams createParams = base.CreateParams;

				if( this.BorderStyle == BorderStyle.Fixed3D )
				{
					createParams.ExStyle &= ~NativeMethods.WS_EX_CLIENTEDGE;
					createParams.Style &= ~NativeMethods.WS_BORDER;
					createParams.ExStyle |= NativeMethods.WS_EX_CLIENTEDGE;
				}
				else if( this.BorderStyle == BorderStyle.FixedSingle )
				{
					createParams.ExStyle &= ~NativeMethods.WS_EX_CLIENTEDGE;
					createParams.Style &= ~NativeMethods.WS_BORDER;
					createParams.Style |= NativeMethods.WS_BORDER;
				}
            
				return createParams;
			}
		}

		// Occurs when a handle is assigned to a control.
		protected sealed override void OnHandleCreated( EventArgs e )
		{
			// The first layout runs once the handle exists, because UpdateMonthSize returns early
			// without one. The header is then placed on the first month but left hidden
			// (makeVisible is false).
			this.UpdateMonthSize();
			this.UpdateMonthHeaderPosition( (SingleMonthCalendar)m_calendars[ 0 ], false );
			base.OnHandleCreated( e );
		}

		// Releases the unmanaged resources, optionally releasing the managed resources.
		protected override void Dispose( bool disposing )
		{
         // Assigning null to the buttons unhooks their Click handlers, and the header is disposed.
         // The children's handlers are detached, a pending month list picker is closed and
         // removed, and the static UserPreferenceChanged subscription is dropped, since
         // SystemEvents would otherwise keep the control reachable.
         if( disposing )
         {
            // Dispose other managed objects.
            this.NoneButton = null;
            this.TodayButton = null;

            if( this.MonthHeader != null )
               this.MonthHeader.Dispose();

            if(m_calendars != null)
            {
               // Dispose all calendar events
               foreach(SingleMonthCalendar calendar in m_calendars)
               {
                  calendar.MonthChanged -= new EventHandler( this.Calendar_MonthChanged );
                  calendar.SelectedDateChanged -= new SelectedDateChangedEventHandler( this.Calendar_SelectedDateChanged );
               }
            }

            // The month list picker exists only while it is open or has not yet been picked from;
            // it is unhooked and disposed here.
            ListPicker picker = this.Properties[ WinCalendar.MonthListKey ] as ListPicker;
            if(picker != null)
            {
               picker.Picked -= new EventHandler(this.monthListPickedHandler);
               picker.Dispose();
               this.RemovePropertyValue(WinCalendar.MonthListKey);
            }

            // Delegate for notification of user preference changes
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );
         }

			base.Dispose( disposing );
		}
      #endregion      
      #region EventHandler

      #region Custom Event Calls 

      [Category("Mouse")]
		[Description("Raised when the mouse pointer enters a day's rectangle.")]
		public event DayEventHandler DayMouseEnter
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseEnterEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseEnterEventKey , value );
			}
		}

		/// <summary>
		/// The OnDay… methods only raise their events. They are protected internal so the children
		/// can report day-level mouse activity and subclasses can extend it.
		/// </summary>
		protected internal virtual void OnDayMouseEnter( DayEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseEnterEventKey , e );
		}

		[Category("Mouse")]
		[Description("Raised when the mouse pointer leaves a day's rectangle.")]
		public event DayEventHandler DayMouseLeave
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseLeaveEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseLeaveEventKey , value );
			}
		}

		protected internal virtual void OnDayMouseLeave( DayEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseLeaveEventKey , e );
		}

		[Category("Mouse")]
		[Description("Raised when the mouse pointer is moved over a day's rectangle.")]
		public event DayMouseEventHandler DayMouseMove
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseMoveEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseMoveEventKey , value );
			}
		}

		protected internal virtual void OnDayMouseMove( DayMouseEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseMoveEventKey , e );
		}

		[Category("Mouse")]
		[Description("Raised when the mouse pointer is over a day's rectangle and a mouse button is pressed. ")]
		public event DayMouseEventHandler DayMouseDown
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseDownEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseDownEventKey , value );
			}
		}

		protected internal virtual void OnDayMouseDown( DayMouseEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseDownEventKey , e );
		}

		[Category("Mouse")]
		[Description("Raised when the mouse pointer is over a day's rectangle and a mouse button is released.")]
		public event DayMouseEventHandler DayMouseUp
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseUpEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseUpEventKey , value );
			}
		}

		protected internal virtual void OnDayMouseUp( DayMouseEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseUpEventKey , e );
		}

		[Category("Mouse")]
		[Description("Raised when the mouse pointer hovers over a day's rectangle.")]
		public event DayEventHandler DayMouseHover
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayMouseHoverEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayMouseHoverEventKey , value );
			}
		}

		protected internal virtual void OnDayMouseHover( DayEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayMouseHoverEventKey , e );
		}

		[Category("Action")]
		[Description("Raised when a day is clicked.")]
		public event DayEventHandler DayClick
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayClickEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayClickEventKey , value );
			}
		}

		protected internal virtual void OnDayClick( DayEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayClickEventKey , e );
		}

		[Category("Action")]
		[Description("Raised when a day is double-clicked.")]
		public event DayEventHandler DayDoubleClick
		{
			add
			{
				this.Events.AddHandler( WinCalendar.DayDoubleClickEventKey , value );
			}
			remove
			{
				this.Events.RemoveHandler( WinCalendar.DayDoubleClickEventKey , value );
			}
		}

		protected internal virtual void OnDayDoubleClick( DayEventArgs e )
		{
			this.RaiseEvent( WinCalendar.DayDoubleClickEventKey , e );
		}

		#endregion Custom Event Calls 

		#region Custom Event Handlers
      
      /// <summary>
      /// Selects today with source Mouse, then scrolls so today is visible: to its month when it
      /// lies before FirstMonth, or onward when it lies past the visible range.
      /// </summary>
      internal virtual void TodayButton_Click( object sender, EventArgs e )
		{
			this.InternalSetSelectedDate( DateTime.Today, SelectedDateChangedSource.Mouse );
         
			// Past the range, FirstMonth is set to today's month and the FirstMonth setter may
			// pull it back so all visible months stay inside MaxValue.
			if( this.SelectedDate < this.FirstMonth )
				this.FirstMonth = this.SelectedDate;
			else if( this.SelectedDate > this.FirstMonth.AddMonths( m_calendars.Count ) )
				this.FirstMonth = this.SelectedDate;
            
			// Only a focused calendar moves the focus rectangle along with the new selection.
			if( this.Focused )
				this.CurrentDate = this.SelectedDate;
		}

		/// <summary>
		/// Clears the selection by selecting NullDate with source Mouse; InternalSetSelectedDate
		/// skips the range check for that date.
		/// </summary>
		internal virtual void NoneButton_Click( object sender, EventArgs e )
		{
			this.InternalSetSelectedDate( this.NullDate, SelectedDateChangedSource.Mouse );
         
			if( this.Focused )
				this.CurrentDate = this.NullDate;
		}
		#endregion Custom Event Handlers

		#endregion EventHandler

		#region Internal

		#region NumberCalendarRows (internal read-only property)

		/// <summary>
		/// Rows of months last computed for the current height.
		/// </summary>
		internal int NumberCalendarRows
		{
			get
			{
				return m_numberCalendarRows;
			}
		}

		#endregion NumberCalendarRows

		#region NumberCalendarColumns (internal read-only property)

		/// <summary>
		/// Columns of months last computed for the current width; the Ctrl+Up and Ctrl+Down keys
		/// and the mouse wheel move by this many months.
		/// </summary>
		internal int NumberCalendarColumns
		{
			get
			{
				return m_numberCalendarColumns;
			}
		}
		#endregion NumberCalendarColumns

		#region MonthSize (internal read-only property)
		/// <summary>
		/// Size of one month in pixels: seven cells wide and six rows of days high, plus both
		/// margin sets, plus the week-days and month header heights. With the default 17-pixel cell
		/// and default margins the width is 17×7 + 1 + 1 + 2 + 2 = 125.
		/// </summary>
		internal Size MonthSize
		{
			get
			{
				return new Size( CellWidth * 7 + this.MonthDaysMargins.Left + this.MonthDaysMargins.Right + this.MonthMargins.Left + this.MonthMargins.Right,
				CellHeight * 6 + this.MonthDaysMargins.Top + this.MonthDaysMargins.Bottom + this.MonthMargins.Top + this.MonthMargins.Bottom + this.WeekDaysHeader.Height + this.MonthHeader.Height );
			}
		}
		#endregion MonthSize

		#endregion Internal

		#region Private

		#region Method

		/// <summary>
		/// Central relayout: it measures a day cell, snaps the size, repositions the children and
		/// reapplies the preview flags. It does nothing before the handle exists, because
		/// CreateGraphics needs a window.
		/// </summary>
		private void UpdateMonthSize()
		{
			if( !this.IsHandleCreated )
				return;

			using( Graphics grfx = this.CreateGraphics() )
			{
				// The cell height is the font's line height plus the top and bottom day margins,
				// rounded up; a line height of 13.8 with no margins gives 14.
				this.CellHeight = (int)Math.Ceiling( this.Font.GetHeight() + this.DayMargins.Top + this.DayMargins.Bottom);
				// The cell width fits the widest day text, measured as "00", plus the left and
				// right day margins; 15.2 pixels measured gives 16.
				this.CellWidth	= (int)Math.Ceiling( grfx.MeasureString( "00", this.Font ).Width ) + this.DayMargins.Left + this.DayMargins.Right;
			}

			// Assigning Size goes through SetBoundsCore, which also snaps, so the values computed
			// here are normally already whole-month sizes.
			Size clientSize = this.Size;
			clientSize.Width = this.RecalculateWidth( this.Width );
			clientSize.Height = this.RecalculateHeight( this.Height ); 
			this.Size = clientSize;

			// The children are positioned with the row and column counts the recalculations above
			// just stored.
			RepositionCalendars( this.Width, this.Height, CalculateTopLeftOffset( this.Width, this.Height ) );

			// As in OnLayout, only the first month shows previous-month days and only the last
			// shows next-month days.
			if( this.ShowPreviewDays )
			{
				int count = m_calendars.Count;
				for( int i = 0; i < count; i ++ )
				{
					( (SingleMonthCalendar)m_calendars[ i ] ).PreviewDaysVisibility = PreviewDaysVisibility.None;
				}

				( (SingleMonthCalendar)m_calendars[ 0 ] ).PreviewDaysVisibility |= PreviewDaysVisibility.Previous;
				( (SingleMonthCalendar)m_calendars[ count - 1 ] ).PreviewDaysVisibility |= PreviewDaysVisibility.Next;
			}
		}

		/// <summary>
		/// Number of month columns that fit in a width. One spacing is added to the available width
		/// because n columns have only n - 1 gaps. With width 300, margins 1 and 1, spacing 0 and
		/// months 125 wide, floor(298 / 125) = 2. At least one column is always returned.
		/// </summary>
		private int GetPreferredNumberColumns( int width, int monthSizeWidth )
		{
			if( !this.EnableMultipleMonths )
				return 1;

			return( Math.Max( 1, (int)Math.Floor( (double)( width - this.Margins.Left - this.Margins.Right + this.HorizontalSpacing )  / ( monthSizeWidth + this.HorizontalSpacing ) ) ) );
		}

		/// <summary>
		/// Same count for rows: floor((height - top - bottom + spacing) / (month height +
		/// spacing)), never below 1, and always 1 when multiple months are disabled.
		/// </summary>
		private int GetPreferredNumberRows( int height, int monthSizeHeight )
		{
			if( !this.EnableMultipleMonths )
				return 1;
         
			return( Math.Max( 1, (int)Math.Floor( (double)( height - this.Margins.Top - this.Margins.Bottom + this.VerticalSpacing )  / ( monthSizeHeight + this.VerticalSpacing ) ) ) );
		}

		/// <summary>
		/// Snaps a width to whole columns; numberRows here holds the column count. The border is
		/// added: 2 pixels for FixedSingle and 4 for Fixed3D.
		/// </summary>
		private int GetPreferredWidth( int width, bool updateColumns )
		{
			Size monthSize = this.MonthSize;
			int monthSizewidth = monthSize.Width;

			int numberRows = this.GetPreferredNumberColumns( width, monthSizewidth );

			// Only the internal recalculation path passes true to store the column count; the
			// public GetPreferredWidth leaves it unchanged.
			if( updateColumns )
				m_numberCalendarColumns = numberRows;
         
			// With two columns 125 wide, no spacing and margins 1 and 1: 125×2 + 0 + 2 = 252, plus
			// 2 for a FixedSingle border gives 254.
			width = monthSizewidth * numberRows + ( numberRows - 1 ) * this.HorizontalSpacing + this.Margins.Left + this.Margins.Right;

			switch( this.BorderStyle )
			{
				case BorderStyle.FixedSingle:
				width += 2;
				break;

				case BorderStyle.Fixed3D:
				width += 4;
				break;
			}

			return width;
		}

		/// <summary>
		/// Snaps a height to whole rows of months, with the same border allowance as
		/// GetPreferredWidth.
		/// </summary>
		private int GetPreferredHeight( int height, bool updateRows )
		{
			Size monthSize = this.MonthSize;
			int monthSizeHeight = monthSize.Height;

			int numberRows = this.GetPreferredNumberRows( height, monthSizeHeight );

			if( updateRows )
				m_numberCalendarRows = numberRows;

			// Height of n rows: n month heights, n - 1 gaps, plus the top and bottom margins.
			height = monthSizeHeight * numberRows + ( numberRows - 1 ) * this.VerticalSpacing + this.Margins.Top + this.Margins.Bottom;

			switch( this.BorderStyle )
			{
				case BorderStyle.FixedSingle:
				height += 2;
				break;

				case BorderStyle.Fixed3D:
				height += 4;
				break;
			}

			return height;
		}

		/// <summary>
		/// With IntegralWidth the width is capped at the largest size a window can be dragged to,
		/// then snapped to whole columns and the column count stored. Without it, the width is kept
		/// and only the column count is updated.
		/// </summary>
		private int RecalculateWidth( int width )
		{
			Size maxWindowTrackSize = SystemInformation.MaxWindowTrackSize;

			if( this.IntegralWidth )
			{
				if( width > maxWindowTrackSize.Width )
					width = maxWindowTrackSize.Width;
            
				width = this.GetPreferredWidth( width, true );
			}
			else
			{
				m_numberCalendarColumns = this.GetPreferredNumberColumns( width, this.MonthSize.Width );
			}
         
			return width;
		}

		/// <summary>
		/// Same logic for the height: snap and store the row count when IntegralHeight is on,
		/// otherwise keep the height and only count the rows.
		/// </summary>
		private int RecalculateHeight( int height )
		{
			Size maxWindowTrackSize = SystemInformation.MaxWindowTrackSize;

			if( this.IntegralHeight )
			{
				if( height > maxWindowTrackSize.Height )
					height = maxWindowTrackSize.Height;

				height = this.GetPreferredHeight( height, true );
			}
			else
			{
				m_numberCalendarRows = this.GetPreferredNumberRows( height, this.MonthSize.Height );
			}

			return height;
		}

		/// <summary>
		/// Top-left corner of the month grid. A snapped dimension starts right at the margin; an
		/// unsnapped one centres the grid in the spare space.
		/// </summary>
		private Size CalculateTopLeftOffset( int width, int height )
		{
			Size offset = Size.Empty;
         
			if( this.IntegralWidth )
			{
				offset.Width = this.Margins.Left;
			}
			else
			{
				// Width 300, margins 1 and 1, two columns of 125 and no spacing give floor((300 -
				// 2 - 250) / 2) + 1 = 25.
				offset.Width = (int)Math.Floor( (double)( width - this.Margins.Left - this.Margins.Right - this.MonthSize.Width * m_numberCalendarColumns - this.HorizontalSpacing * ( m_numberCalendarColumns - 1 ) ) / 2 ) + this.Margins.Left;
			}
         
			if( this.IntegralHeight )
			{
				offset.Height = this.Margins.Top;
			}
			else
			{
				offset.Height = (int)Math.Floor( (double)( height - this.Margins.Bottom - this.Margins.Top - this.MonthSize.Height * m_numberCalendarRows - this.VerticalSpacing * ( m_numberCalendarRows - 1 ) ) / 2 ) + this.Margins.Top;
			}
         
			return offset;
		}

		/// <summary>
		/// Builds the grid row by row. Existing children are reused in order and only repositioned,
		/// and new children get the selected date and the next month in sequence. Filling stops
		/// early when the next month would pass MaxValue, and any children beyond those placed are
		/// unhooked and removed.
		/// </summary>
		private void RepositionCalendars( int width, int height, Size offset )
		{
			int count = m_calendars.Count;

			int totalOld = 0; // the number of month counted in the foreach

			// don't multiple instantiation, just assign the first
			// one if the there isn't multiple month
			SingleMonthCalendar calendar = null;
         
			// new or old selected date
			DateTime date = this.SelectedDate;
			// With multiple months disabled there is exactly one child: it is created when the
			// count is anything but 1, otherwise the existing one is resized in place.
			if( !this.EnableMultipleMonths ) //only one month need
			{
				if( m_calendars.Count != 1 )
				{
					// A new single child starts on FirstMonth and is hooked to
					// Calendar_MonthChanged and Calendar_SelectedDateChanged, so changes made
					// inside it flow back into this control.
					calendar = new SingleMonthCalendar( this );

					calendar.Bounds = new Rectangle( offset.Width, offset.Height, this.MonthSize.Width, this.MonthSize.Height );
					calendar.SelectedDate = date;
					calendar.Month = this.FirstMonth;
					calendar.MonthChanged += new EventHandler( this.Calendar_MonthChanged );
					calendar.SelectedDateChanged += new SelectedDateChangedEventHandler( this.Calendar_SelectedDateChanged );
					m_calendars.Add( calendar );
				}
				else
				{
					calendar = (SingleMonthCalendar)m_calendars[ 0 ];
					calendar.Bounds = new Rectangle( offset.Width, offset.Height, this.MonthSize.Width, this.MonthSize.Height );
					calendar.Invalidate( true );
				}
				totalOld = 1;
			}
			else
			{
				// month tracks the month for the next new child. Reused children keep their own
				// Month; SynchronizeCalendarsMonths is what reassigns those.
				DateTime month = this.FirstMonth;

            try
				{
               bool beyondMaxValue = false;
               // Both loops stop as soon as beyondMaxValue is set, so a grid near MaxValue can end
               // up with fewer children than cells.
               for(int i = 0; i < m_numberCalendarRows && !beyondMaxValue; i++)
					{
						for(int j = 0; j < m_numberCalendarColumns && !beyondMaxValue; j++)
						{
							// totalOld counts the cells placed so far; while it is below the
							// original count an existing child is reused for the cell.
							if( totalOld < count )
							{
								calendar = m_calendars[ totalOld ] as SingleMonthCalendar;
								
								calendar.Invalidate( true );
							}
							else
							{
								// New children get the current selection and month before their
								// handlers are attached, so these initial assignments do not reach
								// Calendar_SelectedDateChanged or Calendar_MonthChanged.
								calendar = new SingleMonthCalendar( this );

								calendar.SelectedDate = date;
								calendar.Month = month;
                     
								calendar.MonthChanged += new EventHandler( this.Calendar_MonthChanged );
								calendar.SelectedDateChanged += new SelectedDateChangedEventHandler( this.Calendar_SelectedDateChanged );

								m_calendars.Add( calendar );
							}
                     
							// Cell (i, j) sits at offset + j×(month width + horizontal spacing)
							// across and offset + i×(month height + vertical spacing) down; with
							// offset (25, 1) and width 125, column 1 starts at x = 150.
							calendar.Bounds = new Rectangle(
								offset.Width + ( this.MonthSize.Width  + this.HorizontalSpacing ) * j,
								offset.Height + ( this.MonthSize.Height + this.VerticalSpacing ) * i,
								this.MonthSize.Width,
								this.MonthSize.Height );
                     
							totalOld ++;

							// The month advances between columns and again between rows, so months
							// run left to right and then down, one per cell.
							if( j + 1 < m_numberCalendarColumns )
							{
								DateTime nextMonth = month.AddMonths( 1 );
								if( nextMonth > this.MaxValue )
									beyondMaxValue = true;
								else
									month = nextMonth;
							}
						}
						if( ( i + 1 < m_numberCalendarRows ) && !beyondMaxValue )
						{
							DateTime nextMonth = month.AddMonths( 1 );
							if( nextMonth > this.MaxValue )
								beyondMaxValue = true;
							else
								month = nextMonth;
						}
					}
				}
				catch(ArgumentOutOfRangeException)
				{
				}
			}

			// remove of older month and unused month
			for( int j = m_calendars.Count - 1; j >= totalOld; j-- )
			{
				// Removal runs from the end so earlier indexes stay valid. Handlers are detached
				// first so the removed child no longer feeds changes back.
				SingleMonthCalendar calen = m_calendars[ j ] as SingleMonthCalendar;
				calen.MonthChanged -= new EventHandler( this.Calendar_MonthChanged );
            calen.SelectedDateChanged -= new SelectedDateChangedEventHandler( this.Calendar_SelectedDateChanged );

				m_calendars.RemoveAt( j );
			}
		}

		/// <summary>
		/// Pushes SelectedDate into every child. The flag set during the push makes
		/// Calendar_SelectedDateChanged ignore the children's echo of the same value.
		/// </summary>
		private void SynchronizeCalendarsValues()
		{
			try
			{
				m_synchronizingCalendarValues = true;
				
				if( !this.EnableMultipleMonths )
				{
					if( m_calendars.Count > 0 )
						( m_calendars[ 0 ] as SingleMonthCalendar ).SelectedDate = this.SelectedDate;
				}
				else
				{
					DateTime date = this.SelectedDate; // new date
               
					foreach( SingleMonthCalendar calendar in m_calendars )
					{
						calendar.SelectedDate = date;
					}
				}
			}
			finally
			{
				// The flag is cleared in finally, so an exception from a child cannot leave later
				// child events ignored.
				m_synchronizingCalendarValues = false;
			}
		}

		/// <summary>
		/// Reassigns months to the children from FirstMonth onward, one month per child. When a
		/// month would pass MaxValue, or AddMonths overflows, later children are trimmed and the
		/// layout is recomputed.
		/// </summary>
		private void SynchronizeCalendarsMonths()
		{
			bool that = false;
			int months = 0;

			try
			{
				m_synchronizingCalendarValues = true;
            
				if( !this.EnableMultipleMonths )
				{
					if( m_calendars.Count > 0 )
						( m_calendars[ 0 ] as SingleMonthCalendar ).Month = this.FirstMonth;
				}
				else
				{
					DateTime month = this.FirstMonth;
					try
					{
						foreach( SingleMonthCalendar calendar in m_calendars )
						{
							// months counts the children that received a month before the loop
							// stopped.
							if( month > this.MaxValue )
							{
								that = true;
								break;
							}

							calendar.Month = month;
							month = month.AddMonths( 1 );
							months ++;
						}
					}
					catch
					{
						// An exception from AddMonths at the end of the DateTime range is handled
						// like running past MaxValue.
						that = true;
					}
				}
			}
			finally
			{
				m_synchronizingCalendarValues = false;
            
				// Trimming happens in finally, after the flag is cleared, so UpdateMonthSize runs
				// with child events handled normally.
				if( that )
				{
					// Children are removed from the end down to index months + 1, with their
					// handlers detached first; the child at index months stays.
					for( int i = m_calendars.Count - 1; i > months; i-- )
					{
						SingleMonthCalendar calendar = m_calendars[ i ] as SingleMonthCalendar;
						calendar.MonthChanged -= new EventHandler( this.Calendar_MonthChanged );
						calendar.SelectedDateChanged -= new SelectedDateChangedEventHandler( this.Calendar_SelectedDateChanged );
						m_calendars.RemoveAt( i );
					}

					this.UpdateMonthSize();
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// A selection made inside a child is copied to this control with the child's change source
		/// and then pushed to every other child. Echoes from this control's own pushes are ignored
		/// through the flag.
		/// </summary>
		private void Calendar_SelectedDateChanged( object sender, SelectedDateChangedEventArgs e )
		{
			if( m_synchronizingCalendarValues )
				return;
         
			SingleMonthCalendar calendar = sender as SingleMonthCalendar;
			this.InternalSetSelectedDate( calendar.SelectedDate, e.ChangeSource );
		}

		/// <summary>
		/// A child that navigated to a new month moves the whole grid: FirstMonth becomes its month
		/// minus its index, so the other children follow around it.
		/// </summary>
		private void Calendar_MonthChanged( object sender, EventArgs e )
		{
			if( m_synchronizingCalendarValues )
				return;
         
			SingleMonthCalendar calendar = sender as SingleMonthCalendar;
         
			int index = m_calendars.IndexOf( calendar );
			// If the third child (index 2) moves to month M, FirstMonth becomes M - 2, and the
			// FirstMonth setter then clamps it and resynchronizes all children.
			this.FirstMonth = calendar.Month.AddMonths( -index );
		}

		/// <summary>
		/// Hides the header buttons that exist; the header object itself stays, ready for
		/// UpdateMonthHeaderPosition to show it again.
		/// </summary>
		private void HideMonthHeader()
		{
			if( this.MonthHeader != null )
			{
				WinButton previous = this.MonthHeader.PreviousButton;
				WinButton next = this.MonthHeader.NextButton;
				WinButton title = this.MonthHeader.TitleButton;

				if( title != null )
					title.Visible = false;
				if( next != null )
					next.Visible = false;
				if( previous != null )
					previous.Visible = false;
			}
		}

		/// <summary>
		/// Lays the header across the top of the given child, inset by MonthMargins. The previous
		/// button goes at the left edge, the next button at the right edge, and the title fills the
		/// width between. The title text is set from the child's month, and the child becomes the
		/// active one.
		/// </summary>
		private void UpdateMonthHeaderPosition( SingleMonthCalendar calendar, bool makeVisible )
		{
			WinButton previous = this.MonthHeader.PreviousButton;
			WinButton next = this.MonthHeader.NextButton;
			WinButton title = this.MonthHeader.TitleButton;
			int height = this.MonthHeader.Height;

			int widthSum = 0;

			// The header strip starts at the child's top-left plus the left and top month margins,
			// is as wide as the child minus both side margins, and as tall as MonthHeader.Height.
			Rectangle bounds = new Rectangle( calendar.Bounds.X + this.MonthMargins.Left, calendar.Bounds.Y + this.MonthMargins.Top, calendar.Bounds.Width - this.MonthMargins.Left - this.MonthMargins.Right, height );

			if( previous != null )
			{
				previous.Location = bounds.Location;
				previous.Size = new Size( previous.Width, height );
            
				if( makeVisible )
					previous.Visible = true;
            
				widthSum += previous.Width;
            
				previous.BringToFront();
			}

			if( next != null )
			{
				// The next button is aligned to the right end of the strip and keeps its own
				// width.
				next.Location = new Point( (bounds.Right - next.Width), bounds.Location.Y );
				next.Size = new Size( next.Width, height);
            
				if( makeVisible )
					next.Visible = true;
            
				widthSum += next.Width;
            
				next.BringToFront();
			}

			if( title != null )
			{
				if( makeVisible )
					title.Visible = true;
            
				if( previous == null )
				{
					title.Location = bounds.Location;
				}
				else
				{
					// The title starts right after the previous button, or at the strip's left
					// edge when there is no previous button.
					title.Location = new Point( bounds.X + previous.Width, bounds.Y );
				}

				// The title width is what remains once the arrow buttons are subtracted: a
				// 121-pixel strip with two 15-pixel arrows leaves 91.
				title.Size = new Size( ( bounds.Width - widthSum ), height );

				// FormatTitleButtonTextEventArgs to eventually change the text of Month Header Title Button 
				FormatTitleButtonTextEventArgs eventArgs = new FormatTitleButtonTextEventArgs( calendar.Month, calendar.Month.ToString( "MMMM yyyy", new CultureInfo( (int)SystemRegionalConstants.GetUserDefaultLCID() ) ) );
				// Handlers of FormatTitleButtonText may replace the default "MMMM yyyy" text
				// before it is shown.
				this.OnFormatTitleButtonText( eventArgs );
				title.Text = eventArgs.Text;
				title.BringToFront();
			}

			// The active child is set here too, so calls that did not go through OnMouseMove or
			// OnMouseEnter still leave the header and m_activeCalendar in agreement.
			m_activeCalendar = calendar;
		}
		
		/// <summary>
		/// Runs when a month is picked from the list. The picker's Selection is used as a month
		/// offset added to FirstMonth, and the picker is then disposed and removed, so the next
		/// title press builds a new one.
		/// </summary>
		private void monthListPickedHandler( Object s, EventArgs args )
		{
			ListPicker picker = this.Properties[ WinCalendar.MonthListKey ] as ListPicker;
			if(picker != null)
			{
				picker.Visible = false;
            
				// A selection of 0 leaves FirstMonth unchanged.
				int delta = picker.Selection;
				if( delta != 0 )
					this.FirstMonth = this.FirstMonth.AddMonths( delta );
				
				picker.Dispose();
				this.RemovePropertyValue(WinCalendar.MonthListKey);
			}
		}
      
		#endregion Method

		#region EventHandler
		/// <summary>
		/// Opens a list of months around the active child's month: up to five earlier months not
		/// before MinValue's month, then the active month and up to five more while they stay
		/// inside MaxValue. The picker is placed at the press point and given mouse capture.
		/// </summary>
		internal void TitleButton_MouseDown( object sender, MouseEventArgs e )
		{
			if( Control.MouseButtons != MouseButtons.Left )
				return;

			// The bounds are truncated to the 1st of their months, so the comparisons below work
			// month by month.
			DateTime minMonth = this.MinValue;
			if( minMonth.Day > 0 )
				minMonth = minMonth.AddDays( -minMonth.Day + 1 );

			DateTime maxMonth = this.MaxValue;
			if( maxMonth.Day > 0 )
				maxMonth = maxMonth.AddDays( -maxMonth.Day + 1 );

			// One picker is created per calendar and reused until a pick disposes it; Picked is
			// hooked once, when it is created.
			ListPicker picker = this.Properties[ WinCalendar.MonthListKey ] as ListPicker;
			if(picker == null)
			{
				picker = new ListPicker( this.FindForm() );
				picker.Picked += new EventHandler(this.monthListPickedHandler);
				this.Properties[ WinCalendar.MonthListKey ] = picker;
			}

			picker.Clear();

			DateTime month = m_activeCalendar.Month;
			// Searches forward from five months back for the earliest month not before minMonth;
			// AddMonths overflow near DateTime.MinValue just moves on to the next offset.
			int delta = -5;
			bool limitMin = false;
			while( !limitMin && delta < 0 )
			{
				try
				{
					month = m_activeCalendar.Month.AddMonths( delta );
					if( month >= minMonth )
						limitMin = true;
					delta++;
				}
				catch
				{
					delta++; 
				}
			}

			// Each month from there up to the month before the active one is added. With no lower
			// limit, the search stops after its first try (delta -5, which then becomes -4), and
			// the loop adds the five months before the active one.
			for( int i = delta; i <= 0; i ++ )
			{
				if( month >= minMonth )
				{
					string name = month.ToString( "Y", null );
					picker.Add( name );
				}
				month = month.AddMonths( 1 );
			}

			// The active month's index in the list: the number of earlier months just added, so 5
			// with no lower limit.
			int selection = picker.Count;
			month = m_activeCalendar.Month;
			try
			{
				bool beyondMaxValue = false;
				// Forward months are added while they are within MaxValue and, once the month
				// counter has moved on, while a full grid starting at the new month would still
				// fit below MaxValue; overflow counts as exceeding it.
				for( int i = 0; i < 6 && month <= this.MaxValue && !beyondMaxValue; i ++ )
				{
					string name = month.ToString( "Y", null );
					picker.Add( name );

					month = month.AddMonths( 1 );

					try
					{
						beyondMaxValue = month.AddMonths( m_calendars.Count - 1 )  > this.MaxValue;
					}
					catch
					{
						beyondMaxValue = true;
					}
				}
			}
			catch
			{
			}

         WinButton button = sender as WinButton;
         
         // The picker is placed at the pointer's screen position, and selection marks which row is
         // the active month.
         picker.Locate(selection, button.PointToScreen(new Point(e.X, e.Y)));
			picker.Visible = true;

			// Capture is moved from the title button to the picker, so the drag and release that
			// follow go to the list.
			button.Capture = false;
			picker.Capture = true;
		}
		
      /// <summary>
      /// Repeats the forward scroll every tick while the left button stays down. Once the button is
      /// released, the timer is stopped, disposed and removed, and this tick still scrolls one
      /// final time.
      /// </summary>
      private void Timer_Tick_ScrollUp(object sender, EventArgs e)
      {
         if(Control.MouseButtons != MouseButtons.Left)
         {
            System.Windows.Forms.Timer timer = this.Properties[ WinCalendar.TimerKey ] as System.Windows.Forms.Timer;
            if(timer != null)
            {
               timer.Stop();
               timer.Dispose();
               this.RemovePropertyValue(WinCalendar.TimerKey);
            }
         }

         this.ScrollUp();
      }

      /// <summary>
      /// Moves the view one month forward; the FirstMonth setter clamps at MaxValue, and overflow
      /// past the DateTime range is ignored.
      /// </summary>
      private void ScrollUp()
      {
         try
         {
            this.FirstMonth = this.FirstMonth.AddMonths(1);
         }
         catch(ArgumentOutOfRangeException)
         {
         }
      }

      private void Timer_Tick_ScrollDown(object sender, EventArgs e)
      {
         if(Control.MouseButtons != MouseButtons.Left)
         {
            System.Windows.Forms.Timer timer = this.Properties[ WinCalendar.TimerKey ] as System.Windows.Forms.Timer;
            if(timer != null)
            {
               timer.Stop();
               timer.Dispose();
               this.RemovePropertyValue(WinCalendar.TimerKey);
            }
         }

         this.ScrollDown();
      }

      /// <summary>
      /// Moves the view one month back; the FirstMonth setter clamps at MinValue, and any exception
      /// is ignored.
      /// </summary>
      private void ScrollDown()
      {
         try
         {
            this.FirstMonth = this.FirstMonth.AddMonths(-1);
         }
         catch
         {
         }
      }

      /// <summary>
      /// Scrolls one month at once, then starts a 250 ms repeat timer. It is stored under TimerKey
      /// so ScrollButton_MouseUp and the tick handler can find and stop it.
      /// </summary>
      internal void NextButton_MouseDown( object sender, MouseEventArgs e )
		{
			if( Control.MouseButtons != MouseButtons.Left )
				return;

         this.ScrollUp();
         
         System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
         this.Properties[WinCalendar.TimerKey] = timer;
         timer.Interval = 250;
         timer.Tick += new EventHandler(this.Timer_Tick_ScrollUp);
         timer.Start();
		}

	/// <summary>
	/// Releasing on the title hides the month list; the picker itself is disposed only after a
	/// pick.
	/// </summary>
	internal void TitleButton_MouseUp( object sender, MouseEventArgs e )
	{
		ListPicker picker = this.Properties[ WinCalendar.MonthListKey ] as ListPicker;
		if(picker != null)
			picker.Visible = false;
	}

      /// <summary>
      /// Releasing either arrow stops, disposes and forgets the repeat timer, if one is running.
      /// </summary>
      internal void ScrollButton_MouseUp(object sender, MouseEventArgs e)
      {
         System.Windows.Forms.Timer timer = this.Properties[ WinCalendar.TimerKey ] as System.Windows.Forms.Timer;
         if(timer != null)
         {
            timer.Stop();
            timer.Dispose();
            this.RemovePropertyValue(WinCalendar.TimerKey);
         }
      }

		/// <summary>
		/// Leaving a header button hides the header only when the pointer is also outside the
		/// active child, so moving from a button back onto its month keeps the header shown.
		/// </summary>
		internal void Button_MouseLeave(object sender, EventArgs e)
		{
			SingleMonthCalendar calendar = this.m_activeCalendar;
			if(calendar != null)
			{
				Point calendarClientPoint = calendar.PointToClient(Control.MousePosition);
				if(!calendar.ClientRectangle.Contains(calendarClientPoint))
				{
					this.HideMonthHeader();
				}
			}
		}

		/// <summary>
		/// Scrolls one month back at once, then repeats every 250 ms through Timer_Tick_ScrollDown
		/// until the button is released.
		/// </summary>
		internal void PreviousButton_MouseDown( object sender, MouseEventArgs e )
		{
			if( Control.MouseButtons != MouseButtons.Left )
				return;

			this.ScrollDown();
         
         System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
         this.Properties[WinCalendar.TimerKey] = timer;
         timer.Interval = 250;
         timer.Tick += new EventHandler(this.Timer_Tick_ScrollDown);
         timer.Start();
		}
		#endregion EventHandler
      #endregion Private
   }
}
