/*
 * Describes where and how an import writes into a worksheet. The destination can be set either as
 * a row and column id or as a top-left address, and the setters keep the two forms in step.
 * Setting an id rebuilds the address, and setting the address parses it and writes both ids back.
 * Derived classes add settings used by specific importers: property filtering and headers for
 * objects, column filtering and headers for DataTables, and the separator for CSV text.
 */
using System.IO;

namespace Xceed.Workbooks.NET
{
  public class ImportOptions
  {
    /// <summary>
    /// Vertical by default, so linear data goes down a column unless this is changed.
    /// </summary>
    private bool m_isLinearDataVertical = true;
    /// <summary>
    /// A new instance has both ids at 0 and a null address; setting an id to 0 changes nothing, so
    /// the address stays null until a non-zero id or an address is set.
    /// </summary>
    private string m_destinationAddress;
    private int m_destinationColumnId;
    private int m_destinationRowId;

    public int DestinationColumnId
    {
      get
      {
        return m_destinationColumnId;
      }

      set
      {
        // The inequality checks in these three setters end the mutual updates: the address setter
        // calls back into both id setters, which find the same ids and return.
        if( m_destinationColumnId != value )
        {
          m_destinationColumnId = value;
          this.DestinationTopLeftAddress = HelperFunctions.CreateCellAddress( this.DestinationRowId, m_destinationColumnId );
        }
      }
    }

    public int DestinationRowId
    {
      get
      {
        return m_destinationRowId;
      }

      set
      {
        if( m_destinationRowId != value )
        {
          m_destinationRowId = value;
          this.DestinationTopLeftAddress = HelperFunctions.CreateCellAddress( m_destinationRowId, this.DestinationColumnId );
        }
      }
    }

    public string DestinationTopLeftAddress
    {
      get
      {
        return m_destinationAddress;
      }

      set
      {
        if( m_destinationAddress != value )
        {
          m_destinationAddress = value;
          var cellAddressObj = CellAddressObject.Create( m_destinationAddress );

          if( cellAddressObj == null )
            throw new InvalidDataException( "DestinationTopLeftAddress " + m_destinationAddress + " is invalid in ImportOptions." );

          this.DestinationRowId = cellAddressObj.RowId;
          this.DestinationColumnId = cellAddressObj.ColumnId;
        }
      }
    }

    public bool IsLinearDataVertical
    {
      get
      {
        return m_isLinearDataVertical;
      }
      set
      {
        m_isLinearDataVertical = value;
      }
    }
  }

  public class UserObjectImportOptions : ImportOptions
  {
    public bool IsPropertyNamesShown
    {
      get;
      set;
    }

    /// <summary>
    /// Null or empty means every public property, ordered by metadata token; names are matched to
    /// properties with exact case at import.
    /// </summary>
    public string[ ] PropertyNames
    {
      get;
      set;
    }
  }

  public class DataTableImportOptions : ImportOptions
  {
    /// <summary>
    /// Null or empty means all columns in table order; otherwise each name must exist in the
    /// DataTable being imported.
    /// </summary>
    public string[ ] ColumnNames
    {
      get;
      set;
    }

    public bool IsColumnNamesShown
    {
      get;
      set;
    }
  }

  public class CSVImportOptions : ImportOptions
  {
    /// <summary>
    /// A comma by default; the value is a string, so a separator of more than one character also
    /// works when lines are split.
    /// </summary>
    private string m_separator = ",";

    public string Separator
    {
      get
      {
        return m_separator;
      }

      set
      {
        if( m_separator != value )
        {
          m_separator = value;
        }
      }
    }
  }
}
