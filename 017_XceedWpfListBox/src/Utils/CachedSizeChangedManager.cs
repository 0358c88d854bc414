/*
 * Routes CachedSizeChanged events from ListBoxContainerConfigurationBase sources to
 * IWeakEventListener listeners, so a source's event keeps no reference to its listeners. The
 * static AddListener and RemoveListener go through a single, lazily created manager. WPF's
 * WeakEventManager calls StartListening when a source gets its first listener and StopListening
 * when it no longer needs one, and each raised event reaches listeners through DeliverEvent.
 */
using System;
using System.Windows;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox.Utils
{
  internal sealed class CachedSizeChangedManager : WeakEventManager<ListBoxContainerConfigurationBase>
  {
    private CachedSizeChangedManager()
    {
    }

    private static CachedSizeChangedManager Instance
    {
      get
      {
        return CachedSizeChangedManager.LazyInstance.Value;
      }
    }

    private static CachedSizeChangedManager CreateSingleton()
    {
      CachedSizeChangedManager instance = new CachedSizeChangedManager();
      // Registering as the current manager for this type lets WeakEventManager's own bookkeeping
      // find this instance.
      WeakEventManager.SetCurrentManager( instance.GetType(), instance );

      return instance;
    }

    public static void AddListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      CachedSizeChangedManager.Instance.AddListenerProtected( source, listener );
    }

    public static void RemoveListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      CachedSizeChangedManager.Instance.RemoveListenerProtected( source, listener );
    }

    #region WeakEventManager<ListBoxContainerConfigurationBase> Overrides

    protected override void StartListening( ListBoxContainerConfigurationBase source )
    {
      source.CachedSizeChanged += CachedSizeChangedManager.OnEventRaised;
    }

    protected override void StopListening( ListBoxContainerConfigurationBase source )
    {
      source.CachedSizeChanged -= CachedSizeChangedManager.OnEventRaised;
    }

    #endregion

    /// <summary>
    /// A static handler, so the source's event holds only a reference to this method, not to any
    /// listener.
    /// </summary>
    private static void OnEventRaised( object sender, CachedSizeChangedEventArgs e )
    {
      CachedSizeChangedManager.Instance.DeliverEvent( sender, e );
    }

    /// <summary>
    /// Lazy&lt;T&gt; uses its default thread-safe mode here, so concurrent first access still
    /// creates and registers only one manager.
    /// </summary>
    private static readonly Lazy<CachedSizeChangedManager> LazyInstance =
      new Lazy<CachedSizeChangedManager>( CachedSizeChangedManager.CreateSingleton );
  }
}
