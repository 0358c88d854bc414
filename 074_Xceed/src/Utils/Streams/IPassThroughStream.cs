/*
 * Exposes the inner stream that a wrapping stream passes data to.
 */
using System.IO;



namespace Xceed.Utils.Streams
{
  internal interface IPassThroughStream
  {
    #region Methods\Public\Properties\Public

    Stream InnerStream
    {
      get;
    }

    #endregion
  }
}
