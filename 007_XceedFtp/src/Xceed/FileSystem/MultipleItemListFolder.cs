/*
 * Presents a fixed, caller-supplied list of file system items as a virtual root folder, so the
 * list can be copied, moved, created or deleted as one batch through AbstractFolder's operations.
 * It has no name, path, parent or root; its attribute and date accessors throw
 * NotSupportedException, and it reports itself as a root that does not exist. BuildList pairs each
 * listed item with a target in the destination, optionally rebuilding the item's source folder
 * path beneath it, and hands the pairs to the session. The List* methods then take those pairs one
 * at a time until the session returns null or AbortCurrentOperation is set.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Xceed.FileSystem
{
  public sealed class MultipleItemListFolder : AbstractFolder
  {
    /// <summary>
    /// The list is stored, not copied, so changes the caller makes to it before an operation change
    /// what gets listed and processed.
    /// </summary>
    public MultipleItemListFolder( List<FileSystemItem> fileList, bool preservePaths )
    {
      m_fileSystemItemList = fileList;
      m_preservePaths = preservePaths;
    }

    /// <summary>
    /// Setting this stops the running List* loop before its next pair; the loop then resets it to
    /// false, so it affects one operation only.
    /// </summary>
    public bool AbortCurrentOperation
    {
      get
      {
        return m_abortCurrentOperation;
      }
      set
      {
        m_abortCurrentOperation = value;
      }
    }

    protected override string DoName
    {
      get
      {
        return string.Empty;
      }
      set
      {
      }
    }

    protected override string DoFullName
    {
      get
      {
        return string.Empty;
      }
    }

    protected override bool DoHasAttributes
    {
      get
      {
        return false;
      }
    }

    protected override FileAttributes DoAttributes
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    protected override bool DoHasCreationDateTime
    {
      get
      {
        return false;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    protected override bool DoHasLastWriteDateTime
    {
      get
      {
        return false;
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get
      {
        return false;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return null;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return null;
      }
    }

    protected override bool DoIsRoot
    {
      get
      {
        return true;
      }
    }

    protected override bool DoExists
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the stored list through it.
    /// </summary>
    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      return m_fileSystemItemList.ToArray();
    }

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      return null;
    }

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      return null;
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      throw new NotSupportedException();
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      throw new NotSupportedException();
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      throw new NotSupportedException();
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      throw new NotSupportedException();
    }

    protected override bool IsPathRooted( string path )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Ignores recursive, includeSelf, includeFolders and filters; each listed item is queued
    /// exactly once, in list order.
    /// </summary>
    protected override void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeSelf, bool includeFolders, Filter[] filters )
    {
      foreach( FileSystemItem item in m_fileSystemItemList )
      {
        string parentFolderFullName = string.Empty;
        try
        {
          parentFolderFullName = Path.GetDirectoryName( item.FullName );
        }
        catch( PathTooLongException exception )
        {
          throw new FileSystemIOException( "The parent folder full name is too long for item : " + item.FullName, null, exception );
        }
        bool sourceParentHasNoSource = false;

        // GetDirectoryName gives "" for a bare name such as "a.txt" and null for a root such as
        // "C:\"; such items are flagged so that they go directly into the destination.
        if( string.IsNullOrEmpty( parentFolderFullName ) )
        {
          sourceParentHasNoSource = true;
          parentFolderFullName = ".";
        }

        if( m_preservePaths )
        {
          AbstractFolder realDestination = null;
          // With preservePaths the destination must be a folder; any other item makes this cast
          // throw InvalidCastException.
          AbstractFolder baseDestination = (AbstractFolder)destination;
          string sourceParentRootFolderFullName = string.Empty;

          try
          {
            sourceParentRootFolderFullName = Path.GetPathRoot( item.FullName );
          }
          catch( PathTooLongException exception )
          {
            throw new FileSystemIOException( "The parent's full name is too long for item : " + item.FullName, null, exception );
          }

          // Items directly under a root, such as "C:\a.txt" whose parent "C:\" equals its root,
          // also land directly in the destination, as do relative paths such as "sub\a.txt", whose
          // root is empty.
          if( sourceParentHasNoSource
          || ( string.IsNullOrEmpty( sourceParentRootFolderFullName ) )
          || ( parentFolderFullName == sourceParentRootFolderFullName ) )
          {
            realDestination = baseDestination;
          }
          else
          {
            // Stripping the root keeps the rest of the folder path: for "C:\data\logs\a.txt",
            // parent "C:\data\logs" minus root "C:\" (3 characters) gives "data\logs", so the
            // target becomes destination/data/logs/a.txt.
            string removedRootFolderFullname = parentFolderFullName.Substring( sourceParentRootFolderFullName.Length );
            realDestination = baseDestination.GetFolder( removedRootFolderFullname );
          }

          session.OnNewItemToProcess( item, realDestination.GetFile( item.Name ) );
        }
        else
        {
          // Without preservePaths, a folder destination receives a file of the same name, and any
          // other destination item is used as the target itself.
          if( destination is AbstractFolder )
            session.OnNewItemToProcess( item, ( (AbstractFolder)destination ).GetFile( item.Name ) );
          else
            session.OnNewItemToProcess( item, destination );
        }
      }
    }

    protected override FileSystemItem ListCopyTo( FileSystemEventsSession session, bool replaceExistingFiles )
    {
      // The first pair is taken before the loop so that its target can be returned; each pair,
      // starting with that one, goes to ListCopyToCore in order. The abort flag is checked before
      // each pair.
      ItemPair childItemPair = session.GetNextItemPair( true );

      ItemPair lastChildItemPair = childItemPair;

      do
      {
        if( m_abortCurrentOperation == true )
        {
          m_abortCurrentOperation = false;
          break;
        }

        if( lastChildItemPair != null )
        {
          this.ListCopyToCore( session, lastChildItemPair, replaceExistingFiles );
          lastChildItemPair = session.GetNextItemPair( true );
        }
      }
      while( lastChildItemPair != null );

      return childItemPair.target;
    }

    /// <summary>
    /// Takes pairs with false passed to GetNextItemPair and hands each to ListCreateCore; the abort
    /// flag is checked before each pair is taken.
    /// </summary>
    protected override void ListCreate( FileSystemEventsSession session )
    {
      ItemPair childItemPair = null;

      do
      {
        if( m_abortCurrentOperation == true )
        {
          m_abortCurrentOperation = false;
          break;
        }

        childItemPair = session.GetNextItemPair( false );

        if( childItemPair != null )
        {
          this.ListCreateCore( session, childItemPair );
        }
      }
      while( childItemPair != null );
    }

    /// <summary>
    /// Same loop as ListCreate, but each pair goes to ListDeleteCore.
    /// </summary>
    protected override void ListDelete( FileSystemEventsSession session )
    {
      ItemPair childItemPair = null;

      do
      {
        if( m_abortCurrentOperation == true )
        {
          m_abortCurrentOperation = false;
          break;
        }

        childItemPair = session.GetNextItemPair( false );

        if( childItemPair != null )
        {
          this.ListDeleteCore( session, childItemPair );
        }
      }
      while( childItemPair != null );
    }

    /// <summary>
    /// Unlike ListCopyTo, this returns the target of the last pair processed. When no pair was
    /// processed, because the session was empty or the abort flag was set before the first pair, it
    /// throws FileSystemInternalException.
    /// </summary>
    protected override FileSystemItem ListMoveTo( FileSystemEventsSession session, bool replaceExistingFiles )
    {
      ItemPair childItemPair = null, lastChildItemPair = null;

      do
      {
        if( m_abortCurrentOperation == true )
        {
          m_abortCurrentOperation = false;
          break;
        }

        childItemPair = session.GetNextItemPair( true );

        if( childItemPair != null )
        {
          lastChildItemPair = childItemPair;
          // The pair passed to ListMoveToCore is the one just taken, kept as lastChildItemPair.

          this.ListMoveToCore( session, lastChildItemPair, replaceExistingFiles );
        }
      }
      while( childItemPair != null );

      if( lastChildItemPair != null )
      {
        return lastChildItemPair.target;
      }
      else
      {
        throw new FileSystemInternalException( "The lastItemPair is null in ListMoveTo" );
      }
    }

    private List<FileSystemItem> m_fileSystemItemList;
    private bool m_preservePaths;
    private bool m_abortCurrentOperation;


  }
}
