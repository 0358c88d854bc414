namespace Xceed.FileSystem
{
  /// <summary>
  /// Isolated storage items keep full names rooted with a separator ("\a\b.txt"); the store takes
  /// paths relative to its own root, and Mono refuses a rooted one. The store calls go through
  /// this conversion.
  /// </summary>
  internal static class IsolatedStorePath
  {
    public static string Of( string fullName )
    {
      return fullName.TrimStart( Xceed.Utils.Paths.Path.DirectorySeparatorChar, Xceed.Utils.Paths.Path.AltDirectorySeparatorChar );
    }
  }
}
