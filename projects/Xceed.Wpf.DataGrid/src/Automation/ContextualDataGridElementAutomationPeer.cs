using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  // Base of the peers that stand for an item rather than for a live element (rows, which virtualization may
  // recycle): an AutomationPeer on the pattern of 029's DataGridContentAutomationPeer and
  // ContextualDataGridContentAutomationPeer, knowing its owner element and its context's peer.
  public abstract class ContextualDataGridElementAutomationPeer : AutomationPeer, IContextualAutomationPeer, INotifyPropertyChanged, IWeakEventListener
  {
    protected ContextualDataGridElementAutomationPeer( FrameworkElement owner )
    {
      this.Owner = owner;
      m_propertyManager = new DataGridAutomationPropertyManager( this );

      var notifier = owner as INotifyPropertyChanged;
      if( notifier != null )
        notifier.PropertyChanged += this.OnOwnerPropertyChanged;
    }

    public FrameworkElement Owner { get; private set; }

    public sealed override object GetPattern( PatternInterface patternInterface )
    {
      this.EnsureInitialized();
      return this.GetPatternOverride( patternInterface );
    }

    protected virtual object GetPatternOverride( PatternInterface patternInterface )
    {
      return null;
    }

    protected sealed override string GetAcceleratorKeyCore()
    {
      this.EnsureInitialized();
      return this.GetAcceleratorKeyOverride();
    }

    protected virtual string GetAcceleratorKeyOverride()
    {
      return string.Empty;
    }

    protected sealed override string GetAccessKeyCore()
    {
      this.EnsureInitialized();
      return this.GetAccessKeyOverride();
    }

    protected virtual string GetAccessKeyOverride()
    {
      return string.Empty;
    }

    protected sealed override AutomationControlType GetAutomationControlTypeCore()
    {
      this.EnsureInitialized();
      return this.GetAutomationControlTypeOverride();
    }

    protected virtual AutomationControlType GetAutomationControlTypeOverride()
    {
      return AutomationControlType.Custom;
    }

    protected sealed override string GetAutomationIdCore()
    {
      this.EnsureInitialized();
      return this.GetAutomationIdOverride();
    }

    protected virtual string GetAutomationIdOverride()
    {
      return string.Empty;
    }

    protected sealed override Rect GetBoundingRectangleCore()
    {
      this.EnsureInitialized();
      return this.GetBoundingRectangleOverride();
    }

    protected virtual Rect GetBoundingRectangleOverride()
    {
      return Rect.Empty;
    }

    protected sealed override List<AutomationPeer> GetChildrenCore()
    {
      this.EnsureInitialized();
      return this.GetChildrenOverride();
    }

    protected virtual List<AutomationPeer> GetChildrenOverride()
    {
      return null;
    }

    protected sealed override string GetClassNameCore()
    {
      this.EnsureInitialized();
      return this.GetClassNameOverride();
    }

    protected virtual string GetClassNameOverride()
    {
      return string.Empty;
    }

    protected sealed override Point GetClickablePointCore()
    {
      this.EnsureInitialized();
      return this.GetClickablePointOverride();
    }

    protected virtual Point GetClickablePointOverride()
    {
      return new Point( double.NaN, double.NaN );
    }

    protected sealed override string GetHelpTextCore()
    {
      this.EnsureInitialized();
      return this.GetHelpTextOverride();
    }

    protected virtual string GetHelpTextOverride()
    {
      return string.Empty;
    }

    protected sealed override HostedWindowWrapper GetHostRawElementProviderCore()
    {
      this.EnsureInitialized();
      return this.GetHostRawElementProviderOverride();
    }

    protected virtual HostedWindowWrapper GetHostRawElementProviderOverride()
    {
      return base.GetHostRawElementProviderCore();
    }

    protected sealed override string GetItemStatusCore()
    {
      this.EnsureInitialized();
      return this.GetItemStatusOverride();
    }

    protected virtual string GetItemStatusOverride()
    {
      return string.Empty;
    }

    protected sealed override string GetItemTypeCore()
    {
      this.EnsureInitialized();
      return this.GetItemTypeOverride();
    }

    protected virtual string GetItemTypeOverride()
    {
      return string.Empty;
    }

    protected sealed override AutomationPeer GetLabeledByCore()
    {
      this.EnsureInitialized();
      return this.GetLabeledByOverride();
    }

    protected virtual AutomationPeer GetLabeledByOverride()
    {
      return null;
    }

    protected sealed override string GetLocalizedControlTypeCore()
    {
      this.EnsureInitialized();
      return this.GetLocalizedControlTypeOverride();
    }

    protected virtual string GetLocalizedControlTypeOverride()
    {
      return base.GetLocalizedControlTypeCore();
    }

    protected sealed override string GetNameCore()
    {
      this.EnsureInitialized();
      return this.GetNameOverride();
    }

    protected virtual string GetNameOverride()
    {
      return string.Empty;
    }

    protected sealed override AutomationOrientation GetOrientationCore()
    {
      this.EnsureInitialized();
      return this.GetOrientationOverride();
    }

    protected virtual AutomationOrientation GetOrientationOverride()
    {
      return AutomationOrientation.None;
    }

    protected sealed override bool HasKeyboardFocusCore()
    {
      this.EnsureInitialized();
      return this.HasKeyboardFocusOverride();
    }

    protected virtual bool HasKeyboardFocusOverride()
    {
      return false;
    }

    protected sealed override bool IsContentElementCore()
    {
      this.EnsureInitialized();
      return this.IsContentElementOverride();
    }

    protected virtual bool IsContentElementOverride()
    {
      return true;
    }

    protected sealed override bool IsControlElementCore()
    {
      this.EnsureInitialized();
      return this.IsControlElementOverride();
    }

    protected virtual bool IsControlElementOverride()
    {
      return false;
    }

    protected sealed override bool IsEnabledCore()
    {
      this.EnsureInitialized();
      return this.IsEnabledOverride();
    }

    protected virtual bool IsEnabledOverride()
    {
      return true;
    }

    protected sealed override bool IsKeyboardFocusableCore()
    {
      this.EnsureInitialized();
      return this.IsKeyboardFocusableOverride();
    }

    protected virtual bool IsKeyboardFocusableOverride()
    {
      return false;
    }

    protected sealed override bool IsOffscreenCore()
    {
      this.EnsureInitialized();
      return this.IsOffscreenOverride();
    }

    protected virtual bool IsOffscreenOverride()
    {
      return true;
    }

    protected sealed override bool IsPasswordCore()
    {
      this.EnsureInitialized();
      return this.IsPasswordOverride();
    }

    protected virtual bool IsPasswordOverride()
    {
      return false;
    }

    protected sealed override bool IsRequiredForFormCore()
    {
      this.EnsureInitialized();
      return this.IsRequiredForFormOverride();
    }

    protected virtual bool IsRequiredForFormOverride()
    {
      return false;
    }

    protected sealed override void SetFocusCore()
    {
      this.EnsureInitialized();
      this.SetFocusOverride();
    }

    protected virtual void SetFocusOverride()
    {
    }

    // Runs once, before the first query; a subclass that overrides it calls the base, so that the automation
    // id is stored.
    protected virtual void Initialize()
    {
      this.RefreshAutomationId();
    }

    protected void EnsureInitialized()
    {
      if( !m_isInitialized )
      {
        m_isInitialized = true;
        this.Initialize();
      }
    }

    protected void RefreshAutomationId()
    {
      this.SetValue( AutomationIdProperty, this.GetAutomationIdOverride() ?? string.Empty );
    }

    internal object GetValue( DataGridAutomationProperty property )
    {
      return this.GetValue( property, false );
    }

    internal object GetValue( DataGridAutomationProperty property, bool overrideOldValue )
    {
      return m_propertyManager.GetValue( property, overrideOldValue );
    }

    internal void SetValue( DataGridAutomationProperty property, object value )
    {
      m_propertyManager.SetValue( property, value );
    }

    internal void ScheduleRefreshChildrenCache()
    {
      m_propertyManager.InvalidateChildrenCache();
    }

    internal void ScheduleRefreshPeer()
    {
      m_propertyManager.InvalidatePeer();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    // A property of the owner element changed (owners that notify them).
    protected virtual void OnOwnerPropertyChanged( PropertyChangedEventArgs e )
    {
    }

    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return false;
    }

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    private void OnOwnerPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      this.OnOwnerPropertyChanged( e );
    }

    private static readonly DataGridAutomationProperty AutomationIdProperty = DataGridAutomationPropertyManager.Register<string>( string.Empty,
      new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( AutomationElementIdentifiers.AutomationIdProperty ) ) );

    private readonly DataGridAutomationPropertyManager m_propertyManager;
    private bool m_isInitialized;

    internal const string DataGridContextPeerPropertyName = "DataGridContextPeer";
    internal const string DataGridContextPropertyName = "DataGridContext";

    /// <summary>
    /// Backing property for DataGridContextPeer. Its change callback raises DataGridContextPeer
    /// and, when the context differs, DataGridContext notifications.
    /// </summary>
    private static readonly DataGridAutomationProperty DataGridContextPeerProperty = DataGridAutomationPropertyManager.Register<DataGridContextAutomationPeer>(
      new DataGridAutomationPropertyMetadata(
        new DataGridAutomationPropertyMetadataOptions( true, true ),
        new DataGridAutomationPropertyChangedCallback( OnDataGridContextPeerChanged ),
        new DataGridAutomationPropertyChangedCallback( OnNotifyDataGridContextPeerChanged ) ) );

    /// <summary>
    /// Gets the <see cref="DataGridContextAutomationPeer"/> that represents the peer of the main <see cref="DataGridContext"/>
    /// </summary>
    /// <value>The data grid context peer.</value>
    public DataGridContextAutomationPeer DataGridContextPeer
    {
      get
      {
        return ( DataGridContextAutomationPeer )GetValue( DataGridContextPeerProperty );
      }
      // Only set through IContextualAutomationPeer.SetDataGridContextPeer.
      private set
      {
        SetValue( DataGridContextPeerProperty, value );
      }
    }

    private static void OnDataGridContextPeerChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      ContextualDataGridElementAutomationPeer peer = sender as ContextualDataGridElementAutomationPeer;
      if( peer == null )
        return;

      DataGridContextAutomationPeer oldValue = ( DataGridContextAutomationPeer )e.OldValue;
      DataGridContextAutomationPeer newValue = ( DataGridContextAutomationPeer )e.NewValue;

      // The peer-changed hook and notification come first. Context notifications follow only if
      // the underlying context changed.
      peer.OnDataGridContextPeerChanged( oldValue, newValue );
      peer.OnPropertyChanged( DataGridContextPeerPropertyName );

      DataGridContext oldContext = oldValue?.DataGridContext;
      DataGridContext newContext = newValue?.DataGridContext;

      // Compared as objects so only a change of instance counts. Two peers for the same context
      // raise no context change.
      if( ( object )oldContext != ( object )newContext )
      {
        peer.OnDataGridContextChanged( oldContext, newContext );
        peer.OnPropertyChanged( DataGridContextPropertyName );
      }
    }

    private static void OnNotifyDataGridContextPeerChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      ContextualDataGridElementAutomationPeer peer = sender as ContextualDataGridElementAutomationPeer;
      if( peer == null )
        return;

      DataGridContextAutomationPeer oldValue = ( DataGridContextAutomationPeer )e.OldValue;
      DataGridContextAutomationPeer newValue = ( DataGridContextAutomationPeer )e.NewValue;

      peer.OnNotifyDataGridContextPeerChanged( oldValue, newValue );
    }

    /// <summary>
    /// Get the <see cref="DataGridContext"/> associated with this automation peer
    /// </summary>
    /// <value>The data grid context.</value>
    public DataGridContext DataGridContext
    {
      get
      {
        DataGridContextAutomationPeer dataGridContextAutomationPeer = this.DataGridContextPeer;
        if( dataGridContextAutomationPeer != null )
          return dataGridContextAutomationPeer.DataGridContext;

        // No context peer means no context. Callers must handle null.
        return null;
      }
    }

    protected virtual void OnDataGridContextPeerChanged( DataGridContextAutomationPeer oldValue, DataGridContextAutomationPeer newValue )
    {
    }

    protected virtual void OnNotifyDataGridContextPeerChanged( DataGridContextAutomationPeer oldValue, DataGridContextAutomationPeer newValue )
    {
    }

    protected virtual void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
    {
    }

    void IContextualAutomationPeer.SetDataGridContextPeer( DataGridContextAutomationPeer dataGridContextPeer )
    {
      this.DataGridContextPeer = dataGridContextPeer;
    }
  }
}
