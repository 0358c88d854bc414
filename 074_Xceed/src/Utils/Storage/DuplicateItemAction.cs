/*
 * Choices for an item whose name already exists: replace, rename or skip.
 */
namespace Xceed.Utils.Storage
{
	internal enum DuplicateItemAction
	{
		Replace,
		Rename,
		Skip
	}
}
