/*
 * Holds one reference on the item handler's underlying Handler for the token's lifetime: the
 * constructor adds it and the first Dispose releases it. After that, reading ItemHandler throws.
 * Both paths lock on the item handler, so concurrent disposes release only once.
 */
using System;

namespace Xceed.Utils.Storage
{
  internal class StorageItemHandlerToken : IDisposable
  {
    public StorageItemHandlerToken( StorageItemHandler itemHandler )
    {
      if( itemHandler == null )
      {
        throw new ArgumentNullException( "itemHandler" );
      }

      m_itemHandler = itemHandler;
      // Balanced by the single ReleaseReference in Dispose.
      m_itemHandler.Handler.AddReference();
    }

    public StorageItemHandler ItemHandler
    {
      get
      {
        lock( m_itemHandler )
        {
          if( m_disposed )
            throw new ObjectDisposedException( "StorageItemHandlerToken" );

          return m_itemHandler;
        }
      }
    }

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      lock( m_itemHandler )
      {
        // Repeated Dispose calls do nothing, so the reference is never released twice.
        if( !m_disposed )
        {
          m_disposed = true;
          m_itemHandler.Handler.ReleaseReference();
        }
      }
    }

    #endregion

    #region Private Fields

    private StorageItemHandler m_itemHandler;
    private bool m_disposed;

    #endregion Private Fields
  }
}
