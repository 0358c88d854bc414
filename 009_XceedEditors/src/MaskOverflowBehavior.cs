/*
 * Internal choices for mask overflow handling; None, being zero, is the default.
 */
namespace Xceed.Editors
{
	internal enum MaskOverflowBehavior
	{
		None,
		AlwaysInsert,
		RemoveRightMostChar,
		RemoveLeftMostChar,
		RemoveRightChar,
		RemoveLeftChar
	}
}
