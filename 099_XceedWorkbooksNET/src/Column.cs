/*
 * Represents one worksheet column: its width, best-fit flag, style, and a per-column view of its
 * cells. It loads these settings from the sheet XML's column attributes and writes them back out
 * as a col element. Cells belong to both a column and a row, so cell removal and re-numbering
 * update the row side through Worksheet.Rows as well. Reset restores the default settings and also
 * removes the column from Worksheet.Columns, so emptying a column's cells makes it disappear from
 * the collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class Column : LinearWorksheetElement
  {
    private ColumnCellCollection m_cells = null;
    private float m_width = 0;
    private bool m_bestFit = false;
    /// <summary>
    /// Cached style id for XML output; -1 means it has not been computed yet. WriteStyle and
    /// IsSameValuesToWriteXml fill it on first use and reuse it afterwards.
    /// </summary>
    private int m_styleIdForWritingXml = -1;

    internal static float DefaultColumnWidth = 8.11f;

    internal static ushort MaxColumnCount = 16384;
    internal static ushort MaxColumnCharacters = 255;

    internal static string FirstValue = "A";
    internal static string LastValue = "XFD";

    internal Column( Worksheet worksheet, int id )
      : base( worksheet, id )
    {
      m_cells = new ColumnCellCollection( worksheet, this );
      m_width = DefaultColumnWidth;
    }

    public bool BestFit
    {
      get
      {
        return m_bestFit;
      }

      set
      {
        ValidateCanModify();
        m_bestFit = value;
      }
    }

    public ColumnCellCollection Cells
    {
      get
      {
        return m_cells;
      }
    }

    public DataValidation DataValidation
    {
      set
      {
        // Builds an A1-style range covering this column from row 1 through Row.MaxRowCount.
        // Assigning null removes the validations on that range instead of adding one.
        string rangeName = this.IdName + 1.ToString() + ":" + this.IdName + Row.MaxRowCount.ToString();

        if( value == null )
        {
          this.Worksheet.DataValidations.RemoveValidationsOnRange( rangeName );
          return;
        }

        value.RangeBuilder.Add( rangeName );
        this.Worksheet.DataValidations.Add( value );
      }
    }

    public string IdName
    {
      get
      {
        return CellHelper.ConvertNumberToLetter( this.Id );
      }
    }

    public double Width
    {
      get
      {
        return m_width;
      }

      set
      {
        ValidateCanModify();

        // The width is in characters and must stay within 0..MaxColumnCharacters (255); the value
        // is stored as a float.
        if( value < 0 || value > Column.MaxColumnCharacters )
          throw new InvalidDataException( "Column with id " + this.Id.ToString() + " must have a width between 0 and " + Column.MaxColumnCharacters.ToString() + " characters." );

        m_width = ( float )value;
      }
    }

    public override void AutoFit( double minimumWidth = 0, double maximumWidth = 255, int startRowId = 0, int endRowId = 1048575 )
    {
      // Example: minimumWidth 5 and maximumWidth 20 with cell widths 3 and 12 gives 12. A cell
      // measuring 30 clamps the result to 20 and stops the scan.
      if( minimumWidth < 0 || maximumWidth > MaxColumnCharacters || minimumWidth > maximumWidth )
        throw new InvalidDataException( "Column with id " + this.Id.ToString() + " can AutoFit with width values ranging between 0 and " + Column.MaxColumnCharacters.ToString() + " characters." );

      if( startRowId < 0 || endRowId < 0 || endRowId >= Row.MaxRowCount || startRowId >= Row.MaxRowCount )
        throw new InvalidDataException( "Column with id " + this.Id.ToString() + " can AutoFit with row Ids between 0 and " + Row.MaxRowCount + "." );

      // Reversed row bounds are accepted and swapped, so 10..2 scans rows 2..10.
      if( startRowId > endRowId )
      {
        //swap
        int swapUtil = startRowId;
        startRowId = endRowId;
        endRowId = swapUtil;
      }

      bool hasCellContent = false;
      double sizeMax = minimumWidth;
      foreach( var cell in this.Cells )
      {
        if( ( cell.RowId >= startRowId ) && ( cell.RowId <= endRowId ) )
        {
          if( cell.Value != null )
          {
            hasCellContent = true;
            double cellWidthCharacters = cell.GetCharactersWidthFromContent();
            sizeMax = Math.Max( sizeMax, cellWidthCharacters );

            if( sizeMax >= maximumWidth )
            {
              sizeMax = maximumWidth;
              break;
            }
          }
        }
        else
        {
          // Once content has been found, the first cell outside the row range ends the scan.
          if( hasCellContent )
            break;
        }
      }

      // With no content in range and a zero minimum, the current width is left unchanged. A
      // non-zero minimum is applied even to an empty column.
      if( hasCellContent || ( minimumWidth != 0.0 ) )
        this.Width = sizeMax;
    }

    internal static int GetColumnId( int value )
    {
      // Clamps any value into 0..MaxColumnCount-1. For example, -3 becomes 0 and 20000 becomes
      // 16383.
      return Math.Max( 0, Math.Min( value, ( int )Column.MaxColumnCount - 1 ) );
    }

    protected internal override void ReadStyle( XmlReader xmlReader )
    {
      string styleValue = xmlReader.GetAttribute( "style" );
      // A missing or empty attribute yields -1. Int32.Parse throws on non-numeric text.
      int newStyleId = ( !string.IsNullOrEmpty( styleValue ) ) ? Int32.Parse( styleValue ) : -1;

      // Style id 0 and missing styles leave the current style untouched; only positive ids are
      // applied.
      if( newStyleId > 0 )
      {
        UpdateStyle( newStyleId );
      }
    }

    protected internal override void WriteStyle( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( m_styleIdForWritingXml == -1 )
        m_styleIdForWritingXml = GetStyleIdForWritingXml();

      // A negative computed id means no style attribute is emitted.
      if( m_styleIdForWritingXml < 0 )
        return;

      xmlWriter.WriteAttributeString( "style", m_styleIdForWritingXml.ToString() );
    }

    protected internal override System.Collections.Generic.IEnumerable<Cell> GetCells()
    {
      return this.Cells;
    }

    protected internal override void AddCell( Cell cell )
    {
      if( cell == null )
        return;

      m_cells.Add( cell.RowId, cell );
    }

    protected internal override void RemoveCell( Cell cell, bool resetCell = true )
    {
      // Removing the last cell resets the column, which also drops it from the worksheet's column
      // collection.
      m_cells.RemoveCell( cell.RowId );

      if( m_cells.Count == 0 )
        this.Reset();

      // When resetCell is false, the caller has already handled the row side, as
      // ColumnCollection.UpdateCellIds does after re-keying the cell in its row.
      if( resetCell )
      {
        Row row = this.Worksheet.Rows[ cell.RowId ];
        row.Cells.RemoveCell( cell.ColumnId );

        if( row.Cells.Count == 0 )
          row.Reset();
      }
    }

    protected internal override void UpdateStyleBorders( BorderCollection borders )
    {
      if( ( borders == null ) || ( borders.Count == 0 ) )
        return;

      // For a whole column, any vertical border is dropped. A horizontal border becomes both top
      // and bottom; without one, top and bottom are cleared.
      borders.Remove( BorderType.Vertical );
      if( borders.TryGetValue( BorderType.Horizontal, out Border horizontalBorder ) )
      {
        borders.Add( BorderType.Top, horizontalBorder );
        borders.Add( BorderType.Bottom, horizontalBorder );
      }
      else
      {
        borders.Remove( BorderType.Top );
        borders.Remove( BorderType.Bottom );
      }
    }

    protected internal override void Reset()
    {
      int columnId = this.Id;

      this.BestFit = false;
      this.Width = Column.DefaultColumnWidth;
      m_cells.Clear();

      base.Reset();

      // The id is captured before resetting, so the column can be removed from Worksheet.Columns
      // under its key.
      this.Worksheet.Columns.Remove( columnId );
    }

    protected internal override void Read( XmlReader xmlReader )
    {
      base.Read( xmlReader );

      string widthValue = xmlReader.GetAttribute( "width" );
      if( !string.IsNullOrEmpty( widthValue ) )
        this.Width = Math.Min( Double.Parse( widthValue, CultureInfo.InvariantCulture ), 255 );

      string bestFitValue = xmlReader.GetAttribute( "bestFit" );
      if( !string.IsNullOrEmpty( bestFitValue ) )
        this.BestFit = ( bestFitValue == "1" );

      this.ReadStyle( xmlReader );
    }

    protected internal override bool CanWrite()
    {
      // A col element is needed only when some setting differs from its default.
      return ( this.Width != DefaultColumnWidth || this.BestFit || base.CanWrite() || !( this.IsUsingDefaultStyle() ) );
    }

    /// <summary>
    /// Each cell's column id is re-keyed in its row's collection before the column's own Id
    /// changes.
    /// </summary>
    internal void SetId( int newId )
    {
      //Once is new set, we have to update all cells.
      foreach( var cell in this.Cells.GetUnorderedCells() )
        this.Worksheet.Rows[ cell.RowId ].Cells.SetCellColumnId( cell.ColumnId, newId );
      this.Id = newId;
    }

    internal void Write( XmlWriter xmlWriter, int maxColumnId )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "col", Workbook.sharedSpreadsheetML.NamespaceName );

      // XML column numbers are 1-based, so Id 0 writes min="1". maxColumnId lets one element cover
      // a run of columns.
      xmlWriter.WriteAttributeString( "min", ( this.Id + 1 ).ToString() );
      xmlWriter.WriteAttributeString( "max", ( maxColumnId + 1 ).ToString() );

      if( this.BestFit )
        xmlWriter.WriteAttributeString( "bestFit", "1" );

      xmlWriter.WriteAttributeString( "width", this.Width.ToString( CultureInfo.InvariantCulture ) );
      // customWidth is flagged only when the width differs from DefaultColumnWidth.
      if( this.Width != DefaultColumnWidth )
        xmlWriter.WriteAttributeString( "customWidth", "1" );

      base.Write( xmlWriter );
      this.WriteStyle( xmlWriter );

      xmlWriter.WriteEndElement();
    }

    internal bool IsSameValuesToWriteXml( Column column )
    {
      if( column == null )
        return false;

      if( m_styleIdForWritingXml == -1 )
        m_styleIdForWritingXml = GetStyleIdForWritingXml();

      if( column.m_styleIdForWritingXml == -1 )
        column.m_styleIdForWritingXml = column.GetStyleIdForWritingXml();

      // Compares exactly the values Write emits apart from min and max: best fit, width, hidden
      // state and the cached style id.
      return ( this.BestFit == column.BestFit && this.Width == column.Width
        && this.IsHidden == column.IsHidden
        && m_styleIdForWritingXml == column.m_styleIdForWritingXml );
    }

    internal Column Clone( Worksheet worksheet, int id )
    {
      Column column = new Column( worksheet, id );
      // The cells are cloned against the new column so that they point at their new owner.
      column.m_cells = this.Cells.Clone( worksheet, column );
      column.BestFit = this.BestFit;
      column.SetStylePoolIndex( this.GetStylePoolIndex() );
      column.Width = this.Width;
      column.IsHidden = this.IsHidden;
      return column;
    }

    internal void CopyStyleFrom( Column sourceColumn )
    {
      if( sourceColumn == null )
        return;

      this.SetStylePoolIndex( sourceColumn.GetStylePoolIndex() );

      // Only cells with a non-default style are copied, so default-styled source cells add nothing
      // to this column.
      foreach( Cell sourceCell in sourceColumn.Cells )
      {
        if( !sourceCell.IsUsingDefaultStyle() )
          this.Cells[ sourceCell.RowId ].CopyStyleFrom( sourceCell );
      }
    }
  }
}
