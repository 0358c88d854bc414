/*
 * Says whether folders are persisted, with NotPersisted as the zero default.
 */
namespace Xceed.Zip
{
  public enum FolderPersistence
  {
    NotPersisted,
    Persisted
  }
}
