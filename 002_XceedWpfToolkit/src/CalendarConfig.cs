/*
 * Keeps, for one WPF Calendar, cached per-day flags for the selected, highlighted, dragging and
 * blacked-out dates of the month the calendar shows, and turns those flags into brushes and a
 * template for its day buttons. A CalendarConfig is attached to a Calendar through the
 * ConfigObject attached property, which stores that calendar in the private Calendar property.
 * Once the calendar is loaded, InitBindings finds the enclosing MultiCalendar and binds the four
 * date lists to it, and CreateBitArrays builds one BitArray per kind, indexed by day of month.
 * Replacing a list, or a change inside a list (received through weak CollectionChangedEventManager
 * listeners), resets or patches the matching array and raises an internal event so listeners can
 * redraw. A display date change rebuilds every array for the new month; the Get... and IsDay...
 * methods read the arrays and expect CreateBitArrays to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Derives from DependencyObject so the date lists can be data-bound dependency properties, and
  /// implements IWeakEventListener so it can follow changes inside those lists through
  /// CollectionChangedEventManager, which holds listeners only weakly.
  /// </summary>
  internal class CalendarConfig : DependencyObject, IWeakEventListener
  {
    /// <summary>
    /// Attached property set on a Calendar; its change callback hands that calendar to the new
    /// config and takes it back from the old one.
    /// </summary>
    internal static readonly DependencyProperty ConfigObjectProperty
      = DependencyProperty.RegisterAttached( "ConfigObject", typeof( CalendarConfig ), typeof( CalendarConfig ), new PropertyMetadata( OnConfigObjectChanged ) );

    /// <summary>
    /// Each of the private list properties below has a change callback that moves the collection
    /// listener from the old list to the new one and rebuilds the matching bit array.
    /// </summary>
    private static readonly DependencyProperty BlackoutDatesProperty
      = DependencyProperty.Register( "BlackoutDates", typeof( IList<CalendarDateRange> ), typeof( CalendarConfig ), new PropertyMetadata( null, OnBlackoutDatesChanged ) );

    private static readonly DependencyProperty DraggingDatesProperty
      = DependencyProperty.Register( "DraggingDates", typeof( IList<DateTime> ), typeof( CalendarConfig ), new PropertyMetadata( null, OnDraggingDatesChanged ) );

    /// <summary>
    /// The calendar this config serves; changing it moves the Loaded, DisplayDateChanged and
    /// DisplayModeChanged handlers from the old calendar to the new one.
    /// </summary>
    private static readonly DependencyProperty CalendarProperty
      = DependencyProperty.Register( "Calendar", typeof( Calendar ), typeof( CalendarConfig ), new PropertyMetadata( null, OnCalendarChanged ) );

    private static readonly DependencyProperty HighlightedDatesProperty
      = DependencyProperty.Register( "HighlightedDates", typeof( IList<DateTime> ), typeof( CalendarConfig ), new PropertyMetadata( null, OnHighlightedDatesChanged ) );

    private static readonly DependencyProperty SelectedDatesProperty
      = DependencyProperty.Register( "SelectedDates", typeof( IList<DateTime> ), typeof( CalendarConfig ), new PropertyMetadata( null, OnSelectedDatesChanged ) );

    /// <summary>
    /// Enclosing MultiCalendar found by InitBindings; it is the binding source for the date lists
    /// and supplies every brush and template returned below. Stays null until a loaded calendar has
    /// been handled.
    /// </summary>
    private MultiCalendar _multiCalendar;
    /// <summary>
    /// Each flag array is indexed by day of month and sized days-in-month plus one, so index 0 is
    /// unused; for February 2024 (29 days) the array has 30 bits and days 1 to 29 map directly.
    /// </summary>
    private BitArray _selectedBitArray;
    private BitArray _highlightedBitArray;
    private BitArray _draggingBitArray;
    private BitArray _blackoutBitArray;

    #region ConfigObject Property

    internal static void SetConfigObject( DependencyObject obj, CalendarConfig calendarConfig )
    {
      obj.SetValue( CalendarConfig.ConfigObjectProperty, calendarConfig );
    }

    internal static CalendarConfig GetConfigObject( DependencyObject obj )
    {
      return ( CalendarConfig )obj.GetValue( CalendarConfig.ConfigObjectProperty );
    }

    /// <summary>
    /// Does nothing unless the target is a Calendar. The old config gives up the calendar only
    /// while it still points at this one, so a config already moved to another calendar keeps it.
    /// </summary>
    private static void OnConfigObjectChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      var calendar = d as Calendar;

      if( calendar == null )
        return;

      var oldValue = e.OldValue as CalendarConfig;

      if( oldValue != null )
      {
        if( oldValue.Calendar == calendar )
          oldValue.Calendar = null;
      }

      var newValue = e.NewValue as CalendarConfig;

      if( newValue != null )
        newValue.Calendar = calendar;
    }

    #endregion //ConfigObject Property

    #region BlackoutDates Property

    private IList<CalendarDateRange> BlackoutDates
    {
      get
      {
        return ( IList<CalendarDateRange> )GetValue( CalendarConfig.BlackoutDatesProperty );
      }
      set
      {
        SetValue( CalendarConfig.BlackoutDatesProperty, value );
      }
    }

    private static void OnBlackoutDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var config = o as CalendarConfig;

      if( config != null )
        config.OnBlackoutDatesChanged( ( IList<CalendarDateRange> )e.OldValue, ( IList<CalendarDateRange> )e.NewValue );
    }

    /// <summary>
    /// Swaps the weak collection listener from the old list to the new list, then clears the array
    /// and refills it from the new list.
    /// </summary>
    protected virtual void OnBlackoutDatesChanged( IList<CalendarDateRange> oldValue, IList<CalendarDateRange> newValue )
    {
      var oldValueCollectionChanged = oldValue as INotifyCollectionChanged;

      if( oldValueCollectionChanged != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValueCollectionChanged, this );
      }

      var newValueCollectionChanged = newValue as INotifyCollectionChanged;

      if( newValueCollectionChanged != null )
      {
        CollectionChangedEventManager.AddListener( newValueCollectionChanged, this );
      }

      // Reset runs before Update so the fresh bits are not wiped; both results are stored first
      // because writing Reset() || Update() would skip the refill whenever the reset reported a
      // change. The event fires if either step changed a bit, so swapping in a list with no dates
      // in the shown month still notifies when old bits were cleared.
      var hasResetBitArray = this.ResetBlackoutBitArray();
      var hasUpdatedBitArray = this.UpdateBlackoutBitArray();

      if( hasResetBitArray || hasUpdatedBitArray )
      {
        this.OnBlackoutChanged();
      }
    }

    #endregion //BlackoutDates Property

    #region DraggingDates Property

    private IList<DateTime> DraggingDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( CalendarConfig.DraggingDatesProperty );
      }
      set
      {
        SetValue( CalendarConfig.DraggingDatesProperty, value );
      }
    }

    private static void OnDraggingDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var config = o as CalendarConfig;

      if( config != null )
        config.OnDraggingDatesChanged( ( IList<DateTime> )e.OldValue, ( IList<DateTime> )e.NewValue );
    }

    /// <summary>
    /// Same pattern as the blackout callback: move the listener, clear, refill, and raise
    /// DraggingChanged if either step changed a bit.
    /// </summary>
    protected virtual void OnDraggingDatesChanged( IList<DateTime> oldValue, IList<DateTime> newValue )
    {
      var oldValueCollectionChanged = oldValue as INotifyCollectionChanged;

      if( oldValueCollectionChanged != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValueCollectionChanged, this );
      }

      var newValueCollectionChanged = newValue as INotifyCollectionChanged;

      if( newValueCollectionChanged != null )
      {
        CollectionChangedEventManager.AddListener( newValueCollectionChanged, this );
      }

      var hasResetBitArray = this.ResetDraggingBitArray();
      var hasUpdatedBitArray = this.UpdateDraggingBitArray();

      if( hasResetBitArray || hasUpdatedBitArray )
      {
        this.OnDraggingChanged();
      }
    }

    #endregion //DraggingDates Property

    #region Calendar Property

    private Calendar Calendar
    {
      get
      {
        return ( Calendar )GetValue( CalendarProperty );
      }
      set
      {
        SetValue( CalendarProperty, value );
      }
    }

    private static void OnCalendarChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var config = o as CalendarConfig;

      if( config != null )
        config.OnCalendarChanged( ( Calendar )e.OldValue, ( Calendar )e.NewValue );
    }

    /// <summary>
    /// Unhooks the old calendar before hooking the new one, so events from a calendar that is no
    /// longer attached do not reach this config.
    /// </summary>
    protected virtual void OnCalendarChanged( Calendar oldValue, Calendar newValue )
    {
      if( oldValue != null )
      {
        oldValue.Loaded -= Calendar_Loaded;
        oldValue.DisplayDateChanged -= DisplayDateChanged;
        oldValue.DisplayModeChanged -= DisplayModeChanged;
      }

      if( newValue != null )
      {
        newValue.Loaded += Calendar_Loaded;
        newValue.DisplayDateChanged += DisplayDateChanged;
        newValue.DisplayModeChanged += DisplayModeChanged;

        // A calendar that is already loaded may not raise Loaded again, so the bindings and arrays
        // are built at once instead of waiting for Calendar_Loaded.
        if( newValue.IsLoaded )
        {
          // Bindings come first because the arrays are filled from the bound lists. While the
          // arrays are still null, the property callbacks that the new bindings trigger find
          // nothing to reset or update.
          this.InitBindings( newValue );
          this.CreateBitArrays();
        }
      }
    }

    #endregion //Calendar Property

    #region HighlightedDates Property

    private IList<DateTime> HighlightedDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( CalendarConfig.HighlightedDatesProperty );
      }
      set
      {
        SetValue( CalendarConfig.HighlightedDatesProperty, value );
      }
    }

    private static void OnHighlightedDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var config = o as CalendarConfig;

      if( config != null )
        config.OnHighlightedDatesChanged( ( IList<DateTime> )e.OldValue, ( IList<DateTime> )e.NewValue );
    }

    /// <summary>
    /// Same pattern as the other list callbacks, raising HighlightedChanged.
    /// </summary>
    protected virtual void OnHighlightedDatesChanged( IList<DateTime> oldValue, IList<DateTime> newValue )
    {
      var oldValueCollectionChanged = oldValue as INotifyCollectionChanged;

      if( oldValueCollectionChanged != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValueCollectionChanged, this );
      }

      var newValueCollectionChanged = newValue as INotifyCollectionChanged;

      if( newValueCollectionChanged != null )
      {
        CollectionChangedEventManager.AddListener( newValueCollectionChanged, this );
      }

      var hasResetBitArray = this.ResetHighlightedBitArray();
      var hasUpdatedBitArray = this.UpdateHighlightedBitArray();

      if( hasResetBitArray || hasUpdatedBitArray )
      {
        this.OnHighlightedChanged();
      }
    }

    #endregion //HighlightedDates Property

    #region SelectedDates Property

    private IList<DateTime> SelectedDates
    {
      get
      {
        return ( IList<DateTime> )GetValue( CalendarConfig.SelectedDatesProperty );
      }
      set
      {
        SetValue( CalendarConfig.SelectedDatesProperty, value );
      }
    }

    private static void OnSelectedDatesChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var config = o as CalendarConfig;

      if( config != null )
        config.OnSelectedDatesChanged( ( IList<DateTime> )e.OldValue, ( IList<DateTime> )e.NewValue );
    }

    /// <summary>
    /// Same pattern as the other list callbacks, raising SelectionChanged.
    /// </summary>
    protected virtual void OnSelectedDatesChanged( IList<DateTime> oldValue, IList<DateTime> newValue )
    {
      var oldValueCollectionChanged = oldValue as INotifyCollectionChanged;

      if( oldValueCollectionChanged != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValueCollectionChanged, this );
      }

      var newValueCollectionChanged = newValue as INotifyCollectionChanged;

      if( newValueCollectionChanged != null )
      {
        CollectionChangedEventManager.AddListener( newValueCollectionChanged, this );
      }

      var hasResetBitArray = this.ResetSelectedBitArray();
      var hasUpdatedBitArray = this.UpdateSelectedBitArray();

      if( hasResetBitArray || hasUpdatedBitArray )
      {
        this.OnSelectionChanged();
      }
    }

    #endregion //SelectedDates Property

    /// <summary>
    /// Chooses the day button background by priority: inactive days get null; then selected or
    /// dragged, mouse over, highlighted and today, in that order; otherwise null. A day that is
    /// both highlighted and hovered therefore gets the mouse-over brush. The button's DataContext
    /// is cast to DateTime and only its Day is used to index the arrays.
    /// </summary>
    internal Brush GetCalculatedBackground( CalendarDayButton button )
    {
      if( ( button == null ) || ( button.IsInactive == true ) )
        return null;

      if( ( this.IsDaySelected( ( ( DateTime )button.DataContext ).Day ) ) || ( this.IsDayDragged( ( ( DateTime )button.DataContext ).Day ) ) )
        return _multiCalendar.CalendarButtonSelectedBackground;

      if( button.IsMouseOver )
        return _multiCalendar.CalendarButtonMouseOverBackground;

      if( this.IsDayHighlighted( ( ( DateTime )button.DataContext ).Day ) )
        return _multiCalendar.CalendarButtonHighlightedBackground;

      if( button.IsToday )
        return _multiCalendar.CalendarButtonTodayBackground;

      return null;
    }

    /// <summary>
    /// Same priority as the background, but an inactive day and the final fallback both return the
    /// MultiCalendar's own Foreground instead of null.
    /// </summary>
    internal Brush GetCalculatedForeground( CalendarDayButton button )
    {
      if( button == null )
        return null;

      if( button.IsInactive == true )
        return _multiCalendar.Foreground;

      if( ( this.IsDaySelected( ( ( DateTime )button.DataContext ).Day ) ) || ( this.IsDayDragged( ( ( DateTime )button.DataContext ).Day ) ) )
        return _multiCalendar.CalendarButtonSelectedForeground;

      if( button.IsMouseOver )
        return _multiCalendar.CalendarButtonMouseOverForeground;

      if( this.IsDayHighlighted( ( ( DateTime )button.DataContext ).Day ) )
        return _multiCalendar.CalendarButtonHighlightedForeground;

      if( button.IsToday )
        return _multiCalendar.CalendarButtonTodayForeground;


      return _multiCalendar.Foreground;
    }

    /// <summary>
    /// Only the focused active day gets a border, the current-date border brush; every other case
    /// returns null.
    /// </summary>
    internal Brush GetCalculatedBorderBrush( CalendarDayButton button )
    {
      if( ( button == null ) || ( _multiCalendar == null ) || ( button.IsInactive == true ) )
        return null;

      if( button.IsFocused )
        return _multiCalendar.CalendarButtonCurrentDateBorderBrush;

      return null;
    }

    /// <summary>
    /// Returns the MultiCalendar's blackout template for an active day whose blackout bit is set,
    /// otherwise null.
    /// </summary>
    internal DataTemplate GetCalculatedBlackoutDataTemplate( CalendarDayButton button )
    {
      if( ( button == null ) || ( button.IsInactive == true ) )
        return null;

      if( IsDayBlackouted( ( ( DateTime )button.DataContext ).Day ) )
        return _multiCalendar.CalendarButtonBlackoutDataTemplate;

      return null;
    }

    /// <summary>
    /// True when at least one highlighted date has the same month and year as the calendar's
    /// DisplayDate; the day part is ignored.
    /// </summary>
    internal bool IsCalendarContainingHighlightedDates()
    {
      if( this.HighlightedDates != null )
        return this.HighlightedDates.FirstOrDefault( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) != default( DateTime );

      return false;
    }

    internal bool IsCalendarContainingSelectedDates()
    {
      if( this.SelectedDates != null )
        return this.SelectedDates.FirstOrDefault( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) != default( DateTime );

      return false;
    }

    /// <summary>
    /// Compares the local current date with the shown month by month and year only.
    /// </summary>
    internal bool IsCalendarContainingTodayDate()
    {
      var today = DateTime.Now;

      return today.Month == this.Calendar.DisplayDate.Month && today.Year == this.Calendar.DisplayDate.Year;
    }

    /// <summary>
    /// Each month is turned into one number, year times 12 plus month, so ranges spanning a year
    /// boundary compare correctly. Showing March 2024 gives 24291; a range from January 2024
    /// (24289) to May 2024 (24293) contains it, so the method returns true.
    /// </summary>
    internal bool IsCalendarContainingBlackoutDates()
    {
      if( this.BlackoutDates != null )
        return this.BlackoutDates.FirstOrDefault( x =>
            ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month >= ( x.Start.Year * 12 ) + x.Start.Month &&
            ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month <= ( x.End.Year * 12 ) + x.End.Month ) != null;

      return false;
    }

    /// <summary>
    /// Discards the old arrays and allocates new ones sized for the shown month, since month
    /// lengths differ, then fills the selected, highlighted and blackout arrays from their lists.
    /// The dragging array starts empty here and is filled only through DraggingDates changes.
    /// Calendar must be set.
    /// </summary>
    private void CreateBitArrays()
    {
      var monthDays = DateTime.DaysInMonth( this.Calendar.DisplayDate.Year, this.Calendar.DisplayDate.Month );

      _selectedBitArray = new BitArray( monthDays + 1 );
      _highlightedBitArray = new BitArray( monthDays + 1 );
      _draggingBitArray = new BitArray( monthDays + 1 );
      _blackoutBitArray = new BitArray( monthDays + 1 );
      this.UpdateSelectedBitArray();
      this.UpdateHighlightedBitArray();
      this.UpdateBlackoutBitArray();
    }

    /// <summary>
    /// Walks up from the calendar to its MultiCalendar parent and binds the four lists to the
    /// properties of the same names there. Without such a parent no binding is set and
    /// _multiCalendar stays null.
    /// </summary>
    private void InitBindings( Calendar calendar )
    {
      _multiCalendar = TreeHelper.FindParent<MultiCalendar>( calendar );

      if( _multiCalendar != null )
      {
        Binding selectedDatesBinding = new Binding( "SelectedDates" );
        selectedDatesBinding.Source = _multiCalendar;
        BindingOperations.SetBinding( this, CalendarConfig.SelectedDatesProperty, selectedDatesBinding );

        Binding highlightedDatesBinding = new Binding( "HighlightedDates" );
        highlightedDatesBinding.Source = _multiCalendar;
        BindingOperations.SetBinding( this, CalendarConfig.HighlightedDatesProperty, highlightedDatesBinding );

        Binding draggingDatesBinding = new Binding( "DraggingDates" );
        draggingDatesBinding.Source = _multiCalendar;
        BindingOperations.SetBinding( this, CalendarConfig.DraggingDatesProperty, draggingDatesBinding );

        Binding blackoutDatesBinding = new Binding( "BlackoutDates" );
        blackoutDatesBinding.Source = _multiCalendar;
        BindingOperations.SetBinding( this, CalendarConfig.BlackoutDatesProperty, blackoutDatesBinding );
      }
    }

    /// <summary>
    /// Only sets bits for dates in the shown month and never clears any, so callers that want an
    /// exact rebuild reset the array first. Returns true when the list has at least one date in
    /// that month.
    /// </summary>
    private bool UpdateHighlightedBitArray()
    {
      if( ( _highlightedBitArray != null ) && ( this.IsCalendarContainingHighlightedDates() ) && ( this.HighlightedDates != null ) )
      {
        foreach( DateTime dateTime in this.HighlightedDates.Where( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) )
        {
          _highlightedBitArray.Set( dateTime.Day, true );
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Incremental form used for collection change events: new items set their day bits, then old
    /// items clear theirs. The untyped items are cast to DateTime, and dates outside the shown
    /// month are skipped. Returns true when any item from the shown month was touched.
    /// </summary>
    private bool UpdateHighlightedBitArray( IList oldValue, IList newValue )
    {
      bool hasUpdatedCache = false;

      if( newValue != null )
      {
        foreach( DateTime dateTime in newValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _highlightedBitArray.Set( dateTime.Day, true );
            hasUpdatedCache = true;
          }
        }
      }

      if( oldValue != null )
      {
        foreach( DateTime dateTime in oldValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _highlightedBitArray.Set( dateTime.Day, false );
            hasUpdatedCache = true;
          }
        }
      }

      return hasUpdatedCache;
    }

    /// <summary>
    /// Clears the array only when some bit is set, so the result tells the caller whether anything
    /// actually changed and needless events are avoided; a null array returns false.
    /// </summary>
    private bool ResetHighlightedBitArray()
    {
      if( _highlightedBitArray != null )
      {
        if( _highlightedBitArray.Cast<bool>().Any( x => x ) )
        {
          _highlightedBitArray.SetAll( false );
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same as the highlighted refill, with the month check written inline; it only sets bits and
    /// returns true when some dragging date falls in the shown month.
    /// </summary>
    private bool UpdateDraggingBitArray()
    {
      if( ( _draggingBitArray != null ) && ( this.DraggingDates != null ) )
      {
        if( this.DraggingDates.FirstOrDefault( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) != default( DateTime ) )
        {
          foreach( DateTime dateTime in this.DraggingDates.Where( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) )
          {
            _draggingBitArray.Set( dateTime.Day, true );
          }

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Incremental form for the dragging list: set bits for added dates, then clear bits for
    /// removed dates in the shown month.
    /// </summary>
    private bool UpdateDraggingBitArray( IList oldValue, IList newValue )
    {
      bool hasUpdatedCache = false;

      if( newValue != null )
      {
        foreach( DateTime dateTime in newValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _draggingBitArray.Set( dateTime.Day, true );
            hasUpdatedCache = true;
          }
        }
      }

      if( oldValue != null )
      {
        foreach( DateTime dateTime in oldValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _draggingBitArray.Set( dateTime.Day, false );
            hasUpdatedCache = true;
          }
        }
      }

      return hasUpdatedCache;
    }

    /// <summary>
    /// Clears the dragging bits and reports true only when at least one was set.
    /// </summary>
    private bool ResetDraggingBitArray()
    {
      if( _draggingBitArray != null )
      {
        if( _draggingBitArray.Cast<bool>().Any( x => x ) )
        {
          _draggingBitArray.SetAll( false );
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Picks the blackout ranges that overlap the shown month and marks their days through
    /// UpdateBlackoutBitArrayCore; returns true if any range marked days.
    /// </summary>
    private bool UpdateBlackoutBitArray()
    {
      bool hasUpdatedCache = false;

      if( ( _blackoutBitArray != null ) && ( this.IsCalendarContainingBlackoutDates() ) )
      {
        var monthDays = DateTime.DaysInMonth( this.Calendar.DisplayDate.Year, this.Calendar.DisplayDate.Month );

        if( this.BlackoutDates != null )
        {
          foreach( CalendarDateRange calendarDateRange in this.BlackoutDates.Where( x =>
            ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month >= ( x.Start.Year * 12 ) + x.Start.Month &&
            ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month <= ( x.End.Year * 12 ) + x.End.Month ) )
          {
            if( UpdateBlackoutBitArrayCore( calendarDateRange, true ) )
            {
              hasUpdatedCache = true;
            }
          }
        }
      }

      return hasUpdatedCache;
    }

    /// <summary>
    /// Incremental form: added ranges mark their days and removed ranges clear theirs. Ranges that
    /// miss the shown month are skipped inside UpdateBlackoutBitArrayCore.
    /// </summary>
    private bool UpdateBlackoutBitArray( IList oldValue, IList newValue )
    {
      bool hasUpdatedCache = false;

      if( newValue != null )
      {
        foreach( CalendarDateRange calendarDateRange in newValue )
        {
          if( UpdateBlackoutBitArrayCore( calendarDateRange, true ) )
          {
            hasUpdatedCache = true;
          }
        }
      }

      if( oldValue != null )
      {
        foreach( CalendarDateRange calendarDateRange in oldValue )
        {
          if( UpdateBlackoutBitArrayCore( calendarDateRange, false ) )
          {
            hasUpdatedCache = true;
          }
        }
      }

      return hasUpdatedCache;
    }

    /// <summary>
    /// Writes setValue into the bits for the part of the range that lies in the shown month and
    /// returns whether the range overlapped that month.
    /// </summary>
    private bool UpdateBlackoutBitArrayCore( CalendarDateRange range, bool setValue )
    {
      var monthDays = DateTime.DaysInMonth( this.Calendar.DisplayDate.Year, this.Calendar.DisplayDate.Month );

      // Month and year are compared together as one combined month count. A range counts only if
      // its start month is at or before the shown month and its end month is at or after it.
      if( ( ( range.Start.Year * 12 ) + range.Start.Month <= ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month ) && ( ( range.End.Year * 12 ) + range.End.Month >= ( this.Calendar.DisplayDate.Year * 12 ) + this.Calendar.DisplayDate.Month ) )
      {
        // The range is clipped to the shown month. For 20 February to 10 April 2024 while March is
        // shown, neither end lies in March, so days 1 to 31 are written; while February is shown,
        // days 20 to 29 are written.
        int rangeStart = ( range.Start.Month == this.Calendar.DisplayDate.Month ) && ( range.Start.Year == this.Calendar.DisplayDate.Year ) ? range.Start.Day : 1;
        int rangeEnd = ( range.End.Month == this.Calendar.DisplayDate.Month ) && ( range.End.Year == this.Calendar.DisplayDate.Year ) ? range.End.Day : monthDays;

        for( var i = rangeStart; i <= rangeEnd; i++ )
        {
          _blackoutBitArray.Set( i, setValue );
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Clears the blackout bits and reports true only when at least one was set.
    /// </summary>
    private bool ResetBlackoutBitArray()
    {
      if( _blackoutBitArray != null )
      {
        if( _blackoutBitArray.Cast<bool>().Any( x => x ) )
        {
          _blackoutBitArray.SetAll( false );
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same as the highlighted refill, for selected dates: it sets bits only and returns true when
    /// some selected date lies in the shown month.
    /// </summary>
    private bool UpdateSelectedBitArray()
    {
      if( ( _selectedBitArray != null ) && ( this.IsCalendarContainingSelectedDates() ) && ( this.SelectedDates != null ) )
      {
        foreach( DateTime dateTime in this.SelectedDates.Where( x => x.Month == this.Calendar.DisplayDate.Month && x.Year == this.Calendar.DisplayDate.Year ) )
        {
          _selectedBitArray.Set( dateTime.Day, true );
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Incremental form for the selected list: set bits for added dates, then clear bits for
    /// removed dates in the shown month.
    /// </summary>
    private bool UpdateSelectedBitArray( IList oldValue, IList newValue )
    {
      bool hasUpdatedCache = false;

      if( newValue != null )
      {
        foreach( DateTime dateTime in newValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _selectedBitArray.Set( dateTime.Day, true );
            hasUpdatedCache = true;
          }
        }
      }

      if( oldValue != null )
      {
        foreach( DateTime dateTime in oldValue )
        {
          if( ( dateTime.Month == this.Calendar.DisplayDate.Month ) && ( dateTime.Year == this.Calendar.DisplayDate.Year ) )
          {
            _selectedBitArray.Set( dateTime.Day, false );
            hasUpdatedCache = true;
          }
        }
      }

      return hasUpdatedCache;
    }

    /// <summary>
    /// Clears the selected bits and reports true only when at least one was set.
    /// </summary>
    private bool ResetSelectedBitArray()
    {
      if( _selectedBitArray != null )
      {
        if( _selectedBitArray.Cast<bool>().Any( x => x ) )
        {
          _selectedBitArray.SetAll( false );
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Days past the end of the array read as not selected; with an array built for a 30-day month
    /// (31 bits), day 31 returns false instead of throwing.
    /// </summary>
    private bool IsDaySelected( int day )
    {
      if( day >= _selectedBitArray.Count )
        return false;

      return _selectedBitArray[ day ];
    }

    private bool IsDayHighlighted( int day )
    {
      if( day >= _highlightedBitArray.Count )
        return false;

      return _highlightedBitArray[ day ];
    }

    private bool IsDayDragged( int day )
    {
      if( day >= _draggingBitArray.Count )
        return false;

      return _draggingBitArray[ day ];
    }

    private bool IsDayBlackouted( int day )
    {
      if( day >= _blackoutBitArray.Count )
        return false;

      return _blackoutBitArray[ day ];
    }

    /// <summary>
    /// Runs on each Loaded of the calendar and redoes the binding and array setup, so a calendar
    /// loaded after the config was attached still gets its data.
    /// </summary>
    private void Calendar_Loaded( object sender, RoutedEventArgs e )
    {
      Calendar calendar = sender as Calendar;

      if( calendar == null )
        return;

      this.InitBindings( calendar );
      this.CreateBitArrays();
    }

    /// <summary>
    /// On Reset the outcome depends on the sender: a RangeObservableCollection&lt;DateTime&gt; that
    /// still has items is refilled without clearing first, and any other sender, or an empty one,
    /// has its bits cleared. Other actions apply the old and new items incrementally.
    /// SelectionChanged is raised only when a bit changed.
    /// </summary>
    private void SelectedDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      var collection = sender as RangeObservableCollection<DateTime>;
      var isCollectionWithItems = collection != null && collection.Count > 0;

      if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        if( !isCollectionWithItems )
        {
          if( this.ResetSelectedBitArray() )
            this.OnSelectionChanged();
        }
        else
        {
          if( this.UpdateSelectedBitArray() )
            this.OnSelectionChanged();
        }
      }
      else if( this.UpdateSelectedBitArray( e.OldItems, e.NewItems ) )
      {
        this.OnSelectionChanged();
      }
    }

    private void HighlightedDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // Any Reset here clears the highlights and then refills them from the list.
      if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        var hasResetBitArray = this.ResetHighlightedBitArray();
        var hasUpdatedBitArray = this.UpdateHighlightedBitArray();

        if( hasResetBitArray || hasUpdatedBitArray )
          this.OnHighlightedChanged();
      }
      else if( this.UpdateHighlightedBitArray( e.OldItems, e.NewItems ) )
      {
        this.OnHighlightedChanged();
      }
    }

    /// <summary>
    /// Same handling as the selected list, for dragging dates, raising DraggingChanged.
    /// </summary>
    private void DraggingDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      var collection = sender as RangeObservableCollection<DateTime>;
      var isCollectionWithItems = collection != null && collection.Count > 0;

      if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        if( !isCollectionWithItems )
        {
          if( this.ResetDraggingBitArray() )
            this.OnDraggingChanged();
        }
        else
        {
          if( this.UpdateDraggingBitArray() )
            this.OnDraggingChanged();
        }
      }
      else if( this.UpdateDraggingBitArray( e.OldItems, e.NewItems ) )
      {
        this.OnDraggingChanged();
      }
    }

    /// <summary>
    /// A Reset only clears the blackout bits; other actions mark added ranges and clear removed
    /// ones. BlackoutChanged is raised only when a bit changed.
    /// </summary>
    private void BlackoutDates_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( e.Action == NotifyCollectionChangedAction.Reset )
      {
        if( ResetBlackoutBitArray() )
          this.OnBlackoutChanged();
      }
      else if( this.UpdateBlackoutBitArray( e.OldItems, e.NewItems ) )
      {
        this.OnBlackoutChanged();
      }
    }

    /// <summary>
    /// A new display date can mean a month of another length with other dates, so the arrays are
    /// rebuilt before listeners are told, and they read flags for the new month.
    /// </summary>
    private void DisplayDateChanged( object sender, CalendarDateChangedEventArgs e )
    {
      this.CreateBitArrays();
      this.OnCalendarDisplayDateChanged();
    }

    /// <summary>
    /// Listeners are told only when the calendar switches back to Month mode; the arrays are not
    /// rebuilt here.
    /// </summary>
    private void DisplayModeChanged( object sender, CalendarModeChangedEventArgs e )
    {
      if( e.NewMode == CalendarMode.Month )
      {
        this.OnCalendarDisplayDateChanged();
      }
    }

    /// <summary>
    /// Each On... method below raises its event with EventArgs.Empty and does nothing when there
    /// are no subscribers.
    /// </summary>
    internal event EventHandler BlackoutChanged;
    internal void OnBlackoutChanged()
    {
      if( this.BlackoutChanged != null )
        this.BlackoutChanged( this, EventArgs.Empty );
    }

    internal event EventHandler CalendarDisplayDateChanged;
    private void OnCalendarDisplayDateChanged()
    {
      if( this.CalendarDisplayDateChanged != null )
        this.CalendarDisplayDateChanged( this, EventArgs.Empty );
    }

    internal event EventHandler DraggingChanged;
    private void OnDraggingChanged()
    {
      if( this.DraggingChanged != null )
        this.DraggingChanged( this, EventArgs.Empty );
    }

    internal event EventHandler HighlightedChanged;
    internal void OnHighlightedChanged()
    {
      if( this.HighlightedChanged != null )
        this.HighlightedChanged( this, EventArgs.Empty );
    }

    internal event EventHandler SelectionChanged;
    internal void OnSelectionChanged()
    {
      if( this.SelectionChanged != null )
        this.SelectionChanged( this, EventArgs.Empty );
    }

    internal event EventHandler TodayDateChanged;
    internal void OnTodayDateChanged()
    {
      if( this.TodayDateChanged != null )
        this.TodayDateChanged( this, EventArgs.Empty );
    }

    /// <summary>
    /// Handles collection changes only. The sender is matched by reference against the current
    /// lists in a fixed order (blackout, dragging, highlighted, selected), and the first match
    /// handles the event. Other managers and unknown senders return false.
    /// </summary>
    public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( CollectionChangedEventManager ) )
      {
        if( this.BlackoutDates == sender )
        {
          this.BlackoutDates_CollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
          return true;
        }

        if( this.DraggingDates == sender )
        {
          this.DraggingDates_CollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
          return true;
        }

        if( this.HighlightedDates == sender )
        {
          this.HighlightedDates_CollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
          return true;
        }

        if( this.SelectedDates == sender )
        {
          this.SelectedDates_CollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
          return true;
        }
      }

      return false;
    }
  }
}
