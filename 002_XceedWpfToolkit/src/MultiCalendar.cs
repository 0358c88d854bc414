/*
 * Shows several WPF Calendar controls as consecutive months and keeps their display dates,
 * selection, blackout ranges and per-month backgrounds in step. On Loaded it creates MonthCount
 * calendars in CalendarsCollection. PositionCalendars then sizes a rows-by-columns grid, keeping
 * any dimension the user set, and gives each calendar a cell, and RefreshDisplayedMonths gives
 * calendar i the month FirstDisplayedDate plus i. Navigation through the template's previous and
 * next buttons, or inside any one calendar, moves FirstDisplayedDate and refreshes all calendars
 * together. Mouse selection has three steps: preview mouse-down records an anchor, mouse moves
 * fill DraggingDates, and mouse-up moves them into SelectedDates, which is checked against
 * SelectionMode and blackout ranges. The flag _isChangingInternal is raised around writes the
 * control makes itself, so change callbacks can tell them from user changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit.Core.Input;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.Primitives;
using Calendar = System.Windows.Controls.Calendar;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// The template may supply two buttons with these names. OnApplyTemplate looks them up and wires
  /// their Click events; if either is missing, that navigation path is simply not wired and
  /// UpdateNextPreviousMonthButtons skips it.
  /// </summary>
  [TemplatePart( Name = PART_PreviousMonthButton, Type = typeof( Button ) )]
  [TemplatePart( Name = PART_NextMonthButton, Type = typeof( Button ) )]
  public class MultiCalendar : Control
  {
    #region Members

    /// <summary>
    /// These strings must match the element names in the control template, since GetTemplateChild
    /// looks the parts up by them.
    /// </summary>
    private const string PART_PreviousMonthButton = "PART_PreviousMonthButton";
    private const string PART_NextMonthButton = "PART_NextMonthButton";

    /// <summary>
    /// The buttons are kept so their Click handlers can be detached when a new template is applied,
    /// and so UpdateNextPreviousMonthButtons can toggle IsEnabled.
    /// </summary>
    private Button _previousMonthButton;
    private Button _nextMonthButton;

    /// <summary>
    /// Anchor day of a mouse range. Mouse-down on a non-blackout day sets it, and so does an
    /// external SelectedDate change; OnMouseMove builds DraggingDates between it and the day under
    /// the mouse. Mouse-up does not clear it.
    /// </summary>
    private DateTime? _rangeStartDate = null;
    /// <summary>
    /// Raised around property writes that come from this class itself, so OnRowCountChanged,
    /// OnColCountChanged, the DisplayDate callbacks, OnSelectedDateChanged and
    /// Calendar_DisplayDateChanged skip their user-change handling. It is a plain flag, not a
    /// counter: every set is paired with a reset to false.
    /// </summary>
    private bool _isChangingInternal = false;
    /// <summary>
    /// True while the mouse handlers add dates, so SelectedDates_CollectionChanged skips
    /// ValidateSelectedDates for those adds.
    /// </summary>
    private bool _isAddingDatesWithMouse = false;
    /// <summary>
    /// These flags are set to true only in OnRowCountChanged and OnColCountChanged on a user
    /// change, and nothing in the class sets them back to false. Once a flag is set, ChangeRowCount
    /// or ChangeColCount no longer overwrite that dimension.
    /// </summary>
    private bool _isRowCountCustom = false;
    private bool _isColCountCustom = false;

    #endregion

    #region CalendarsCollection

    /// <summary>
    /// Holds the Calendar instances made by CreateCalendar, in display order. Index 0 shows
    /// FirstDisplayedDate, and PositionCalendarsCore uses this order to give out grid cells. The
    /// constructor sets an ObservableCollection, and only this class can replace it.
    /// </summary>
    public static readonly DependencyProperty CalendarsCollectionProperty = DependencyProperty.Register(
      "CalendarsCollection",
      typeof( IList<Calendar> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public IList<Calendar> CalendarsCollection
    {
      get
      {
        return ( IList<Calendar> )GetValue( CalendarsCollectionProperty );
      }
      private set
      {
        this.SetValue( CalendarsCollectionProperty, value );
      }
    }

    #endregion

    #region BlackoutDates

    /// <summary>
    /// Ranges of days that cannot be selected. IsBlackoutDate tests them inclusively at both ends.
    /// CreateCalendar copies the ranges present at that moment into each new calendar's own
    /// BlackoutDates.
    /// </summary>
    public static readonly DependencyProperty BlackoutDatesProperty = DependencyProperty.Register(
      "BlackoutDates",
      typeof( IList<CalendarDateRange> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnBlackoutDatesChanged )
    );

    public IList<CalendarDateRange> BlackoutDates
    {
      get
      {
        return ( IList<CalendarDateRange> )GetValue( BlackoutDatesProperty );
      }
      set
      {
        this.SetValue( BlackoutDatesProperty, value );
      }
    }

    /// <summary>
    /// Moves the CollectionChanged subscription from the old list to the new one, so
    /// BlackoutDatesChanged fires only for edits to the current list. A list that does not
    /// implement INotifyCollectionChanged raises no such event.
    /// </summary>
    protected virtual void OnBlackoutDatesChanged( IList<CalendarDateRange> oldValue, IList<CalendarDateRange> newValue )
    {
      var oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
      var newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;

      if( oldValueINotifyCollectionChanged != null )
      {
        oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler( BlackoutDates_CollectionChanged );
      }

      if( newValueINotifyCollectionChanged != null )
      {
        newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler( BlackoutDates_CollectionChanged );
      }
    }

    /// <summary>
    /// Every property in this class uses this pattern: the static metadata callback casts the
    /// sender and forwards the typed old and new values to a protected virtual method that derived
    /// classes can override.
    /// </summary>
    static void OnBlackoutDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnBlackoutDatesChanged( ( IList<CalendarDateRange> )e.OldValue, ( IList<CalendarDateRange> )e.NewValue );
      }
    }

    #endregion

    #region CalendarsBackground

    /// <summary>
    /// Default background for every calendar. UpdateMonthlyBackground applies it first and then
    /// lets a matching MonthlyBackgrounds entry replace it.
    /// </summary>
    public static readonly DependencyProperty CalendarsBackgroundProperty = DependencyProperty.Register(
      "CalendarsBackground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarsBackgroundChanged )
    );

    public Brush CalendarsBackground
    {
      get
      {
        return ( Brush )GetValue( CalendarsBackgroundProperty );
      }
      set
      {
        this.SetValue( CalendarsBackgroundProperty, value );
      }
    }

    /// <summary>
    /// RefreshDisplayedMonths(0) keeps the months shown and runs UpdateMonthlyBackground on each
    /// calendar, which copies the new background, border brush and border thickness.
    /// </summary>
    protected virtual void OnCalendarsBackgroundChanged( Brush oldValue, Brush newValue )
    {
      RefreshDisplayedMonths( 0 );
    }

    static void OnCalendarsBackgroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarsBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarsBorderBrush

    public static readonly DependencyProperty CalendarsBorderBrushProperty = DependencyProperty.Register(
      "CalendarsBorderBrush",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarsBorderBrushChanged )
    );

    public Brush CalendarsBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( CalendarsBorderBrushProperty );
      }
      set
      {
        this.SetValue( CalendarsBorderBrushProperty, value );
      }
    }

    protected virtual void OnCalendarsBorderBrushChanged( Brush oldValue, Brush newValue )
    {
      RefreshDisplayedMonths( 0 );
    }

    static void OnCalendarsBorderBrushChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarsBorderBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarsBorderThickness

    /// <summary>
    /// Defaults to a zero Thickness, so calendars have no border until this is set.
    /// </summary>
    public static readonly DependencyProperty CalendarsBorderThicknessProperty = DependencyProperty.Register(
      "CalendarsBorderThickness",
      typeof( Thickness ),
      typeof( MultiCalendar ),
      new PropertyMetadata( new Thickness(), OnCalendarsBorderThicknessChanged )
    );

    public Thickness CalendarsBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( CalendarsBorderThicknessProperty );
      }
      set
      {
        this.SetValue( CalendarsBorderThicknessProperty, value );
      }
    }

    protected virtual void OnCalendarsBorderThicknessChanged( Thickness oldValue, Thickness newValue )
    {
      RefreshDisplayedMonths( 0 );
    }

    static void OnCalendarsBorderThicknessChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarsBorderThicknessChanged( ( Thickness )e.OldValue, ( Thickness )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonBlackoutDataTemplate

    /// <summary>
    /// Changing the template makes UpdateBlackoutDates notify each calendar's CalendarConfig that
    /// contains blackout dates.
    /// </summary>
    public static readonly DependencyProperty CalendarButtonBlackoutDataTemplateProperty = DependencyProperty.Register(
      "CalendarButtonBlackoutDataTemplate",
      typeof( DataTemplate ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonBlackoutDataTemplateChanged )
    );

    public DataTemplate CalendarButtonBlackoutDataTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( CalendarButtonBlackoutDataTemplateProperty );
      }
      set
      {
        this.SetValue( CalendarButtonBlackoutDataTemplateProperty, value );
      }
    }

    protected virtual void OnCalendarButtonBlackoutDataTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
    {
      UpdateBlackoutDates();
    }

    static void OnCalendarButtonBlackoutDataTemplateChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonBlackoutDataTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonCurrentDateBorderBrush

    /// <summary>
    /// Registered without a change callback, so this class does nothing when the value changes.
    /// </summary>
    public static readonly DependencyProperty CalendarButtonCurrentDateBorderBrushProperty = DependencyProperty.Register(
      "CalendarButtonCurrentDateBorderBrush",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public Brush CalendarButtonCurrentDateBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonCurrentDateBorderBrushProperty );
      }
      set
      {
        this.SetValue( CalendarButtonCurrentDateBorderBrushProperty, value );
      }
    }

    #endregion

    #region CalendarButtonHighlightedBackground

    /// <summary>
    /// The field name is spelled "HighLighted", but the registered name, used by XAML and bindings,
    /// is "CalendarButtonHighlightedBackground".
    /// </summary>
    public static readonly DependencyProperty CalendarButtonHighLightedBackgroundProperty = DependencyProperty.Register(
      "CalendarButtonHighlightedBackground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonHighLightedBackgroundChanged )
    );

    public Brush CalendarButtonHighlightedBackground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonHighLightedBackgroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonHighLightedBackgroundProperty, value );
      }
    }

    /// <summary>
    /// Only calendars whose CalendarConfig reports highlighted dates are told about the new brush.
    /// </summary>
    protected virtual void OnCalendarButtonHighLightedBackgroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateHighlightedDates();
    }

    static void OnCalendarButtonHighLightedBackgroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonHighLightedBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonHighlightedForeground

    public static readonly DependencyProperty CalendarButtonHighLightedForegroundProperty = DependencyProperty.Register(
      "CalendarButtonHighlightedForeground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonHighLightedForegroundChanged )
    );

    public Brush CalendarButtonHighlightedForeground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonHighLightedForegroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonHighLightedForegroundProperty, value );
      }
    }

    protected virtual void OnCalendarButtonHighLightedForegroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateHighlightedDates();
    }

    static void OnCalendarButtonHighLightedForegroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonHighLightedForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonMouseOverBackground

    public static readonly DependencyProperty CalendarButtonMouseOverBackgroundProperty = DependencyProperty.Register(
      "CalendarButtonMouseOverBackground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonMouseOverBackgroundChanged )
    );

    public Brush CalendarButtonMouseOverBackground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonMouseOverBackgroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonMouseOverBackgroundProperty, value );
      }
    }

    /// <summary>
    /// The base implementation is empty, so a change of this brush has no effect in this class
    /// unless a derived class overrides the method.
    /// </summary>
    protected virtual void OnCalendarButtonMouseOverBackgroundChanged( Brush oldValue, Brush newValue )
    {

    }

    static void OnCalendarButtonMouseOverBackgroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonMouseOverBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonMouseOverForeground

    public static readonly DependencyProperty CalendarButtonMouseOverForegroundProperty = DependencyProperty.Register(
      "CalendarButtonMouseOverForeground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonMouseOverForegroundChanged )
    );

    public Brush CalendarButtonMouseOverForeground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonMouseOverForegroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonMouseOverForegroundProperty, value );
      }
    }

    protected virtual void OnCalendarButtonMouseOverForegroundChanged( Brush oldValue, Brush newValue )
    {

    }

    static void OnCalendarButtonMouseOverForegroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonMouseOverForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonSelectedBackground

    public static readonly DependencyProperty CalendarButtonSelectedBackgroundProperty = DependencyProperty.Register(
      "CalendarButtonSelectedBackground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonSelectedBackgroundChanged )
    );

    public Brush CalendarButtonSelectedBackground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonSelectedBackgroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonSelectedBackgroundProperty, value );
      }
    }

    /// <summary>
    /// UpdateSelectedDates notifies only calendars whose CalendarConfig reports selected dates.
    /// </summary>
    protected virtual void OnCalendarButtonSelectedBackgroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateSelectedDates();
    }

    static void OnCalendarButtonSelectedBackgroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonSelectedBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonSelectedForeground

    public static readonly DependencyProperty CalendarButtonSelectedForegroundProperty = DependencyProperty.Register(
      "CalendarButtonSelectedForeground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonSelectedForegroundChanged )
    );

    public Brush CalendarButtonSelectedForeground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonSelectedForegroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonSelectedForegroundProperty, value );
      }
    }

    protected virtual void OnCalendarButtonSelectedForegroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateSelectedDates();
    }

    static void OnCalendarButtonSelectedForegroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonSelectedForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonTodayBackground

    public static readonly DependencyProperty CalendarButtonTodayBackgroundProperty = DependencyProperty.Register(
      "CalendarButtonTodayBackground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonTodayBackgroundChanged )
    );

    public Brush CalendarButtonTodayBackground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonTodayBackgroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonTodayBackgroundProperty, value );
      }
    }

    /// <summary>
    /// UpdateTodayDate notifies only the calendar configs that report containing today's date.
    /// </summary>
    protected virtual void OnCalendarButtonTodayBackgroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateTodayDate();
    }

    static void OnCalendarButtonTodayBackgroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonTodayBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarButtonTodayForeground

    public static readonly DependencyProperty CalendarButtonTodayForegroundProperty = DependencyProperty.Register(
      "CalendarButtonTodayForeground",
      typeof( Brush ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarButtonTodayForegroundChanged )
    );

    public Brush CalendarButtonTodayForeground
    {
      get
      {
        return ( Brush )this.GetValue( CalendarButtonTodayForegroundProperty );
      }
      set
      {
        this.SetValue( CalendarButtonTodayForegroundProperty, value );
      }
    }

    protected virtual void OnCalendarButtonTodayForegroundChanged( Brush oldValue, Brush newValue )
    {
      UpdateTodayDate();
    }

    static void OnCalendarButtonTodayForegroundChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarButtonTodayForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
      }
    }

    #endregion

    #region CalendarHeaderButtonStyle

    /// <summary>
    /// Registered without a change callback, so this class does nothing when the value changes.
    /// </summary>
    public static readonly DependencyProperty CalendarHeaderButtonStyleProperty = DependencyProperty.Register(
      "CalendarHeaderButtonStyle",
      typeof( Style ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public Style CalendarHeaderButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( CalendarHeaderButtonStyleProperty );
      }
      set
      {
        this.SetValue( CalendarHeaderButtonStyleProperty, value );
      }
    }

    #endregion

    #region CalendarDayTitleDataTemplate

    public static readonly DependencyProperty CalendarDayTitleDataTemplateProperty = DependencyProperty.Register(
      "CalendarDayTitleDataTemplate",
      typeof( DataTemplate ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public DataTemplate CalendarDayTitleDataTemplate
    {
      get
      {
        return ( DataTemplate )this.GetValue( CalendarDayTitleDataTemplateProperty );
      }
      set
      {
        this.SetValue( CalendarDayTitleDataTemplateProperty, value );
      }
    }

    #endregion

    #region CalendarStyle

    /// <summary>
    /// Applied to existing calendars when it changes, and by CreateCalendar to each calendar made
    /// later.
    /// </summary>
    public static readonly DependencyProperty CalendarStyleProperty = DependencyProperty.Register(
      "CalendarStyle",
      typeof( Style ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnCalendarStyleChanged )
    );

    public Style CalendarStyle
    {
      get
      {
        return ( Style )this.GetValue( CalendarStyleProperty );
      }
      set
      {
        this.SetValue( CalendarStyleProperty, value );
      }
    }

    /// <summary>
    /// The loop goes over CalendarsCollection, which the constructor fills with an empty
    /// collection, so before Loaded there may be no calendars to update.
    /// </summary>
    protected virtual void OnCalendarStyleChanged( Style oldValue, Style newValue )
    {
      foreach( Calendar calendar in CalendarsCollection )
      {
        calendar.Style = newValue;
      }
    }

    static void OnCalendarStyleChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnCalendarStyleChanged( ( Style )e.OldValue, ( Style )e.NewValue );
      }
    }

    #endregion

    #region ColumnCount

    /// <summary>
    /// The field is named ColCountProperty, but the property is registered as "ColumnCount". The
    /// default of 0 means not yet computed; CalculateDisplayGridSize fills it in unless the user
    /// sets it.
    /// </summary>
    public static readonly DependencyProperty ColCountProperty = DependencyProperty.Register(
      "ColumnCount",
      typeof( int ),
      typeof( MultiCalendar ),
      new PropertyMetadata( 0, OnColCountChanged )
    );

    public int ColumnCount
    {
      get
      {
        return ( int )this.GetValue( ColCountProperty );
      }
      set
      {
        this.SetValue( ColCountProperty, value );
      }
    }

    /// <summary>
    /// A user change marks the column count as custom. If the grid can now hold fewer calendars
    /// than MonthCount, MonthCount is lowered, and its own callback removes calendars and
    /// repositions. Otherwise the calendars are repositioned directly. Example: RowCount 2 and
    /// MonthCount 6, user sets ColumnCount to 2, so the capacity is 4 and MonthCount becomes 4.
    /// While RowCount is still 0 the product is 0, so only PositionCalendars runs, and that does
    /// nothing before Loaded.
    /// </summary>
    protected virtual void OnColCountChanged( int oldValue, int newValue )
    {
      if( _isChangingInternal == false )
      {
        _isColCountCustom = true;
        var maxNumberCalendars = ( this.RowCount * this.ColumnCount );
        if( ( maxNumberCalendars > 0 ) && ( this.MonthCount > maxNumberCalendars ) )
        {
          this.MonthCount = maxNumberCalendars;
        }
        else
        {
          this.PositionCalendars();
        }
      }
    }

    static void OnColCountChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnColCountChanged( ( int )e.OldValue, ( int )e.NewValue );
      }
    }

    #endregion

    #region DisplayDateEnd

    /// <summary>
    /// The default is the current culture calendar's MaxSupportedDateTime, read once when the
    /// metadata is created at type initialization.
    /// </summary>
    public static readonly DependencyProperty DisplayDateEndProperty = DependencyProperty.Register(
      "DisplayDateEnd",
      typeof( DateTime ),
      typeof( MultiCalendar ),
      new PropertyMetadata( CultureInfo.CurrentCulture.DateTimeFormat.Calendar.MaxSupportedDateTime, OnDisplayDateEndChanged )
    );

    public DateTime DisplayDateEnd
    {
      get
      {
        return ( DateTime )GetValue( DisplayDateEndProperty );
      }
      set
      {
        this.SetValue( DisplayDateEndProperty, value );
      }
    }

    /// <summary>
    /// Counts the calendar months from DisplayDateStart to the new end. If MonthCount is more than
    /// that (and the count is positive), MonthCount is lowered. Otherwise, once loaded, the
    /// per-calendar bounds are set again and the display is shifted.
    /// </summary>
    protected virtual void OnDisplayDateEndChanged( DateTime oldValue, DateTime newValue )
    {
      if( _isChangingInternal == false )
      {
        var maxNumberCalendars = this.CalculateMaxCalendarCount( this.DisplayDateStart, this.DisplayDateEnd );
        if( ( maxNumberCalendars > 0 ) && ( this.MonthCount > maxNumberCalendars ) )
        {
          this.MonthCount = maxNumberCalendars;
        }
        else
        {
          if( this.IsLoaded )
          {
            // Positions start at 1, the value SetCalendarDisplayDateRange treats as the first
            // calendar.
            int monthID = 1;
            foreach( Calendar calendar in this.CalendarsCollection )
            {
              this.SetCalendarDisplayDateRange( calendar, monthID++ );
            }

            // New bounds may move the first calendar's DisplayDate, and
            // Calendar_DisplayDateChanged ignored that because _isChangingInternal was set. This
            // month difference moves FirstDisplayedDate to match. Example: DisplayDate in month 1
            // of year Y+1 and FirstDisplayedDate in month 11 of year Y gives 12 + (1 - 11) = 2.
            int monthDiff = 0;
            if( this.CalendarsCollection.Count > 0 )
            {
              DateTime displaydate = this.CalendarsCollection[ 0 ].DisplayDate;
              DateTime displaydatestart = this.FirstDisplayedDate;
              monthDiff = ( ( displaydate.Year - displaydatestart.Year ) * 12 ) + ( displaydate.Month - displaydatestart.Month );
            }
            this.RefreshDisplayedMonths( monthDiff );
          }
        }
      }
    }

    static void OnDisplayDateEndChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnDisplayDateEndChanged( ( DateTime )e.OldValue, ( DateTime )e.NewValue );
      }
    }

    #endregion

    #region DisplayDateStart

    /// <summary>
    /// The default is the current culture calendar's MinSupportedDateTime, read once at type
    /// initialization.
    /// </summary>
    public static readonly DependencyProperty DisplayDateStartProperty = DependencyProperty.Register(
      "DisplayDateStart",
      typeof( DateTime ),
      typeof( MultiCalendar ),
      new PropertyMetadata( CultureInfo.CurrentCulture.DateTimeFormat.Calendar.MinSupportedDateTime, OnDisplayDateStartChanged )
    );

    public DateTime DisplayDateStart
    {
      get
      {
        return ( DateTime )GetValue( DisplayDateStartProperty );
      }
      set
      {
        this.SetValue( DisplayDateStartProperty, value );
      }
    }

    /// <summary>
    /// Same flow as OnDisplayDateEndChanged, but refreshes with no shift. RefreshDisplayedMonths
    /// then raises FirstDisplayedDate to DisplayDateStart if the new start is later.
    /// </summary>
    protected virtual void OnDisplayDateStartChanged( DateTime oldValue, DateTime newValue )
    {
      if( _isChangingInternal == false )
      {
        var maxNumberCalendars = this.CalculateMaxCalendarCount( this.DisplayDateStart, this.DisplayDateEnd );
        if( ( maxNumberCalendars > 0 ) && ( this.MonthCount > maxNumberCalendars ) )
        {
          this.MonthCount = maxNumberCalendars;
        }
        else
        {
          if( this.IsLoaded )
          {
            int monthID = 1;
            foreach( Calendar calendar in this.CalendarsCollection )
            {
              this.SetCalendarDisplayDateRange( calendar, monthID++ );
            }
            this.RefreshDisplayedMonths( 0 );
          }
        }
      }
    }

    static void OnDisplayDateStartChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnDisplayDateStartChanged( ( DateTime )e.OldValue, ( DateTime )e.NewValue );
      }
    }

    #endregion

    #region DraggingDates

    /// <summary>
    /// Dates covered by the drag in progress. SetDraggingDates builds the list, mouse-up copies it
    /// into SelectedDates and then empties it. SetDraggingDates casts it to
    /// RangeObservableCollection, so it must keep the type the constructor sets.
    /// </summary>
    internal static readonly DependencyProperty DraggingDatesProperty = DependencyProperty.Register(
      "DraggingDates",
      typeof( IList<DateTime> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    internal IList<DateTime> DraggingDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( DraggingDatesProperty );
      }
      private set
      {
        this.SetValue( DraggingDatesProperty, value );
      }
    }

    #endregion

    #region FirstDisplayedDate

    /// <summary>
    /// Date shown by the first calendar; each later calendar shows one month more. The constructor
    /// replaces this default with day 1 of the current month. The navigation buttons,
    /// Calendar_DisplayDateChanged and RefreshDisplayedMonths move it.
    /// </summary>
    public static readonly DependencyProperty FirstDisplayedDateProperty = DependencyProperty.Register(
      "FirstDisplayedDate",
      typeof( DateTime ),
      typeof( MultiCalendar ),
      new PropertyMetadata( CultureInfo.CurrentCulture.DateTimeFormat.Calendar.MinSupportedDateTime )
    );

    public DateTime FirstDisplayedDate
    {
      get
      {
        return ( DateTime )GetValue( FirstDisplayedDateProperty );
      }
      private set
      {
        this.SetValue( FirstDisplayedDateProperty, value );
      }
    }

    #endregion

    #region HideInactiveDates

    /// <summary>
    /// Registered without a change callback, so this class does nothing when the value changes. The
    /// default is true.
    /// </summary>
    public static readonly DependencyProperty HideInactiveDatesProperty = DependencyProperty.Register(
      "HideInactiveDates",
      typeof( bool ),
      typeof( MultiCalendar ),
      new PropertyMetadata( true )
    );

    public bool HideInactiveDates
    {
      get
      {
        return ( bool )GetValue( HideInactiveDatesProperty );
      }
      set
      {
        this.SetValue( HideInactiveDatesProperty, value );
      }
    }

    #endregion

    #region HighlightedDates

    /// <summary>
    /// Dates shown as highlighted; edits to the current list raise HighlightedDatesChanged.
    /// </summary>
    public static readonly DependencyProperty HighlightedDatesProperty = DependencyProperty.Register(
      "HighlightedDates",
      typeof( IList<DateTime> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnHighlightedDatesChanged )
    );

    public IList<DateTime> HighlightedDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( HighlightedDatesProperty );
      }
      set
      {
        this.SetValue( HighlightedDatesProperty, value );
      }
    }

    /// <summary>
    /// Moves the CollectionChanged subscription to the new list, so only edits to the current list
    /// raise HighlightedDatesChanged.
    /// </summary>
    protected virtual void OnHighlightedDatesChanged( IList<DateTime> oldValue, IList<DateTime> newValue )
    {
      INotifyCollectionChanged oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
      INotifyCollectionChanged newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;

      if( oldValueINotifyCollectionChanged != null )
      {
        oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler( HighlightedDates_CollectionChanged );
      }

      if( newValueINotifyCollectionChanged != null )
      {
        newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler( HighlightedDates_CollectionChanged );
      }
    }

    static void OnHighlightedDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnHighlightedDatesChanged( ( IList<DateTime> )e.OldValue, ( IList<DateTime> )e.NewValue );
      }
    }

    #endregion

    #region MonthCount

    /// <summary>
    /// The default is two months. OnCoerceMonthChanged clamps each new value before
    /// OnMonthCountChanged adds or removes calendars.
    /// </summary>
    public static readonly DependencyProperty MonthCountProperty = DependencyProperty.Register(
      "MonthCount",
      typeof( int ),
      typeof( MultiCalendar ),
      new PropertyMetadata(
        2,
        OnMonthCountChanged,
        OnCoerceMonthChanged
      )
    );

    public int MonthCount
    {
      get
      {
        return ( int )this.GetValue( MonthCountProperty );
      }
      set
      {
        this.SetValue( MonthCountProperty, value );
      }
    }

    /// <summary>
    /// Throws for values below 1. While either grid dimension is still automatic, it first resizes
    /// the grid for the requested count, writing RowCount and ColumnCount with _isChangingInternal
    /// raised. It then caps the value. If grid capacity is at most the months in the date range,
    /// the cap is the capacity; otherwise it is the months in the range. Example: a custom 2x2 grid
    /// over a 12-month range, asked for 6, gives 4. A 2x3 grid over a 3-month range, asked for 5,
    /// gives 3.
    /// </summary>
    private static object OnCoerceMonthChanged( DependencyObject d, object basevalue )
    {
      MultiCalendar multiCalendar = ( MultiCalendar )d;
      if( multiCalendar == null )
      {
        return basevalue;
      }

      int newMonthValue = ( int )basevalue;
      if( newMonthValue < 1 )
      {
        throw new InvalidOperationException( "MonthCount should always be greater or equal to 1." );
      }

      if( ( multiCalendar._isRowCountCustom == false ) || ( multiCalendar._isColCountCustom == false ) )
      {
        multiCalendar.CalculateDisplayGridSize( newMonthValue );
      }

      int maxNumberCalendars = ( multiCalendar.RowCount * multiCalendar.ColumnCount );

      int maxNumberDateTime = multiCalendar.CalculateMaxCalendarCount( multiCalendar.DisplayDateStart, multiCalendar.DisplayDateEnd );

      if( ( maxNumberCalendars <= maxNumberDateTime ) && ( newMonthValue > maxNumberCalendars ) )
      {
        return maxNumberCalendars;
      }
      else
      {
        if( newMonthValue > maxNumberDateTime )
        {
          return maxNumberDateTime;
        }
      }
      return newMonthValue;
    }

    private static void OnMonthCountChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnMonthCountChanged( ( int )e.OldValue, ( int )e.NewValue );
      }
    }

    /// <summary>
    /// Before Loaded nothing happens here, because MultiCalendar_Loaded later creates MonthCount
    /// calendars. When growing, new calendars are appended after the existing ones. When shrinking,
    /// calendars are removed from the end backwards, skipping any index past the collection's
    /// current size. PositionCalendars then re-lays out the grid and reassigns all months.
    /// </summary>
    protected virtual void OnMonthCountChanged( int oldValue, int newValue )
    {
      if( this.IsLoaded )
      {
        if( newValue > oldValue )
        {
          for( int i = oldValue; i < newValue; i++ )
          {
            // Each new calendar gets the monthID of its own position, so its display range is
            // computed for that position.
            // RefreshDisplayedMonths in PositionCalendars then assigns the actual months.
            this.CreateCalendar( i + 1 );
          }
        }
        else
        {
          for( int i = ( oldValue - 1 ); i >= newValue; i-- )
          {
            if( i < this.CalendarsCollection.Count )
            {
              this.RemoveCalendar( this.CalendarsCollection[ i ] );
            }
          }
        }
        this.PositionCalendars();
      }
    }
    #endregion

    #region MonthlyBackgrounds

    /// <summary>
    /// Optional backgrounds per month, and optionally per year, that UpdateMonthlyBackground
    /// applies over CalendarsBackground.
    /// </summary>
    public static readonly DependencyProperty MonthlyBackgroundsProperty = DependencyProperty.Register(
      "MonthlyBackgrounds",
      typeof( IList<MonthlyBackgroundData> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnMonthlyBackgroundsChanged )
    );

    public IList<MonthlyBackgroundData> MonthlyBackgrounds
    {
      get
      {
        return ( IList<MonthlyBackgroundData> )GetValue( MonthlyBackgroundsProperty );
      }
      set
      {
        this.SetValue( MonthlyBackgroundsProperty, value );
      }
    }

    /// <summary>
    /// Rewires the CollectionChanged handler to the new list. Once loaded, it reapplies backgrounds
    /// at once.
    /// </summary>
    protected virtual void OnMonthlyBackgroundsChanged( IList<MonthlyBackgroundData> oldValue, IList<MonthlyBackgroundData> newValue )
    {
      var oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
      var newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;

      if( oldValueINotifyCollectionChanged != null )
      {
        oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler( MonthlyBackgrounds_CollectionChanged );
      }

      if( newValueINotifyCollectionChanged != null )
      {
        newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler( MonthlyBackgrounds_CollectionChanged );
      }

      if( !this.IsLoaded )
        return;

      this.RefreshDisplayedMonths( 0 );
    }

    static void OnMonthlyBackgroundsChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = o as MultiCalendar;
      if( multiCalendar != null )
      {
        multiCalendar.OnMonthlyBackgroundsChanged( ( IList<MonthlyBackgroundData> )e.OldValue, ( IList<MonthlyBackgroundData> )e.NewValue );
      }
    }

    #endregion MonthlyBackgrounds

    #region NextButtonStyle

    /// <summary>
    /// Registered without a change callback, so this class does nothing when the value changes.
    /// </summary>
    public static readonly DependencyProperty NextButtonStyleProperty = DependencyProperty.Register(
      "NextButtonStyle",
      typeof( Style ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public Style NextButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( NextButtonStyleProperty );
      }
      set
      {
        this.SetValue( NextButtonStyleProperty, value );
      }
    }

    #endregion

    #region Orientation

    /// <summary>
    /// Decides whether CalculateDisplayGridSize makes the grid wide or tall, and whether
    /// PositionCalendarsCore fills it row by row or column by column.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
        "Orientation",
        typeof( Orientation ),
        typeof( MultiCalendar ),
        new PropertyMetadata( Orientation.Horizontal, OnOrientationChanged )
    );

    public Orientation Orientation
    {
      get
      {
        return ( Orientation )this.GetValue( OrientationProperty );
      }
      set
      {
        this.SetValue( OrientationProperty, value );
      }
    }

    /// <summary>
    /// PositionCalendars recomputes any automatic dimension for the new orientation, then reassigns
    /// cells and months.
    /// </summary>
    protected virtual void OnOrientationChanged( Orientation oldValue, Orientation newValue )
    {
      this.PositionCalendars();
    }

    static void OnOrientationChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnOrientationChanged( ( Orientation )e.OldValue, ( Orientation )e.NewValue );
      }
    }

    #endregion

    #region PreviousButtonStyle

    public static readonly DependencyProperty PreviousButtonStyleProperty = DependencyProperty.Register(
      "PreviousButtonStyle",
      typeof( Style ),
      typeof( MultiCalendar ),
      new PropertyMetadata( ( PropertyChangedCallback )null )
    );

    public Style PreviousButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( PreviousButtonStyleProperty );
      }
      set
      {
        this.SetValue( PreviousButtonStyleProperty, value );
      }
    }

    #endregion

    #region RowCount

    /// <summary>
    /// Default 0 means not yet computed. A user value marks it custom, the same way ColumnCount
    /// does.
    /// </summary>
    public static readonly DependencyProperty RowCountProperty = DependencyProperty.Register(
      "RowCount",
      typeof( int ),
      typeof( MultiCalendar ),
      new PropertyMetadata( 0, OnRowCountChanged )
    );

    public int RowCount
    {
      get
      {
        return ( int )this.GetValue( RowCountProperty );
      }
      set
      {
        this.SetValue( RowCountProperty, value );
      }
    }

    /// <summary>
    /// Same logic as OnColCountChanged, with the roles of rows and columns swapped.
    /// </summary>
    protected virtual void OnRowCountChanged( int oldValue, int newValue )
    {
      if( _isChangingInternal == false )
      {
        _isRowCountCustom = true;
        var maxNumberCalendars = ( this.RowCount * this.ColumnCount );
        if( ( maxNumberCalendars > 0 ) && ( this.MonthCount > maxNumberCalendars ) )
        {
          this.MonthCount = maxNumberCalendars;
        }
        else
        {
          this.PositionCalendars();
        }
      }
    }

    static void OnRowCountChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnRowCountChanged( ( int )e.OldValue, ( int )e.NewValue );
      }
    }

    #endregion

    #region SelectedDate

    /// <summary>
    /// Single selected date, and the anchor of the selection when set from outside.
    /// </summary>
    public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
      "SelectedDate",
      typeof( DateTime? ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnSelectedDateChanged )
     );

    public DateTime? SelectedDate
    {
      get
      {
        return ( DateTime? )GetValue( SelectedDateProperty );
      }
      set
      {
        this.SetValue( SelectedDateProperty, value );
      }
    }

    /// <summary>
    /// An outside change clears SelectedDates and moves the range anchor to the new value. A change
    /// made with _isChangingInternal raised, as by SetSelectedDate with preventClearSelectedDates
    /// true, keeps the list. Either way a non-null value is added if missing, null adds nothing,
    /// and SelectedDateChanged is raised every time. Each add reaches
    /// SelectedDates_CollectionChanged, which validates unless a mouse handler is adding.
    /// </summary>
    protected virtual void OnSelectedDateChanged( DateTime? oldValue, DateTime? newValue )
    {
      if( _isChangingInternal == false )
      {
        if( this.SelectedDates.Count > 0 )
        {
          this.SelectedDates.Clear();
        }
        _rangeStartDate = newValue;
      }

      if( ( newValue.HasValue ) && ( this.SelectedDates.Contains( newValue.Value ) == false ) )
      {
        this.SelectedDates.Add( newValue.Value );
      }

      RoutedPropertyChangedEventArgs<DateTime?> routed = new RoutedPropertyChangedEventArgs<DateTime?>( oldValue, newValue );
      routed.RoutedEvent = MultiCalendar.SelectedDateChangedEvent;
      RaiseEvent( routed );
    }

    static void OnSelectedDateChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnSelectedDateChanged( ( DateTime? )e.OldValue, ( DateTime? )e.NewValue );
      }
    }

    #endregion

    #region SelectedDates

    /// <summary>
    /// The coerce callback validates each list assigned here, so an assignment that breaks the
    /// rules of SelectionMode throws.
    /// </summary>
    public static readonly DependencyProperty SelectedDatesProperty = DependencyProperty.Register(
      "SelectedDates",
      typeof( IList<DateTime> ),
      typeof( MultiCalendar ),
      new PropertyMetadata( null, OnSelectedDatesChanged, OnCoerceSelectedDatesChanged )
    );

    public IList<DateTime> SelectedDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( SelectedDatesProperty );
      }
      set
      {
        this.SetValue( SelectedDatesProperty, value );
      }
    }

    /// <summary>
    /// Only validates, by throwing from ValidateSelectedDates; the value passes through unchanged.
    /// A null list is accepted.
    /// </summary>
    private static object OnCoerceSelectedDatesChanged( DependencyObject d, object basevalue )
    {
      MultiCalendar multiCalendar = ( MultiCalendar )d;
      if( multiCalendar == null )
      {
        return basevalue;
      }
      var selectedDates = basevalue as IList<DateTime>;
      multiCalendar.ValidateSelectedDates( selectedDates );

      return basevalue;
    }

    /// <summary>
    /// After moving the subscription, a non-empty new list makes its first element the
    /// SelectedDate. preventClearSelectedDates is true so the new list is not cleared, and a
    /// blackout first date leaves SelectedDate unchanged.
    /// </summary>
    protected virtual void OnSelectedDatesChanged( IList<DateTime> oldValue, IList<DateTime> newValue )
    {
      var oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
      var newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;

      if( oldValueINotifyCollectionChanged != null )
      {
        oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler( SelectedDates_CollectionChanged );
      }

      if( newValueINotifyCollectionChanged != null )
      {
        newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler( SelectedDates_CollectionChanged );
      }

      if( ( newValue != null ) && ( newValue.Count > 0 ) )
      {
        SetSelectedDate( newValue[ 0 ], true );
      }
    }

    static void OnSelectedDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnSelectedDatesChanged( ( IList<DateTime> )e.OldValue, ( IList<DateTime> )e.NewValue );
      }
    }

    #endregion

    #region SelectionMode

    /// <summary>
    /// The default is SingleRange. The value is copied to every calendar in RefreshDisplayedMonths.
    /// </summary>
    public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
      "SelectionMode",
      typeof( CalendarSelectionMode ),
      typeof( MultiCalendar ),
      new PropertyMetadata( CalendarSelectionMode.SingleRange, OnSelectionModeChanged )
    );

    public CalendarSelectionMode SelectionMode
    {
      get
      {
        return ( CalendarSelectionMode )GetValue( SelectionModeProperty );
      }
      set
      {
        this.SetValue( SelectionModeProperty, value );
      }
    }

    /// <summary>
    /// SelectedDate is set to null with _isChangingInternal raised, so OnSelectedDateChanged
    /// neither clears the list nor moves the anchor, but still raises its event. The list is then
    /// cleared explicitly, since dates chosen under the old mode may break the new mode's rules in
    /// ValidateSelectedDates. The refresh copies the new mode into each calendar.
    /// </summary>
    protected virtual void OnSelectionModeChanged( CalendarSelectionMode oldValue, CalendarSelectionMode newValue )
    {
      _isChangingInternal = true;
      this.SelectedDate = null;
      _isChangingInternal = false;

      if( this.SelectedDates.Count > 0 )
      {
        this.SelectedDates.Clear();
      }

      this.RefreshDisplayedMonths( 0 );
    }

    static void OnSelectionModeChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var multiCalendar = ( o as MultiCalendar );
      if( multiCalendar != null )
      {
        multiCalendar.OnSelectionModeChanged( ( CalendarSelectionMode )e.OldValue, ( CalendarSelectionMode )e.NewValue );
      }
    }

    #endregion

    #region Events Handling

    #region BlackoutDatesChangedEvent

    /// <summary>
    /// Bubbling event raised by BlackoutDates_CollectionChanged with the removed and added items of
    /// each edit.
    /// </summary>
    public static readonly RoutedEvent BlackoutDatesChangedEvent = EventManager.RegisterRoutedEvent(
        "BlackoutDatesChanged",
        RoutingStrategy.Bubble,
        typeof( RoutedPropertyChangedEventHandler<IList> ),
        typeof( MultiCalendar ) );

    public event RoutedPropertyChangedEventHandler<IList> BlackoutDatesChanged
    {
      add
      {
        AddHandler( MultiCalendar.BlackoutDatesChangedEvent, value );
      }
      remove
      {
        RemoveHandler( MultiCalendar.BlackoutDatesChangedEvent, value );
      }
    }

    #endregion BlackoutDatesChangedEvent

    #region HighlightedDatesChangedEvent

    /// <summary>
    /// Bubbling event raised by HighlightedDates_CollectionChanged with the removed and added items
    /// of each edit.
    /// </summary>
    public static readonly RoutedEvent HighlightedDatesChangedEvent = EventManager.RegisterRoutedEvent(
        "HighlightedDatesChanged",
        RoutingStrategy.Bubble,
        typeof( RoutedPropertyChangedEventHandler<IList> ),
        typeof( MultiCalendar ) );

    public event RoutedPropertyChangedEventHandler<IList> HighlightedDatesChanged
    {
      add
      {
        AddHandler( MultiCalendar.HighlightedDatesChangedEvent, value );
      }
      remove
      {
        RemoveHandler( MultiCalendar.HighlightedDatesChangedEvent, value );
      }
    }

    #endregion HighlightedDatesChangedEvent

    #region SelectedDateChangedEvent

    /// <summary>
    /// Raised by OnSelectedDateChanged on every change of SelectedDate, whether the change came
    /// from outside or from this class.
    /// </summary>
    public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent(
      "SelectedDateChanged",
      RoutingStrategy.Bubble,
      typeof( RoutedPropertyChangedEventHandler<DateTime?> ),
      typeof( MultiCalendar ) );

    public event RoutedPropertyChangedEventHandler<DateTime?> SelectedDateChanged
    {
      add
      {
        AddHandler( MultiCalendar.SelectedDateChangedEvent, value );
      }
      remove
      {
        RemoveHandler( MultiCalendar.SelectedDateChangedEvent, value );
      }
    }

    #endregion SelectedDateChangedEvent

    #region SelectedDatesChangedEvent

    /// <summary>
    /// Raised for every change notification of the current SelectedDates list. For a Reset, such as
    /// a Clear, both item lists in the arguments are null.
    /// </summary>
    public static readonly RoutedEvent SelectedDatesChangedEvent = EventManager.RegisterRoutedEvent(
     "SelectedDatesChanged", RoutingStrategy.Bubble,
     typeof( RoutedPropertyChangedEventHandler<IList> ),
     typeof( MultiCalendar ) );

    public event RoutedPropertyChangedEventHandler<IList> SelectedDatesChanged
    {
      add
      {
        AddHandler( MultiCalendar.SelectedDatesChangedEvent, value );
      }
      remove
      {
        RemoveHandler( MultiCalendar.SelectedDatesChangedEvent, value );
      }
    }

    #endregion SelectedDatesChangedEvent

    #endregion Events

    #region Constructors

    /// <summary>
    /// Points DefaultStyleKey at this type, so WPF looks up the theme style keyed by MultiCalendar;
    /// that template supplies the navigation button parts.
    /// </summary>
    static MultiCalendar()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MultiCalendar ), new FrameworkPropertyMetadata( typeof( MultiCalendar ) ) );
    }

    /// <summary>
    /// SetCurrentValue gives each instance its own collections instead of a shared metadata
    /// default. Each write runs that property's change callback, which subscribes the
    /// CollectionChanged handlers. SelectedDates and DraggingDates are RangeObservableCollection,
    /// which the mouse-up handler and SetDraggingDates use for AddRange.
    /// </summary>
    public MultiCalendar()
    {
      Licenser.VerifyLicense();

      SetCurrentValue( SelectedDatesProperty, new RangeObservableCollection<DateTime>() );
      SetCurrentValue( BlackoutDatesProperty, new System.Collections.ObjectModel.ObservableCollection<CalendarDateRange>() );
      SetCurrentValue( DraggingDatesProperty, new RangeObservableCollection<DateTime>() );
      SetCurrentValue( HighlightedDatesProperty, new System.Collections.ObjectModel.ObservableCollection<DateTime>() );
      SetCurrentValue( MonthlyBackgroundsProperty, new System.Collections.ObjectModel.ObservableCollection<MonthlyBackgroundData>() );
      SetCurrentValue( CalendarsCollectionProperty, new System.Collections.ObjectModel.ObservableCollection<Calendar>() );

      // Replaces the default with day 1 of the current month, so the first calendar starts at the
      // current month.
      if( this.FirstDisplayedDate == CultureInfo.CurrentCulture.DateTimeFormat.Calendar.MinSupportedDateTime )
      {
        this.FirstDisplayedDate = new DateTime( System.DateTime.Now.Year, System.DateTime.Now.Month, 1 );
      }

      this.Loaded += new RoutedEventHandler( this.MultiCalendar_Loaded );
      this.Unloaded += new RoutedEventHandler( this.MultiCalendar_Unloaded );
    }

    /// <summary>
    /// Detaches from the previous template's buttons before looking up the new ones, so handlers do
    /// not pile up across template changes. Missing parts give null and are tolerated.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( _previousMonthButton != null )
      {
        _previousMonthButton.Click -= new RoutedEventHandler( PreviousMonthButton_Click );
      }

      _previousMonthButton = GetTemplateChild( PART_PreviousMonthButton ) as Button;
      if( _previousMonthButton != null )
      {
        _previousMonthButton.Click += new RoutedEventHandler( PreviousMonthButton_Click );
      }

      if( _nextMonthButton != null )
      {
        _nextMonthButton.Click -= new RoutedEventHandler( NextMonthButton_Click );
      }

      _nextMonthButton = GetTemplateChild( PART_NextMonthButton ) as Button;
      if( _nextMonthButton != null )
      {
        _nextMonthButton.Click += new RoutedEventHandler( NextMonthButton_Click );
      }
    }

    /// <summary>
    /// Runs in the tunneling preview phase, before the Calendar handles the click itself. In range
    /// modes Shift returns at once, keeping the old anchor and selection so a following drag
    /// extends from the old anchor. The selection is then cleared unless the mode is MultipleRange
    /// with Ctrl held; this includes SingleDate and None. The clicked day becomes the new anchor
    /// unless it is a blackout date. The day button's DataContext is cast straight to DateTime.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      base.OnPreviewMouseLeftButtonDown( e );

      CalendarDayButton dayButton = GetCalendarButtonUnderMouse();
      //If the mouse is over the Calendar...
      if( dayButton != null )
      {
        if( SelectionMode == CalendarSelectionMode.SingleRange || SelectionMode == CalendarSelectionMode.MultipleRange )
        {
          //If we are holding the shift key, then we should ignore this.
          if( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift )
          {
            return;
          }
        }

        //if the selection mode is SingleRange or MultipleRange and the control key is not pressed, then we should clear the selected dates.
        //   Note: if the selection mode is MultipleRange and the control key is pressed, then we should keep the selected dates.
        if( SelectionMode != CalendarSelectionMode.MultipleRange
          || ( SelectionMode == CalendarSelectionMode.MultipleRange
            && ( Keyboard.Modifiers & ModifierKeys.Control ) != ModifierKeys.Control ) )
        {
          if( this.SelectedDates.Count > 0 )
          {
            this.SelectedDates.Clear();
          }
        }

        DateTime clickedDate = ( DateTime )dayButton.DataContext;
        if( this.IsBlackoutDate( clickedDate ) == false )
        {
          _rangeStartDate = ( DateTime? )dayButton.DataContext;
        }
      }
    }

    /// <summary>
    /// In range modes this moves the dragged dates into SelectedDates. Example, SingleRange:
    /// mouse-down on day A clears the list, the drag to day D leaves SelectedDates = [A] and
    /// DraggingDates = A..D, then here the list is cleared and A..D is added. Ctrl in MultipleRange
    /// skips the clear, so a new range joins the old ones.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonUp( MouseButtonEventArgs e )
    {
      base.OnPreviewMouseLeftButtonUp( e );

      if( SelectionMode == CalendarSelectionMode.SingleRange || SelectionMode == CalendarSelectionMode.MultipleRange )
      {
        //if the selection mode is SingleRange or MultipleRange and the control key is not pressed, then we should clear the selected dates.
        //   Note: if the selection mode is MultipleRange and the control key is pressed, then we should keep the selected dates.
        if( SelectionMode == CalendarSelectionMode.SingleRange ||
          ( SelectionMode == CalendarSelectionMode.MultipleRange && ( Keyboard.Modifiers & ModifierKeys.Control ) != ModifierKeys.Control ) )
        {
          if( this.SelectedDates.Count > 0 && this.DraggingDates.Count > 0 )
          {
            this.SelectedDates.Clear();
          }
        }

        // Adds in this block skip the per-add ValidateSelectedDates call in
        // SelectedDates_CollectionChanged.
        _isAddingDatesWithMouse = true;

        var listNonSelectedDates = new List<DateTime>();
        foreach( DateTime draggingDate in this.DraggingDates )
        {
          if( this.SelectedDates.Contains( draggingDate ) == false )
          {
            // For a RangeObservableCollection the new dates are gathered and added in one
            // AddRange. Any other list gets them one Add at a time.
            if( this.SelectedDates is RangeObservableCollection<DateTime> )
            {
              listNonSelectedDates.Add( draggingDate );
            }
            else
            {
              this.SelectedDates.Add( draggingDate );
            }
          }
        }

        if( listNonSelectedDates.Count > 0 && this.SelectedDates is RangeObservableCollection<DateTime> )
        {
          ( ( RangeObservableCollection<DateTime> )this.SelectedDates ).AddRange( listNonSelectedDates );
        }
        _isAddingDatesWithMouse = false;
      }

      // Cleared in every mode, so the next drag starts empty.
      this.DraggingDates.Clear();

      // Releases the mouse only when a CalendarItem holds the capture.
      if( Mouse.Captured is CalendarItem )
      {
        Mouse.Capture( null );
      }
    }

    /// <summary>
    /// Only acts while the left button is held over a day button. None mode and blackout days are
    /// ignored. In SingleDate mode the selection follows the mouse: SetSelectedDate with false
    /// clears the list and selects the current day. In range modes the dragged span runs from the
    /// anchor to the current day.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      if( e.LeftButton == MouseButtonState.Pressed )
      {
        CalendarDayButton dayButton = GetCalendarButtonUnderMouse();
        //If the mouse is over the Calendar...
        if( dayButton != null )
        {
          dayButton.Focus();
          DateTime currentDate = ( DateTime )dayButton.DataContext;
          if( SelectionMode == CalendarSelectionMode.None || IsBlackoutDate( currentDate ) )
          {
            return;
          }

          if( SelectionMode == CalendarSelectionMode.SingleDate )
          {
            _isAddingDatesWithMouse = true;
            SetSelectedDate( currentDate, false );
            _isAddingDatesWithMouse = false;

            return;
          }

          // A forward drag never keeps days past the first blackout. A backward or same-day drag
          // passes useLastRange in SingleRange, so only the run ending at the anchor is kept. In
          // both cases the run containing the anchor survives. When anchor and current day are
          // equal, DraggingDates holds only that day.
          if( _rangeStartDate != null )
          {
            _isAddingDatesWithMouse = true;
            //_rangeStartDate CANNOT be null!
            if( DateTime.Compare( _rangeStartDate.Value, currentDate ) < 0 )
            {
              SetDraggingDates( _rangeStartDate.Value, currentDate, false );
            }
            else
            {
              SetDraggingDates( currentDate, _rangeStartDate.Value, ( SelectionMode == CalendarSelectionMode.SingleRange ) );
            }

            _isAddingDatesWithMouse = false;
          }
        }
      }
    }

    /// <summary>
    /// GenericAutomationPeer is the automation peer UI automation gets for this control.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new GenericAutomationPeer( this );
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Creates one calendar per month, positions 1 to MonthCount, then lays them out and assigns
    /// months. If the control is not visible when Loaded fires, no calendars are created here.
    /// Unloaded removes every calendar, so a later Loaded builds a fresh set.
    /// </summary>
    private void MultiCalendar_Loaded( object sender, RoutedEventArgs e )
    {
      if( this.IsVisible )
      {
        for( int i = 1; i <= this.MonthCount; i++ )
        {
          this.CreateCalendar( i );
        }
        this.PositionCalendars();
      }
    }

    /// <summary>
    /// The calendars are copied into an array first, because RemoveCalendar removes from
    /// CalendarsCollection and enumerating a list while changing it throws.
    /// </summary>
    private void MultiCalendar_Unloaded( object sender, RoutedEventArgs e )
    {
      Calendar[] calendars = new Calendar[ this.CalendarsCollection.Count ];
      this.CalendarsCollection.CopyTo( calendars, 0 );
      foreach( var calendar in calendars )
      {
        this.RemoveCalendar( calendar );
      }
    }

    /// <summary>
    /// Moves back one month. RefreshDisplayedMonths raises the result to DisplayDateStart if it
    /// falls earlier. UpdateNextPreviousMonthButtons disables this button once the first month
    /// equals the start month.
    /// </summary>
    private void PreviousMonthButton_Click( object sender, RoutedEventArgs e )
    {
      this.FirstDisplayedDate = this.FirstDisplayedDate.AddMonths( -1 );
      RefreshDisplayedMonths( 0 );
    }

    /// <summary>
    /// Moves forward one month. RefreshDisplayedMonths does not limit this against DisplayDateEnd;
    /// the next button is disabled once the last shown month equals the end month.
    /// </summary>
    private void NextMonthButton_Click( object sender, RoutedEventArgs e )
    {
      this.FirstDisplayedDate = this.FirstDisplayedDate.AddMonths( 1 );
      RefreshDisplayedMonths( 0 );
    }

    /// <summary>
    /// When the user navigates inside one calendar, the month difference between its old and new
    /// DisplayDate moves all calendars, keeping them consecutive. Example: month 11 of year Y to
    /// month 1 of Y+1 gives 12 + (1 - 11) = 2. A change within the same month gives 0, which only
    /// refreshes. Changes this class makes itself are ignored through _isChangingInternal.
    /// </summary>
    void Calendar_DisplayDateChanged( object sender, CalendarDateChangedEventArgs e )
    {
      if( _isChangingInternal == true )
      {
        return;
      }

      if( ( sender is Calendar ) == true )
      {
        if( e.AddedDate != null )
        {
          if( e.RemovedDate != null )
          {
            int monthDiff = ( ( e.AddedDate.Value.Year - e.RemovedDate.Value.Year ) * 12 ) + ( e.AddedDate.Value.Month - e.RemovedDate.Value.Month );
            RefreshDisplayedMonths( monthDiff );
          }
        }
      }
    }

    /// <summary>
    /// Any calendar leaving month view disables both navigation buttons, as computed in
    /// UpdateNextPreviousMonthButtons.
    /// </summary>
    void Calendar_DisplayModeChanged( object sender, CalendarModeChangedEventArgs e )
    {
      UpdateNextPreviousMonthButtons();
    }

    /// <summary>
    /// Adds from outside the mouse handlers revalidate the whole list. The collection already holds
    /// the new item when this runs, so a throw here comes after the change. Removals and clears are
    /// not validated.
    /// </summary>
    private void SelectedDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( ( _isAddingDatesWithMouse == false ) && ( e.NewItems != null ) )
      {
        ValidateSelectedDates( this.SelectedDates );
      }

      var routed = new RoutedPropertyChangedEventArgs<IList>( e.OldItems, e.NewItems );
      routed.RoutedEvent = MultiCalendar.SelectedDatesChangedEvent;
      RaiseEvent( routed );
    }

    void BlackoutDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      var routed = new RoutedPropertyChangedEventArgs<IList>( e.OldItems, e.NewItems );
      routed.RoutedEvent = MultiCalendar.BlackoutDatesChangedEvent;
      RaiseEvent( routed );
    }

    private void HighlightedDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      var routed = new RoutedPropertyChangedEventArgs<IList>( e.OldItems, e.NewItems );
      routed.RoutedEvent = MultiCalendar.HighlightedDatesChangedEvent;
      RaiseEvent( routed );
    }

    /// <summary>
    /// Edits to the list reapply backgrounds at once, even before Loaded, when the calendar list
    /// may be empty.
    /// </summary>
    private void MonthlyBackgrounds_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      RefreshDisplayedMonths( 0 );
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gives the calendar this control's style and subscribes to its navigation events. The
    /// calendar's date bounds are set from its position before it joins the collection.
    /// SelectionMode and DisplayDate are set later by RefreshDisplayedMonths, called from
    /// PositionCalendars.
    /// </summary>
    private void CreateCalendar( int monthID )
    {
      Calendar calendar = new Calendar();
      calendar.Style = this.CalendarStyle;
      calendar.DisplayDateChanged += new EventHandler<CalendarDateChangedEventArgs>( Calendar_DisplayDateChanged );
      calendar.DisplayModeChanged += new EventHandler<CalendarModeChangedEventArgs>( Calendar_DisplayModeChanged );

      this.SetCalendarDisplayDateRange( calendar, monthID );
      this.CalendarsCollection.Add( calendar );

      // Copies the blackout ranges present now into the calendar's own BlackoutDates.
      if( this.BlackoutDates != null )
      {
        foreach( CalendarDateRange calendarRange in this.BlackoutDates )
        {
          calendar.BlackoutDates.Add( calendarRange );
        }
      }
    }

    /// <summary>
    /// Unsubscribes first, so a removed calendar's navigation no longer shifts the others.
    /// </summary>
    private void RemoveCalendar( Calendar calendar )
    {
      calendar.DisplayDateChanged -= new EventHandler<CalendarDateChangedEventArgs>( Calendar_DisplayDateChanged );
      calendar.DisplayModeChanged -= new EventHandler<CalendarModeChangedEventArgs>( Calendar_DisplayModeChanged );

      this.CalendarsCollection.Remove( calendar );
    }

    /// <summary>
    /// Bounds each calendar so it can show only months that leave room for the calendars before and
    /// after it. The first calendar keeps DisplayDateStart exactly, day included; others start on
    /// day 1, position months later. The last keeps DisplayDateEnd exactly; others end on the last
    /// day of the month MonthCount - monthID months before it. Example, MonthCount 3 and start and
    /// end in months 1 and 12 of year Y: calendar 2 gets month 2 day 1 to the last day of month 11.
    /// </summary>
    private void SetCalendarDisplayDateRange( Calendar calendar, int monthID )
    {
      if( calendar == null ) return;

      int calendarPosition = monthID - 1; //zero indexed.
      int minOffsetToEnd = ( this.MonthCount - monthID ); //zero indexed.

      DateTime start;
      if( calendarPosition != 0 )
      {
        var displayDate = DisplayDateStart.AddMonths( calendarPosition );
        start = new DateTime( displayDate.Year, displayDate.Month, 1 );
      }
      else
      {
        start = DisplayDateStart;
      }

      DateTime end;
      if( minOffsetToEnd == 0 )
      {
        end = DisplayDateEnd;
      }
      else
      {
        DateTime endEnd = DisplayDateEnd.AddMonths( -minOffsetToEnd );
        end = new DateTime( endEnd.Year, endEnd.Month, DateTime.DaysInMonth( endEnd.Year, endEnd.Month ) );
      }

      // Changing bounds can move the calendar's DisplayDate and raise DisplayDateChanged. The flag
      // keeps Calendar_DisplayDateChanged from shifting every calendar because of it.
      _isChangingInternal = true;
      calendar.DisplayDateStart = start;
      calendar.DisplayDateEnd = end;
      _isChangingInternal = false;
    }

    /// <summary>
    /// Does nothing before Loaded. Recomputes automatic dimensions, assigns cells, then reassigns
    /// months, so it must run after any change to MonthCount, grid size or orientation.
    /// </summary>
    private void PositionCalendars()
    {
      if( this.IsLoaded )
      {
        if( ( this._isRowCountCustom == false ) || ( this._isColCountCustom == false ) )
        {
          this.CalculateDisplayGridSize( this.MonthCount );
        }

        PositionCalendarsCore();

        this.RefreshDisplayedMonths( 0 );
      }
    }

    /// <summary>
    /// Sets only the Grid.Row and Grid.Column attached values; it does not create grid rows or
    /// columns. Horizontal fills row by row: five calendars in a 2x3 grid land at (0,0), (0,1),
    /// (0,2), (1,0), (1,1). Vertical fills column by column. With a horizontal ColumnCount of 0,
    /// each calendar goes to a new row in column 0.
    /// </summary>
    private void PositionCalendarsCore()
    {
      int rowID = 0;
      int colID = 0;
      foreach( var calendar in this.CalendarsCollection )
      {
        Grid.SetRow( calendar, rowID );
        Grid.SetColumn( calendar, colID );

        // Incrementing will make this loop one down or one accross and match with the sceleton credited
        if( this.Orientation == Orientation.Horizontal )
        {
          colID++;
          if( colID >= this.ColumnCount )
          {
            colID = 0;
            rowID++;
          }
        }
        else
        {
          rowID++;
          if( rowID >= this.RowCount )
          {
            rowID = 0;
            colID++;
          }
        }
      }
    }

    /// <summary>
    /// Up to 12 months, a fixed table is used, with rows and columns swapped for Vertical. Above
    /// 12, the grid is the smallest square of side at least 4 that holds them: 13 gives 4x4 and 17
    /// gives 5x5. Counts with no case, such as 1, get 1x1. A dimension the user set is left alone
    /// by ChangeRowCount and ChangeColCount.
    /// </summary>
    private void CalculateDisplayGridSize( int monthCount )
    {
      if( monthCount > 12 )
      {
        int numRows = 4;
        int maximumNumberOfCalendars = numRows * numRows;
        while( maximumNumberOfCalendars < monthCount )
        {
          numRows++;
          maximumNumberOfCalendars = numRows * numRows;
        }
        this.ChangeRowCount( numRows );
        this.ChangeColCount( numRows );
      }
      else
      {
        switch( monthCount )
        {
          case 2:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 1 );
              this.ChangeColCount( 2 );
            }
            else
            {
              this.ChangeRowCount( 2 );
              this.ChangeColCount( 1 );
            }
            break;

          case 3:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 1 );
              this.ChangeColCount( 3 );
            }
            else
            {
              this.ChangeRowCount( 3 );
              this.ChangeColCount( 1 );
            }
            break;

          case 4:
            this.ChangeRowCount( 2 );
            this.ChangeColCount( 2 );
            break;

          case 5:
          case 6:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 2 );
              this.ChangeColCount( 3 );
            }
            else
            {
              this.ChangeRowCount( 3 );
              this.ChangeColCount( 2 );
            }
            break;

          case 7:
          case 8:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 2 );
              this.ChangeColCount( 4 );
            }
            else
            {
              this.ChangeRowCount( 4 );
              this.ChangeColCount( 2 );
            }
            break;

          case 9:
            this.ChangeRowCount( 3 );
            this.ChangeColCount( 3 );
            break;

          case 10:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 2 );
              this.ChangeColCount( 5 );
            }
            else
            {
              this.ChangeRowCount( 5 );
              this.ChangeColCount( 2 );
            }
            break;

          case 11:
          case 12:
            if( this.Orientation == Orientation.Horizontal )
            {
              this.ChangeRowCount( 3 );
              this.ChangeColCount( 4 );
            }
            else
            {
              this.ChangeRowCount( 4 );
              this.ChangeColCount( 3 );
            }
            break;

          default:
            this.ChangeRowCount( 1 );
            this.ChangeColCount( 1 );
            break;
        }
      }
    }

    /// <summary>
    /// Counts calendar months from start to end, both included, ignoring days. Example: month 11 of
    /// year Y to month 2 of Y+1 gives (2 + 12(Y+1)) - (11 + 12Y) + 1 = 4. An end before the start
    /// gives 0 or less, and the DisplayDate callbacks then skip the MonthCount cap.
    /// </summary>
    private int CalculateMaxCalendarCount( DateTime pSartDate, DateTime pEndDate )
    {
      DateTime dtStart = pSartDate;
      DateTime dtEnd = pEndDate;

      return ( dtEnd.Month + ( dtEnd.Year * 12 ) ) - ( dtStart.Month + ( dtStart.Year * 12 ) ) + 1;
    }

    /// <summary>
    /// Resets the calendar to the shared background and border, then applies the first
    /// MonthlyBackgrounds entry matching the month of its DisplayDate. A Year of 0 matches any
    /// year, null entries are skipped, and the first match ends the search. An entry with an Image
    /// gets a new ImageBrush on every refresh; otherwise its Brush is used.
    /// </summary>
    private void UpdateMonthlyBackground( Calendar calendar )
    {
      calendar.Background = this.CalendarsBackground;
      calendar.BorderThickness = this.CalendarsBorderThickness;
      calendar.BorderBrush = this.CalendarsBorderBrush;

      if( this.MonthlyBackgrounds == null )
        return;

      foreach( MonthlyBackgroundData monthlyBg in this.MonthlyBackgrounds )
      {
        if( monthlyBg == null )
          continue;

        if( monthlyBg.Year != 0 )
        {
          if( monthlyBg.Year != calendar.DisplayDate.Year )
          {
            continue;
          }
        }

        if( monthlyBg.Month == calendar.DisplayDate.Month )
        {
          if( monthlyBg.Image != null )
          {
            ImageBrush imgBrush = new ImageBrush();
            imgBrush.ImageSource = new BitmapImage( monthlyBg.Image );
            imgBrush.Opacity = monthlyBg.Opacity;
            calendar.Background = imgBrush;
          }
          else
          {
            calendar.Background = monthlyBg.Brush;
          }

          return;
        }
      }
    }

    /// <summary>
    /// The flag stops OnRowCountChanged from treating this write as a user change and marking the
    /// row count custom. A user-set value is never overwritten.
    /// </summary>
    private void ChangeRowCount( int newValue )
    {
      if( _isRowCountCustom == false )
      {
        _isChangingInternal = true;
        this.RowCount = newValue;
        _isChangingInternal = false;
      }
    }

    /// <summary>
    /// Same as ChangeRowCount, for columns.
    /// </summary>
    private void ChangeColCount( int newValue )
    {
      if( _isColCountCustom == false )
      {
        _isChangingInternal = true;
        this.ColumnCount = newValue;
        _isChangingInternal = false;
      }
    }

    /// <summary>
    /// Shifts FirstDisplayedDate by the month difference and raises it to DisplayDateStart if it
    /// falls earlier; when raised, it keeps DisplayDateStart's day. Calendar i then gets
    /// FirstDisplayedDate plus i months and the current SelectionMode. _isChangingInternal keeps
    /// Calendar_DisplayDateChanged from reacting, and UpdateMonthlyBackground runs once the month
    /// is set.
    /// </summary>
    private void RefreshDisplayedMonths( int pMonthDiff )
    {
      if( pMonthDiff != 0 )
      {
        this.FirstDisplayedDate = this.FirstDisplayedDate.AddMonths( pMonthDiff );
      }
      if( this.FirstDisplayedDate < DisplayDateStart )
      {
        this.FirstDisplayedDate = DisplayDateStart;
      }

      DateTime dateForCalendar = this.FirstDisplayedDate;
      for( int i = 0; i < this.CalendarsCollection.Count; i++ )
      {
        Calendar calendar = this.CalendarsCollection[ i ];
        calendar.SelectionMode = this.SelectionMode;
        if( calendar != null )
        {
          _isChangingInternal = true;
          calendar.DisplayDate = dateForCalendar;
          // I added the following code to make the DisplayDate and
          // CurrentDateDisplay equally the same, for some odd reason the
          // setting the display date of the calender above does not
          // always change CurrentDateDisplay
          var info = calendar.GetType().GetProperty( "CurrentDate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
          if( info != null )
          {
            info.SetValue( calendar, dateForCalendar, null );
          }
          _isChangingInternal = false;
          UpdateMonthlyBackground( calendar );

          dateForCalendar = dateForCalendar.AddMonths( 1 );
        }
      }

      UpdateNextPreviousMonthButtons();
    }

    /// <summary>
    /// Both buttons are disabled while any calendar is out of month view. Previous is enabled
    /// unless the first shown month is DisplayDateStart's month. Next is enabled unless the last
    /// shown month, FirstDisplayedDate plus MonthCount - 1, is DisplayDateEnd's month. Only year
    /// and month are compared.
    /// </summary>
    private void UpdateNextPreviousMonthButtons()
    {
      bool isNotViewingYearOrDecade = true;

      foreach( Calendar calendar in this.CalendarsCollection )
      {
        if( calendar.DisplayMode != CalendarMode.Month )
        {
          isNotViewingYearOrDecade = false;
          break;
        }
      }

      if( _previousMonthButton != null )
      {
        var firstDate = this.FirstDisplayedDate;
        _previousMonthButton.IsEnabled = isNotViewingYearOrDecade && ( firstDate.Month != this.DisplayDateStart.Month || firstDate.Year != this.DisplayDateStart.Year );
      }

      if( _nextMonthButton != null )
      {
        var lastDate = this.FirstDisplayedDate.AddMonths( this.MonthCount - 1 );
        _nextMonthButton.IsEnabled = isNotViewingYearOrDecade && ( lastDate.Month != this.DisplayDateEnd.Month || lastDate.Year != this.DisplayDateEnd.Year );
      }
    }

    /// <summary>
    /// Blackout dates are ignored. The flag goes into _isChangingInternal for the write. True makes
    /// OnSelectedDateChanged keep SelectedDates and the anchor; false makes it clear the list and
    /// move the anchor.
    /// </summary>
    private void SetSelectedDate( DateTime date, bool preventClearSelectedDates )
    {
      if( !this.IsBlackoutDate( date ) )
      {
        _isChangingInternal = preventClearSelectedDates;
        this.SelectedDate = date;
        _isChangingInternal = false;
      }
    }

    /// <summary>
    /// Walks day by day from dateStart to dateEnd, comparing year, month and day only, so dateStart
    /// must not be after dateEnd. dateStart becomes the selected date and the first dragging date.
    /// Later non-blackout days are gathered and added in one AddRange.
    /// </summary>
    private void SetDraggingDates( DateTime dateStart, DateTime dateEnd, bool useLastRange )
    {
      bool clearDraggingDates = false;

      SetSelectedDate( dateStart, true );

      this.DraggingDates.Clear();
      this.DraggingDates.Add( dateStart );

      var datesCollection = new List<DateTime>();

      DateTime currentDate = dateStart;
      while( currentDate.Year != dateEnd.Year || currentDate.Month != dateEnd.Month
        || currentDate.Day != dateEnd.Day )
      {
        currentDate = currentDate.AddDays( 1 );
        if( this.IsBlackoutDate( currentDate ) == false )
        {
          if( clearDraggingDates )
          {
            // Both DraggingDates and datesCollection are cleared here, so only dates gathered
            // after the blackout are added at the end.
            this.DraggingDates.Clear();
            datesCollection.Clear();
            clearDraggingDates = false;
          }

          datesCollection.Add( currentDate );
        }
        else
        {
          // In SingleRange a blackout day ends the run. Without useLastRange the walk stops; with
          // it, the next non-blackout day drops everything gathered so far. In other modes
          // blackout days are just left out and the walk goes on.
          if( this.SelectionMode == CalendarSelectionMode.SingleRange )
          {
            if( useLastRange == false )
            {
              break;
            }
            else
            {
              clearDraggingDates = true;
            }
          }
        }
      }

      if( datesCollection.Count > 0 )
      {
        ( ( RangeObservableCollection<DateTime> )this.DraggingDates ).AddRange( datesCollection );
      }
    }

    /// <summary>
    /// Inclusive at both ends, and compares full DateTime values, so a time of day on a range's End
    /// can leave out a midnight date on that day. A null list means no blackouts.
    /// </summary>
    private bool IsBlackoutDate( DateTime date )
    {
      if( this.BlackoutDates == null )
        return false;

      foreach( CalendarDateRange blackoutDateRange in this.BlackoutDates )
      {
        if( ( DateTime.Compare( date, blackoutDateRange.Start ) >= 0 ) && ( DateTime.Compare( blackoutDateRange.End, date ) >= 0 ) )
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Each calendar's CalendarConfig is read from the attached ConfigObjectProperty. Calendars
    /// without one are skipped, and only configs that report highlighted dates get
    /// OnHighlightedChanged.
    /// </summary>
    private void UpdateHighlightedDates()
    {
      if( this.CalendarsCollection != null )
      {
        foreach( var item in this.CalendarsCollection )
        {
          var calendarConfig = item.GetValue( CalendarConfig.ConfigObjectProperty ) as CalendarConfig;
          if( calendarConfig == null )
            continue;

          if( calendarConfig.IsCalendarContainingHighlightedDates() )
          {
            calendarConfig.OnHighlightedChanged();
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as UpdateHighlightedDates: only configs that report selected dates get
    /// OnSelectionChanged.
    /// </summary>
    private void UpdateSelectedDates()
    {
      if( this.CalendarsCollection != null )
      {
        foreach( var item in this.CalendarsCollection )
        {
          var calendarConfig = item.GetValue( CalendarConfig.ConfigObjectProperty ) as CalendarConfig;
          if( calendarConfig == null )
            continue;

          if( calendarConfig.IsCalendarContainingSelectedDates() )
          {
            calendarConfig.OnSelectionChanged();
          }
        }
      }
    }

    /// <summary>
    /// Only configs that report today's date get OnTodayDateChanged.
    /// </summary>
    private void UpdateTodayDate()
    {
      if( this.CalendarsCollection != null )
      {
        foreach( var item in this.CalendarsCollection )
        {
          var calendarConfig = item.GetValue( CalendarConfig.ConfigObjectProperty ) as CalendarConfig;
          if( calendarConfig == null )
            continue;

          if( calendarConfig.IsCalendarContainingTodayDate() )
          {
            calendarConfig.OnTodayDateChanged();
          }
        }
      }
    }

    /// <summary>
    /// Only configs that report blackout dates get OnBlackoutChanged.
    /// </summary>
    private void UpdateBlackoutDates()
    {
      if( this.CalendarsCollection != null )
      {
        foreach( var item in this.CalendarsCollection )
        {
          var calendarConfig = item.GetValue( CalendarConfig.ConfigObjectProperty ) as CalendarConfig;
          if( calendarConfig == null )
            continue;

          if( calendarConfig.IsCalendarContainingBlackoutDates() )
          {
            calendarConfig.OnBlackoutChanged();
          }
        }
      }
    }

    /// <summary>
    /// Hit-tests at the mouse position, then walks up the visual tree to the nearest
    /// CalendarDayButton. The walk starts at the hit element's parent, not the element itself.
    /// Returns null over anything else, such as headers or year-view buttons.
    /// </summary>
    private CalendarDayButton GetCalendarButtonUnderMouse()
    {
      var pos = Mouse.GetPosition( this );
      var visElement = this.InputHitTest( pos ) as UIElement;
      if( visElement == null )
      {
        return null;
      }

      for( DependencyObject counter = VisualTreeHelper.GetParent( visElement ); counter != null; counter = VisualTreeHelper.GetParent( counter ) )
      {
        var dayButton = counter as CalendarDayButton;
        if( dayButton != null )
        {
          return dayButton;
        }
      }

      return null;
    }

    /// <summary>
    /// A null list always passes. In None mode any other list throws, even an empty one. SingleDate
    /// allows at most one date. SingleRange needs each date to be exactly one day from the one
    /// before it in list order, either way. Example: [d, d+1, d+2] and [d+1, d] pass, [d, d+2]
    /// throws. Equals compares full values, so times of day must match. Then, in every mode, any
    /// blackout date throws.
    /// </summary>
    private void ValidateSelectedDates( IList<DateTime> selectedDates )
    {
      if( selectedDates == null )
        return;

      if( this.SelectionMode == CalendarSelectionMode.None )
      {
        throw new InvalidOperationException( "The SelectedDates collection cannot be changed when SelectionMode is None." );
      }
      else if( ( this.SelectionMode == CalendarSelectionMode.SingleDate ) && ( selectedDates.Count > 1 ) )
      {
        throw new InvalidOperationException( "The SelectedDates collection cannot have more than one date when SelectionMode is SingleDate." );
      }
      else if( ( this.SelectionMode == CalendarSelectionMode.SingleRange ) && ( selectedDates.Count > 1 ) )
      {
        DateTime date1 = selectedDates[ 0 ];
        for( int i = 1; i < selectedDates.Count; i++ )
        {
          DateTime date2 = selectedDates[ i ];
          if( ( date1.AddDays( 1 ).Equals( date2 ) == false )
            && ( date1.AddDays( -1 ).Equals( date2 ) == false ) )
          {
            throw new InvalidOperationException( "The SelectedDates collection cannot have more than one selection range when SelectionMode is SingleRange." );
          }
          date1 = date2;
        }
      }

      foreach( DateTime selectedDate in selectedDates )
      {
        if( this.IsBlackoutDate( selectedDate ) )
        {
          throw new InvalidOperationException( "The SelectedDates collection cannot contain blackout dates." );
        }
      }
    }
    #endregion
  }
}
