/*
 * Flag states of a stored item.
 */
namespace Xceed.Utils.Storage
{
	[System.Flags]
		internal enum StorageItemState
	{
		UpToDate = 0x00000000,
			NeedUpdate = 0x00000001,
			/// <summary>
			/// NeedRepack is 3, so it also sets the NeedUpdate bit (1).
			/// </summary>
			NeedRepack = 0x00000003,
			Discarded = 0x0000004,
			Unassigned = 0x00000008,
			NeedInitialization = 0x00000010,
	}
}
