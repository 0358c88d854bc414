using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;

namespace Xceed.Wpf.DataGrid.FilterCriteria
{
  // A condition on one item property's values (DataGridItemPropertyBase.FilterCriterion): IsMatch tests a value,
  // ToExpression gives it back in FilterParser's syntax.
  public abstract class FilterCriterion : DependencyObject
  {
    public abstract bool IsMatch( object value );

    public abstract string ToExpression( CultureInfo culture );

    // Raised when the criterion changes (its Value), so that the view filtering on it refreshes.
    public event EventHandler CriterionChanged;

    protected void RaiseCriterionChanged()
    {
      var handler = this.CriterionChanged;
      if( handler != null )
        handler( this, EventArgs.Empty );
    }

    public static bool TryParse( string expression, Type targetType, CultureInfo culture, out FilterCriterion criterion )
    {
      // FilterParser returns null for an expression it can't read, and that is the only failure
      // signal here.
      criterion = FilterParser.TryParse( expression, targetType, culture );
      return criterion != null;
    }

    public override string ToString()
    {
      // Uses the current culture; for an expression meant to be read back under another culture,
      // call ToExpression with that culture.
      return this.ToExpression( CultureInfo.CurrentCulture );
    }

    // A value as the parser reads it back: quoted when it holds a space, a quote, a parenthesis, a wildcard,
    // starts with an operator or is a keyword; quotes inside are doubled.
    internal static string FormatValue( object value, CultureInfo culture )
    {
      // Null and the empty marker are both written as two quotes with nothing inside.
      if( value == null || value is EmptyCriterionObject )
        return "\"\"";

      string text;
      var formattable = value as IFormattable;
      if( formattable != null )
        text = formattable.ToString( null, culture );
      else
        text = TypeDescriptor.GetConverter( value.GetType() ).ConvertToString( null, culture, value );

      // Length is tested first, so text[0] is never read on an empty string. New York becomes "New
      // York", >5 becomes ">5", and a"b becomes "a""b".
      bool quote = ( text.Length == 0 ) || ( text.IndexOfAny( new[] { ' ', '"', '(', ')', '*', '\t' } ) >= 0 )
        || ( "<>=".IndexOf( text[ 0 ] ) >= 0 ) || ( text == FilterParser.AndKeyword ) || ( text == FilterParser.OrKeyword );

      return quote ? "\"" + text.Replace( "\"", "\"\"" ) + "\"" : text;
    }

    // -1, 0 or 1; null when the two can't be compared. Strings compare without case, other values after
    // conversion to the criterion value's type.
    internal static int? Compare( object value, object criterionValue )
    {
      // A null result compares unequal to 0 and fails <, >, <= and >=. Values that can't be
      // compared therefore match only DifferentThanFilterCriterion.
      if( value == null || value == DBNull.Value || criterionValue == null || criterionValue is EmptyCriterionObject )
        return null;

      var text = criterionValue as string;
      // A string criterion compares as text: the value 12 against "9" gives -1, since "1" sorts
      // before "9".
      if( text != null )
        return Math.Sign( string.Compare( Convert.ToString( value, CultureInfo.CurrentCulture ), text, StringComparison.CurrentCultureIgnoreCase ) );

      object converted = value;
      if( value.GetType() != criterionValue.GetType() )
      {
        try
        {
          // A value of another type is first converted to the criterion value's type. The string
          // "7" against the int 5 becomes 7 and gives 1; "x" against 5 gives null.
          converted = Convert.ChangeType( value, criterionValue.GetType(), CultureInfo.CurrentCulture );
        }
        catch( Exception exception ) when( exception is InvalidCastException || exception is FormatException || exception is OverflowException )
        {
          return null;
        }
      }

      var comparable = converted as IComparable;
      if( comparable == null )
        return object.Equals( converted, criterionValue ) ? 0 : ( int? )null;

      return Math.Sign( comparable.CompareTo( criterionValue ) );
    }
  }

  // The opposite of another criterion (a value matches when the other does not; with none, every value matches).
  // The parser has no negation, so the expression is only written.
  public class NotFilterCriterion : FilterCriterion
  {
    public static readonly DependencyProperty FilterCriterionProperty = DependencyProperty.Register( "FilterCriterion", typeof( FilterCriterion ),
      typeof( NotFilterCriterion ), new PropertyMetadata( null, OnFilterCriterionChanged ) );

    public FilterCriterion FilterCriterion
    {
      get { return ( FilterCriterion )GetValue( FilterCriterionProperty ); }
      set { SetValue( FilterCriterionProperty, value ); }
    }

    public override bool IsMatch( object value )
    {
      return ( this.FilterCriterion == null ) || !this.FilterCriterion.IsMatch( value );
    }

    public override string ToExpression( CultureInfo culture )
    {
      // With no inner criterion the text is NOT () with nothing inside.
      return "NOT (" + ( ( this.FilterCriterion != null ) ? this.FilterCriterion.ToExpression( culture ) : string.Empty ) + ")";
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var criterion = ( NotFilterCriterion )sender;
      // The handler moves from the old inner criterion to the new one, so only the current one's
      // changes propagate. Swapping criteria raises a change itself.
      if( e.OldValue != null )
        ( ( FilterCriterion )e.OldValue ).CriterionChanged -= criterion.OnInnerCriterionChanged;

      if( e.NewValue != null )
        ( ( FilterCriterion )e.NewValue ).CriterionChanged += criterion.OnInnerCriterionChanged;

      criterion.RaiseCriterionChanged();
    }

    private void OnInnerCriterionChanged( object sender, EventArgs e )
    {
      this.RaiseCriterionChanged();
    }
  }

  // A criterion on one Value.
  public abstract class RelationalFilterCriterion : FilterCriterion
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( object ),
      typeof( RelationalFilterCriterion ), new PropertyMetadata( null, OnValueChanged ) );

    protected RelationalFilterCriterion()
    {
    }

    protected RelationalFilterCriterion( object value )
    {
      // Goes through the dependency property, so OnValueChanged raises CriterionChanged even here,
      // before anyone can subscribe.
      this.Value = value;
    }

    public object Value
    {
      get { return GetValue( ValueProperty ); }
      set { SetValue( ValueProperty, value ); }
    }

    // The operator written before the value ("<", ">=", ...).
    internal abstract string Operator { get; }

    public override string ToExpression( CultureInfo culture )
    {
      return this.Operator + FormatValue( this.Value, culture );
    }

    private static void OnValueChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( RelationalFilterCriterion )sender ).RaiseCriterionChanged();
    }
  }

  public class EqualToFilterCriterion : RelationalFilterCriterion
  {
    public EqualToFilterCriterion() { }
    public EqualToFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return "="; } }

    public override bool IsMatch( object value )
    {
      // A null Value matches only null and DBNull, which Compare alone would never report as
      // equal.
      if( this.Value == null )
        return value == null || value == DBNull.Value;

      return Compare( value, this.Value ) == 0;
    }
  }

  public class DifferentThanFilterCriterion : RelationalFilterCriterion
  {
    public DifferentThanFilterCriterion() { }
    public DifferentThanFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return "<>"; } }

    public override bool IsMatch( object value )
    {
      // A null Value matches every value that is neither null nor DBNull.
      if( this.Value == null )
        return value != null && value != DBNull.Value;

      return Compare( value, this.Value ) != 0;
    }
  }

  public class GreaterThanFilterCriterion : RelationalFilterCriterion
  {
    public GreaterThanFilterCriterion() { }
    public GreaterThanFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return ">"; } }
    /// <summary>
    /// The ordering criteria never match a null value or a null Value, since Compare gives null
    /// then.
    /// </summary>
    public override bool IsMatch( object value ) { return Compare( value, this.Value ) > 0; }
  }

  public class GreaterThanOrEqualToFilterCriterion : RelationalFilterCriterion
  {
    public GreaterThanOrEqualToFilterCriterion() { }
    public GreaterThanOrEqualToFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return ">="; } }
    public override bool IsMatch( object value ) { return Compare( value, this.Value ) >= 0; }
  }

  public class LessThanFilterCriterion : RelationalFilterCriterion
  {
    public LessThanFilterCriterion() { }
    public LessThanFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return "<"; } }
    public override bool IsMatch( object value ) { return Compare( value, this.Value ) < 0; }
  }

  public class LessThanOrEqualToFilterCriterion : RelationalFilterCriterion
  {
    public LessThanOrEqualToFilterCriterion() { }
    public LessThanOrEqualToFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return "<="; } }
    public override bool IsMatch( object value ) { return Compare( value, this.Value ) <= 0; }
  }

  // Text criteria: written with * where the rest of the text may stand ("*abc*", "abc*", "*abc"); case is ignored.
  public abstract class TextFilterCriterion : RelationalFilterCriterion
  {
    protected TextFilterCriterion() { }
    protected TextFilterCriterion( object value ) : base( value ) { }
    internal override string Operator { get { return string.Empty; } }

    public override bool IsMatch( object value )
    {
      // Null values, a null Value and the empty marker never match, whatever the text test says.
      if( value == null || value == DBNull.Value || this.Value == null || this.Value is EmptyCriterionObject )
        return false;

      return this.IsMatch( Convert.ToString( value, CultureInfo.CurrentCulture ), Convert.ToString( this.Value, CultureInfo.CurrentCulture ) );
    }

    internal abstract bool IsMatch( string text, string part );
  }

  public class ContainsFilterCriterion : TextFilterCriterion
  {
    public ContainsFilterCriterion() { }
    public ContainsFilterCriterion( object value ) : base( value ) { }

    internal override bool IsMatch( string text, string part )
    {
      // An empty part is found at index 0, so an empty string Value matches every non-null value;
      // StartsWith and EndsWith behave the same way.
      return CultureInfo.CurrentCulture.CompareInfo.IndexOf( text, part, CompareOptions.IgnoreCase ) >= 0;
    }

    /// <summary>
    /// Quoting comes from FormatValue, so a value holding a space is written as *"a b"*.
    /// </summary>
    public override string ToExpression( CultureInfo culture ) { return "*" + FormatValue( this.Value, culture ) + "*"; }
  }

  public class StartsWithFilterCriterion : TextFilterCriterion
  {
    public StartsWithFilterCriterion() { }
    public StartsWithFilterCriterion( object value ) : base( value ) { }

    internal override bool IsMatch( string text, string part )
    {
      return text.StartsWith( part, StringComparison.CurrentCultureIgnoreCase );
    }

    public override string ToExpression( CultureInfo culture ) { return FormatValue( this.Value, culture ) + "*"; }
  }

  public class EndsWithFilterCriterion : TextFilterCriterion
  {
    public EndsWithFilterCriterion() { }
    public EndsWithFilterCriterion( object value ) : base( value ) { }

    internal override bool IsMatch( string text, string part )
    {
      return text.EndsWith( part, StringComparison.CurrentCultureIgnoreCase );
    }

    public override string ToExpression( CultureInfo culture ) { return "*" + FormatValue( this.Value, culture ); }
  }

  // Two criteria joined.
  public abstract class LogicalFilterCriterion : FilterCriterion
  {
    protected LogicalFilterCriterion( FilterCriterion firstFilterCriterion, FilterCriterion secondFilterCriterion )
    {
      // Both sides are required, since IsMatch and ToExpression call them without null checks.
      if( firstFilterCriterion == null )
        throw new ArgumentNullException( "firstFilterCriterion" );

      if( secondFilterCriterion == null )
        throw new ArgumentNullException( "secondFilterCriterion" );

      this.FirstFilterCriterion = firstFilterCriterion;
      this.SecondFilterCriterion = secondFilterCriterion;
      // A change in either side is raised as a change of the whole criterion.
      firstFilterCriterion.CriterionChanged += ( s, e ) => this.RaiseCriterionChanged();
      secondFilterCriterion.CriterionChanged += ( s, e ) => this.RaiseCriterionChanged();
    }

    public FilterCriterion FirstFilterCriterion { get; private set; }

    public FilterCriterion SecondFilterCriterion { get; private set; }

    internal abstract string Keyword { get; }

    // An OR inside an AND is parenthesized, since AND binds first.
    public override string ToExpression( CultureInfo culture )
    {
      return this.Operand( this.FirstFilterCriterion, culture ) + " " + this.Keyword + " " + this.Operand( this.SecondFilterCriterion, culture );
    }

    private string Operand( FilterCriterion criterion, CultureInfo culture )
    {
      string expression = criterion.ToExpression( culture );
      // Only an Or operand of an And is parenthesized; an And inside an Or, or an Or inside an Or,
      // is written bare.
      return ( this is AndFilterCriterion && criterion is OrFilterCriterion ) ? "(" + expression + ")" : expression;
    }
  }

  public class AndFilterCriterion : LogicalFilterCriterion
  {
    public AndFilterCriterion( FilterCriterion firstFilterCriterion, FilterCriterion secondFilterCriterion )
      : base( firstFilterCriterion, secondFilterCriterion )
    {
    }

    internal override string Keyword { get { return FilterParser.AndKeyword; } }

    public override bool IsMatch( object value )
    {
      return this.FirstFilterCriterion.IsMatch( value ) && this.SecondFilterCriterion.IsMatch( value );
    }
  }

  public class OrFilterCriterion : LogicalFilterCriterion
  {
    public OrFilterCriterion( FilterCriterion firstFilterCriterion, FilterCriterion secondFilterCriterion )
      : base( firstFilterCriterion, secondFilterCriterion )
    {
    }

    internal override string Keyword { get { return FilterParser.OrKeyword; } }

    public override bool IsMatch( object value )
    {
      return this.FirstFilterCriterion.IsMatch( value ) || this.SecondFilterCriterion.IsMatch( value );
    }
  }

  // The value of a criterion that matches nothing (FilterCell's text that matched no distinct value).
  public sealed class EmptyCriterionObject
  {
    /// <summary>
    /// Returns an empty string, so the marker shows as a blank value wherever it is turned into
    /// text.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }
  }
}
