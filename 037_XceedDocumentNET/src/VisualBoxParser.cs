/*
 * Recognizes five visual box keywords, from content-box through border-area.
 */
namespace Xceed.Document.NET
{
    using Xceed.Utils.Exceptions;
    internal class VisualBoxParser : KeywordParser
	{
		internal VisualBoxParser() : base(
			new[] { "content-box", "padding-box", "border-box", "text", "border-area" })
		{
		}
	}
}
