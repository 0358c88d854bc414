using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>The CSS of an HTML import: the document's style sheet and the properties each tag gets from it.</summary>
  internal static class CSSManager
  {
    /// <summary>Selector (tag, .class, #id) to its declarations, from the document's style elements.</summary>
    internal static Dictionary<string, Dictionary<string, string>> CssProperties { get; set; } = new Dictionary<string, Dictionary<string, string>>( StringComparer.OrdinalIgnoreCase );

    /// <summary>
    /// Only text inside style elements is read here. Style attributes are applied in
    /// BuildElementProperties.
    /// </summary>
    internal static Dictionary<string, Dictionary<string, string>> GetDocumentCSSProperties( string html )
    {
      var result = new Dictionary<string, Dictionary<string, string>>( StringComparer.OrdinalIgnoreCase );
      foreach( Match style in Regex.Matches( html ?? string.Empty, @"<style[^>]*>(.*?)</style>", RegexOptions.Singleline | RegexOptions.IgnoreCase ) )
      {
        // Comments are stripped first, so braces or commas inside them do not split rules.
        var css = Regex.Replace( style.Groups[ 1 ].Value, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline );
        // Selector text runs to '{', and declarations run to the first '}'. "h1, p { color: red }"
        // gives both h1 and p the color.
        foreach( Match rule in Regex.Matches( css, @"([^{}]+)\{([^}]*)\}" ) )
        {
          var declarations = ParseDeclarations( rule.Groups[ 2 ].Value );
          foreach( var selector in rule.Groups[ 1 ].Value.Split( ',' ).Select( s => s.Trim() ).Where( s => s.Length > 0 ) )
          {
            Dictionary<string, string> existing;
            if( !result.TryGetValue( selector, out existing ) )
              result[ selector ] = existing = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
            // A selector seen again in a later rule keeps its earlier properties and takes the
            // later values where they conflict.
            UpdateAttributesProperties( existing, declarations );
          }
        }
      }
      return result;
    }

    internal static Dictionary<string, string> ParseDeclarations( string declarations )
    {
      var result = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
      foreach( var declaration in ( declarations ?? string.Empty ).Split( ';' ) )
      {
        int colon = declaration.IndexOf( ':' );
        // colon > 0 skips empty names and parts with no colon. Only the first colon splits, so
        // "background: url(a:b)" keeps "url(a:b)". Names are lowercased, and a repeated name keeps
        // its last value.
        if( colon > 0 )
          result[ declaration.Substring( 0, colon ).Trim().ToLowerInvariant() ] = declaration.Substring( colon + 1 ).Trim();
      }
      return result;
    }

    /// <summary>
    /// The tag's properties: the style sheet's for its name, classes and id, then its own style
    /// attribute; sorted into its inherited and non-inherited maps (both set, empty when it has
    /// none). Null when it has none.
    /// </summary>
    internal static Dictionary<string, string> BuildElementProperties( HtmlTag tag )
    {
      var properties = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
      // Later selectors override earlier ones, in this order: the tag, every .class, every
      // tag.class, #id, and then the style attribute.
      var selectors = new List<string> { tag.TagName };
      var classes = HTMLHelperFunctions.GetAttributeValue( tag, "class" );
      if( !string.IsNullOrEmpty( classes ) )
        selectors.AddRange( classes.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ).Select( c => "." + c ).Concat( classes.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ).Select( c => tag.TagName + "." + c ) ) );
      var id = HTMLHelperFunctions.GetAttributeValue( tag, "id" );
      if( !string.IsNullOrEmpty( id ) )
        selectors.Add( "#" + id );
      foreach( var selector in selectors )
      {
        Dictionary<string, string> declarations;
        // CssProperties is static and shared by every call, so whatever it holds at that moment is
        // applied.
        if( CssProperties != null && selector != null && CssProperties.TryGetValue( selector, out declarations ) )
          UpdateAttributesProperties( properties, declarations );
      }
      // The non-inherited map's style attribute is applied last, so it wins over the inherited
      // map's.
      foreach( var map in new[] { tag.InheritedAttributes, tag.NonInheritedAttributes } )
      {
        Dictionary<string, string> style;
        if( map != null && map.TryGetValue( "style", out style ) )
          UpdateAttributesProperties( properties, style );
      }
      // Both maps are always replaced, left empty when nothing applies, even when the return value
      // is null.
      tag.InheritedAttributesProperties = properties.Where( p => tag.IsInheritedProperty( p.Key ) ).ToDictionary( p => p.Key, p => p.Value );
      tag.NonInheritedAttributesProperties = properties.Where( p => !tag.IsInheritedProperty( p.Key ) ).ToDictionary( p => p.Key, p => p.Value );
      return properties.Count == 0 ? null : properties;
    }

    internal static void UpdateAttributesProperties( Dictionary<string, string> target, Dictionary<string, string> source )
    {
      if( target == null || source == null )
        return;
      foreach( var property in source )
        target[ property.Key ] = property.Value;
    }

    /// <summary>
    /// The tag's own properties win; inherited ones it lacks come from the properties handed down
    /// (or the parent tag's).
    /// </summary>
    internal static void MergeAttributesFollowingCSSPrecedenceOrder( HtmlTag tag, Dictionary<string, string> inheritedProperties = null )
    {
      // Rebuilding first makes the tag's own values current. Handed-down values then only fill
      // inherited properties the tag lacks.
      BuildElementProperties( tag );
      // Explicit inheritedProperties replace the parent's properties rather than adding to them.
      var inherited = inheritedProperties ?? ( tag.Parent as HtmlTag )?.InheritedAttributesProperties;
      var own = tag.InheritedAttributesProperties ?? new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
      if( inherited != null )
        foreach( var property in inherited.Where( p => tag.IsInheritedProperty( p.Key ) && !own.ContainsKey( p.Key ) ) )
          own[ property.Key ] = property.Value;
      tag.InheritedAttributesProperties = own;
    }

    /// <summary>Splits a list-style shorthand into its image, position and type.</summary>
    internal static void GetListStyleCompositeProperties( string value, out string listStyleImage, out string listStylePosition, out string listStyleType )
    {
      listStyleImage = null;
      listStylePosition = null;
      listStyleType = null;
      // url(...) stays one token even with spaces. "square inside url(a.png)" gives type square,
      // position inside and image url(a.png). Any other token counts as the type, and the last one
      // wins.
      foreach( var token in Regex.Matches( value ?? string.Empty, @"url\([^)]*\)|\S+" ).Cast<Match>().Select( m => m.Value ) )
      {
        if( token.StartsWith( "url(" ) ) listStyleImage = token;
        else if( token == "inside" || token == "outside" ) listStylePosition = token;
        else listStyleType = token;
      }
    }
  }

  internal static class HTMLHelperFunctions
  {
    private static readonly HashSet<string> BlockElements = new HashSet<string>( StringComparer.OrdinalIgnoreCase )
    { "address", "article", "aside", "blockquote", "body", "dd", "details", "dialog", "div", "dl", "dt", "fieldset", "figcaption", "figure", "footer", "form",
      "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "nav", "ol", "p", "pre", "section", "table", "tbody", "thead", "tfoot", "tr", "td", "th", "ul", "html" };
    private static readonly HashSet<string> GenericBlockElements = new HashSet<string>( StringComparer.OrdinalIgnoreCase )
    { "div", "section", "article", "aside", "header", "footer", "main", "nav", "body", "html", "form", "fieldset", "figure", "details", "dialog", "address" };
    private static readonly HashSet<string> VoidElements = new HashSet<string>( StringComparer.OrdinalIgnoreCase )
    { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };

    /// <summary>
    /// This is one shared instance, so a change to it affects every later use.
    /// </summary>
    internal static Formatting DefaultHmtLParagraphFormatting { get; } = new Formatting { Size = 12, FontFamily = new Font( "Times New Roman" ) };

    internal static bool IsTag( string token )
    {
      // A tag has at least three characters: '<', then a letter or '/', and a final '>'. "<p>" and
      // "</p>" pass; "<!-- x -->" and "<>" do not.
      return token != null && token.Length > 2 && token[ 0 ] == '<' && token[ token.Length - 1 ] == '>' && ( char.IsLetter( token[ 1 ] ) || token[ 1 ] == '/' );
    }

    internal static string GetTagName( string token )
    {
      var match = Regex.Match( token ?? string.Empty, @"^<\s*/?\s*([A-Za-z][A-Za-z0-9:-]*)" );
      // The name is lowercased. The result is an empty string when the token does not start like a
      // tag.
      return match.Success ? match.Groups[ 1 ].Value.ToLowerInvariant() : string.Empty;
    }

    internal static bool IsSelfClosingTag( string token )
    {
      // Void elements count as self-closing without a slash, so "<br>" is true. "<img src=x />" is
      // true through the slash left after trimming '>' and spaces.
      return token != null && ( token.TrimEnd( '>' ).TrimEnd().EndsWith( "/" ) || VoidElements.Contains( GetTagName( token ) ) );
    }

    internal static bool IsBlockElement( string tagName ) { return tagName != null && BlockElements.Contains( tagName ); }
    /// <summary>
    /// Every name outside the block list counts as inline, unknown names included.
    /// </summary>
    internal static bool IsInlineElement( string tagName ) { return tagName != null && !BlockElements.Contains( tagName ); }
    internal static bool IsGenericBlockElementTag( string tagName ) { return tagName != null && GenericBlockElements.Contains( tagName ); }
    internal static bool IsNonGenericBlockElementTag( string tagName ) { return IsBlockElement( tagName ) && !IsGenericBlockElementTag( tagName ); }

    internal static HeadingType GetHeadingType( string tagName )
    {
      int level;
      // h1 to h9 are accepted, and the cast relies on HeadingType keeping Heading1 at 0. Anything
      // else throws.
      if( tagName != null && tagName.Length == 2 && char.ToLowerInvariant( tagName[ 0 ] ) == 'h' && int.TryParse( tagName.Substring( 1 ), out level ) && level >= 1 && level <= 9 )
        return ( HeadingType )( level - 1 );
      throw new ArgumentException( tagName + " is not a heading tag." );
    }

    /// <summary>A CSS length in points: px, pt, em (of the parent size, 12pt by default), %, in, cm, mm.</summary>
    internal static double? ConvertToPoints( string value, double? parentSize )
    {
      // This accepts a number with an optional unit, and no unit means points. 16px gives 12,
      // 1.5em with no parent size gives 18, 50% gives 6, 1in gives 72, 2.54cm gives 72, and 1pc
      // gives 12. Anything else gives null.
      var match = Regex.Match( ( value ?? string.Empty ).Trim().ToLowerInvariant(), @"^([+-]?(\d+(\.\d*)?|\.\d+))\s*(px|pt|em|rem|%|in|cm|mm|pc)?$" );
      if( !match.Success )
        return null;
      double number = double.Parse( match.Groups[ 1 ].Value, CultureInfo.InvariantCulture );
      double parent = parentSize ?? 12d;
      switch( match.Groups[ 4 ].Value )
      {
        case "px": return number * 0.75;
        // rem uses the parent size, just like em.
        case "em": case "rem": return number * parent;
        case "%": return number * parent / 100;
        case "in": return number * 72;
        case "cm": return number * 72 / 2.54;
        case "mm": return number * 72 / 25.4;
        case "pc": return number * 12;
        default: return number;
      }
    }

    /// <summary>The tag's inherited and non-inherited properties in one map.</summary>
    internal static Dictionary<string, string> MergeProperties( HtmlTag tag )
    {
      CSSManager.BuildElementProperties( tag );
      // After the rebuild, the two maps split one set by IsInheritedProperty, so their keys do not
      // overlap.
      var result = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
      CSSManager.UpdateAttributesProperties( result, tag.InheritedAttributesProperties );
      CSSManager.UpdateAttributesProperties( result, tag.NonInheritedAttributesProperties );
      return result;
    }

    /// <summary>The run formatting from the tag and its ancestors: b/strong, i/em, color, font-size, font-family, font-weight, font-style.</summary>
    internal static Formatting ConvertAttributesToFormatting( HtmlTag tag, Paragraph paragraph )
    {
      var formatting = new Formatting();
      // The loop walks up from the tag. Each property comes from the nearest tag that sets it, and
      // outer tags only fill what is still null.
      for( var current = tag; current != null; current = current.Parent as HtmlTag )
      {
        var name = current.TagName?.ToLowerInvariant();
        if( formatting.Bold == null && ( name == "b" || name == "strong" ) ) formatting.Bold = true;
        if( formatting.Italic == null && ( name == "i" || name == "em" ) ) formatting.Italic = true;
        // Stored inherited properties are used when present. Otherwise the tag's full property set
        // is built.
        var properties = current.InheritedAttributesProperties ?? CSSManager.BuildElementProperties( current );
        if( properties == null )
          continue;
        string value;
        // Numeric weights compare as strings, so three-digit values from "600" to "900" are bold
        // and "400" is not. Any other value, "normal" included, sets false and stops outer tags
        // from making the run bold.
        if( formatting.Bold == null && properties.TryGetValue( "font-weight", out value ) ) formatting.Bold = value == "bold" || value == "bolder" || ( value.Length == 3 && value.CompareTo( "600" ) >= 0 );
        if( formatting.Italic == null && properties.TryGetValue( "font-style", out value ) ) formatting.Italic = value == "italic" || value == "oblique";
        // No parent size is passed, so em and % resolve against 12 pt. "2em" gives 24 whatever the
        // parent's size.
        if( formatting.Size == null && properties.TryGetValue( "font-size", out value ) ) formatting.Size = ConvertToPoints( value, null );
        // Only the first family is kept, trimmed of spaces and quotes. "\"My Font\", serif" gives
        // My Font.
        if( formatting.FontFamily == null && properties.TryGetValue( "font-family", out value ) ) formatting.FontFamily = new Font( value.Split( ',' )[ 0 ].Trim( ' ', '"', '\'' ) );
        // An unrecognized color gives null, so an outer tag may still set one.
        if( formatting.FontColor == null && properties.TryGetValue( "color", out value ) ) formatting.FontColor = ParseColor( value );
      }
      return formatting;
    }

    private static Color? ParseColor( string value )
    {
      var hex = Regex.Match( value ?? string.Empty, @"^#([0-9a-fA-F]{6}|[0-9a-fA-F]{3})$" );
      if( hex.Success )
      {
        var digits = hex.Groups[ 1 ].Value;
        // Three digits are doubled and FF is put in front: #abc becomes aabbcc, parsed as
        // FFaabbcc.
        if( digits.Length == 3 )
          digits = string.Concat( digits.Select( c => new string( c, 2 ) ) );
        return Color.Parse( int.Parse( "FF" + digits, NumberStyles.HexNumber ) );
      }
      // Only the first three numbers are read, so an rgba alpha is ignored.
      var rgb = Regex.Match( value ?? string.Empty, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)" );
      if( rgb.Success )
        return Color.Parse( int.Parse( rgb.Groups[ 1 ].Value ), int.Parse( rgb.Groups[ 2 ].Value ), int.Parse( rgb.Groups[ 3 ].Value ) );
      var named = System.Drawing.Color.FromName( value ?? string.Empty );
      // This matches System.Drawing color names such as red. An unknown name is not a known color
      // and gives null.
      return named.IsKnownColor ? Color.Parse( named.R, named.G, named.B ) : ( Color? )null;
    }

    internal static void AppendContentToParagraph( Paragraph paragraph, HtmlTag parent, string text )
    {
      if( paragraph == null || string.IsNullOrEmpty( text ) )
        return;
      // Entities are decoded before appending. With no parent tag, the text gets no run
      // formatting.
      paragraph.Append( System.Net.WebUtility.HtmlDecode( text ), parent == null ? null : ConvertAttributesToFormatting( parent, paragraph ) );
    }

    /// <summary>text-align and the vertical margins of the tag, on the paragraph.</summary>
    internal static void ApplyParagraphProperties( Paragraph paragraph, HtmlTag tag )
    {
      var properties = MergeProperties( tag );
      string value;
      if( properties.TryGetValue( "text-align", out value ) )
      {
        // justify maps to both. Any other value, start and end included, gives left.
        var justification = value == "center" ? "center" : value == "right" ? "right" : value == "justify" ? "both" : "left";
        // The old jc is removed so that the paragraph keeps a single one.
        paragraph.Properties.Element( Document.w + "jc" )?.Remove();
        paragraph.Properties.Add( new XElement( Document.w + "jc", new XAttribute( Document.w + "val", justification ) ) );
      }
      if( properties.TryGetValue( "margin-bottom", out value ) )
      {
        // Relative units resolve against 12 pt here too.
        var points = ConvertToPoints( value, null );
        if( points.HasValue )
          paragraph.LineSpacingAfter = ( float )points.Value;
      }
    }

    /// <summary>An img tag's picture (a local file or a base64 data URI) at its width and height.</summary>
    internal static void InsertPictureInParagraph( Paragraph paragraph, HtmlTag tag )
    {
      var source = HTMLHelperFunctions.GetAttributeValue( tag, "src" );
      if( string.IsNullOrEmpty( source ) )
        return;
      Image image;
      var data = Regex.Match( source, @"^data:image/(\w+);base64,(.*)$", RegexOptions.Singleline );
      // The MIME subtype becomes the extension: data:image/png;base64,... is added as ".png".
      if( data.Success )
        image = paragraph.Document.AddImage( new MemoryStream( Convert.FromBase64String( data.Groups[ 2 ].Value ) ), "." + data.Groups[ 1 ].Value );
      else if( File.Exists( source ) )
        image = paragraph.Document.AddImage( source );
      else
        return;
      // Bare digits are read as pixels, so width="200" gives 150 pt. Without a usable width, 100
      // is used. Without a height, the width is used.
      var width = ConvertToPoints( HTMLHelperFunctions.GetAttributeValue( tag, "width" ) is string w && Regex.IsMatch( w, @"^\d+$" ) ? w + "px" : HTMLHelperFunctions.GetAttributeValue( tag, "width" ), null ) ?? 100;
      var height = ConvertToPoints( HTMLHelperFunctions.GetAttributeValue( tag, "height" ) is string h && Regex.IsMatch( h, @"^\d+$" ) ? h + "px" : HTMLHelperFunctions.GetAttributeValue( tag, "height" ), null ) ?? width;
      paragraph.AppendPicture( image, width, height );
    }

    /// <summary>A plain attribute's value: the parser keeps it under the key "value".</summary>
    internal static string GetAttributeValue( HtmlTag tag, string name )
    {
      // The inherited map is searched first. Each attribute maps to a dictionary holding its text
      // under "value".
      Dictionary<string, string> properties;
      string value;
      foreach( var map in new[] { tag.InheritedAttributes, tag.NonInheritedAttributes } )
        if( map != null && map.TryGetValue( name, out properties ) && properties.TryGetValue( "value", out value ) )
          return value;
      return null;
    }

    /// <summary>An a tag as a w:hyperlink to its href, with the tag's text.</summary>
    internal static void InsertLinkInParagraph( Paragraph paragraph, HtmlTag tag )
    {
      var href = HTMLHelperFunctions.GetAttributeValue( tag, "href" );
      var text = System.Net.WebUtility.HtmlDecode( tag.InnerText ?? string.Empty );
      // Without an href, the decoded text goes in as a plain, unformatted run.
      if( string.IsNullOrEmpty( href ) )
      {
        paragraph.Append( text );
        return;
      }
      // The relationship lives on the paragraph's own part when it has one, and on the main part
      // otherwise, since r:id resolves against the part holding it.
      var part = paragraph.PackagePart ?? paragraph.Document.PackagePart;
      // The target is external, and the href may be relative or absolute.
      var id = part.CreateRelationship( new Uri( href, UriKind.RelativeOrAbsolute ), TargetMode.External, Document.RelTypeBase + "hyperlink", HelperFunctions.NewRelationshipId() ).Id;
      // The link is appended at the end of the paragraph. Color and underline are set directly on
      // the run, and xml:space="preserve" keeps the text's outer spaces.
      paragraph.Xml.Add( new XElement( Document.w + "hyperlink", new XAttribute( Document.r + "id", id ),
        new XElement( Document.w + "r", new XElement( Document.w + "rPr", new XElement( Document.w + "color", new XAttribute( Document.w + "val", "0563C1" ) ),
          new XElement( Document.w + "u", new XAttribute( Document.w + "val", "single" ) ) ),
          new XElement( Document.w + "t", new XAttribute( XNamespace.Xml + "space", "preserve" ), text ) ) ) );
    }
  }
}
