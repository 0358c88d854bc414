/*
 * Weak event manager for ContentTemplateChanged on ListBoxContainerConfigurationBase, which lets
 * listeners subscribe without the source keeping them alive. AddListener and RemoveListener are
 * static entry points onto one manager, created lazily and registered for its type. The
 * WeakEventManager base hooks the static handler onto a source in StartListening, unhooks it in
 * StopListening, and hands each raised event to the registered listeners through DeliverEvent.
 */
using System;
using System.Windows;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox.Utils
{
  internal sealed class ContentTemplateChangedManager : WeakEventManager<ListBoxContainerConfigurationBase>
  {
    private ContentTemplateChangedManager()
    {
    }

    private static ContentTemplateChangedManager Instance
    {
      get
      {
        return ContentTemplateChangedManager.LazyInstance.Value;
      }
    }

    private static ContentTemplateChangedManager CreateSingleton()
    {
      ContentTemplateChangedManager instance = new ContentTemplateChangedManager();
      // Registration with SetCurrentManager is what lets the base class find this manager for its
      // type.
      WeakEventManager.SetCurrentManager( instance.GetType(), instance );

      return instance;
    }

    public static void AddListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      ContentTemplateChangedManager.Instance.AddListenerProtected( source, listener );
    }

    public static void RemoveListener( ListBoxContainerConfigurationBase source, IWeakEventListener listener )
    {
      ContentTemplateChangedManager.Instance.RemoveListenerProtected( source, listener );
    }

    protected override void StartListening( ListBoxContainerConfigurationBase source )
    {
      source.ContentTemplateChanged += ContentTemplateChangedManager.OnEventRaised;
    }

    protected override void StopListening( ListBoxContainerConfigurationBase source )
    {
      source.ContentTemplateChanged -= ContentTemplateChangedManager.OnEventRaised;
    }

    /// <summary>
    /// The source's event references only this static method, never a listener.
    /// </summary>
    private static void OnEventRaised( object sender, EventArgs e )
    {
      ContentTemplateChangedManager.Instance.DeliverEvent( sender, e );
    }

    /// <summary>
    /// Lazy&lt;T&gt;'s default mode makes creation thread-safe, so the manager is built and
    /// registered once.
    /// </summary>
    private static readonly Lazy<ContentTemplateChangedManager> LazyInstance =
      new Lazy<ContentTemplateChangedManager>( ContentTemplateChangedManager.CreateSingleton );
  }
}
