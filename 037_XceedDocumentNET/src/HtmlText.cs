/*
 * A leaf node of the HTML tree that holds raw text; OuterHtml and InnerText both return it
 * unchanged, with no escaping.
 */
namespace Xceed.Document.NET
{
    internal class HtmlText : HtmlNode
    {
        internal string Text { get; set; }

        internal HtmlText(string text, HtmlNode parent = null)
        {
            this.Text = text;
            this.Parent = parent;
        }

        internal override string OuterHtml => this.Text;

        internal override string InnerText => this.Text;
    }
}
