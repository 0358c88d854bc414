/*
 * Internal keys for built-in resources: a default style, then list styles grouped as bullet,
 * number, outline and heading variants, then numbering, styles and theme entries.
 */
namespace Xceed.Document.NET
{
    internal enum ResourceType
    {
        DefaultStyle,
        ListStyleBulletDefault,
        ListStyleBulletCircle,
        ListStyleBulletSquare,
        ListStyleBulletDiamond,
        ListStyleBulletArrow,
        ListStyleBulletTick,
        ListStyleNumberDefault,
        ListStyleNumberParenthesis,
        ListStyleNumberUpperRomanDot,
        ListStyleNumberLowerRomanDot,
        ListStyleNumberUpperLetterDot,
        ListStyleNumberLowerLetterDot,
        ListStyleNumberLowerLetterParenthesis,        
        ListStyleOutineNumber,
        ListStyleOutineLegal,
        ListStyleHeadingsArticleSection,
        ListStyleHeadingsLegal,
        ListStyleHeadingsNumbers,
        ListStyleHeadingsChapter,
        /// <summary>
        /// Values are implicit by position, so DefaultStyle is 0 and inserting a member shifts
        /// every value after it.
        /// </summary>
        NumberingDecimal,
        Numbering,
        Styles,
        Theme,
        HeadingThemes,
    }
}
