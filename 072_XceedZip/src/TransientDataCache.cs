/*
 * Supplies the object cache with newly constructed ItemHeader.TransientData instances when needed.
 */
namespace Xceed.Zip
{
	internal class TransientDataCache : Xceed.Utils.Collections.ObjectCache<ItemHeader.TransientData>
	{
		protected override ItemHeader.TransientData CreateObject()
		{
			return new ItemHeader.TransientData();
		}
	}
}
