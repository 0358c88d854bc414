/*
 * Converts lengths between a chosen unit and integer hundredths of an inch. The static methods
 * hold the conversion factors. An instance only remembers a base unit and forwards ConvertTo and
 * ConvertFrom to them, so BaseUnit can change between calls. Converting into hundredths rounds to
 * an int, so a round trip can drift.
 */
using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting
{
  public sealed class UnitConverter
  {
    #region Declarations

    private Unit m_baseUnit;
    #endregion Declarations

    #region Constructors
    public UnitConverter( Unit baseUnit )
    {
      m_baseUnit = baseUnit;
    }
    #endregion Constructors

    #region Public Properties

    public Unit BaseUnit
    {
      get
      {
        return m_baseUnit;
      }
      set
      {
        m_baseUnit = value;
      }
    }
    #endregion Public Properties

    #region Public Functions

    public int ConvertTo( double value )
    {
      return UnitConverter.ToHundredthsOfAnInch( value, m_baseUnit );
    }

    public double ConvertFrom( int value )
    {
      return UnitConverter.FromHundredthsOfAnInch( value, m_baseUnit );
    }
    #endregion Public Functions

    #region Static Functions

    public static int ToHundredthsOfAnInch( double value, Unit sourceUnit )
    {
      switch( sourceUnit )
      {
      case Unit.Millimeters:
        // One millimeter is 100/25.4 hundredths; for example, 10 mm gives 39.37, which rounds to
        // 39, and 39 converts back to 9.906 mm.
        return ( int ) Math.Round( ( double ) ( value / 0.254 ) );
      case Unit.Centimeters:
        return ( int ) Math.Round( ( double ) ( value / 0.0254 ) );
      case Unit.HundredthsOfAnInch:
        return ( int ) Math.Round( ( double ) value );
      case Unit.SixteenthsOfAnInch:
        // One sixteenth is 6.25 hundredths. Math.Round rounds midpoints to even by default, so 2
        // sixteenths gives 12.5, which rounds to 12.
        return ( int ) Math.Round( ( double ) ( value * 6.25 ) );
      case Unit.Inches:
        return ( int ) Math.Round( ( double ) ( value * 100 ) );
      }

      // Reached by any Unit value without a case, including casts of undefined numbers.
      throw new InvalidEnumArgumentException( "The specified source unit is not valid." );
    }

    public static double FromHundredthsOfAnInch( int value, Unit destinationUnit )
    {
      switch( destinationUnit )
      {
      case Unit.Millimeters:
        return ( double ) ( value * 0.254 );
      case Unit.Centimeters:
        return ( double ) ( value * 0.0254 );
      case Unit.HundredthsOfAnInch:
        return ( double ) value;
      case Unit.SixteenthsOfAnInch:
        return ( double ) ( value / 6.25 );
      case Unit.Inches:
        return ( double ) ( value / 100d );
      }

      throw new InvalidEnumArgumentException( "The destination unit is not valid." );
    }
    #endregion Static Functions
  }
}
