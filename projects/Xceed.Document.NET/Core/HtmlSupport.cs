using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Xceed.Document.NET
{
  /// <summary>The rules of one HTML doctype that the DOM builder and serializer follow.</summary>
  public interface IHtmlDoctypeStrategy
  {
    string GetDoctypeDeclaration();
    string GetRootNamespace();
    string GetXmlDeclaration();
    bool RequiresFullBooleanAttributes { get; }
    string GetVoidElementClosing();
    bool RequiresXmlWellFormedness { get; }
    IDictionary<string, string> GetAdditionalNamespaces();
    bool IsVoidElement( string elementName );
    string NormalizeElementName( string name );
    string NormalizeAttributeName( string name );
    string SerializeAttributeValue( string name, string value );
    IList<string> ValidateElement( IHtmlElement element );
  }

  internal static class HtmlDoctypeStrategyExtensions
  {
    /// <summary>True for the XHTML doctypes: those that want well-formed XML.</summary>
    internal static bool IsXhtml( this IHtmlDoctypeStrategy strategy )
    {
      return strategy != null && strategy.RequiresXmlWellFormedness;
    }
  }

  /// <summary>An element of the HTML DOM, as a doctype strategy validates it.</summary>
  public interface IHtmlElement
  {
    string TagName { get; }
    IDictionary<string, string> Attributes { get; }
    IEnumerable<string> CssClasses { get; }
    IDictionary<string, string> InlineStyles { get; }
    IEnumerable<IHtmlElement> ChildElements { get; }
  }

  internal interface IHtmlDomVisitor
  {
    void VisitElement( HtmlDomElement element );
    void VisitText( HtmlDomText text );
    void VisitRawContent( HtmlDomRawContent rawContent );
    void VisitComment( HtmlDomComment comment );
  }

  /// <summary>Regular expressions of CSS values.</summary>
  internal static class CssRegexPatterns
  {
    internal const string LengthOnly = @"^[+-]?(\d+(\.\d+)?|\.\d+)(px|pt|pc|in|cm|mm|q|em|rem|ex|ch|vw|vh|vmin|vmax)$|^0$";
    internal const string LengthPercentage = @"^[+-]?(\d+(\.\d+)?|\.\d+)(px|pt|pc|in|cm|mm|q|em|rem|ex|ch|vw|vh|vmin|vmax|%)$|^0$";
    internal const string ObliqueAngle = @"^oblique(\s+[+-]?(\d+(\.\d+)?|\.\d+)(deg|grad|rad|turn))?$";
  }

  /// <summary>A CSS value parser that accepts one of a set of keywords.</summary>
  internal class KeywordParser
  {
    private readonly HashSet<string> m_keywords;

    internal KeywordParser( IEnumerable<string> keywords )
    {
      m_keywords = new HashSet<string>( keywords ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase );
    }

    internal virtual bool IsValid( string value )
    {
      return value != null && m_keywords.Contains( value.Trim() );
    }
  }

  /// <summary>A CSS value parser that accepts a keyword or a value matching a pattern.</summary>
  internal class KeywordOrRegexParser : KeywordParser
  {
    private readonly Regex m_regex;
    private readonly bool m_allowGlobalKeywords;

    internal KeywordOrRegexParser( IEnumerable<string> keywords, string pattern, bool allowGlobalKeywords, bool ignoreCase )
      : base( keywords )
    {
      m_regex = pattern == null ? null : new Regex( pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None );
      m_allowGlobalKeywords = allowGlobalKeywords;
    }

    internal override bool IsValid( string value )
    {
      if( value == null )
        return false;
      var trimmed = value.Trim();
      if( m_allowGlobalKeywords && ( trimmed == "inherit" || trimmed == "initial" || trimmed == "unset" ) )
        return true;
      return base.IsValid( trimmed ) || ( m_regex != null && m_regex.IsMatch( trimmed ) );
    }
  }
}
