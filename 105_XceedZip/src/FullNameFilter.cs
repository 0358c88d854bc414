using System;

using Xceed.FileSystem;

namespace Xceed.Zip
{
  /// <summary>
  /// Represents a <see cref="Filter"/> for <see cref="Xceed.FileSystem.FileSystemItem"/> objects that match a specified full name.
  /// </summary>
  internal class FullNameFilter : Filter
  {
    private string m_fullName;
    private bool   m_caseSensitive;
    // Accessors

    /// <summary>
    /// Gets the full name of the file system item to match.
    /// </summary>
    public string FullName { get { return m_fullName; } }

    /// <summary>
    /// Determines if the case is taken in account for the the filtering.
    /// </summary>
    public bool CaseSensitive { get { return m_caseSensitive; } }


    // Mutators
    /// <summary>
    /// Determines if the owner <see cref="FileSystemItem"/> must be processed or skipped.
    /// </summary>
    /// <param name="item">The <see cref="FileSystemItem"/> to process.</param>
    /// <returns><see langword="true"/> if the owner <see cref="FileSystemItem"/> matches, otherwise <see langref="false"/>.</returns>
    public override bool IsItemMatching( FileSystemItem item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      // Items outside the filter's scope count as matching, so a file-scoped filter never excludes
      // folders.
      if( !base.IsItemInScope( item ) )
        // The item is out of the scope of the filtering operation,
        // allow it to be processed normally (in other words, it is "matching").
        return true;

      // Passes ignoreCase as the inverse of CaseSensitive, so the default compares without regard
      // to case and only a name that began with ">" compares exactly. The comparison is on the
      // whole name; "C:\a\b.txt" does not match "C:\a\b.txt.bak".
      if( String.Compare( item.FullName, this.FullName, !this.CaseSensitive ) == 0 )
        return true;

      return false;
    }

    /// <summary>
    /// Defaults the scope to files only.
    /// </summary>
    public FullNameFilter( string fullName )
      : this( fullName, FilterScope.File )
    {
    }

    public FullNameFilter( string fullName, FilterScope scope )
      : base( scope )
    {
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      // Only trailing whitespace is trimmed, before the emptiness check, so "   " is rejected
      // while a leading space stays part of the name.
      fullName = fullName.TrimEnd();

      if( fullName.Length == 0 )
        throw new ArgumentException( "The full name is an empty string, or contains only whitespace.", "fullName" );

      // A leading ">" turns on case-sensitive matching and is stripped before the path check, so
      // ">C:\x" is stored as "C:\x".
      if( fullName.StartsWith( ">" ) == true )
      {
        m_caseSensitive = true;
        fullName = fullName.Remove( 0, 1 );
      }

      try
      {
        // A name counts as absolute only if GetFullPath returns it unchanged, so "C:\a\..\b" or a
        // trailing separator that gets normalized is rejected as relative.
        if( System.IO.Path.GetFullPath( fullName ) != fullName )
          throw new ArgumentException( "The full name cannot be a relative path.", "fullName" );
      }
      catch( System.IO.PathTooLongException ex )
      {
        // A too-long path is reported as a FileSystemIOException carrying the cause, not as an
        // argument error.
        throw new FileSystemIOException( "The item's full name is too long : " + fullName, null, ex );
      }

      m_fullName = fullName;
    }
  } // class FullNameFilter
} // namespace Xceed.Zip
