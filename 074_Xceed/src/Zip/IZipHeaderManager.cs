/*
 * Gives access to two caches: one of zip header binary writers and one of transient data.
 */
using Xceed.Utils.Storage;
using Xceed.Zip.ReaderWriter;

namespace Xceed.Zip
{
  internal interface IZipHeaderManager
  {
    #region Methods\Public

    ZipHeaderBinaryWriterCache ZipHeaderBinaryWriterCache
    {
      get;
    }

    #region Properties\Public

    TransientDataCache TransientDataCache
    {
      get;
    }

    #endregion

    #endregion
  }
}
