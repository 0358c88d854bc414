using System;
using System.Globalization;
using System.Xml;

namespace Xceed.Workbooks.NET
{
	/// <summary>
	/// A picture position or size as two non-negative values below a fixed upper limit.
	/// </summary>
	internal class Coordinate
	{
		internal Coordinate( float x, float y )
		{
			this.DistanceMesureUnit = Units.Inch;
			this.X = x;
			this.Y = y;
		}

		internal Coordinate( float x, float y, Units DistanceMesureUnit )
		{
			this.DistanceMesureUnit = DistanceMesureUnit;
			this.X = x;
			this.Y = y;
		}

		float m_x;
		internal float X
		{
			get
			{
				return m_x;
			}
			set
			{
				// Rejects negative values and anything at or above the limit, so the stored value
				// always stays in range.
				if( value >= 0 && value < 2.7273042e+13f )
					m_x = value;
				else
					throw new Exception( "The X of the picture is too big." );
			}
		}

		float m_y;
		internal float Y
		{
			get
			{
				return m_y;
			}
			set
			{
				float max = HelperFunctions.ConvertToMesure( 2.7273042e+13f, this.DistanceMesureUnit );
				if( value >= 0 && value < 2.7273042e+13f )
					m_y = value;
				else
					throw new Exception( "The Y of the picture is too big." );
			}
		}

		internal Units DistanceMesureUnit
		{
			get;
			set;
		}

		/// <summary>
		/// Writes the raw values as the "x" and "y" attributes of the element that is currently
		/// open, as whole EMU with the invariant culture, since the file stores integers (a float's
		/// own ToString gives "1.09728E+07" from 10972800).
		/// </summary>
		internal void Write( XmlWriter writer )
		{
			writer.WriteAttributeString( "x", Math.Round( m_x ).ToString( CultureInfo.InvariantCulture ) );
			writer.WriteAttributeString( "y", Math.Round( m_y ).ToString( CultureInfo.InvariantCulture ) );
		}

		/// <summary>
		/// Reads the attributes without the range check, with the invariant culture as Write uses.
		/// </summary>
		internal void Read( XmlReader reader )
		{
			m_x = Convert.ToSingle( reader.GetAttribute( "x" ), CultureInfo.InvariantCulture );
			m_y = Convert.ToSingle( reader.GetAttribute( "y" ), CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// The clone always uses Inch as its unit and does not copy DistanceMesureUnit.
		/// </summary>
		internal Coordinate Clone( )
		{
			return new Coordinate( this.X, this.Y );
		}
	}
}
