// STAND-IN, not the product's engine. Word page layout to PDF is an engine that would outgrow its
// callers; this plain writer lets DocPDF (058) and Document.ConvertToPdfInternal run: it writes the
// body's paragraphs and table cells in document order through Xceed.Pdf's text and table layout, on
// pages of the last section's size and margins. No Word fidelity: headings are larger and bold, runs
// keep bold, italic and size; no images, fields, headers, footers, numbering or floating objects.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Color = Xceed.Drawing.Color;
using FontStyle = Xceed.Drawing.FontStyle;
using PdfBorder = Xceed.Pdf.Layout.Border;
using PdfFont = Xceed.Drawing.Font;
using PdfStyle = Xceed.Pdf.Layout.Style;
using SolidBrush = Xceed.Drawing.SolidBrush;
using PdfDocument = Xceed.Pdf.Document;
using PdfPage = Xceed.Pdf.Page;
using PdfTable = Xceed.Pdf.Layout.Table.Table;
using PdfText = Xceed.Pdf.Layout.Text.Text;

namespace Xceed.Document.NET
{
  public partial class Document
  {
    internal static void ConvertToPdfInternal( Document document, string fileName, string password )
    {
      // Made in memory first, so a refusal (such as Xceed.Pdf's licence) leaves no file.
      var memory = new MemoryStream();
      ConvertToPdfInternal( document, memory, password );
      File.WriteAllBytes( fileName, memory.ToArray() );
    }

    /// <summary>Writes the document as PDF to the stream; a password is not supported and is ignored.</summary>
    internal static void ConvertToPdfInternal( Document document, Stream stream, string password )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );
      var section = document.LastSection;
      var pdf = new PdfDocument();
      pdf.Options = Xceed.Pdf.DocumentOption.Compress;
      var page = new PdfPageInfo( pdf, 1, section );
      foreach( var element in document.Xml.Elements() )
      {
        if( element.Name == w + "p" )
          page = new PdfParagraph( new Paragraph( document, element, 0 ) ).Draw( page );
        else if( element.Name == w + "tbl" )
          page = DrawTable( new Table( document, element ), page );
      }
      pdf.Generate( stream );
    }

    /// <summary>
    /// A grid of equal columns across the text width, each cell holding its paragraphs' runs; each
    /// row goes on the next page when it does not fit.
    /// </summary>
    private static PdfPageInfo DrawTable( Table table, PdfPageInfo page )
    {
      var rows = table.Rows;
      int columnCount = rows.Select( r => r.Cells.Count ).DefaultIfEmpty( 0 ).Max();
      if( columnCount == 0 )
        return page;
      var line = new PdfBorder( 0.5f, Color.Black );
      foreach( var row in rows )
      {
        var pdfTable = new PdfTable();
        pdfTable.Left = page.Left;
        pdfTable.Top = page.Top;
        pdfTable.Width = page.TextWidth;
        var pdfRow = pdfTable.AddRow();
        foreach( var cell in row.Cells )
        {
          var pdfCell = pdfRow.AddCell();
          pdfCell.Width = page.TextWidth / columnCount;
          pdfCell.WidthIsFixed = true;
          pdfCell.Paddings.Left = pdfCell.Paddings.Right = pdfCell.Paddings.Top = pdfCell.Paddings.Bottom = 3;
          pdfCell.Borders.Left = pdfCell.Borders.Right = pdfCell.Borders.Top = pdfCell.Borders.Bottom = line;
          var text = pdfCell.AddText();
          var paragraphs = cell.Paragraphs;
          for( int i = 0; i < paragraphs.Count; i++ )
            new PdfParagraph( paragraphs[ i ] ).AddRuns( text, i < paragraphs.Count - 1 );
        }
        pdfTable.Measure( page.Graphics );
        if( page.Top + pdfTable.Height > page.Bottom && !page.IsEmpty )
        {
          page = page.Next();
          pdfTable.Top = page.Top;
          pdfTable.Measure( page.Graphics );
        }
        pdfTable.Draw( page.Graphics );
        page.Advance( pdfTable.Height );
      }
      page.Advance( PdfParagraph.SpaceAfter );
      return page;
    }
  }

  /// <summary>A paragraph as the PDF writer lays it out: its runs in a text block across the page.</summary>
  internal class PdfParagraph
  {
    internal const float SpaceAfter = 6f;
    private const string FontFamily = "DejaVu Sans";
    private readonly Paragraph m_paragraph;

    internal PdfParagraph( Paragraph paragraph )
    {
      m_paragraph = paragraph;
    }

    internal Paragraph GetOriginalParagraph()
    {
      return m_paragraph;
    }

    /// <summary>Draws the paragraph at the page's current top, on the next page when it does not fit.</summary>
    internal PdfPageInfo Draw( PdfPageInfo page )
    {
      var text = this.CreateText( page );
      text.Measure( page.Graphics );
      if( page.Top + text.Height > page.Bottom && !page.IsEmpty )
      {
        page = page.Next();
        text = this.CreateText( page );
        text.Measure( page.Graphics );
      }
      text.Draw( page.Graphics );
      page.Advance( text.Height + SpaceAfter );
      return page;
    }

    private PdfText CreateText( PdfPageInfo page )
    {
      var text = new PdfText();
      text.Left = page.Left;
      text.Top = page.Top;
      text.Width = page.TextWidth;
      this.AddRuns( text, false );
      return text;
    }

    /// <summary>Adds each run's text with its font; a paragraph with no text keeps one empty line.</summary>
    internal void AddRuns( PdfText text, bool newLineAfter )
    {
      var styleId = m_paragraph.StyleId ?? string.Empty;
      int headingLevel;
      bool isHeading = styleId.StartsWith( "Heading", StringComparison.OrdinalIgnoreCase ) && int.TryParse( styleId.Substring( 7 ), out headingLevel );
      float defaultSize = isHeading ? 16f : ( float )m_paragraph.Document.GetDocDefaultFontSize();
      bool any = false;
      foreach( var run in m_paragraph.Xml.Descendants( Document.w + "r" ) )
      {
        var value = string.Concat( run.Elements().Select( e => e.Name == Document.w + "t" ? e.Value : e.Name == Document.w + "tab" ? "\t" : e.Name == Document.w + "br" ? "\n" : string.Empty ) );
        if( value.Length == 0 )
          continue;
        var rPr = run.Element( Document.w + "rPr" );
        var size = rPr?.Element( Document.w + "sz" )?.Attribute( Document.w + "val" )?.Value;
        var style = FontStyle.Regular;
        if( isHeading || IsOn( rPr, "b" ) )
          style |= FontStyle.Bold;
        if( IsOn( rPr, "i" ) )
          style |= FontStyle.Italic;
        var font = new PdfFont( FontFamily, size == null ? defaultSize : float.Parse( size, CultureInfo.InvariantCulture ) / 2f, style );
        text.AddContent( value, new PdfStyle( font, new SolidBrush( Color.Black ), null ) );
        any = true;
      }
      if( !any )
        text.AddContent( " ", new PdfStyle( new PdfFont( FontFamily, defaultSize ), new SolidBrush( Color.Black ), null ) );
      if( newLineAfter )
        text.AddContent( "\n" );
    }

    private static bool IsOn( XElement rPr, string name )
    {
      var element = rPr?.Element( Document.w + name );
      var value = element?.Attribute( Document.w + "val" )?.Value;
      return element != null && value != "0" && value != "false";
    }
  }

  /// <summary>A page of the PDF being written: its number, size, margins and the top of what is left.</summary>
  internal class PdfPageInfo
  {
    private readonly PdfDocument m_pdf;
    private readonly Section m_section;

    internal PdfPageInfo( PdfDocument pdf, int pageNumber, Section section )
    {
      m_pdf = pdf;
      m_section = section;
      this.PageNumber = pageNumber;
      this.Width = ( float )section.PageWidth;
      this.Height = ( float )section.PageHeight;
      this.Page = pdf.Pages.Add( this.Width, this.Height );
      this.Top = ( float )section.MarginTop;
    }

    internal int PageNumber { get; private set; }
    internal float Width { get; private set; }
    internal float Height { get; private set; }
    internal PdfPage Page { get; private set; }
    internal Xceed.Pdf.Graphics Graphics { get { return this.Page.Graphics; } }
    internal float Top { get; private set; }
    internal float Left { get { return ( float )m_section.MarginLeft; } }
    internal float TextWidth { get { return this.Width - this.Left - ( float )m_section.MarginRight; } }
    internal float Bottom { get { return this.Height - ( float )m_section.MarginBottom; } }
    internal bool IsEmpty { get { return this.Top <= ( float )m_section.MarginTop; } }

    internal void Advance( float height )
    {
      this.Top += height;
    }

    internal PdfPageInfo Next()
    {
      return new PdfPageInfo( m_pdf, this.PageNumber + 1, m_section );
    }
  }
}
