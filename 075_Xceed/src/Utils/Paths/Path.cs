namespace Xceed.Utils.Paths
{
  /// <summary>
  /// Path separators and string-only path parsing (no I/O, no validation of characters).
  /// The separator is the platform's own ('\' on Windows, '/' elsewhere); the alternate separator
  /// is the other one of the two, so callers that replace the alternate by the main separator
  /// accept paths written with either.
  /// </summary>
  internal static class Path
  {
    public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;

    public static readonly char AltDirectorySeparatorChar = ( System.IO.Path.DirectorySeparatorChar == '\\' ) ? '/' : '\\';

    public static readonly string DirectorySeparatorString = DirectorySeparatorChar.ToString();

    public static readonly string AltDirectorySeparatorString = AltDirectorySeparatorChar.ToString();

    private static readonly char[] Separators = new char[] { DirectorySeparatorChar, AltDirectorySeparatorChar };

    /// <summary>
    /// The part after the last separator; the whole string when there is none.
    /// </summary>
    public static string GetFileNameSimple( string path )
    {
      if( path == null )
        return null;

      int index = path.LastIndexOfAny( Separators );

      return ( index < 0 ) ? path : path.Substring( index + 1 );
    }

    /// <summary>
    /// The part before the last separator; an empty string when there is none.
    /// </summary>
    public static string GetDirectoryNameSimple( string path )
    {
      if( path == null )
        return null;

      int index = path.LastIndexOfAny( Separators );

      return ( index < 0 ) ? string.Empty : path.Substring( 0, index );
    }

    /// <summary>
    /// The extension of the file name, its dot included; an empty string when there is none.
    /// </summary>
    public static string GetExtensionSimple( string path )
    {
      string name = GetFileNameSimple( path );

      if( name == null )
        return null;

      int index = name.LastIndexOf( '.' );

      if( ( index < 0 ) || ( index == name.Length - 1 ) )
        return string.Empty;

      return name.Substring( index );
    }

    public static string GetFileNameWithoutExtensionSimple( string path )
    {
      string name = GetFileNameSimple( path );

      if( name == null )
        return null;

      int index = name.LastIndexOf( '.' );

      return ( index < 0 ) ? name : name.Substring( 0, index );
    }
  }
}
