using System;
using Xceed.FileSystem;
using Xceed.Utils.Storage;

namespace Xceed.Tar
{
  /// <summary>
  /// Storage handler of one tar file: its storage reads 512-byte blocks, and its items are known by
  /// their full names.
  /// </summary>
  internal class TarStorageHandler : StorageHandler
  {
    /// <summary>
    /// Size of a tar block: headers take one, data is padded to whole blocks.
    /// </summary>
    public const int BlockSize = 512;

    public TarStorageHandler( AbstractFile tarFile )
      : base( tarFile )
    {
    }

    /// <summary>
    /// When true, empty blocks are skipped and reading goes on to the end of the file (archives
    /// concatenated after their end blocks); by default two empty blocks end the archive.
    /// </summary>
    public static bool IgnoreEndingHeaders
    {
      get
      {
        return mg_ignoreEndingHeaders;
      }
      set
      {
        mg_ignoreEndingHeaders = value;
      }
    }

    protected override Storage CreateStorage( AbstractFile file )
    {
      return new TarStorage( this, file );
    }

    protected override StorageItemHandler CreateItemHandler( StorageItem item )
    {
      return new TarItemHandler( this, ( TarStorageItem )item );
    }

    protected override StorageItemHandler CreateItemHandler( string fullName, bool exists )
    {
      return new TarItemHandler( this, fullName, exists );
    }

    protected override StorageItemHandler CreateRootItemHandler()
    {
      return new TarItemHandler( this, Xceed.Utils.Paths.Path.DirectorySeparatorString, true );
    }

    private static bool mg_ignoreEndingHeaders;
  }

  /// <summary>
  /// The handler of one tar item (or of a folder only implied by the names of the items in it).
  /// </summary>
  internal class TarItemHandler : StorageItemHandler
  {
    public TarItemHandler( TarStorageHandler handler, TarStorageItem item )
      : base( handler, item )
    {
    }

    public TarItemHandler( TarStorageHandler handler, string fullName, bool exists )
      : base( handler, exists )
    {
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_item = new TarStorageItem( fullName );
    }

    public override bool IsFolder
    {
      get
      {
        return this.FullName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString );
      }
    }

    public override bool IsRootFolder
    {
      get
      {
        return ( this.FullName == Xceed.Utils.Paths.Path.DirectorySeparatorString );
      }
    }

    /// <summary>
    /// A ustar header holds a name of 100 bytes after a prefix of 155.
    /// </summary>
    protected override bool FullNameTooLong( string path, string name )
    {
      return ( path.Length + name.Length ) > 255;
    }
  }
}
