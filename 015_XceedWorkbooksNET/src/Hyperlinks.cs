using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A hyperlink placed on a range of cells in one worksheet. Its text is written into the first
  /// cell of the range.
  /// </summary>
  public class Hyperlink : WorksheetElement
  {
    private string m_destinationAddress;
    private string m_textToDisplay;
    private CellRange m_cellRange;

    internal Hyperlink( Worksheet worksheet )
      : base( worksheet )
    {
    }
    internal Hyperlink( Worksheet worksheet, string destinationAddress, string firstCellAddress, string secondCellAddress, string textToDisplay, string tooltip )
      : base( worksheet )
    {
      CellRange = new CellRange( Worksheet, firstCellAddress, secondCellAddress );
      DestinationAddress = destinationAddress;
      // When no display text is given, the destination address is shown instead.
      TextToDisplay = !string.IsNullOrEmpty( textToDisplay ) ? textToDisplay : destinationAddress;
      Tooltip = tooltip;
    }

    public string DestinationAddress
    {
      get
      {
        return m_destinationAddress;
      }
      set
      {
        m_destinationAddress = value;
        SetHyperlinkType();
      }
    }
    public string TextToDisplay
    {
      get
      {
        return m_textToDisplay;
      }
      set
      {
        m_textToDisplay = value;
        SetTextToDisplay();
      }
    }
    public string Tooltip { get; set; }
    // This is read only.
    public HyperlinkType Type { get; internal set; }
    public CellRange CellRange
    {
      get
      {
        return m_cellRange;
      }
      set
      {
        // The range must belong to this hyperlink's worksheet.
        if( value.Worksheet != Worksheet )
          throw new Exception( "You must use a CellRange within the same worksheet." );
        // Before switching ranges, stop listening to the old range and clear the text of its first
        // cell. The new range then gets the text, the underline and the blue colour.
        if( m_cellRange != null ) m_cellRange.PropertyChanged -= CellRange_PropertyChanged;
        SetTextToDisplay( null );

        m_cellRange = value;
        if( m_cellRange != null ) m_cellRange.PropertyChanged += CellRange_PropertyChanged;
        SetTextToDisplay();
      }
    }

    internal string Read( System.Xml.XmlReader xmlReader )
    {
      string hyperlinkId = "";
      if( xmlReader.NodeType == System.Xml.XmlNodeType.Element && xmlReader.Name == "hyperlink" )
      {
        string cellReferenceRange = xmlReader.GetAttribute( "ref" );
        // The field is assigned directly, so the setter does not run and no display text is
        // written to the cells while reading.
        m_cellRange = HelperFunctions.GetCellRange( Worksheet, cellReferenceRange );

        string textToDisplay = xmlReader.GetAttribute( "display" );
        if( textToDisplay != null )
          TextToDisplay = textToDisplay;
        else
          TextToDisplay = Worksheet.Cells[CellRange.StartingElement.Address].Value.ToString();

        string tooltip = xmlReader.GetAttribute( "tooltip" );
        if( tooltip != null )
          Tooltip = tooltip;

        string location = xmlReader.GetAttribute( "location" );
        if( location != null )
          DestinationAddress = location;

        // The relationship id is returned so that the collection can look up the external target
        // for this hyperlink.
        hyperlinkId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
      }

      return hyperlinkId;
    }

    internal void Write( System.Xml.XmlWriter xmlWriter, PackagePart worksheetPackagePart )
    {
      xmlWriter.WriteStartElement( "hyperlink" );

      // A range of one cell is written as a single address. A larger range is written as "A1:B2".
      if( CellRange.StartingElement == CellRange.EndingElement )
        xmlWriter.WriteAttributeString( "ref", CellRange.StartingElement.Address );
      else
        xmlWriter.WriteAttributeString( "ref", CellRange.StartingElement.Address + ":" + CellRange.EndingElement.Address );

      // Internal links store their target inline in a location attribute. Every other type stores
      // it through a package relationship id.
      if( Type == HyperlinkType.Internal )
        xmlWriter.WriteAttributeString( "location", DestinationAddress );
      else
        xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, HelperFunctions.AddHyperlink( worksheetPackagePart, this ) );

      if( Tooltip != null && Tooltip != "" )
        xmlWriter.WriteAttributeString( "tooltip", Tooltip );

      xmlWriter.WriteEndElement();
    }

    internal Hyperlink Clone( Worksheet worksheet )
    {
      Hyperlink newHyperlink = new Hyperlink( worksheet );

      newHyperlink.m_cellRange = new CellRange( worksheet, CellRange.StartingElement.Address, CellRange.EndingElement.Address );
      newHyperlink.TextToDisplay = TextToDisplay;
      newHyperlink.DestinationAddress = DestinationAddress;
      newHyperlink.Tooltip = Tooltip;

      return newHyperlink;
    }

    private void SetHyperlinkType()
    {
      CellAddressObject addressObject = CellAddressObject.Create( m_destinationAddress );

      // A '!' covers both a sheet reference and a path divider. A plain cell address is also
      // treated as internal.
      if( m_destinationAddress.Contains( '!' ) || addressObject != null ) // This covers the file path with '!' as wella s the cell address divider.
        Type = HyperlinkType.Internal;
      else if( m_destinationAddress.Contains( '@' ) )
        Type = HyperlinkType.Email;
      else if( m_destinationAddress.StartsWith( "www" ) )
      {
        // This assignment calls the setter again, which runs this method once more. The new value
        // starts with "http", so that second pass settles on WebSite.
        DestinationAddress = "http://" + DestinationAddress;
        Type = HyperlinkType.WebSite;
      }
      else if( m_destinationAddress.Contains( "http" ) || m_destinationAddress.Contains( "https" ) )
        Type = HyperlinkType.WebSite;
      else
        Type = HyperlinkType.ExternalFile;
    }

    // The from cell address param allows us to remove textToDisplay from the cell from which the CellRange has shifted away.                              
    // When CellRange is first set, we call this method to  set the text to the first cell of CellRange.
    private void SetTextToDisplay( string text = "", Cell cell = null )
    {
      if( CellRange != null )
      {
        Worksheet.Cells[( cell != null ? cell.Address : CellRange.StartingElement.Address )].Value = ( text != "" ? text : TextToDisplay );
        if( cell != null )
        {
          Worksheet.Cells[cell.Address].Style.Font.Underline = false;
          Worksheet.Cells[cell.Address].Style.Font.Color = null;
        }
        else
        {
          Worksheet.Cells[CellRange.StartingElement.Address].Style.Font.Underline = true;
          Worksheet.Cells[CellRange.StartingElement.Address].Style.Font.Color = Color.Blue;
        }
      }
    }
    private void CellRange_PropertyChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      // When the start of the range moves, the text and the link styling move with it from the old
      // cell to the new first cell.
      if( e.PropertyName == "StartingElement" )
      {
        SetTextToDisplay( null, ( Cell )e.OldValue );
        SetTextToDisplay();
      }
    }
  }

  public class HyperlinkCollection : WorksheetElement, IEnumerable<Hyperlink>
  {
    private readonly List<Hyperlink> m_hyperlinks = new List<Hyperlink>();

    internal HyperlinkCollection( Worksheet worksheet )
      : base( worksheet )
    {

    }

    public int Count
    {
      get
      {
        return m_hyperlinks.Count;
      }
    }

    public Hyperlink this[int hyperlinkId]
    {
      get
      {
        return m_hyperlinks.ElementAt( hyperlinkId );
      }
    }

    /// <summary>
    /// The lengths count cells and must be at least 1. For example, "B2" with 3 rows and 2 columns
    /// gives the range B2 to C4.
    /// </summary>
    public Hyperlink Add( string destinationLocation, string cellAdress, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      CellAddressObject cellAddressObject = CellAddressObject.Create( cellAdress );

      if( cellAddressObject != null )
      {
        if( hyperlinkRowLength > 0 && hyperlinkColumnLength > 0 )
          return Add( destinationLocation, cellAdress, HelperFunctions.CreateCellAddress( cellAddressObject.RowId + hyperlinkRowLength - 1, cellAddressObject.ColumnId + hyperlinkColumnLength - 1 ), textToDisplay, tooltip );
        else
          throw new Exception( "The hyperlink length is invalid." );
      }
      else
        throw new Exception( "The cell address you have entered is invalid." );
    }

    public Hyperlink Add( string destinationLocation, int topLeftRowId, int topLeffColumnId, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      string cellAddress = HelperFunctions.CreateCellAddress( topLeftRowId, topLeffColumnId );
      if( cellAddress != null )
        return Add( destinationLocation, cellAddress, hyperlinkRowLength, hyperlinkColumnLength, textToDisplay, tooltip );
      else
        throw new Exception( "The cell index you have entered is invalid." );
    }

    public Hyperlink Add( string destinationLocation, string topLeftCellAddress, string bottomRightCellAddress, string textToDisplay = null, string tooltip = null )
    {
      CellAddressObject topLeftCellAddressObject = CellAddressObject.Create( topLeftCellAddress );
      CellAddressObject bottomRightCellAddressObject = CellAddressObject.Create( bottomRightCellAddress );

      if( topLeftCellAddressObject != null && bottomRightCellAddressObject != null )
      {
        //Check the order of the Top Left and Bottom Right of the cell range, we must make sure it always goes Left to Right and Down, or it will mess with the excel file.       
        if( topLeftCellAddressObject.ColumnId >= bottomRightCellAddressObject.ColumnId || topLeftCellAddressObject.RowId >= bottomRightCellAddressObject.RowId )
        {
          CellAddressObject cellAddressObject = topLeftCellAddressObject;
          topLeftCellAddressObject = bottomRightCellAddressObject;
          bottomRightCellAddressObject = cellAddressObject;
        }

        Hyperlink hyperlink = new Hyperlink( Worksheet, destinationLocation, topLeftCellAddress, bottomRightCellAddress, textToDisplay, tooltip );
        m_hyperlinks.Add( hyperlink );

        return hyperlink;
      }
      else
        throw new Exception( "One of your cell address is invalid." );
    }

    internal void Read( System.Xml.XmlReader xmlReader, PackagePart worksheetPackagePart )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType == System.Xml.XmlNodeType.Element && xmlReader.Name == "hyperlink" )
        {
          Hyperlink hyperlink = new Hyperlink( Worksheet );
          string hyperlinkId = hyperlink.Read( xmlReader );

          if( hyperlinkId != "" && hyperlinkId != null )
          {
            // First() throws if no hyperlink relationship on the part has this id.
            PackageRelationship hyperlinkRelationship = worksheetPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink" ).Where( id => id.Id == hyperlinkId ).First();
            hyperlink.DestinationAddress = hyperlinkRelationship.TargetUri.OriginalString;
          }

          if( hyperlink != null )
            m_hyperlinks.Add( hyperlink );
        }

        // Reading stops at the closing hyperlinks element, so the reader is left positioned there.
        if( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.Name == "hyperlinks" )
          break;
      }
    }

    internal void Write( System.Xml.XmlWriter xmlWriter, PackagePart packagePart )
    {
      xmlWriter.WriteStartElement( "hyperlinks" );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        hyperlink.Write( xmlWriter, packagePart );
      }

      xmlWriter.WriteEndElement();
    }

    internal HyperlinkCollection Clone( Worksheet worksheet )
    {
      HyperlinkCollection newHyperlinkCollection = new HyperlinkCollection( worksheet );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        newHyperlinkCollection.m_hyperlinks.Add( hyperlink.Clone( worksheet ) );
      }

      return newHyperlinkCollection;
    }

    public IEnumerator<Hyperlink> GetEnumerator()
    {
      return m_hyperlinks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
