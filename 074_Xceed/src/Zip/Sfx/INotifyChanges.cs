/*
 * Exposes a Changed event of type ChangedEventHandler.
 */
namespace Xceed.Zip.Sfx
{
  internal interface INotifyChanges
  {
    #region Methods\Public\Events\Public

    event ChangedEventHandler Changed;

    #endregion
  }
}
