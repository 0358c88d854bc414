using System;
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
		/// open.
		/// </summary>
		internal void Write( XmlWriter writer )
		{
			writer.WriteAttributeString( "x", m_x.ToString( ) );
			writer.WriteAttributeString( "y", m_y.ToString( ) );
		}

		/// <summary>
		/// Reads the attributes without the range check, and Convert.ToInt32 throws when an
		/// attribute is not a whole number.
		/// </summary>
		internal void Read( XmlReader reader )
		{
			m_x = Convert.ToInt32( reader.GetAttribute( "x" ) );
			m_y = Convert.ToInt32( reader.GetAttribute( "y" ) );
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
