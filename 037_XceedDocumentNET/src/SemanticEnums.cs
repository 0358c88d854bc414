/*
 * Groups eleven internal enums for alignment, breaks, line spacing, underline, vertical alignment,
 * width, wrapping, content controls, section breaks and wrapped object kinds.
 */
namespace Xceed.Document.NET
{
    internal enum SemanticAlignment { Left, Center, Right, Justify, Distribute }
    internal enum SemanticBreakType { Line, Page, Column }
    internal enum SemanticLineSpacingRule { Auto, Exact, AtLeast, ProportionalMultiplier }
    /// <summary>
    /// Same count and order as the public UnderlineType despite different names such as Thick for
    /// Heavy, so the numeric values line up position by position.
    /// </summary>
    internal enum SemanticUnderlineType { None, Single, Double, Thick, Dotted, Dash, DotDash, DotDotDash, Wave }
    internal enum SemanticVerticalAlignment { Top, Center, Bottom }
    internal enum SemanticWidthType { Auto, Dxa, Pct, Nil }
    internal enum SemanticWrapType { Inline, Square, Tight, Through, TopBottom, BehindText, InFrontOfText, SquareLeft }
    internal enum SemanticContentControlType { RichText, PlainText, ComboBox, DropDownList, Date, CheckBox, Picture, Group, RepeatingSection }
    internal enum SemanticSectionBreakType { NextPage, Continuous, EvenPage, OddPage, NewColumn }
    /// <summary>
    /// The first seven names match WrapStyle in order; the eighth is WrapAround where WrapStyle has
    /// None.
    /// </summary>
    internal enum WrappingType { WrapInLineWithText, WrapTopAndBottom, WrapSquare, WrapTight, WrapThrough, WrapBehindText, WrapInFrontOfText, WrapAround }
    internal enum WrappedObjectType { Picture, Shape, Table }
}
