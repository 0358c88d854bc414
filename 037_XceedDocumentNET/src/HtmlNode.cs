using System.Xml.XPath;

namespace Xceed.Document.NET
{
  /// <summary>
  /// A tree node that can be navigated with XPath.
  /// </summary>
  internal class HtmlNode : IXPathNavigable
  {
    internal HtmlNode Parent { get; set; }

    internal virtual string OuterHtml { get; }
    internal virtual string InnerText { get; }

    ///<summary>
    /// Creates a navigator for traversing the HTML tree.
    ///</summary>
    public virtual XPathNavigator CreateNavigator( )
    {
      // Each call returns a new navigator rooted at this node.
      return new HtmlNodeXPathNavigator( this );
    }
  }
}
