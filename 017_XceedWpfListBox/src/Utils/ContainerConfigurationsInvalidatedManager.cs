/*
 * Carries the ContainerConfigurationsInvalidated event of ContainerConfigurationsBase to listeners
 * through WPF's weak event pattern. A source's event therefore never holds its listeners directly.
 * Callers go through the static AddListener and RemoveListener, which act on one manager built on
 * first use and registered with SetCurrentManager. The base class attaches the static handler when
 * a source gains its first listener and detaches it when the source is stopped, and every raised
 * event is passed on with DeliverEvent along with its ConfigurationChangedEventArgs.
 */
using System;
using System.Windows;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox.Utils
{
  internal sealed class ContainerConfigurationsInvalidatedManager : WeakEventManager<ContainerConfigurationsBase>
  {
    private ContainerConfigurationsInvalidatedManager()
    {
    }

    private static ContainerConfigurationsInvalidatedManager Instance
    {
      get
      {
        return ContainerConfigurationsInvalidatedManager.LazyInstance.Value;
      }
    }

    private static ContainerConfigurationsInvalidatedManager CreateSingleton()
    {
      ContainerConfigurationsInvalidatedManager instance = new ContainerConfigurationsInvalidatedManager();
      // Makes this instance the one WeakEventManager associates with this manager type.
      WeakEventManager.SetCurrentManager( instance.GetType(), instance );

      return instance;
    }

    public static void AddListener( ContainerConfigurationsBase source, IWeakEventListener listener )
    {
      ContainerConfigurationsInvalidatedManager.Instance.AddListenerProtected( source, listener );
    }

    public static void RemoveListener( ContainerConfigurationsBase source, IWeakEventListener listener )
    {
      ContainerConfigurationsInvalidatedManager.Instance.RemoveListenerProtected( source, listener );
    }

    protected override void StartListening( ContainerConfigurationsBase source )
    {
      source.ContainerConfigurationsInvalidated += ContainerConfigurationsInvalidatedManager.OnEventRaised;
    }

    protected override void StopListening( ContainerConfigurationsBase source )
    {
      source.ContainerConfigurationsInvalidated -= ContainerConfigurationsInvalidatedManager.OnEventRaised;
    }

    /// <summary>
    /// Static, so subscribing to the source ties it to no manager or listener instance.
    /// </summary>
    private static void OnEventRaised( object sender, ConfigurationChangedEventArgs e )
    {
      ContainerConfigurationsInvalidatedManager.Instance.DeliverEvent( sender, e );
    }

    /// <summary>
    /// The factory runs once, on the first Instance access, under Lazy&lt;T&gt;'s default
    /// thread-safe mode.
    /// </summary>
    private static readonly Lazy<ContainerConfigurationsInvalidatedManager> LazyInstance =
      new Lazy<ContainerConfigurationsInvalidatedManager>( ContainerConfigurationsInvalidatedManager.CreateSingleton );
  }
}
