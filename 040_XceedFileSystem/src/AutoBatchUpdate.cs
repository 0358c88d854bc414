#region

using System;

#endregion

namespace Xceed.FileSystem
{
  /// <summary>
  /// Opens a batch on construction and closes it on Dispose, for use in a using block; objects that
  /// are not IBatchUpdateable are ignored.
  /// </summary>
  public class AutoBatchUpdate : MarshalByRefObject, IDisposable
  {
    private IBatchUpdateable m_batchUpdateable;
    private FileSystemEvents m_events;
    private object m_userData;
    private object m_options;
    private bool m_withOptions;

    #region Public Members

    #region Constructors

    public AutoBatchUpdate( object batchUpdateable )
    {
      m_batchUpdateable = batchUpdateable as IBatchUpdateable;

      //If m_batchUpdateable is still null, the target does not support IBatchUpdateable: we do nothing
      if( m_batchUpdateable != null )
        m_batchUpdateable.BeginUpdate();
    }

    public AutoBatchUpdate( object batchUpdateable, FileSystemEvents events, object userData )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      m_batchUpdateable = batchUpdateable as IBatchUpdateable;
      m_events = events;
      m_userData = userData;

      //If m_batchUpdateable is still null, the target does not support IBatchUpdateable: we do nothing
      if( m_batchUpdateable != null )
        m_batchUpdateable.BeginUpdate( events, userData );
    }

    public AutoBatchUpdate( object batchUpdateable, FileSystemEvents events, object userData, object options )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      m_batchUpdateable = batchUpdateable as IBatchUpdateable;
      m_events = events;
      m_userData = userData;
      m_options = options;
      m_withOptions = true;

      //If m_batchUpdateable is still null, the target does not support IBatchUpdateable: we do nothing
      if( m_batchUpdateable != null )
        m_batchUpdateable.BeginUpdate( events, userData, options );
    }

    #endregion Constructors

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      //If m_batchUpdateable is null, the target does not support IBatchUpdateable: we do nothing
      if( m_batchUpdateable != null )
      {
        // The matching EndUpdate overload is used: the events form only if the events constructor
        // began the batch.
        if( m_events == null )
          m_batchUpdateable.EndUpdate();
        else if( !m_withOptions )
          m_batchUpdateable.EndUpdate( m_events, m_userData );
        else
          m_batchUpdateable.EndUpdate( m_events, m_userData, m_options );
      }
    }

    #endregion IDisposable Members

    #endregion Public Members
  }
}
