/*
 * Holds a drawing's cell anchor: a row id and a column id, each rejected when negative, plus an
 * offset inside that cell along each axis. Offsets are stored as given and converted to
 * DistanceMesureUnit only when read through ColumnOffSet and RowOffSet, while Write, Read and
 * Clone work on the stored values. Write emits col, colOff, row and rowOff elements in the xdr
 * namespace inside whatever element the caller has opened. Read consumes those elements until it
 * reaches the closing from or to element.
 */
using System;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
	internal class DrawingPosition
	{
		internal DrawingPosition( int rowId, int columnId )
		{
			this.ColumnId = columnId;
			this.RowId = rowId;
			this.ColumnOffSet = 0F;
			this.RowOffSet = 0F;
			this.DistanceMesureUnit = Units.Inch;
		}

		/// <summary>
		/// The address is parsed by CellAddressObject.Create, and the constructor throws when that
		/// returns null; both offsets start at zero.
		/// </summary>
		internal DrawingPosition( string cellAddress )
		{
			CellAddressObject cellAddressObject = CellAddressObject.Create( cellAddress );
			if( cellAddressObject == null )
				throw new Exception( "The cell address you gave is invalid." );
			this.ColumnId = cellAddressObject.ColumnId;
			this.RowId = cellAddressObject.RowId;
			this.ColumnOffSet = 0F;
			this.RowOffSet = 0F;
			this.DistanceMesureUnit = Units.Inch;
		}

		/// <summary>
		/// Ids and offsets keep their field defaults of zero; Clone fills them through an object
		/// initializer.
		/// </summary>
		internal DrawingPosition()
		{
			this.DistanceMesureUnit = Units.Inch;
		}

		float m_rowOffSet;
		float m_colOffSet;
		int m_rowId;
		int m_columnId;

		internal int RowId
		{
			get
			{
				return m_rowId;
			}
			set
			{
				if( value >= 0 )
					m_rowId = value;
				else
					throw new Exception( "Value cannot be negative." );
			}
		}
		internal int ColumnId
		{
			get
			{
				return m_columnId;
			}
			set
			{
				if( value >= 0 )
					m_columnId = value;
				else
					throw new Exception( "Value cannot be negative." );
			}
		}
		/// <summary>
		/// The getter passes the stored value through HelperFunctions.ConvertToMesure with
		/// DistanceMesureUnit, but the setter stores its input unconverted, so a read returns the
		/// converted form of what was set.
		/// </summary>
		internal float ColumnOffSet
		{
			get
			{
				// NOTE: Inch is the default unit of measure for distances.
				return HelperFunctions.ConvertToMesure( m_colOffSet, this.DistanceMesureUnit );
			}
			set
			{
				m_colOffSet = value;
			}
		}
		internal float RowOffSet
		{
			get
			{
				// NOTE: Inch is the default unit of measure for distances.
				return HelperFunctions.ConvertToMesure( m_rowOffSet, this.DistanceMesureUnit );
			}
			set
			{
				m_rowOffSet = value;
			}
		}
		internal Units DistanceMesureUnit
		{
			get;
			set;
		}

		/// <summary>
		/// Offsets are rounded to whole numbers before writing, and the element order is col,
		/// colOff, row, rowOff.
		/// </summary>
		internal void Write( XmlWriter xmlWriter )
		{
			xmlWriter.WriteStartElement( "col", Workbook.xdr.NamespaceName );
			xmlWriter.WriteString( this.ColumnId.ToString( ) );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "colOff", Workbook.xdr.NamespaceName );
			xmlWriter.WriteString( Math.Round( m_colOffSet ).ToString( ) );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "row", Workbook.xdr.NamespaceName );
			xmlWriter.WriteString( this.RowId.ToString( ) );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "rowOff", Workbook.xdr.NamespaceName );
			xmlWriter.WriteString( Math.Round( m_rowOffSet ).ToString( ) );
			xmlWriter.WriteEndElement( );
		}

		/// <summary>
		/// Each node's local name is matched, and a matching element's text is parsed as an Int32
		/// and set through the properties, so a negative id throws. The loop ends at the end tag of
		/// from or to, so the reader must be inside such an element, or it reads on to the end of
		/// the document.
		/// </summary>
		internal void Read( XmlReader reader )
		{
			while( reader.Read( ) )
			{
				if( reader.LocalName == "col" )
					this.ColumnId = Convert.ToInt32( reader.ReadString( ) );

				if( reader.LocalName == "colOff" )
					this.ColumnOffSet = Convert.ToInt32( reader.ReadString( ) );

				if( reader.LocalName == "row" )
					this.RowId = Convert.ToInt32( reader.ReadString( ) );

				if( reader.LocalName == "rowOff" )
					this.RowOffSet = Convert.ToInt32( reader.ReadString( ) );

				if( reader.NodeType == XmlNodeType.EndElement )
				{
					if( reader.LocalName == "from" ||
						reader.LocalName == "to" )
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Offsets are copied from the raw EMU fields, not through the converting getter.
		/// </summary>
		internal DrawingPosition Clone( )
		{
			return new DrawingPosition( )
			{
				ColumnId = this.ColumnId,
				m_colOffSet = this.m_colOffSet,
				DistanceMesureUnit = this.DistanceMesureUnit,
				RowId = this.RowId,
				m_rowOffSet = this.m_rowOffSet,
			};
		}
	}
}
