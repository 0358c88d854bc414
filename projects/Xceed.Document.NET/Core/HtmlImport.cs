using System.Collections.Generic;
using System.Linq;

namespace Xceed.Document.NET
{
  internal static partial class HtmlToWords
  {
    /// <summary>
    /// Appends the HTML's body to the container: each top-level node becomes a paragraph or a
    /// list, and each table a table whose cells take their content. Returns what was added; empty
    /// for empty HTML.
    /// </summary>
    internal static List<DocumentElement> InsertHtml( Document document, Container container, string html )
    {
      var inserted = new List<DocumentElement>();
      List<HtmlNode> nodes;
      if( !TryParse( html, out nodes ) || nodes == null )
        return inserted;
      foreach( var node in nodes )
        InsertNode( document, container, node, inserted );
      return inserted;
    }

    private static void InsertNode( Document document, Container container, HtmlNode node, List<DocumentElement> inserted )
    {
      var tag = node as HtmlTag;
      // A group of inline nodes comes as a tag with no name: its nodes share one paragraph.
      if( tag != null && string.IsNullOrEmpty( tag.TagName ) )
      {
        var paragraph = CreateParagraph( document );
        foreach( var child in tag.Children )
          ConvertHtmlNodeToDocumentElement( document, paragraph, child, paragraph );
        if( paragraph.Xml.Elements( Document.w + "r" ).Any() || paragraph.Xml.Elements( Document.w + "hyperlink" ).Any() )
          inserted.Add( container.InsertParagraph( MarkFormatting( paragraph ) ) );
        return;
      }
      if( tag != null && tag.TagName == "table" )
      {
        inserted.Add( InsertTable( document, container, tag ) );
        return;
      }
      if( tag != null && HTMLHelperFunctions.IsGenericBlockElementTag( tag.TagName ) && tag.GetDescendants().Any( d => d.TagName == "table" || HTMLList.IsList( d.TagName ) || HTMLHelperFunctions.IsBlockElement( d.TagName ) ) )
      {
        // A div, section... of blocks: each child is a block of its own.
        CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( tag, null );
        foreach( var child in tag.Children )
          InsertNode( document, container, child, inserted );
        return;
      }
      var element = ConvertHtmlNodeToDocumentElement( document, null, node );
      var list = element as List;
      if( list != null )
      {
        AppendListItems( container, list );
        inserted.Add( list );
      }
      else if( element is Paragraph )
        inserted.Add( container.InsertParagraph( MarkFormatting( ( Paragraph )element ) ) );
    }

    /// <summary>The list's items in order, each followed by the items of the lists nested in it.</summary>
    private static void AppendListItems( Container container, List list )
    {
      foreach( var item in list.Items )
      {
        container.AppendElement( item.Xml );
        foreach( var nested in item.ListsAfter )
          AppendListItems( container, nested );
      }
    }

    /// <summary>The default run formatting CreateParagraph gives a paragraph becomes its mark's (pPr/rPr).</summary>
    private static Paragraph MarkFormatting( Paragraph paragraph )
    {
      var rPr = paragraph.Xml.Element( Document.w + "rPr" );
      if( rPr != null )
      {
        rPr.Remove();
        paragraph.Properties.Add( rPr );
      }
      return paragraph;
    }

    /// <summary>The table's rows (in thead, tbody, tfoot or directly under it) and their td/th cells.</summary>
    private static Table InsertTable( Document document, Container container, HtmlTag tableTag )
    {
      CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( tableTag, null );
      var rows = tableTag.GetChildrenTags().SelectMany( t => t.TagName == "tr" ? new[] { t } : ( t.TagName == "thead" || t.TagName == "tbody" || t.TagName == "tfoot" ) ? t.GetChildrenTags().Where( r => r.TagName == "tr" ).ToArray() : new HtmlTag[ 0 ] ).ToList();
      var cells = rows.Select( r => r.GetChildrenTags().Where( c => c.TagName == "td" || c.TagName == "th" ).ToList() ).ToList();
      int columnCount = cells.Select( r => r.Count ).DefaultIfEmpty( 0 ).Max();
      var table = container.InsertTable( rows.Count, System.Math.Max( columnCount, 1 ) );
      var structure = new ParsedTableStructure();
      var converter = HtmlTableUnitConverter.CreateInstance();
      converter.SetPageWidthFromDocument( document );
      structure.AnalyzeTable( tableTag, rows, converter );
      table.ApplyComputedDimensions( structure, converter );
      for( int row = 0; row < rows.Count; row++ )
      {
        CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( rows[ row ], null );
        for( int column = 0; column < cells[ row ].Count; column++ )
        {
          var cellTag = cells[ row ][ column ];
          CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( cellTag, null );
          var paragraph = table.Rows[ row ].Cells[ column ].Paragraphs[ 0 ];
          if( cellTag.TagName == "th" )
            ProcessTagStyles( cellTag, paragraph );
          foreach( var child in cellTag.Children )
            ParseHtmlNode( document, paragraph, child, paragraph );
        }
      }
      return table;
    }
  }
}
