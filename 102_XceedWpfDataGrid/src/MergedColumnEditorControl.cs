/*
 * Lets the user rework a grid's merged column headers and columns in a working copy, then writes
 * the result back to the grid. Each real column becomes a leaf ModelItem in m_leafModelItems, and
 * each merged column becomes a ModelItem in the per-level list m_mergedModelItemsList. A leaf
 * points at its merged ancestors through its Level0 to Level4 slots. A DataGridCollectionView over
 * the leaves sorts and groups by those slots, so the inner grid shows the header hierarchy as
 * nested groups. OnMergedHeadersChanged builds this model. Commands, list box gestures and drag
 * and drop then change leaf order, merged order and level links inside DeferRefresh blocks, so the
 * view regroups once per operation. OnApplyChanges pushes header membership, visibility, titles,
 * positions and the fixed column count to the real DataGridContext, then closes the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Utils.Wpf;
using Xceed.Utils.Wpf.DragDrop;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Editor control built from three template parts: an inner grid showing leaves grouped by merged
  /// level, a list box of merged items for one level, and a combo box whose selected index chooses
  /// that level. Any row whose level slot holds an item with a Line as Content belongs to the
  /// orphan group of that level, which collects leaves without a real merged parent there.
  /// Placeholder leaves have no Column and null Content. They keep a merged group alive while all
  /// its real columns are elsewhere.
  /// </summary>
  [TemplatePart( Name = "PART_ComboBox", Type = typeof( ComboBox ) )]
  [TemplatePart( Name = "PART_MergedColumns", Type = typeof( MergedColumnEditorDataGridControl ) )]
  [TemplatePart( Name = "PART_ListBox", Type = typeof( ListBox ) )]
  public sealed class MergedColumnEditorControl : MergedColumnEditorControlBase
  {
    [Serializable]
    internal sealed class ModelItem : DependencyObject, INotifyPropertyChanged
    {
      /// <summary>
      /// A dependency property instead of a plain field, so that SetModelItemIsVisibleBinding can
      /// attach a two-way MultiBinding that ties a merged item's visibility to its leaves. It
      /// defaults to true.
      /// </summary>
      public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register( "IsVisible", typeof( bool ), typeof( MergedColumnEditorControl.ModelItem ), new UIPropertyMetadata( true ) );

      /// <summary>
      /// Backing store for Level0 to Level4. On a leaf, slot i holds the merged ModelItem of header
      /// level i, or the orphan item of that level. GetItemLevelProperty accepts only 0 to 4 to
      /// match these five slots.
      /// </summary>
      [NonSerialized]
      private ModelItem[] m_levels = new ModelItem[ 5 ];

      /// <summary>
      /// Without an owner, SetIndex and ResetIndex return at once, so an item built this way cannot
      /// be reordered.
      /// </summary>
      internal ModelItem()
      {
      }

      /// <summary>
      /// Copies field name, title, description and visibility from the column at creation. Later
      /// edits change only these copies until OnApplyChanges writes them back.
      /// </summary>
      private ModelItem( ColumnBase column, ObservableCollection<ModelItem> owner )
      {
        if( column == null )
          throw new ArgumentNullException( "column" );

        if( owner == null )
          throw new ArgumentNullException( "owner" );

        m_column = column;
        m_owner = owner;
        m_fieldName = column.FieldName;
        m_title = column.Title;
        m_description = column.Description;
        this.IsVisible = column.Visible;
      }

      /// <summary>
      /// Placeholder constructor: there is no column, so Content, FieldName and Column stay null.
      /// CanMoveUp, CanShowHide, FillVisibilityMultiBinding and the empty-item checks in OnDrop use
      /// this to recognise placeholders.
      /// </summary>
      private ModelItem( ObservableCollection<ModelItem> owner )
      {
        if( owner == null )
          throw new ArgumentNullException( "owner" );

        m_owner = owner;
      }

      /// <summary>
      /// Holds the column title for real items and a Line for orphan merged items. Assigning it
      /// raises change notification so list box renames and cancels show at once. Replacing a Line
      /// here also changes the result of IsOrphanGroup.
      /// </summary>
      public object Content
      {
        get
        {
          return m_title;
        }
        set
        {
          m_title = value;
          this.OnPropertyChanged( "Content" );
        }
      }

      /// <summary>
      /// Reads the cached index. Writing it goes through SetIndex, which physically moves the item
      /// inside its owner collection. OrderGroupComparer uses Order to sort groups.
      /// </summary>
      public int Order
      {
        get
        {
          return m_index;
        }
        set
        {
          this.SetIndex( value );
        }
      }

      public string Description
      {
        get
        {
          return m_description;
        }
        set
        {
          m_description = value;
          this.OnPropertyChanged( "Description" );
        }
      }

      public bool IsVisible
      {
        get
        {
          return ( bool )this.GetValue( ModelItem.IsVisibleProperty );
        }
        set
        {
          this.SetValue( ModelItem.IsVisibleProperty, value );
        }
      }

      /// <summary>
      /// Toggled by StartListBoxItemRename and EndListBoxItemRename. Drag and the list box mouse
      /// handlers check it so that they leave an item alone while it is being renamed.
      /// </summary>
      public bool IsEditing
      {
        get
        {
          return m_isEditing;
        }
        set
        {
          if( m_isEditing == value )
            return;
          
          m_isEditing = value;
          this.OnPropertyChanged( "IsEditing" );
        }
      }

      /// <summary>
      /// Each LevelN setter returns early on the same reference, so the change event fires only on
      /// a real change. The event name matches the "Level"+i paths used by the sort and group
      /// descriptions in GroupByLevels.
      /// </summary>
      public ModelItem Level0
      {
        get
        {
          return m_levels[ 0 ];
        }
        set
        {
          if( object.ReferenceEquals( value, m_levels[ 0 ] ) )
            return;

          m_levels[ 0 ] = value;
          this.OnPropertyChanged( "Level0" );
        }
      }

      public ModelItem Level1
      {
        get
        {
          return m_levels[ 1 ];
        }
        set
        {
          if( object.ReferenceEquals( value, m_levels[ 1 ] ) )
            return;

          m_levels[ 1 ] = value;
          this.OnPropertyChanged( "Level1" );
        }
      }

      public ModelItem Level2
      {
        get
        {
          return m_levels[ 2 ];
        }
        set
        {
          if( object.ReferenceEquals( value, m_levels[ 2 ] ) )
            return;

          m_levels[ 2 ] = value;
          this.OnPropertyChanged( "Level2" );
        }
      }

      public ModelItem Level3
      {
        get
        {
          return m_levels[ 3 ];
        }
        set
        {
          if( object.ReferenceEquals( value, m_levels[ 3 ] ) )
            return;

          m_levels[ 3 ] = value;
          this.OnPropertyChanged( "Level3" );
        }
      }

      public ModelItem Level4
      {
        get
        {
          return m_levels[ 4 ];
        }
        set
        {
          if( object.ReferenceEquals( value, m_levels[ 4 ] ) )
            return;

          m_levels[ 4 ] = value;
          this.OnPropertyChanged( "Level4" );
        }
      }

      /// <summary>
      /// Null for placeholders and for orphan merged items. Apply code skips any item whose Column
      /// is null.
      /// </summary>
      internal ColumnBase Column
      {
        get
        {
          return m_column;
        }
      }

      /// <summary>
      /// Selection state of a merged item, set after an add or a list box drop so the new or
      /// dropped merged item shows as selected.
      /// </summary>
      internal bool IsSelected
      {
        get
        {
          return m_isSelected;
        }
        set
        {
          if( m_isSelected == value )
            return;

          m_isSelected = value;
          this.OnPropertyChanged( "IsSelected" );
        }
      }

      internal string FieldName
      {
        get
        {
          return m_fieldName;
        }
      }

      [NonSerialized]
      private readonly ColumnBase m_column;

      [NonSerialized]
      private readonly ObservableCollection<ModelItem> m_owner;

      private readonly string m_fieldName;

      [NonSerialized]
      private object m_title;

      [NonSerialized]
      private string m_description;

      [NonSerialized]
      private int m_index;

      [NonSerialized]
      private bool m_isSelected;

      [NonSerialized]
      private bool m_isEditing;

      [NonSerialized]
      private bool m_isMergedModelItem;

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Appends the item and sets its index to the count before the add, so the index equals its
      /// position. Example: an owner with 3 items gives the new item index 3.
      /// </summary>
      internal static ModelItem Add( ObservableCollection<ModelItem> owner, ColumnBase column, bool isMergedModelItem )
      {
        var item = column != null
          ? new ModelItem( column, owner )
          : new ModelItem( owner );

        item.m_isMergedModelItem = isMergedModelItem;
        item.m_index = owner.Count;
        owner.Add( item );
        return item;
      }

      /// <summary>
      /// Appends first and then moves the item, so SetIndex clamps the requested index. Example:
      /// asking for index 1 in a list that becomes 5 long moves the item from 4 to 1 and renumbers
      /// positions 1 to 4.
      /// </summary>
      internal static ModelItem Insert( ObservableCollection<ModelItem> owner, ColumnBase column, int index, bool isMergedModelItem )
      {
        var item = ModelItem.Add( owner, column, isMergedModelItem );
        item.SetIndex( index );
        return item;
      }

      /// <summary>
      /// Orphan merged items are recognised only because AddToOrphanMergedModelItems put a Line in
      /// their Content.
      /// </summary>
      internal bool IsOrphanGroup()
      {
        return this.Content is Line;
      }

      internal bool IsMergedModelItem()
      {
        return m_isMergedModelItem;
      }

      internal int GetIndex()
      {
        return m_index;
      }

      /// <summary>
      /// Clamps the target to the range 0 to Count-1, moves the item in the owner collection, and
      /// renumbers every item between the old and new positions. Example: Count 5, value 9, current
      /// index 1 gives Move(1,4), and items at 1 to 4 get indexes 1 to 4. The cached index must
      /// match the real position, or Move takes the wrong element.
      /// </summary>
      internal void SetIndex( int value )
      {
        if( m_owner == null )
          return;

        var oldIndex = m_index;
        var newIndex = Math.Max( 0, Math.Min( value, m_owner.Count - 1 ) );

        if( newIndex == oldIndex )
          return;

        m_owner.Move( oldIndex, newIndex );
        this.UpdateIndexes( oldIndex, newIndex );
      }

      /// <summary>
      /// Used after a removal on the item that slid into the freed slot. Its cached index is one
      /// too high, so renumbering starts at m_index-1 and runs to the end. Example: after removing
      /// position 2 from five items, the item now at 2 still says 3, so positions 2 and 3 are
      /// renumbered.
      /// </summary>
      internal void ResetIndex()
      {
        if( m_owner == null )
          return;

        var oldIndex = Math.Max( 0, Math.Min( m_index - 1, m_owner.Count - 1 ) );
        var newIndex = m_owner.Count - 1;
        this.UpdateIndexes( oldIndex, newIndex );
      }

      /// <summary>
      /// Resolves the LevelN property by name, so a level outside 0 to 4 finds no property and is
      /// ignored silently. PropertyInfo.SetValue rejects a value that is not a ModelItem or null.
      /// </summary>
      internal void SetLevel( int level, object value )
      {
        var propertyInfo = this.GetType().GetProperty( "Level" + level );
        if( propertyInfo != null )
        {
          propertyInfo.SetValue( this, value, null );
        }
      }

      /// <summary>
      /// Renumbers an inclusive range whatever the direction of the move and raises Order for each
      /// item, so the view can resort everything that shifted.
      /// </summary>
      private void UpdateIndexes( int oldIndex, int newIndex )
      {
        int startIndex = oldIndex;
        int endIndex = newIndex;
        if( endIndex < startIndex )
        {
          endIndex = oldIndex;
          startIndex = newIndex;
        }

        for( int x = startIndex; x <= endIndex; x++ )
        {
          var modelItem = m_owner[ x ];
          modelItem.m_index = x;
          modelItem.OnPropertyChanged( "Order" );
        }
      }

      private void OnPropertyChanged( string propertyName )
      {
        var handler = this.PropertyChanged;
        if( handler == null )
          return;

        handler( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    #region DeferRefreshDisposable Class

    /// <summary>
    /// Collects disposables, here the collection view's refresh deferral, and disposes them
    /// together. Interlocked.Exchange clears the list on the first call, so a later Dispose or the
    /// finalizer finds null and does nothing.
    /// </summary>
    private sealed class DeferRefreshDisposable : IDisposable
    {
      private List<IDisposable> m_collection = new List<IDisposable>( 1 );

      internal void Add( IDisposable disposable )
      {
        if( disposable == null )
          return;

        m_collection.Add( disposable );
      }

      private void Dispose( bool disposing )
      {
        var target = Interlocked.Exchange( ref m_collection, null );
        if( target == null )
          return;

        foreach( var item in target )
        {
          item.Dispose();
        }
      }

      #region IDisposable Members

      void IDisposable.Dispose()
      {
        this.Dispose( true );
        GC.SuppressFinalize( this );
      }

      #endregion

      ~DeferRefreshDisposable()
      {
        this.Dispose( false );
      }
    }

    #endregion

    #region DragDropManager Class

    /// <summary>
    /// Drag source for grid rows, group rows and list box items. It adds edge auto-scroll on the
    /// inner grid and passes moves and drops to the owning editor.
    /// </summary>
    private sealed class DragDropManager : DragSourceManagerBase
    {
      private readonly MergedColumnEditorControl m_owner;
      private AutoScrollManager m_autoScrollManager;

      internal DragDropManager( MergedColumnEditorControl owner, UIElement draggedElement, AdornerLayer adorner, DataGridControl dataGridControl )
        : base( draggedElement, adorner, dataGridControl, false )
      {
        m_owner = owner;
      }

      /// <summary>
      /// An auto-scroll manager is built only when the inner grid and its ScrollViewer exist. The
      /// 40 is the width in device-independent pixels of the scroll band on each side of the
      /// viewer's edges.
      /// </summary>
      protected override void OnDragStart( Func<IInputElement, Point> getPosition )
      {
        base.OnDragStart( getPosition );

        m_autoScrollManager = null;

        if( m_owner.m_dataGrid != null && m_owner.m_dataGrid.ScrollViewer != null )
        {
          m_autoScrollManager = new AutoScrollManager( m_owner.m_dataGrid.ScrollViewer );
          m_autoScrollManager.AutoScrollThreshold = 40;
        }
      }

      /// <summary>
      /// Scrolls only while the pointer is inside the outer rectangle but outside the inner one, a
      /// band 40 wide on both sides of every edge. Example: with a viewer 300 high, y=20 or y=290
      /// scrolls, while y=150 or y=400 stops scrolling. It then lets the owner update the drop
      /// cursor.
      /// </summary>
      protected override void OnDragMove( Func<IInputElement, Point> getPosition )
      {
        base.OnDragMove( getPosition );

        var scrollViewer = m_autoScrollManager.ScrollViewer;
        var position = getPosition( scrollViewer );
        int threshold = m_autoScrollManager.AutoScrollThreshold;
        Size renderSize = scrollViewer.RenderSize;

        bool mustStopScrolling = true;

        Rect outer = new Rect( new Point( -threshold, -threshold ), new Point( renderSize.Width + threshold, renderSize.Height + threshold ) );
        if( outer.Contains( position ) )
        {
          Rect inner = new Rect( new Point( threshold, threshold ), new Point( renderSize.Width - threshold, renderSize.Height - threshold ) );
          if( !inner.Contains( position ) )
          {
            m_autoScrollManager.Start();
            m_autoScrollManager.HandleMove( getPosition );
            mustStopScrolling = false;
          }
        }

        if( mustStopScrolling )
        {
          m_autoScrollManager.Stop();
        }

        m_owner.OnDragMove( getPosition, this.DraggedElement );
      }

      /// <summary>
      /// Stops scrolling before the base drag end so no scroll tick runs after the drag is over.
      /// </summary>
      protected override void OnDragEnd( Func<IInputElement, Point> getPosition, bool drop )
      {
        m_autoScrollManager.Stop();
        m_autoScrollManager = null;
        base.OnDragEnd( getPosition, drop );
      }

      /// <summary>
      /// The base drop runs first, then the editor applies the model change for the element that
      /// was dragged.
      /// </summary>
      protected override void OnDrop( Func<IInputElement, Point> getPosition )
      {
        base.OnDrop( getPosition );
        m_owner.OnDrop( getPosition, this.DraggedElement );
      }
    }

    #endregion

    #region EmptyDisposable Class

    /// <summary>
    /// Returned by DeferColumnsUpdate when no DataGridContext is found, so the using block in
    /// OnApplyChanges still has something to dispose.
    /// </summary>
    private sealed class EmptyDisposable : IDisposable
    {
      void IDisposable.Dispose()
      {
      }
    }

    #endregion

    #region OrderGroupComparer Class

    /// <summary>
    /// Sorts groups by the Order of their ModelItem value. Groups whose value is not a ModelItem go
    /// after those that have one. Example: Orders 2 and 5 compare as -3, so the group with Order 2
    /// comes first.
    /// </summary>
    private class OrderGroupComparer : IComparer
    {
      public int Compare( object x, object y )
      {
        var xModelItem = x as MergedColumnEditorControl.ModelItem;
        var yModelItem = y as MergedColumnEditorControl.ModelItem;

        if( xModelItem != null && yModelItem == null )
          return -1;

        if( xModelItem == null && yModelItem != null )
          return 1;

        if( xModelItem == null && yModelItem == null )
          return 0;

        return xModelItem.Order - yModelItem.Order;
      }
    }

    #endregion

    /// <summary>
    /// Commands without the FromListBox suffix act on the inner grid's selection or parameter. The
    /// FromListBox ones act on list box items, which are merged items of the level chosen in the
    /// combo box.
    /// </summary>
    public static readonly RoutedCommand ShowHideColumn = new RoutedCommand( "ShowHideColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand AddColumn = new RoutedCommand( "AddColumnColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RemoveColumn = new RoutedCommand( "RemoveColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RenameColumn = new RoutedCommand( "RenameColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand MoveColumnUp = new RoutedCommand( "MoveColumnUp", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand MoveColumnDown = new RoutedCommand( "MoveColumnDown", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand ShowHideColumnFromListBox = new RoutedCommand( "ShowHideColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RemoveColumnFromListBox = new RoutedCommand( "RemoveColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand AddColumnFromListBox = new RoutedCommand( "AddColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RenameColumnFromListBox = new RoutedCommand( "RenameColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand CancelEditFromListBox = new RoutedCommand( "CancelEditFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand CancelChanges = new RoutedCommand( "CancelChanges", typeof( MergedColumnEditorControl ) );

    /// <summary>
    /// Prefix for generated merged column names. The static counter is shared by all editors in the
    /// process, so names run NewMergedColumn1, NewMergedColumn2 and so on across instances.
    /// </summary>
    private static readonly string NewMergedColumn = "NewMergedColumn";
    private static int NewMergedColumnCount;

    public static readonly DependencyProperty AddButtonToolTipProperty = DependencyProperty.Register( "AddButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Add a merged column." ) );
    /// <summary>
    /// The three Can flags only gate the add, remove and rename can-execute handlers. Show/hide and
    /// move commands ignore them.
    /// </summary>
    public static readonly DependencyProperty CanAddMergedColumnsProperty = DependencyProperty.Register( "CanAddMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( true ) );
    public static readonly DependencyProperty CanRemoveMergedColumnsProperty = DependencyProperty.Register( "CanRemoveMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( true ) );
    public static readonly DependencyProperty CanRenameMergedColumnsProperty = DependencyProperty.Register( "CanRenameMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( true ) );
    public static readonly DependencyProperty DeleteButtonToolTipProperty = DependencyProperty.Register( "DeleteButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Delete the selected merged column(s)." ) );
    public static readonly DependencyProperty MoveDownButtonToolTipProperty = DependencyProperty.Register( "MoveDownButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Move the selected merged column(s) or column(s) down by one position." ) );
    public static readonly DependencyProperty MoveUpButtonToolTipProperty = DependencyProperty.Register( "MoveUpButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Move the selected merged column(s) or column(s) up by one position." ) );
    public static readonly DependencyProperty RemoveMergedColumnsPopupTextProperty = DependencyProperty.Register( "RemoveMergedColumnsPopupText", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Are you sure you want to remove the selected MergedColumn(s)?" ) );
    public static readonly DependencyProperty RenameButtonToolTipProperty = DependencyProperty.Register( "RenameButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Rename the selected merged column." ) );
    public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register( "SearchText", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Search" ) );
    public static readonly DependencyProperty VisibleButtonToolTipProperty = DependencyProperty.Register( "VisibleButtonToolTip", typeof( string ), typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Show or hide the selected merged column(s) or column(s)." ) );

    /// <summary>
    /// Created once in the constructor over m_leafModelItems. GroupByLevels adds its sort and group
    /// descriptions, and the inner grid shows it.
    /// </summary>
    private readonly DataGridCollectionView m_dataGridCollectionView;
    private MergedColumnEditorDataGridControl m_dataGrid;
    private DragSourceManagerBase m_dragSourceManager;
    private ListBox m_listBox;
    private ComboBox m_comboBox;
    /// <summary>
    /// Set on every left button press. It is cleared when a mouse move finds nothing draggable, so
    /// only the first move after a press can start a drag.
    /// </summary>
    private bool m_canDrag;
    /// <summary>
    /// True only while FocusCellInGroup focuses a header cell. DataGrid_SelectionChanging cancels
    /// selection changes while it is set.
    /// </summary>
    private bool m_preventCurrentSelection;
    /// <summary>
    /// Content saved when a list box rename starts, put back by CancelEditFromListBox.
    /// </summary>
    private object m_contentBeforeEditionFromListBox;
    private readonly ObservableCollection<MergedColumnEditorControl.ModelItem> m_leafModelItems = new ObservableCollection<MergedColumnEditorControl.ModelItem>();
    /// <summary>
    /// Index i holds the merged items of header level i, kept in Order. Orphan items are appended
    /// to a level, so they start last, and CanMoveUp and CanMoveDown keep them there.
    /// </summary>
    private readonly List<ObservableCollection<MergedColumnEditorControl.ModelItem>> m_mergedModelItemsList = new List<ObservableCollection<MergedColumnEditorControl.ModelItem>>();

    /// <summary>
    /// Sets the themed default style and attaches keyboard gestures: F2 renames from the list box,
    /// Escape cancels a list box rename, and Delete is attached to both remove commands.
    /// </summary>
    static MergedColumnEditorControl()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MergedColumnEditorControl ), new FrameworkPropertyMetadata( new ThemeKey( typeof( TableflowView ), typeof( MergedColumnEditorControl ) ) ) );

      MergedColumnEditorControl.RenameColumnFromListBox.InputGestures.Add( new KeyGesture( Key.F2, ModifierKeys.None ) );
      MergedColumnEditorControl.CancelEditFromListBox.InputGestures.Add( new KeyGesture( Key.Escape, ModifierKeys.None ) );
      MergedColumnEditorControl.RemoveColumn.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
      MergedColumnEditorControl.RemoveColumnFromListBox.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
    }

    /// <summary>
    /// Binds every command to its handler pair on the control itself, so the commands work from
    /// anywhere inside the template. Loaded completes the setup that needs the combo box and
    /// realised groups.
    /// </summary>
    public MergedColumnEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ShowHideColumn, this.OnShowHideColumn, this.OnCanShowHideColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.AddColumn, this.OnAddColumn, this.OnCanAddColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RemoveColumn, this.OnRemoveColumn, this.OnCanRemoveColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RenameColumn, this.OnRenameColumn, this.OnCanRenameColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.MoveColumnUp, this.OnMoveColumnUp, this.OnCanMoveColumnUp ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.MoveColumnDown, this.OnMoveColumnDown, this.OnCanMoveColumnDown ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ShowHideColumnFromListBox, this.OnShowHideColumnFromListBox, this.OnCanShowHideColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RemoveColumnFromListBox, this.OnRemoveColumnFromListBox, this.OnCanRemoveColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.AddColumnFromListBox, this.OnAddColumnFromListBox, this.OnCanAddColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RenameColumnFromListBox, this.OnRenameColumnFromListBox, this.OnCanRenameColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.CancelEditFromListBox, this.OnCancelEditFromListBox, this.OnCanCancelEditFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ApplyChanges, this.OnApplyChanges, this.OnCanApplyChanges ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.CancelChanges, this.OnCancelChanges, this.OnCanCancelChanges ) );

      m_dataGridCollectionView = new DataGridCollectionView( m_leafModelItems );

      this.Loaded += new RoutedEventHandler( this.MergedColumnEditorControl_Loaded );
    }

    #region Properties

    public string AddButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.AddButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.AddButtonToolTipProperty, value );
      }
    }

    public bool CanAddMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanAddMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanAddMergedColumnsProperty, value );
      }
    }

    public bool CanRemoveMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanRemoveMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanRemoveMergedColumnsProperty, value );
      }
    }

    public bool CanRenameMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanRenameMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanRenameMergedColumnsProperty, value );
      }
    }

    public string DeleteButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.DeleteButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.DeleteButtonToolTipProperty, value );
      }
    }

    public string MoveDownButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.MoveDownButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.MoveDownButtonToolTipProperty, value );
      }
    }

    public string MoveUpButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.MoveUpButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.MoveUpButtonToolTipProperty, value );
      }
    }

    public string RemoveMergedColumnsPopupText
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty, value );
      }
    }

    public string RenameButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.RenameButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.RenameButtonToolTipProperty, value );
      }
    }

    public string SearchText
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.SearchTextProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.SearchTextProperty, value );
      }
    }

    public string VisibleButtonToolTip
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.VisibleButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.VisibleButtonToolTipProperty, value );
      }
    }

    #endregion

    /// <summary>
    /// Unhooks handlers from the previous template parts before fetching new ones, so a
    /// re-templated control does not handle grid or list box events twice. The inner grid gets the
    /// shared collection view as its source.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( m_dataGrid != null )
      {
        m_dataGrid.SelectionChanged -= new DataGridSelectionChangedEventHandler( this.DataGrid_SelectionChanged );
        m_dataGrid.SelectionChanging -= new DataGridSelectionChangingEventHandler( this.DataGrid_SelectionChanging );
      }

      m_dataGrid = this.GetTemplateChild( "PART_MergedColumns" ) as MergedColumnEditorDataGridControl;

      if( m_dataGrid != null )
      {
        m_dataGrid.ItemsSource = m_dataGridCollectionView;
        m_dataGrid.SelectionChanged += new DataGridSelectionChangedEventHandler( this.DataGrid_SelectionChanged );
        m_dataGrid.SelectionChanging += new DataGridSelectionChangingEventHandler( this.DataGrid_SelectionChanging );
      }

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick -= new MouseButtonEventHandler( this.ListBox_MouseDoubleClick );
        m_listBox.PreviewMouseDown -= new MouseButtonEventHandler( this.ListBox_PreviewMouseDown );
        m_listBox.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler( this.ListBox_PreviewMouseLeftButtonUp );
      }

      m_listBox = this.GetTemplateChild( "PART_ListBox" ) as ListBox;

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick += new MouseButtonEventHandler( this.ListBox_MouseDoubleClick );
        m_listBox.PreviewMouseDown += new MouseButtonEventHandler( this.ListBox_PreviewMouseDown );
        m_listBox.PreviewMouseLeftButtonUp += new MouseButtonEventHandler( this.ListBox_PreviewMouseLeftButtonUp );
      }
    }

    /// <summary>
    /// Assigns the key only when the view's key differs, which avoids a style reload when nothing
    /// changed.
    /// </summary>
    protected override void PrepareDefaultStyleKey( ViewBase view )
    {
      var newThemeKey = view.GetDefaultStyleKey( typeof( MergedColumnEditorControl ) );
      if( object.Equals( this.DefaultStyleKey, newThemeKey ) )
        return;

      this.DefaultStyleKey = newThemeKey;
    }

    /// <summary>
    /// Rebuilds the model in a fixed order. First one list per header level, then merged items
    /// level by level in VisiblePosition order, then leaves, and last the hidden leaves for
    /// childless merged items. Merged items must exist before leaves, because CreateModelItem links
    /// each leaf to its parents by FieldName lookup in these lists. Everything runs under
    /// DeferRefresh, so grouping is computed once at the end.
    /// </summary>
    protected override void OnMergedHeadersChanged( MergedHeaderCollection oldMergedHeaders, MergedHeaderCollection newMergedHeaders )
    {
      base.OnMergedHeadersChanged( oldMergedHeaders, newMergedHeaders );

      using( this.DeferRefresh() )
      {
        m_mergedModelItemsList.Clear();

        if( newMergedHeaders != null && newMergedHeaders.Count > 0 )
        {
          for( int i = 0; i < newMergedHeaders.Count; i++ )
          {
            m_mergedModelItemsList.Add( new ObservableCollection<MergedColumnEditorControl.ModelItem>() );
          }

          for( int level = 0; level < newMergedHeaders.Count; level++ )
          {
            // Merged columns are taken in VisiblePosition order, so each level list and each
            // item's index starts in on-screen order.
            var mergedColumns = newMergedHeaders[ level ].ColumnChooserMergedColumns.OrderBy( col => col.VisiblePosition );
            foreach( var column in mergedColumns )
            {
              this.CreateModelItem( column, level );
            }
          }
        }

        // Leaves come from the column chooser columns of the grid that owns the headers.
        // CreateModelItem with level -1 links each one to its merged parents or to orphans.
        var dataGridContext = ( newMergedHeaders != null ) ? newMergedHeaders.DataGridControl.DataGridContext : null;
        if( dataGridContext != null )
        {
          var columns = dataGridContext.ColumnChooserColumns.OrderBy( col => col.VisiblePosition );
          foreach( var column in columns )
          {
            this.CreateModelItem( column, -1 );
          }
        }

        if( newMergedHeaders != null && newMergedHeaders.Count > 0 )
        {
          var lastLevel = newMergedHeaders.Count - 1;
          // Finds deepest-level merged items that no leaf references. Example: last-level items A,
          // B and C with leaves pointing only at A and C leave B, which then gets a hidden leaf so
          // its group still appears.
          var usedMergedModelItems = m_leafModelItems.Select( m => GetItemLevelProperty( m, lastLevel ) ).Distinct();
          var emptyMergedModelItems = m_mergedModelItemsList[ lastLevel ].Except( usedMergedModelItems );

          foreach( MergedColumnEditorControl.ModelItem mergedModelItem in emptyMergedModelItems )
          {
            // A new Column whose parent is the childless merged column makes CreateModelItem
            // attach the leaf to that merged item's chain. The leaf is then hidden.
            var column = new Column() { ParentMergedColumn = mergedModelItem.Column as MergedColumn };
            var modelItem = this.CreateModelItem( column, -1 );
            modelItem.IsVisible = false;
          }

          this.GroupByLevels();
        }
      }
    }

    /// <summary>
    /// Arms drag detection. OnPreviewMouseMove decides whether anything under the pointer can
    /// actually be dragged.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      m_canDrag = true;
      base.OnPreviewMouseLeftButtonDown( e );
    }

    /// <summary>
    /// While a drag is active, every move goes to the drag manager. Otherwise it looks for a
    /// source: a group header of a non-orphan merged group, which drags that group's data row, or a
    /// leaf row that has a Column and is not being edited. If neither is found, it tries a list box
    /// item that is not being renamed. The mouse must be captured before DragStart, so that button
    /// up and capture loss reliably end the drag.
    /// </summary>
    protected override void OnPreviewMouseMove( MouseEventArgs e )
    {
      if( ( e.LeftButton == MouseButtonState.Pressed ) && !m_comboBox.IsDropDownOpen )
      {
        if( m_dragSourceManager != null )
        {
          m_dragSourceManager.DragMove( e, true );
          e.Handled = true;
        }
        else if( m_canDrag )
        {
          bool canDrag = false;
          UIElement draggedElement = null;

          if( m_dataGrid != null )
          {
            draggedElement = ColumnChooserControl.GetContainerUnderMouse( m_dataGrid, e.GetPosition ) as UIElement;
            if( draggedElement != null )
            {
              var row = TreeHelper.FindChild<Row>( draggedElement );
              // Rows in edit mode are skipped so a drag does not start while a cell is being typed
              // into.
              if( ( row == null ) || !row.IsBeingEdited )
              {
                var headerFooterItem = draggedElement as HeaderFooterItem;
                if( headerFooterItem != null )
                {
                  var groupHeaderControl = headerFooterItem.Container as GroupHeaderControl;
                  if( groupHeaderControl != null )
                  {
                    var modelItem = groupHeaderControl.Group.Value as MergedColumnEditorControl.ModelItem;
                    canDrag = ( modelItem != null ) && !modelItem.IsOrphanGroup();
                    if( canDrag )
                    {
                      draggedElement = TreeHelper.FindChild<MergedColumnEditorGroupDataRow>( draggedElement );
                    }
                  }
                }
                else
                {
                  var modelItem = m_dataGrid.GetItemFromContainer( draggedElement ) as MergedColumnEditorControl.ModelItem;
                  canDrag = ( modelItem != null ) && ( modelItem.Column != null );
                }
              }
            }
          }

          if( !canDrag && m_listBox != null )
          {
            var listBoxItem = GetContainerUnderMouse( m_listBox, e.GetPosition );
            draggedElement = listBoxItem;
            if( listBoxItem != null )
            {
              var modelItem = listBoxItem.Content as MergedColumnEditorControl.ModelItem;
              if( modelItem != null && !modelItem.IsEditing )
              {
                canDrag = true;
              }
            }
          }

          if( canDrag && draggedElement != null )
          {
            if( this.CaptureMouse() )
            {
              if( m_dragSourceManager == null )
              {
                // The manager is created once per drag. It uses the inner grid's drag adorner
                // layer when the grid provides one.
                var adornerLayer = ( m_dataGrid.DragDropAdornerDecorator != null ) ? m_dataGrid.DragDropAdornerDecorator.AdornerLayer : null;
                m_dragSourceManager = new MergedColumnEditorControl.DragDropManager( this, draggedElement, adornerLayer, m_dataGrid );
              }

              m_dragSourceManager.DragStart( e );
              e.Handled = true;
            }
          }
          else
          {
            m_canDrag = false;
          }
        }
      }

      base.OnPreviewMouseMove( e );
    }

    /// <summary>
    /// Drops first and clears the manager, then releases capture. Releasing capture raises
    /// LostMouseCapture, and with the manager already null, OnLostMouseCapture does not cancel the
    /// drop that just happened.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonUp( MouseButtonEventArgs e )
    {
      if( m_dragSourceManager != null )
      {
        m_dragSourceManager.Drop( e );
        m_dragSourceManager = null;
      }

      if( this.IsMouseCaptured )
      {
        this.ReleaseMouseCapture();
        e.Handled = true;
      }

      base.OnPreviewMouseLeftButtonUp( e );
    }

    /// <summary>
    /// Capture lost any other way, such as focus moving to another window, cancels the drag in
    /// progress.
    /// </summary>
    protected override void OnLostMouseCapture( MouseEventArgs e )
    {
      if( m_dragSourceManager != null )
      {
        m_dragSourceManager.DragCancel( e );
        m_dragSourceManager = null;
        e.Handled = true;
      }

      base.OnLostMouseCapture( e );
    }

    /// <summary>
    /// Fills the combo box with the inner grid's visible columns and selects the last one. For each
    /// leaf it then walks from its innermost group to the root. At each level the parent group is
    /// found through the leaf's Level slot for that level. Each merged item gets the visibility
    /// MultiBinding once, because the GetBindingBase check skips items that already have one.
    /// </summary>
    private void MergedColumnEditorControl_Loaded( object sender, RoutedEventArgs e )
    {
      m_comboBox = this.GetTemplateChild( "PART_ComboBox" ) as ComboBox;
      if( m_comboBox != null )
      {
        m_comboBox.ItemsSource = m_dataGrid.VisibleColumns;
        m_comboBox.SelectedItem = m_dataGrid.VisibleColumns.Last();
      }

      foreach( var leafModelItem in m_leafModelItems )
      {
        var group = this.GetItemGroup( leafModelItem );
        while( group != null )
        {
          var mergedModelItem = group.Value as MergedColumnEditorControl.ModelItem;
          if( ( mergedModelItem != null ) && ( BindingOperations.GetBindingBase( mergedModelItem, MergedColumnEditorControl.ModelItem.IsVisibleProperty ) == null ) )
          {
            SetModelItemIsVisibleBinding( group );
          }

          int parentLevel = group.Level - 1;
          var parentModelItem = ( parentLevel >= 0 ) ? GetItemLevelProperty( leafModelItem, parentLevel ) as MergedColumnEditorControl.ModelItem : null;
          group = ( parentLevel >= 0 ) ? this.GetGroupFromMergedModelItem( parentModelItem, parentLevel ) : null;
        }
      }
    }

    #region Commands

    /// <summary>
    /// Enabled only when every distinct ModelItem in the parameter passes CanShowHide. The HashSet
    /// drops duplicates, and an empty parameter leaves it disabled.
    /// </summary>
    private void OnCanShowHideColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      bool canExecute = false;

      if( modelItems.Count > 0 )
      {
        using( this.DeferRefresh() )
        {
          if( m_dataGrid != null )
          {
            foreach( var modelItem in modelItems )
            {
              canExecute = this.CanShowHide( modelItem, false );
              if( !canExecute )
                break;
            }
          }
        }
      }

      e.CanExecute = canExecute;
    }

    private void OnShowHideColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      this.ShowHideColumns( GetModelItems( e.Parameter ) );
    }

    /// <summary>
    /// Needs a list box selection. With an empty parameter, the result is just whether something is
    /// selected. Otherwise every item must pass CanShowHide at the combo box level.
    /// </summary>
    private void OnCanShowHideColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canExecute = ( m_listBox != null ) && ( m_listBox.SelectedIndex >= 0 );
      var modelItems = GetModelItems( e.Parameter );

      if( canExecute && modelItems.Count() > 0 )
      {
        using( this.DeferRefresh() )
        {
          foreach( var modelItem in modelItems )
          {
            canExecute = this.CanShowHide( modelItem, true );
            if( !canExecute )
              break;
          }
        }
      }

      e.CanExecute = canExecute;
    }

    /// <summary>
    /// Toggles each list box merged item. Through the TwoWay visibility MultiBinding, the merged
    /// item's IsVisible is tied to its leaves' IsVisible.
    /// </summary>
    private void OnShowHideColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItems = GetModelItems( e.Parameter );
      if( modelItems.Count() > 0 )
      {
        using( this.DeferRefresh() )
        {
          foreach( var modelItem in modelItems )
          {
            modelItem.IsVisible = !modelItem.IsVisible;
          }
        }
      }
    }

    /// <summary>
    /// Requires CanAddMergedColumns, and for every item the grid's current row must be a group
    /// header whose value is a ModelItem. The new merged column is added beside that current group,
    /// not the item's own group.
    /// </summary>
    private void OnCanAddColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      bool canExecute = false;

      if( this.CanAddMergedColumns && modelItems.Count > 0 )
      {
        foreach( var modelItem in modelItems )
        {
          var group = this.GetCurrentGroupFromItem( modelItem );
          canExecute = ( group != null ) && ( group.Value != null ) && ( group.Value is MergedColumnEditorControl.ModelItem );
          if( !canExecute )
            break;
        }
      }

      e.CanExecute = canExecute;
    }

    /// <summary>
    /// The add happens inside DeferRefresh. Selection and focus are queued at Background priority,
    /// because the new group's rows exist only after the deferred refresh and layout.
    /// </summary>
    private void OnAddColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      using( this.DeferRefresh() )
      {
        var modelItems = GetModelItems( e.Parameter );
        var selectedGroup = this.GetCurrentGroupFromItem( modelItems.First() );
        MergedColumnEditorControl.ModelItem newMergedModelItem = null;
        this.AddColumns( modelItems, selectedGroup, -1, out newMergedModelItem );

        this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new Action( () =>
          {
            newMergedModelItem.IsSelected = true;
            var group = this.GetGroupFromMergedModelItem( newMergedModelItem, selectedGroup.Level );
            m_dataGrid.MergedColumnEditorSelectionManager.SelectLeafItemsFromGroup( group );
            this.FocusCellInGroup( group );
          } ) );
      }
    }

    /// <summary>
    /// Enabled only when CanAddMergedColumns is set, the parameter is a ModelItem, and the combo
    /// box is not on its last entry.
    /// </summary>
    private void OnCanAddColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItem = e.Parameter as MergedColumnEditorControl.ModelItem;
      bool canExecute = false;

      if( this.CanAddMergedColumns && modelItem != null && m_comboBox != null && m_comboBox.SelectedIndex < m_comboBox.Items.Count - 1 )
      {
        canExecute = true;
      }

      e.CanExecute = canExecute;
    }

    /// <summary>
    /// Collects the leaves under the selected merged item at the combo box level. AddColumns uses
    /// them only to place the new merged item next to that group. The new item is then selected in
    /// the list box.
    /// </summary>
    private void OnAddColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var selectedMergedModelItem = e.Parameter as MergedColumnEditorControl.ModelItem;
      if( selectedMergedModelItem == null )
        return;

      using( this.DeferRefresh() )
      {
        var modelItems = m_leafModelItems.Where( item => selectedMergedModelItem.Equals( GetItemLevelProperty( item, m_comboBox.SelectedIndex ) ) ).ToList();
        MergedColumnEditorControl.ModelItem newMergedModelItem = null;
        this.AddColumns( modelItems, this.GetGroupFromMergedModelItem( selectedMergedModelItem, m_comboBox.SelectedIndex ), -1, out newMergedModelItem );

        m_listBox.SelectedItem = newMergedModelItem;
        m_listBox.Focus();
      }
    }

    /// <summary>
    /// Every selected grid item's current group must be a merged group that is not the orphan
    /// group.
    /// </summary>
    private void OnCanRemoveColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canExecute = false;

      if( this.CanRemoveMergedColumns && m_dataGrid != null && m_dataGrid.SelectedItems.Count > 0 )
      {
        foreach( object item in m_dataGrid.SelectedItems )
        {
          var group = this.GetCurrentGroupFromItem( item );
          canExecute = ( group != null ) && ( group.Value is MergedColumnEditorControl.ModelItem ) && !( ( MergedColumnEditorControl.ModelItem )group.Value ).IsOrphanGroup();
          if( !canExecute )
            break;
        }
      }

      e.CanExecute = canExecute;
    }

    /// <summary>
    /// Asks for confirmation, defaulting to No. On Yes, removes the outermost fully selected merged
    /// group of each selected item.
    /// </summary>
    private void OnRemoveColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var result = this.ShowRemovePopup();
      if( result == MessageBoxResult.Yes )
      {
        this.RemoveColumns( m_dataGrid.SelectedItems.Cast<MergedColumnEditorControl.ModelItem>() );
      }
    }

    private void OnCanRemoveColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      e.CanExecute = this.CanRemoveMergedColumns && ( m_comboBox != null ) && ( m_comboBox.SelectedIndex < m_comboBox.Items.Count - 1 ) && ( m_listBox != null );
    }

    /// <summary>
    /// Maps each list box selection to its group at the combo box level. The groups are then
    /// removed the same way as from the grid.
    /// </summary>
    private void OnRemoveColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var result = this.ShowRemovePopup();
      if( result != MessageBoxResult.Yes )
        return;

      if( m_listBox.SelectedItems.Count > 0 )
      {
        using( this.DeferRefresh() )
        {
          var groups = new List<Group>();
          foreach( var item in m_listBox.SelectedItems )
          {
            groups.Add( this.GetGroupFromMergedModelItem( item as MergedColumnEditorControl.ModelItem, m_comboBox.SelectedIndex ) );
          }

          if( groups.Count > 0 )
          {
            this.RemoveMergedColumns( groups );
          }
        }
      }
    }

    private void OnCanMoveColumnUp( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      // Every distinct item must pass CanMoveUp. Any single failure disables the whole command.
      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      bool canExecute = false;

      if( modelItems.Count > 0 && m_dataGrid != null )
      {
        foreach( var modelItem in modelItems )
        {
          canExecute = this.CanMoveUp( modelItem );
          if( !canExecute )
            break;
        }
      }

      e.CanExecute = canExecute;
    }

    private void OnMoveColumnUp( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      // Items are collected in view order, not selection order. Walking top to bottom lets each
      // item move into the space the previous one left. e.Handled is set only once there is
      // something to move.
      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      if( modelItems.Count == 0 )
        return;

      var itemsToMove = new List<MergedColumnEditorControl.ModelItem>( modelItems.Count );
      int selectedLevel = -1;

      for( int i = 0; i < m_dataGridCollectionView.Count; i++ )
      {
        var item = ( MergedColumnEditorControl.ModelItem )m_dataGridCollectionView.GetItemAt( i );
        if( modelItems.Contains( item ) )
        {
          itemsToMove.Add( item );
        }
      }

      if( itemsToMove.Count == 0 )
        return;

      e.Handled = true;

      using( this.DeferRefresh() )
      {
        var movedMergedModelItems = new List<MergedColumnEditorControl.ModelItem>();
        int movedCount = 0;
        // movedCount counts how many items of a contiguous run have already crossed a group
        // boundary. The refresh is deferred, so group item lists still show the layout from before
        // the move. The count serves as the offset for the First/Last-of-group checks. A gap in
        // indexes between consecutive items starts a new run.
        MergedColumnEditorControl.ModelItem previousItem = null;

        foreach( var item in itemsToMove )
        {
          if( previousItem != null && Math.Abs( previousItem.GetIndex() - item.GetIndex() ) != 1 )
          {
            movedCount = 0;
          }

          previousItem = item;

          if( !this.CanMoveUp( item ) )
            continue;

          // Case one: the item's whole merged group is selected. If that group is first in its
          // parent, its leaves move one by one into the previous parent group. Otherwise the
          // merged item swaps places with its previous sibling, and this is done once per merged
          // item.
          var topGroup = this.GetTopSelectedGroupFromItem( item );
          if( topGroup != null )
          {
            var mergedModelItem = topGroup.Value as MergedColumnEditorControl.ModelItem;
            if( this.IsMergedModelItemFirstOfGroup( topGroup, movedCount ) )
            {
              var parentGroup = topGroup.ParentGroups.Count > 0 ? topGroup.ParentGroups.Last() : null;
              this.MoveModelItem( -1, item, parentGroup, true );

              // When the group's last leaf has crossed, the group counts as moved. If the parent
              // has then lost all its child groups, an empty merged item is added under it so the
              // parent group does not disappear.
              if( topGroup.GetLeafItems().Last().Equals( item ) )
              {
                movedCount++;
                if( this.IsAllModelItemsFromGroupMoved( parentGroup, movedCount ) )
                {
                  var nextMergedModelItem = this.GetNextMergedModelItem( topGroup, -1 );
                  if( nextMergedModelItem != null )
                  {
                    var leafItems = parentGroup.GetLeafItems().ToList();
                    this.AddEmptyMergedModelItemForEmptyGroups( leafItems, this.GetGroupFromMergedModelItem( nextMergedModelItem, topGroup.Level ), false, -1 );
                  }
                }
              }
            }
            else
            {
              movedCount = 0;
              if( !movedMergedModelItems.Contains( mergedModelItem ) )
              {
                movedMergedModelItems.Add( mergedModelItem );
                this.SetMergedModelItemIndex( mergedModelItem, topGroup.Level, mergedModelItem.GetIndex() - 1, -1 );
              }
            }

            selectedLevel = topGroup.Level;
          }
          else if( this.IsModelItemFirstOfGroup( item, movedCount ) )
          {
            movedCount++;
            this.MoveModelItem( -1, item, this.GetItemGroup( item ), false );

            if( this.IsAllModelItemsFromGroupMoved( this.GetItemGroup( item ), movedCount ) )
            {
              var leafItems = this.GetItemGroup( item ).GetLeafItems().ToList();
              var firstItem = ( MergedColumnEditorControl.ModelItem )this.GetItemGroup( item ).GetItems().First();
              this.AddEmptyModelItemForEmptyGroups( leafItems, m_leafModelItems[ firstItem.GetIndex() - 1 ], -1 );
            }
          }
          else
          {
            // Case three: a leaf inside its group just swaps with the leaf above.
            movedCount = 0;
            item.SetIndex( item.GetIndex() - 1 );
          }
        }

        // Merged reorders change only Order values, and group order follows Order through
        // OrderGroupComparer. The groups therefore have to be resorted.
        if( movedMergedModelItems.Count > 0 )
        {
          this.ForceGroupSort();
        }

        // Runs after the deferred refresh so the moved rows exist. It scrolls the last moved item
        // into view and, when a merged group moved, refocuses its header cell.
        this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new Action( () =>
          {
            m_dataGrid.BringItemIntoView( itemsToMove.Last() );
            if( selectedLevel >= 0 )
            {
              this.FocusMergedModelItemCell( m_dataGrid.SelectedItem as MergedColumnEditorControl.ModelItem, selectedLevel );
            }
          } ) );
      }
    }

    private void OnCanMoveColumnDown( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      bool canExecute = false;

      if( modelItems.Count > 0 && m_dataGrid != null )
      {
        foreach( var modelItem in modelItems )
        {
          canExecute = this.CanMoveDown( modelItem );
          if( !canExecute )
            break;
        }
      }

      e.CanExecute = canExecute;
    }

    private void OnMoveColumnDown( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      var modelItems = new HashSet<MergedColumnEditorControl.ModelItem>( GetModelItems( e.Parameter ) );
      if( modelItems.Count == 0 )
        return;

      // Mirror of move up. Items are gathered in view order and then processed from the bottom, so
      // the lowest item moves first and makes room for the others.
      var itemsToMove = new List<MergedColumnEditorControl.ModelItem>( modelItems.Count );
      int selectedLevel = -1;

      for( int i = 0; i < m_dataGridCollectionView.Count; i++ )
      {
        var item = ( MergedColumnEditorControl.ModelItem )m_dataGridCollectionView.GetItemAt( i );
        if( modelItems.Contains( item ) )
        {
          itemsToMove.Add( item );
        }
      }

      if( itemsToMove.Count == 0 )
        return;

      e.Handled = true;

      using( this.DeferRefresh() )
      {
        var movedMergedModelItems = new List<MergedColumnEditorControl.ModelItem>();
        int movedCount = 0;
        MergedColumnEditorControl.ModelItem previousItem = null;

        for( int i = itemsToMove.Count - 1; i >= 0; i-- )
        {
          var item = itemsToMove[ i ];

          if( previousItem != null && Math.Abs( previousItem.GetIndex() - item.GetIndex() ) != 1 )
          {
            movedCount = 0;
          }

          previousItem = item;

          if( !this.CanMoveDown( item ) )
            continue;

          var topGroup = this.GetTopSelectedGroupFromItem( item );
          if( topGroup != null )
          {
            var mergedModelItem = topGroup.Value as MergedColumnEditorControl.ModelItem;
            if( this.IsMergedModelItemLastOfGroup( topGroup, movedCount ) )
            {
              var parentGroup = topGroup.ParentGroups.Count > 0 ? topGroup.ParentGroups.Last() : null;
              this.MoveModelItem( 1, item, parentGroup, true );

              if( topGroup.GetLeafItems().First().Equals( item ) )
              {
                movedCount++;
                if( this.IsAllModelItemsFromGroupMoved( parentGroup, movedCount ) )
                {
                  var nextMergedModelItem = this.GetNextMergedModelItem( topGroup, 1 );
                  if( nextMergedModelItem != null )
                  {
                    var leafItems = parentGroup.GetLeafItems().ToList();
                    this.AddEmptyMergedModelItemForEmptyGroups( leafItems, this.GetGroupFromMergedModelItem( nextMergedModelItem, topGroup.Level ), false, 1 );
                  }
                }
              }
            }
            else
            {
              movedCount = 0;
              if( !movedMergedModelItems.Contains( mergedModelItem ) )
              {
                movedMergedModelItems.Add( mergedModelItem );
                this.SetMergedModelItemIndex( mergedModelItem, topGroup.Level, mergedModelItem.GetIndex() + 1, 1 );
              }
            }

            selectedLevel = topGroup.Level;
          }
          else if( this.IsModelItemLastOfGroup( item, movedCount ) )
          {
            movedCount++;
            this.MoveModelItem( 1, item, this.GetItemGroup( item ), false );

            if( this.IsAllModelItemsFromGroupMoved( this.GetItemGroup( item ), movedCount ) )
            {
              var leafItems = this.GetItemGroup( item ).GetLeafItems().ToList();
              var lastItem = ( MergedColumnEditorControl.ModelItem )this.GetItemGroup( item ).GetItems().Last();
              this.AddEmptyModelItemForEmptyGroups( leafItems, m_leafModelItems[ lastItem.GetIndex() + 1 ], 1 );
            }
          }
          else
          {
            movedCount = 0;
            item.SetIndex( item.GetIndex() + 1 );
          }
        }

        if( movedMergedModelItems.Count > 0 )
        {
          this.ForceGroupSort();
        }

        this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new Action( () =>
          {
            m_dataGrid.BringItemIntoView( itemsToMove.Last() );
            if( selectedLevel >= 0 )
            {
              this.FocusMergedModelItemCell( m_dataGrid.SelectedItem as MergedColumnEditorControl.ModelItem, selectedLevel );
            }
          } ) );
      }
    }

    /// <summary>
    /// True when the item sits offset places from the end of its group. Example: a group of 4 items
    /// with offset 1 is true for index 2, the slot that becomes last once one item has left the
    /// deferred group.
    /// </summary>
    private bool IsModelItemLastOfGroup( MergedColumnEditorControl.ModelItem item, int offset )
    {
      var group = this.GetItemGroup( item );
      if( group != null )
      {
        int count = group.GetItems().Count;
        int index = group.GetItems().IndexOf( item );
        return ( index == count - 1 - offset );
      }
      return false;
    }

    /// <summary>
    /// True when the item's position in its group equals offset. Example: after one item of a run
    /// has crossed, the next one is still at 1 in the deferred group and matches offset 1.
    /// </summary>
    private bool IsModelItemFirstOfGroup( MergedColumnEditorControl.ModelItem item, int offset )
    {
      var group = this.GetItemGroup( item );
      if( group != null )
      {
        int index = group.GetItems().IndexOf( item );
        return ( index == offset );
      }
      return false;
    }

    /// <summary>
    /// Same test one level up: the group's position among its parent's child groups. It is false
    /// for a top-level group with no parent.
    /// </summary>
    private bool IsMergedModelItemLastOfGroup( Group mergedModelItemGroup, int offset )
    {
      var parentGroup = mergedModelItemGroup.ParentGroups.Count > 0 ? mergedModelItemGroup.ParentGroups.Last() : null;
      if( parentGroup != null )
      {
        int count = parentGroup.GetItems().Count;
        int index = parentGroup.GetItems().IndexOf( mergedModelItemGroup.CollectionViewGroup );
        return ( index == count - 1 - offset );
      }
      return false;
    }

    private bool IsMergedModelItemFirstOfGroup( Group mergedModelItemGroup, int offset )
    {
      var parentGroup = mergedModelItemGroup.ParentGroups.Count > 0 ? mergedModelItemGroup.ParentGroups.Last() : null;
      if( parentGroup != null )
      {
        int index = parentGroup.GetItems().IndexOf( mergedModelItemGroup.CollectionViewGroup );
        return ( index == offset );
      }
      return false;
    }

    /// <summary>
    /// True when movedCount equals the number of children of the parent, meaning every child has
    /// crossed. Example: a parent with 2 child groups and movedCount 2 gives true.
    /// </summary>
    private bool IsAllModelItemsFromGroupMoved( Group parentGroup, int index )
    {
      return ( parentGroup != null ) && ( index == parentGroup.GetItems().Count );
    }

    /// <summary>
    /// The clamp changes only negative values, and only the sign of direction matters below. It
    /// takes the parent's last child (down) or first child (up), finds that child's merged item in
    /// the level list, and returns the neighbour beyond it. Example: level list A, B, C, D, first
    /// child B, direction -1 gives A.
    /// </summary>
    private MergedColumnEditorControl.ModelItem GetNextMergedModelItem( Group topSelectedGroup, int direction )
    {
      direction = direction > 0 ? Math.Max( direction, 1 ) : Math.Max( direction, -1 );

      var parentGroup = topSelectedGroup.ParentGroups.Count > 0 ? topSelectedGroup.ParentGroups.Last() : null;
      var collectionViewGroup = direction > 0
        ? parentGroup.GetItems().Last() as CollectionViewGroup
        : parentGroup.GetItems().First() as CollectionViewGroup;

      var group = m_dataGrid.GetGroupFromCollectionViewGroup( collectionViewGroup );
      int index = m_mergedModelItemsList[ topSelectedGroup.Level ].IndexOf( group.Value as MergedColumnEditorControl.ModelItem );
      if( index >= 0 )
      {
        int nextIndex = direction > 0 ? index + 1 : index - 1;
        return m_mergedModelItemsList[ topSelectedGroup.Level ][ nextIndex ];
      }
      return null;
    }

    /// <summary>
    /// Renaming is allowed only when the item's whole merged group is selected and that group is
    /// not the orphan group.
    /// </summary>
    private void OnCanRenameColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canExecute = false;
      var modelItem = e.Parameter as MergedColumnEditorControl.ModelItem;

      if( this.CanRenameMergedColumns && modelItem != null )
      {
        var group = this.GetTopSelectedGroupFromItem( modelItem );
        if( group != null )
        {
          var mergedModelItem = group.Value as MergedColumnEditorControl.ModelItem;
          if( mergedModelItem != null && !mergedModelItem.IsOrphanGroup() )
          {
            canExecute = true;
          }
        }
      }

      e.CanExecute = canExecute;
    }

    /// <summary>
    /// Focuses the group's header cell first, so the edit starts on the focused row. It then begins
    /// editing the first visible cell of that header row.
    /// </summary>
    private void OnRenameColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var modelItem = e.Parameter as MergedColumnEditorControl.ModelItem;
      if( modelItem == null )
        return;

      var group = this.GetTopSelectedGroupFromItem( modelItem );
      if( group != null )
      {
        var dataGridContext = group.DataGridContext;
        var mergedModelItem = group.Value as MergedColumnEditorControl.ModelItem;
        if( dataGridContext != null && mergedModelItem != null )
        {
          this.FocusCellInGroup( group );

          var cell = this.GetCellFromGroup( group );
          if( cell != null )
          {
            cell.BeginEdit();
          }
        }
      }
    }

    private void OnCanRenameColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      e.CanExecute = this.CanRenameColumnsFromListBox();
    }

    /// <summary>
    /// Renames the container of the selected item. ContainerFromItem gives null for an item that is
    /// not realised, and StartListBoxItemRename then does nothing.
    /// </summary>
    private void OnRenameColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var listBoxItem = m_listBox.ItemContainerGenerator.ContainerFromItem( m_listBox.SelectedItem ) as ListBoxItem;
      this.StartListBoxItemRename( listBoxItem );
    }

    private void OnCanCancelEditFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    /// <summary>
    /// Restores the title saved when the rename started. Focusing the list box moves keyboard focus
    /// out of the item, which makes ListBoxItem_IsKeyboardFocusWithinChanged end the edit.
    /// </summary>
    private void OnCancelEditFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      var modelItem = m_listBox.SelectedItem as MergedColumnEditorControl.ModelItem;
      if( modelItem != null && modelItem.IsEditing )
      {
        modelItem.Content = m_contentBeforeEditionFromListBox;
        m_listBox.Focus();
      }
    }

    /// <summary>
    /// One-shot handler: it detaches itself and the key handler, then ends the rename. Any focus
    /// change, into or out of the item, finishes the edit with the text as typed.
    /// </summary>
    private void ListBoxItem_IsKeyboardFocusWithinChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      var listBoxItem = sender as ListBoxItem;
      if( listBoxItem != null )
      {
        listBoxItem.IsKeyboardFocusWithinChanged -= new DependencyPropertyChangedEventHandler( this.ListBoxItem_IsKeyboardFocusWithinChanged );
        listBoxItem.KeyDown -= new KeyEventHandler( this.ListBoxItem_KeyDown );
      }

      this.EndListBoxItemRename( listBoxItem );
    }

    /// <summary>
    /// Return ends the rename but leaves both handlers attached. The next focus change detaches
    /// them.
    /// </summary>
    private void ListBoxItem_KeyDown( object sender, KeyEventArgs e )
    {
      if( e.Key == Key.Return )
      {
        this.EndListBoxItemRename( sender as ListBoxItem );
      }
    }

    private void OnCanApplyChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    /// <summary>
    /// Reads the fixed column count before any column moves, and sets it back once they are done.
    /// Header membership is updated first, so that the position pass can move new merged columns.
    /// Everything runs inside a deferred column update.
    /// </summary>
    private void OnApplyChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      using( this.DeferColumnsUpdate() )
      {
        var fixedColumnCount = this.GetFixedColumnCount();

        this.UpdateAddedRemovedMergedColumns();
        this.SetFinalVisibility();
        this.SetFinalVisiblePosition();
        this.SetFinalFixedColumnCount( fixedColumnCount );
      }

      this.Close();
    }

    private void OnCanCancelChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    private void OnCancelChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      this.Close();
    }

    #endregion

    private void DataGrid_SelectionChanging( object sender, DataGridSelectionChangingEventArgs e )
    {
      e.Cancel = m_preventCurrentSelection;
    }

    /// <summary>
    /// Works out the net change of the first SelectionInfo. Items in both the added and removed
    /// lists cancel out. The net lists go to the selection manager, which keeps group and leaf
    /// selection in step.
    /// </summary>
    private void DataGrid_SelectionChanged( object sender, DataGridSelectionChangedEventArgs e )
    {
      if( e.SelectionInfos != null && e.SelectionInfos.Count > 0 && e.SelectionInfos[ 0 ] != null )
      {
        var addedItems = e.SelectionInfos[ 0 ].AddedItems.Where( item => !e.SelectionInfos[ 0 ].RemovedItems.Contains( item ) ).ToList();
        var removedItems = e.SelectionInfos[ 0 ].RemovedItems.Where( item => !e.SelectionInfos[ 0 ].AddedItems.Contains( item ) ).ToList();

        m_dataGrid.MergedColumnEditorSelectionManager.SelectItems( addedItems, this );
        m_dataGrid.MergedColumnEditorSelectionManager.UnSelectItems( removedItems, this );
      }
    }

    /// <summary>
    /// Sets the no-drop cursor. A merged item over a leaf row is refused. A leaf over a group
    /// header is refused. A merged item over the orphan group, or over a group of a different
    /// level, is also refused. Any other target leaves the cursor normal.
    /// </summary>
    private void OnDragMove( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      bool isRestricted = false;
      MergedColumnEditorControl.ModelItem draggedModelItem = null;

      if( draggedElement is ListBoxItem )
      {
        draggedModelItem = ( ( ListBoxItem )draggedElement ).Content as MergedColumnEditorControl.ModelItem;
      }
      else if( draggedElement is MergedColumnEditorDataRow )
      {
        draggedModelItem = ( ( MergedColumnEditorDataRow )draggedElement ).DataContext as MergedColumnEditorControl.ModelItem;
      }

      if( draggedModelItem == null )
        return;

      var container = ColumnChooserControl.GetContainerUnderMouse( m_dataGrid, getPosition );

      var dataRow = container as MergedColumnEditorDataRow;
      if( dataRow != null && draggedModelItem.IsMergedModelItem() )
      {
        isRestricted = true;
      }

      var headerFooterItem = container as HeaderFooterItem;
      if( headerFooterItem != null )
      {
        if( !draggedModelItem.IsMergedModelItem() )
        {
          isRestricted = true;
        }
        else
        {
          var groupHeaderControl = headerFooterItem.Container as GroupHeaderControl;
          if( groupHeaderControl != null )
          {
            var group = groupHeaderControl.Group;
            if( group != null )
            {
              var groupModelItem = group.Value as MergedColumnEditorControl.ModelItem;
              if( groupModelItem != null && groupModelItem.IsOrphanGroup() )
              {
                isRestricted = true;
              }
              else if( group.Level != this.GetGroupModelItemLevel( draggedModelItem ) )
              {
                isRestricted = true;
              }
            }
          }
        }
      }

      this.SetRestrictedDropIcon( isRestricted );
    }

    /// <summary>
    /// If the last drag move showed the restricted cursor, the drop is cancelled and the cursor
    /// reset. Otherwise it handles two cases: a drop on a group header reparents merged groups, and
    /// a drop on a leaf row moves the dragged leaves to that row's group and position.
    /// </summary>
    private void OnDrop( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      if( m_dataGrid == null )
        return;

      MergedColumnEditorControl.ModelItem draggedModelItem = null;

      if( draggedElement is ListBoxItem )
      {
        draggedModelItem = ( ( ListBoxItem )draggedElement ).Content as MergedColumnEditorControl.ModelItem;
      }
      else if( draggedElement is MergedColumnEditorDataRow )
      {
        draggedModelItem = ( ( MergedColumnEditorDataRow )draggedElement ).DataContext as MergedColumnEditorControl.ModelItem;
      }

      if( draggedModelItem == null )
        return;

      if( this.IsRestrictedDropIconActive() )
      {
        this.SetRestrictedDropIcon( false );
        return;
      }

      using( this.DeferRefresh() )
      {
        // Taken before any change, because the drop handlers alter grouping and the grid selection
        // could shift with it.
        var selectedItems = GetModelItems( m_dataGrid.SelectedItems );
        var container = ColumnChooserControl.GetContainerUnderMouse( m_dataGrid, getPosition );
        if( container != null )
        {
          var headerFooterItem = container as HeaderFooterItem;
          if( headerFooterItem != null )
          {
            var groupHeaderControl = headerFooterItem.Container as GroupHeaderControl;
            if( groupHeaderControl != null )
            {
              var group = groupHeaderControl.Group;
              if( group != null )
              {
                if( draggedElement is ListBoxItem )
                {
                  this.DropListBoxItemsOnGroup( m_listBox.SelectedItems, group );
                }
                else
                {
                  this.DropDatagridItemsOnGroup( selectedItems, group );
                }

                // Drops change Order values of merged items, so groups must be resorted for them
                // to show in the new order.
                this.ForceGroupSort();

                // Runs after the deferred refresh. For a list box drop it selects and focuses the
                // group of the last selected list item. For a grid drop it focuses the top
                // selected group of the last selected row.
                this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new Action( () =>
                  {
                    Group focusedGroup = null;
                    if( draggedElement is ListBoxItem )
                    {
                      var lastSelectedItem = m_listBox.SelectedItems[ m_listBox.SelectedItems.Count - 1 ] as MergedColumnEditorControl.ModelItem;
                      lastSelectedItem.IsSelected = true;
                      focusedGroup = this.GetGroupFromMergedModelItem( lastSelectedItem, m_comboBox.SelectedIndex );
                      m_dataGrid.MergedColumnEditorSelectionManager.SelectLeafItemsFromGroup( focusedGroup );
                    }
                    else
                    {
                      focusedGroup = this.GetTopSelectedGroupFromItem( selectedItems.Last() );
                    }

                    this.FocusCellInGroup( focusedGroup );
                  } ) );
              }
            }
          }
          else
          {
            var dropTargetModelItem = m_dataGrid.GetItemFromContainer( container ) as MergedColumnEditorControl.ModelItem;
            if( dropTargetModelItem != null )
            {
              this.DropItemsOnLeafItem( ( draggedElement is ListBoxItem ) ? m_listBox.SelectedItems : selectedItems.ToList(), dropTargetModelItem );

              var group = this.GetItemGroup( dropTargetModelItem );
              if( group != null )
              {
                // Now that real leaves have joined the target group, its placeholder, a leaf with
                // null Content, is no longer needed and is removed.
                var emptyModelItem = group.GetItems().FirstOrDefault( x => ( x is MergedColumnEditorControl.ModelItem ) && ( ( MergedColumnEditorControl.ModelItem )x ).Content == null ) as MergedColumnEditorControl.ModelItem;
                if( emptyModelItem != null )
                {
                  this.RemoveModelItemFromList( m_leafModelItems, emptyModelItem );
                }
              }
            }
          }

          // The list box items come from a MultiBinding, which is refreshed by hand after the
          // model changes.
          this.RefreshListBoxSource();
        }
      }
    }

    private void ListBox_MouseDoubleClick( object sender, MouseButtonEventArgs e )
    {
      if( this.CanRenameColumnsFromListBox() )
      {
        var listBoxItem = GetContainerUnderMouse( m_listBox, e.GetPosition );
        this.StartListBoxItemRename( listBoxItem );
      }
    }

    /// <summary>
    /// Clicking an already selected item without Ctrl or Shift narrows the selection to that item
    /// when the button is released. PreviewMouseDown lets the press through unchanged, so a
    /// multi-selection can still be dragged.
    /// </summary>
    private void ListBox_PreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
      var listBox = sender as ListBox;
      if( listBox == null )
        return;

      var hitElement = listBox.InputHitTest( e.GetPosition( listBox ) ) as DependencyObject;
      if( hitElement != null )
      {
        bool isControlPressed = ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control;
        bool isShiftPressed = ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift;

        var listBoxItem = TreeHelper.FindParent<ListBoxItem>( hitElement );
        if( listBoxItem != null && listBoxItem.IsSelected && !isControlPressed && !isShiftPressed )
        {
          listBox.SelectedItems.Clear();
          listBoxItem.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Swallows the press on a selected, non-editing item unless Ctrl is held, so the ListBox does
    /// not collapse a multi-selection before a drag. Double clicks pass through so the rename can
    /// start.
    /// </summary>
    private void ListBox_PreviewMouseDown( object sender, MouseButtonEventArgs e )
    {
      var listBox = sender as ListBox;
      if( listBox == null )
        return;

      if( e.ClickCount == 2 )
        return;

      var hitElement = listBox.InputHitTest( e.GetPosition( listBox ) ) as DependencyObject;
      if( hitElement != null )
      {
        bool isControlPressed = ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control;

        var listBoxItem = TreeHelper.FindParent<ListBoxItem>( hitElement );
        if( listBoxItem != null && listBoxItem.IsSelected && !isControlPressed )
        {
          var modelItem = listBoxItem.Content as MergedColumnEditorControl.ModelItem;
          if( modelItem != null && !modelItem.IsEditing )
          {
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// Reads the LevelN property by reflection. A null item gives null, and levels outside 0 to 4
    /// throw.
    /// </summary>
    internal static object GetItemLevelProperty( ModelItem item, int level )
    {
      if( item == null )
        return null;

      if( level < 0 || level > 4 )
        throw new System.InvalidOperationException( "level should be from 0 to 4." );

      var propertyInfo = item.GetType().GetProperty( "Level" + level );
      if( propertyInfo != null )
      {
        return propertyInfo.GetValue( item, null );
      }
      return null;
    }

    /// <summary>
    /// Binds the merged item of the group two-way to IsVisible of every leaf under it, including
    /// nested groups. Groups with no items get no binding.
    /// </summary>
    internal static void SetModelItemIsVisibleBinding( Group group )
    {
      if( group == null )
        return;

      var groupModelItem = group.Value as ModelItem;
      if( groupModelItem != null && group.GetItems() != null && group.GetItems().Count > 0 )
      {
        MultiBinding multiBind = new MultiBinding();
        multiBind.Mode = BindingMode.TwoWay;
        multiBind.Converter = new MergedColumnEditorGroupDataItemIsVisibleConverter();
        FillVisibilityMultiBinding( ref multiBind, group.GetItems() );
        BindingOperations.SetBinding( groupModelItem, ModelItem.IsVisibleProperty, multiBind );
      }
    }

    /// <summary>
    /// Returns the group whose header row is the grid's current item, not necessarily the item's
    /// own group. It returns null when the current item is a data row or the item has no group.
    /// </summary>
    internal Group GetCurrentGroupFromItem( object item )
    {
      Group itemGroup = this.GetItemGroup( item );
      if( itemGroup != null && itemGroup.DataGridContext.InternalCurrentItem != null
        && itemGroup.DataGridContext.InternalCurrentItem is GroupHeaderFooterItem )
      {
        var collectionViewGroup = ( ( GroupHeaderFooterItem )itemGroup.DataGridContext.InternalCurrentItem ).Group;
        return itemGroup.DataGridContext.DataGridControl.GetGroupFromCollectionViewGroup( collectionViewGroup );
      }
      return null;
    }

    /// <summary>
    /// Finds the first leaf that refers to the merged item at the given level, then climbs from
    /// that leaf's innermost group. Example: with 3 header levels and level 0 it climbs 3-0-1 = 2
    /// parents. It returns null when no leaf refers to the item.
    /// </summary>
    internal Group GetGroupFromMergedModelItem( ModelItem mergedModelItem, int level )
    {
      var modelItem = m_leafModelItems.FirstOrDefault( x =>
         {
           var levelValue = GetItemLevelProperty( x, level );
           if( levelValue == null )
             return false;

           return levelValue.Equals( mergedModelItem );
         } );

      if( modelItem != null )
      {
        var group = this.GetItemGroup( modelItem );
        for( int i = 0; i < m_mergedModelItemsList.Count - level - 1; i++ )
        {
          group = group.ParentGroups.Count > 0 ? group.ParentGroups.Last() : null;
        }
        return group;
      }
      return null;
    }

    /// <summary>
    /// Walks from the innermost group to the root and keeps the last selected group it meets. The
    /// result is the outermost selected ancestor, or null when no enclosing group is selected.
    /// </summary>
    internal Group GetTopSelectedGroupFromItem( object item )
    {
      Group topGroup = null;
      Group group = this.GetItemGroup( item );
      while( group != null )
      {
        if( group.SelectionState == GroupSelectionState.Selected )
        {
          topGroup = group;
        }

        group = group.ParentGroups.Count > 0 ? group.ParentGroups.Last() : null;
      }
      return topGroup;
    }

    internal Group GetItemGroup( object item )
    {
      if( m_dataGrid != null )
      {
        var collectionViewGroup = m_dataGrid.GetParentGroupFromItem( item );
        return m_dataGrid.GetGroupFromCollectionViewGroup( collectionViewGroup );
      }
      return null;
    }

    /// <summary>
    /// Recurses into nested CollectionViewGroups and binds only leaves with a Column, so
    /// placeholders have no effect on a merged item's visibility.
    /// </summary>
    private static void FillVisibilityMultiBinding( ref MultiBinding multiBinding, IList<object> items )
    {
      foreach( var item in items )
      {
        var collectionViewGroup = item as CollectionViewGroup;
        if( collectionViewGroup != null )
        {
          FillVisibilityMultiBinding( ref multiBinding, collectionViewGroup.Items );
          continue;
        }

        var modelItem = item as ModelItem;
        if( modelItem != null && modelItem.Column != null )
        {
          multiBinding.Bindings.Add( new Binding( "IsVisible" )
            {
              Source = modelItem, Mode = BindingMode.TwoWay
            } );
        }
      }
    }

    /// <summary>
    /// A lazy iterator over a single ModelItem or over any enumerable, with non-ModelItems dropped.
    /// Callers that call Count() and then foreach evaluate it twice.
    /// </summary>
    private static IEnumerable<MergedColumnEditorControl.ModelItem> GetModelItems( object parameter )
    {
      if( parameter == null )
        yield break;

      var modelItem = parameter as MergedColumnEditorControl.ModelItem;
      if( modelItem != null )
      {
        yield return modelItem;
        yield break;
      }

      var collection = parameter as IEnumerable;
      if( collection == null )
        yield break;

      foreach( var item in collection )
      {
        modelItem = item as MergedColumnEditorControl.ModelItem;
        if( modelItem != null )
        {
          yield return modelItem;
        }
      }
    }

    /// <summary>
    /// Adds one sort and one group description per header level, outermost level first, so the
    /// groups nest in level order. Groups inside each level are ordered by Order.
    /// </summary>
    private void GroupByLevels()
    {
      for( int i = 0; i < this.MergedHeaders.Count; i++ )
      {
        m_dataGridCollectionView.SortDescriptions.Add( new SortDescription( "Level" + i, ListSortDirection.Ascending ) );
        var groupDescription = new DataGridGroupDescription( "Level" + i );
        groupDescription.SortComparer = new MergedColumnEditorControl.OrderGroupComparer();
        m_dataGridCollectionView.GroupDescriptions.Add( groupDescription );
      }
    }

    /// <summary>
    /// Two paths. A MergedColumn with a level returns that level's existing item of the same
    /// FieldName, or adds a new one. A leaf is added and linked upward. It gets null, and no item,
    /// when any merged ancestor is hidden from the column chooser.
    /// </summary>
    private MergedColumnEditorControl.ModelItem CreateModelItem( ColumnBase column, int level )
    {
      MergedColumnEditorControl.ModelItem headerModelItem = null;

      if( ( column is MergedColumn ) && ( level >= 0 ) )
      {
        //Find the already existing parentMergedHeaderModelItem.
        var headerModelItemFromMergedHeaders = m_mergedModelItemsList[ level ].FirstOrDefault( x => x.FieldName == column.FieldName );
        // A new merged item is created only if all its ancestors are shown. Otherwise nothing
        // represents it at this level.
        if( headerModelItemFromMergedHeaders == null )
        {
          if( !this.IsParentMergedColumnShown( column ) )
          {
            return null;
          }

          headerModelItemFromMergedHeaders = MergedColumnEditorControl.ModelItem.Add( m_mergedModelItemsList[ level ], column, true );
        }
        return headerModelItemFromMergedHeaders;
      }

      //Create the leaf and the parentMergedHeaderModelItems
      headerModelItem = null;

      var mergedColumn = column.ParentMergedColumn;
      if( ( mergedColumn != null ) && ( mergedColumn.ParentMergedHeader != null ) && ( mergedColumn.ParentMergedHeader.Level >= 0 ) )
      {
        if( !this.IsParentMergedColumnShown( column ) )
        {
          return null;
        }

        headerModelItem = MergedColumnEditorControl.ModelItem.Add( m_leafModelItems, column, false );

        // Walks from the parent's header level to level 0. Each slot takes the level item whose
        // FieldName matches the current ancestor. Example: leaf under M1 at level 1, whose parent
        // is M0, gives Level1 = M1 and Level0 = M0.
        for( int i = mergedColumn.ParentMergedHeader.Level; i >= 0; i-- )
        {
          var parentMergedHeaderModelItems = m_mergedModelItemsList[ i ];
          //Find the already existing parentMergedHeaderModelItem.
          var parentMergedHeaderModelItem = parentMergedHeaderModelItems.FirstOrDefault( x => x.FieldName == mergedColumn.FieldName );
          //Add it to the List of ParentModelItems.
          headerModelItem.SetLevel( i, parentMergedHeaderModelItem );

          mergedColumn = mergedColumn.ParentMergedColumn;

          // If the chain of parents ends above level 0, the remaining upper levels are linked to
          // orphans. Example: M1 at level 1 with no parent gives Level0 = orphan.
          if( ( mergedColumn == null ) && ( i > 0 ) )
          {
            this.AddToOrphanMergedModelItems( headerModelItem, i - 1 );
            break;
          }
        }
      }
      else if( mergedColumn == null )
      {
        //Add it to the leafModelItems.
        headerModelItem = MergedColumnEditorControl.ModelItem.Add( m_leafModelItems, column, false );
        // A column with no merged parent is an orphan at every level.
        this.AddToOrphanMergedModelItems( headerModelItem, m_mergedModelItemsList.Count - 1 );
      }

      return headerModelItem;
    }

    /// <summary>
    /// True only when every ancestor merged column is listed in its header's column chooser
    /// columns.
    /// </summary>
    private bool IsParentMergedColumnShown( ColumnBase column )
    {
      var mergedColumn = column.ParentMergedColumn;
      while( mergedColumn != null && mergedColumn.ParentMergedHeader != null )
      {
        if( mergedColumn.ParentMergedHeader.ColumnChooserMergedColumns.Contains( mergedColumn ) == false )
        {
          return false;
        }
        mergedColumn = mergedColumn.ParentMergedColumn;
      }
      return true;
    }

    /// <summary>
    /// Toggles each distinct fully selected merged group once, through its merged item. Items
    /// without a selected group are toggled on their own.
    /// </summary>
    private void ShowHideColumns( IEnumerable<MergedColumnEditorControl.ModelItem> items )
    {
      var list = items.ToList();
      if( list.Count <= 0 )
        return;

      using( this.DeferRefresh() )
      {
        var groupsList = new List<Group>();
        foreach( var item in list )
        {
          Group topSelectedGroup = this.GetTopSelectedGroupFromItem( item );
          if( topSelectedGroup != null )
          {
            if( !groupsList.Contains( topSelectedGroup ) )
            {
              groupsList.Add( topSelectedGroup );

              var modelItemsList = m_mergedModelItemsList[ topSelectedGroup.Level ];
              var foundItem = modelItemsList.FirstOrDefault( modelItem => modelItem.Equals( topSelectedGroup.Value ) );
              if( foundItem != null )
              {
                foundItem.IsVisible = !foundItem.IsVisible;
              }
            }
          }
          else
          {
            item.IsVisible = !item.IsVisible;
          }
        }
      }
    }

    /// <summary>
    /// Creates a new empty merged column next to the selected group. A hidden placeholder leaf
    /// holds the new group open, and its level slots get the new merged item, the ancestors above
    /// it and new children below it. The items only decide where the placeholder goes; the leaves
    /// themselves are not moved.
    /// </summary>
    private void AddColumns( IEnumerable<MergedColumnEditorControl.ModelItem> items, Group selectedGroup, int direction, out MergedColumnEditorControl.ModelItem newMergedModelItem )
    {
      newMergedModelItem = null;

      var list = items.ToList();
      if( list.Count <= 0 )
        return;

      if( selectedGroup != null )
      {
        // Increments the shared counter before use, so the first generated name ends in 1.
        var newMergedColumnString = MergedColumnEditorControl.NewMergedColumn + ( ++MergedColumnEditorControl.NewMergedColumnCount );

        // Position of the placeholder leaf. For an orphan group it goes before the first item. For
        // direction below zero it goes after the last item. Otherwise it goes at the first item.
        var insertionModelItemIndex = this.IsAddingOnOrphanGroup( selectedGroup )
          ? m_leafModelItems.IndexOf( list.First() )
          : direction < 0
              ? m_leafModelItems.IndexOf( list.Last() ) + 1
              : m_leafModelItems.IndexOf( list.First() );

        var newModelItem = MergedColumnEditorControl.ModelItem.Insert( m_leafModelItems, null, insertionModelItemIndex, false );
        // SetCurrentValue hides the placeholder while keeping any binding on IsVisible.
        newModelItem.SetCurrentValue( MergedColumnEditorControl.ModelItem.IsVisibleProperty, false );

        var mergedColumn = new MergedColumn() { FieldName = newMergedColumnString, Title = newMergedColumnString };

        var tempGroup = selectedGroup;
        for( int i = selectedGroup.Level; i >= 0; i-- )
        {
          var propertyInfo = newModelItem.GetType().GetProperty( "Level" + i );
          if( propertyInfo != null )
          {
            if( i == selectedGroup.Level )
            {
              int index = direction < 0 ? 1 : 0;

              // For an orphan group the new merged item takes the orphan's slot, which keeps the
              // orphan last. Otherwise it goes after (direction below zero) or at the selected
              // item. Example: A, B, orphan with B selected and direction -1 inserts at 2, giving
              // A, B, New, orphan.
              var insertionMergedModelItemIndex = this.IsAddingOnOrphanGroup( selectedGroup )
                ? m_mergedModelItemsList[ i ].IndexOf( selectedGroup.Value as MergedColumnEditorControl.ModelItem )
                : m_mergedModelItemsList[ i ].IndexOf( selectedGroup.Value as MergedColumnEditorControl.ModelItem ) + index;

              newMergedModelItem = MergedColumnEditorControl.ModelItem.Insert( m_mergedModelItemsList[ i ], mergedColumn, insertionMergedModelItemIndex, true );
              newMergedModelItem.SetCurrentValue( MergedColumnEditorControl.ModelItem.IsVisibleProperty, false );
              propertyInfo.SetValue( newModelItem, newMergedModelItem, null );
              // Creates one new merged item for each deeper level so that the placeholder leaf has
              // a complete chain down to the deepest level.
              this.AddNewMergedModelItemChildren( newModelItem, newMergedModelItem, selectedGroup, newMergedColumnString );
            }
            else
            {
              //Get mergecolumns parent.
              mergedColumn.ParentMergedColumn = ( ( MergedColumnEditorControl.ModelItem )tempGroup.Value ).Column as MergedColumn;
              // Above the selected level, the placeholder shares the selected group's ancestors,
              // so it appears inside the same parent groups.
              propertyInfo.SetValue( newModelItem, tempGroup.Value, null );
            }
          }

          tempGroup = tempGroup.ParentGroups.Count > 0 ? tempGroup.ParentGroups.Last() : null;
          if( tempGroup == null )
          {
            break;
          }
        }
      }

      this.RefreshListBoxSource();
    }

    private void RemoveColumns( IEnumerable<MergedColumnEditorControl.ModelItem> items )
    {
      var list = items.ToList();
      if( list.Count <= 0 )
        return;

      using( this.DeferRefresh() )
      {
        var groups = new List<Group>();
        foreach( var item in list )
        {
          Group group = this.GetTopSelectedGroupFromItem( item );
          if( group != null && !groups.Contains( group ) )
          {
            groups.Add( group );
          }
        }

        this.RemoveMergedColumns( groups );
      }
    }

    /// <summary>
    /// For each group, it removes the merged item from its level, then either re-homes the child
    /// merged items at the next level or sends the leaves to the end. The group's leaves become
    /// orphans from its level up to level 0. Finally, parents left with no children get empty
    /// merged items.
    /// </summary>
    private void RemoveMergedColumns( List<Group> groups )
    {
      if( groups.Count > 0 )
      {
        foreach( var group in groups )
        {
          //Remove the model item from its MergedModelItemList.
          this.RemoveModelItemFromList( m_mergedModelItemsList[ group.Level ], ( group.Value as MergedColumnEditorControl.ModelItem ) );

          if( group.Level < m_mergedModelItemsList.Count - 1 )
          {
            //Update the indexes of groups from the mergedModelItems list with level + 1.
            var lastModelItemInList = m_mergedModelItemsList[ group.Level + 1 ].Last();
            // The target slot for the children is just before the next level's orphan, if that
            // level ends with one. Example: X, Y, orphan gives index 1, so moving X there yields
            // Y, X, orphan.
            int index = lastModelItemInList.IsOrphanGroup() ? lastModelItemInList.GetIndex() - 1 : lastModelItemInList.GetIndex();
            foreach( var item in group.GetItems() )
            {
              var cvGroup = item as CollectionViewGroup;
              if( cvGroup != null )
              {
                var modelItem = m_dataGrid.GetGroupFromCollectionViewGroup( cvGroup ).Value as MergedColumnEditorControl.ModelItem;
                this.SetMergedModelItemIndex( modelItem, group.Level + 1, index, 1 );
              }
            }
          }
          else
          {
            //Remove their Column from the m_leafModelItems but add them back to the list so they are placed at the end.
            foreach( var item in group.GetItems() )
            {
              // On the deepest level, the group's leaves move to the end of the leaf list.
              // SetIndex clamps Count to Count-1.
              var mergedModelItem = item as MergedColumnEditorControl.ModelItem;
              mergedModelItem.SetIndex( m_leafModelItems.Count() );

              // Placeholder leaves have no FieldName. They are dropped, because their group no
              // longer exists.
              if( mergedModelItem.FieldName == null )
              {
                this.RemoveModelItemFromList( m_leafModelItems, mergedModelItem );
              }
            }
          }

          // remove the parentMergedHeaders of their leafModelItems.
          foreach( var item in group.GetLeafItems() )
          {
            // Leaves in the group get orphans from the removed level up to level 0.
            var modelItem = item as MergedColumnEditorControl.ModelItem;
            this.AddToOrphanMergedModelItems( modelItem, group.Level );
          }
        }

        // Leaf lists are read from the groups as they were before removal, because the refresh is
        // still deferred.
        List<MergedColumnEditorControl.ModelItem> itemsList = new List<MergedColumnEditorControl.ModelItem>();
        foreach( var group in groups )
        {
          itemsList.AddRange( group.GetLeafItems().Cast<MergedColumnEditorControl.ModelItem>() );
        }

        this.AddEmptyMergedModelItemForEmptyGroups( itemsList, null, false, -1 );
      }

      this.RefreshListBoxSource();
    }

    /// <summary>
    /// A merged item can move down unless it is an orphan or already last. It also cannot move into
    /// the orphan's last slot, so the second-to-last item moves only when the last one is not an
    /// orphan. A leaf moves down unless it is last or a placeholder.
    /// </summary>
    private bool CanMoveDown( object item )
    {
      var group = this.GetTopSelectedGroupFromItem( item );
      if( group != null )
      {
        var modelItem = group.Value as MergedColumnEditorControl.ModelItem;
        if( modelItem != null )
        {
          if( modelItem.IsOrphanGroup() )
          {
            return false;
          }

          int count = m_mergedModelItemsList[ group.Level ].Count;
          // Reads the item before last, only when the level holds at least two items.
          if( count >= 2 && m_mergedModelItemsList[ group.Level ][ count - 2 ].Equals( modelItem ) )
          {
            //The item is before the last item in the list but the last item is the orphan line.
            var lastModelItem = m_mergedModelItemsList[ group.Level ].Last();
            if( !lastModelItem.IsOrphanGroup() )
            {
              return true;
            }
          }
          else if( !m_mergedModelItemsList[ group.Level ].Last().Equals( modelItem ) )
          {
            // If the item is not the last of the collection.

            return true;
          }
        }
      }
      else if( !m_leafModelItems.Last().Equals( item ) && ( ( MergedColumnEditorControl.ModelItem )item ).Column != null )
      {
        // If the item is not the last of the collection and we are not dealing with an empty group.

        return true;
      }
      return false;
    }

    /// <summary>
    /// A merged item can move up unless it is an orphan or already first. A leaf moves up unless it
    /// is first or a placeholder.
    /// </summary>
    private bool CanMoveUp( object item )
    {
      var group = this.GetTopSelectedGroupFromItem( item );
      if( group != null )
      {
        var modelItem = group.Value as MergedColumnEditorControl.ModelItem;
        if( modelItem == null || modelItem.IsOrphanGroup() )
        {
          return false;
        }

        if( !m_mergedModelItemsList[ group.Level ].First().Equals( modelItem ) )
        {
          //The item is not the first of its collection.
          return true;
        }
      }
      else if( !m_leafModelItems.First().Equals( item ) && ( ( MergedColumnEditorControl.ModelItem )item ).Column != null )
      {
        // If the item is not the first in the collection and we are not dealing with an empty group.

        return true;
      }

      return false;
    }

    /// <summary>
    /// Visibility cannot be toggled on a placeholder, or on a group whose only leaf is a
    /// placeholder. From the list box, the group is looked up at the combo box level.
    /// </summary>
    private bool CanShowHide( object item, bool isFromListBox )
    {
      var group = isFromListBox
        ? this.GetGroupFromMergedModelItem( item as MergedColumnEditorControl.ModelItem, m_comboBox.SelectedIndex )
        : this.GetTopSelectedGroupFromItem( item );

      if( group != null )
      {
        var leafItems = group.GetLeafItems();
        int count = leafItems.Count();
        if( count == 1 )
        {
          //Check to see if it is not an empty group.
          var firstItem = leafItems.FirstOrDefault() as MergedColumnEditorControl.ModelItem;
          if( firstItem != null && firstItem.Column == null )
          {
            return false;
          }
        }
      }
      else
      {
        var modelItem = item as MergedColumnEditorControl.ModelItem;
        if( modelItem != null && modelItem.Column == null )
          return false;
      }

      return true;
    }

    /// <summary>
    /// Builds a GroupHeaderFooterItem for the group's first header in order to look up its realised
    /// container. It returns the first visible cell of the group's data row, or null when the
    /// container is not realised.
    /// </summary>
    private Cell GetCellFromGroup( Group group )
    {
      var groupHeaderFooterItem = new GroupHeaderFooterItem( group.CollectionViewGroup, group.GroupConfiguration.Headers[ 0 ] );
      var container = m_dataGrid.DataGridContext.GetContainerFromItem( groupHeaderFooterItem );

      if( container != null )
      {
        var row = container.FindChild<MergedColumnEditorGroupDataRow>();

        if( row != null )
        {
          return row.Cells.Where( cell =>
          {
            return cell.Visibility == Visibility.Visible;
          } ).FirstOrDefault();
        }
      }

      return null;
    }

    private void FocusMergedModelItemCell( ModelItem modelItem, int selectedGroupLevel )
    {
      var mergedItem = GetItemLevelProperty( modelItem, selectedGroupLevel ) as MergedColumnEditorControl.ModelItem;
      if( mergedItem != null )
      {
        var group = this.GetGroupFromMergedModelItem( mergedItem, selectedGroupLevel );
        this.FocusCellInGroup( group );
      }
    }

    /// <summary>
    /// Focusing a cell would normally change the grid selection. The flag makes
    /// DataGrid_SelectionChanging cancel that change, and it is cleared right after.
    /// </summary>
    private void FocusCellInGroup( Group group )
    {
      if( group != null )
      {
        var cell = GetCellFromGroup( group );
        if( cell != null )
        {
          m_preventCurrentSelection = true;
          cell.Focus();
          m_preventCurrentSelection = false;
        }
      }
    }

    /// <summary>
    /// Changes the model items indexes and levels.
    /// </summary>
    /// <param name="direction">-1 : to move it up, 1: to move it down</param>
    /// <param name="item">The Modelitem item to move</param>
    /// <param name="parentGroup">The parent group of the model item</param>
    private void MoveModelItem( int direction, ModelItem item, Group parentGroup, bool isMergedModelItem )
    {
      // The clamp changes only negative values, so direction must be -1 or 1 for the neighbour
      // lookup. The item copies the neighbour's level slots up to the parent's level, which puts
      // it in the neighbour's group. Example: leaf at 5, first of G2, moving up copies the levels
      // of leaf 4 in G1 and lands at the end of G1. A neighbour with null Content is a placeholder
      // and is removed. For a merged move, its deeper merged items are removed too.
      direction = direction > 0 ? Math.Max( direction, 1 ) : Math.Max( direction, -1 );

      if( parentGroup != null )
      {
        // Moving a model item
        var targetItem = m_leafModelItems[ item.GetIndex() + direction ];

        this.CopyModelItemsLevels( targetItem, item, parentGroup.Level );

        if( targetItem.Content == null )
        {
          //target item is an empty item, we "move" the item with his indexes, so the group is move up or down relatively to the targetItem.
          if( isMergedModelItem )
          {
            for( int i = parentGroup.Level + 1; i < m_mergedModelItemsList.Count; i++ )
            {
              var mergedModelItem = GetItemLevelProperty( targetItem, i ) as MergedColumnEditorControl.ModelItem;
              this.RemoveModelItemFromList( m_mergedModelItemsList[ i ], mergedModelItem );
            }

            this.RemoveModelItemFromList( m_leafModelItems, targetItem );
          }
          else
          {
            this.RemoveModelItemFromList( m_leafModelItems, targetItem );
          }
        }

        // ResetItem makes the view regroup the item under its new level values.
        m_dataGridCollectionView.ResetItem( item );
      }
    }

    /// <summary>
    /// Level of the list that holds the item, or -1 when no level list contains it.
    /// </summary>
    private int GetGroupModelItemLevel( MergedColumnEditorControl.ModelItem mergedModelItem )
    {
      int level = 0;
      foreach( var mergedColumnModelItem in m_mergedModelItemsList )
      {
        if( mergedColumnModelItem.Contains( mergedModelItem ) )
          return level;

        level++;
      }
      return -1;
    }

    private bool IsItemGroupSelected( object item )
    {
      var group = this.GetItemGroup( item );
      return ( group != null ) && ( group.SelectionState == GroupSelectionState.Selected );
    }

    /// <summary>
    /// Remove a model item from its list and put the last index of the list for the item that followed.
    /// </summary>
    /// <param name="col"></param>
    /// <param name="modelItemToRemove"></param>
    private void RemoveModelItemFromList( ObservableCollection<MergedColumnEditorControl.ModelItem> col, MergedColumnEditorControl.ModelItem modelItemToRemove )
    {
      // The item must be in the list, since RemoveAt rejects the -1 that IndexOf gives for a
      // missing item. Example: removing position 2 of 5 makes the item now at 2 renumber the tail.
      int index = col.IndexOf( modelItemToRemove );
      col.RemoveAt( index );

      if( index < col.Count )
      {
        //Rearrange following indexes 
        col[ index ].ResetIndex();
      }
    }

    /// <summary>
    /// Saves the current title for cancel, switches the item to edit mode and focuses its TextBox
    /// if one exists. It then watches focus and keys to know when the edit ends.
    /// </summary>
    private void StartListBoxItemRename( ListBoxItem listBoxItem )
    {
      if( listBoxItem != null )
      {
        var modelItem = listBoxItem.Content as MergedColumnEditorControl.ModelItem;
        if( modelItem != null )
        {
          m_contentBeforeEditionFromListBox = modelItem.Content;
          modelItem.IsEditing = true;

          //Focus the TextBox
          var textBox = listBoxItem.FindChild<TextBox>();
          if( textBox != null )
          {
            textBox.Focus();
          }

          listBoxItem.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler( this.ListBoxItem_IsKeyboardFocusWithinChanged );
          listBoxItem.KeyDown += new KeyEventHandler( this.ListBoxItem_KeyDown );
        }
      }
    }

    /// <summary>
    /// Only leaves edit mode. The title typed so far stays.
    /// </summary>
    private void EndListBoxItemRename( ListBoxItem listBoxItem )
    {
      if( listBoxItem != null )
      {
        var modelItem = listBoxItem.Content as MergedColumnEditorControl.ModelItem;
        if( modelItem != null )
        {
          modelItem.IsEditing = false;
        }
      }
    }

    /// <summary>
    /// List box renames need a selection and CanRenameMergedColumns, and the combo box must not be
    /// on its last entry.
    /// </summary>
    private bool CanRenameColumnsFromListBox()
    {
      //Do not rename the group.
      if( this.CanRenameMergedColumns && m_listBox != null && m_listBox.SelectedItem != null && m_comboBox != null && m_comboBox.SelectedIndex < m_comboBox.Items.Count - 1 )
      {
        return true;
      }
      return false;
    }

    private void ForceGroupSort()
    {
      m_dataGridCollectionView.ResortGroups();
    }

    /// <summary>
    /// Only a MultiBinding on ItemsSource is refreshed. Without one this does nothing.
    /// </summary>
    private void RefreshListBoxSource()
    {
      var multiBindingExpression = BindingOperations.GetMultiBindingExpression( m_listBox, ItemsControl.ItemsSourceProperty );
      if( multiBindingExpression != null )
      {
        multiBindingExpression.UpdateTarget();
      }
    }

    /// <summary>
    /// Update the added, removed or moved columns by the user through the MergeColumnEditor
    /// </summary>
    private void UpdateAddedRemovedMergedColumns()
    {
      // For each level, compares the editor's merged columns with the header's chooser columns.
      // Example: header A, B and editor A, C removes B and adds C. Placeholder and orphan merged
      // items have no Column and are left out.
      var dataGridContext = DataGridControl.GetDataGridContext( this );
      if( dataGridContext == null )
        return;

      for( int i = 0; i < dataGridContext.MergedHeaders.Count; i++ )
      {
        var columnsFromColumnEditor = m_mergedModelItemsList[ i ].Select( x => x.Column ).Where( x => x != null );
        var listForRemoval = dataGridContext.MergedHeaders[ i ].ColumnChooserMergedColumns.Cast<ColumnBase>().Except( columnsFromColumnEditor ).ToList();
        foreach( var item in listForRemoval )
        {
          dataGridContext.MergedHeaders[ i ].MergedColumns.Remove( item );
        }

        var listForAddition = columnsFromColumnEditor.Except( dataGridContext.MergedHeaders[ i ].ColumnChooserMergedColumns.Cast<ColumnBase>() ).ToList();
        foreach( var item in listForAddition )
        {
          dataGridContext.MergedHeaders[ i ].MergedColumns.Add( item );
        }
      }
    }

    /// <summary>
    /// Copy modelItems levels until maximum level is reched.
    /// </summary>
    /// <param name="sourceModelItem"></param>
    /// <param name="destinationModelItem"></param>
    /// <param name="maxLevel">maximum reached level</param>
    private void CopyModelItemsLevels( MergedColumnEditorControl.ModelItem sourceModelItem, MergedColumnEditorControl.ModelItem destinationModelItem, int maxLevel )
    {
      // Levels where the source is null are skipped, so the destination keeps its own value there.
      for( int level = 0; level <= maxLevel; level++ )
      {
        var levelValue = GetItemLevelProperty( sourceModelItem, level );
        if( levelValue != null )
        {
          var propertyInfo = destinationModelItem.GetType().GetProperty( "Level" + level );
          if( propertyInfo != null )
          {
            propertyInfo.SetValue( destinationModelItem, levelValue, null );
          }
        }
      }
    }

    /// <summary>
    /// Only get the indexes for the first time when moving the mergedModelItems. Use the first or last model item of the destination group to determine the indexes of the other groups upper level.
    /// </summary>
    /// <param name="topGroup">The group in which we get the modelItem.</param>
    /// <param name="direction">1 for down and -1 for up</param>
    /// <returns>The ModelItem indexes of each level int the destination group.</returns>
    private List<int> GetDestinationModelItemsIndexes( Group topGroup, int direction )
    {
      // The list is indexed by level: -1 for every level above topGroup, topGroup's own index,
      // then the index of its first (up) or last (down) child group at each deeper level, and
      // finally a leaf index. Example: 3 levels, topGroup at level 1 with index 4, moving down
      // gives -1, 4, the last child's level 2 index, and the last leaf's index.
      var indexList = new List<int>();
      for( int i = 0; i < topGroup.Level; i++ )
      {
        indexList.Add( -1 );
      }

      indexList.Add( m_mergedModelItemsList[ topGroup.Level ].IndexOf( topGroup.Value as MergedColumnEditorControl.ModelItem ) );

      object groupItem = direction < 0 ? topGroup.GetItems().FirstOrDefault() : topGroup.GetItems().LastOrDefault();

      while( groupItem != null )
      {
        if( groupItem is CollectionViewGroup )
        {
          var group = m_dataGrid.GetGroupFromCollectionViewGroup( groupItem as CollectionViewGroup );
          if( group != null )
          {
            indexList.Add( m_mergedModelItemsList[ group.Level ].IndexOf( group.Value as MergedColumnEditorControl.ModelItem ) );
          }
          groupItem = direction < 0 ? group.GetItems().FirstOrDefault() : group.GetItems().LastOrDefault();
        }
        else if( groupItem is MergedColumnEditorControl.ModelItem )
        {
          indexList.Add( m_leafModelItems.IndexOf( groupItem as MergedColumnEditorControl.ModelItem ) );
          groupItem = null;
        }
      }
      return indexList;
    }

    /// <summary>
    /// Looks up whichever merged item now occupies newIndex at that level. newIndex must be within
    /// the level list.
    /// </summary>
    private Group GetDestinationGroup( MergedColumnEditorControl.ModelItem mergedModelItem, int mergedModelItemLevel, int newIndex )
    {
      if( mergedModelItemLevel < m_mergedModelItemsList.Count )
      {
        var destinationModelItem = m_mergedModelItemsList[ mergedModelItemLevel ][ newIndex ];
        if( destinationModelItem != null )
        {
          return GetGroupFromMergedModelItem( destinationModelItem, mergedModelItemLevel );
        }
      }
      return null;
    }

    /// <summary>
    /// Iterates a copy of the group's items. Each child group's merged item goes to the destination
    /// index for its level, and each leaf goes to the destination leaf index. Example: leaves a, b
    /// from above index 7 both moved to 7 end as a at 6 and b at 7, keeping their order.
    /// </summary>
    private void SetGroupModelItemIndexes( Group group, List<int> destIndexes )
    {
      if( group.GetItems().Count > 0 )
      {
        foreach( var item in group.GetItems().ToList() )
        {
          if( item is CollectionViewGroup )
          {
            var subGroup = m_dataGrid.GetGroupFromCollectionViewGroup( item as CollectionViewGroup );
            if( subGroup != null )
            {
              var mergedModelItem = subGroup.Value as MergedColumnEditorControl.ModelItem;
              if( mergedModelItem != null )
              {
                mergedModelItem.SetIndex( destIndexes[ subGroup.Level ] );
              }

              this.SetGroupModelItemIndexes( subGroup, destIndexes );
            }
          }
          else if( item is MergedColumnEditorControl.ModelItem )
          {
            ( ( MergedColumnEditorControl.ModelItem )item ).SetIndex( destIndexes.Last() );
          }
        }
      }
    }

    /// <summary>
    /// The destination group is taken before the item moves, because afterwards newIndex holds the
    /// moved item itself. The selected group's descendants then take the indexes of the
    /// destination's first or last branch, so the whole group lands beside it.
    /// </summary>
    private void SetMergedModelItemIndex( MergedColumnEditorControl.ModelItem mergedModelItem, int mergedModelItemLevel, int newIndex, int direction )
    {
      // * * * * ModelItem indexes are reorganized in multiple steps * * *  
      //
      //0- Define if we want to move to the top or on the bottom of hte destinationGroup.
      //1- Get the destination group with its find index.         
      //2- Set the selectedModelItem's index to the destination group last index. (set whether a model item or a merged model item)  
      //3- Get selections topGroup collection view groups until leaves are reached.  **For each group** 
      //4- Get index from **ModelItem** associated with each **group** (this is the model item responsible for the group), for each level where there is a group.
      //5- Set the new indexes in the selection's topGroup groups and model items with the previously find indexes. 

      //0- Define if we specified we want to move down or up. This will determine whether the model items index from the destination group will be the first or the last items of the respective destination groups and subgroups, for each level.
      //1- Get the destination group.
      var destinationGroup = this.GetDestinationGroup( mergedModelItem, mergedModelItemLevel, newIndex );

      //2- Set the selectedModelItems index.
      mergedModelItem.SetIndex( newIndex );

      //3- Get them through the topgroup grou  and subgroups until leaves are reached.
      var selectedGroup = this.GetGroupFromMergedModelItem( mergedModelItem, mergedModelItemLevel );
      // If no leaf refers to the moved merged item, only its own index changes.
      if( selectedGroup != null )
      {
        //4- Get model item indexes in destination group.
        var destinationIndexes = this.GetDestinationModelItemsIndexes( destinationGroup, direction );

        //5- Set the indexes in the selected group and the model items for this group.
        this.SetGroupModelItemIndexes( selectedGroup, destinationIndexes );
      }
    }

    /// <summary>
    /// Links the item to the orphan of each level from maxLevel down to 0. A level without an
    /// orphan gets one appended at its end, with a Line as Content. ResetItem regroups the item.
    /// </summary>
    private void AddToOrphanMergedModelItems( MergedColumnEditorControl.ModelItem item, int maxLevel )
    {
      for( int i = maxLevel; i >= 0; i-- )
      {
        var orphanMergedModelItem = m_mergedModelItemsList[ i ].FirstOrDefault( x => x.IsOrphanGroup() );
        if( orphanMergedModelItem == null )
        {
          orphanMergedModelItem = MergedColumnEditorControl.ModelItem.Add( m_mergedModelItemsList[ i ], null, true );
          orphanMergedModelItem.Content = this.CreateOrphanLine();
        }
        item.SetLevel( i, orphanMergedModelItem );
      }

      m_dataGridCollectionView.ResetItem( item );
    }

    /// <summary>
    /// The line takes the Foreground at the moment it is created, so a later Foreground change does
    /// not reach existing orphan rows.
    /// </summary>
    private Line CreateOrphanLine()
    {
      return new Line()
      {
        X2 = 500,
        StrokeThickness = 2,
        Stroke = this.Foreground,
        VerticalAlignment = System.Windows.VerticalAlignment.Center
      };
    }

    /// <summary>
    /// For each level below the selected one, creates a merged child named after its parent with
    /// ".1" added, so the chain reads NewMergedColumn3.1, then NewMergedColumn3.1.1. Each child is
    /// placed next to the last child group of the current group, or at the first for an orphan
    /// group.
    /// </summary>
    private void AddNewMergedModelItemChildren( MergedColumnEditorControl.ModelItem newModelItem, MergedColumnEditorControl.ModelItem parentMergedModelItem, Group selectedGroup, string newMergedColumnString )
    {
      if( ( newModelItem == null ) || ( selectedGroup == null ) )
        return;

      var tempgroup = selectedGroup;
      for( int i = selectedGroup.Level + 1; i < m_mergedModelItemsList.Count; i++ )
      {

        var propertyInfo = newModelItem.GetType().GetProperty( "Level" + i );

        if( propertyInfo != null )
        {
          newMergedColumnString += ".1";

          var mergedColumn = new MergedColumn() { FieldName = newMergedColumnString, Title = newMergedColumnString };
          mergedColumn.ParentMergedColumn = parentMergedModelItem.Column as MergedColumn;

          var groupConfiguration = selectedGroup.DataGridContext.DataGridControl.GetGroupFromCollectionViewGroup( this.IsAddingOnOrphanGroup( selectedGroup ) ? ( tempgroup.GetItems().First() as CollectionViewGroup ) : ( tempgroup.GetItems().Last() as CollectionViewGroup ) );
          int index = this.IsAddingOnOrphanGroup( selectedGroup ) ? m_mergedModelItemsList[ i ].IndexOf( groupConfiguration.Value as MergedColumnEditorControl.ModelItem ) : m_mergedModelItemsList[ i ].IndexOf( groupConfiguration.Value as MergedColumnEditorControl.ModelItem ) + 1;
          var newMergedModelItem = MergedColumnEditorControl.ModelItem.Insert( m_mergedModelItemsList[ i ], mergedColumn, index, true );
          propertyInfo.SetValue( newModelItem, newMergedModelItem, null );

          parentMergedModelItem = newMergedModelItem;
          tempgroup = groupConfiguration;
        }
      }
    }

    /// <summary>
    /// Hit-tests the list box and walks visual parents until it finds a ListBoxItem or reaches the
    /// list box, which gives null.
    /// </summary>
    private static ListBoxItem GetContainerUnderMouse( ListBox listBox, Func<IInputElement, Point> getPosition )
    {
      if( listBox == null || getPosition == null )
        return null;

      var mousePosition = getPosition( listBox );
      var element = listBox.InputHitTest( mousePosition ) as UIElement;
      if( element == null )
        return null;

      if( element is ListBoxItem )
        return ( ListBoxItem )element;

      while( element != listBox )
      {
        element = VisualTreeHelper.GetParent( element ) as UIElement;
        if( element is ListBoxItem )
          return ( ListBoxItem )element;
      }

      return null;
    }

    /// <summary>
    /// Placeholders for source groups that would become empty are added before any level changes,
    /// while the source groups can still be found. Each dropped item then copies the target's level
    /// slots and moves to the target's starting index, and the last dropped row is focused after
    /// refresh.
    /// </summary>
    private void DropItemsOnLeafItem( System.Collections.IList selectedItems, ModelItem dropTargetModelItem )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      if( dropTargetModelItem == null )
        throw new ArgumentNullException( "dropTargetModelItem" );

      this.AddEmptyModelItemForEmptyGroups( selectedItems, dropTargetModelItem, -1 );

      int index = dropTargetModelItem.GetIndex();

      foreach( ModelItem item in selectedItems )
      {
        for( int i = 0; i < m_mergedModelItemsList.Count; i++ )
        {
          var levelValue = GetItemLevelProperty( dropTargetModelItem, i );
          item.SetLevel( i, levelValue );
        }

        item.SetIndex( index );
      }

      this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, new Action( () =>
        {
          var modelItemRow = m_dataGrid.DataGridContext.GetContainerFromItem( selectedItems.Cast<object>().LastOrDefault() ) as MergedColumnEditorDataRow;
          if( modelItemRow != null )
          {
            modelItemRow.SetCellFocus();
          }
        } ) );
    }

    /// <summary>
    /// For each list box merged item, all leaves under it take the target's ancestors above the
    /// target level, read from the target's first leaf. The merged item itself moves to the
    /// target's index at the combo box level. OnDragMove refuses targets of another level.
    /// </summary>
    private void DropListBoxItemsOnGroup( System.Collections.IList selectedItems, Group dropTargetGroup )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      if( dropTargetGroup == null )
        throw new ArgumentNullException( "dropTargetGroup" );

      if( m_comboBox == null )
        return;

      var dropTargetModelItem = dropTargetGroup.Value as MergedColumnEditorControl.ModelItem;
      if( dropTargetModelItem != null )
      {
        if( dropTargetModelItem.IsOrphanGroup() )
        {
          return;
        }

        this.AddEmptyMergedModelItemForEmptyGroups( selectedItems, dropTargetGroup, true, -1 );

        int index = dropTargetModelItem.GetIndex();
        foreach( ModelItem item in selectedItems )
        {
          var group = this.GetGroupFromMergedModelItem( item, m_comboBox.SelectedIndex );
          if( group != null )
          {
            //we have to find the groups from leaf
            var groupsLeaves = group.GetLeafItems();
            foreach( MergedColumnEditorControl.ModelItem leafItem in groupsLeaves )
            {
              for( int i = dropTargetGroup.Level - 1; i >= 0; i-- )
              {
                var parent = GetItemLevelProperty( dropTargetGroup.GetLeafItems().First() as MergedColumnEditorControl.ModelItem, i );
                leafItem.SetLevel( i, parent );
              }
            }

            this.SetMergedModelItemIndex( item, m_comboBox.SelectedIndex, index, 1 );
          }
        }
      }
    }

    /// <summary>
    /// Grid version of the group drop. Each selected leaf takes the target's ancestors above the
    /// target level, and each distinct selected merged group moves once to the target's index.
    /// </summary>
    private void DropDatagridItemsOnGroup( IEnumerable<MergedColumnEditorControl.ModelItem> selectedItems, Group dropTargetGroup )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      if( dropTargetGroup == null )
        throw new ArgumentNullException( "dropTargetGroup" );

      var parentMergedModelItemsList = new List<MergedColumnEditorControl.ModelItem>();
      var dropTargetModelItem = dropTargetGroup.Value as MergedColumnEditorControl.ModelItem;
      if( dropTargetModelItem != null )
      {
        var selectedItemsList = selectedItems.ToList();
        if( dropTargetModelItem.IsOrphanGroup() )
        {
          return;
        }

        this.AddEmptyMergedModelItemForEmptyGroups( selectedItemsList, dropTargetGroup, false, -1 );

        int index = dropTargetModelItem.GetIndex();

        foreach( ModelItem item in selectedItemsList )
        {
          var group = this.GetTopSelectedGroupFromItem( item );
          if( group != null )
          {
            var selectedModelItem = group.Value as MergedColumnEditorControl.ModelItem;
            if( selectedModelItem != null )
            {
              for( int i = dropTargetGroup.Level - 1; i >= 0; i-- )
              {
                var parent = GetItemLevelProperty( dropTargetGroup.GetLeafItems().First() as MergedColumnEditorControl.ModelItem, i );
                item.SetLevel( i, parent );
              }

              if( !parentMergedModelItemsList.Contains( selectedModelItem ) )
              {
                parentMergedModelItemsList.Add( selectedModelItem );
                this.SetMergedModelItemIndex( selectedModelItem, group.Level, index, 1 );
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Before items leave, finds each non-orphan source group other than the target's whose items
    /// are all being moved. Each such group gets a placeholder leaf so that it does not disappear.
    /// Example: a group holding a and b with both dragged gets a placeholder.
    /// </summary>
    private void AddEmptyModelItemForEmptyGroups( IList selectedItems, MergedColumnEditorControl.ModelItem dropTargetModelItem, int direction )
    {
      var originalItemGroupsList = new List<Group>();
      foreach( ModelItem item in selectedItems )
      {
        var group = this.GetItemGroup( item );
        if( group != null && !( ( MergedColumnEditorControl.ModelItem )group.Value ).IsOrphanGroup() && !originalItemGroupsList.Contains( group ) )
        {
          originalItemGroupsList.Add( group );
        }
      }

      if( originalItemGroupsList.Count > 0 )
      {
        foreach( var originalItemGroup in originalItemGroupsList )
        {
          if( !originalItemGroup.Equals( this.GetItemGroup( dropTargetModelItem ) ) )
          {
            bool isEmptyOfSelectedItem = originalItemGroup.GetItems().All( x => selectedItems.Contains( x ) );
            if( isEmptyOfSelectedItem )
            {
              this.AddEmptyModelItem( originalItemGroup, direction );
            }
          }
        }
      }
    }

    /// <summary>
    /// The same rule one level up. A parent group whose child groups are all being moved, and which
    /// is not the target's parent, gets a new empty merged item through AddColumns, once per
    /// parent. For direction below zero the groups are processed in reverse order.
    /// </summary>
    private void AddEmptyMergedModelItemForEmptyGroups( IList selectedItems, Group dropTargetGroup, bool isFromListBox, int direction )
    {
      var originalItemGroupsList = new List<Group>();
      foreach( ModelItem item in selectedItems )
      {
        var group = isFromListBox
          ? this.GetGroupFromMergedModelItem( item, m_comboBox.SelectedIndex )
          : this.GetTopSelectedGroupFromItem( item );

        if( group != null && !( ( MergedColumnEditorControl.ModelItem )group.Value ).IsOrphanGroup() && !originalItemGroupsList.Contains( group ) )
        {
          originalItemGroupsList.Add( group );
        }
      }

      if( originalItemGroupsList.Count > 0 )
      {
        var addedGroupsList = new List<Group>();
        var dropTargetParentGroup = dropTargetGroup != null && dropTargetGroup.ParentGroups.Count > 0 ? dropTargetGroup.ParentGroups.Last() : null;
        if( direction < 0 )
        {
          originalItemGroupsList.Reverse();
        }

        foreach( var originalItemGroup in originalItemGroupsList )
        {
          var parentOriginalItemGroup = originalItemGroup.ParentGroups.Count > 0 ? originalItemGroup.ParentGroups.Last() : null;
          if( parentOriginalItemGroup != null && !parentOriginalItemGroup.Equals( dropTargetParentGroup ) && !addedGroupsList.Contains( parentOriginalItemGroup ) )
          {
            bool isEmptyOfSelectedItem = parentOriginalItemGroup.GetItems().All( x => originalItemGroupsList.Contains( m_dataGrid.GetGroupFromCollectionViewGroup( x as CollectionViewGroup ) ) );
            if( isEmptyOfSelectedItem )
            {
              MergedColumnEditorControl.ModelItem newMergedModelItem = null;
              this.AddColumns( originalItemGroup.GetLeafItems().Cast<MergedColumnEditorControl.ModelItem>(), originalItemGroup, direction, out newMergedModelItem );
              addedGroupsList.Add( parentOriginalItemGroup );
            }
          }
        }
      }
    }

    /// <summary>
    /// Puts the hidden placeholder after the group's last item when moving up, or at its first item
    /// when moving down. Its level slots are filled from the group and its ancestors up to the
    /// root.
    /// </summary>
    private void AddEmptyModelItem( Group group, int direction )
    {
      if( group == null )
        return;

      int index = direction < 0
        ? m_leafModelItems.IndexOf( ( group.GetItems().Last() as MergedColumnEditorControl.ModelItem ) ) + 1
        : m_leafModelItems.IndexOf( ( group.GetItems().First() as MergedColumnEditorControl.ModelItem ) );

      var newModelItem = MergedColumnEditorControl.ModelItem.Insert( m_leafModelItems, null, index, false );
      newModelItem.IsVisible = false;

      var tempGroup = group;
      for( int i = group.Level; i >= 0; i-- )
      {
        var propertyInfo = newModelItem.GetType().GetProperty( "Level" + i );
        if( propertyInfo != null )
        {
          propertyInfo.SetValue( newModelItem, tempGroup.Value, null );
        }

        tempGroup = tempGroup.ParentGroups.Count > 0 ? tempGroup.ParentGroups.Last() : null;
        if( tempGroup == null )
        {
          return;
        }
      }
    }

    /// <summary>
    /// Uses the application-wide Mouse.OverrideCursor. IsRestrictedDropIconActive reads the same
    /// value, so any override cursor counts as a restricted drop.
    /// </summary>
    private void SetRestrictedDropIcon( bool isVisible )
    {
      Mouse.OverrideCursor = isVisible ? Cursors.No : null;
    }

    private bool IsRestrictedDropIconActive()
    {
      return ( Mouse.OverrideCursor != null );
    }

    private bool IsAddingOnOrphanGroup( Group group )
    {
      if( group == null )
        return false;

      if( group.Value == null )
        return false;

      var groupMergedModelItem = group.Value as MergedColumnEditorControl.ModelItem;
      if( groupMergedModelItem == null )
        return false;

      // An orphan group counts only if its item is in the level list that matches the group's
      // level.
      if( groupMergedModelItem.IsOrphanGroup() && m_mergedModelItemsList[ group.Level ].Contains( groupMergedModelItem ) )
      {
        return true;
      }
      return false;
    }

    private MessageBoxResult ShowRemovePopup()
    {
      // The dialog defaults to No, so pressing Enter does not remove anything.
      return MessageBox.Show( this.RemoveMergedColumnsPopupText, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No );
    }

    /// <summary>
    /// Gives 0 when the control is not inside a grid context.
    /// </summary>
    private int GetFixedColumnCount()
    {
      var dataGridContext = DataGridControl.GetDataGridContext( this );

      if( dataGridContext == null )
        return 0;

      return dataGridContext.ColumnManager.GetFixedColumnCount();
    }

    /// <summary>
    /// Only leaves with a Column write their visibility. Merged items' visibility reaches the grid
    /// only through their leaves' bound values.
    /// </summary>
    private void SetFinalVisibility()
    {
      for( int i = 0; i < m_leafModelItems.Count; i++ )
      {
        var modelItem = m_leafModelItems[ i ];

        if( modelItem.Column != null )
          modelItem.Column.Visible = modelItem.IsVisible;
      }
    }

    private void SetFinalVisiblePosition()
    {
      var dataGridContext = DataGridControl.GetDataGridContext( this );
      if( dataGridContext == null )
        return;

      // Starts at the top-level groups with no parent column. Position writing then follows the
      // view's group order.
      this.SetFinalVisiblePositionForGroup( dataGridContext, m_dataGridCollectionView.Groups, null );
    }

    /// <summary>
    /// Each group's merged column is renamed if its Content changed. It is placed under the parent
    /// column if it is first, otherwise after the previous sibling, and its children are then
    /// placed under it. Example: groups A with B and C give A under nothing, B under A, C after B.
    /// Without groups, the leaves are placed in list order.
    /// </summary>
    private void SetFinalVisiblePositionForGroup( DataGridContext dataGridContext, ReadOnlyObservableCollection<object> groups, ColumnBase parentColumn )
    {
      ColumnBase previousColumn = null;
      if( groups != null )
      {
        foreach( var group in groups )
        {
          var groupCollectionViewGroup = group as DataGridCollectionViewGroup;
          if( groupCollectionViewGroup != null )
          {
            var modelItem = groupCollectionViewGroup.Name as MergedColumnEditorControl.ModelItem;
            if( modelItem != null && modelItem.Column != null )
            {
              //Rename column
              if( !modelItem.Column.Title.Equals( modelItem.Content ) )
              {
                modelItem.Column.Title = modelItem.Content;
              }

              this.SetColumnPosition( dataGridContext, modelItem, parentColumn, ref previousColumn );
            }

            // Empty groups are not recursed into, so a group with no items places nothing beneath
            // it.
            if( groupCollectionViewGroup.ItemCount > 0 )
            {
              this.SetFinalVisiblePositionForGroup( dataGridContext, groupCollectionViewGroup.Items, ( modelItem != null ) ? modelItem.Column : null );
            }
          }
          else
          {
            this.SetColumnPosition( dataGridContext, group, parentColumn, ref previousColumn );
          }
        }
      }
      else
      {
        foreach( var item in m_leafModelItems )
        {
          this.SetColumnPosition( dataGridContext, item, parentColumn, ref previousColumn );
        }
      }
    }

    private void SetFinalFixedColumnCount( int fixedColumnCount )
    {
      var dataGridContext = DataGridControl.GetDataGridContext( this );

      if( dataGridContext == null )
        return;

      dataGridContext.ColumnManager.SetFixedColumnCount( fixedColumnCount );
    }

    /// <summary>
    /// The first column in a sibling run is placed under the parent. Each later column is placed
    /// after the previous one, which is passed by reference and shared across the run.
    /// </summary>
    private void SetColumnPosition( DataGridContext dataGridContext, object item, ColumnBase parentColumn, ref ColumnBase previousColumn )
    {
      var modelItem = item as MergedColumnEditorControl.ModelItem;
      if( modelItem != null && modelItem.Column != null )
      {
        if( previousColumn == null )
        {
          dataGridContext.MoveColumnUnder( modelItem.Column, parentColumn );
        }
        else
        {
          dataGridContext.MoveColumnAfter( modelItem.Column, previousColumn );
        }

        previousColumn = modelItem.Column;
      }
    }

    /// <summary>
    /// Defers the real grid's column updates when a context exists. Otherwise it returns a no-op
    /// disposable, so the using block still works.
    /// </summary>
    private IDisposable DeferColumnsUpdate()
    {
      var dataGridContext = DataGridControl.GetDataGridContext( this );
      if( dataGridContext != null )
        return dataGridContext.DeferColumnsUpdate();

      return new MergedColumnEditorControl.EmptyDisposable();
    }

    /// <summary>
    /// Wraps the collection view's refresh deferral. The view regroups once, when the returned
    /// object is disposed.
    /// </summary>
    private IDisposable DeferRefresh()
    {
      var result = new MergedColumnEditorControl.DeferRefreshDisposable();
      result.Add( m_dataGridCollectionView.DeferRefresh() );
      return result;
    }
  }
}
