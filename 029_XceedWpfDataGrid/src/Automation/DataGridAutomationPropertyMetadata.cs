/*
 * Describes how a registered automation property reacts when a background pass applies a change.
 * The options can ask for a peer refresh, a children-cache refresh and automation property-changed
 * events for listed UIA properties. The metadata adds a callback invoked synchronously on each
 * SetValue change, plus a deferred callback invoked during that pass.
 */
namespace Xceed.Wpf.DataGrid.Automation
{
    internal sealed class DataGridAutomationPropertyMetadata
    {
        internal DataGridAutomationPropertyMetadata( DataGridAutomationPropertyMetadataOptions options )
            : this( options, null, null )
        {
        }
        internal DataGridAutomationPropertyMetadata( DataGridAutomationPropertyMetadataOptions options, DataGridAutomationPropertyChangedCallback propertyChangedCallback )
            : this( options, propertyChangedCallback, null )
        {
        }
        /// <summary>
        /// The default options have both flags false and a null AutomationProperties array, so a
        /// change only reaches the callbacks.
        /// </summary>
        internal DataGridAutomationPropertyMetadata( DataGridAutomationPropertyChangedCallback propertyChangedCallback )
            : this( default( DataGridAutomationPropertyMetadataOptions ), propertyChangedCallback, null )
        {
        }
        internal DataGridAutomationPropertyMetadata( DataGridAutomationPropertyChangedCallback propertyChangedCallback, DataGridAutomationPropertyChangedCallback notifyPropertyChangedCallback )
            : this( default( DataGridAutomationPropertyMetadataOptions ), propertyChangedCallback, notifyPropertyChangedCallback )
        {
        }
        internal DataGridAutomationPropertyMetadata( DataGridAutomationPropertyMetadataOptions options, DataGridAutomationPropertyChangedCallback propertyChangedCallback, DataGridAutomationPropertyChangedCallback notifyPropertyChangedCallback )
        {
            this.Options = options;
            this.PropertyChangedCallback = propertyChangedCallback;
            this.NotifyPropertyChangedCallback = notifyPropertyChangedCallback;
        }

        internal DataGridAutomationPropertyMetadataOptions Options { get; }
        /// <summary>
        /// Invoked synchronously inside SetValue whenever the current value changes, even if a
        /// later set reverts it before any pass.
        /// </summary>
        internal DataGridAutomationPropertyChangedCallback PropertyChangedCallback { get; }
        /// <summary>
        /// Invoked during the background pass, after the listed automation events, only for changes
        /// that survive until then.
        /// </summary>
        internal DataGridAutomationPropertyChangedCallback NotifyPropertyChangedCallback { get; }
    }

    internal readonly struct DataGridAutomationPropertyMetadataOptions
    {
        /// <summary>
        /// With a single argument this overload is chosen, for example for the AutomationId
        /// property registered in DataGridContentAutomationPeer.
        /// </summary>
        internal DataGridAutomationPropertyMetadataOptions(params global::System.Windows.Automation.AutomationProperty[] automationProperties)
            : this( false, false, automationProperties )
        {
        }
        /// <summary>
        /// The explicit null becomes the array itself, so AutomationProperties is null and the
        /// apply pass raises no automation events.
        /// </summary>
        internal DataGridAutomationPropertyMetadataOptions(bool invalidatePeer, bool invalidateChildrenCache)
            : this( invalidatePeer, invalidateChildrenCache, null )
        {
        }
        internal DataGridAutomationPropertyMetadataOptions(bool invalidatePeer, bool invalidateChildrenCache, params global::System.Windows.Automation.AutomationProperty[] automationProperties)
        {
            this.InvalidatePeer = invalidatePeer;
            this.InvalidateChildrenCache = invalidateChildrenCache;
            this.AutomationProperties = automationProperties;
        }

        internal bool InvalidatePeer { get; }
        internal bool InvalidateChildrenCache { get; }
        internal global::System.Windows.Automation.AutomationProperty[] AutomationProperties { get; }
    }
}
