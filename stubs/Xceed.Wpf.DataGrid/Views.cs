// Stand-in: the grid's views (TableView, TableflowView, their print forms), theme keys and view properties,
// the print paginator and manager, and the export base. Plain: a view gives each element a ThemeKey(view,
// type) default style key; printing paginates the grid through 029's DataGridPageManager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.DataGrid.Views
{
  public abstract partial class ViewBase : Animatable
  {
    public ObservableCollection<DataTemplate> Headers { get; } = new ObservableCollection<DataTemplate>();
    public ObservableCollection<DataTemplate> Footers { get; } = new ObservableCollection<DataTemplate>();
    public ObservableCollection<DataTemplate> FixedHeaders { get; } = new ObservableCollection<DataTemplate>();
    public ObservableCollection<DataTemplate> FixedFooters { get; } = new ObservableCollection<DataTemplate>();

    internal DataGridControl ParentDataGridControl { get; private set; }

    internal void SetParentDataGridControl( DataGridControl dataGridControl )
    {
      var oldGrid = this.ParentDataGridControl;
      if( ( oldGrid != null ) && ( this.Theme != null ) )
        oldGrid.Resources.MergedDictionaries.Remove( this.Theme.Resources );

      this.ParentDataGridControl = dataGridControl;
      this.ApplyTheme( null, this.Theme );
    }

    // The view's theme: its resources are merged into the grid's, replacing the previous theme's.
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register( "Theme", typeof( Theme ), typeof( ViewBase ),
      new PropertyMetadata( null, ( d, e ) => ( ( ViewBase )d ).ApplyTheme( ( Theme )e.OldValue, ( Theme )e.NewValue ) ) );

    public Theme Theme
    {
      get { return ( Theme )GetValue( ThemeProperty ); }
      set { SetValue( ThemeProperty, value ); }
    }

    private void ApplyTheme( Theme oldTheme, Theme newTheme )
    {
      var grid = this.ParentDataGridControl;
      if( grid == null )
        return;

      if( oldTheme != null )
        grid.Resources.MergedDictionaries.Remove( oldTheme.Resources );

      if( ( newTheme != null ) && !grid.Resources.MergedDictionaries.Contains( newTheme.Resources ) )
        grid.Resources.MergedDictionaries.Add( newTheme.Resources );
    }

    // The default style key of element under view: its style is keyed ThemeKey(view type, element type) (the
    // element hands in its own DefaultStyleKeyProperty, which is protected).
    internal static void SetDefaultStyleKey( DependencyObject element, ViewBase view, Type elementType, DependencyProperty defaultStyleKeyProperty )
    {
      if( view != null )
        element.SetValue( defaultStyleKeyProperty, new ThemeKey( view.GetType(), elementType ) );
    }

    protected override Freezable CreateInstanceCore()
    {
      return ( Freezable )Activator.CreateInstance( this.GetType() );
    }
  }

  public abstract partial class UIViewBase : ViewBase
  {
    public static readonly DependencyProperty AdvancedFilterModeProperty = DependencyProperty.RegisterAttached( "AdvancedFilterMode", typeof( AdvancedFilterMode ), typeof( UIViewBase ),
      new FrameworkPropertyMetadata( AdvancedFilterMode.WithAutoFilter ) );

    public AdvancedFilterMode AdvancedFilterMode
    {
      get { return ( AdvancedFilterMode )GetValue( AdvancedFilterModeProperty ); }
      set { SetValue( AdvancedFilterModeProperty, value ); }
    }

    // The mode of a context's view.
    internal static AdvancedFilterMode GetAdvancedFilterMode( DataGridContext dataGridContext )
    {
      var view = ( dataGridContext != null ) ? dataGridContext.View as UIViewBase : null;
      return ( view != null ) ? view.AdvancedFilterMode : AdvancedFilterMode.None;
    }

  }

  public partial class TableView : UIViewBase, INotifyPropertyChanged
  {
    public static readonly DependencyProperty AllowCellSpanningProperty = DependencyProperty.Register( "AllowCellSpanning", typeof( bool ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnCountProperty = DependencyProperty.Register( "FixedColumnCount", typeof( int ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnStretchModeProperty = DependencyProperty.RegisterAttached( "ColumnStretchMode", typeof( ColumnStretchMode ), typeof( TableView ),
      new FrameworkPropertyMetadata( ColumnStretchMode.None ) );
    public static readonly DependencyProperty RemoveColumnStretchingOnResizeProperty = DependencyProperty.RegisterAttached( "RemoveColumnStretchingOnResize", typeof( bool ), typeof( TableView ) );
    internal static readonly DependencyProperty CompensationOffsetProperty = DependencyProperty.RegisterAttached( "CompensationOffset", typeof( double ), typeof( TableView ),
      new FrameworkPropertyMetadata( 0d, FrameworkPropertyMetadataOptions.Inherits ) );
    public static readonly DependencyProperty StatsEditorControlStyleProperty = DependencyProperty.Register( "StatsEditorControlStyle", typeof( Style ), typeof( TableView ) );

    public bool AllowCellSpanning
    {
      get { return ( bool )GetValue( AllowCellSpanningProperty ); }
      set { SetValue( AllowCellSpanningProperty, value ); }
    }

    public int FixedColumnCount
    {
      get { return ( int )GetValue( FixedColumnCountProperty ); }
      set { SetValue( FixedColumnCountProperty, value ); }
    }

    public static ColumnStretchMode GetColumnStretchMode( DependencyObject obj ) { return ( ColumnStretchMode )obj.GetValue( ColumnStretchModeProperty ); }
    public static void SetColumnStretchMode( DependencyObject obj, ColumnStretchMode value ) { obj.SetValue( ColumnStretchModeProperty, value ); }
    public static bool GetRemoveColumnStretchingOnResize( DependencyObject obj ) { return ( bool )obj.GetValue( RemoveColumnStretchingOnResizeProperty ); }

    internal static bool GetRemoveColumnStretchingOnResize( DataGridContext dataGridContext )
    {
      var view = ( dataGridContext != null ) ? dataGridContext.View : null;
      return ( view != null ) && TableView.GetRemoveColumnStretchingOnResize( ( DependencyObject )view );
    }

    internal static double GetCompensationOffset( DependencyObject obj ) { return ( double )obj.GetValue( CompensationOffsetProperty ); }
    internal static void SetCompensationOffset( DependencyObject obj, double value ) { obj.SetValue( CompensationOffsetProperty, value ); }
    internal static void SetCompensationOffset( DataGridContext dataGridContext, double value ) { if( dataGridContext != null ) dataGridContext.CompensationOffset = value; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( e.Property.Name ) );
    }

  }

  public partial class TableflowView : TableView
  {
  }

  public partial class CardView : UIViewBase
  {
  }

  // A grid theme: a dictionary of ThemeKey-keyed styles that the view merges into its grid.
  public abstract class Theme : DependencyObject
  {
    protected Theme()
      : this( new ResourceDictionary() )
    {
    }

    protected Theme( ResourceDictionary resources )
    {
      this.Resources = resources;
    }

    public ResourceDictionary Resources { get; private set; }
  }

  // The grid's Windows 7 theme: its styles are Generic.xaml's (an empty dictionary of its own).
  public class Windows7Theme : Theme
  {
  }

  public partial class PrintTableView : PrintViewBase
  {
    public int FixedColumnCount { get; set; }

    internal virtual ColumnVirtualizationManager CreateColumnVirtualizationManager( DataGridContext dataGridContext )
    {
      return null;
    }
  }

  internal sealed class TableViewPage
  {
    internal static readonly TableViewPage Empty = new TableViewPage( new Xceed.Wpf.DataGrid.Print.TableViewPageInfo( 0, -1, 0d ), new Xceed.Wpf.DataGrid.Print.TableViewPageInfo( 0, -1, 0d ), 0d );

    internal TableViewPage( Xceed.Wpf.DataGrid.Print.TableViewPageInfo innerPage, Xceed.Wpf.DataGrid.Print.TableViewPageInfo outerPage, double viewportHeight )
    {
      this.InnerPage = innerPage;
      this.OuterPage = outerPage;
      this.ViewportHeight = viewportHeight;
    }

    internal Xceed.Wpf.DataGrid.Print.TableViewPageInfo InnerPage { get; private set; }
    internal Xceed.Wpf.DataGrid.Print.TableViewPageInfo OuterPage { get; private set; }
    internal double ViewportHeight { get; private set; }
  }

  // A decorator measuring its child but reporting no size of its own; RealDesiredSize is the child's.
  public partial class PassiveLayoutDecorator : Decorator
  {
    internal Size RealDesiredSize { get; private set; }

    protected override Size MeasureOverride( Size constraint )
    {
      this.RealDesiredSize = base.MeasureOverride( constraint );
      return new Size();
    }
  }

  [AttributeUsage( AttributeTargets.Field )]
  public sealed class ViewPropertyAttribute : Attribute
  {
    public ViewPropertyAttribute( ViewPropertyMode viewPropertyMode )
    {
      this.ViewPropertyMode = viewPropertyMode;
    }

    public ViewPropertyMode ViewPropertyMode { get; private set; }
  }

  public class ViewProperty
  {
  }

}

namespace Xceed.Wpf.DataGrid
{
  // A resource key naming the style of an element type under a view type.
  public class ThemeKey : ResourceKey
  {
    public ThemeKey()
    {
    }

    public ThemeKey( Type targetViewType, Type targetElementType )
    {
      this.TargetViewType = targetViewType;
      this.TargetElementType = targetElementType;
    }

    public Type TargetViewType { get; set; }
    public Type TargetElementType { get; set; }

    public override System.Reflection.Assembly Assembly
    {
      get
      {
        return typeof( ThemeKey ).Assembly;
      }
    }

    public override bool Equals( object obj )
    {
      var key = obj as ThemeKey;
      return ( key != null ) && ( key.TargetViewType == this.TargetViewType ) && ( key.TargetElementType == this.TargetElementType );
    }

    public override int GetHashCode()
    {
      return ( this.TargetViewType?.GetHashCode() ?? 0 ) ^ ( this.TargetElementType?.GetHashCode() ?? 0 );
    }
  }

  internal abstract class ColumnVirtualizationManager
  {
  }
}

namespace Xceed.Wpf.DataGrid.Print
{
  using Xceed.Wpf.DataGrid.Views;

  // Pages of a grid printed through a print view: pages are made one after the other by 029's DataGridPageManager
  // (which lays out a printing copy of the grid and scrolls it a page at a time) and kept.
  public class DataGridPaginator : DocumentPaginator, IDisposable
  {
    public DataGridPaginator( DataGridControl dataGridControl, PrintViewBase view )
    {
      m_dataGridControl = dataGridControl;
      m_view = view;
      this.PageSize = DataGridControl.DefaultPrintPageSize;
      this.ImageableArea = new Rect( this.PageSize );
    }

    public override Size PageSize { get; set; }
    public Rect ImageableArea { get; set; }
    public System.Printing.PageOrientation PageOrientation { get; set; } = System.Printing.PageOrientation.Portrait;
    public bool IsPrintPreview { get; set; }
    public override bool IsPageCountValid { get { return m_isComplete; } }
    public override int PageCount { get { return m_pages.Count; } }
    public override IDocumentPaginatorSource Source { get { return null; } }

    // Landscape swaps the page's sides.
    internal Size GetOrientedPageSize()
    {
      var size = this.PageSize;
      return ( this.PageOrientation == System.Printing.PageOrientation.Landscape ) ? new Size( size.Height, size.Width ) : size;
    }

    internal Rect GetOrientedImageableArea()
    {
      var area = this.ImageableArea;
      return ( this.PageOrientation == System.Printing.PageOrientation.Landscape ) ? new Rect( area.Y, area.X, area.Height, area.Width ) : area;
    }

    public override DocumentPage GetPage( int pageNumber )
    {
      while( pageNumber >= m_pages.Count && !m_isComplete )
        this.MakeNextPage();

      return ( pageNumber < m_pages.Count ) ? m_pages[ pageNumber ] : DocumentPage.Missing;
    }

    internal System.Windows.Media.ImageSource GetPageBitmap( int pageNumber )
    {
      var page = this.GetPage( pageNumber );
      var size = this.GetOrientedPageSize();
      var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap( Math.Max( 1, ( int )size.Width ), Math.Max( 1, ( int )size.Height ), 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32 );
      if( page.Visual != null )
        bitmap.Render( page.Visual );

      return bitmap;
    }

    private void MakeNextPage()
    {
      if( m_pageManager == null )
      {
        m_pageManager = new DataGridPageManager( m_dataGridControl, m_view, this );
        m_pageManager.Initialize();
      }
      else if( !m_pageManager.MoveNextPage() )
      {
        m_isComplete = true;
        return;
      }

      if( m_pageManager.IsInError )
      {
        m_isComplete = true;
        return;
      }

      var size = this.GetOrientedPageSize();
      var visual = m_pageManager.View as UIElement;
      if( visual != null )
      {
        visual.Measure( size );
        visual.Arrange( new Rect( size ) );
      }

      m_pages.Add( new DocumentPage( RenderPage( m_pageManager.View, size ), size, new Rect( size ), this.GetOrientedImageableArea() ) );

      if( !m_pageManager.HasMorePage() )
        m_isComplete = true;
    }

    // A fixed copy of the page as it is now (the page manager reuses its view for the next page).
    private static System.Windows.Media.Visual RenderPage( System.Windows.Media.Visual view, Size size )
    {
      var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap( Math.Max( 1, ( int )size.Width ), Math.Max( 1, ( int )size.Height ), 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32 );
      if( view != null )
        bitmap.Render( view );

      var drawing = new System.Windows.Media.DrawingVisual();
      using( var context = drawing.RenderOpen() )
        context.DrawImage( bitmap, new Rect( size ) );

      return drawing;
    }

    public void Dispose()
    {
      if( m_pageManager != null )
      {
        m_pageManager.Dispose();
        m_pageManager = null;
      }

      m_pages.Clear();
      m_isComplete = false;
    }

    private readonly DataGridControl m_dataGridControl;
    private readonly PrintViewBase m_view;
    private readonly List<DocumentPage> m_pages = new List<DocumentPage>();
    private DataGridPageManager m_pageManager;
    private bool m_isComplete;
  }

  // Prints a grid's pages (its DocumentPaginator) on a print queue: directly, or after the print preview's dialog.
  internal sealed class PrintManager : IDisposable
  {
    internal bool Print( DataGridControl dataGridControl, string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow, System.Printing.PrintTicket defaultPrintTicket )
    {
      var dialog = new PrintDialog { UserPageRangeEnabled = userPageRangeEnabled };
      if( defaultPrintTicket != null )
        dialog.PrintTicket = defaultPrintTicket;

      if( dialog.ShowDialog() != true )
        return false;

      return this.PrintFromPreview( dataGridControl, dialog, documentTitle, userPageRangeEnabled, progressCallback, showProgressWindow );
    }

    /// <summary>
    /// In this stub, userPageRangeEnabled, progressCallback and showProgressWindow are ignored: no
    /// progress window is shown and no progress is reported. Xceed's print manager shows the window
    /// and reports progress when asked to.
    /// </summary>
    internal bool PrintFromPreview( DataGridControl dataGridControl, PrintDialog printDialog, string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow )
    {
      var paginator = dataGridControl.DocumentPaginator;
      if( paginator == null )
        return false;

      printDialog.PrintDocument( paginator, documentTitle );
      return true;
    }

    public void Dispose()
    {
    }
  }

  public class ProgressInfo
  {
  }
}

namespace Xceed.Wpf.DataGrid.Export
{
  // Walks a grid's items for an export; the exporter writes what it is handed.
  public abstract class ExporterBase
  {
    protected ExporterBase( DataGridControl dataGridControl )
    {
      this.DataGridControl = dataGridControl;
    }

    public DataGridControl DataGridControl { get; private set; }
  }

  public abstract class ExcelFormulaConverter
  {
  }

  // What an export covers at one level: its columns, its detail contexts (ExporterContextCollection) and parent.
  public class ExportContext
  {
    public ExportContext( DataGridContext dataGridContext, string relationName )
    {
      this.DataGridContext = dataGridContext;
      this.RelationName = relationName;
      this.Children = new ExporterContextCollection( this );

      if( dataGridContext != null )
      {
        foreach( var column in dataGridContext.Columns.OfType<Column>().Where( c => c.Visible ).OrderBy( c => c.VisiblePosition ) )
          this.Columns.Add( new ExportColumn( column ) );
      }
    }

    public DataGridContext DataGridContext { get; private set; }
    public string RelationName { get; private set; }
    public ExportContext ParentContext { get; internal set; }
    public bool AreDetailsFlatten { get; set; }
    public List<ExportColumn> Columns { get; } = new List<ExportColumn>();
    internal ExporterContextCollection Children { get; private set; }

    public ExportColumn FindExportColumnForFieldName( string fieldName )
    {
      return this.Columns.FirstOrDefault( column => column.FieldName == fieldName );
    }
  }
}
