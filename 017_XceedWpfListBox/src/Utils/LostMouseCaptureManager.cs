using System;
using System.Windows;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox.Utils
{
  /// <summary>
  /// This class is provided as a WeakEventManager for WeakEventListeners.
  /// 
  /// Instances of this class are not meant to be created directly - its public surface
  /// should provide all of the functionality that is required when working with
  /// the System.Windows.WeakEventManager and its related classes.
  /// </summary>
  internal sealed class LostMouseCaptureManager : WeakEventManager<UIElement>
  {
    private LostMouseCaptureManager()
    {
    }

    private static LostMouseCaptureManager Instance
    {
      get
      {
        return LostMouseCaptureManager.LazyInstance.Value;
      }
    }

    #region CreateSingleton Private Method
    /// <summary>
    /// Registers the only instance with WeakEventManager so the framework resolves this type to it;
    /// Lazy makes this happen exactly once.
    /// </summary>
    private static LostMouseCaptureManager CreateSingleton()
    {
      LostMouseCaptureManager instance = new LostMouseCaptureManager();
      WeakEventManager.SetCurrentManager( instance.GetType(), instance );

      return instance;
    }
    #endregion CreateSingleton Private Method

    /// <summary>
    /// The element's LostMouseCapture handler holds only this manager, so a listener can be
    /// collected while the element lives.
    /// </summary>
    public static void AddListener( UIElement source, IWeakEventListener listener )
    {
      LostMouseCaptureManager.Instance.AddListenerProtected( source, listener );
    }

    public static void RemoveListener( UIElement source, IWeakEventListener listener )
    {
      LostMouseCaptureManager.Instance.RemoveListenerProtected( source, listener );
    }

    #region WeakEventManager<UIElement> Overrides

    protected override void StartListening( UIElement source )
    {
      source.LostMouseCapture += LostMouseCaptureManager.OnEventRaised;
    }

    protected override void StopListening( UIElement source )
    {
      source.LostMouseCapture -= LostMouseCaptureManager.OnEventRaised;
    }

    #endregion

    private static void OnEventRaised( object sender, EventArgs e )
    {
      LostMouseCaptureManager.Instance.DeliverEvent( sender, e );
    }

    private static readonly Lazy<LostMouseCaptureManager> LazyInstance =
      new Lazy<LostMouseCaptureManager>( LostMouseCaptureManager.CreateSingleton );
  }
}
