/*
 * Models an employee record that raises PropertyChanged on each real value change and reports name
 * and birth date problems through INotifyDataErrorInfo. The FirstName, LastName and BirthDate
 * setters always call IsNameValid or IsBirthDateValid. Those record messages through AddError and
 * RemoveError, which raise ErrorsChanged whenever a property's message list really changes.
 * Equality, hashing and ordering all use only FirstName and LastName, so two instances with
 * different EmployeeID values can be equal. CreateEmployee builds a random instance from the
 * SampleDataProvider tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class Employee : INotifyDataErrorInfo, INotifyPropertyChanged, IComparable
  {
    public Employee()
    {
      // The static counter is shared by every Employee, so IDs increase from 0 in creation order.
      this.EmployeeID = EmployeeIDCache++;
    }

    /// <summary>
    /// Maps a property name to its messages. An entry is removed as soon as its list becomes empty,
    /// so HasErrors is simply a count check.
    /// </summary>
    private Dictionary<string, List<string>> m_fieldNameToErrors = new Dictionary<string, List<string>>();
    private static int EmployeeIDCache;

    private int m_employeeID;
    private string m_firstName;
    private string m_lastName;
    private string m_title;
    private string m_titleOfCourtesy;
    private DateTime m_birthDate;
    private DateTime m_hireDate;
    private string m_address;
    private string m_city;
    private string m_region;
    private string m_postalCode;
    private string m_country;
    private Genders m_gender;
    private string m_homePhone;

    public int EmployeeID
    {
      get
      {
        return this.m_employeeID;
      }
      internal set
      {
        if( this.m_employeeID != value )
        {
          this.m_employeeID = value;
          RaisePropertyChanged( "EmployeeID" );
        }
      }
    }
    public string FirstName
    {
      get
      {
        return this.m_firstName;
      }
      set
      {
        if( this.m_firstName != value )
        {
          this.m_firstName = value;
          // The returned bool is ignored. The call is made for its side effect of updating the
          // stored messages before listeners are told about the change.
          this.IsNameValid( "FirstName", value );

          RaisePropertyChanged( "FirstName" );
        }
      }
    }
    public string LastName
    {
      get
      {
        return this.m_lastName;
      }
      set
      {
        if( this.m_lastName != value )
        {
          this.m_lastName = value;
          this.IsNameValid( "LastName", value );
          RaisePropertyChanged( "LastName" );
        }
      }
    }
    public string Title
    {
      get
      {
        return this.m_title;
      }
      set
      {
        if( this.m_title != value )
        {
          this.m_title = value;
          RaisePropertyChanged( "Title" );
        }
      }
    }
    public string TitleOfCourtesy
    {
      get
      {
        return this.m_titleOfCourtesy;
      }
      set
      {
        if( this.m_titleOfCourtesy != value )
        {
          this.m_titleOfCourtesy = value;
          RaisePropertyChanged( "TitleOfCourtesy" );
        }
      }
    }
    public DateTime BirthDate
    {
      get
      {
        return this.m_birthDate;
      }
      set
      {
        if( this.m_birthDate != value )
        {
          this.m_birthDate = value;
          // Updates the BirthDate messages before PropertyChanged fires, so a listener that
          // re-reads errors sees the current state.
          this.IsBirthDateValid( value );

          RaisePropertyChanged( "BirthDate" );
        }
      }
    }
    public DateTime HireDate
    {
      get
      {
        return this.m_hireDate;
      }
      set
      {
        if( this.m_hireDate != value )
        {
          this.m_hireDate = value;
          RaisePropertyChanged( "HireDate" );
        }
      }
    }
    public string Address
    {
      get
      {
        return this.m_address;
      }
      set
      {
        if( this.m_address != value )
        {
          this.m_address = value;
          RaisePropertyChanged( "Address" );
        }
      }
    }
    public string City
    {
      get
      {
        return this.m_city;
      }
      set
      {
        if( this.m_city != value )
        {
          this.m_city = value;
          RaisePropertyChanged( "City" );
        }
      }
    }
    public string Region
    {
      get
      {
        return this.m_region;
      }
      set
      {
        if( this.m_region != value )
        {
          this.m_region = value;
          RaisePropertyChanged( "Region" );
        }
      }
    }
    public string PostalCode
    {
      get
      {
        return this.m_postalCode;
      }
      set
      {
        if( this.m_postalCode != value )
        {
          this.m_postalCode = value;
          RaisePropertyChanged( "PostalCode" );
        }
      }
    }
    public string Country
    {
      get
      {
        return this.m_country;
      }
      set
      {
        if( this.m_country != value )
        {
          this.m_country = value;
          RaisePropertyChanged( "Country" );
        }
      }
    }
    public Genders Gender
    {
      get
      {
        return this.m_gender;
      }
      set
      {
        if( this.m_gender != value )
        {
          this.m_gender = value;
          RaisePropertyChanged( "Gender" );
        }
      }
    }
    public string HomePhone
    {
      get
      {
        return this.m_homePhone;
      }
      set
      {
        if( this.m_homePhone != value )
        {
          this.m_homePhone = value;
          RaisePropertyChanged( "HomePhone" );
        }
      }
    }

    private string m_notes;

    public string Notes
    {
      get
      {
        return this.m_notes;
      }
      set
      {
        if( this.m_notes != value )
        {
          this.m_notes = value;
          RaisePropertyChanged( "Notes" );
        }
      }
    }

    private byte[] m_photo;

    public byte[] Photo
    {
      get
      {
        return this.m_photo;
      }
      set
      {
        if( this.m_photo != value )
        {
          this.m_photo = value;
          RaisePropertyChanged( "Photo" );
        }
      }
    }

    private byte[] m_smallPhoto;

    public byte[] SmallPhoto
    {
      get
      {
        return this.m_smallPhoto;
      }
      set
      {
        if( this.m_smallPhoto != value )
        {
          this.m_smallPhoto = value;
          RaisePropertyChanged( "SmallPhoto" );
        }
      }
    }

    private int m_reportsTo;

    public int ReportsTo
    {
      get
      {
        return this.m_reportsTo;
      }
      set
      {
        if( this.m_reportsTo != value )
        {
          this.m_reportsTo = value;
          RaisePropertyChanged( "ReportsTo" );
        }
      }
    }

    private Employee m_reportsToEmployee;

    public Employee ReportsToEmployee
    {
      get
      {
        return this.m_reportsToEmployee;
      }
      set
      {
        if( this.m_reportsToEmployee != value )
        {
          this.m_reportsToEmployee = value;
          RaisePropertyChanged( "ReportsToEmployee" );
        }
      }
    }

    private bool m_stillEmployed;

    public bool StillEmployed
    {
      get
      {
        return this.m_stillEmployed;
      }
      set
      {
        if( this.m_stillEmployed != value )
        {
          this.m_stillEmployed = value;
          RaisePropertyChanged( "StillEmployed" );
        }
      }
    }

    /// <summary>
    /// Draws gender, first name and titles the same way for both sexes. It then picks country,
    /// birth date, hire date, address and phone independently. Values are assigned through the
    /// setters, so the name and birth date checks run while the employee is built.
    /// </summary>
    public static Employee CreateEmployee( Random random )
    {
      DateTime now = DateTime.Now;

      Genders gn = ( random.Next( 2 ) % 2 == 0 ) ? Genders.Female : Genders.Male;
      string fn = ( gn == Genders.Female ) ? SampleDataProvider.FemaleFirstNames[ random.Next( SampleDataProvider.FemaleFirstNames.Length - 1 ) ] : SampleDataProvider.MaleFirstNames[ random.Next( SampleDataProvider.MaleFirstNames.Length - 1 ) ];
      string t = ( gn == Genders.Female ) ? "Mrs" : "Mr";
      string toc = ( gn == Genders.Female ) ? ( fn.EndsWith( "a" ) ? "Ms" : "Mrs" ) : "Mr";
      // Random.Next excludes its bound, so index Length - 1 is never returned and the last country
      // is never chosen.
      string c = SampleDataProvider.Countries[ random.Next( SampleDataProvider.Countries.Length - 1 ) ];
      DateTime bd = new DateTime( random.Next( 1950, 1992 ), random.Next( 1, 12 ), random.Next( 1, 28 ) );
      Employee e = new Employee();
      // Street numbers run from 0 to 9998 and are written without padding, as in "42 Main Street".
      e.Address = string.Format( "{0:D} Main Street", random.Next( 9999 ) );
      e.BirthDate = bd;
      // The city name is derived from the country text, for example a country "X" gives "X's
      // city".
      e.City = c + "'s city";
      e.Country = c;
      e.Gender = gn;
      e.FirstName = fn;
      // Hire years run from 1995 up to the year before the current one, months 1 to 11 and days 1
      // to 27, so the date is always valid.
      e.HireDate = new DateTime( random.Next( 1995, now.Year ), random.Next( 1, 12 ), random.Next( 1, 28 ) );
      e.LastName = SampleDataProvider.LastNames[ random.Next( SampleDataProvider.LastNames.Length - 1 ) ];
      e.PostalCode = string.Format( "{0:D5}", random.Next( 99999 ) );
      // All three phone parts are random and zero-padded, so 5, 42 and 7 give "(005) 042-0007".
      e.HomePhone = string.Format( "({0:D3}) {1:D3}-{2:D4}", random.Next( 999 ), random.Next( 999 ), random.Next( 9999 ) );
      e.Region = string.Empty;
      e.Title = t;
      e.TitleOfCourtesy = toc;
      // Compares birth year to the current year only. Someone born 39 calendar years ago is marked
      // still employed, and someone born 40 years ago is not, whatever their birthday.
      e.StillEmployed = ( now.Year - bd.Year ) < 40;

      return e;
    }

    /// <summary>
    /// Unlike a first-failure check, this runs the young and old checks every time and returns
    /// false if either adds a message. Age is taken from the year difference alone.
    /// </summary>
    bool IsBirthDateValid( DateTime value )
    {
      bool result = true;

      string errorMessage = string.Format( DateNullError, "BirthDate" );
      // The null message is never added here; this call only clears it if it is present.
      this.RemoveError( "BirthDate", errorMessage );

      DateTime now = DateTime.Now;
      double years = now.Year - value.Year;

      // A year difference from 0 to 17 adds the too-young message as a warning. A birth date later
      // in the current year also gives a difference of 0 and takes this branch.
      if( years >= 0 && years < 18 )
      {
        this.AddError( "BirthDate", BirthDateTooYoungWarning, true ); // warning
        result = false;
      }
      else if( now < value )
      {
        // Only a date in a past-or-equal year that is still after now reaches here. The same
        // too-young text is then stored as an error at the front rather than as a warning.
        this.AddError( "BirthDate", BirthDateTooYoungWarning, false );
        result = false;
      }
      else
        this.RemoveError( "BirthDate", BirthDateTooYoungWarning );

      // Uses the year difference alone, so a year difference of 111 or more is an error, while
      // exactly 110 passes regardless of month and day.
      if( ( now.Year - value.Year ) > 110 )
      {
        this.AddError( "BirthDate", BirthDateTooOldError, false );
        result = false;
      }
      else
        this.RemoveError( "BirthDate", BirthDateTooOldError );

      return result;
    }

    /// <summary>
    /// Unlike a first-failure check, the white-space and length checks both run whenever the value
    /// is not blank. A long name containing a space can therefore carry the space error and the
    /// length warning together. Returns false if any message was added.
    /// </summary>
    bool IsNameValid( string propertyName, string value )
    {
      bool result = true;

      string errorMessage = string.Format( NameNullOrWhiteSpaceError, propertyName );
      // Blank values skip the other checks, which would otherwise call Contains and Length on a
      // possibly null string.
      if( StringHelper.IsNullOrWhiteSpace( value ) )
      {
        this.AddError( propertyName, errorMessage, false );
        result = false;
      }
      else
      {
        this.RemoveError( propertyName, errorMessage );

        errorMessage = string.Format( NameContainsWhiteSpaceError, propertyName );
        if( value.Contains( " " ) )
        {
          this.AddError( propertyName, errorMessage, false );
          result = false;
        }
        else
        {
          this.RemoveError( propertyName, errorMessage );
        }

        errorMessage = string.Format( NameTooLongWarning, propertyName );
        // Longer than 20 characters is recorded as a warning appended after any errors, but it
        // still makes the result false.
        if( value.Length > 20 )
        {
          this.AddError( propertyName, errorMessage, true ); // warning
          result = false;
        }
        else
          this.RemoveError( propertyName, errorMessage );
      }

      return result;
    }

    #region IComparabple Implementation

    public int CompareTo( object obj )
    {
      return this.CompareTo( obj as Employee );
    }

    /// <summary>
    /// Orders by first name, then by last name when first names tie. Instances equal by Equals
    /// return 0 before any comparison is made.
    /// </summary>
    public int CompareTo( Employee employee )
    {
      if( this.Equals( employee ) )
        return 0;

      int firstNameComparison = this.FirstName.CompareTo( employee.FirstName );

      if( firstNameComparison == 0 )
        return this.LastName.CompareTo( employee.LastName );

      return firstNameComparison;
    }

    /// <summary>
    /// Two employees are equal when both names match, independent of ID or any other field.
    /// </summary>
    public override bool Equals( object obj )
    {
      if( !( obj is Employee ) || obj == null )
        return false;

      Employee employee = (Employee)obj;
      return ( employee.FirstName == this.FirstName && employee.LastName == this.LastName );
    }

    /// <summary>
    /// Hashes the concatenated names, so equal employees always share a hash. Pairs like
    /// "Ann"+"Lee" and "An"+"nLee" also share one, which is allowed.
    /// </summary>
    public override int GetHashCode()
    {
      return ( this.FirstName + this.LastName ).GetHashCode();
    }

    #endregion IComparabple Implementation

    #region INotifyDataErrorInfo and Implementation

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    /// <summary>
    /// A null or blank property name returns the whole collection of message lists, so each element
    /// is itself a List&lt;string&gt;. An unknown property yields null through TryGetValue.
    /// </summary>
    System.Collections.IEnumerable INotifyDataErrorInfo.GetErrors( string propertyName )
    {
      if( StringHelper.IsNullOrWhiteSpace( propertyName ) )
        return m_fieldNameToErrors.Values;

      List<string> errors = null;
      m_fieldNameToErrors.TryGetValue( propertyName, out errors );

      return errors;
    }

    bool INotifyDataErrorInfo.HasErrors
    {
      get { return m_fieldNameToErrors.Count > 0; }
    }

    /// <summary>
    /// A message already in the list is ignored without an event. Errors are inserted at the front
    /// and warnings appended, so errors are always listed first.
    /// </summary>
    void AddError( string propertyName, string error, bool isWarning )
    {
      List<string> errors = null;

      if( !this.m_fieldNameToErrors.TryGetValue( propertyName, out errors ) )
      {
        errors = new List<string>();
        this.m_fieldNameToErrors.Add( propertyName, errors );
      }

      if( !errors.Contains( error ) )
      {
        if( isWarning )
          errors.Add( error );
        else
          errors.Insert( 0, error );

        this.RaiseErrorsChanged( propertyName );
      }
    }

    /// <summary>
    /// Raises ErrorsChanged only when the message was actually present, and drops the property's
    /// entry once its last message is gone.
    /// </summary>
    void RemoveError( string propertyName, string error )
    {
      List<string> errors = null;

      if( this.m_fieldNameToErrors.TryGetValue( propertyName, out errors ) )
      {
        if( errors.Remove( error ) )
        {
          if( errors.Count == 0 )
            this.m_fieldNameToErrors.Remove( propertyName );
          this.RaiseErrorsChanged( propertyName );
        }
      }
    }

    public void RaiseErrorsChanged( string propertyName )
    {
      if( this.ErrorsChanged != null )
        this.ErrorsChanged( this, new DataErrorsChangedEventArgs( propertyName ) );
    }

    #endregion INotifyDataErrorInfo and Implementation

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A null name becomes the empty string, which by the PropertyChangedEventArgs convention
    /// signals that all properties changed.
    /// </summary>
    void RaisePropertyChanged( string propertyName )
    {
      if( propertyName == null )
        propertyName = string.Empty;

      if( this.PropertyChanged != null )
      {
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    #endregion INotifyPropertyChanged Members

    /// <summary>
    /// The "{0}" placeholders are filled with the property name. AddError and RemoveError match
    /// these formatted strings exactly.
    /// </summary>
    private const string DateNullError = "{0} can't be null";
    private const string BirthDateInFutureError = "BirthDate is in future";
    private const string BirthDateTooOldError = "BirthDate would get the Employee more than 110 years old";
    private const string BirthDateTooYoungWarning = "Employee is too young to work";

    private const string NameNullOrWhiteSpaceError = "{0} can't be null or white space";
    private const string NameContainsWhiteSpaceError = "{0} can't contain white space";
    private const string NameTooLongWarning = "{0} can't contain more than 20 characters";
  }
}
