/*
 * Declares two internal drawing operations, one for text and one for a Table, each placed against
 * a PdfParagraph between top and bottom margins; the table call also takes a drawn-line count and
 * a starting PdfPageInfo.
 */
using System;
using Xceed.Pdf.Layout.Text;

namespace Xceed.Document.NET
{
    internal interface PdfIDrawContent
    {
        void DrawText(
            Text text,
            PdfParagraph paragraph,
            float marginTop,
            float marginBottom,
            Boolean isParagraphKeepingLinesTogether,
            Boolean isContinuingFromLastPage = false );

        void DrawPdfTable(
            Table table,
            PdfParagraph paragraph,
            float marginTop,
            float marginBottom,
            Int32 paragraphDrawnLines,
            PdfPageInfo initialCurrentPdfPageInfo );

    }

}
