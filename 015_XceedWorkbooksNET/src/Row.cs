using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A worksheet row with a 0-based Id, a height in points, and lazily created cells.
  /// </summary>
  public class Row : StyledWorksheetElement
  {
    internal static double DefaultRowHeight = 14.4;
    internal static int MaxRowCount = 1048576;
    internal static double MaxRowHeight = 409;

    private readonly RowCellCollection m_cells;
    private double m_height;

    internal Row( Worksheet worksheet, int id ) : base( worksheet )
    {
      m_cells = new RowCellCollection( worksheet, this );

      Id = id;
      Height = DefaultRowHeight;
    }

    //********************************

    public int Id { get; private set; }

    public RowCellCollection Cells => m_cells;

    public double Height
    {
      get => m_height;
      set
      {
        // Heights are limited to the range 0 to 409 points.
        if( ( value < 0 ) || ( value > MaxRowHeight ) )
          throw new InvalidDataException( "Row Height must be between 0 and " + MaxRowHeight.ToString() + "." );

        m_height = value;
      }
    }

    //********************************

    protected internal override void ReadStyle( XmlReader xmlReader )
    {
      string styleId = xmlReader.GetAttribute( "s" );
      // A missing "s" attribute gives -1; style 0 is also left unapplied, since only ids above 0
      // update the style.
      int id = !string.IsNullOrEmpty( styleId ) ? int.Parse( styleId ) : -1;
      if( id > 0 )
        UpdateStyle( id );
    }

    protected internal override void WriteStyle( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      var id = GetStyleId();
      if( id >= 0 )
      {
        xmlWriter.WriteAttributeString( "s", id.ToString() );
        // customFormat marks the row style as applying to the row itself.
        xmlWriter.WriteAttributeString( "customFormat", "1" );
      }
    }

    internal void ReadCells( XmlReader xmlReader )
    {
      // A self-closed <row/> has no cells and no end element, so reading on would consume the
      // following rows.
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) &&
            ( xmlReader.Name == "c" ) )
          ReadCell( xmlReader );

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) &&
            ( xmlReader.Name == "row" ) )
          break;
      }
    }
    
    internal void Read( XmlReader xmlReader )
    {
      string heightValue = xmlReader.GetAttribute( "ht" );
      if( !string.IsNullOrEmpty( heightValue ) )
        Height = double.Parse( heightValue, CultureInfo.InvariantCulture );
      ReadStyle( xmlReader );
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "row", Workbook.s_ns.NamespaceName );
      xmlWriter.WriteAttributeString( "r", ( Id + 1 ).ToString() );
      // ht and customHeight are written only for non-default heights; both are read and written
      // with InvariantCulture.
      if( Height != DefaultRowHeight )
      {
        xmlWriter.WriteAttributeString( "ht", Height.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteAttributeString( "customHeight", "1" );
      }

      WriteStyle( xmlWriter );

      foreach( var cell in m_cells )
        cell.Write( xmlWriter );

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// A row is written if it holds any existing cell, has a custom height, or has a valid style;
    /// otherwise it is omitted.
    /// </summary>
    internal bool CanWrite()
    {
      if( ( m_cells.Count > 0 )
       && m_cells.Any( cell => ( GetCellOrNull( cell.ColumnId ) != null ) ) )
        return true;

      return ( Height != DefaultRowHeight ) ? true : this.Style.IsValid();
    }

    internal Cell GetCellOrNull( int columnId )
    {
      return m_cells.GetCellOrNull( columnId );
    }

    private Cell ReadCell( XmlReader xmlReader )
    {
      string cellAddress = xmlReader.GetAttribute( "r" );
      Cell cell = m_cells.GetCell( cellAddress );
      cell.Read( xmlReader );
      return cell;
    }
  }
}
