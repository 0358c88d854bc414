/*
 * Base for editor controls that work on a collection of merged headers. Subclasses override
 * OnMergedHeadersChanged to react when the collection is replaced, and PrepareDefaultStyleKey to
 * pick their style for the grid's view. Each instance puts an empty sealed style, keyed by its own
 * runtime type, into its own resources. A static metadata override sends every change of the
 * owning DataGridControl to PrepareDefaultStyleKey, as long as the new grid has a view. Close
 * raises the column chooser's closed routed event.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
	public abstract class MergedColumnEditorControlBase : Control
	{
		#region MergedHeaders Property
		public MergedHeaderCollection MergedHeaders
		{
			get { return (MergedHeaderCollection)this.GetValue( MergedHeadersProperty ); }
			set { this.SetValue( MergedHeadersProperty, value ); }
		}

		public static readonly DependencyProperty MergedHeadersProperty =
			DependencyProperty.Register( "MergedHeaders", typeof( MergedHeaderCollection ), typeof( MergedColumnEditorControlBase ), new PropertyMetadata( null, OnMergedHeadersChanged ) );

		private static void OnMergedHeadersChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			MergedColumnEditorControlBase mergedColumnEditor = obj as MergedColumnEditorControlBase;
			if( mergedColumnEditor == null )
				return;

			mergedColumnEditor.OnMergedHeadersChanged( ( MergedHeaderCollection )e.OldValue, ( MergedHeaderCollection )e.NewValue );
		}

		protected virtual void OnMergedHeadersChanged( MergedHeaderCollection oldMergedHeaders, MergedHeaderCollection newMergedHeaders )
		{
		}
		#endregion

		protected abstract void PrepareDefaultStyleKey( ViewBase view );

		public MergedColumnEditorControlBase()
		{
			var key = this.GetType();

			var defaultStyle = new Style( key );
			// Sealing makes the style read-only before it goes into the resource dictionary.
			defaultStyle.Seal();
			this.Resources.Add( key, defaultStyle );
		}

		static MergedColumnEditorControlBase()
		{
			DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( 
				typeof( MergedColumnEditorControlBase ), 
				new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
		}

		protected void Close()
		{
			this.RaiseEvent( new RoutedEventArgs( ColumnChooserEvents.ClosedEvent ) );
		}

		#region EVENTHANDLERS

		private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var mergedColumnEditorControl = sender as MergedColumnEditorControlBase;
			var parentDataGridControl = e.NewValue as DataGridControl;

			// Clearing the parent grid, or a grid that has no view yet, leaves the current style
			// key unchanged.
			if( mergedColumnEditorControl == null || parentDataGridControl == null )
				return;

			ViewBase view = parentDataGridControl.GetView();
			if( view == null )
				return;

			mergedColumnEditorControl.PrepareDefaultStyleKey( view );
		}
		#endregion
	}
}
