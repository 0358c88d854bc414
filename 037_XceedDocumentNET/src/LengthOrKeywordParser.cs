/*
 * Accepts a length-percentage or one of five default keywords; the second constructor adds the
 * caller's keywords to the same list.
 */
using Xceed.Utils.Exceptions;

namespace Xceed.Document.NET
{
	internal class LengthOrKeywordParser : KeywordOrRegexParser
	{
		private static readonly string[] DefaultKeywords = new[] { "auto", "from-font", "thin", "medium", "thick" };

		internal LengthOrKeywordParser()
			: base(DefaultKeywords, CssRegexPatterns.LengthPercentage, true, false)
		{
		}

		internal LengthOrKeywordParser(System.Collections.Generic.IEnumerable<string> additionalKeywords)
			: base(CombineKeywords(additionalKeywords), CssRegexPatterns.LengthPercentage, true, false)
		{
		}
		/// <summary>
		/// The defaults are copied first and the extra keywords are appended after them. A null
		/// argument leaves only the five defaults, and duplicates are kept.
		/// </summary>
		static System.Collections.Generic.IEnumerable<string> CombineKeywords(System.Collections.Generic.IEnumerable<string> additional)
		{
			var list = new System.Collections.Generic.List<string>(DefaultKeywords);
			if (additional != null)
				list.AddRange(additional);
			return list;
		}
	}
}
