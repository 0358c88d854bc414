using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xceed.Silverlight.Samples.SampleData;
using Xunit;

namespace Xceed.Silverlight.Samples.SampleData.Tests
{
  // Under plain Mono only the parts that touch no WPF type run: the Northwind loader (and the contact
  // generator, whose cities come from the Northwind orders) reach ImagesProvider, whose cache is typed
  // with WPF's BitmapImage, so they are followed through the code instead (see the report).
  public class RandomDataTests
  {
    // Job D1: random business data, the same for the same count on every call (fixed seed).
    [Fact]
    public void GeneratesRepeatableEmployeesAndQuotes()
    {
      var employees = SampleDataProvider.GenerateEmployeesCollection( 20 );
      var again = SampleDataProvider.GenerateEmployeesCollection( 20 );

      Assert.Equal( 20, employees.Count );
      Assert.Equal( Enumerable.Range( 0, 20 ), employees.Select( e => e.EmployeeID ) );
      Assert.Equal( employees.Select( e => e.FirstName + " " + e.LastName + " " + e.BirthDate ),
                    again.Select( e => e.FirstName + " " + e.LastName + " " + e.BirthDate ) );
      foreach( Employee employee in employees )
        Assert.False( ( ( INotifyDataErrorInfo )employee ).HasErrors );

      var quotes = SampleDataProvider.GenerateQuoteList();
      Assert.Equal( 91, quotes.Count );
      Assert.Equal( "ALFU", quotes[ 0 ].Symbol );
      Assert.Equal( "Wolski Zajazd", quotes[ 90 ].CompanyName );
      Assert.Equal( 5, SampleDataProvider.GenerateQuoteList( 5 ).Count );
      // The count is capped at the number of companies.
      Assert.Equal( 91, SampleDataProvider.GenerateQuoteList( 500 ).Count );
    }
  }

  public class ValidationTests
  {
    private static List<string> Errors( INotifyDataErrorInfo item, string property )
    {
      var errors = item.GetErrors( property );
      return errors == null ? new List<string>() : errors.Cast<string>().ToList();
    }

    // Names: empty and space are errors, more than 20 characters is a warning; fixing the value clears them.
    [Fact]
    public void ContactNameRulesGiveErrorsAndWarnings()
    {
      var contact = new Contact();
      var changed = new List<string>();
      contact.ErrorsChanged += ( s, e ) => changed.Add( e.PropertyName );

      contact.FirstName = "Mary Ann";
      Assert.Equal( new[] { "FirstName can't contain white space" }, Errors( contact, "FirstName" ) );

      contact.FirstName = "";
      Assert.Equal( "FirstName can't be null", Errors( contact, "FirstName" )[ 0 ] );

      contact.LastName = new string( 'x', 21 );
      Assert.Equal( new[] { "LastName can't contain more than 20 characters" }, Errors( contact, "LastName" ) );

      contact.LastName = new string( 'x', 20 );
      Assert.Empty( Errors( contact, "LastName" ) );

      contact.FirstName = "Mary";
      Assert.Empty( Errors( contact, "FirstName" ) );
      Assert.False( ( ( INotifyDataErrorInfo )contact ).HasErrors );
      Assert.Contains( "FirstName", changed );
      Assert.Contains( "LastName", changed );
    }

    // Birth dates: future, younger than 18 and 110 or older are refused.
    [Fact]
    public void ContactBirthDateRules()
    {
      var contact = new Contact();
      DateTime today = DateTime.Today;

      contact.BirthDate = today.AddDays( 1 );
      Assert.Equal( new[] { "BirthDate is in future" }, Errors( contact, "BirthDate" ) );

      contact.BirthDate = today.AddYears( -18 ).AddDays( 1 );
      Assert.Equal( new[] { "BirthDate would get the Employee less than 18 years old" }, Errors( contact, "BirthDate" ) );

      contact.BirthDate = today.AddYears( -18 );
      Assert.Empty( Errors( contact, "BirthDate" ) );

      contact.BirthDate = today.AddYears( -110 );
      Assert.Equal( new[] { "BirthDate would get the Employee more than 110 years old" }, Errors( contact, "BirthDate" ) );
    }

    // Simulated remote validation: setters only clear, the explicit Validate calls report.
    [Fact]
    public void ContactRemoteValidationSimulationValidatesOnlyOnRequest()
    {
      var contact = new Contact( true );

      contact.FirstName = "Mary Ann";
      Assert.Empty( Errors( contact, "FirstName" ) );

      Assert.False( contact.ValidateFirstName() );
      Assert.Equal( new[] { "FirstName can't contain white space" }, Errors( contact, "FirstName" ) );

      contact.FirstName = "Mary Jo";
      Assert.Empty( Errors( contact, "FirstName" ) );
    }

    // Employees: an all-blank name is an error; a long name with a space carries the error and the warning.
    [Fact]
    public void EmployeeNameCarriesErrorAndWarningTogether()
    {
      var employee = new Employee();

      employee.LastName = "   ";
      Assert.Single( Errors( employee, "LastName" ) );

      employee.LastName = "Van Der Something Longer";
      var errors = Errors( employee, "LastName" );
      Assert.Equal( 2, errors.Count );
      Assert.Contains( "white space", errors[ 0 ] );
      Assert.Contains( "20 characters", errors[ 1 ] );
    }

    // Fixing one of a name's two messages tells the bound view, though a message remains.
    [Fact]
    public void RemovingOneOfTwoMessagesRaisesErrorsChanged()
    {
      var employee = new Employee();
      var contact = new Contact();
      employee.LastName = "Van Der Something Longer";
      contact.FirstName = new string( 'x', 21 );
      contact.FirstName = "";
      var changed = new List<string>();
      employee.ErrorsChanged += ( s, e ) => changed.Add( "Employee." + e.PropertyName );
      contact.ErrorsChanged += ( s, e ) => changed.Add( "Contact." + e.PropertyName );

      employee.LastName = "VanDerSomethingLonger";
      contact.FirstName = new string( 'x', 21 );

      Assert.Single( Errors( employee, "LastName" ) );
      Assert.Single( Errors( contact, "FirstName" ) );
      Assert.Equal( new[] { "Employee.LastName", "Contact.FirstName" }, changed );
    }
  }
}
