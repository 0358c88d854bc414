/*
 * Supplies the ObjectCache base with a fresh ItemHeader.TransientData whenever it needs to create
 * one.
 */
using Xceed.Utils.Collections;

namespace Xceed.Zip
{
  internal class TransientDataCache : ObjectCache<ItemHeader.TransientData>
  {
    #region protected methods

    protected override ItemHeader.TransientData CreateObject()
    {
      return new ItemHeader.TransientData();
    }
    #endregion protected methods
  }
}
