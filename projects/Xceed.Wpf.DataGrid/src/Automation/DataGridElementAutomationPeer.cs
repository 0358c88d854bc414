using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  // Base of the peers of the grid's elements (cells, rows, the control), on the pattern of 029's
  // DataGridContentAutomationPeer: each sealed ...Core member runs Initialize once, then the virtual ...Override,
  // which defaults to the element peer's own answer. Owners that notify property changes reach
  // OnOwnerPropertyChanged.
  public abstract class DataGridElementAutomationPeer : FrameworkElementAutomationPeer, INotifyPropertyChanged, IWeakEventListener
  {
    protected DataGridElementAutomationPeer( FrameworkElement owner )
      : base( owner )
    {
      m_propertyManager = new DataGridAutomationPropertyManager( this );

      var notifier = owner as INotifyPropertyChanged;
      if( notifier != null )
        notifier.PropertyChanged += this.OnOwnerPropertyChanged;
    }

    /// <summary>
    /// Every sealed member below follows one rule: EnsureInitialized, then the matching
    /// ...Override. Subclasses override the ...Override, never the ...Core.
    /// </summary>
    public sealed override object GetPattern( PatternInterface patternInterface )
    {
      this.EnsureInitialized();
      return this.GetPatternOverride( patternInterface );
    }

    protected virtual object GetPatternOverride( PatternInterface patternInterface )
    {
      // The default defers to FrameworkElementAutomationPeer, so a subclass that does not override
      // keeps the element's usual answer.
      return base.GetPattern( patternInterface );
    }

    protected sealed override string GetAcceleratorKeyCore()
    {
      this.EnsureInitialized();
      return this.GetAcceleratorKeyOverride();
    }

    protected virtual string GetAcceleratorKeyOverride()
    {
      return base.GetAcceleratorKeyCore();
    }

    protected sealed override string GetAccessKeyCore()
    {
      this.EnsureInitialized();
      return this.GetAccessKeyOverride();
    }

    protected virtual string GetAccessKeyOverride()
    {
      return base.GetAccessKeyCore();
    }

    protected sealed override AutomationControlType GetAutomationControlTypeCore()
    {
      this.EnsureInitialized();
      return this.GetAutomationControlTypeOverride();
    }

    protected virtual AutomationControlType GetAutomationControlTypeOverride()
    {
      return base.GetAutomationControlTypeCore();
    }

    protected sealed override string GetAutomationIdCore()
    {
      this.EnsureInitialized();
      return this.GetAutomationIdOverride();
    }

    protected virtual string GetAutomationIdOverride()
    {
      return base.GetAutomationIdCore();
    }

    protected sealed override Rect GetBoundingRectangleCore()
    {
      this.EnsureInitialized();
      return this.GetBoundingRectangleOverride();
    }

    protected virtual Rect GetBoundingRectangleOverride()
    {
      return base.GetBoundingRectangleCore();
    }

    protected sealed override List<AutomationPeer> GetChildrenCore()
    {
      this.EnsureInitialized();
      return this.GetChildrenOverride();
    }

    protected virtual List<AutomationPeer> GetChildrenOverride()
    {
      return base.GetChildrenCore();
    }

    protected sealed override string GetClassNameCore()
    {
      this.EnsureInitialized();
      return this.GetClassNameOverride();
    }

    protected virtual string GetClassNameOverride()
    {
      return base.GetClassNameCore();
    }

    protected sealed override Point GetClickablePointCore()
    {
      this.EnsureInitialized();
      return this.GetClickablePointOverride();
    }

    protected virtual Point GetClickablePointOverride()
    {
      return base.GetClickablePointCore();
    }

    protected sealed override string GetHelpTextCore()
    {
      this.EnsureInitialized();
      return this.GetHelpTextOverride();
    }

    protected virtual string GetHelpTextOverride()
    {
      return base.GetHelpTextCore();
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
      return base.GetItemStatusCore();
    }

    protected sealed override string GetItemTypeCore()
    {
      this.EnsureInitialized();
      return this.GetItemTypeOverride();
    }

    protected virtual string GetItemTypeOverride()
    {
      return base.GetItemTypeCore();
    }

    protected sealed override AutomationPeer GetLabeledByCore()
    {
      this.EnsureInitialized();
      return this.GetLabeledByOverride();
    }

    protected virtual AutomationPeer GetLabeledByOverride()
    {
      return base.GetLabeledByCore();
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
      return base.GetNameCore();
    }

    protected sealed override AutomationOrientation GetOrientationCore()
    {
      this.EnsureInitialized();
      return this.GetOrientationOverride();
    }

    protected virtual AutomationOrientation GetOrientationOverride()
    {
      return base.GetOrientationCore();
    }

    protected sealed override bool HasKeyboardFocusCore()
    {
      this.EnsureInitialized();
      return this.HasKeyboardFocusOverride();
    }

    protected virtual bool HasKeyboardFocusOverride()
    {
      return base.HasKeyboardFocusCore();
    }

    protected sealed override bool IsContentElementCore()
    {
      this.EnsureInitialized();
      return this.IsContentElementOverride();
    }

    protected virtual bool IsContentElementOverride()
    {
      return base.IsContentElementCore();
    }

    protected sealed override bool IsControlElementCore()
    {
      this.EnsureInitialized();
      return this.IsControlElementOverride();
    }

    protected virtual bool IsControlElementOverride()
    {
      return base.IsControlElementCore();
    }

    protected sealed override bool IsEnabledCore()
    {
      this.EnsureInitialized();
      return this.IsEnabledOverride();
    }

    protected virtual bool IsEnabledOverride()
    {
      return base.IsEnabledCore();
    }

    protected sealed override bool IsKeyboardFocusableCore()
    {
      this.EnsureInitialized();
      return this.IsKeyboardFocusableOverride();
    }

    protected virtual bool IsKeyboardFocusableOverride()
    {
      return base.IsKeyboardFocusableCore();
    }

    protected sealed override bool IsOffscreenCore()
    {
      this.EnsureInitialized();
      return this.IsOffscreenOverride();
    }

    protected virtual bool IsOffscreenOverride()
    {
      return base.IsOffscreenCore();
    }

    protected sealed override bool IsPasswordCore()
    {
      this.EnsureInitialized();
      return this.IsPasswordOverride();
    }

    protected virtual bool IsPasswordOverride()
    {
      return base.IsPasswordCore();
    }

    protected sealed override bool IsRequiredForFormCore()
    {
      this.EnsureInitialized();
      return this.IsRequiredForFormOverride();
    }

    protected virtual bool IsRequiredForFormOverride()
    {
      return base.IsRequiredForFormCore();
    }

    protected sealed override void SetFocusCore()
    {
      this.EnsureInitialized();
      this.SetFocusOverride();
    }

    protected virtual void SetFocusOverride()
    {
      base.SetFocusCore();
    }

    // Runs once, before the first query; a subclass that overrides it calls the base, so that the automation
    // id is stored.
    protected virtual void Initialize()
    {
      this.RefreshAutomationId();
    }

    protected void EnsureInitialized()
    {
      // The flag is set before Initialize runs, so a query made from inside Initialize reaches the
      // overrides without starting Initialize again. If Initialize throws, it is not retried.
      if( !m_isInitialized )
      {
        m_isInitialized = true;
        this.Initialize();
      }
    }

    protected void RefreshAutomationId()
    {
      // Calls GetAutomationIdOverride directly rather than the Core member, so it can run from
      // Initialize. A null id is stored as an empty string.
      this.SetValue( AutomationIdProperty, this.GetAutomationIdOverride() ?? string.Empty );
    }

    internal object GetValue( DataGridAutomationProperty property )
    {
      return this.GetValue( property, false );
    }

    /// <summary>
    /// Reads and writes of these properties go to the property manager, not to WPF dependency
    /// properties, despite the GetValue and SetValue names.
    /// </summary>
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
      // Only invalidates the manager's children cache; nothing is rebuilt here.
      m_propertyManager.InvalidateChildrenCache();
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

    /// <summary>
    /// Returns false by default, so no weak event is handled unless a subclass overrides this.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return false;
    }

    /// <summary>
    /// Implemented explicitly, so the listener method is reached only through the interface;
    /// subclasses override OnReceiveWeakEvent.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    private void OnOwnerPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // Forwards to the virtual overload, so subclasses see only the event arguments, not the
      // sender.
      this.OnOwnerPropertyChanged( e );
    }

    /// <summary>
    /// Mapped to the UI Automation AutomationId with an empty string as default;
    /// RefreshAutomationId fills it.
    /// </summary>
    private static readonly DataGridAutomationProperty AutomationIdProperty = DataGridAutomationPropertyManager.Register<string>( string.Empty,
      new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( AutomationElementIdentifiers.AutomationIdProperty ) ) );

    private readonly DataGridAutomationPropertyManager m_propertyManager;
    private bool m_isInitialized;
  }
}
