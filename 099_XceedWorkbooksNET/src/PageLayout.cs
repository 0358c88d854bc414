/*
 * Holds one worksheet's print settings: page setup values, print options, margins and the sets of
 * manual row and column page breaks. The Read methods take values from attributes or child
 * elements at the current XmlReader position. The Write methods emit the pageSetUpPr, pageSetup,
 * printOptions and break elements, skipping any element whose values are all at their defaults.
 * Setters clamp numeric values, so parsed input faces the same limits as user input. Clone, Equals
 * and GetHashCode cover the same settings, margins and break sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class PageLayout : WorksheetElement, IEquatable<PageLayout>
  {
    /// <summary>
    /// These limits are written as the break "max" attribute; row ids are checked against
    /// MAX_COLUMN and column ids against MAX_ROW.
    /// </summary>
    private const int MAX_ROW = 16383;
    private const int MIN_ROW = 1;
    private const int MAX_COLUMN = 1048575;
    private const int MIN_COLUMN = 1;
    /// <summary>
    /// Starts at 100, the value the writer treats as unset; the setter keeps it between 10 and 400.
    /// </summary>
    private short m_scale = 100;
    /// <summary>
    /// Zero means no fit-to-page limit in that direction; see m_fitToPage.
    /// </summary>
    private short m_fitToWidth;
    private short m_fitToHeight;

    public OrientationType Orientation { get; set; }

    public PaperSizeType PaperSize { get; set; } = PaperSizeType.Letter;

    public short FitToPageWidth
    {
      get { return this.m_fitToWidth; }
      set
      {
        this.m_fitToWidth = value;
        // Negative values are stored as 0, so -2 becomes 0, which turns fit-to-page off for this
        // dimension.
        if( this.m_fitToWidth < 0 )
          this.m_fitToWidth = 0;
      }
    }
    public short FitToPageHeight
    {
      get { return this.m_fitToHeight; }
      set
      {
        this.m_fitToHeight = value;
        if( this.m_fitToHeight < 0 )
          this.m_fitToHeight = 0;
      }
    }

    public short Scale
    {
      get { return this.m_scale; }
      set
      {
        this.m_scale = value;
        // Clamps rather than rejects: 500 becomes 400 and 5 becomes 10.
        if( this.m_scale > 400 )
          this.m_scale = 400;

        if( this.m_scale < 10 )
          this.m_scale = 10;
      }
    }

    /// <summary>
    /// Created in the constructor for the owning worksheet and replaced only by Clone.
    /// </summary>
    public Margins Margins { get; private set; }

    /// <summary>
    /// These are sets, so inserting an existing break has no effect and the breaks are held without
    /// order.
    /// </summary>
    public HashSet<int> RowBreaks { get; private set; } = new HashSet<int>();
    public HashSet<int> ColumnBreaks { get; private set; } = new HashSet<int>();

    public bool DraftQuality { get; set; }
    public bool BlackAndWhite { get; set; }

    private bool m_isPageSetupWritten
    {
      // True when any page-setup value differs from what the writer omits: Portrait, Letter, zero
      // fit sizes, scale 100 and both flags off. When false, WritePageSetup writes nothing.
      get { return ( this.Orientation != OrientationType.Portrait ) || ( this.PaperSize != PaperSizeType.Letter ) || ( this.FitToPageHeight != 0 ) || ( this.FitToPageWidth != 0 ) || ( this.Scale != 100 ) || ( this.BlackAndWhite ) || ( this.DraftQuality ); }
    }

    public bool HorizontalCentered { get; set; }
    public bool VerticalCentered { get; set; }
    public bool Headings { get; set; }
    public bool GridLines { get; set; }

    private bool m_isPrintOptionsWritten
    {
      // Any one option set to true causes printOptions to be written.
      get { return ( this.HorizontalCentered ) || ( this.VerticalCentered ) || ( this.Headings ) || ( this.GridLines ); }
    }

    private short m_fitToPage
    {
      // 1 when either fit dimension is nonzero, e.g. width 1 and height 0 gives 1. This decides
      // whether pageSetUpPr is written and whether scale is left out.
      get { return ( this.FitToPageWidth != 0 || this.FitToPageHeight != 0 ) ? ( short )1 : ( short )0; }
    }

    public PageLayout( Worksheet worksheet )
      : base( worksheet )
    {
      this.Margins = new Margins( worksheet );
    }

    public void InsertPageBreaks( int row, int columns )
    {
      // The row is added first, so an out-of-range column throws after the row break is already
      // stored.
      this.InsertPageBreakRow( row );
      this.InsertPageBreakColumn( columns );
    }

    public void InsertPageBreakRow( int row )
    {
      // Negative ids throw, while 0 passes this check and is then ignored below because MIN_ROW is
      // 1.
      if( row < 0 || row > MAX_COLUMN )
        throw new InvalidDataException( "Page Break row is out of valid range " + row.ToString() );

      if( row < MIN_ROW )
        return;

      this.RowBreaks.Add( row );
    }

    public void InsertPageBreakColumn( int column )
    {
      // Same pattern as for rows: a negative id throws, and 0 is skipped without error.
      if( column < 0 || column > MAX_ROW )
        throw new InvalidDataException( "Page Break column is out of valid range " + column.ToString() );

      if( column < MIN_COLUMN )
        return;

      this.ColumnBreaks.Add( column );
    }

    public void InsertPageBreaksAtCell( string cellAddress )
    {
      // An address that CellAddressObject.Create cannot turn into an object yields null and throws
      // here.
      var cellAddressObject = CellAddressObject.Create( cellAddress );

      if( cellAddressObject == null )
        throw new InvalidDataException( "Cell address invalid " + cellAddress );

      // The column goes first, so if the row then throws, the column break stays added.
      this.InsertPageBreakColumn( cellAddressObject.ColumnId );
      this.InsertPageBreakRow( cellAddressObject.RowId );
    }

    public void RemovePageBreaks( int row, int columns )
    {
      this.RemovePageBreakRow( row );
      this.RemovePageBreakColumn( columns );
    }

    public void RemovePageBreakRow( int row )
    {
      // Removing an absent break does nothing; HashSet.Remove just returns false.
      this.RowBreaks.Remove( row );
    }

    public void RemovePageBreakColumn( int column )
    {
      this.ColumnBreaks.Remove( column );
    }

    public void RemovePageBreaksAtCell( string cellAddress )
    {
      var cellAddressObject = CellAddressObject.Create( cellAddress );

      if( cellAddressObject == null )
        throw new InvalidDataException( "Cell address invalid " + cellAddress );

      this.RemovePageBreakColumn( cellAddressObject.ColumnId );
      this.RemovePageBreakRow( cellAddressObject.RowId );
    }

    public void ResetAllPageBreaks()
    {
      this.RowBreaks.Clear();
      this.ColumnBreaks.Clear();
    }

    /// <summary>
    /// Expects the reader on the pageSetup element. Each attribute is applied only when present, so
    /// missing ones keep their current values.
    /// </summary>
    internal void ReadPageSetup( XmlReader xmlReader )
    {
      if( xmlReader == null )
        return;

      var orientation = xmlReader.GetAttribute( "orientation" );
      if( !string.IsNullOrEmpty( orientation ) )
      {
        // Capitalizes the first letter so a lowercase value such as "landscape" matches the enum
        // name "Landscape"; an unknown name makes Enum.Parse throw.
        this.Orientation = ( OrientationType )Enum.Parse( typeof( OrientationType ), ( Char.ToUpper( orientation[ 0 ] ) + orientation.Substring( 1 ) ) );
      }
      var paperSize = xmlReader.GetAttribute( "paperSize" );
      if( !string.IsNullOrEmpty( paperSize ) )
      {
        // The attribute holds a number, which Enum.Parse accepts as the underlying value even when
        // no named member has it.
        this.PaperSize = ( PaperSizeType )Enum.Parse( typeof( PaperSizeType ), paperSize );
      }
      var fitToWidth = xmlReader.GetAttribute( "fitToWidth" );
      if( !string.IsNullOrEmpty( fitToWidth ) )
      {
        // Goes through the property setter, so a negative value becomes 0; Int16.Parse throws on
        // text or on out-of-range numbers.
        this.FitToPageWidth = Int16.Parse( fitToWidth );
      }
      var fitToHeight = xmlReader.GetAttribute( "fitToHeight" );
      if( !string.IsNullOrEmpty( fitToHeight ) )
      {
        this.FitToPageHeight = Int16.Parse( fitToHeight );
      }
      var scale = xmlReader.GetAttribute( "scale" );
      if( !string.IsNullOrEmpty( scale ) )
      {
        // The setter clamps this too, so "5" is stored as 10.
        this.Scale = Int16.Parse( scale );
      }
    }

    internal void ReadPrintOptions( XmlReader xmlReader )
    {
      if( xmlReader == null )
        return;

      var headings = xmlReader.GetAttribute( "headings" );
      if( !string.IsNullOrEmpty( headings ) )
      {
        // Only the integer 1 gives true, and any other integer gives false. Non-integer text such
        // as "true" makes Int32.Parse throw.
        this.Headings = ( Int32.Parse( headings ) == 1 ) ? true : false;
      }

      var gridLines = xmlReader.GetAttribute( "gridLines" );
      if( !string.IsNullOrEmpty( gridLines ) )
      {
        this.GridLines = ( Int32.Parse( gridLines ) == 1 ) ? true : false;
      }
      var verticalCentered = xmlReader.GetAttribute( "verticalCentered" );
      if( !string.IsNullOrEmpty( verticalCentered ) )
      {
        this.VerticalCentered = ( Int32.Parse( verticalCentered ) == 1 ) ? true : false;
      }
      var horizontalCentered = xmlReader.GetAttribute( "horizontalCentered" );
      if( !string.IsNullOrEmpty( horizontalCentered ) )
      {
        this.HorizontalCentered = ( Int32.Parse( horizontalCentered ) == 1 ) ? true : false;
      }
    }

    internal void ReadBreaks( XmlReader xmlReader, BreakType type )
    {
      if( xmlReader == null )
        return;

      // Reads forward until the closing colBreaks or rowBreaks. Each brk goes into the set chosen
      // by type, not by the name of the enclosing element.
      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "brk" )
        {
          // A brk without an id attribute passes null to Int32.Parse, which throws.
          var id = Int32.Parse( xmlReader.GetAttribute( "id" ) );
          if( type == BreakType.Row )
          {
            this.RowBreaks.Add( id );
          }
          else
          {
            this.ColumnBreaks.Add( id );
          }
        }
        if( xmlReader.NodeType == XmlNodeType.EndElement && ( xmlReader.Name == "colBreaks" || xmlReader.Name == "rowBreaks" ) )
        {
          break;
        }
      }
    }

    internal void WritePageSetupPr( XmlWriter xmlWriter )
    {
      // Written only when fit-to-page is active, and then the attribute is always 1.
      if( xmlWriter == null || this.m_fitToPage == 0 )
        return;

      xmlWriter.WriteStartElement( "pageSetUpPr" );

      xmlWriter.WriteAttributeString( "fitToPage", "1" );

      xmlWriter.WriteEndElement();
    }

    internal void WritePageSetup( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( !this.m_isPageSetupWritten )
        return;

      xmlWriter.WriteStartElement( "pageSetup" );

      // Each attribute is written only when it differs from the default, matching the checks in
      // m_isPageSetupWritten.
      if( this.Orientation != OrientationType.Portrait )
      {
        // Lowercased to match what ReadPageSetup expects, so Landscape is written as "landscape".
        xmlWriter.WriteAttributeString( "orientation", Orientation.ToString().ToLower() );
      }

      if( this.PaperSize != PaperSizeType.Letter )
      {
        // Written as the enum's numeric value, which ReadPageSetup parses back.
        xmlWriter.WriteAttributeString( "paperSize", ( ( int )this.PaperSize ).ToString() );
      }

      if( this.FitToPageWidth != 0 )
      {
        xmlWriter.WriteAttributeString( "fitToWidth", this.FitToPageWidth.ToString() );
      }
      if( this.FitToPageHeight != 0 )
      {
        xmlWriter.WriteAttributeString( "fitToHeight", this.FitToPageHeight.ToString() );
      }
      if( this.Scale != 100 && m_fitToPage == 0 )
      {
        //scale cannot be set together with fit to page
        xmlWriter.WriteAttributeString( "scale", this.Scale.ToString() );
      }
      if( this.DraftQuality )
      {
        xmlWriter.WriteAttributeString( "draft", "1" );
      }

      if( this.BlackAndWhite )
      {
        xmlWriter.WriteAttributeString( "blackAndWhite", "1" );
      }
      // No namespace is passed, so the writer must resolve the r prefix from a declaration already
      // in scope.
      xmlWriter.WriteAttributeString( "r", "id", null, "rId1" );
      xmlWriter.WriteEndElement();
    }

    internal void WritePrintOptions( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( !this.m_isPrintOptionsWritten )
        return;

      xmlWriter.WriteStartElement( "printOptions" );

      // Only true options are written, each as "1", which ReadPrintOptions maps back to true.
      if( this.HorizontalCentered )
      {
        xmlWriter.WriteAttributeString( "horizontalCentered", "1" );
      }

      if( this.VerticalCentered )
      {
        xmlWriter.WriteAttributeString( "verticalCentered", "1" );
      }

      if( this.GridLines )
      {
        xmlWriter.WriteAttributeString( "gridLines", "1" );
      }

      if( this.Headings )
      {
        xmlWriter.WriteAttributeString( "headings", "1" );
      }

      xmlWriter.WriteEndElement();
    }

    internal void WritePageBreaks( XmlWriter writer )
    {
      if( writer == null )
        return;

      // Each break element is left out when its set is empty.
      if( this.RowBreaks.Count > 0 )
      {
        writer.WriteStartElement( "rowBreaks" );

        // Every break is written with man="1", so count and manualBreakCount are both the set
        // size.
        writer.WriteAttributeString( "count", RowBreaks.Count.ToString() );
        writer.WriteAttributeString( "manualBreakCount", RowBreaks.Count.ToString() );

        // HashSet enumeration order is not specified, so the brk elements may not be in ascending
        // id order.
        foreach( var row in this.RowBreaks )
        {
          writer.WriteStartElement( "brk" );
          writer.WriteAttributeString( "id", row.ToString() );
          writer.WriteAttributeString( "max", MAX_ROW.ToString() );
          writer.WriteAttributeString( "man", "1" );
          writer.WriteEndElement();
        }

        writer.WriteEndElement();
      }

      if( this.ColumnBreaks.Count > 0 )
      {
        writer.WriteStartElement( "colBreaks" );

        writer.WriteAttributeString( "count", ColumnBreaks.Count.ToString() );
        writer.WriteAttributeString( "manualBreakCount", ColumnBreaks.Count.ToString() );

        foreach( var column in this.ColumnBreaks )
        {
          writer.WriteStartElement( "brk" );
          writer.WriteAttributeString( "id", column.ToString() );
          writer.WriteAttributeString( "max", MAX_COLUMN.ToString() );
          writer.WriteAttributeString( "man", "1" );
          writer.WriteEndElement();
        }

        writer.WriteEndElement();
      }
    }

    internal PageLayout Clone( Worksheet worksheet )
    {
      // The constructor creates default margins, which are replaced below by a clone bound to the
      // target worksheet.
      var layout = new PageLayout( worksheet );

      layout.DraftQuality = this.DraftQuality;
      layout.BlackAndWhite = this.BlackAndWhite;
      layout.Headings = this.Headings;
      layout.GridLines = this.GridLines;
      layout.HorizontalCentered = this.HorizontalCentered;
      layout.VerticalCentered = this.VerticalCentered;
      layout.Orientation = this.Orientation;
      layout.PaperSize = this.PaperSize;
      // Assigned through the setters, which leave already-clamped values unchanged.
      layout.FitToPageWidth = this.FitToPageWidth;
      layout.FitToPageHeight = this.FitToPageHeight;
      layout.Scale = this.Scale;

      layout.Margins = this.Margins.Clone( worksheet );
      // These are new sets, so later break changes on either layout do not affect the other.
      layout.RowBreaks = new HashSet<int>( this.RowBreaks );
      layout.ColumnBreaks = new HashSet<int>( this.ColumnBreaks );

      return layout;
    }

    public bool Equals( PageLayout other )
    {
      // Compares every print setting, the margins and the break sets.
      return ( ( other != null ) &&
                ( other.Orientation == this.Orientation ) &&
                ( other.PaperSize == this.PaperSize ) &&
                ( other.FitToPageWidth == this.FitToPageWidth ) &&
                ( other.FitToPageHeight == this.FitToPageHeight ) &&
                ( other.Scale == this.Scale ) &&
                ( other.Margins.Equals( this.Margins ) == true ) &&
                ( other.BlackAndWhite == this.BlackAndWhite ) &&
                ( other.DraftQuality == this.DraftQuality ) &&
                ( other.HorizontalCentered == this.HorizontalCentered ) &&
                ( other.VerticalCentered == this.VerticalCentered ) &&
                ( other.Headings == this.Headings ) &&
                ( other.GridLines == this.GridLines ) &&
                ( other.RowBreaks.Count == this.RowBreaks.Count ) &&
                ( other.ColumnBreaks.Count == this.ColumnBreaks.Count ) &&
                ( other.RowBreaks.SetEquals( this.RowBreaks ) == true ) &&
                ( other.ColumnBreaks.SetEquals( this.ColumnBreaks ) == true ) );
    }

    public override bool Equals( object obj )
    {
      var other = obj as PageLayout;
      // Any object that is not a PageLayout, including null, is unequal.
      return other != null && this.Equals( other );
    }

    public override int GetHashCode()
    {
      // Uses the multiply-by-31 pattern. Every input is mutable, so the hash changes whenever a
      // setting or a break changes.
      var hash = 17;
      hash = ( hash * 31 ) + this.Orientation.GetHashCode();
      hash = ( hash * 31 ) + this.PaperSize.GetHashCode();
      hash = ( hash * 31 ) + this.FitToPageWidth.GetHashCode();
      hash = ( hash * 31 ) + this.FitToPageHeight.GetHashCode();
      hash = ( hash * 31 ) + this.Scale.GetHashCode();
      hash = ( hash * 31 ) + this.Margins.GetHashCode();
      // Hashes the set contents independently of order, so equal sets give equal hashes.
      hash = ( hash * 31 ) + this.RowBreaks.Aggregate( 0, ( a, v ) => a ^ v.GetHashCode() );
      hash = ( hash * 31 ) + this.ColumnBreaks.Aggregate( 0, ( a, v ) => a ^ v.GetHashCode() );
      hash = ( hash * 31 ) + this.BlackAndWhite.GetHashCode();
      hash = ( hash * 31 ) + this.DraftQuality.GetHashCode();
      hash = ( hash * 31 ) + this.HorizontalCentered.GetHashCode();
      hash = ( hash * 31 ) + this.VerticalCentered.GetHashCode();
      hash = ( hash * 31 ) + this.Headings.GetHashCode();
      hash = ( hash * 31 ) + this.GridLines.GetHashCode();

      return hash;
    }
  }
}
