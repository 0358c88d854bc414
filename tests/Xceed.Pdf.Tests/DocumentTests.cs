using System;
using System.IO;

using Xceed.Drawing;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Jobs 1 to 3: create a document with pages, write it to a file and to streams; stream and
  /// font options, document information and metadata; RC4 encryption.
  /// </summary>
  public class DocumentTests
  {
    private static Document TwoPages()
    {
      Document document = PdfTestHelper.NewDocument();
      Page first = document.Pages.Add();
      Page second = document.Pages.Add( 420, 595 );

      second.Rotate = PageRotate.Angle90;
      first.Graphics.Font = new Xceed.Drawing.Font( "DejaVu Sans", 12 );
      first.Graphics.DrawString( 72, 72, "First page" );
      second.Graphics.Font = new Xceed.Drawing.Font( "DejaVu Sans", 12 );
      second.Graphics.DrawString( 72, 72, "Second page" );
      return document;
    }

    [Fact]
    public void CreatesPagesAndSavesToFileAndStream()
    {
      string file = PdfTestHelper.TempFile( "pages.pdf" );

      TwoPages().Generate( file );
      PdfTestHelper.Check( file );

      string info = PdfTestHelper.Tool( "pdfinfo", "-f 1 -l 2 \"" + file + "\"" );

      Assert.Matches( @"Pages:\s+2\n", info );
      Assert.Matches( @"Page\s+1 size:\s+612 x 792 pts", info );
      Assert.Matches( @"Page\s+2 size:\s+420 x 595 pts", info );
      Assert.Matches( @"Page\s+2 rot:\s+90", info );

      string text = PdfTestHelper.Text( file );

      Assert.Contains( "First page", text );
      Assert.Contains( "Second page", text );

      // A seekable stream is written directly; the same bytes as the file.
      MemoryStream memory = new MemoryStream();

      TwoPages().Generate( memory );
      string streamed = PdfTestHelper.TempFile( "stream.pdf" );
      File.WriteAllBytes( streamed, memory.ToArray() );
      PdfTestHelper.Check( streamed );
      Assert.Contains( "Second page", PdfTestHelper.Text( streamed ) );
    }

    [Fact]
    public void NonSeekableStreamGetsTheDocumentThroughMemory()
    {
      string file = PdfTestHelper.TempFile( "forward.pdf" );

      using( FileStream target = new FileStream( file, FileMode.Create ) )
      {
        TwoPages().Generate( new ForwardOnlyStream( target ) );
      }
      PdfTestHelper.Check( file );
      Assert.Contains( "First page", PdfTestHelper.Text( file ) );
    }

    [Fact]
    public void FailedWriteToSeekableStreamIsReported()
    {
      // Before, the error was swallowed and the document generated a second time after the
      // part already written.
      Assert.Throws<IOException>( () => TwoPages().Generate( new FailOnceStream() ) );
    }

    [Fact]
    public void OptionsCompressEncodeEmbedSubsetAndUnicodeMap()
    {
      Document document = PdfTestHelper.NewDocument();

      document.Options = DocumentOption.Compress | DocumentOption.Encode | DocumentOption.EmbedBasicFonts |
                         DocumentOption.SubsetFonts | DocumentOption.AddUnicodeMap;

      Graphics g = document.Pages.Add().Graphics;

      // "serif" is in the basic font list; fontconfig gives DejaVu Serif (fonts-dejavu-core).
      g.Font = new Xceed.Drawing.Font( "serif", 14 );
      g.DrawString( 72, 72, "Compressed text" );

      string file = PdfTestHelper.TempFile( "options.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string raw = PdfTestHelper.Raw( file );

      Assert.Contains( "/Filter [ /ASCII85Decode /FlateDecode ]", raw );
      Assert.DoesNotContain( "Compressed text", raw );
      Assert.Contains( "Compressed text", PdfTestHelper.Text( file ) );

      // name type encoding emb sub uni: a basic font embedded as a subset, with a ToUnicode map
      string fonts = PdfTestHelper.Tool( "pdffonts", "\"" + file + "\"" );

      Assert.Matches( @"\+\S+\s+TrueType\s+.*yes\s+yes\s+yes", fonts );
    }

    [Fact]
    public void BasicFontIsNotEmbeddedWithoutTheOption()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;

      g.Font = new Xceed.Drawing.Font( "Arial", 14 );
      g.DrawString( 72, 72, "Plain" );

      string file = PdfTestHelper.TempFile( "basic.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );
      Assert.Matches( @"TrueType\s+.*no\s+no\s+no", PdfTestHelper.Tool( "pdffonts", "\"" + file + "\"" ) );
    }

    [Fact]
    public void InfoAndMetadata()
    {
      Document document = PdfTestHelper.NewDocument();

      document.Info.Title = "Quarterly (draft) report";
      document.Info.Author = "Zoë Writer";
      document.Info.Subject = "Tests";
      document.Info.Keywords = "pdf, xunit";
      document.Info.Creator = "Xceed.Pdf.Tests";
      document.Info.CreationDate = new DateTime( 2024, 3, 1, 9, 5, 7 );
      document.Pages.Add();

      string file = PdfTestHelper.TempFile( "info.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string info = PdfTestHelper.Tool( "pdfinfo", "\"" + file + "\"" );

      Assert.Matches( @"Title:\s+Quarterly \(draft\) report\n", info );
      Assert.Matches( @"Author:\s+Zoë Writer\n", info );
      Assert.Matches( @"Subject:\s+Tests\n", info );
      Assert.Matches( @"Keywords:\s+pdf, xunit\n", info );
      Assert.Matches( @"Creator:\s+Xceed.Pdf.Tests\n", info );
      Assert.Matches( @"CreationDate:\s+Fri Mar\s+1 09:05:07 2024", info );

      string metadata = PdfTestHelper.Tool( "pdfinfo", "-meta \"" + file + "\"" );

      Assert.Contains( "<dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">Quarterly (draft) report</rdf:li>", metadata );
      Assert.Contains( "<pdf:Keywords>pdf, xunit</pdf:Keywords>", metadata );
    }

    [Fact]
    public void Rc4EncryptionWithPermissions()
    {
      Document document = PdfTestHelper.NewDocument();

      document.Options = DocumentOption.Encrypt | DocumentOption.Compress | DocumentOption.SubsetFonts | DocumentOption.AddUnicodeMap;
      document.Encrypt.Permissions = DocumentPermission.Print | DocumentPermission.Copy;
      document.Encrypt.Owner = "owner";
      document.Info.Title = "Secret title";

      // Every kind of object with a string or stream: page content, font file, ToUnicode map,
      // metadata, template, image.
      Template stamp = new Template( document, 100, 20 );

      stamp.Graphics.Font = new Xceed.Drawing.Font( "DejaVu Sans", 10 );
      stamp.Graphics.DrawString( 0, 0, "Stamp ÿ" );

      Graphics g = document.Pages.Add().Graphics;
      Xceed.Drawing.Bitmap bitmap = new Xceed.Drawing.Bitmap( 4, 4 );

      g.Font = new Xceed.Drawing.Font( "DejaVu Sans", 12 );
      g.DrawString( 72, 72, "Encrypted text (RC4)" );
      g.DrawTemplate( stamp, 72, 120 );
      g.DrawImage( Xceed.Drawing.Image.FromBitmap( bitmap ), new Xceed.Pdf.Utils.FlateRGBImageCompressor(), 72, 200, 40, 40 );

      string file = PdfTestHelper.TempFile( "encrypted.pdf" );

      document.Generate( file );

      string check = PdfTestHelper.Check( file );

      Assert.Contains( "R = 2", check );
      Assert.Contains( "P = -44", check );
      Assert.Contains( "extract for any purpose: allowed", check );
      Assert.Contains( "modify anything: not allowed", check );
      Assert.DoesNotContain( "Secret title", PdfTestHelper.Raw( file ) );
      Assert.Contains( "Encrypted text (RC4)", PdfTestHelper.Text( file ) );
      Assert.Contains( "Stamp ÿ", PdfTestHelper.Text( file ) );
      Assert.Contains( "image", PdfTestHelper.Tool( "pdfimages", "-list \"" + file + "\"" ) );
      Assert.Matches( @"Title:\s+Secret title\n", PdfTestHelper.Tool( "pdfinfo", "\"" + file + "\"" ) );
      // The owner password opens it too.
      PdfTestHelper.Check( file, "owner" );
    }

    /// <summary>
    /// A stream that can only be written forward: Length throws.
    /// </summary>
    private class ForwardOnlyStream : System.IO.Stream
    {
      internal ForwardOnlyStream( System.IO.Stream target )
      {
        _target = target;
      }

      public override bool CanRead { get { return false; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override void Flush() { _target.Flush(); }
      public override int Read( byte[] buffer, int offset, int count ) { throw new NotSupportedException(); }
      public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
      public override void SetLength( long value ) { throw new NotSupportedException(); }
      public override void Write( byte[] buffer, int offset, int count ) { _target.Write( buffer, offset, count ); }

      private System.IO.Stream _target;
    }

    /// <summary>
    /// A seekable stream whose first write past the header fails, as a disk that fills and then
    /// frees up would.
    /// </summary>
    private class FailOnceStream : MemoryStream
    {
      public override void WriteByte( byte value ) { Fail(); base.WriteByte( value ); }
      public override void Write( byte[] buffer, int offset, int count ) { Fail(); base.Write( buffer, offset, count ); }

      private void Fail()
      {
        if( !_failed && Length > 20 )
        {
          _failed = true;
          throw new IOException( "Write failed" );
        }
      }

      private bool _failed;
    }
  }
}
