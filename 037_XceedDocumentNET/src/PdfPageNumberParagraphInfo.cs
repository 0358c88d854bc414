/*
 * Holds a PdfParagraph together with its PdfPageInfo, a page-reference id taken from the
 * paragraph's source XML, and a settable reference number.
 */
namespace Xceed.Document.NET
{
  internal class PdfPageNumberParagraphInfo
  {
    internal PdfParagraph PdfParagraph
    {
      get;
      set;
    }

    internal PdfPageInfo PdfPageInfo
    {
      get;
      set;
    }

    internal string PageRefId
    {
      get;
      set;
    }

    internal int PageRefNumber
    {
      get;
      set;
    }

    internal PdfPageNumberParagraphInfo()
    {
    }

    internal PdfPageNumberParagraphInfo( PdfPageInfo pdfPageInfo, PdfParagraph pdfParagraph )
    {
      this.PdfPageInfo = pdfPageInfo;
      this.PdfParagraph = pdfParagraph;

      // The id is read from the underlying paragraph's XML, so pdfParagraph must not be null;
      // PageRefNumber is left at 0 here.
      this.PageRefId = TableOfContents.GetPageRefInstrTextBookmarkId( pdfParagraph.GetOriginalParagraph().Xml );
    }
  }
}
