using System;
using System.IO;
using OpenSearch;

namespace Examples
{
  /// <summary>
  /// opensearch &lt;description.xml&gt; &lt;feed.xml&gt; &lt;search terms&gt;: prints the search URL the
  /// description's first template gives for the terms, then the titles of the result feed (Atom or RSS).
  /// </summary>
  public static class OpenSearchExample
  {
    public static int Run( string[] args )
    {
      if( args.Length < 3 )
      {
        Console.Error.WriteLine( "usage: opensearch <description.xml> <feed.xml> <search terms>" );
        return 2;
      }

      var factory = new RequestFactory( args[ 0 ] );
      factory.SubstituteSearchTermInTemplate( string.Join( " ", args, 2, args.Length - 2 ) );
      Console.WriteLine( "Search URL: " + factory.GetBestTemplateMatch() );

      using( var feed = File.OpenRead( args[ 1 ] ) )
      {
        var response = new Response( feed );
        Console.WriteLine( "Results: " + response.Title + " (" + response.TotalResponseCount + " in all)" );
        foreach( IResponseItem item in response.Items )
          Console.WriteLine( "  " + item.Title );
      }

      return 0;
    }
  }
}
