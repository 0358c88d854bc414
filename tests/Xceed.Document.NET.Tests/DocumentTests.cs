using System;
using System.IO;
using System.Linq;
using Xunit;
using Xceed.Document.NET;

namespace Xceed.Document.NET.Tests
{
  public class DocumentTests
  {
    public DocumentTests()
    {
      TestHelpers.Unlock();
    }

    [Fact]
    public void FormattedParagraphs_AreReadBackByPythonDocx_AndByLoad()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      document.InsertParagraph( "Title line" ).Heading( HeadingType.Heading1 );
      // Runs keep their append order, so the python-docx check reads bold from run 1 and the
      // italic red run from run 3. The null formatting leaves run 2 plain.
      document.InsertParagraph( "Plain, " ).Append( "bold", new Formatting { Bold = true } ).Append( " and ", null )
        .Append( "red italic 14", new Formatting { Italic = true, Size = 14, FontColor = Xceed.Drawing.Color.Parse( 255, 0, 0 ) } );
      document.Save();

      var output = TestHelpers.Docx( path,
        "for p in doc.paragraphs: print(p.style.name + '|' + p.text)\n" +
        "r = doc.paragraphs[1].runs\n" +
        "print(r[1].bold, r[3].italic, r[3].font.size.pt, r[3].font.color.rgb)" );
      // python-docx reports the style name "Heading 1", while Load exposes the style id
      // "Heading1", hence the two spellings. Size 14 is stored as 28 half-points and read back as
      // 14.0. Red 255,0,0 is written as hex FF0000.
      Assert.Equal( "Heading 1|Title line\nNormal|Plain, bold and red italic 14\nTrue True 14.0 FF0000", output );

      var loaded = Document.Load( path );
      Assert.Equal( new[] { "Title line", "Plain, bold and red italic 14" }, loaded.Paragraphs.Select( p => p.Text ).ToArray() );
      Assert.Equal( "Heading1", loaded.Paragraphs[ 0 ].StyleId );
    }

    [Fact]
    public void TableAndList_AreReadBack()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var table = document.InsertTable( 2, 3 );
      for( int row = 0; row < 2; row++ )
        for( int column = 0; column < 3; column++ )
          table.Rows[ row ].Cells[ column ].Paragraphs[ 0 ].Append( "r" + row + "c" + column );
      table.SetBorder( TableBorderType.Top, "double", 12, Xceed.Drawing.Color.Parse( 0, 0, 255 ) );
      var list = document.AddList( new ListOptions { ListType = ListItemType.Numbered } );
      list.AddListItem( "first" ).AddListItem( "nested", 1 ).AddListItem( "second" );
      document.InsertParagraph().InsertListAfterSelf( list );
      document.Save();

      var output = TestHelpers.Docx( path,
        "t = doc.tables[0]\n" +
        "print(';'.join(c.text for row in t.rows for c in row.cells))\n" +
        "print(','.join(p.style.name + ':' + p.text for p in doc.paragraphs if p.text))\n" +
        "print(doc.part.numbering_part.element.xml.count('<w:abstractNum '))" );
      // The empty paragraph that carries the list is filtered out by "if p.text". One list gives
      // exactly one abstractNum.
      Assert.Equal( "r0c0;r0c1;r0c2;r1c0;r1c1;r1c2\nList Paragraph:first,List Paragraph:nested,List Paragraph:second\n1", output );

      var body = TestHelpers.Part( path, "word/document.xml" ).Root;
      var top = body.Descendants( TestHelpers.W + "tblBorders" ).Single().Element( TestHelpers.W + "top" );
      Assert.Equal( "double", top.Attribute( TestHelpers.W + "val" ).Value );
      Assert.Equal( "0000FF", top.Attribute( TestHelpers.W + "color" ).Value );
      var levels = body.Descendants( TestHelpers.W + "ilvl" ).Select( e => e.Attribute( TestHelpers.W + "val" ).Value );
      // The nested item sits at level 1 between the two level-0 items.
      Assert.Equal( new[] { "0", "1", "0" }, levels.ToArray() );
      var numbering = TestHelpers.Part( path, "word/numbering.xml" ).Root;
      Assert.Equal( "decimal", numbering.Descendants( TestHelpers.W + "numFmt" ).First().Attribute( TestHelpers.W + "val" ).Value );
    }

    [Fact]
    public void PictureSectionAndHeader_AreReadBack()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var section = document.Sections[ 0 ];
      section.PageWidth = 595;
      section.PageHeight = 842;
      section.MarginLeft = 36;
      section.AddHeader().InsertParagraph( "Header text" );
      var image = document.AddImage( new MemoryStream( HelperFunctions.BlankPng ), ".png" );
      document.InsertParagraph( "Picture: " ).AppendPicture( image, 72, 36 );
      document.Save();

      var output = TestHelpers.Docx( path,
        "s = doc.sections[0]\n" +
        "print(s.page_width.pt, s.page_height.pt, s.left_margin.pt)\n" +
        "print(s.header.paragraphs[0].text)\n" +
        "print(len(doc.inline_shapes), doc.inline_shapes[0].width.pt, doc.inline_shapes[0].height.pt)" );
      // Page sizes, the margin and the picture size are given in points and come back unchanged as
      // .pt values.
      Assert.Equal( "595.0 842.0 36.0\nHeader text\n1 72.0 36.0", output );
    }

    [Fact]
    public void Txt_InAndOut()
    {
      var txt = TestHelpers.TempFile( ".txt" );
      // The blank middle line must stay an empty paragraph, both on load and when written back to
      // text.
      File.WriteAllLines( txt, new[] { "one", "", "three" } );
      var document = Document.Load( txt );
      Assert.Equal( new[] { "one", "", "three" }, document.Paragraphs.Select( p => p.Text ).ToArray() );

      var docx = Path.ChangeExtension( txt, ".docx" );
      document.SaveAs( docx );
      var output = TestHelpers.Docx( docx, "print('|'.join(p.text for p in doc.paragraphs))" );
      Assert.Equal( "one||three", output );

      var back = Path.Combine( Path.GetDirectoryName( txt ), "back.txt" );
      Document.Load( docx ).SaveAs( back );
      Assert.Equal( new[] { "one", "", "three" }, File.ReadAllLines( back ) );
    }

    [Fact]
    public void CoreAndCustomProperties_AreSavedAndLoaded()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      document.AddCoreProperty( "dc:title", "Report" );
      document.AddCustomProperty( new CustomProperty( "Pages", 12 ) );
      document.AddCustomProperty( new CustomProperty( "Client", "ACME" ) );
      // A core property name without a namespace prefix is refused.
      Assert.Throws<ArgumentException>( () => document.AddCoreProperty( "title", "no prefix" ) );
      document.Save();

      Assert.Equal( "Report", TestHelpers.Docx( path, "print(doc.core_properties.title)" ) );
      var loaded = Document.Load( path );
      Assert.Equal( "Report", loaded.CoreProperties[ "dc:title" ] );
      // The custom value comes back as an int. A double or a string would fail this comparison
      // against 12.
      Assert.Equal( 12, loaded.CustomProperties[ "Pages" ].Value );
      Assert.Equal( "ACME", loaded.CustomProperties[ "Client" ].Value );
    }

    [Fact]
    public void LoadingAFileThatIsNotADocx_GivesFileFormatException()
    {
      var path = TestHelpers.TempFile();
      // Plain text in a file that is not a zip package.
      File.WriteAllText( path, "not a zip package" );
      Assert.Throws<FileFormatException>( () => Document.Load( path ) );
    }
  }
}
