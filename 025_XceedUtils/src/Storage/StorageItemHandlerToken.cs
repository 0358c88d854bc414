/*
 * Holds one reference on a storage item handler for the token's lifetime: the constructor adds it
 * and the first Dispose releases it, and later Dispose calls do nothing. Reading ItemHandler after
 * disposal throws.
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
      m_itemHandler.Handler.AddReference();
    }

    public StorageItemHandler ItemHandler
    {
      get
      {
        // Locks on the shared handler, so a read and a dispose on other threads can't interleave.
        lock( m_itemHandler )
        {
          if( m_disposed )
          {
            throw new ObjectDisposedException( "StorageItemHandlerToken" );
          }

          return m_itemHandler;
        }
      }
    }

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      lock( m_itemHandler )
      {
        if( !m_disposed )
        {
          m_disposed = true;
          m_itemHandler.Handler.ReleaseReference();
        }
      }
    }

    #endregion

    private StorageItemHandler m_itemHandler;
    private bool m_disposed = false;
  }
}
