/*
 * Implements a WPF date picker control whose selected date can be changed through routed commands,
 * through a templated text box, or by picking a cell in a month grid. Step and change commands
 * edit SelectedDate one part at a time through private year, month and day properties, clamping
 * the day so each intermediate date stays valid. When the calendar display is on, DisplayedYear
 * and DisplayedMonth drive RefreshCalendar, which fills an observable list of CalendarItem cells
 * that CalendarItems exposes as a view. Moving that view's current item writes SelectedDate back,
 * and a flag blocks that write-back while the control rebuilds or reselects cells itself. The
 * parsing, range and validation flags of the templated DateTimeTextBox are mirrored into read-only
 * properties, with handlers attached when the template is applied or the control loads and
 * detached when it unloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Xceed.Wpf.Controls
{
  /// <summary>
  /// Tells style tooling that CalendarItemContainerStyle applies to ComboBoxItem containers. Focus
  /// handling and text-box state depend on a template part named PART_DatePickerFocusRoot.
  /// </summary>
  [StyleTypedProperty( Property = "CalendarItemContainerStyle", StyleTargetType = typeof( ComboBoxItem ) )]
  public class DatePicker : Control
  {
    #region properties
    /// <summary>
    /// The three formatting properties are only stored here and never read back by this class, so
    /// what they do depends on what the template binds them to.
    /// </summary>
    public static readonly DependencyProperty DateTimeMaskModeProperty = DependencyProperty.Register(
      nameof( DateTimeMaskMode ),
      typeof( DateTimeMaskMode ),
      typeof( DatePicker ),
      new UIPropertyMetadata( DateTimeMaskMode.ShortDate ) );
    public DateTimeMaskMode DateTimeMaskMode
    {
      get => ( DateTimeMaskMode )GetValue( DateTimeMaskModeProperty );
      set => SetValue( DateTimeMaskModeProperty, value );
    }

    public static readonly DependencyProperty FormatProviderProperty = DependencyProperty.Register(
      nameof( FormatProvider ),
      typeof( IFormatProvider ),
      typeof( DatePicker ),
      new UIPropertyMetadata( null ) );
    public IFormatProvider FormatProvider
    {
      get => ( IFormatProvider )GetValue( FormatProviderProperty );
      set => SetValue( FormatProviderProperty, value );
    }

    public static readonly DependencyProperty CustomFormatSpecifierProperty = DependencyProperty.Register(
      nameof( CustomFormatSpecifier ),
      typeof( string ),
      typeof( DatePicker ),
      new UIPropertyMetadata( null ) );
    public string CustomFormatSpecifier
    {
      get => ( string )GetValue( CustomFormatSpecifierProperty );
      set => SetValue( CustomFormatSpecifierProperty, value );
    }

    /// <summary>
    /// HasValidationError, HasParsingError and IsValueOutOfRange are read-only copies of the
    /// attached text box's error state. They are written only through the internal setters and the
    /// value-changed handlers, and they keep their last value while no text box is attached.
    /// </summary>
    private static readonly DependencyPropertyKey HasValidationErrorPropertyKey = DependencyProperty.RegisterReadOnly(
      nameof( HasValidationError ),
      typeof( bool ),
      typeof( DatePicker ),
      new UIPropertyMetadata( false ) );
    public static readonly DependencyProperty HasValidationErrorProperty = HasValidationErrorPropertyKey.DependencyProperty;
    public bool HasValidationError => ( bool )GetValue( HasValidationErrorProperty );
    internal void SetHasValidationError( bool value )
    {
      SetValue( HasValidationErrorPropertyKey, value );
    }
    /// <summary>
    /// Registered through a DependencyPropertyDescriptor in AddDateTimeTextBoxHandlers, so sender
    /// is the text box whose value changed. A sender that is not a DateTimeTextBox is ignored.
    /// </summary>
    private void OnDateTimeTextBoxHasValidationErrorChanged( object sender, EventArgs e )
    {
      DateTimeTextBox dateTimeTextBox = sender as DateTimeTextBox;
      if( dateTimeTextBox == null )
        return;

      this.SetHasValidationError( dateTimeTextBox.HasValidationError );
    }

    private static readonly DependencyPropertyKey HasParsingErrorPropertyKey = DependencyProperty.RegisterReadOnly(
      nameof( HasParsingError ),
      typeof( bool ),
      typeof( DatePicker ),
      new UIPropertyMetadata( false ) );
    public static readonly DependencyProperty HasParsingErrorProperty = HasParsingErrorPropertyKey.DependencyProperty;
    public bool HasParsingError => ( bool )GetValue( HasParsingErrorProperty );
    internal void SetHasParsingError( bool value )
    {
      SetValue( HasParsingErrorPropertyKey, value );
    }
    private void OnDateTimeTextBoxHasParsingErrorChanged( object sender, EventArgs e )
    {
      DateTimeTextBox dateTimeTextBox = sender as DateTimeTextBox;
      if( dateTimeTextBox == null )
        return;

      SetHasParsingError( dateTimeTextBox.HasParsingError );
    }

    private static readonly DependencyPropertyKey IsValueOutOfRangePropertyKey = DependencyProperty.RegisterReadOnly(
      nameof( IsValueOutOfRange ),
      typeof( bool ),
      typeof( DatePicker ),
      new UIPropertyMetadata( false ) );

    public static readonly DependencyProperty IsValueOutOfRangeProperty = IsValueOutOfRangePropertyKey.DependencyProperty;

    public bool IsValueOutOfRange => ( bool )GetValue( IsValueOutOfRangeProperty );

    internal void SetIsValueOutOfRange( bool value )
    {
      SetValue( IsValueOutOfRangePropertyKey, value );
    }

    private void OnDateTimeTextBoxIsValueOutOfRangeChanged( object sender, EventArgs e )
    {
      DateTimeTextBox dateTimeTextBox = sender as DateTimeTextBox;
      if( dateTimeTextBox == null )
        return;

      this.SetIsValueOutOfRange( dateTimeTextBox.IsValueOutOfRange );
    }

    /// <summary>
    /// The default DateTime.Now.Date is evaluated once, when the type's static fields are
    /// initialized, so every instance gets the date on which the type was first used, not the date
    /// it was created. Null means no date is selected.
    /// </summary>
    public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
      nameof( SelectedDate ),
      typeof( DateTime? ),
      typeof( DatePicker ),
      new PropertyMetadata(
        DateTime.Now.Date,
        OnSelectedDateChanged ) );
    public DateTime? SelectedDate
    {
      get => ( DateTime? )GetValue( SelectedDateProperty );
      set => SetValue( SelectedDateProperty, value );
    }

    /// <summary>
    /// Acts only when both the calendar display and syncing are on. The call is queued on the
    /// dispatcher instead of run inline, so a command that assigns SelectedDate several times in a
    /// row finishes before the grid is synchronized. Each queued call reads SelectedDate when it
    /// runs, so every one of them sees the final date.
    /// </summary>
    private static void OnSelectedDateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DatePicker datePicker = sender as DatePicker;
      if( datePicker == null )
        return;

      if( datePicker.UseCalendarDisplay && datePicker.SyncCalendarWithSelectedDate )
      {
        //updates the calendar to display the date that was entered in the calendar
        datePicker.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( datePicker.SynchronizeCalendar ) );
      }
    }

    /// <summary>
    /// Defaults to the string "Today". This class does not read it, so how it is used is up to the
    /// template.
    /// </summary>
    public static readonly DependencyProperty TodayContentProperty = DependencyProperty.Register(
      nameof( TodayContent ),
      typeof( object ),
      typeof( DatePicker ),
      new FrameworkPropertyMetadata( "Today" ) );
    public object TodayContent
    {
      get => GetValue( TodayContentProperty );
      set => SetValue( TodayContentProperty, value );
    }

    /// <summary>
    /// DisplayedMonth and DisplayedYear choose the month the grid shows. They change independently
    /// of SelectedDate unless syncing is on. Both default to the parts of DateTime.MinValue, which
    /// is month 1 of year 1.
    /// </summary>
    public static readonly DependencyProperty DisplayedMonthProperty = DependencyProperty.Register(
      nameof( DisplayedMonth ),
      typeof( int ),
      typeof( DatePicker ),
      new PropertyMetadata(
        DateTime.MinValue.Month,
        OnDisplayedMonthChanged ) );
    public int DisplayedMonth
    {
      get => ( int )GetValue( DisplayedMonthProperty );
      set => SetValue( DisplayedMonthProperty, value );
    }
    /// <summary>
    /// Keeps DisplayedMonthName in step with DisplayedMonth using the current culture's month
    /// names; month 3, for example, gives that culture's name for March. A default value never
    /// raises this callback, so the constructor calls it once directly.
    /// </summary>
    private static void OnDisplayedMonthChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DatePicker datePicker = sender as DatePicker;
      if( datePicker == null )
        return;

      datePicker.DisplayedMonthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName( datePicker.DisplayedMonth );
    }

    public static readonly DependencyProperty DisplayedYearProperty = DependencyProperty.Register(
      nameof( DisplayedYear ),
      typeof( int ),
      typeof( DatePicker ),
      new PropertyMetadata( DateTime.MinValue.Year ) );
    public int DisplayedYear
    {
      get => ( int )GetValue( DisplayedYearProperty );
      set => SetValue( DisplayedYearProperty, value );
    }

    /// <summary>
    /// Each pair (this template and its template selector, and the container style and its style
    /// selector) has change handlers that throw InvalidOperationException when AreBothDPDefined
    /// reports both members of the pair as set.
    /// </summary>
    public static readonly DependencyProperty CalendarItemTemplateProperty = DependencyProperty.Register(
      nameof( CalendarItemTemplate ),
      typeof( DataTemplate ),
      typeof( DatePicker ),
      new PropertyMetadata( OnCalendarItemTemplateChanged ) );
    public DataTemplate CalendarItemTemplate
    {
      get => ( DataTemplate )GetValue( CalendarItemTemplateProperty );
      set => SetValue( CalendarItemTemplateProperty, value );
    }
    /// <summary>
    /// Ignores senders that are not a DatePicker. The selector's handler runs the same check, so
    /// the order in which the two properties are set makes no difference.
    /// </summary>
    private static void OnCalendarItemTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      if( !( sender is DatePicker ) )
        return;

      if( DatePicker.AreBothDPDefined( sender, DatePicker.CalendarItemTemplateProperty, DatePicker.CalendarItemTemplateSelectorProperty ) )
      {
        throw new InvalidOperationException( "Cannot define both the CalendarItemTemplate and the CalendarItemTemplateSelector properties." );
      }
    }

    public static readonly DependencyProperty CalendarItemTemplateSelectorProperty = DependencyProperty.Register(
      nameof( CalendarItemTemplateSelector ),
      typeof( DataTemplateSelector ),
      typeof( DatePicker ),
       new PropertyMetadata( OnCalendarItemTemplateSelectorChanged ) );
    public DataTemplateSelector CalendarItemTemplateSelector
    {
      get => ( DataTemplateSelector )GetValue( CalendarItemTemplateSelectorProperty );
      set => SetValue( CalendarItemTemplateSelectorProperty, value );
    }

    private static void OnCalendarItemTemplateSelectorChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      if( !( sender is DatePicker ) )
        return;

      if( DatePicker.AreBothDPDefined( sender, DatePicker.CalendarItemTemplateProperty, DatePicker.CalendarItemTemplateSelectorProperty ) )
      {
        throw new InvalidOperationException( "Cannot define both the CalendarItemTemplate and the CalendarItemTemplateSelector properties." );
      }
    }

    public static readonly DependencyProperty CalendarItemContainerStyleProperty = DependencyProperty.Register(
      nameof( CalendarItemContainerStyle ),
      typeof( Style ),
      typeof( DatePicker ),
      new PropertyMetadata( OnCalendarItemContainerStyleChanged ) );
    public Style CalendarItemContainerStyle
    {
      get => ( Style )GetValue( CalendarItemContainerStyleProperty );
      set => SetValue( CalendarItemContainerStyleProperty, value );
    }
    private static void OnCalendarItemContainerStyleChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      if( !( sender is DatePicker ) )
        return;
      if( DatePicker.AreBothDPDefined( sender, DatePicker.CalendarItemContainerStyleProperty, DatePicker.CalendarItemContainerStyleSelectorProperty ) )
      {
        throw new InvalidOperationException( "Cannot define both the CalendarItemContainerStyle and the CalendarItemContainerStyleSelector properties." );
      }
    }

    public static readonly DependencyProperty CalendarItemContainerStyleSelectorProperty = DependencyProperty.Register(
      nameof( CalendarItemContainerStyleSelector ),
      typeof( StyleSelector ),
      typeof( DatePicker ),
      new PropertyMetadata( OnCalendarItemContainerStyleSelectorChanged ) );
    public StyleSelector CalendarItemContainerStyleSelector
    {
      get => ( StyleSelector )GetValue( CalendarItemContainerStyleSelectorProperty );
      set => SetValue( CalendarItemContainerStyleSelectorProperty, value );
    }
    private static void OnCalendarItemContainerStyleSelectorChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      if( !( sender is DatePicker ) )
        return;
      if( DatePicker.AreBothDPDefined( sender, DatePicker.CalendarItemContainerStyleProperty, DatePicker.CalendarItemContainerStyleSelectorProperty ) )
      {
        throw new InvalidOperationException( "Cannot define both the CalendarItemContainerStyle and the CalendarItemContainerStyleSelector properties." );
      }
    }

    /// <summary>
    /// Written only by OnDisplayedMonthChanged through the private setter. It has no registered
    /// default, so it stays null until the constructor's first call fills it.
    /// </summary>
    private static readonly DependencyPropertyKey DisplayedMonthNamePropertyKey = DependencyProperty.RegisterReadOnly(
      nameof( DisplayedMonthName ),
      typeof( string ),
      typeof( DatePicker ),
      new PropertyMetadata() );

    public static readonly DependencyProperty DisplayedMonthNameProperty = DatePicker.DisplayedMonthNamePropertyKey.DependencyProperty;
    public string DisplayedMonthName
    {
      get => ( string )GetValue( DisplayedMonthNameProperty );
      private set => SetValue( DatePicker.DisplayedMonthNamePropertyKey, value );
    }

    /// <summary>
    /// Defaults to false. Turning it on immediately moves the displayed month to the selected date.
    /// From then on, OnSelectedDateChanged keeps the two together while the calendar display is on.
    /// </summary>
    public static readonly DependencyProperty SyncCalendarWithSelectedDateProperty = DependencyProperty.Register(
      nameof( SyncCalendarWithSelectedDate ),
      typeof( bool ),
      typeof( DatePicker ),
      new PropertyMetadata( false, OnSyncCalendarWithSelectedDateChanged ) );
    public bool SyncCalendarWithSelectedDate
    {
      get => ( bool )GetValue( SyncCalendarWithSelectedDateProperty );
      set => SetValue( SyncCalendarWithSelectedDateProperty, value );
    }
    /// <summary>
    /// Runs SynchronizeCalendar synchronously, without checking UseCalendarDisplay. Turning the
    /// option off does nothing, so the displayed month stays where it is.
    /// </summary>
    private static void OnSyncCalendarWithSelectedDateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DatePicker datePicker = sender as DatePicker;
      if( datePicker == null )
        return;

      if( datePicker.SyncCalendarWithSelectedDate )
        datePicker.SynchronizeCalendar();
    }

    /// <summary>
    /// Rotates the culture's day names so the header starts on the culture's first day of the week.
    /// With FirstDayOfWeek Monday (1) and seven names, entry i is source[(1 + i) % 7], which gives
    /// Monday through Saturday and then Sunday. The list is rebuilt on every read, so it follows
    /// CurrentCulture, but it raises no change notification.
    /// </summary>
    public IEnumerable<string> DayNames
    {
      get
      {
        DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
        int firstDayIndex = ( int )dateTimeFormat.FirstDayOfWeek;

        // Sunday, Monday, ..., Saturday
        string[] sourceArray = dateTimeFormat.DayNames;
        int count = dateTimeFormat.DayNames.Length;
        string[] dayNames = new string[ count ];
        for( int i = 0; i < count; i++ )
        {
          dayNames[ i ] = sourceArray[ ( firstDayIndex + i ) % count ];
        }
        return dayNames;
      }
    }

    /// <summary>
    /// Applies the same rotation as DayNames to the culture's shortest names, so short and full
    /// names line up column for column.
    /// </summary>
    public IEnumerable<string> ShortestDayNames
    {
      get
      {
        DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
        int firstDayIndex = ( int )dateTimeFormat.FirstDayOfWeek;

        // Su i.e. Sunday, Mo i.e. Monday are the prefix of Sunday and Monday.
        string[] sourceArray = dateTimeFormat.ShortestDayNames;
        int count = dateTimeFormat.ShortestDayNames.Length;
        string[] dayNames = new string[ count ];

        for( int i = 0; i < count; i++ )
        {
          dayNames[ i ] = sourceArray[ ( firstDayIndex + i ) % count ];
        }
        return dayNames;
      }
    }

    /// <summary>
    /// Compares only the date part with DateTime.Now, so any time on today's date counts. Returns
    /// false when SelectedDate is null. The value is recomputed on every read and has no change
    /// notification.
    /// </summary>
    public bool IsSelectedDateToday
    {
      get
      {
        if( ( this.SelectedDate != null ) && ( this.SelectedDate.Value.Date == DateTime.Now.Date ) )
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Set while RefreshCalendar or ChangeSelectedItem rebuild or reposition the item list. While
    /// it is set, OnCalendarDatePickerPropertyChanged does not write the resulting CurrentItem
    /// change into SelectedDate. Without it, clearing the list or moving to the matching cell would
    /// feed back into SelectedDate and its sync callback.
    /// </summary>
    private bool m_inhibitSelectedItemChange;

    /// <summary>
    /// Backing list of grid cells, owned by this control and changed only by RefreshCalendar and
    /// ClearCalendar. CalendarItems is a view over it, created once in the constructor.
    /// </summary>
    private readonly ObservableCollection<CalendarItem> m_calendarItems = new ObservableCollection<CalendarItem>();
    public CollectionView CalendarItems
    {
      get;
    }

    /// <summary>
    /// When true, RefreshCalendar adds cells from the neighbouring months so the grid starts on the
    /// first day of the week and ends on the last one. When false, only the displayed month's days
    /// are listed.
    /// </summary>
    internal bool CalendarUsePadding
    {
      get => ( bool )GetValue( CalendarUsePaddingProperty );
      set => SetValue( CalendarUsePaddingProperty, value );
    }

    internal static readonly DependencyProperty CalendarUsePaddingProperty = DependencyProperty.Register(
      nameof( CalendarUsePadding ),
      typeof( bool ),
      typeof( DatePicker ),
      new PropertyMetadata( false ) );

    /// <summary>
    /// Turns the month grid on or off. It also decides whether the Display commands can run,
    /// through OnUseCalendarDisplayOnlyCommand, and whether OnSelectedDateChanged syncs the grid.
    /// </summary>
    internal bool UseCalendarDisplay
    {
      get => ( bool )GetValue( UseCalendarDisplayProperty );
      set => SetValue( UseCalendarDisplayProperty, value );
    }
    internal static readonly DependencyProperty UseCalendarDisplayProperty = DependencyProperty.Register(
      nameof( UseCalendarDisplay ),
      typeof( bool ),
      typeof( DatePicker ),
      new PropertyMetadata( false, UseCalendarDisplayChanged ) );

    /// <summary>
    /// Switching it on rebuilds the grid for the current DisplayedYear and DisplayedMonth;
    /// switching it off empties the grid.
    /// </summary>
    private static void UseCalendarDisplayChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DatePicker datePicker = sender as DatePicker;
      if( datePicker == null )
        return;

      if( ( bool )e.NewValue )
        datePicker.RefreshCalendar();
      else
        datePicker.ClearCalendar();
    }

    /// <summary>
    /// SelectedYear, SelectedMonth and SelectedDay let the commands change one part of
    /// SelectedDate. Each setter rejects null, starts from DateTime.MinValue.Date when no date is
    /// selected, and builds a new DateTime with the changed part. If that combination is not a real
    /// date, the constructor's exception is swallowed and SelectedDate keeps its old value. For
    /// example, setting month 2 on 30 January leaves 30 January in place, which is why callers
    /// clamp the day first.
    /// </summary>
    private int? SelectedYear
    {
      get => SelectedDate?.Year;
      set
      {
        if( value == null )
          throw new ArgumentNullException( "SelectedYear", "A null year can be provided by setting the SelectedDate property to null (Nothing in Visual Basic)." );

        var curValue = SelectedDate ?? DateTime.MinValue.Date;
        try
        {
          this.SelectedDate = new DateTime( value.Value, curValue.Month, curValue.Day );
        }
        catch( Exception )
        {
          // The new date is invalid, e.g. Month = 2 & oldDay = 30
        }
      }
    }

    private int? SelectedMonth
    {
      get => SelectedDate?.Month;
      set
      {
        if( value == null )
          throw new ArgumentNullException( "SelectedMonth", "A null month can be provided by setting the SelectedDate property to null (Nothing in Visual Basic)." );

        var curValue = SelectedDate ?? DateTime.MinValue.Date;

        try
        {
          this.SelectedDate = new DateTime( curValue.Year, value.Value, curValue.Day );
        }
        catch( Exception )
        {
          // The new date is invalid, e.g. Month = 2 & oldDay = 30
        }
      }
    }

    /// <summary>
    /// A day of 0, or one past the month's length such as 31 in a 30-day month, is ignored silently
    /// in the same way.
    /// </summary>
    private int? SelectedDay
    {
      get => SelectedDate?.Day;
      set
      {
        if( value == null )
          throw new ArgumentNullException( "SelectedDay", "A null day can be provided by setting the SelectedDate property to null (Nothing in Visual Basic)." );

        var curValue = SelectedDate ?? DateTime.MinValue.Date;
        try
        {
          this.SelectedDate = new DateTime( curValue.Year, curValue.Month, value.Value );
        }
        catch( Exception )
        {
          // The new date is invalid, e.g. Month = 2 & oldDay = 30
        }
      }
    }

    /// <summary>
    /// The text box found by name in the template. Assigning through the property moves the
    /// value-changed subscriptions from the old box to the new one. Assigning the same instance
    /// does nothing, so the repeated lookups from OnApplyTemplate and Loaded do not subscribe
    /// twice.
    /// </summary>
    private DateTimeTextBox m_dateTimeTextBox;
    private DateTimeTextBox DateTimeTextBox
    {
      set
      {
        if( value == m_dateTimeTextBox )
          return;

        RemoveDateTimeTextBoxHandlers( m_dateTimeTextBox );
        m_dateTimeTextBox = value;
        AddDateTimeTextBoxHandlers( m_dateTimeTextBox );
      }
    }
    #endregion

    #region constructors
    static DatePicker()
    {
      //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its
      //base class.This style is defined in themes\generic.xaml
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( DatePicker ), new FrameworkPropertyMetadata( typeof( DatePicker ) ) );
      // Each instance gets "DatePicker" as its default automation id and name unless a value is
      // set on it.
      AutomationProperties.AutomationIdProperty.OverrideMetadata( typeof( DatePicker ), new UIPropertyMetadata( "DatePicker" ) );
      AutomationProperties.NameProperty.OverrideMetadata( typeof( DatePicker ), new UIPropertyMetadata( "DatePicker" ) );
    }



    /// <summary>
    /// Wires each selection command to a handler that can always run, and each display command to
    /// one that can run only while UseCalendarDisplay is true. It then creates the item view and
    /// hooks its PropertyChanged event, so picking a cell updates SelectedDate.
    /// </summary>
    public DatePicker()
    {
      Licenser.UnlockInDesignMode();
      Licenser.VerifyLicenseSilently();

      BindCommand( this, DatePickerCommands.ChangeSelectedDay, OnChangeDay );
      BindCommand( this, DatePickerCommands.ChangeSelectedMonth, OnChangeMonth );
      BindCommand( this, DatePickerCommands.ChangeSelectedWeek, OnChangeWeek );
      BindCommand( this, DatePickerCommands.ChangeSelectedYear, OnChangeYear );
      BindCommand( this, DatePickerCommands.SelectToday, OnGoToToday );
      BindCommand( this, DatePickerCommands.SelectNextDay, OnNextDay );
      BindCommand( this, DatePickerCommands.SelectNextMonth, OnNextMonth );
      BindCommand( this, DatePickerCommands.SelectNextYear, OnNextYear );
      BindCommand( this, DatePickerCommands.SelectNextWeek, OnNextWeek );
      BindCommand( this, DatePickerCommands.SelectPreviousDay, OnPreviousDay );
      BindCommand( this, DatePickerCommands.SelectPreviousMonth, OnPreviousMonth );
      BindCommand( this, DatePickerCommands.SelectPreviousYear, OnPreviousYear );
      BindCommand( this, DatePickerCommands.SelectPreviousWeek, OnPreviousWeek );

      BindCalendarDisplayCommand( this, DatePickerCommands.ChangeDisplayedMonth, OnChangeDisplayedMonth );
      BindCalendarDisplayCommand( this, DatePickerCommands.ChangeDisplayedYear, OnChangeDisplayedYear );
      BindCalendarDisplayCommand( this, DatePickerCommands.DisplayNextMonth, OnDisplayNextMonth );
      BindCalendarDisplayCommand( this, DatePickerCommands.DisplayNextYear, OnDisplayNextYear );
      BindCalendarDisplayCommand( this, DatePickerCommands.DisplayPreviousMonth, OnDisplayPreviousMonth );
      BindCalendarDisplayCommand( this, DatePickerCommands.DisplayPreviousYear, OnDisplayPreviousYear );
      BindCalendarDisplayCommand( this, DatePickerCommands.DisplayToday, OnDisplayToday );


      // This is the only place CalendarItems is assigned. ListCollectionView tracks the observable
      // list, so the view sees the Clear and Add calls made in RefreshCalendar.
      this.CalendarItems = new ListCollectionView( m_calendarItems );
      ( ( INotifyPropertyChanged )this.CalendarItems ).PropertyChanged += OnCalendarDatePickerPropertyChanged;

      // Fills DisplayedMonthName for the default month, because no change callback runs for a
      // default value. The handler never reads the default event args.
      OnDisplayedMonthChanged( this, default( DependencyPropertyChangedEventArgs ) );

      // Loaded and Unloaded attach and detach the text box handlers. A control that leaves and
      // re-enters the tree goes through both again.
      this.Loaded += OnDatePickerLoaded;
      this.Unloaded += OnDatePickerUnloaded;
    }
    #endregion

    /// <summary>
    /// The binding goes on this instance's CommandBindings, so the command is handled when it is
    /// routed to this element or bubbles up from an element inside its template.
    /// </summary>
    private static void BindCommand( DatePicker source, RoutedCommand command, ExecutedRoutedEventHandler handler )
    {
      source.CommandBindings.Add( new CommandBinding( command, handler, source.OnAllowCommand ) );
    }

    private static void BindCalendarDisplayCommand( DatePicker source, RoutedCommand command, ExecutedRoutedEventHandler handler )
    {
      source.CommandBindings.Add( new CommandBinding( command, handler, source.OnUseCalendarDisplayOnlyCommand ) );
    }

    /// <summary>
    /// Returns true only when both values are non-null and equal DependencyProperty.UnsetValue. Any
    /// other value for either property gives false.
    /// </summary>
    private static bool AreBothDPDefined( DependencyObject obj, DependencyProperty first, DependencyProperty second )
    {
      object firstValue = obj.GetValue( first );
      if( ( firstValue == null ) || ( firstValue != DependencyProperty.UnsetValue ) )
        return false;

      object secondValue = obj.GetValue( second );
      if( ( secondValue == null ) || ( secondValue != DependencyProperty.UnsetValue ) )
        return false;

      return true;
    }

    private void OnAllowCommand( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Makes every Display command unavailable while the month grid is off, so command sources
    /// bound to them are disabled.
    /// </summary>
    private void OnUseCalendarDisplayOnlyCommand( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = this.UseCalendarDisplay == true;
    }

    /// <summary>
    /// With no selected date, the step only selects DateTime.MinValue.Date (1 January of year 1)
    /// and does not advance. Otherwise the year goes up by one and wraps from
    /// DateTime.MaxValue.Year (9999) to year 1.
    /// </summary>
    private void OnNextYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      int nextYear = this.SelectedYear.Value + 1;
      if( nextYear > DateTime.MaxValue.Year )
        nextYear = DateTime.MinValue.Year;

      // The month and day are clamped to the new year's limits first (29 February becomes 28
      // February for a non-leap year), so the year setter receives a valid date.
      int nextYearMaxMonth = cal.GetMonthsInYear( nextYear );
      if( this.SelectedMonth > nextYearMaxMonth )
        this.SelectedMonth = nextYearMaxMonth;

      int nextYearMaxDay = cal.GetDaysInMonth( nextYear, this.SelectedMonth.Value );
      if( this.SelectedDay > nextYearMaxDay )
        this.SelectedDay = nextYearMaxDay;

      // For 29 February 2024 the day has already become 28, so this step builds 28 February 2025
      // instead of failing silently in the setter.
      this.SelectedYear = nextYear;
    }

    /// <summary>
    /// Advances one month and rolls over to the next year after the year's last month. The final
    /// clamp catches any day still too long for the resulting month.
    /// </summary>
    private void OnNextMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      int maxDay;
      if( this.SelectedMonth == cal.GetMonthsInYear( this.SelectedYear.Value ) )
      {
        int nextYear = this.SelectedYear.Value + 1;
        if( nextYear > DateTime.MaxValue.Year )
          nextYear = DateTime.MinValue.Year;

        // The year is set while the month is still the last one, so the year setter sees a valid
        // date. For example, 31 December 2024 becomes 31 December 2025 and then 31 January 2025.
        this.SelectedYear = nextYear;
        this.SelectedMonth = 1;
      }
      else
      {
        // The day is clamped to the next month's length before the month is set, for example
        // going from 31 January to February.
        int nextMonthMaxDay = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value + 1 );
        if( this.SelectedDay > nextMonthMaxDay )
          this.SelectedDay = nextMonthMaxDay;
        this.SelectedMonth = this.SelectedMonth + 1;
      }
      maxDay = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value );

      if( this.SelectedDay > maxDay )
        this.SelectedDay = maxDay;
    }

    /// <summary>
    /// On the month's last day, the day is reset to 1 before OnNextMonth runs, so the month step
    /// never needs to clamp. For example, 31 January becomes 1 January and then 1 February. Null
    /// dates are handled as in the other step commands.
    /// </summary>
    private void OnNextDay( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      int maxDayInMonth = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value );
      if( this.SelectedDay == maxDayInMonth )
      {
        this.SelectedDay = 1;
        OnNextMonth( sender, e );
      }
      else
      {
        this.SelectedDay = this.SelectedDay + 1;
      }
    }

    /// <summary>
    /// A week is as many single-day steps as the culture has day names (seven), so month and year
    /// rollovers reuse OnNextDay's logic. Each step raises its own SelectedDate change.
    /// </summary>
    private void OnNextWeek( object sender, ExecutedRoutedEventArgs e )
    {
      int daysInWeek = CultureInfo.CurrentCulture.DateTimeFormat.DayNames.Length;
      for( int i = 0; i < daysInWeek; i++ )
      {
        OnNextDay( sender, e );
      }
    }

    /// <summary>
    /// Works like OnNextYear in reverse. Year 1 wraps to 9999, and the month and day are clamped
    /// for the target year before the year is set, so 29 February 2024 becomes 28 February 2023.
    /// </summary>
    private void OnPreviousYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      int previousYear = this.SelectedYear.Value - 1;
      if( previousYear < DateTime.MinValue.Year )
        previousYear = DateTime.MaxValue.Year;

      int previousYearMaxMonth = cal.GetMonthsInYear( previousYear );
      if( this.SelectedMonth > previousYearMaxMonth )
        this.SelectedMonth = previousYearMaxMonth;

      int previousYearMaxDay = cal.GetDaysInMonth( previousYear, this.SelectedMonth.Value );
      if( this.SelectedDay > previousYearMaxDay )
        this.SelectedDay = previousYearMaxDay;

      this.SelectedYear = previousYear;
    }

    /// <summary>
    /// From January, the year is lowered first and the month is then set to that year's last month:
    /// 15 January 2024 becomes 15 January 2023 and then 15 December 2023. In other months the day
    /// is clamped to the previous month's length before the month changes, so 31 March 2024 becomes
    /// 29 February 2024.
    /// </summary>
    private void OnPreviousMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      int maxDay;
      if( this.SelectedMonth == 1 )
      {
        int previousYear = this.SelectedYear.Value - 1;
        if( previousYear < DateTime.MinValue.Year )
          previousYear = DateTime.MaxValue.Year;

        this.SelectedYear = previousYear;
        this.SelectedMonth = cal.GetMonthsInYear( this.SelectedYear.Value );
      }
      else
      {
        int previousMonthMaxDay = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value - 1 );
        if( this.SelectedDay > previousMonthMaxDay )
          this.SelectedDay = previousMonthMaxDay;
        this.SelectedMonth = this.SelectedMonth - 1;
      }
      maxDay = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value );

      if( this.SelectedDay > maxDay )
        this.SelectedDay = maxDay;
    }

    /// <summary>
    /// From day 1, the month step runs first and the day is then set to that month's length. For
    /// example, 1 March 2023 becomes 1 February and then 28 February. Day 1 is valid in every
    /// month, so the month step never has to clamp here.
    /// </summary>
    private void OnPreviousDay( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
        return;
      }

      if( this.SelectedDay == 1 )
      {
        this.OnPreviousMonth( sender, e );
        this.SelectedDay = cal.GetDaysInMonth( this.SelectedYear.Value, this.SelectedMonth.Value );
      }
      else
      {
        this.SelectedDay = this.SelectedDay - 1;
      }
    }

    private void OnPreviousWeek( object sender, ExecutedRoutedEventArgs e )
    {
      int daysInWeek = CultureInfo.CurrentCulture.DateTimeFormat.DayNames.Length;
      for( int i = 0; i < daysInWeek; i++ )
      {
        OnPreviousDay( sender, e );
      }
    }

    /// <summary>
    /// The parameter must be a boxed int year; any other type makes the cast throw. A null date is
    /// first replaced by DateTime.MinValue.Date, and the change continues from there instead of
    /// stopping. When the current month exists in the new year, the day is clamped before the year
    /// is set, so changing 29 February 2024 to 2023 gives 28 February 2023.
    /// </summary>
    private void OnChangeYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int newYear = ( int )e.Parameter;
      int newYearMaxMonth = cal.GetMonthsInYear( newYear );

      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
      }

      if( this.SelectedMonth <= newYearMaxMonth )
      {
        int sameMonthMaxDay = cal.GetDaysInMonth( newYear, this.SelectedMonth.Value );
        if( this.SelectedDay > sameMonthMaxDay )
          this.SelectedDay = sameMonthMaxDay;
      }

      this.SelectedYear = newYear;

      if( this.SelectedMonth > newYearMaxMonth )
      {
        this.SelectedMonth = newYearMaxMonth;
        int newYearMaxDay = cal.GetDaysInMonth( newYear, newYearMaxMonth );
        if( this.SelectedDay > newYearMaxDay )
          this.SelectedDay = newYearMaxDay;
      }
    }

    /// <summary>
    /// The parameter is the target month number as a boxed int. The day is clamped to the new
    /// month's length before the month is set, so 31 March with month 4 becomes 30 March and then
    /// 30 April. A month outside the year's range makes GetDaysInMonth throw.
    /// </summary>
    private void OnChangeMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int newMonth = ( int )e.Parameter;
      int maxDay;

      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
      }

      maxDay = cal.GetDaysInMonth( this.SelectedYear.Value, newMonth );
      if( this.SelectedDay > maxDay )
        this.SelectedDay = maxDay;

      this.SelectedMonth = newMonth;
    }

    /// <summary>
    /// The parameter is the day number. A day the current month does not have is swallowed by the
    /// SelectedDay setter, so the date stays unchanged.
    /// </summary>
    private void OnChangeDay( object sender, ExecutedRoutedEventArgs e )
    {
      int selectedDay = ( int )e.Parameter;
      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
      }

      this.SelectedDay = selectedDay;
    }

    /// <summary>
    /// The parameter is treated as a target week-of-year number, using the culture's week rule and
    /// first day of the week, and the date moves by whole weeks to reach it. For example, a date in
    /// week 10 with parameter 12 moves (12 − 10) × 7 = 14 days forward and keeps the same weekday.
    /// </summary>
    private void OnChangeWeek( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int deltaWeek = ( int )e.Parameter;
      int deltaDays;
      int daysInWeek = CultureInfo.CurrentCulture.DateTimeFormat.DayNames.Length;

      if( this.SelectedDate == null )
      {
        this.SelectedDate = DateTime.MinValue.Date;
      }

      int currentWeek = cal.GetWeekOfYear( this.SelectedDate.Value,
                                           CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule,
                                           CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek );

      deltaDays = ( deltaWeek - currentWeek ) * daysInWeek;

      this.SelectedDate = cal.AddDays( this.SelectedDate.Value, deltaDays );
    }

    /// <summary>
    /// Uses DateTime.Today, so the time part is midnight, like the other dates these commands
    /// assign.
    /// </summary>
    private void OnGoToToday( object sender, ExecutedRoutedEventArgs e )
    {
      this.SelectedDate = DateTime.Today;
    }

    /// <summary>
    /// The Display handlers change only DisplayedYear and DisplayedMonth, never SelectedDate, and
    /// then rebuild the grid. RefreshCalendar then reselects the SelectedDate cell if that date is
    /// shown. Years wrap between 9999 and 1, as in the selection commands.
    /// </summary>
    private void OnDisplayNextYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;

      int nextYear = this.DisplayedYear + 1;
      if( nextYear > DateTime.MaxValue.Year )
        nextYear = DateTime.MinValue.Year;

      this.DisplayedYear = nextYear;

      int nextYearMaxMonth = cal.GetMonthsInYear( nextYear );
      if( this.DisplayedMonth > nextYearMaxMonth )
        this.DisplayedMonth = nextYearMaxMonth;

      RefreshCalendar();
    }

    /// <summary>
    /// After the year's last month, the displayed year moves on and the month resets to 1; December
    /// 2024, for example, is followed by January 2025.
    /// </summary>
    private void OnDisplayNextMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;

      if( this.DisplayedMonth == cal.GetMonthsInYear( this.DisplayedYear ) )
      {
        int nextYear = this.DisplayedYear + 1;
        if( nextYear > DateTime.MaxValue.Year )
          nextYear = DateTime.MinValue.Year;

        this.DisplayedYear = nextYear;
        this.DisplayedMonth = 1;
      }
      else
      {
        this.DisplayedMonth += 1;
      }

      RefreshCalendar();
    }
    private void OnDisplayPreviousYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;

      int previousYear = this.DisplayedYear - 1;
      if( previousYear < DateTime.MinValue.Year )
        previousYear = DateTime.MaxValue.Year;

      this.DisplayedYear = previousYear;

      int previousYearMaxMonth = cal.GetMonthsInYear( previousYear );
      if( this.DisplayedMonth > previousYearMaxMonth )
        this.DisplayedMonth = previousYearMaxMonth;

      RefreshCalendar();
    }

    /// <summary>
    /// Before January comes the previous year's last month; January 2024, for example, is preceded
    /// by December 2023.
    /// </summary>
    private void OnDisplayPreviousMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      if( this.DisplayedMonth == 1 )
      {
        int previousYear = this.DisplayedYear - 1;
        if( previousYear < DateTime.MinValue.Year )
          previousYear = DateTime.MaxValue.Year;

        this.DisplayedYear = previousYear;
        this.DisplayedMonth = cal.GetMonthsInYear( this.DisplayedYear );
      }
      else
      {
        this.DisplayedMonth -= 1;
      }

      RefreshCalendar();
    }

    /// <summary>
    /// The parameter is a boxed int year. The month is lowered only if the new year has fewer
    /// months than the current displayed month.
    /// </summary>
    private void OnChangeDisplayedYear( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int newYear = ( int )e.Parameter;
      int newYearMaxMonth = cal.GetMonthsInYear( newYear );

      this.DisplayedYear = newYear;

      if( this.DisplayedMonth > newYearMaxMonth )
      {
        this.DisplayedMonth = newYearMaxMonth;
      }

      RefreshCalendar();
    }

    /// <summary>
    /// Months outside 1 to the displayed year's month count are ignored, but the grid is still
    /// rebuilt.
    /// </summary>
    private void OnChangeDisplayedMonth( object sender, ExecutedRoutedEventArgs e )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int newMonth = ( int )e.Parameter;

      if( ( newMonth <= cal.GetMonthsInYear( this.DisplayedYear ) ) && ( newMonth > 0 ) )
      {
        this.DisplayedMonth = newMonth;
      }
      RefreshCalendar();
    }

    /// <summary>
    /// Shows the current month without changing SelectedDate.
    /// </summary>
    private void OnDisplayToday( object sender, ExecutedRoutedEventArgs e )
    {
      var now = DateTime.Now;
      this.DisplayedMonth = now.Month;
      this.DisplayedYear = now.Year;

      RefreshCalendar();
    }

    /// <summary>
    /// Looks up the text box each time a template is applied, which moves its handlers through the
    /// DateTimeTextBox setter.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      this.DateTimeTextBox = FindDateTimeTextBox();
    }

    /// <summary>
    /// Only focus aimed at the picker itself is redirected. If focus is moving to the picker from
    /// an element already inside it, focus moves on to the previous element so the picker itself is
    /// skipped. Otherwise focus is handed to PART_DatePickerFocusRoot. Without that part, the
    /// picker takes focus in the usual way.
    /// </summary>
    protected override void OnPreviewGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnPreviewGotKeyboardFocus( e );

      if( e.Handled || ( e.OriginalSource != this ) )
        return;

      if( this.IsKeyboardFocusWithin )
      {
        e.Handled = true;
        MoveFocus( new TraversalRequest( FocusNavigationDirection.Previous ) );
      }
      else
      {
        var focusRoot = GetDatePickerFocusRoot( this );
        if( focusRoot != null )
        {
          e.Handled = true;
          focusRoot.Focus();
        }
      }
    }

    /// <summary>
    /// Rewrites the event's Source so handlers further up the route see the picker, not the inner
    /// element that took focus.
    /// </summary>
    protected override void OnGotFocus( RoutedEventArgs e )
    {
      base.OnGotFocus( e );

      e.Source = this;
    }



    /// <summary>
    /// Shifts a date by offset days when the result falls in the same month or an adjacent one,
    /// handling month and year rollover by hand, with years wrapping between 9999 and 1. The offset
    /// must not carry the date past the adjacent month, or the DateTime constructor throws. For 1
    /// March 2023 with offset −3, day is −2, February has 28 days, and 28 + (−2) gives 26 February.
    /// For 31 January with offset 1, day 32 minus 31 gives 1 February.
    /// </summary>
    private static DateTime GetDateWithDayOffset( DateTime startDate, int offset )
    {
      var cal = CultureInfo.CurrentCulture.Calendar;
      int daysInStartDateMonth = cal.GetDaysInMonth( startDate.Year, startDate.Month );
      int day = startDate.Day + offset;
      if( day > daysInStartDateMonth )
      {
        int daysInNextMonth = day - daysInStartDateMonth;
        int month = startDate.Month + 1;
        int year = startDate.Year;
        if( month > cal.GetMonthsInYear( year ) )
        {
          month = 1;
          year++;
          if( year > DateTime.MaxValue.Year )
            year = DateTime.MinValue.Year;
        }
        return new DateTime( year, month, daysInNextMonth );
      }
      else if( day < 1 )
      {
        int month = startDate.Month - 1;
        int year = startDate.Year;
        if( month < 1 )
        {
          year--;
          if( year < DateTime.MinValue.Year )
            year = DateTime.MaxValue.Year;
          month = cal.GetMonthsInYear( year );
        }

        daysInStartDateMonth = cal.GetDaysInMonth( year, month );
        int daysInNextMonth = daysInStartDateMonth + day;
        return new DateTime( year, month, daysInNextMonth );
      }
      else
      {
        // Inside the month, plain DateTime.AddDays is enough.
        return startDate.AddDays( offset );
      }
    }

    /// <summary>
    /// Succeeds only when the focus root is itself a DateTimeTextBox. Otherwise it returns null and
    /// no error flags are mirrored.
    /// </summary>
    private DateTimeTextBox FindDateTimeTextBox()
    {
      return GetDatePickerFocusRoot( this ) as DateTimeTextBox;
    }

    /// <summary>
    /// Searches the visual tree below parent depth first and returns the first FrameworkElement
    /// named PART_DatePickerFocusRoot. Children that are not FrameworkElements are skipped without
    /// searching beneath them. Returns null before the template is applied or when no element has
    /// that name.
    /// </summary>
    private FrameworkElement GetDatePickerFocusRoot( FrameworkElement parent )
    {
      int childrenCount = VisualTreeHelper.GetChildrenCount( parent );

      for( int i = 0; i < childrenCount; i++ )
      {
        FrameworkElement child = VisualTreeHelper.GetChild( parent, i ) as FrameworkElement;
        if( child == null )
          continue;

        if( child.Name == "PART_DatePickerFocusRoot" )
          return child;

        FrameworkElement focusRoot = GetDatePickerFocusRoot( child );
        if( focusRoot != null )
          return focusRoot;
      }

      return null;
    }

    /// <summary>
    /// Rebuilds the grid for DisplayedYear and DisplayedMonth: optional leading cells back to the
    /// first day of the week, one cell per day of the month, then optional trailing cells up to the
    /// week's last day. The flag covers the whole rebuild and is cleared in finally, so an
    /// exception cannot leave selection write-back disabled. The selected cell is restored
    /// afterwards.
    /// </summary>
    private void RefreshCalendar()
    {
      try
      {
        this.m_inhibitSelectedItemChange = true;
        m_calendarItems.Clear();

        var cal = CultureInfo.CurrentCulture.Calendar;

        var dt = new DateTime( this.DisplayedYear, this.DisplayedMonth, 1 );
        var currentDayOfWeekStart = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        // The leading cell count is the weekday of the month's first day minus the first day of
        // the week, wrapped into 0–6. With Sunday (0) as the first day and a month starting on
        // Wednesday (3), that is 3. With Monday (1) and a month starting on Sunday, it is −1 + 7 =
        // 6.
        int preDays = ( int )cal.GetDayOfWeek( dt ) - ( int )currentDayOfWeekStart;

        if( preDays < 0 )
        {
          preDays += 7;
        }
        // dt now holds the first leading day, such as the Sunday three days before a Wednesday
        // first.
        dt = GetDateWithDayOffset( dt, -preDays );

        if( this.CalendarUsePadding )
        {
          for( int i = 0; i < preDays; i++ )
          {
            m_calendarItems.Add( new CalendarItem( dt, true ) );

            // Stops advancing at DateTime.MaxValue.Date so AddDays cannot go past the last
            // representable date.
            if( dt != DateTime.MaxValue.Date )
              dt = cal.AddDays( dt, 1 );
          }
        }

        // Month days are built directly from year, month and day and marked with false; padding
        // cells are marked with true.
        int daysInMonth = cal.GetDaysInMonth( this.DisplayedYear, this.DisplayedMonth );
        for( int day = 1; day <= daysInMonth; day++ )
        {
          DateTime date = new DateTime( this.DisplayedYear, this.DisplayedMonth, day );
          m_calendarItems.Add( new CalendarItem( date, false ) );
        }

        var lastDay = new DateTime( this.DisplayedYear, this.DisplayedMonth, daysInMonth );
        var dayOfWeekEnd = cal.GetDayOfWeek( lastDay );
        // The trailing cell count is the week's last weekday, (first + 6) % 7, minus the last
        // day's weekday, wrapped into 0–6. With Sunday as the first day, the last weekday is
        // Saturday (6), so a month ending on Thursday (4) gets 2 trailing cells.
        preDays = ( ( ( int )currentDayOfWeekStart + 6 ) % 7 ) - ( int )dayOfWeekEnd;

        if( preDays < 0 )
        {
          preDays += 7;
        }

        // Trailing cells start on the first day of the next month.
        lastDay = GetDateWithDayOffset( lastDay, 1 );

        if( this.CalendarUsePadding )
        {
          for( int i = 0; i < preDays; i++ )
          {
            m_calendarItems.Add( new CalendarItem( lastDay, true ) );

            if( dt != DateTime.MaxValue.Date )
              lastDay = cal.AddDays( lastDay, 1 );
          }
        }
      }
      finally
      {
        this.m_inhibitSelectedItemChange = false;
      }

      // Runs after the flag is cleared; ChangeSelectedItem sets the flag again for its own moves.
      this.ChangeSelectedItem();
    }

    /// <summary>
    /// Empties the grid without setting the flag. The write-back handler ignores a current item
    /// that is not a CalendarItem, so a cleared view does not change SelectedDate.
    /// </summary>
    private void ClearCalendar()
    {
      m_calendarItems.Clear();
    }

    /// <summary>
    /// Moves the view's current item to the cell whose date matches SelectedDate, with write-back
    /// suppressed. When no date is selected, the current item is first cleared and the loop then
    /// looks for DateTime.MinValue.Date. If no cell matches, the current item is not moved here.
    /// </summary>
    private void ChangeSelectedItem()
    {
      try
      {
        this.m_inhibitSelectedItemChange = true;

        var selectedDate = this.SelectedDate;
        if( selectedDate == null )
        {
          this.CalendarItems.MoveCurrentTo( null );
          selectedDate = DateTime.MinValue.Date;
        }

        foreach( var item in m_calendarItems )
        {
          if( item.Date == selectedDate.Value.Date )
          {
            this.CalendarItems.MoveCurrentTo( item );
          }
        }
      }
      finally
      {
        this.m_inhibitSelectedItemChange = false;
      }
    }

    /// <summary>
    /// Aligns DisplayedYear and DisplayedMonth with SelectedDate, or with today when nothing is
    /// selected. The grid is rebuilt only when either part differed; otherwise only the selected
    /// cell is moved. Assigning DisplayedMonth also updates DisplayedMonthName.
    /// </summary>
    private void SynchronizeCalendar()
    {
      bool shouldUpdateDisplay = false;
      var date = this.SelectedDate ?? DateTime.Now.Date;

      if( date.Year != this.DisplayedYear )
      {
        this.DisplayedYear = date.Year;
        shouldUpdateDisplay = true;
      }
      if( date.Month != this.DisplayedMonth )
      {
        this.DisplayedMonth = date.Month;
        shouldUpdateDisplay = true;
      }

      if( shouldUpdateDisplay )
        this.RefreshCalendar();
      else
        this.ChangeSelectedItem();
    }

    /// <summary>
    /// Copies the box's current flag values first, so the picker is correct before any change
    /// arrives. It then subscribes to later changes through property descriptors for the three
    /// ValueRangeTextBox properties. The descriptors are looked up for the DateTimeTextBox type, so
    /// RemoveDateTimeTextBoxHandlers finds the same ones.
    /// </summary>
    private void AddDateTimeTextBoxHandlers( DateTimeTextBox textBox )
    {
      if( textBox == null )
        return;

      DependencyPropertyDescriptor HasParsingErrorDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.HasParsingErrorProperty, typeof( DateTimeTextBox ) );

      DependencyPropertyDescriptor IsValueOutOfRangeEDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.IsValueOutOfRangeProperty, typeof( DateTimeTextBox ) );

      DependencyPropertyDescriptor HasValidationErrorDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.HasValidationErrorProperty, typeof( DateTimeTextBox ) );

      this.SetHasParsingError( textBox.HasParsingError );
      this.SetIsValueOutOfRange( textBox.IsValueOutOfRange );
      this.SetHasValidationError( textBox.HasValidationError );

      HasParsingErrorDependancyPropertyDescriptor.AddValueChanged(
          textBox, OnDateTimeTextBoxHasParsingErrorChanged );

      IsValueOutOfRangeEDependancyPropertyDescriptor.AddValueChanged(
          textBox, OnDateTimeTextBoxIsValueOutOfRangeChanged );

      HasValidationErrorDependancyPropertyDescriptor.AddValueChanged(
          textBox, OnDateTimeTextBoxHasValidationErrorChanged );
    }

    /// <summary>
    /// Must receive the same instance and handler methods that were added. The DateTimeTextBox
    /// setter calls it before the field is replaced. The mirrored flags are not reset here.
    /// </summary>
    private void RemoveDateTimeTextBoxHandlers( DateTimeTextBox textBox )
    {
      if( textBox == null )
        return;

      DependencyPropertyDescriptor HasParsingErrorDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.HasParsingErrorProperty, typeof( DateTimeTextBox ) );

      DependencyPropertyDescriptor IsValueOutOfRangeEDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.IsValueOutOfRangeProperty, typeof( DateTimeTextBox ) );

      DependencyPropertyDescriptor HasValidationErrorDependancyPropertyDescriptor
         = DependencyPropertyDescriptor.FromProperty(
                 ValueRangeTextBox.HasValidationErrorProperty, typeof( DateTimeTextBox ) );

      HasParsingErrorDependancyPropertyDescriptor.RemoveValueChanged(
          textBox, this.OnDateTimeTextBoxHasParsingErrorChanged );

      IsValueOutOfRangeEDependancyPropertyDescriptor.RemoveValueChanged(
          textBox, this.OnDateTimeTextBoxIsValueOutOfRangeChanged );

      HasValidationErrorDependancyPropertyDescriptor.RemoveValueChanged(
          textBox, OnDateTimeTextBoxHasValidationErrorChanged );
    }

    /// <summary>
    /// Queues the license check at Send priority and finds the text box again, which reattaches
    /// handlers removed by an earlier Unloaded.
    /// </summary>
    private void OnDatePickerLoaded( object sender, RoutedEventArgs e )
    {
      this.Dispatcher.BeginInvoke( new Action( Licenser.VerifyLicense ), DispatcherPriority.Send );
      this.DateTimeTextBox = FindDateTimeTextBox();
    }

    /// <summary>
    /// Detaches the handlers by clearing the text box reference; the mirrored flags keep their last
    /// values.
    /// </summary>
    private void OnDatePickerUnloaded( object sender, RoutedEventArgs e )
    {
      this.DateTimeTextBox = null;
    }

    /// <summary>
    /// Turns a pick in the grid into SelectedDate. Only CurrentItem changes count, and none are
    /// taken while the control is repositioning the view itself. A null current item, as after the
    /// list is cleared, leaves SelectedDate alone. Setting SelectedDate can in turn queue
    /// SynchronizeCalendar.
    /// </summary>
    private void OnCalendarDatePickerPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      if( this.m_inhibitSelectedItemChange || ( e.PropertyName != "CurrentItem" ) )
        return;

      CalendarItem calendarItem = this.CalendarItems.CurrentItem as CalendarItem;
      if( calendarItem != null )
      {
        this.SelectedDate = calendarItem.Date;
      }
    }


  }
}
