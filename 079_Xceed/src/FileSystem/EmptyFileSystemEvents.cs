/*
 * Supplies a FileSystemEvents that opts out of every notification: each Wants* property returns
 * false and each On* handler does nothing. CreateSession still returns a real
 * FileSystemEventsSession, but it refuses user data.
 */
namespace Xceed.FileSystem
{
  /// <summary>
  /// A <see cref="FileSystemEvents"/> that won't fire anything
  /// </summary>
  internal class EmptyFileSystemEvents : FileSystemEvents
  {
    public EmptyFileSystemEvents()
    {
    }

    /// <summary>
    /// Non-null userData throws FileSystemInternalException; otherwise the session is built with
    /// the given sender and options and null user data.
    /// </summary>
    public override FileSystemEventsSession CreateSession( object sender, object userData, object options )
    {
      if( userData != null )
        throw new FileSystemInternalException( "An EmptyFileSystemEvents cannot be matched with user data." );

      return new FileSystemEventsSession( this, sender, null, options );
    }

    /// <summary>
    /// Sub-operation brackets keep no state here, so both calls do nothing.
    /// </summary>
    public override void BeginSubOperation()
    {
    }

    public override void EndSubOperation()
    {
    }

    /// <summary>
    /// This flag and every Wants* flag that follows return false.
    /// </summary>
    protected internal override bool WantsScanningFolder
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsItemProgression
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsByteProgression
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsItemException
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsPathException
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsItemCompletion
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsAddingItemToProcess
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsPropertiesAppliedToItem
    {
      get
      {
        return false;
      }
    }

    protected internal override void OnByteProgression( object sender, ByteProgressionEventArgs e )
    {
    }

    protected internal override void OnItemProgression( object sender, ItemProgressionEventArgs e )
    {
    }

    protected internal override void OnItemCompletion( object sender, ItemProgressionEventArgs e )
    {
    }

    protected internal override void OnScanningFolder( object sender, ScanningFolderEventArgs e )
    {
    }

    protected internal override void OnItemException( object sender, ItemExceptionEventArgs e )
    {
    }

    protected internal override void OnPathException( object sender, PathExceptionEventArgs e )
    {
    }

    protected internal override void OnAddingItemToProcess( object sender, ItemProcessingEventArgs e )
    {
    }

    protected internal override void OnPropertiesAppliedToItem( object sender, ItemProcessingEventArgs e )
    {
    }
  }
}
