namespace Xceed.Editors
{
  using System;
  using System.Globalization;
  using System.Text;

  internal struct BigDouble
    {
    public static readonly BigDouble Zero = new BigDouble( decimal.Zero, 0 );

    public static BigDouble operator + ( BigDouble a, BigDouble b )
    {
      // operation insignificant, we return the one with the biggest exponent ( biggest significant if same exponent )
      if( !IsOperationSignificant( a, b ) )
      {
        if( a > b )
          return a;
        else
          return b;
      }

      // we rectify the one with the smallest exponent to the biggest exponent's one.
      if( a.Exponent != b.Exponent )
      {
        // After this step both exponents are equal, so the result below can take a.Exponent.
        if( a > b )
          b.Rectify( a.Exponent );
        else
          a.Rectify( b.Exponent );
      }

      BigDouble result = new BigDouble( ( a.Significant + b.Significant ), a.Exponent );
      result.Rectify();

      return result;
    }

    public static BigDouble operator - ( BigDouble a, BigDouble b )
    {
      // operation insignificant, we return the one with the biggest exponent ( biggest significant if same exponent )
      if( !IsOperationSignificant( a, b ) )
      {
        if( a > b )
          return a;
        else
          return new BigDouble( -b.Significant, b.Exponent );
      }

      //we rectify the one with the smallest exponent to the biggest exponent's one.
      if( a.Exponent != b.Exponent )
      {
        if( a > b )
          b.Rectify( a.Exponent );
        else
          a.Rectify( b.Exponent );
      }

      BigDouble result = new BigDouble( ( a.Significant - b.Significant ), a.Exponent );
      result.Rectify();

      return result;
    }

    /// <summary>
    /// Both significants lie in [1, 10), so the product is below 100 and Rectify shifts at most
    /// once.
    /// </summary>
    public static BigDouble operator * ( BigDouble a, BigDouble b )
    {
      BigDouble result = new BigDouble( ( a.Significant * b.Significant ), ( a.Exponent + b.Exponent ) );// use of addition as of multiplication properties.
      result.Rectify();

      return result;
    }

    public static BigDouble operator / ( BigDouble a, BigDouble b )
    {
      // A zero divisor significant makes the decimal division throw.
      BigDouble result = new BigDouble( ( a.Significant / b.Significant ), ( a.Exponent - b.Exponent ) );// use of subtraction as of division properties.
      result.Rectify();

      return result;
    }

    /// <summary>
    /// Ordering compares only Exponent; Significant and sign are not consulted.
    /// </summary>
    public static bool operator > ( BigDouble a, BigDouble b )
    {
      if( a.Exponent > b.Exponent )
        return true;

      return false;
    }

    public static bool operator >= ( BigDouble a, BigDouble b )
    {
      if( a.Exponent >= b.Exponent )
        return true;

      return false;
    }

    public static bool operator < ( BigDouble a, BigDouble b )
    {
      if( a.Exponent < b.Exponent )
        return true;

      return false;
    }

    public static bool operator <= ( BigDouble a, BigDouble b )
    {
      if( a.Exponent <= b.Exponent )
        return true;

      return false;
    }

    public static bool operator == ( BigDouble a, BigDouble b )
    {
      if( ( a.Exponent == b.Exponent ) && ( a.Significant == b.Significant ) )
        return true;

      return false;
    }

    public static bool operator != ( BigDouble a, BigDouble b )
    {
      if( a == b )
        return false;

      return true;
    }

    /// <summary>
    /// A gap of 28 keeps 10^gap within decimal range for Rectify( int ); beyond it the smaller
    /// operand would vanish anyway.
    /// </summary>
    private static bool IsOperationSignificant( BigDouble a, BigDouble b )
    {
      //operation is significant if exponents are distant by 28 or less.
      if( Math.Abs( a.Exponent - b.Exponent ) <= 28 )
        return true;
      else
        return false;
    }

    public BigDouble( decimal significant, int exponent )
    {
      m_significant = significant;
      m_exponent = exponent;
      Rectify();
    }

    /// <summary>
    /// Copies the fields without Rectify, so the copy keeps the template's exact form.
    /// </summary>
    public BigDouble( BigDouble template )
    {
      m_significant = template.Significant;
      m_exponent = template.Exponent;
    }

    public override bool Equals( object obj )
    {
      try
      {
        // A null or non-BigDouble argument makes the cast throw, which yields false.
        return ( this == ( BigDouble )obj );
      }
      catch
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      // Equal values have equal fields, so they always hash the same.
      return ( this.Significant.GetHashCode() & this.Exponent.GetHashCode() );
    }

    public static BigDouble Parse( string s )
    {
      return BigDouble.Parse( s, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat );
    }

    public static BigDouble Parse( string s, IFormatProvider provider )
    {
      return BigDouble.Parse( s, NumberStyles.Any, provider );
    }

    public static BigDouble Parse( string s, NumberStyles style )
    {
      return BigDouble.Parse( s, style, CultureInfo.CurrentCulture.NumberFormat );
    }

    public static BigDouble Parse( string s, NumberStyles style, IFormatProvider provider )
    {
      NumberFormatInfo nfi = ( NumberFormatInfo )provider.GetFormat( typeof( NumberFormatInfo ) );

      string specialNumberNoExp = string.Empty;
      string specialNumberExp = string.Empty;
      int exponent = 0;

      s = s.Trim();
      s = s.Replace( nfi.NumberGroupSeparator, string.Empty );

      //  --------Removing the specialNumber's decimal separator
      //find the specialNumber decimal separator.
      int decPos = s.LastIndexOf( nfi.NumberDecimalSeparator );

      // if there is another decimal separator, throw an exception ( i.e.: '0,0,0,0,0,0,0,0E-,.-5' )
      if( s.IndexOf( nfi.NumberDecimalSeparator ) != decPos )
        throw new FormatException( "Input string was not in a correct format." );

      // remove decimal separator if there is one
      if( decPos != -1 )
        s = s.Remove( decPos, nfi.NumberDecimalSeparator.Length );

      //  --------Separation of the exponent and the specialNumber value
      // find the separation
      int expPos = s.ToUpper().LastIndexOf( BigDouble.ExponentSymbol.ToUpper() );

      //if there is another exponent symbole, fire an exception ( i.e.: '0,0,0,0,0,0,0,0E-,.-5' )
      if( s.ToUpper().IndexOf( BigDouble.ExponentSymbol.ToUpper() ) != expPos )
        throw new FormatException( "Input string was not in a correct format." );

      //if an exponent symbole was found, separation
      if( expPos != -1 )
      {
        // Both positions are measured after the decimal separator was removed.
        if( expPos < decPos ) // if exponent before decimal symbole ( i.e.: "1E7,7").
        {
          throw new FormatException( "Input string was not in a correct format." );
        }

        specialNumberNoExp = s.Substring( 0, expPos );
        // Skipping one character relies on ExponentSymbol being one character long.
        specialNumberExp = s.Substring( expPos + 1 );
      }
      else
        specialNumberNoExp = s; // no exponent in number

      //  --------Sign Management of the specialNumber number
      // if it is ended by the positive sign string, we remove the string and insert it at the beginning of the string.
      if( specialNumberNoExp.EndsWith( nfi.PositiveSign ) )
      {
        specialNumberNoExp = specialNumberNoExp.Remove( specialNumberNoExp.Length - nfi.PositiveSign.Length, nfi.PositiveSign.Length );
        specialNumberNoExp = specialNumberNoExp.Insert( 0, nfi.PositiveSign );
        if( decPos != -1 )
          decPos += nfi.PositiveSign.Length;
      }
      // if it is ended by the negative sign string, we remove the string and insert it at the beginning of the string.
      else if( specialNumberNoExp.EndsWith( nfi.NegativeSign ) )
      {
        specialNumberNoExp = specialNumberNoExp.Remove( specialNumberNoExp.Length - nfi.NegativeSign.Length, nfi.NegativeSign.Length );
        specialNumberNoExp = specialNumberNoExp.Insert( 0, nfi.NegativeSign );
        if( decPos != -1 )
          decPos += nfi.NegativeSign.Length;
      }


      //  --------Parsing of the number with the good exponent.
      // parse the string but we detect the firt "0" because decimal type exception if specialNumber "0.000..number".
      int nonZero = -1;

      for( int i = 0; i < specialNumberNoExp.Length; i++ )
      {
        char ch = specialNumberNoExp[ i ];

        if( ( ch >= '0' ) && ( ch <= '9' ) )
        {
          nonZero = i + 1;

          if( ch != '0' )
            break;
        }
      }

      //no digit, exception.
      if( nonZero == -1 )
        throw new FormatException( "Input string was not in a correct format." );

      if( specialNumberExp != string.Empty )
        exponent = int.Parse( specialNumberExp );

      //  ---Updating the exponent value.
      if( decPos != -1 )
        exponent += ( decPos - nonZero );
      else
        exponent += ( specialNumberNoExp.Length - nonZero );

      //  ---Inserting decimal sepaator after the first "0".
      specialNumberNoExp = specialNumberNoExp.Insert( nonZero, nfi.NumberDecimalSeparator );

      //  ---parsing.
      decimal mantissa = decimal.Parse( specialNumberNoExp, style, provider );


      //  --------Return
      BigDouble result = new BigDouble( mantissa, exponent );
      result.Rectify();

      return result;
    }

    public string ToString( IFormatProvider provider )
    {
      string result = string.Empty;

      // Below 28 the value fits in a decimal, so it is written in plain form: Significant /
      // 10^-Exponent, e.g. 1.5 with exponent 2 is 1.5 / 0.01 = 150.
      if( Math.Abs( Exponent ) < 28 )
      {
        decimal Divisor = new decimal( Math.Pow( 10, -Exponent ) );
        decimal Quotient = Significant / Divisor;

        result = Quotient.ToString( "###########################0.############################", provider );
      }
      else
      {
        NumberFormatInfo nfi = ( NumberFormatInfo )provider.GetFormat( typeof( NumberFormatInfo ) );

        string separator = System.String.Empty;
        
        result = Significant.ToString( nfi );
        result = result.TrimEnd( new char[] { '0' } );

        if( result.EndsWith( nfi.NumberDecimalSeparator ) )
          result = result.Remove( result.Length - 1, 1 );

        // Positive exponents get the culture's positive sign written out, e.g. "E+35"; negative
        // ones already carry "-".
        if( Exponent > 0 )
          separator = ExponentSymbol + Exponent.ToString( nfi.PositiveSign + "#" );
        else
          separator = ExponentSymbol + Exponent.ToString( nfi );

        result += separator;

      }

      return result;
    }

    public override string ToString()
    {
      return this.ToString( CultureInfo.CurrentCulture.NumberFormat );
    }

    public string ToCompleteString()
    {
      return this.ToCompleteString( CultureInfo.CurrentCulture.NumberFormat );
    }

    public string ToCompleteString( IFormatProvider provider )
    {
      if( this == BigDouble.Zero )
        return "0";

      int exp = Exponent;
      if( exp == 0 )
        return this.Significant.ToString( provider );

      // The digits below are placed for a positive value; a negative one gets its sign in front.
      if( this.Significant < 0 )
        return NumberFormatInfo.GetInstance( provider ).NegativeSign + new BigDouble( -this.Significant, exp ).ToCompleteString( provider );

      string str = Significant.ToString( provider );
      string dec = NumberFormatInfo.GetInstance( provider ).NumberDecimalSeparator;

      StringBuilder result = new StringBuilder( str, str.Length );

      if( str.IndexOf( dec ) != -1 )
        result.Remove( str.IndexOf( dec ), dec.Length );

      // A positive exponent needs exp + 1 integer digits: 1.23 with exponent 4 gives "123" padded
      // to "12300"; 1.2345 with exponent 2 gives "123.45".
      if( exp > 0 )
      {
        int actualDecimalIndex = result.Length;
        int theoricDecimalIndex = ( exp + 1 );

        if( actualDecimalIndex == theoricDecimalIndex )
          return result.ToString();

        if( actualDecimalIndex < theoricDecimalIndex )
        {
          result.Append( '0', ( theoricDecimalIndex - actualDecimalIndex ) );
          return result.ToString();
        }

        result.Insert( theoricDecimalIndex, dec );
        return result.ToString();
      }

      // A negative exponent prepends |exp| zeros and a separator: 1.5 with exponent -2 gives "15",
      // "0015", then "0.015".
      result.Insert( 0, "0", Math.Abs( exp ) );
      result.Insert( 1, dec );

      return result.ToString();
    }

    /// <summary>
    /// Aligns this value to a larger exponent by dividing the significant, e.g. 5 with exponent 1
    /// aligned to 3 becomes 0.05 with exponent 3. Callers keep the gap at 28 or less so the power
    /// of ten still fits in decimal.
    /// </summary>
    private void Rectify( int targetExponent )
    {
      decimal divisor = new decimal( Math.Pow( 10, ( targetExponent - this.Exponent ) ) );

      this.Significant /= divisor;
      this.Exponent = targetExponent;
    }

    /// <summary>
    /// Normalizes to 1 &lt;= |Significant| &lt; 10 by shifting one power of ten at a time, e.g.
    /// 0.05 with exponent 3 becomes 5 with exponent 1. Zero always gets exponent 0, so every zero
    /// built by the main constructor compares equal to Zero.
    /// </summary>
    private void Rectify()
    {
      if( this.Significant != decimal.Zero )
      {
        decimal abs = Math.Abs( this.Significant );

        while( ( abs >= 10 ) || ( abs < 1 ) )
        {
          if( abs >= 10 )
          {
            this.Significant /= 10;
            this.Exponent++;
          }
          else if( abs < 1 )
          {
            this.Significant *= 10;
            this.Exponent--;
          }

          abs = Math.Abs( this.Significant );
        }
      }
      else
        this.Exponent = 0;
    }

    private const string ExponentSymbol = "E";

    private int m_exponent;
    public int Exponent
    {
      get
      {
        return this.m_exponent;
      }
      set
      {
        this.m_exponent = value;
      }
    }

    private decimal m_significant;
    public decimal Significant
    {
      get
      {
        return this.m_significant;
      }
      set
      {
        this.m_significant = value;
      }
    }
  }
}
