/*
 * Reasons a storage operation may ask for another disk.
 */
namespace Xceed.Utils.Storage
{
	internal enum DiskRequiredReason
	{
		Reading,
		Updating,
		DiskFull,
		SplitSizeReached,
		Deleting,
		MovingExistingItems,
		Renaming
	}
}
