/*
 * Tracks the progress of zip reading, building and content gathering, and raises the matching
 * ZipEvents callbacks. Three ProgressionInfo counters (all items, all bytes, current file bytes)
 * are created once and shared by reused event-argument objects, so the Initialize methods must
 * reset them before each phase or file. Every raise copies the session's user data into the
 * arguments and reads it back afterwards, which lets a handler replace it. Apart from the obsolete
 * copying event, a handler's exception is wrapped in TargetInvocationException. Byte events are
 * throttled to 64 KB steps, and the completion methods top the counters up to their totals.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  // This class represents a single session of zip information and specific events.
  public class ZipEventsSession : FileSystemEventsSession
  {
    /// <summary>
    /// Each argument object is created once and reused for every raise, so its CurrentItem and
    /// UserData are overwritten on each call.
    /// </summary>
    protected ItemProgressionEventArgs m_readingZipItemProgressionArgs;
    protected ByteProgressionEventArgs m_buildingZipByteProgressionArgs;
    protected ItemProgressionEventArgs m_buildingZipItemProgressionArgs;
    protected ByteProgressionEventArgs m_copyingZipByteProgressionArgs;
    protected ByteProgressionEventArgs m_gatheringZipContentByteProgressionArgs;

    /// <summary>
    /// Also passed to the base session; kept here typed as ZipEvents for the zip-specific Wants
    /// flags and raise methods.
    /// </summary>
    protected ZipEvents m_zipEvents;
    protected ProgressionInfo m_zipCurrentFileBytes;
    protected ProgressionInfo m_zipAllFilesBytes;
    protected ProgressionInfo m_zipAllItems;

    internal protected ZipEventsSession( ZipEvents events, object sender, object userData, object options )
      : base( events, sender, userData, options )
    {
      m_zipEvents = events;

      // These three counters back all five argument objects below, so updating a counter is seen
      // by every argument object built on it.
      m_zipCurrentFileBytes = new ProgressionInfo();
      m_zipAllFilesBytes = new ProgressionInfo();
      m_zipAllItems = new ProgressionInfo();

      m_readingZipItemProgressionArgs = new ItemProgressionEventArgs( m_zipAllItems );
      m_buildingZipByteProgressionArgs = new ByteProgressionEventArgs( m_zipCurrentFileBytes, m_zipAllFilesBytes );
      m_buildingZipItemProgressionArgs = new ItemProgressionEventArgs( m_zipAllItems );
      m_copyingZipByteProgressionArgs = new ByteProgressionEventArgs( m_zipCurrentFileBytes, m_zipAllFilesBytes );
      m_gatheringZipContentByteProgressionArgs = new ByteProgressionEventArgs( m_zipCurrentFileBytes, m_zipAllFilesBytes );
    }

    public ZipEvents Events
    {
      get
      {
        return m_zipEvents;
      }
    }

    public ProgressionInfo ZipAllItems
    {
      get
      {
        return m_zipAllItems;
      }
    }

    public ProgressionInfo ZipAllFileBytes
    {
      get
      {
        return m_zipAllFilesBytes;
      }
    }

    public ProgressionInfo ZipCurrentFileBytes
    {
      get
      {
        return m_zipCurrentFileBytes;
      }
    }

    public void InitializeTotalItems( long totalItems )
    {
      // Also resets Processed to 0, so calling this again starts a new count rather than
      // continuing the old one.
      m_zipAllItems.Processed = 0;
      m_zipAllItems.Total = totalItems;
    }

    public void InitializeTotalBytes( long totalBytes )
    {
      m_zipAllFilesBytes.Processed = 0;
      m_zipAllFilesBytes.Total = totalBytes;
    }

    public void InitializeCurrentTotalBytes( long totalBytes )
    {
      // Call this before reporting each file's bytes; the completion methods send Total minus
      // Processed of this counter.
      m_zipCurrentFileBytes.Processed = 0;
      m_zipCurrentFileBytes.Total = totalBytes;
    }

    #region RaiseProgression

    public void OnReadingZipItemProgression( FileSystemItem currentItem )
    {
      if( m_zipEvents.WantsReadingZipItemProgression )
        DoOnReadingZipItemProgression( currentItem );
    }

    /// <summary>
    /// The ZippedFile is only built when a handler wants the event.
    /// </summary>
    internal void OnReadingZipItemProgression( Xceed.Utils.Storage.StorageItemHandler itemHandler )
    {
      if( m_zipEvents.WantsReadingZipItemProgression )
      {
        ZippedFile file = new ZippedFile( (ZipHandler)itemHandler.Handler, itemHandler.FullName );
        DoOnReadingZipItemProgression( file );
      }
    }

    private void DoOnReadingZipItemProgression( FileSystemItem currentItem )
    {
      m_readingZipItemProgressionArgs.CurrentItem = currentItem;
      m_readingZipItemProgressionArgs.UserData = m_userData;

      try
      {
        m_zipEvents.OnReadingZipItemProgression( m_sender, m_readingZipItemProgressionArgs );
      }
      catch( System.Exception e )
      {
        throw new TargetInvocationException( e );
      }
      // The handler may have replaced UserData, and the session keeps that value for later events.
      m_userData = m_readingZipItemProgressionArgs.UserData;

      // The item count only advances when the event is wanted, because this method is only reached
      // then.
      m_zipAllItems.Processed++;
    }

    public void OnBuildingZipItemProgression( FileSystemItem currentItem )
    {
      if( m_zipEvents.WantsBuildingZipItemProgression )
      {
        m_buildingZipItemProgressionArgs.CurrentItem = currentItem;
        m_buildingZipItemProgressionArgs.UserData = m_userData;

        try
        {
          m_zipEvents.OnBuildingZipItemProgression( m_sender, m_buildingZipItemProgressionArgs );
        }
        catch( System.Exception e )
        {
          throw new TargetInvocationException( e );
        }
        m_userData = m_buildingZipItemProgressionArgs.UserData;
        // Counted after the handler runs, so the handler sees a count that excludes the current
        // item.
        m_zipAllItems.Processed++;
      }
    }

    public void OnBuildingZipByteProgression( long increment )
    {
      if( m_zipEvents.WantsBuildingZipByteProgression )
      {
        m_buildingZipByteProgressionArgs.UserData = m_userData;

        // An increment of 0 before any bytes are processed raises an opening event for the file.
        if( ( increment == 0 ) && ( m_zipCurrentFileBytes.Processed == 0 ) )
          try
          {
            m_zipEvents.OnBuildingZipByteProgression( m_sender, m_buildingZipByteProgressionArgs );
          }
          catch( System.Exception e )
          {
            throw new TargetInvocationException( e );
          }

        // Throttling: an event is raised only when the new total crosses a 64 KB step. Example:
        // Processed 60000 plus 10000 gives 70000. Since 60000 / 65536 is 0 and 70000 / 65536 is 1,
        // the event fires, while a further 10000 (80000, still step 1) does not.
        int currentStep = ( int )( m_zipCurrentFileBytes.Processed / 65536 ); // 64 kb

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;

        // The 100 percent test lets the final block raise an event even when it crosses no 64 KB
        // step.
        if( ( ( m_zipCurrentFileBytes.Processed / 65536 ) > currentStep ) || ( m_zipCurrentFileBytes.Percent == 100 ) )
          try
          {
            m_zipEvents.OnBuildingZipByteProgression( m_sender, m_buildingZipByteProgressionArgs );
          }
          catch( System.Exception e )
          {
            throw new TargetInvocationException( e );
          }

        m_userData = m_buildingZipByteProgressionArgs.UserData;
      }
    }

    /// <summary>
    /// Uses the same counting and throttling as building progress, but handler exceptions are not
    /// wrapped.
    /// </summary>
    [Obsolete( "This should no longer be called as the zip file is now created directly in its final destination. You can override OnGatheringZipContentByteProgression to retrieve progress information during the step preceding the creation of the zip file." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public void OnCopyingZipByteProgression( long increment )
    {
      if( m_zipEvents.WantsCopyingZipByteProgression )
      {
        if( ( increment == 0 ) && ( m_zipCurrentFileBytes.Processed == 0 ) )
          m_zipEvents.OnCopyingZipByteProgression( m_sender, m_copyingZipByteProgressionArgs );

        int currentStep = ( int )( m_zipCurrentFileBytes.Processed / 65536 ); // 64 kb

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;

        m_copyingZipByteProgressionArgs.UserData = m_userData;

        if( ( ( m_zipCurrentFileBytes.Processed / 65536 ) > currentStep ) || ( m_zipCurrentFileBytes.Percent == 100 ) )
          m_zipEvents.OnCopyingZipByteProgression( m_sender, m_copyingZipByteProgressionArgs );

        m_userData = m_copyingZipByteProgressionArgs.UserData;
      }
    }

    public void OnGatheringZipContentByteProgression( long increment )
    {
      if( m_zipEvents.WantsGatheringZipContentByteProgression )
      {
        m_gatheringZipContentByteProgressionArgs.UserData = m_userData;

        // Same opening event, 64 KB throttling and user data round trip as
        // OnBuildingZipByteProgression.
        if( ( increment == 0 ) && ( m_zipCurrentFileBytes.Processed == 0 ) )
          try
          {
            m_zipEvents.OnGatheringZipContentByteProgression( m_sender, m_gatheringZipContentByteProgressionArgs );
          }
          catch( System.Exception e )
          {
            throw new TargetInvocationException( e );
          }

        int currentStep = ( int )( m_zipCurrentFileBytes.Processed / 65536 ); // 64 kb

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;

        if( ( ( m_zipCurrentFileBytes.Processed / 65536 ) > currentStep ) || ( m_zipCurrentFileBytes.Percent == 100 ) )
          try
          {
            m_zipEvents.OnGatheringZipContentByteProgression( m_sender, m_gatheringZipContentByteProgressionArgs );
          }
          catch( System.Exception e )
          {
            throw new TargetInvocationException( e );
          }

        m_userData = m_gatheringZipContentByteProgressionArgs.UserData;
      }
    }

    #endregion RaiseProgression

    #region RaiseProgressionCompletion

    public void OnBuildingZipItemCompletion()
    {
      // Skipped when no items were counted. Otherwise it raises one last event with the last item
      // still set, then clears that item.
      if( m_zipEvents.WantsBuildingZipItemProgression && ( m_buildingZipItemProgressionArgs.AllItems.Processed > 0 ) )
      {
        m_buildingZipItemProgressionArgs.UserData = m_userData;
        try
        {
          m_zipEvents.OnBuildingZipItemProgression( m_sender, m_buildingZipItemProgressionArgs );
        }
        catch( System.Exception e )
        {
          throw new TargetInvocationException( e );
        }
        m_buildingZipItemProgressionArgs.CurrentItem = null;
        m_buildingZipItemProgressionArgs.TargetItem = null;
        m_userData = m_buildingZipItemProgressionArgs.UserData;
      }
    }

    public void OnReadingZipItemCompletion()
    {
      // Unlike the building completion, the current item is cleared before the final event is
      // raised.
      if( m_zipEvents.WantsReadingZipItemProgression && ( m_readingZipItemProgressionArgs.AllItems.Processed > 0 ) )
      {
        m_readingZipItemProgressionArgs.CurrentItem = null;
        m_readingZipItemProgressionArgs.UserData = m_userData;
        try
        {
          m_zipEvents.OnReadingZipItemProgression( m_sender, m_readingZipItemProgressionArgs );
        }
        catch( System.Exception e )
        {
          throw new TargetInvocationException( e );
        }

        m_readingZipItemProgressionArgs.CurrentItem = null;
        m_readingZipItemProgressionArgs.TargetItem = null;
        m_userData = m_readingZipItemProgressionArgs.UserData;
      }
    }

    public void OnCopyingZipByteCompletion()
    {
      // Always throws; the copying event has no completion step.
      throw new FileSystemInternalException( "The CopyingZipByteCompletion event is now obsolete and should not be raised." );
    }

    public void OnGatheringZipContentByteCompletion()
    {
      // Sends whatever is left of the current file as one increment. Example: Total 100000 and
      // Processed 70000 give 30000, which brings Processed up to Total. Nothing is sent once
      // Processed has reached Total.
      if( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed > 0 )
        OnGatheringZipContentByteProgression( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed );
    }

    public void OnBuildingZipByteCompletion()
    {
      if( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed > 0 )
        OnBuildingZipByteProgression( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed );
    }

    #endregion RaiseProgressionCompletion

    public void OnDiskRequired( DiskRequiredEventArgs e )
    {
      // Fills the caller's arguments with the session's current item, target item and user data
      // before raising, and keeps any user data the handler sets.
      if( m_zipEvents.WantsDiskRequired )
      {
        e.CurrentItem = m_currentItem;
        e.TargetItem = m_targetItem;
        e.UserData = m_userData;

        try
        {
          m_zipEvents.OnDiskRequired( m_sender, e );
        }
        catch( System.Exception ex )
        {
          throw new TargetInvocationException( ex );
        }

        m_userData = e.UserData;
      }
    }
  }
}
