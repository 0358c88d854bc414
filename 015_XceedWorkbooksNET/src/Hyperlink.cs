using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using Xceed.Drawing;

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
}
