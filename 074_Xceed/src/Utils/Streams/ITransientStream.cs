/*
 * Lets a stream be marked transient, with a settable flag.
 */
namespace Xceed.Utils.Streams
{
  internal interface ITransientStream
  {
    #region Methods\Public\Properties\Public

    bool Transient
    {
      get;
      set;
    }

    #endregion
  }
}
