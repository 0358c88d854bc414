/*
 * Builds one printed page for a DataGridControl. The constructor records the page as its own
 * inherited parent page, shares the grid's context, and picks a theme key from the grid's view
 * type. Template parts flag themselves with the IsPageHeadersHost, IsPageFootersHost or
 * IsDataGridHost attached properties. The change callbacks find the owning page through the
 * inherited parent property and register the part with it. Registered header and footer panels are
 * filled from the print view's PageHeaders or PageFooters templates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Print
{
    public class DataGridPageControl : Control
    {
        /// <summary>
        /// Read-only attached property with Inherits set, so every element in the page's visual
        /// tree resolves it to the page; the host callbacks depend on this to find their page.
        /// </summary>
        internal static readonly DependencyPropertyKey ParentDataGridPageControlPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly( "ParentDataGridControlPage", typeof( DataGridPageControl ),
                typeof( DataGridPageControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );

        internal static readonly DependencyProperty ParentDataGridPageControlProperty =
            ParentDataGridPageControlPropertyKey.DependencyProperty;

        /// <summary>
        /// Set to true on a template Panel to make it the header host; setting it on any other
        /// element type does nothing.
        /// </summary>
        public static readonly DependencyProperty IsPageHeadersHostProperty = DependencyProperty.RegisterAttached(
            "IsPageHeadersHost", typeof( bool ), typeof( DataGridPageControl ), new UIPropertyMetadata( false, OnIsPageHeadersHost_Changed ) );

        public static readonly DependencyProperty IsPageFootersHostProperty = DependencyProperty.RegisterAttached(
            "IsPageFootersHost", typeof( bool ), typeof( DataGridPageControl ), new UIPropertyMetadata( false, OnIsPageFootersHost_Changed ) );

        /// <summary>
        /// Set to true on a template Decorator to record it as DataGridHostDecorator.
        /// </summary>
        public static readonly DependencyProperty IsDataGridHostProperty = DependencyProperty.RegisterAttached(
            "IsDataGridHost", typeof( bool ), typeof( DataGridPageControl ), new UIPropertyMetadata( false, OnIsDataGridHost_Changed ) );

        /// <summary>
        /// Source of the data grid context and of the view whose header and footer templates fill
        /// the page.
        /// </summary>
        private readonly DataGridControl m_dataGridControl;

        public DataGridPageControl( DataGridControl dataGridControl )
        {
            if( dataGridControl == null )
            {
                throw new ArgumentNullException( "dataGridControl" );
            }

            // Set on the page itself, so descendants created when the template is applied inherit
            // a reference back to this page.
            SetParentDataGridPage( this, this );

            m_dataGridControl = dataGridControl;
            // Sets the parent grid and its DataGridContext on the page, so page content resolves
            // them like elements inside the grid.
            this.SetValue( DataGridControl.ParentDataGridControlPropertyKey, m_dataGridControl );

            DataGridControl.SetDataGridContext( this, m_dataGridControl.DataGridContext );

            // assert the Theme is DataGridPageControl (this) is the key type.
            Type sourceType;
            PrintViewBase viewBase = dataGridControl.GetView() as PrintViewBase;
            // PrintTreeGridView or any subclass selects the tree theme key. A null view, a
            // non-print view or any other print view falls back to PrintTableView.
            if( ( viewBase != null ) && ( typeof( PrintTreeGridView ).IsAssignableFrom( viewBase.GetType() ) ) )
            {
                sourceType = typeof( PrintTreeGridView );
            }
            else
            {
                sourceType = typeof( PrintTableView );
            }

            this.DefaultStyleKey = new ThemeKey( sourceType, typeof( DataGridPageControl ) );
        }

        internal static DataGridPageControl GetParentDataGridPageControl( DependencyObject obj )
        {
            return (DataGridPageControl)obj.GetValue( ParentDataGridPageControlProperty );
        }

        internal static void SetParentDataGridPage( DependencyObject obj, DataGridPageControl dataGridPageControl )
        {
            obj.SetValue( ParentDataGridPageControlPropertyKey, dataGridPageControl );
        }

        public static bool GetIsPageHeadersHost( DependencyObject obj )
        {
            return (bool)obj.GetValue( IsPageHeadersHostProperty );
        }

        public static void SetIsPageHeadersHost( DependencyObject obj, bool value )
        {
            obj.SetValue( IsPageHeadersHostProperty, value );
        }

        private static void OnIsPageHeadersHost_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            // Only a change to true registers the panel; resetting to false leaves any panel
            // already registered in place.
            if( !( (bool)e.NewValue ) )
                return;

            // Only hook to Panel instances
            if( sender is Panel pageHeaderControl )
            {
                // Returns null when the panel is not yet under a page, and then nothing is
                // registered. The callback runs only when this value changes, so it will not retry
                // on its own.
                var parentPage = GetParentDataGridPageControl( sender );

                // CLR Event cause a memory leak
                parentPage?.SetPageHeadersHostPanel( pageHeaderControl );
            }
        }

        internal Panel PageHeadersHostPanel { get; private set; }

        private void SetPageHeadersHostPanel( Panel pageHeadersHostPanel )
        {
            // Registering the same panel again is ignored, so its children are not rebuilt. A
            // different panel replaces the reference, and the old panel keeps its children.
            if( PageHeadersHostPanel == pageHeadersHostPanel )
                return;

            PageHeadersHostPanel = pageHeadersHostPanel;

            if( PageHeadersHostPanel != null )
            {
                // When the grid's view is not a PrintViewBase, the panel is still recorded but
                // left unfilled.
                PrintViewBase view = m_dataGridControl.GetView() as PrintViewBase;
                if( view != null )
                {
                    RefreshHeaderFooter( PageHeadersHostPanel, view.PageHeaders );
                }
            }
        }

        public static bool GetIsPageFootersHost( DependencyObject obj )
        {
            return (bool)obj.GetValue( IsPageFootersHostProperty );
        }

        public static void SetIsPageFootersHost( DependencyObject obj, bool value )
        {
            obj.SetValue( IsPageFootersHostProperty, value );
        }

        private static void OnIsPageFootersHost_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            if( !( (bool)e.NewValue ) )
                return;

            // Only hook to Panel instances
            if( sender is Panel pageFooterControl )
            {
                var parentPage = GetParentDataGridPageControl( sender );

                // CLR Event cause a memory leak
                parentPage?.SetPageFootersHostPanel( pageFooterControl );
            }
        }

        internal Panel PageFootersHostPanel { get; private set; }

        /// <summary>
        /// Mirrors SetPageHeadersHostPanel, but fills the panel from the view's PageFooters
        /// templates.
        /// </summary>
        private void SetPageFootersHostPanel( Panel pageFootersHostPanel )
        {
            if( PageFootersHostPanel == pageFootersHostPanel )
                return;

            PageFootersHostPanel = pageFootersHostPanel;

            if( PageFootersHostPanel != null )
            {
                PrintViewBase view = m_dataGridControl.GetView() as PrintViewBase;
                if( view != null )
                {
                    RefreshHeaderFooter( PageFootersHostPanel, view.PageFooters );
                }
            }
        }

        public static bool GetIsDataGridHost( DependencyObject obj )
        {
            return (bool)obj.GetValue( IsDataGridHostProperty );
        }

        public static void SetIsDataGridHost( DependencyObject obj, bool value )
        {
            obj.SetValue( IsDataGridHostProperty, value );
        }

        private static void OnIsDataGridHost_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            if( !( (bool)e.NewValue ) )
                return;

            // Only hook to Decorator instances
            if( sender is Decorator dataGridHostDecorator )
            {
                // Same lookup as the header and footer callbacks; a decorator outside any page is
                // ignored.
                DataGridPageControl page = GetParentDataGridPageControl( sender );

                if( page != null )
                {
                    // CLR Event cause a memory leak
                    page.DataGridHostDecorator = dataGridHostDecorator;
                }
            }
        }

        internal Decorator DataGridHostDecorator { get; private set; }

        /// <summary>
        /// Rebuilds targetPanel with one ContentControl per template, in collection order. For
        /// example, two templates give two children, and an empty collection leaves the panel
        /// empty.
        /// </summary>
        private void RefreshHeaderFooter( Panel targetPanel, System.Collections.ObjectModel.ObservableCollection<DataTemplate> collection )
        {
            // Clearing first keeps repeated refreshes from stacking duplicate children.
            targetPanel.Children.Clear();

            foreach( DataTemplate dataTemplate in collection )
            {
                ContentControl content = new ContentControl();

                // strange behaviour, you can't set DataContext property 
                // with any Visual instance (Collapsed happening)
                if( !( DataContext is Visual ) )
                    content.Content = DataContext;

                content.ContentTemplate = dataTemplate;
                targetPanel.Children.Add( content );
            }
        }
    }
}
