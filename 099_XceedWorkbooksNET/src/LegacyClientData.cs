/*
 * Writes the ClientData element of a legacy drawing shape for either a note or a comment,
 * depending on which constructor was used. The Anchor text lists start column, offset, start row,
 * offset, end column, offset, end row and offset. Comments use a fixed box next to their cell,
 * while notes find their end cell by walking column widths and row heights in MinimizeOffset. Both
 * kinds then write the Row and Column of the referenced cell.
 */
using System;
using System.Xml;

namespace Xceed.Workbooks.NET
{
	internal class LegacyClientData
	{
		internal LegacyClientData( Note note )
		{
			NotePart = note;
		}

		internal LegacyClientData( Comment comment )
		{
			CommentPart = comment;
		}

		private Note NotePart
		{
			get;
			set;
		}

		private Comment CommentPart
		{
			get;
			set;
		}

		internal void Write( XmlWriter xmlWriter )
		{
			xmlWriter.WriteStartElement( "ClientData", Workbook.x.NamespaceName );
			xmlWriter.WriteAttributeString( "ObjectType", "Note" );

			xmlWriter.WriteStartElement( "MoveWithCells", Workbook.x.NamespaceName );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "SizeWithCells", Workbook.x.NamespaceName );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "Anchor", Workbook.x.NamespaceName );

			int columnId;
			int rowId;

			//Note
			if( NotePart != null )
			{
				columnId = NotePart.CellReference.ColumnId;
				rowId = NotePart.CellReference.RowId;

				// MinimizeOffset overwrites Size with the leftover offsets that the later terms of
				// the string read, so the original size is saved here and restored afterwards.
				// Concatenation runs left to right, so each MinimizeOffset call happens before its
				// offset term is read.
				var sizeX = NotePart.Size.GetEmuX( );
				var sizeY = NotePart.Size.GetEmuY( );
				// Leftover points are divided by 0.75 to get pixels. For example, a leftover of 4
				// pt gives Ceiling(5.33), which is 6.
				xmlWriter.WriteString( ( columnId + 1 ).ToString( ) + ", 0, " + rowId + ", 0, " + MinimizeOffset( ( columnId + 1 ), true ) + ", " + ( Math.Ceiling( HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuX( ), Units.Point ) / ( 0.75 ) ) ).ToString( ) + ", " + MinimizeOffset( rowId, false ) + ", " + Math.Round( HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuY( ), Units.Point ) / 0.75 ) );
				NotePart.Size.SetEmuX( sizeX );
				NotePart.Size.SetEmuY( sizeY );
			}
			//Comment
			else
			{
				columnId = CommentPart.CellReference.ColumnId;
				rowId = CommentPart.CellReference.RowId;
				// A fixed box starting one column right of the cell with offset 12, ending at
				// column + 3 with offset 17 and at row + 4 with offset 14.
				xmlWriter.WriteString( ( columnId + 1 ).ToString( ) + ", 12, " + rowId + ", 0, " + ( columnId + 3 ) + ", 17, " + ( rowId + 4 ) + ", 14 " );
			}

			xmlWriter.WriteEndElement( );

			//Note Only
			if( NotePart != null )
			{
				string alignment = NotePart.TextAlignment.Horizontal.ToString( );
				// Only these three horizontal values are written; any other alignment leaves the
				// element out.
				if( alignment == "Center" || alignment == "Right" || alignment == "Left" )
				{
					xmlWriter.WriteStartElement( "TextHAlign", Workbook.x.NamespaceName );
					xmlWriter.WriteString( alignment );
					xmlWriter.WriteEndElement( );
				}

				string verticalAlignment = NotePart.TextAlignment.Vertical.ToString( );
				if( verticalAlignment == "Center" || verticalAlignment == "Top" || verticalAlignment == "Bottom" )
				{
					xmlWriter.WriteStartElement( "TextVAlign", Workbook.x.NamespaceName );
					xmlWriter.WriteString( verticalAlignment );
					xmlWriter.WriteEndElement( );
				}

				if( NotePart.Protection != null )
				{
					NotePart.Protection.Write( xmlWriter );
				}
			}

			xmlWriter.WriteStartElement( "Row", Workbook.x.NamespaceName );
			xmlWriter.WriteString( rowId.ToString( ) );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteStartElement( "Column", Workbook.x.NamespaceName );
			xmlWriter.WriteString( columnId.ToString( ) );
			xmlWriter.WriteEndElement( );

			xmlWriter.WriteEndElement( );
		}

		/// <summary>
		/// Starting at elementId, subtracts each column width (points, rounded up) or row height
		/// while it is smaller than the remaining size, then stores what is left back into Size.
		/// Example: a 100 pt width with 48 pt columns from column 2 leaves 52 after column 2 and 4
		/// after column 3; column 4 does not fit, so the method returns "4" and stores 4 pt.
		/// </summary>
		private string MinimizeOffset( int elementId, bool isWidth )
		{
			double offsetLeft;
			if( isWidth )
			{
				offsetLeft = HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuX( ), Units.Point );

				while( true )
				{
					var column = NotePart.Worksheet.Columns[ elementId ];
					var width = Math.Ceiling( HelperFunctions.ConvertWidthToPoint( column.Width, column.Style.Font ) );
					if( width < offsetLeft )
					{
						offsetLeft -= width;
						elementId++;
					}
					else
						break;
				}
				// The width remainder is floored before it is stored; the height remainder below
				// is stored as is.
				NotePart.Size.SetEmuX( HelperFunctions.ConvertToEmu( Math.Floor( offsetLeft ), Units.Point ) );
			}
			else
			{
				offsetLeft = HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuY( ), Units.Point );
				while( true )
				{
					var height = Math.Ceiling( NotePart.Worksheet.Rows[ elementId ].Height );
					if( height < offsetLeft )
					{
						offsetLeft -= height;
						elementId++;
					}
					else
						break;
				}
				NotePart.Size.SetEmuY( HelperFunctions.ConvertToEmu( offsetLeft, Units.Point ) );
			}
			return elementId.ToString( );
		}
	}
}
