/*
 * Converts lengths between a set of units and hundredths of an inch, which are stored as int. An
 * instance fixes one base unit for both directions, and the static methods take the unit
 * explicitly. Rounding to int makes round trips lossy: 1 mm gives 4 hundredths, which gives back
 * 1.016 mm.
 */
using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting
{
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

      /// <summary>
      /// Delegates to the static method with the current base unit, so changing BaseUnit affects
      /// later calls.
      /// </summary>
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
         switch( sourceUnit )
         {
            case Unit.Millimeters :
            {
               // 25.4 mm / 0.254 = 100 hundredths. Math.Round rounds halves to even, so 2.5 gives
               // 2.
               return ( int )Math.Round( value / 0.254 );
            }
            case Unit.Centimeters :
            {
               return ( int )Math.Round( value / 0.0254 );
            }
            case Unit.HundredthsOfAnInch :
            {
               return ( int )Math.Round( value );
            }
            case Unit.SixteenthsOfAnInch :
            {
               // Since 16 sixteenths equal 100 hundredths, 3 sixteenths × 6.25 = 18.75, which
               // rounds to 19.
               return ( int )Math.Round( value * 6.25 );
            }
            case Unit.Inches :
            {
               return ( int )Math.Round( value * 100 );
            }
         }

         // Reached only for a Unit value that none of the cases handles.
         throw new InvalidEnumArgumentException( "The specified source unit is not valid." );
      }

      public static double FromHundredthsOfAnInch( int value, Unit destinationUnit )
      {
         switch( destinationUnit )
         {
            case Unit.Millimeters :
            {
               return value * 0.254;
            }
            case Unit.Centimeters :
            {
               return value * 0.0254;
            }
            case Unit.HundredthsOfAnInch :
            {
               return value;
            }
            case Unit.SixteenthsOfAnInch :
            {
               // Inverse of the sixteenths case: 100 hundredths / 6.25 = 16 sixteenths. Unlike
               // ToHundredthsOfAnInch, no rounding is applied.
               return value / 6.25;
            }
            case Unit.Inches :
            {
               return value / 100.0;
            }
         }

         throw new InvalidEnumArgumentException( "The destination unit is not valid." );
      }
   }
}
