/*
 * Moves plain text between files and documents, one line per paragraph: ExportToTxt writes each
 * string as a line, and TxtToWord appends each file line as a new paragraph.
 */
using System.IO;
using System.Collections.Generic;

namespace Xceed.Document.NET
{
    internal static class TxtConverter
    {
        internal static void  ExportToTxt( IEnumerable<string> paragraphs, string txtPath )
        {
            File.WriteAllLines(txtPath, paragraphs);
        }

        internal static void TxtToWord( ref Document document, string filename )
        {
            foreach ( string par in File.ReadAllLines(filename))
                document.InsertParagraph(par);

        }
    }
}
