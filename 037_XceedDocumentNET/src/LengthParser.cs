/*
 * Accepts only values that match the length pattern and passes no keywords.
 */
namespace Xceed.Document.NET
{
    using Xceed.Utils.Exceptions;
    internal class LengthParser : KeywordOrRegexParser
	{
		internal LengthParser() : base(null, CssRegexPatterns.LengthOnly, true, false)
		{
		}
	}
}
