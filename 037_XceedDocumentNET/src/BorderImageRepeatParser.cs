/*
 * Recognizes the four CSS border-image-repeat keywords: stretch, repeat, round and space.
 */
namespace Xceed.Document.NET
{
    internal class BorderImageRepeatParser : KeywordParser
	{
		internal BorderImageRepeatParser() : base(new[] { "stretch", "repeat", "round", "space" })
		{
		}
	}
}
