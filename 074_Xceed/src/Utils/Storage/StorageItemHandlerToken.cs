/*
 * Holds one handler reference for the life of the token: the constructor adds it and the first
 * Dispose releases it. Locking on the item handler serializes access with disposal, so repeated
 * Dispose calls release only once and ItemHandler throws once the token is disposed.
 */
using System;
using System.Collections.Concurrent;

using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Storage
{
  internal class StorageItemHandlerToken<ItemHandlerType> : IDisposable
    where ItemHandlerType : StorageItemHandler
  {
    public StorageItemHandlerToken( ItemHandlerType itemHandler )
    {
      if( itemHandler == null )
        throw new ArgumentNullException( "itemHandler" );

      m_itemHandler = itemHandler;
      m_itemHandler.Handler.AddReference();
    }

    public ItemHandlerType ItemHandler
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

    void IDisposable.Dispose()
    {
      lock( m_itemHandler )
      {
        if( !( m_disposed ) )
        {
          m_disposed = true;
          m_itemHandler.Handler.ReleaseReference();
        }
      }
    }

    private ItemHandlerType m_itemHandler;
    private bool m_disposed;
  };
}
