/*
 * Public disk-required delegate, the reasons in the same order as the internal Xceed.Utils.Storage
 * enum, and the actions Fail or Continue.
 */
using System;

namespace Xceed.Zip
{
	public delegate void DiskRequiredEventHandler( Object sender, DiskRequiredEventArgs e );

  public enum DiskRequiredReason
  {
    Reading,
    Updating,
    DiskFull,
    SplitSizeReached,
    Deleting,
    MovingExistingItems,
    Renaming
  }

	public enum DiskRequiredAction
	{
		Fail,
		Continue
	}
}
