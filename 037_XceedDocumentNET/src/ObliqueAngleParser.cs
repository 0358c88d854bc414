/*
 * Accepts only values that match the oblique-angle pattern and passes null for the keywords.
 */
namespace Xceed.Document.NET
{
    using Xceed.Utils.Exceptions;
    internal class ObliqueAngleParser : KeywordOrRegexParser
	{
		internal ObliqueAngleParser()
			: base(null, CssRegexPatterns.ObliqueAngle, true, true)
		{
		}
	}
}
