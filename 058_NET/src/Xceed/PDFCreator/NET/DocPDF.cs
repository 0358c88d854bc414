using System;
using System.Xml.Linq;
using Xceed.Document.NET;

namespace Xceed.PDFCreator.NET
{
  public class DocPDF : Document.NET.Document
  {
    internal DocPDF( Document.NET.Document document, XElement xml ) : base(document, xml) { }//Do not remove, used internally

    /// <summary>
    /// Creates a PDF document.
    /// </summary>
    /// <param name="filename">Name of the PDF file.</param>
    /// <returns></returns>
    public static DocPDF Create( string filename )
    {
      Xceed.Document.NET.Document document = new DocPDF(null, null);
      // The engine may replace the document through the ref argument, so the result is cast back
      // to DocPDF.
      Xceed.Document.NET.Document.PrepareDocument( ref document, DocumentTypes.PDF );
      document._filename = filename;
      return document as DocPDF;
    }

    /// <summary>
    /// Returns a new DocPDF holding a copy of this document, so changes to the result leave the
    /// original as it is.
    /// </summary>
    public override Xceed.Document.NET.Document Copy()
    {
      this.Flush();
      Xceed.Document.NET.Document copy = new DocPDF( null, null );
      copy.Open( new System.IO.MemoryStream( _memoryStream.ToArray() ) );
      copy._filename = _filename;
      copy._stream = _stream;
      return copy;
    }

    /// <summary>
    /// Save the PDF document.
    /// </summary>
    /// <param name="password">Password protection to apply to the PDF document (Not supported yet).</param>
    public override void Save( string password = "" )
    {
      // A file name takes priority over a stream when both are set.
      if( !String.IsNullOrEmpty( Document._filename ) )
      {
        ConvertToPdfInternal( this, Document._filename, null );
      }
      else if( Document._stream != null )
      {
        ConvertToPdfInternal( this, Document._stream, null );
      }
      else
      {
        throw new InvalidOperationException( "Saving needs to be done to a document or a stream." );
      }
    }
  }
}
