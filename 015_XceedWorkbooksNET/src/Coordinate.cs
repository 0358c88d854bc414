using System;
using System.Globalization;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// This class is the x and y offset of a picture compared to the origin. 
  /// </summary>
  internal class Coordinate
  {
    private float m_x;
    private float m_y;

    //Constructors
    ///<summary>
    ///Initializes a new instance of the <see cref="Coordinate &#160;class"/> class from X, Y.
    ///</summary>
    ///<param name="x">Float X.</param>
    ///<param name="y">Float Y.</param> 
    internal Coordinate( float x, float y )
    {
      DistanceMesureUnit = Units.Inch;
      X = x;
      Y = y;
    }

    ///<summary>
    ///Initializes a new instance of the <see cref="Coordinate &#160;class"/> class from X, Y, and a DistanceMesureUnit.
    ///</summary>
    ///<param name="x">Float X.</param>
    ///<param name="y">Float Y.</param>
    internal Coordinate( float x, float y, Units DistanceMesureUnit )
    {
      this.DistanceMesureUnit = DistanceMesureUnit;
      X = x;
      Y = y;
    }

    internal float X
    {
      get
      {
        return m_x;
      }
      set
      {
        // Only values from 0 up to, but not including, the limit are kept; any other value throws
        // and the previous X is left unchanged.
        if( value >= 0 && value < 27273042329600f )
        {
          m_x = value;
        }
        else
        {
          throw new Exception( "The X of the picture is too big." );
        }
      }
    }

    internal float Y
    {
      get
      {
        return m_y;
      }
      set
      {
        // The converted limit is computed, but the check below compares against the raw constant,
        // as X does.
        float maximumTantum = HelperFunctions.ConvertToMesure( 27273042329600f, this.DistanceMesureUnit );
        if( value >= 0 && value < 27273042329600f )
        {
          m_y = value;
        }
        else
        {
          throw new Exception( "The Y of the picture is too big." );
        }
      }
    }

    internal Units DistanceMesureUnit
    {
      get;
      set;
    }

    internal void Write( XmlWriter writer )
    {
      // Values are written as whole EMU with the invariant culture, as the file stores integers
      // (a float's own ToString gives "1.09728E+07" from 10972800), and Read parses them back the
      // same way.
      writer.WriteAttributeString( "x", Math.Round( m_x ).ToString( CultureInfo.InvariantCulture ) );
      writer.WriteAttributeString( "y", Math.Round( m_y ).ToString( CultureInfo.InvariantCulture ) );
    }

    internal void Read( XmlReader reader )
    {
      // Read writes straight to the fields, so it skips the range checks in the setters.
      m_x = Convert.ToSingle( reader.GetAttribute( "x" ), CultureInfo.InvariantCulture );
      m_y = Convert.ToSingle( reader.GetAttribute( "y" ), CultureInfo.InvariantCulture );
    }

    //Clone Methods

    /// <summary> Create an exact copy of the Coordinate. </summary>
    internal Coordinate Clone()
    {
      // The copy goes through the two-argument constructor, so its unit is always Inch whatever
      // this instance's unit is.
      return new Coordinate( X, Y );
    }
  }
}
