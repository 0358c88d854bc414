using System;
using System.ComponentModel;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// Converts lengths between a chosen unit and hundredths of an inch, the integer unit
  /// UnitValueForm stores. The static methods do the work; an instance only fixes a base unit for
  /// ConvertTo and ConvertFrom.
  /// </summary>
  public sealed class UnitConverter
  {
    private Unit m_baseUnit;

    public UnitConverter( Unit baseUnit )
    {
      m_baseUnit = baseUnit;
    }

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

    public int ConvertTo( double value )
    {
      return UnitConverter.ToHundredthsOfAnInch( value, m_baseUnit );
    }

    public double ConvertFrom( int value )
    {
      return UnitConverter.FromHundredthsOfAnInch( value, m_baseUnit );
    }

    public static int ToHundredthsOfAnInch( double value, Unit sourceUnit )
    {
      // The factors follow from 1 inch = 25.4 mm = 2.54 cm = 16 sixteenths. For example, 5 mm /
      // 0.254 = 19.685, which rounds to 20. Math.Round sends midpoints to the even neighbor, so
      // 2.5 becomes 2.
      switch( sourceUnit )
      {
        case Unit.Millimeters:
          return ( int )Math.Round( value / 0.254D );

        case Unit.Centimeters:
          return ( int )Math.Round( value / 0.0254D );

        case Unit.HundredthsOfAnInch:
          return ( int )Math.Round( value );

        case Unit.SixteenthsOfAnInch:
          return ( int )Math.Round( value * 6.25D );

        case Unit.Inches:
          return ( int )Math.Round( value * 100.0D );

        // Undefined Unit values throw InvalidEnumArgumentException.
        default:
          throw new InvalidEnumArgumentException( "The specified source unit is not valid." );
      }
    }

    public static double FromHundredthsOfAnInch( int value, Unit destinationUnit )
    {
      // No rounding here, so callers get fractions; for example, 20 hundredths give 5.08 mm.
      switch( destinationUnit )
      {
        case Unit.Millimeters:
          return value * 0.254D;

        case Unit.Centimeters:
          return value * 0.0254D;

        case Unit.HundredthsOfAnInch:
          return ( double )value;

        case Unit.SixteenthsOfAnInch:
          return value / 6.25D;

        case Unit.Inches:
          return value / 100.0D;

        default:
          throw new InvalidEnumArgumentException( "The destination unit is not valid." );
      }
    }


  }
}
