/*
 * Keeps a nullable date in step with three text fields for year, month and day. Setting DateOutput
 * rewrites the three fields through its change callback. The fields are turned back into
 * DateOutput only when keyboard focus leaves the whole scope or an unhandled Enter reaches it.
 * Those are the only two points where typed text is parsed, so partial text can sit in a field
 * without being rejected. A date written back this way rewrites the fields in their padded form.
 */
namespace Xceed.Wpf.Controls
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public class DateInputScope : Decorator
  {
    /// <summary>
    /// The year, month and day are stored as text, so any typed input, including partial or
    /// non-numeric input, is kept as it is until a commit; each defaults to an empty string.
    /// </summary>
    public static readonly DependencyProperty YearProperty = DependencyProperty.Register( "Year",
                                                                                          typeof( string ), typeof( DateInputScope ),
                                                                                          new UIPropertyMetadata( string.Empty ) );

    public static readonly DependencyProperty MonthProperty = DependencyProperty.Register( "Month",
                                                                                           typeof( string ), typeof( DateInputScope ),
                                                                                           new UIPropertyMetadata( string.Empty ) );

    public static readonly DependencyProperty DayProperty = DependencyProperty.Register( "Day",
                                                                                         typeof( string ), typeof( DateInputScope ),
                                                                                         new UIPropertyMetadata( string.Empty ) );

    /// <summary>
    /// The default value is null; the change callback copies each new value into the three text
    /// properties.
    /// </summary>
    public static readonly DependencyProperty DateOutputProperty = DependencyProperty.Register( "DateOutput",
                                                                                                typeof( DateTime? ), typeof( DateInputScope ),
                                                                                                new UIPropertyMetadata( default( DateTime? ), DateOutputChanged ) );

    public string Year
    {
      get
      {
        return ( string )GetValue( YearProperty );
      }
      set
      {
        this.SetValue( YearProperty, value );
      }
    }

    public string Month
    {
      get
      {
        return ( string )GetValue( MonthProperty );
      }
      set
      {
        this.SetValue( MonthProperty, value );
      }
    }

    public string Day
    {
      get
      {
        return ( string )GetValue( DayProperty );
      }
      set
      {
        this.SetValue( DayProperty, value );
      }
    }

    public DateTime? DateOutput
    {
      get
      {
        return ( DateTime? )GetValue( DateOutputProperty );
      }
      set
      {
        this.SetValue( DateOutputProperty, value );
      }
    }

    /// <summary>
    /// The callback fires only when the stored value actually changes, so committing the same date
    /// again leaves the typed text unformatted.
    /// </summary>
    private static void DateOutputChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      var dateInputScope = sender as DateInputScope;

      if( dateInputScope == null )
        return;

      // A null date blanks all three fields rather than leaving old text behind.
      if( !dateInputScope.DateOutput.HasValue )
      {
        dateInputScope.Year = string.Empty;
        dateInputScope.Month = string.Empty;
        dateInputScope.Day = string.Empty;
      }
      else
      {
        // The parts are zero-padded; for year 7, month 3, day 5 the fields become "0007", "03" and
        // "05".
        dateInputScope.Year = string.Format( "{0:D4}", dateInputScope.DateOutput.Value.Year );
        dateInputScope.Month = string.Format( "{0:D2}", dateInputScope.DateOutput.Value.Month );
        dateInputScope.Day = string.Format( "{0:D2}", dateInputScope.DateOutput.Value.Day );
      }
    }

    /// <summary>
    /// The value arrives as true when focus moves inside the scope and false when it leaves; the
    /// date is committed only on leaving, not on moves between the child fields.
    /// </summary>
    protected override void OnIsKeyboardFocusWithinChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnIsKeyboardFocusWithinChanged( e );

      if( !( bool )e.NewValue )
      {
        this.UpdateDateOuput();
      }
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      // Enter commits only if no child has already handled it, so a child that uses Enter itself
      // does not trigger a commit.
      if( !e.Handled && ( e.Key == Key.Enter ) )
      {
        this.UpdateDateOuput();
      }
    }

    /// <summary>
    /// Parses the three fields into DateOutput; any input it cannot turn into a valid date leaves
    /// DateOutput and the typed text unchanged.
    /// </summary>
    private void UpdateDateOuput()
    {
      // Only all three fields empty clears the date; if just one is empty, no new date is produced below.
      if( string.IsNullOrEmpty( this.Year ) && string.IsNullOrEmpty( this.Month ) && string.IsNullOrEmpty( this.Day ) )
      {
        this.DateOutput = null;
        return;
      }

      // TryParse leaves 0 for text that is not a number, and 0 is rejected as a month or day, so
      // the catch keeps the previous DateOutput and the typed text stays as it is. A year that is
      // not a number keeps the previous DateOutput the same way.
      int intYear;
      if( !int.TryParse( this.Year, out intYear ) )
        return;
      int intMonth;
      int.TryParse( this.Month, out intMonth );
      int intDay;
      int.TryParse( this.Day, out intDay );
      try
      {
        // Maps a short year through the current calendar's two-digit-year window, so "24" becomes
        // a four-digit year while a year already four digits long is kept.
        int fourDigitYear = CultureInfo.CurrentCulture.Calendar.ToFourDigitYear( intYear );

        // A successful assignment raises DateOutputChanged, which rewrites the fields in padded
        // form; a day typed as "5" comes back as "05".
        this.DateOutput = new DateTime( fourDigitYear, intMonth, intDay );
      }
      catch
      {
      }
    }
  }
}
