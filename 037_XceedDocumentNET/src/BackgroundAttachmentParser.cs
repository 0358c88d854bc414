/*
 * Recognizes the three CSS background-attachment keywords through the shared keyword parser.
 */
namespace Xceed.Document.NET
{
    using Xceed.Utils.Exceptions;
    internal class BackgroundAttachmentParser : KeywordParser
	{
		internal BackgroundAttachmentParser() : base(new[] { "scroll", "fixed", "local" }) { }
	}
}
