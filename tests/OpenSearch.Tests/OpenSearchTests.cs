using System;
using System.IO;
using System.Linq;
using OpenSearch;
using OpenSearch.Osdd;
using Xunit;

namespace OpenSearch.Tests
{
  public class OpenSearchTests
  {
    /// <summary>
    /// Two Url elements: the first sets indexOffset but has no rel, the second has rel="collection"
    /// and one required parameter. Once parsed, each &amp;amp; is a plain '&amp;' in the template.
    /// </summary>
    internal const string Description =
      "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
      "<OpenSearchDescription xmlns=\"http://a9.com/-/spec/opensearch/1.1/\">" +
      "<ShortName>Books</ShortName><Description>Search the books</Description><Tags>books library</Tags>" +
      "<Contact>admin@example.com</Contact><AdultContent>false</AdultContent><Language>en-us</Language>" +
      "<Url type=\"application/atom+xml\" indexOffset=\"0\" template=\"http://example.com/search?q={searchTerms}&amp;start={startIndex?}&amp;format=atom\"/>" +
      "<Url type=\"application/rss+xml\" rel=\"collection\" template=\"http://example.com/rss?q={searchTerms}\"/>" +
      "</OpenSearchDescription>";

    /// <summary>
    /// The second entry has no relevance score and an empty updated element, so the defaults and
    /// the tolerance for empty dates are exercised.
    /// </summary>
    internal const string Atom =
      "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
      "<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:opensearch=\"http://a9.com/-/spec/opensearch/1.1/\" xmlns:relevance=\"http://a9.com/-/opensearch/extensions/relevance/1.0/\">" +
      "<title>Results for cats</title><id>urn:results</id><updated>2026-12-01T10:00:00Z</updated>" +
      "<opensearch:totalResults>42</opensearch:totalResults><opensearch:startIndex>11</opensearch:startIndex><opensearch:itemsPerPage>2</opensearch:itemsPerPage>" +
      "<entry><title>First cat</title><id>urn:1</id><updated>2026-12-01T10:00:00Z</updated><relevance:score>0.75</relevance:score><summary>one</summary></entry>" +
      "<entry><title>Second cat</title><id>urn:2</id><updated/></entry>" +
      "</feed>";

    /// <summary>
    /// lastBuildDate is not in the RFC 822 form that pubDate uses, so the parser must accept both
    /// forms. There is no startIndex element.
    /// </summary>
    internal const string Rss =
      "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
      "<rss version=\"2.0\" xmlns:opensearch=\"http://a9.com/-/spec/opensearch/1.1/\"><channel>" +
      "<title>Dogs</title><link>http://example.com/</link><description>Results for dogs</description>" +
      "<lastBuildDate>Tue Dec 01 10:00:00 Z 2026</lastBuildDate>" +
      "<opensearch:totalResults>3</opensearch:totalResults>" +
      "<item><title>A dog</title><link>http://example.com/1</link><description>woof</description><pubDate>Tue, 01 Dec 2026 10:00:00 GMT</pubDate></item>" +
      "</channel></rss>";

    [Fact]
    public void DescriptionDocumentIsParsed()
    {
      var osdd = new OpenSearchDescriptionDocument( Description );

      Assert.Equal( "Books", osdd.ShortName );
      Assert.Equal( "Search the books", osdd.Description );
      Assert.Equal( new[] { "books", "library" }, osdd.Tags.ToArray() );
      Assert.Equal( "en-us", osdd.Languages.Single() );
      Assert.Equal( 2, osdd.Urls.Count );
      Url atom = osdd.Urls.First();
      Assert.Equal( "application/atom+xml", atom.MimeType );
      Assert.Equal( 0, atom.IndexOffset );
      // Neither pageOffset nor rel is given on the first Url, so the OpenSearch defaults apply:
      // page offset 1 and relation "results".
      Assert.Equal( 1, atom.PageOffset );
      Assert.Equal( "results", atom.Relation );
      Assert.Equal( "collection", osdd.Urls.Last().Relation );
    }

    [Fact]
    public void TemplateParametersKeepTheirKindAndNamespace()
    {
      // Parameters come in template order: searchTerms, startIndex? and then the literal
      // format=atom. A name with no prefix falls in the OpenSearch namespace.
      var parameters = new OpenSearchDescriptionDocument( Description ).Urls.First().Template.TemplateParameters.ToArray();

      Assert.Equal( TemplateParameterKind.RequiredSubstitution, parameters[ 0 ].Kind );
      Assert.Equal( "searchTerms", parameters[ 0 ].SubstitutionParameterValue.Parameter );
      Assert.Equal( Constants.NSOpenSearch, parameters[ 0 ].SubstitutionParameterValue.Namespace );
      Assert.Equal( TemplateParameterKind.OptionalSubstitution, parameters[ 1 ].Kind );
      Assert.Equal( "startIndex", parameters[ 1 ].SubstitutionParameterValue.Parameter );
      Assert.Equal( TemplateParameterKind.Literal, parameters[ 2 ].Kind );
      Assert.Equal( "atom", parameters[ 2 ].ParameterValue );
    }

    [Fact]
    public void SearchUrlIsBuiltFromTheTemplateAndTerms()
    {
      string path = Path.GetTempFileName();
      try
      {
        File.WriteAllText( path, Description );
        // RequestFactory takes a path, so the description goes through a temporary file. The
        // finally block deletes it even when an assertion fails.
        var factory = new RequestFactory( path );
        // The '&' in the term must become %26, or it would read as a parameter separator. Spaces
        // become '+'.
        factory.SubstituteSearchTermInTemplate( "black cats & dogs" );

        // Unfilled optional parameters are left out; literals stay.
        Assert.Equal( "http://example.com/search?q=black+cats+%26+dogs&format=atom", factory.GetBestTemplateMatch().AbsoluteUri );
      }
      finally
      {
        File.Delete( path );
      }
    }

    [Fact]
    public void ADescriptionOpenForReadingElsewhereLoads()
    {
      string path = Path.GetTempFileName();
      try
      {
        File.WriteAllText( path, Description );

        // Another reader holds the file, sharing it for reading only.
        using( new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.Read ) )
        {
          // The other handle shares the file for reading only, so this load works only if the
          // factory opens the file read-only.
          var factory = new RequestFactory( path );
          factory.SubstituteSearchTermInTemplate( "cats" );

          Assert.Equal( "http://example.com/search?q=cats&format=atom", factory.GetBestTemplateMatch().AbsoluteUri );
        }
      }
      finally
      {
        File.Delete( path );
      }
    }

    [Fact]
    public void AtomFeedIsParsed()
    {
      // Response accepts a stream as well as a string.
      var response = new Response( new MemoryStream( System.Text.Encoding.UTF8.GetBytes( Atom ) ) );

      Assert.Equal( "Results for cats", response.Title );
      Assert.Equal( 42, response.TotalResponseCount );
      Assert.Equal( 11, response.StartIndex );
      Assert.Equal( 2, response.ItemsPerPage );
      var items = response.Items.ToArray();
      Assert.Equal( new[] { "First cat", "Second cat" }, items.Select( i => i.Title ).ToArray() );
      Assert.Equal( 0.75, items[ 0 ].Relevance );
      // An entry without relevance:score gets relevance 1.
      Assert.Equal( 1, items[ 1 ].Relevance );
      Assert.Equal( "urn:2", items[ 1 ].Id );
    }

    [Fact]
    public void RssFeedIsParsedWithTheOpenSearchDateForm()
    {
      var response = new Response( Rss );

      Assert.Equal( "Dogs", response.Title );
      Assert.Equal( "Results for dogs", response.Description );
      Assert.Equal( 3, response.TotalResponseCount );
      // The feed has no startIndex, so the value defaults to 1.
      Assert.Equal( 1, response.StartIndex );
      var item = response.Items.Single();
      Assert.Equal( "A dog", item.Title );
      Assert.Equal( new DateTime( 2026, 12, 1, 10, 0, 0 ), item.Published );
      // Only the date part is compared, in UTC, so the time-zone form of lastBuildDate does not
      // matter.
      Assert.Equal( new DateTime( 2026, 12, 1 ), response.LastUpdated.UtcDateTime.Date );
    }

    [Fact]
    public void TemplateWithoutQueryPartCannotBeInstantiated()
    {
      // Without its query string, the template has no parameters and cannot be instantiated.
      var osdd = new OpenSearchDescriptionDocument( Description.Replace( "http://example.com/rss?q={searchTerms}", "http://example.com/rss" ) );

      Assert.Empty( osdd.Urls.Last().Template.TemplateParameters );
      Assert.Throws<UriFormatException>( () => osdd.Urls.Last().Template.InstantiateTemplate() );
    }
  }
}
