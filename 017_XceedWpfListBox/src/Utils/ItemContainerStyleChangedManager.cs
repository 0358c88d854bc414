/*
 * Delivers the ContainerStyleChanged event of ListBoxContainerConfigurationBase to weak listeners,
 * so subscribing never keeps a listener reachable through the source. One manager, created lazily
 * and registered with SetCurrentManager, backs the static AddListener and RemoveListener.
 * WeakEventManager subscribes the static handler to a source in StartListening and unsubscribes it
 * in StopListening. Each raised event is forwarded to that source's listeners through
 * DeliverEvent.
 */
using System;
using System.Windows;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox.Utils
{
  internal sealed class ItemContainerStyleChangedManager : WeakEventManager<ListBoxContainerConfigurationBase>
  {
    private ItemContainerStyleChangedManager()
    {
    }

    private static ItemContainerStyleChangedManager Instance
    {
      get
      {
        return ItemContainerStyleChangedManager.LazyInstance.Value;
      }
    }

    private static ItemContainerStyleChangedManager CreateSingleton()
    {
      ItemContainerStyleChangedManager instance = new ItemContainerStyleChangedManager();
      // The manager registers itself so that WeakEventManager's lookup by type returns this
      // instance.
      WeakEventManager.SetCurrentManager( instance.GetType(), instance );

      return instance;
    }

    public static void AddListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      ItemContainerStyleChangedManager.Instance.AddListenerProtected( source, listener );
    }

    public static void RemoveListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      ItemContainerStyleChangedManager.Instance.RemoveListenerProtected( source, listener );
    }

    protected override void StartListening( ListBoxContainerConfigurationBase source )
    {
      source.ContainerStyleChanged += ItemContainerStyleChangedManager.OnEventRaised;
    }

    protected override void StopListening( ListBoxContainerConfigurationBase source )
    {
      source.ContainerStyleChanged -= ItemContainerStyleChangedManager.OnEventRaised;
    }

    /// <summary>
    /// Static handler: the source's event list gains no reference to the manager or to any
    /// listener.
    /// </summary>
    private static void OnEventRaised( object sender, EventArgs e )
    {
      ItemContainerStyleChangedManager.Instance.DeliverEvent( sender, e );
    }

    /// <summary>
    /// Created on the first Instance access, once only, since Lazy&lt;T&gt; defaults to thread-safe
    /// initialization.
    /// </summary>
    private static readonly Lazy<ItemContainerStyleChangedManager> LazyInstance =
      new Lazy<ItemContainerStyleChangedManager>( ItemContainerStyleChangedManager.CreateSingleton );
  }
}
