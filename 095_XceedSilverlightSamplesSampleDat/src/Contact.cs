/*
 * Models a contact record that raises PropertyChanged on each real value change and reports
 * validation messages through INotifyDataErrorInfo. The FirstName, LastName and BirthDate setters
 * either run the local validators or, when remote validation simulation is on, drop that
 * property's stored messages. The validators go through AddError and RemoveError, which keep a
 * per-property message list in m_fieldNameToErrors and raise ErrorsChanged whenever a list really
 * changes. CreateContact fills a new instance with random values from the SampleDataProvider
 * tables, assigning through the setters so that validation already runs during creation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class Contact : INotifyPropertyChanged, INotifyDataErrorInfo
  {
    /// <summary>
    /// Keeps local validation on, so name and birth date setters check their values immediately.
    /// </summary>
    public Contact() : this( false )
    {
    }

    public Contact( bool isRemoteValidationSimulationEnabled )
    {
      // Set before any property is assigned, because the validating setters read this flag to
      // choose between checking the value and clearing its messages.
      this.IsRemoteValidationSimulationEnabled = isRemoteValidationSimulationEnabled;
      // The static counter is shared by all instances and never reset. The first contact gets 0
      // and each later one gets the next number, so IDs are unique only within one process run.
      this.ContactID = ContactIDCache++;
    }

    /// <summary>
    /// When true, setters skip the local checks and clear that property's messages instead, leaving
    /// errors to be supplied some other way.
    /// </summary>
    private bool IsRemoteValidationSimulationEnabled
    {
      get;
      set;
    }

    /// <summary>
    /// Maps a property name to its messages: errors sit at the front and warnings at the end. A key
    /// is present only while its list holds at least one message, which is what HasErrors relies
    /// on.
    /// </summary>
    private readonly Dictionary<string, System.Collections.Generic.List<string>> m_fieldNameToErrors = new Dictionary<string, List<string>>();

    private static int ContactIDCache;
    private int m_employeeID;
    private string m_firstName;
    private string m_lastName;
    private string m_title;
    private string m_titleOfCourtesy;
    private DateTime m_birthDate;
    private string m_address;
    private string m_city;
    private string m_region;
    private string m_postalCode;
    private string m_country;
    private Genders m_gender;
    private string m_homePhone;

    /// <summary>
    /// Backed by m_employeeID. The setter is internal, so outside code can read the ID but cannot
    /// reassign it.
    /// </summary>
    public int ContactID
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
          RaisePropertyChanged( "ContactID" );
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

          // With simulation off the new value is validated at once. With it on, old messages for
          // this property are removed so a stale error does not outlive the value it described.
          if( !this.IsRemoteValidationSimulationEnabled )
            this.ValidateFirstName();
          else
            ClearErrors( "FirstName" );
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

          if( !this.IsRemoteValidationSimulationEnabled )
            this.ValidateLastName();
          else
            ClearErrors( "LastName" );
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

          // Runs the birth date checks in order and records only the first failure.
          if( !this.IsRemoteValidationSimulationEnabled )
            this.ValidateBirthDate();
          else
            ClearErrors( "BirthDate" );
          RaisePropertyChanged( "BirthDate" );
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

    /// <summary>
    /// Shortcut that turns off remote validation simulation and allows every country.
    /// </summary>
    public static Contact CreateContact( Random random )
    {
      return CreateContact( random, false );
    }

    /// <summary>
    /// Allows every entry of SampleDataProvider.Countries by passing the full array length as the
    /// limit.
    /// </summary>
    public static Contact CreateContact( Random random, bool isRemoteValidationSimulationEnabled )
    {
      return CreateContact( random, isRemoteValidationSimulationEnabled, SampleDataProvider.Countries.Length );
    }

    /// <summary>
    /// Builds one random contact: gender first, then name and titles that depend on it, then a
    /// country, a city in that country, an address, a birth date and a phone number using the
    /// city's area code.
    /// </summary>
    public static Contact CreateContact( Random random, bool isRemoteValidationSimulationEnabled, int maxCountries )
    {
      // random.Next(2) yields 0 or 1, so each gender is chosen about half the time; 0 picks
      // Female.
      Genders gn = (random.Next( 2 ) % 2 == 0) ? Genders.Female : Genders.Male;
      string fn = (gn == Genders.Female) ? SampleDataProvider.FemaleFirstNames[ random.Next( SampleDataProvider.FemaleFirstNames.Length - 1 ) ] : SampleDataProvider.MaleFirstNames[ random.Next( SampleDataProvider.MaleFirstNames.Length - 1 ) ];
      string t = (gn == Genders.Female) ? "Mrs" : "Mr";
      // A female first name ending in lowercase "a" gets "Ms", any other female name gets "Mrs",
      // and males get "Mr".
      string toc = (gn == Genders.Female) ? (fn.EndsWith( "a" ) ? "Ms" : "Mrs") : "Mr";
      if( maxCountries > SampleDataProvider.Countries.Length )
      {
        // We don't want to try to find an entry in the SampleDataProvider.Countries array outside of the boundaries
        maxCountries = SampleDataProvider.Countries.Length;
      }

      // Spreads the chosen countries evenly over the array. With 10 countries and maxCountries 3,
      // the stride is 10 / 3 = 3 and the index is 0, 3 or 6, so only three distinct countries
      // appear.
      int countryOffset = random.Next( 0, maxCountries ) * ( SampleDataProvider.Countries.Length / maxCountries );
      // Keeps the computed index inside the array bounds before it is used.
      if( countryOffset < 0 )
        countryOffset = 0;
      else if( countryOffset >= SampleDataProvider.Countries.Length )
        countryOffset = SampleDataProvider.Countries.Length - 1;

      string c = SampleDataProvider.Countries[ countryOffset ];
      City city = null;
      List<City> cities;

      // Picks a city from the shared per-country list when one exists for the chosen country.
      if( SampleDataProvider.SharedCitiesByCountries.TryGetValue( c, out cities ) )
      {
        city = cities[ random.Next( cities.Count - 1 ) ];
      }
      else
      {
        // Fallback city with a fixed area code, used for countries that have no entry in
        // SharedCitiesByCountries.
        city = new City( "Springfield", 111 );
      }

      // The upper bound of Random.Next is exclusive, so street numbers run from 1 to 9998.
      int addressStreetID = random.Next( 1, 9999 );
      string addressStreetType = SampleDataProvider.RoadTypes[ random.Next( SampleDataProvider.RoadTypes.Length ) ];

      string addressName;
      int roadID = random.Next( 1, 300 );

      // The suffix follows the last digit of the road number. For example, 42 ends in "2" and
      // gives "42nd" followed by the road type, while 57 gives "57th".
      if( roadID.ToString().EndsWith( "1" ) )
      {
        addressName = roadID.ToString() + "st " + addressStreetType;
      }
      else if( roadID.ToString().EndsWith( "2" ) )
      {
        addressName = roadID.ToString() + "nd " + addressStreetType;
      }
      else if( roadID.ToString().EndsWith( "3" ) )
      {
        addressName = roadID.ToString() + "rd " + addressStreetType;
      }
      else
      {
        addressName = roadID.ToString() + "th " + addressStreetType;
      }

      // Random.Next excludes its upper bound, so years run 1950 to 1991, months 1 to 11 and days 1
      // to 27. Every combination is therefore a valid calendar date.
      DateTime bd = new DateTime( random.Next( 1950, 1992 ), random.Next( 1, 12 ), random.Next( 1, 28 ) );
      // Assignments go through the property setters, so BirthDate and the names are validated
      // here, or cleared under simulation, and events fire for any listeners.
      Contact e = new Contact( isRemoteValidationSimulationEnabled );
      e.Address = string.Format( "{0:D} {1}", addressStreetID, addressName );
      e.BirthDate = bd;
      e.City = city.Name;
      e.Country = c;
      e.Gender = gn;
      e.FirstName = fn;
      e.LastName = SampleDataProvider.LastNames[ random.Next( SampleDataProvider.LastNames.Length - 1 ) ];
      // D5 pads with leading zeros, so 42 becomes "00042".
      e.PostalCode = string.Format( "{0:D5}", random.Next( 99999 ) );
      // The area code comes from the chosen city, and the remaining parts are padded to 3 and 4
      // digits. For example, area 111 with 7 and 42 gives "(111) 007-0042".
      e.HomePhone = string.Format( "({0:D3}) {1:D3}-{2:D4}", city.AreaCode, random.Next( 999 ), random.Next( 9999 ) );
      e.Region = string.Empty;
      e.Title = t;
      e.TitleOfCourtesy = toc;

      return e;
    }

    /// <summary>
    /// Checks run in this order: null, in the future, too young, too old. Each passing check
    /// removes its own message. The first failing check adds its message as an error at the front
    /// of the list and returns false without running the later checks.
    /// </summary>
    public bool ValidateBirthDate()
    {
      // Formats the null message with the property name so that RemoveError can match the exact
      // string AddError stored.
      string errorMessage = string.Format( BirthDateNullError, "BirthDate" );

      if( this.IsBirthDateNull() )
      {
        // Add error & exit since the other tests depend on the DateTime to be non-null
        this.AddError( "BirthDate", errorMessage, false );
        return false;
      }
      else
      {
        this.RemoveError( "BirthDate", errorMessage );
      }

      if( this.IsBirthDateInFuture() )
      {
        this.AddError( "BirthDate", BirthDateInFutureError, false );
        return false;
      }
      else
      {
        this.RemoveError( "BirthDate", BirthDateInFutureError );
      }

      // Runs only after the future check has passed, so the age is computed from a date that is
      // not in the future.
      if( this.IsEmployeeTooYoung() )
      {
        this.AddError( "BirthDate", BirthDateTooYoungError, false );
        return false;
      }
      else
      {
        this.RemoveError( "BirthDate", BirthDateTooYoungError );
      }

      // Reached only when the employee is at least 18.
      if( this.IsEmployeeTooOld() )
      {
        this.AddError( "BirthDate", BirthDateTooOldError, false );
        return false;
      }
      else
      {
        this.RemoveError( "BirthDate", BirthDateTooOldError );
      }

      // True only when all four checks passed and each of their messages has been removed.
      return true;
    }

    public bool ValidateFirstName()
    {
      return this.ValidateNameProperty( "FirstName", this.FirstName );
    }

    public bool ValidateLastName()
    {
      return this.ValidateNameProperty( "LastName", this.LastName );
    }

    private bool IsBirthDateNull()
    {
      //While it's not TECHNICALY true that a DateTime of 12:00 AM January 1 of year 1 is the same as a null datetime, it's effectively the same no date
      //is ever entered on the data entry form
      return false;
    }

    private bool IsBirthDateInFuture()
    {
      if( DateTime.Today < this.BirthDate ) //This comparison ignores the time component because the Today property is a standard DateTime where it's time component already synched to the beginning of the day
        return true;
      else
        return false;
    }

    /// <summary>
    /// Counts age in whole years from the year, month and day differences against today. Born
    /// exactly 18 years ago next month gives years 18 and months -1, so the result is true. On the
    /// 18th birthday itself, years is 18 and months and days are 0, so the result is false.
    /// </summary>
    private bool IsEmployeeTooYoung()
    {
      DateTime now = DateTime.Today;

      int years = ( now.Year - this.BirthDate.Year );
      int months = ( now.Month - this.BirthDate.Month );
      int days = ( now.Day - this.BirthDate.Day );

      //Employee is less than 18
      if( years < 18 )
        return true;

      //Employee turns 18 this year but the birthday month is not reached yet
      if( ( years == 18 ) && ( months < 0 ) )
        return true;

      //Employee turns 18 this month but the birthday is not reached yet
      if( ( years == 18 ) && ( months == 0 ) && ( days < 0 ) )
        return true;

      return false;
    }

    /// <summary>
    /// Mirrors the too-young test at 110 years. The 110th birthday itself already counts as too
    /// old, because days equals 0, which satisfies days &gt;= 0.
    /// </summary>
    private bool IsEmployeeTooOld()
    {
      DateTime now = DateTime.Today;

      int years = ( now.Year - this.BirthDate.Year );
      int months = ( now.Month - this.BirthDate.Month );
      int days = ( now.Day - this.BirthDate.Day );

      //Employee is more than 110
      if( years > 110 )
        return true;

      //Employee turns 110 this year and the birthday month is past
      if( ( years == 110 ) && ( months > 0 ) )
        return true;

      //Employee turns 110 this month and the birthday is reached
      if( ( years == 110 ) && ( months == 0 ) && ( days >= 0 ) )
        return true;

      return false;
    }

    /// <summary>
    /// Shared by both name properties. It stops at the first failing check: empty, then contains a
    /// space, then longer than 20 characters. The last check is recorded as a warning appended
    /// after any errors. For example, "Anna Maria" fails the space check, and a 25-letter name with
    /// no spaces gets only the length warning but still returns false.
    /// </summary>
    private bool ValidateNameProperty( string propertyName, string value )
    {
      string errorMessage = string.Format( NameNullError, propertyName );

      // The empty check comes first because the later checks call Contains and Length on the
      // value.
      if( this.IsNameNullOrEmply( value ) )
      {
        this.AddError( propertyName, errorMessage, false );
        return false;
      }
      else
      {
        this.RemoveError( propertyName, errorMessage );
      }

      errorMessage = string.Format( NameContainsWhiteSpaceError, propertyName );
      if( this.IsNameContainWhiteSpaces( value ) )
      {
        this.AddError( propertyName, errorMessage, false );
        return false;
      }
      else
      {
        this.RemoveError( propertyName, errorMessage );
      }

      errorMessage = string.Format( NameTooLongError, propertyName );
      if( this.IsNameTooLong( value ) )
      {
        this.AddError( propertyName, errorMessage, true ); // warning
        return false;
      }
      else
      {
        this.RemoveError( propertyName, errorMessage );
      }
      return true;
    }

    private bool IsNameNullOrEmply( string value )
    {
      return string.IsNullOrEmpty( value );
    }

    private bool IsNameContainWhiteSpaces( string value )
    {
      // Looks only for the space character, so other whitespace such as tabs passes this check.
      return value.Contains( " " );
    }

    private bool IsNameTooLong( string value )
    {
      return value.Length > 20;
    }

    /// <summary>
    /// The "{0}" placeholders are filled with the property name through string.Format. The
    /// formatted text is what AddError stores, so RemoveError must format it the same way to find
    /// it.
    /// </summary>
    private const string BirthDateNullError = "{0} can't be null";
    private const string BirthDateInFutureError = "BirthDate is in future";
    private const string BirthDateTooOldError = "BirthDate would get the Employee more than 110 years old";
    private const string BirthDateTooYoungError = "BirthDate would get the Employee less than 18 years old";

    private const string NameNullError = "{0} can't be null";
    private const string NameContainsWhiteSpaceError = "{0} can't contain white space";
    private const string NameTooLongError = "{0} can't contain more than 20 characters";

    #region INotifyDataErrorInfo and Implementation

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    /// <summary>
    /// Returns the stored message list for one property. A blank or null name, or a property with
    /// no messages, yields null rather than an empty sequence.
    /// </summary>
    System.Collections.IEnumerable INotifyDataErrorInfo.GetErrors( string propertyName )
    {
      if( StringHelper.IsNullOrWhiteSpace( propertyName ) || m_fieldNameToErrors.ContainsKey( propertyName ) == false )
        return null;

      List<string> errors = null;
      m_fieldNameToErrors.TryGetValue( propertyName, out errors );

      return errors;
    }

    /// <summary>
    /// True while any property has at least one message, warnings included, because empty lists are
    /// always removed from the map.
    /// </summary>
    bool INotifyDataErrorInfo.HasErrors
    {
      get { return m_fieldNameToErrors.Count > 0; }
    }

    /// <summary>
    /// Creates the property's list on first use. A message already present is neither added again
    /// nor announced. New errors go to the front and warnings to the end, so errors are listed
    /// before warnings.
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
    /// Public so callers can force listeners to re-query a property's messages.
    /// </summary>
    public void RaiseErrorsChanged( string propertyName )
    {
      if( this.ErrorsChanged != null )
        this.ErrorsChanged( this, new DataErrorsChangedEventArgs( propertyName ) );
    }

    /// <summary>
    /// ErrorsChanged fires whenever a message is actually removed; the entry is dropped with the
    /// last message.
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

    /// <summary>
    /// Drops every message for the property at once and raises ErrorsChanged only if there was
    /// something to drop.
    /// </summary>
    void ClearErrors( string propertyName )
    {
      if ( this.m_fieldNameToErrors.ContainsKey( propertyName ) )
      {
        this.m_fieldNameToErrors.Remove( propertyName );
        this.RaiseErrorsChanged( propertyName );
      }
    }

    #endregion INotifyDataErrorInfo and Implementation

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A null name is sent as an empty string. Under the PropertyChangedEventArgs convention, an
    /// empty name means all properties changed.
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
  }
}
