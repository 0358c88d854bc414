/*
 * Accepts a CSS background-size value that is either one of the keywords auto, cover or contain,
 * or a length-percentage matched by the shared pattern.
 */
namespace Xceed.Document.NET
{
    using Xceed.Utils.Exceptions;
    internal class BackgroundSizeParser : KeywordOrRegexParser
	{
		private static readonly string[] SizeKeywords = new[] { "auto", "cover", "contain" };

		internal BackgroundSizeParser() : base(SizeKeywords, CssRegexPatterns.LengthPercentage, true, false)
		{
		}
	}
}
