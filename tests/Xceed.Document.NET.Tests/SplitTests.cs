using System.IO;
using System.Linq;
using Xunit;

namespace Xceed.Document.NET.Tests
{
  public class SplitTests
  {
    public SplitTests()
    {
      TestHelpers.Unlock();
    }

    private static Document ThreeChapters()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      foreach( var name in new[] { "One", "Two", "Three" } )
      {
        document.InsertParagraph( "Chapter " + name ).Heading( HeadingType.Heading1 );
        document.InsertParagraph( "Text of " + name );
      }
      return document;
    }

    [Fact]
    public void Job3_SplitByHeading_GivesThreeDocumentsWithTheirText()
    {
      var pieces = ThreeChapters().Split( new HeadingSplitOptions() );

      Assert.Equal( 3, pieces.Count );
      var folder = Path.GetDirectoryName( TestHelpers.TempFile() );
      for( int i = 0; i < 3; i++ )
      {
        var path = Path.Combine( folder, "piece" + i + ".docx" );
        pieces[ i ].SaveAs( path );
        var name = new[] { "One", "Two", "Three" }[ i ];
        Assert.Equal( "Heading 1|Chapter " + name + "\nNormal|Text of " + name + "\nChapter " + name,
          TestHelpers.Docx( path, "for p in doc.paragraphs: print(p.style.name + '|' + p.text)\nprint(doc.core_properties.title)" ) );
      }
    }

    [Fact]
    public void Job3_SplitWithNoMatchingHeading_GivesTheWholeDocument()
    {
      var pieces = ThreeChapters().Split( new HeadingSplitOptions { SpecificHeadingLevels = new System.Collections.Generic.List<int> { 2 } } );

      Assert.Single( pieces );
      Assert.Equal( 6, pieces[ 0 ].Paragraphs.Count );
    }
  }
}
