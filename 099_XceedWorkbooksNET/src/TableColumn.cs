/*
 * Represents one column of a table, with StartCell holding the header and EndCell the total row.
 * Setting Name, TotalRowFunction, TotalRowFormula or TotalRowLabel stores the value, marks the
 * column dirty and mirrors it into those cells at once. Read takes these values from a tableColumn
 * XML element through the same setters, and Write emits them back, with total-row function names
 * mapped by the two static switch methods. Dirtiness combines the column's own flag with that of
 * its two cells.
 */
using System.IO;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class TableColumn : WorksheetElement
  {
    private TotalRowFunction m_totalRowFunction;
    private string m_totalRowLabel;
    private string m_totalRowFormula;
    /// <summary>
    /// Copy of the parent's header setting; UpdateHeaderRow refreshes it.
    /// </summary>
    private bool m_showHeaderRow;
    private string m_name;
    private Table m_parentTable;
    private bool m_isDirty;

    internal TableColumn( Worksheet worksheet, Table parentTable, string tableName, Cell startCell, Cell endCell )
      : base( worksheet )
    {
      m_parentTable = parentTable;
      // Copied before Name is set, because the Name setter passes it to UpdateHeaderRow; StartCell
      // must also be set first since that call writes to it.
      m_showHeaderRow = parentTable.ShowHeaderRow;
      this.StartCell = startCell;
      this.EndCell = endCell;
      // When tableName is null the setter's equality check skips everything, since m_name starts
      // as null.
      this.Name = tableName;
    }

    public Cell EndCell
    {
      get;
      internal set;
    }

    public string Name
    {
      get
      {
        return m_name;
      }

      set
      {
        // Equal values return early, so reassigning the same name neither validates nor marks the
        // column dirty.
        if( m_name != value )
        {
          this.ValidateCanModify( null );
          m_name = value;
          m_isDirty = true;
          // With the header shown, the new name overrides whatever StartCell holds.
          this.UpdateHeaderRow( m_showHeaderRow, value );
        }
      }
    }

    public Cell StartCell
    {
      get;
      internal set;
    }

    public TotalRowFunction TotalRowFunction
    {
      get
      {
        return m_totalRowFunction;
      }
      set
      {
        if( m_totalRowFunction != value )
        {
          this.ValidateCanModify( null );
          m_totalRowFunction = value;
          m_isDirty = true;
          // Example: table Sales, column Qty#, and a function whose integer value is N give
          // =SUBTOTAL(N,Sales[Qty'#]); the # is escaped with a quote. CustomFormula copies
          // TotalRowFormula and None sets an empty formula.
          this.EndCell.Formula = m_totalRowFunction == TotalRowFunction.CustomFormula
                                                                    ? TotalRowFormula
                                                                    : (
                                                                       m_totalRowFunction != TotalRowFunction.None
                                                                                                                  ? "=SUBTOTAL(" + (int)m_totalRowFunction + "," + m_parentTable.Name + "[" + Name.Replace( "#", "'#" ) + "])"
                                                                                                                  : string.Empty
                                                                      );

          // The label shows in the cell only while the function is None; any other function clears
          // the value.
          this.EndCell.Value = ( m_totalRowFunction == TotalRowFunction.None ) ? this.TotalRowLabel : null;
        }
      }
    }

    public string TotalRowFormula
    {
      get
      {
        return m_totalRowFormula;
      }
      set
      {
        if( m_totalRowFormula != value )
        {
          this.ValidateCanModify( null );
          m_totalRowFormula = value;
          m_isDirty = true;
          // The stored formula reaches the cell only while the function is CustomFormula;
          // otherwise the cell keeps the formula of the active function.
          if( m_totalRowFunction == TotalRowFunction.CustomFormula )
            this.EndCell.Formula = m_totalRowFormula;
        }
      }
    }

    public string TotalRowLabel
    {
      get
      {
        return m_totalRowLabel;
      }
      set
      {
        if( m_totalRowLabel != value )
        {
          this.ValidateCanModify( null );
          m_totalRowLabel = value;
          m_isDirty = true;
          // A label set while a function is active is stored, but the cell stays null until the
          // function returns to None, whose setter then writes it.
          this.EndCell.Value = ( m_totalRowFunction == TotalRowFunction.None ) ? m_totalRowLabel : null;
        }
      }
    }

    internal Table ParentTable
    {
      get
      {
        return m_parentTable;
      }
    }

    internal void Read( XmlReader xmlReader )
    {
      var name = xmlReader.GetAttribute( "name" );
      if( !string.IsNullOrEmpty( name ) )
      {
        this.Name = name;
      }

      // The function is read before the label so the label check below sees it; an unknown string
      // throws InvalidDataException.
      var totalRowFunction = xmlReader.GetAttribute( "totalsRowFunction" );
      if( !string.IsNullOrEmpty( totalRowFunction ) )
      {
        this.TotalRowFunction = TableColumn.GetTotalRowFunctionFromString( totalRowFunction );
      }

      var totalRowLabel = xmlReader.GetAttribute( "totalsRowLabel" );
      // A label next to a non-None function is ignored.
      if( !string.IsNullOrEmpty( totalRowLabel ) && ( this.TotalRowFunction == TotalRowFunction.None ) )
      {
        this.TotalRowLabel = totalRowLabel;
      }

      // Child elements are scanned until the closing tableColumn tag; when the function read above
      // is CustomFormula, a totalsRowFormula found here reaches EndCell through the setter.
      if( !xmlReader.IsEmptyElement )
      {
        while( xmlReader.Read() )
        {
          if( xmlReader.Name == "totalsRowFormula" )
            TotalRowFormula = xmlReader.ReadElementContentAsString();

          if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "tableColumn" )
          )
            break;
        }
      }
    }

    internal void Write( XmlWriter xmlWriter, int columnId )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "tableColumn", Workbook.Namespace.NamespaceName );

      // The id comes from the caller, not from this column.
      xmlWriter.WriteAttributeString( "id", columnId.ToString( ) );

      if( !string.IsNullOrEmpty( this.Name ) )
      {
        xmlWriter.WriteAttributeString( "name", this.Name );
      }

      // Only one of label, custom formula or function name is written, chosen by TotalRowFunction.
      if( this.TotalRowFunction == TotalRowFunction.None )
      {
        if( !string.IsNullOrEmpty( this.TotalRowLabel ) )
          xmlWriter.WriteAttributeString( "totalsRowLabel", this.TotalRowLabel );
      }
      else if( this.TotalRowFunction == TotalRowFunction.CustomFormula )
      {
        // A CustomFormula with an empty formula writes neither the function attribute nor the
        // formula element.
        if( !string.IsNullOrEmpty( this.TotalRowFormula ) )
        {
          xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
          xmlWriter.WriteStartElement( "totalsRowFormula", Workbook.Namespace.NamespaceName );
          xmlWriter.WriteValue( this.TotalRowFormula );
          xmlWriter.WriteEndElement();
        }
      }
      else
      {
        xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
      }

      xmlWriter.WriteEndElement();
    }

    internal void ClearEndCellContent()
    {
      this.EndCell.Value = null;
      this.EndCell.Formula = null;
    }

    internal void UpdateHeaderRow( bool showHeaderRow, string nameOverride = null )
    {
      m_showHeaderRow = showHeaderRow;

      if( m_showHeaderRow )
      {
        // When shown, priority is nameOverride, then StartCell's current value as text, then Name.
        this.StartCell.Value = ( nameOverride != null ) ? nameOverride : ( ( this.StartCell.Value != null ) ? this.StartCell.Value.ToString() : this.Name );
      }
      else
      {
        // When hidden, a string header is turned back into a value with
        // HelperFunctions.GetValueFromString; non-string values are left alone.
        var cellValue = this.StartCell.Value as string;
        if( cellValue != null )
          this.StartCell.Value = HelperFunctions.GetValueFromString( cellValue );
      }
    }

    /// <summary>
    /// The function is set before the label so that the label is written to EndCell.
    /// </summary>
    internal TableColumn Clone( Table parentTable, Cell cellStart, Cell cellEnd )
    {
      // The initializer sets the formula before the function, so for a CustomFormula column the
      // TotalRowFunction setter copies the formula into cellEnd.
      return new TableColumn( this.Worksheet, parentTable, this.Name, cellStart, cellEnd )
      {
        TotalRowFormula = this.TotalRowFormula,
        TotalRowFunction = this.TotalRowFunction,
        TotalRowLabel = this.TotalRowLabel
      };
    }

    internal bool IsDirty()
    {
      // Dirty if the column's own flag or either cell reports changes; null cells are skipped.
      return ( m_isDirty || ( this.EndCell != null && this.EndCell.IsDirty() ) || ( this.StartCell != null && this.StartCell.IsDirty() ) );
    }

    internal void SetIsDirty( bool newValue )
    {
      // Sets the flag on the column and both cells together, so IsDirty then reflects newValue.
      m_isDirty = newValue;
      if( this.EndCell != null )
        this.EndCell.SetIsDirty( newValue );
      if( this.StartCell != null )
        this.StartCell.SetIsDirty( newValue );
    }

    /// <summary>
    /// Maps the totalsRowFunction attribute text to the enum; matching is case-sensitive.
    /// </summary>
    private static TotalRowFunction GetTotalRowFunctionFromString( string input )
    {
      switch( input )
      {
        case "none":
          return Workbooks.NET.TotalRowFunction.None;
        case "average":
          return Workbooks.NET.TotalRowFunction.Average;
        case "count":
          return Workbooks.NET.TotalRowFunction.Count;
        case "countNums":
          return Workbooks.NET.TotalRowFunction.CountNumbers;
        case "max":
          return Workbooks.NET.TotalRowFunction.Maximum;
        case "min":
          return Workbooks.NET.TotalRowFunction.Minimum;
        case "stdDev":
        // Both spellings map to StandardDeviation; Write always emits stdDev.
        case "sdtDev":
          return Workbooks.NET.TotalRowFunction.StandardDeviation;
        case "sum":
          return Workbooks.NET.TotalRowFunction.Sum;
        case "var":
          return Workbooks.NET.TotalRowFunction.Variance;
        case "custom":
          return Workbooks.NET.TotalRowFunction.CustomFormula;
        default:
          throw new InvalidDataException("Unknown tableColumn TotalRowFunction.");
      }
    }

    /// <summary>
    /// Inverse of GetTotalRowFunctionFromString, used by Write.
    /// </summary>
    private static string GetStringFromTotalRowFunction( TotalRowFunction input )
    {
      switch( input )
      {
        case Workbooks.NET.TotalRowFunction.None:
          return "none";
        case Workbooks.NET.TotalRowFunction.Average:
          return "average";
        case Workbooks.NET.TotalRowFunction.Count:
          return "count";
        case Workbooks.NET.TotalRowFunction.CountNumbers:
          return "countNums";
        case Workbooks.NET.TotalRowFunction.Maximum:
          return "max";
        case Workbooks.NET.TotalRowFunction.Minimum:
          return "min";
        case Workbooks.NET.TotalRowFunction.StandardDeviation:
          return "stdDev";
        case Workbooks.NET.TotalRowFunction.Sum:
          return "sum";
        case Workbooks.NET.TotalRowFunction.Variance:
          return "var";
        case Workbooks.NET.TotalRowFunction.CustomFormula:
          return "custom";
        default:
          throw new InvalidDataException("Unknown tableColumn TotalRowFunction.");
      }
    }
  }
}
