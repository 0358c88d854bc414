/*
 * Builds a sample row from an integer key. Date is today plus the key in seconds, Hex is the key
 * in uppercase hexadecimal, and Even is derived from the key.
 */
using System;

namespace Xceed.Wpf.DataGrid.Samples.DataVirtualization
{
  public class BusinessObject
  {
    public BusinessObject( int primaryKey )
    {
      PK = primaryKey;
      Date = DateTime.Today.Add( new TimeSpan( 0, 0, 0, primaryKey, 0 ) );

      int remainder;
      var value = primaryKey;
      var builder = new System.Text.StringBuilder();
      // Letters are appended least significant first, so 0 gives A, 26 gives AA and 27 gives BA; a
      // negative key leaves Code empty.
      while( value >= 0 )
      {
        value = Math.DivRem( value, 26, out remainder );
        builder.Insert( builder.Length, ( System.Char )( 65 + remainder ) );
        value--;
      }
      Code = builder.ToString();

      Hex = String.Format( "{0:X}", primaryKey );
    }

    public int PK { get; private set; }
    public Boolean Even { get { return PK % 2 == 0; } }
    public DateTime Date { get; private set; }
    public String Code { get; private set; }
    public String Hex { get; private set; }
  }
}
