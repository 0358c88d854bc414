/*
 * Edits the column hierarchy of the surrounding data grid context in a private model. A tree of
 * MergedColumnEditorDataItem nodes is built from the context's merged header levels and
 * column-chooser columns. It is flattened depth first into a DataItemList and shown through a
 * DataGridCollectionView, with one grid column per level plus a Content column. Commands, drag and
 * drop and list box renaming change only the tree, mark a ChangeSet and call Update to refresh the
 * flat list. OnApplyChanges copies order, membership, visibility and titles into the context's
 * column manager and calls Close; OnCancelChanges only calls Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Utils;
using Xceed.Utils.Collections;
using Xceed.Utils.Wpf;
using Xceed.Utils.Wpf.DragDrop;
using Xceed.Wpf.DataGrid.Markup;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Each template part is looked up by name in OnApplyTemplate with an as-cast, so a missing or
  /// mistyped part is stored as null and the methods that use the parts test for that.
  /// </summary>
  [TemplatePart(Name = "PART_MergedColumns", Type = typeof(MergedColumnEditorDataGridControl))]
  [TemplatePart(Name = "PART_ComboBox", Type = typeof(ComboBox))]
  [TemplatePart(Name = "PART_ListBox", Type = typeof(ListBox))]
  public sealed class MergedColumnEditorControl : MergedColumnEditorControlBase
  {
    #region Commands

    /// <summary>
    /// Routed commands handled by the command bindings on this control. Most grid-side commands
    /// take their targets from the command parameter (an item or a collection of items), while
    /// removal reads the grid's own selection. The FromListBox variants act on items passed from
    /// the list box or on its current selection.
    /// </summary>
    public static readonly RoutedCommand ShowHideColumn;
    public static readonly RoutedCommand AddColumn;
    public static readonly RoutedCommand RemoveColumn;
    public static readonly RoutedCommand RenameColumn;
    public static readonly RoutedCommand MoveColumnUp;
    public static readonly RoutedCommand MoveColumnDown;
    public static readonly RoutedCommand ShowHideColumnFromListBox;
    public static readonly RoutedCommand RemoveColumnFromListBox;
    public static readonly RoutedCommand AddColumnFromListBox;
    public static readonly RoutedCommand RenameColumnFromListBox;
    public static readonly RoutedCommand CancelEditFromListBox;
    public static readonly RoutedCommand ApplyChanges;
    public static readonly RoutedCommand CancelChanges;

    #endregion

    #region Static Fields

    /// <summary>
    /// Prefix for the names of merged columns made by CreateNewItem. The counter is static, so
    /// every instance shares it and it only grows: the first new column of the process is
    /// NewMergedColumn1 and the next is NewMergedColumn2, even in a different editor.
    /// </summary>
    private const string NewMergedColumn = "NewMergedColumn";
    private static int NewMergedColumnCount;

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Display properties with fixed English defaults. The tooltip and button-content properties
    /// are typed object, so any content can be set, not only text.
    /// </summary>
    public static readonly DependencyProperty AddButtonToolTipProperty =
      DependencyProperty.Register( "AddButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Add a merged column." ) );

    /// <summary>
    /// Gates command availability. When false, OnCanAddColumn and OnCanAddColumnFromListBox report
    /// CanExecute false whatever the selection. The next two switches do the same for removal and
    /// renaming, and CanRenameMergedColumns also blocks double-click renaming in the list box.
    /// </summary>
    public static readonly DependencyProperty CanAddMergedColumnsProperty =
      DependencyProperty.Register( "CanAddMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( true ) );

    public static readonly DependencyProperty CanRemoveMergedColumnsProperty =
      DependencyProperty.Register( "CanRemoveMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( true ) );

    public static readonly DependencyProperty CanRenameMergedColumnsProperty =
      DependencyProperty.Register( "CanRenameMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( true ) );

    public static readonly DependencyProperty DeleteButtonToolTipProperty =
      DependencyProperty.Register( "DeleteButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Delete the selected merged column(s)." ) );

    public static readonly DependencyProperty MoveDownButtonToolTipProperty =
      DependencyProperty.Register( "MoveDownButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Move the selected merged column(s) or column(s) down by one position." ) );

    public static readonly DependencyProperty MoveUpButtonToolTipProperty =
      DependencyProperty.Register( "MoveUpButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Move the selected merged column(s) or column(s) up by one position." ) );

    /// <summary>
    /// Message shown by ShowRemovePopup before merged columns are deleted; deletion goes ahead only
    /// on a Yes answer.
    /// </summary>
    public static readonly DependencyProperty RemoveMergedColumnsPopupTextProperty =
      DependencyProperty.Register( "RemoveMergedColumnsPopupText", typeof( string ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Are you sure you want to remove the selected MergedColumn(s)?" ) );

    public static readonly DependencyProperty RenameButtonToolTipProperty =
      DependencyProperty.Register( "RenameButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Rename the selected merged column." ) );

    public static readonly DependencyProperty SearchTextProperty =
      DependencyProperty.Register( "SearchText", typeof( string ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Search" ) );

    public static readonly DependencyProperty VisibleButtonToolTipProperty =
      DependencyProperty.Register( "VisibleButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Show or hide the selected merged column(s) or column(s)." ) );

    public static readonly DependencyProperty OkButtonContentProperty =
      DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "OK" ) );

    public static readonly DependencyProperty CancelButtonContentProperty =
      DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Cancel" ) );

    #endregion

    #region Fields

    /// <summary>
    /// The editable model. m_dataItems is the root tree, m_dataItemsList its depth-first flattening
    /// that raises collection-change events, and m_collectionView the view bound to the grid. All
    /// three are created once in the constructor and reused: a merged header change clears and
    /// refills them rather than replacing them.
    /// </summary>
    private readonly MergedColumnEditorTree m_dataItems;
    private readonly DataItemList m_dataItemsList;
    private readonly DataGridCollectionView m_collectionView;
    /// <summary>
    /// Template parts, replaced on every OnApplyTemplate; any of them may be null.
    /// </summary>
    private MergedColumnEditorDataGridControl m_dataGridControl;
    /// <summary>
    /// Non-null only while a drag is under way. It is created on the first qualifying mouse move
    /// and dropped on button release or when mouse capture is lost.
    /// </summary>
    private DragSourceManagerBase m_dragSourceManager;
    private ListBox m_listBox;
    private ComboBox m_comboBox;
    /// <summary>
    /// Set on each left-button press. It is cleared when a mouse move finds nothing draggable under
    /// the pointer, so later moves of the same press skip hit testing until the button is pressed
    /// again.
    /// </summary>
    private bool m_canDrag;

    /// <summary>
    /// While raised, OnDataGrid_SelectionChanging cancels grid selection changes; SetFocus raises
    /// it around focusing a cell.
    /// </summary>
    private readonly AutoResetFlag m_inhibitSelectionChanged = AutoResetFlagFactory.Create( false );
    /// <summary>
    /// While raised, OnDataGrid_SelectionChanged ignores events. It stays raised from the moment
    /// item flags are written back into the grid until the dispatched write-back completes, so the
    /// grid events caused by that write-back are not treated as user changes.
    /// </summary>
    private readonly AutoResetFlag m_isSynchronizingSelectedItems = AutoResetFlagFactory.Create( false );

    #endregion

    #region Constructors

    /// <summary>
    /// Creates the commands, points the default style at the TableflowView theme key and attaches
    /// keyboard gestures. F2 starts a list box rename and Escape cancels one. Delete is a gesture
    /// of both RemoveColumn and RemoveColumnFromListBox.
    /// </summary>
    static MergedColumnEditorControl()
    {
      ShowHideColumn = new RoutedCommand( "ShowHideColumn", typeof( MergedColumnEditorControl ) );
      AddColumn = new RoutedCommand( "AddColumnColumn", typeof( MergedColumnEditorControl ) );
      RemoveColumn = new RoutedCommand( "RemoveColumn", typeof( MergedColumnEditorControl ) );
      RenameColumn = new RoutedCommand( "RenameColumn", typeof( MergedColumnEditorControl ) );
      MoveColumnUp = new RoutedCommand( "MoveColumnUp", typeof( MergedColumnEditorControl ) );
      MoveColumnDown = new RoutedCommand( "MoveColumnDown", typeof( MergedColumnEditorControl ) );
      ShowHideColumnFromListBox = new RoutedCommand( "ShowHideColumnFromListBox", typeof( MergedColumnEditorControl ) );
      RemoveColumnFromListBox = new RoutedCommand( "RemoveColumnFromListBox", typeof( MergedColumnEditorControl ) );
      AddColumnFromListBox = new RoutedCommand( "AddColumnFromListBox", typeof( MergedColumnEditorControl ) );
      RenameColumnFromListBox = new RoutedCommand( "RenameColumnFromListBox", typeof( MergedColumnEditorControl ) );
      CancelEditFromListBox = new RoutedCommand( "CancelEditFromListBox", typeof( MergedColumnEditorControl ) );
      ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( MergedColumnEditorControl ) );
      CancelChanges = new RoutedCommand( "CancelChanges", typeof( MergedColumnEditorControl ) );

      DefaultStyleKeyProperty.OverrideMetadata(
        typeof( MergedColumnEditorControl ),
        new FrameworkPropertyMetadata(
          new ThemeKey( typeof( Xceed.Wpf.DataGrid.Views.TableflowView ), typeof( MergedColumnEditorControl ) ) ) );

      RenameColumnFromListBox.InputGestures.Add( new KeyGesture( Key.F2, ModifierKeys.None ) );
      CancelEditFromListBox.InputGestures.Add( new KeyGesture( Key.Escape, ModifierKeys.None ) );
      RemoveColumn.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
      RemoveColumnFromListBox.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
    }

    /// <summary>
    /// Binds every command to its Executed and CanExecute handlers on this control, so commands
    /// raised by template elements reach them as they bubble up, and then creates the empty model.
    /// The order matters: DataItemList wraps the tree and the collection view wraps the list. The
    /// DataItemList constructor already refreshes, which gives an empty list at this point.
    /// </summary>
    public MergedColumnEditorControl()
    {

      this.CommandBindings.Add( new CommandBinding(
        ShowHideColumn, this.OnShowHideColumn, this.OnCanShowHideColumn ) );
      this.CommandBindings.Add( new CommandBinding(
        AddColumn, this.OnAddColumn, this.OnCanAddColumn ) );
      this.CommandBindings.Add( new CommandBinding(
        RemoveColumn, this.OnRemoveColumn, this.OnCanRemoveColumn ) );
      this.CommandBindings.Add( new CommandBinding(
        RenameColumn, this.OnRenameColumn, this.OnCanRenameColumn ) );
      this.CommandBindings.Add( new CommandBinding(
        MoveColumnUp, this.OnMoveColumnUp, this.OnCanMoveColumnUp ) );
      this.CommandBindings.Add( new CommandBinding(
        MoveColumnDown, this.OnMoveColumnDown, this.OnCanMoveColumnDown ) );
      this.CommandBindings.Add( new CommandBinding(
        ShowHideColumnFromListBox, this.OnShowHideColumnFromListBox, this.OnCanShowHideColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding(
        RemoveColumnFromListBox, this.OnRemoveColumnFromListBox, this.OnCanRemoveColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding(
        AddColumnFromListBox, this.OnAddColumnFromListBox, this.OnCanAddColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding(
        RenameColumnFromListBox, this.OnRenameColumnFromListBox, this.OnCanRenameColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding(
        CancelEditFromListBox, this.OnCancelEditFromListBox, this.OnCanCancelEditFromListBox ) );
      this.CommandBindings.Add( new CommandBinding(
        ApplyChanges, this.OnApplyChanges, this.OnCanApplyChanges ) );
      this.CommandBindings.Add( new CommandBinding(
        CancelChanges, this.OnCancelChanges, this.OnCanCancelChanges ) );

      m_dataItems = new MergedColumnEditorTree();
      m_dataItemsList = new DataItemList( m_dataItems );
      m_collectionView = new DataGridCollectionView(
        m_dataItemsList, typeof( MergedColumnEditorDataItem ), false, false );
    }

    #endregion

    #region Properties

    #region AddButtonToolTip Property

    public object AddButtonToolTip
    {
      get
      {
        return this.GetValue( AddButtonToolTipProperty );
      }
      set
      {
        this.SetValue( AddButtonToolTipProperty, value );
      }
    }

    #endregion

    #region CanAddMergedColumns Property

    public bool CanAddMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( CanAddMergedColumnsProperty );
      }
      set
      {
        this.SetValue( CanAddMergedColumnsProperty, value );
      }
    }

    #endregion

    #region CanRemoveMergedColumns Property

    public bool CanRemoveMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( CanRemoveMergedColumnsProperty );
      }
      set
      {
        this.SetValue( CanRemoveMergedColumnsProperty, value );
      }
    }

    #endregion

    #region CanRenameMergedColumns Property

    public bool CanRenameMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( CanRenameMergedColumnsProperty );
      }
      set
      {
        this.SetValue( CanRenameMergedColumnsProperty, value );
      }
    }

    #endregion

    #region DeleteButtonToolTip Property

    public object DeleteButtonToolTip
    {
      get
      {
        return this.GetValue( DeleteButtonToolTipProperty );
      }
      set
      {
        this.SetValue( DeleteButtonToolTipProperty, value );
      }
    }

    #endregion

    #region MoveDownButtonToolTip Property

    public object MoveDownButtonToolTip
    {
      get
      {
        return this.GetValue( MoveDownButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MoveDownButtonToolTipProperty, value );
      }
    }

    #endregion

    #region MoveUpButtonToolTip Property

    public object MoveUpButtonToolTip
    {
      get
      {
        return this.GetValue( MoveUpButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MoveUpButtonToolTipProperty, value );
      }
    }

    #endregion

    #region RemoveColumnsPopupText Property

    public string RemoveMergedColumnsPopupText
    {
      get
      {
        return ( string )this.GetValue( RemoveMergedColumnsPopupTextProperty );
      }
      set
      {
        this.SetValue( RemoveMergedColumnsPopupTextProperty, value );
      }
    }

    #endregion

    #region RenameButtonToolTip Property

    public object RenameButtonToolTip
    {
      get
      {
        return this.GetValue( RenameButtonToolTipProperty );
      }
      set
      {
        this.SetValue( RenameButtonToolTipProperty, value );
      }
    }

    #endregion

    #region SearchText Property

    public string SearchText
    {
      get
      {
        return ( string )this.GetValue( SearchTextProperty );
      }
      set
      {
        this.SetValue( SearchTextProperty, value );
      }
    }

    #endregion

    #region VisibleButtonToolTip Property

    public object VisibleButtonToolTip
    {
      get
      {
        return this.GetValue( VisibleButtonToolTipProperty );
      }
      set
      {
        this.SetValue( VisibleButtonToolTipProperty, value );
      }
    }

    #endregion

    #region OkButtonContent Property

    public object OkButtonContent
    {
      get
      {
        return this.GetValue( OkButtonContentProperty );
      }
      set
      {
        this.SetValue( OkButtonContentProperty, value );
      }
    }

    #endregion

    #region CancelButtonContent Property

    public object CancelButtonContent
    {
      get
      {
        return this.GetValue( CancelButtonContentProperty );
      }
      set
      {
        this.SetValue( CancelButtonContentProperty, value );
      }
    }

    #endregion

    #endregion

    #region Methods

    #region 基类重写

    /// <summary>
    /// Swaps template parts. Handlers are removed from the old grid and list box, and the old parts
    /// are cleared (columns and ItemsSource for the grid, ItemsSource for the combo box) before the
    /// new ones are fetched, so a discarded template no longer drives this control. The new grid
    /// then gets columns and the shared collection view. The item data itself is built in
    /// OnMergedHeadersChanged, not here.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( m_dataGridControl != null )
      {
        m_dataGridControl.SelectionChanged -= this.OnDataGrid_SelectionChanged;
        m_dataGridControl.SelectionChanging -= this.OnDataGrid_SelectionChanging;
        this.ClearDataGridControl( m_dataGridControl );
      }

      m_dataGridControl = this.GetTemplateChild( "PART_MergedColumns" ) as MergedColumnEditorDataGridControl;

      if( m_dataGridControl != null )
      {
        m_dataGridControl.SelectionChanged += this.OnDataGrid_SelectionChanged;
        m_dataGridControl.SelectionChanging += this.OnDataGrid_SelectionChanging;
      }

      if( m_comboBox != null )
        this.ClearComboBox( m_comboBox );

      m_comboBox = this.GetTemplateChild( "PART_ComboBox" ) as ComboBox;

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick -= this.OnListBox_MouseDoubleClick;
        m_listBox.PreviewMouseDown -= this.OnListBox_PreviewMouseDown;
        this.ClearListBox( m_listBox );
      }

      m_listBox = this.GetTemplateChild( "PART_ListBox" ) as ListBox;

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick += this.OnListBox_MouseDoubleClick;
        m_listBox.PreviewMouseDown += this.OnListBox_PreviewMouseDown;
      }

      this.PrepareDataGridControl( m_dataGridControl, this.MergedHeaders, m_collectionView );
      // Runs after PrepareDataGridControl because the combo box lists the grid's visible columns,
      // which exist only once the grid's columns have been added.
      this.PrepareComboBox( m_comboBox, m_dataGridControl );
      this.PrepareListBox( m_listBox );
    }

    /// <summary>
    /// The default style key depends on the hosting view; ViewBase.SetDefaultStyleKey picks the key
    /// for this type and that view.
    /// </summary>
    protected override void PrepareDefaultStyleKey( Xceed.Wpf.DataGrid.Views.ViewBase view )
    {
      Xceed.Wpf.DataGrid.Views.ViewBase.SetDefaultStyleKey(
        this, view, typeof( MergedColumnEditorControl ), FrameworkElement.DefaultStyleKeyProperty );
    }

    /// <summary>
    /// Rebuilds the whole model for the new merged headers, tearing down first.
    /// PrepareCollectionView throws while item properties are still present, so ClearCollectionView
    /// must come before it, and the grid is detached from the view before the view and the list are
    /// emptied. Rebuilding then runs data, view properties, grid columns and combo box, each step
    /// using the result of the one before.
    /// </summary>
    protected override void OnMergedHeadersChanged(
      MergedHeaderCollection oldMergedHeaders, MergedHeaderCollection newMergedHeaders )
    {
      base.OnMergedHeadersChanged( oldMergedHeaders, newMergedHeaders );

      this.ClearDataGridControl( m_dataGridControl );
      this.ClearCollectionView( m_collectionView );
      this.ClearDataSource( m_dataItemsList );
      this.ClearComboBox( m_comboBox );

      this.PrepareDataSource( m_dataItemsList, newMergedHeaders );
      this.PrepareCollectionView( m_collectionView, newMergedHeaders );
      this.PrepareDataGridControl( m_dataGridControl, newMergedHeaders, m_collectionView );
      this.PrepareComboBox( m_comboBox, m_dataGridControl );
    }

    /// <summary>
    /// Re-arms drag detection on every press; OnPreviewMouseMove may disarm it again.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      m_canDrag = true;

      base.OnPreviewMouseLeftButtonDown( e );
    }

    /// <summary>
    /// Starts or continues a drag. While a drag is under way, each move is forwarded to the
    /// manager. Otherwise, when detection is armed, the grid row and then the list box item under
    /// the pointer are tested. A row qualifies when its item IsMovable and the row is not being
    /// edited; a list item qualifies when its item IsMovable and is not editing. Nothing happens
    /// while the combo box drop-down is open.
    /// </summary>
    protected override void OnPreviewMouseMove( MouseEventArgs e )
    {
      if( ( e.LeftButton == MouseButtonState.Pressed ) && ( m_dataGridControl != null ) )
      {
        if( ( m_comboBox == null ) || !m_comboBox.IsDropDownOpen )
        {
          if( m_dragSourceManager != null )
          {
            m_dragSourceManager.DragMove( e, true );
            e.Handled = true;
          }
          else if( m_canDrag )
          {
            UIElement draggedElement = null;

            if( ( draggedElement == null ) && ( m_dataGridControl != null ) )
            {
              // Hit tests from the grid, then maps the visual hit to its grid container and to the
              // data item that container shows.
              UIElement row = GetContainerUnderMouse<UIElement>( m_dataGridControl, e.GetPosition );
              DependencyObject container = ( row != null ) ? DataGridControl.GetContainer( row ) : null;
              MergedColumnEditorDataItem dataItem = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

              if( ( dataItem != null ) && dataItem.IsMovable )
              {
                Row dataRow = container as Row;

                // Only a Row container can be dragged; any other container leaves draggedElement
                // null.
                if( ( dataRow == null ) || !dataRow.IsBeingEdited )
                  draggedElement = dataRow;
              }
            }

            if( ( draggedElement == null ) && ( m_listBox != null ) )
            {
              ListBoxItem listBoxItem = GetContainerUnderMouse<ListBoxItem>( m_listBox, e.GetPosition );
              MergedColumnEditorDataItem dataItem = ( listBoxItem != null ) ? listBoxItem.Content as MergedColumnEditorDataItem : null;

              if( ( dataItem != null ) && dataItem.IsMovable && !dataItem.IsEditing )
                draggedElement = listBoxItem;
            }

            if( draggedElement != null )
            {
              // The drag starts only if this control captures the mouse. If capture fails, nothing
              // is created and detection stays armed, so the next move tries again. The manager is
              // created once per drag and gets the grid's drag-drop adorner layer, which may be
              // null.
              if( this.CaptureMouse() )
              {
                if( m_dragSourceManager == null )
                {
                  AdornerLayer adornerLayer = m_dataGridControl.DragDropAdornerDecorator?.AdornerLayer;
                  m_dragSourceManager = new DragDropManager( this, draggedElement, adornerLayer, m_dataGridControl );
                }

                m_dragSourceManager.DragStart( e );
                e.Handled = true;
              }
            }
            else
            {
              // Nothing draggable is under the pointer, so detection stays off until the next
              // press.
              m_canDrag = false;
            }
          }
        }
      }

      base.OnPreviewMouseMove( e );
    }

    /// <summary>
    /// Completes the drop, then clears the manager before releasing capture. Releasing capture
    /// raises LostMouseCapture, and because the manager is already null at that point,
    /// OnLostMouseCapture does not cancel the drag that was just dropped.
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
    /// Losing capture for any other reason while a drag is under way cancels that drag.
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

    #endregion

    #region 非公共方法

    /// <summary>
    /// Builds a separate filtered and sorted list over the flattened items. A level of 0 or more
    /// selects the merged columns and columns of that depth, a negative level selects all plain
    /// columns, and criterion filters by case-insensitive substring of the item text.
    /// </summary>
    internal IList<MergedColumnEditorDataItem> GetDataSourceForLevel( int level, string criterion )
    {
      return new DataItemLevelList( m_dataItemsList, level, criterion );
    }

    /// <summary>
    /// Reduces items to the roots of their selected subtrees. For each item it climbs through
    /// selected ancestors and keeps the topmost one. An unselected item yields nothing, and a climb
    /// that reaches an already explored item is discarded, so each root is reported once. Example:
    /// P is selected, with selected children A and B. A yields P; B then climbs into P, which is
    /// already explored, and adds nothing, so the result is just P.
    /// </summary>
    private static ICollection<MergedColumnEditorDataItem> GetSelectedClusters( IEnumerable<MergedColumnEditorDataItem> items )
    {
      List<MergedColumnEditorDataItem> clusters = new List<MergedColumnEditorDataItem>();

      if( items != null )
      {
        HashSet<MergedColumnEditorDataItem> explored = new HashSet<MergedColumnEditorDataItem>();

        foreach( MergedColumnEditorDataItem item in items )
        {
          MergedColumnEditorDataItem cluster = null;

          for( MergedColumnEditorDataItem current = item; current != null; current = current.Parent )
          {
            if( !current.IsSelected )
              break;
            if( !explored.Add( current ) )
            {
              cluster = null;
              break;
            }

            cluster = current;
          }

          if( cluster != null )
            clusters.Add( cluster );
        }
      }

      return clusters;
    }

    /// <summary>
    /// Breadth-first walk over the given items and all their descendants that returns each selected
    /// item once, whatever its depth.
    /// </summary>
    private static ICollection<MergedColumnEditorDataItem> GetSelectedItems( IEnumerable<MergedColumnEditorDataItem> items )
    {
      List<MergedColumnEditorDataItem> selectedItems = new List<MergedColumnEditorDataItem>();

      Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>( items ?? Enumerable.Empty<MergedColumnEditorDataItem>() );
      HashSet<MergedColumnEditorDataItem> explored = new HashSet<MergedColumnEditorDataItem>();

      while( queue.Count > 0 )
      {
        MergedColumnEditorDataItem current = queue.Dequeue();
        if( explored.Add( current ) )
        {
          if( current.IsSelected )
            selectedItems.Add( current );

          foreach( MergedColumnEditorDataItem child in current.Children )
            queue.Enqueue( child );
        }
      }

      return selectedItems;
    }

    /// <summary>
    /// Works out which items a drag carries. The item under the drag comes from a ListBoxItem's
    /// Content or a DataRow's DataContext. The selection of the owning ListBox or grid context
    /// supplies the others, but only those at the same Depth as that item are kept, and the dragged
    /// item is added if the selection did not contain it. When no owning list or context is found,
    /// the result is empty.
    /// </summary>
    private static ICollection<MergedColumnEditorDataItem> GetDraggedItems( UIElement draggedElement, out MergedColumnEditorDataItem draggedItem )
    {
      List<MergedColumnEditorDataItem> draggedItems = new List<MergedColumnEditorDataItem>();

      IEnumerable selectedItems = null;
      ListBoxItem listBoxItem = draggedElement as ListBoxItem;

      if( listBoxItem != null )
      {
        draggedItem = listBoxItem.Content as MergedColumnEditorDataItem;

        if( draggedItem != null )
        {
          var listBox = TreeHelper.FindParent<ListBox>( listBoxItem );

          if( listBox != null )
            selectedItems = listBox.SelectedItems;
        }
      }
      else
      {
        DataRow row = draggedElement as DataRow;

        if( row != null )
        {
          draggedItem = row.DataContext as MergedColumnEditorDataItem;

          if( draggedItem != null )
          {
            DataGridContext context = DataGridControl.GetDataGridContext( row );

            if( context != null )
              selectedItems = context.SelectedItems;
          }
        }
        else
        {
          draggedItem = null;
        }
      }

      if( selectedItems != null )
      {
        foreach( object draggedItemCandidate in selectedItems )
        {
          var mergedColumnEditorDataItem = draggedItemCandidate as MergedColumnEditorDataItem;

          if( ( mergedColumnEditorDataItem != null ) && ( mergedColumnEditorDataItem.Depth == draggedItem.Depth ) )
            draggedItems.Add( mergedColumnEditorDataItem );
        }

        if( !draggedItems.Contains( draggedItem ) )
          draggedItems.Add( draggedItem );
      }

      return draggedItems;
    }

    /// <summary>
    /// Normalizes a command parameter. Null yields nothing, a single item yields itself, and any
    /// enumerable yields its MergedColumnEditorDataItem elements while skipping the rest. The
    /// sequence is lazy and is evaluated only when enumerated.
    /// </summary>
    private static IEnumerable<MergedColumnEditorDataItem> GetDataItems( object parameter )
    {
      if( parameter == null )
        yield break;

      var parameterDataItem = parameter as MergedColumnEditorDataItem;

      if( parameterDataItem != null )
      {
        yield return parameterDataItem;
      }
      else
      {
        var parameterEnumerable = parameter as IEnumerable;

        if( parameterEnumerable != null )
        {
          foreach( object item in parameterEnumerable )
          {
            parameterDataItem = item as MergedColumnEditorDataItem;

            if( parameterDataItem != null )
              yield return parameterDataItem;
          }
        }
      }
    }

    /// <summary>
    /// Field name for a level: level 2 gives Level2, and any negative level gives Content. The same
    /// name is used for the view's item property, the grid column and the item factories, and
    /// ContentPropertyDescriptor shows an item's text only where its FieldName equals the property
    /// name.
    /// </summary>
    private static string GetColumnName( int level )
    {
      if( level < 0 )
        return "Content";

      return string.Format( "Level{0}", level );
    }

    /// <summary>
    /// Column header for a level. A negative level uses the grid's ColumnTitle, or Column Names
    /// when there is no grid. Any other level takes the matching entry of MergedColumnTitles,
    /// falling back to Level N with a space, so level 3 with only two titles gives Level 3.
    /// </summary>
    private static object GetColumnTitle( MergedColumnEditorDataGridControl dataGridControl, int level )
    {
      if( level < 0 )
      {
        if( dataGridControl != null )
          return dataGridControl.ColumnTitle;

        return "Column Names";
      }

      if( dataGridControl != null )
      {
        object[] columnTitles = dataGridControl.MergedColumnTitles;

        if( ( columnTitles != null ) && ( level < columnTitles.Length ) )
          return columnTitles[ level ];
      }

      return string.Format( "Level {0}", level );
    }

    /// <summary>
    /// Hit tests element at the position getPosition reports relative to it, then walks visual
    /// parents, starting from the parent of the hit element, until one is a T or the walk reaches
    /// element. The element itself is returned only when the walk reaches it and it is a T. With a
    /// ListBox and T of ListBoxItem, a hit outside any item therefore gives null, and a miss also
    /// gives null.
    /// </summary>
    private static T GetContainerUnderMouse<T>( UIElement element, Func<IInputElement, Point> getPosition ) where T : DependencyObject
    {
      if( ( element == null ) || ( getPosition == null ) )
        return default( T );

      Point position = getPosition( element );

      DependencyObject container = element.InputHitTest( position ) as DependencyObject;

      while( ( container != null ) && !object.Equals( container, element ) )
      {
        container = VisualTreeHelper.GetParent( container );

        if( container is T )
          break;
      }

      return container as T;
    }

    /// <summary>
    /// Builds the tree level by level. Each merged column of a level is appended under its parent
    /// merged column when that parent was added at an earlier level; otherwise it goes under the
    /// previous level's orphan group, or at the root for level 0. The level's own orphan group is
    /// then appended after the previous orphan group's children, forming a chain of orphan groups.
    /// Plain columns are attached the same way below that chain.
    /// </summary>
    private void PrepareDataSource( DataItemList collection, MergedHeaderCollection mergedHeaders )
    {
      if( collection == null )
        return;

      Dictionary<ColumnBase, IMergedColumnEditorTreeNode> nodes = new Dictionary<ColumnBase, IMergedColumnEditorTreeNode>();
      IMergedColumnEditorTreeNode lastGroup = null;

      if( mergedHeaders != null )
      {
        for( int level = 0; level < mergedHeaders.Count; level++ )
        {
          MergedHeader mergedHeader = mergedHeaders[ level ];
          ColumnManagerRowConfiguration config = mergedHeader.MergedColumnManagerRowConfiguration;
          // Reordering is allowed per level only when that header's row configuration exists and
          // allows it.
          bool allowColumnReorder = ( config != null ) && config.AllowColumnReorder;

          IOrderedEnumerable<ColumnBase> mergedColumns =
            from column
            in mergedHeader.ColumnChooserMergedColumns
            orderby column.VisiblePosition
            select column;

          // Example with two levels. At level 0, merged M1 and M2 go to the root, then orphan O0
          // after them. At level 1, N1 (parent M1) goes under M1, N2 (no parent) under O0, then O1
          // last under O0. A plain column whose parent is N1 goes under N1, and one without a
          // parent goes under O1.
          MergedColumnEditorDataItem orphanGroup = MergedColumnEditorDataItem.CreateForOrphanGroup( GetColumnName( level ), this.Foreground );

          foreach( ColumnBase column in mergedColumns )
          {
            MergedColumn parentMergedColumn = column.ParentMergedColumn;

            IMergedColumnEditorTreeNode parentGroup;

            if( ( parentMergedColumn == null ) || !nodes.TryGetValue( parentMergedColumn, out parentGroup ) )
              parentGroup = null;

            MergedColumnEditorTree children = ( parentGroup != null ) ? parentGroup.Children : ( lastGroup != null ) ? lastGroup.Children : m_dataItems;

            // Appending means inserting after the rightmost node of the sibling tree, which is its
            // last item in order. The root stands in when GetRightmost gives null, and an empty
            // tree takes a plain Insert.
            IBinaryTreeNode<MergedColumnEditorDataItem> sibling = ( children.Root != null ) ? ( children.Root.GetRightmost() ?? children.Root ) : null;

            MergedColumnEditorDataItem dataItem = MergedColumnEditorDataItem.CreateForMergedColumn(
              GetColumnName( level ), column, allowColumnReorder );

            IMergedColumnEditorTreeNode node = ( IMergedColumnEditorTreeNode )(
              ( sibling != null ) ? children.InsertAfter( dataItem, sibling ) : children.Insert( dataItem ) );

            // Records each merged column's node so that lower levels and plain columns can find
            // their parent; Dictionary.Add throws if the same column is offered twice.
            nodes.Add( column, node );
          }

          MergedColumnEditorTree currentLevel = ( lastGroup != null ) ? lastGroup.Children : m_dataItems;

          IBinaryTreeNode<MergedColumnEditorDataItem> lastLevel = ( currentLevel.Root != null ) ? ( currentLevel.Root.GetRightmost() ?? currentLevel.Root ) : null;

          lastGroup = ( IMergedColumnEditorTreeNode )( ( lastLevel != null ) ? currentLevel.InsertAfter( orphanGroup, lastLevel ) : currentLevel.Insert( orphanGroup ) );
        }
      }

      // Without a data grid context, no plain columns, placeholders or visibility are computed,
      // but the list is still refreshed at the end.
      DataGridContext context = DataGridControl.GetDataGridContext( this );

      if( context != null )
      {
        ColumnManagerRowConfiguration config = context.ColumnManagerRowConfiguration;
        bool allowColumnReorder = ( config != null ) && config.AllowColumnReorder;

        IEnumerable<ColumnBase> allowedColumns =
          from column
          in context.ColumnChooserColumns
          orderby column.VisiblePosition
          select column;

        foreach( ColumnBase column in allowedColumns )
        {
          MergedColumn parentMergedColumn = column.ParentMergedColumn;

          IMergedColumnEditorTreeNode parentColumn;

          if( ( parentMergedColumn == null ) || !nodes.TryGetValue( parentMergedColumn, out parentColumn ) )
            parentColumn = null;

          MergedColumnEditorTree children = ( parentColumn != null ) ? parentColumn.Children : ( lastGroup != null ) ? lastGroup.Children : m_dataItems;

          IBinaryTreeNode<MergedColumnEditorDataItem> sibling = ( children.Root != null ) ? ( children.Root.GetRightmost() ?? children.Root ) : null;

          MergedColumnEditorDataItem dataItem = MergedColumnEditorDataItem.CreateForColumn( GetColumnName( -1 ), column, allowColumnReorder );

          if( sibling != null )
            children.InsertAfter( dataItem, sibling );
          else
            children.Insert( dataItem );
        }

        // Runs after every plain column is placed, so only merged columns still without children,
        // and the last orphan group if it is empty, get placeholder branches; CreateEmptyBranch
        // leaves non-empty branches alone.
        for( int level = 0; level < mergedHeaders.Count; level++ )
        {
          foreach( ColumnBase column in mergedHeaders[ level ].ColumnChooserMergedColumns )
          {
            IMergedColumnEditorTreeNode node;

            if( nodes.TryGetValue( column, out node ) )
              this.CreateEmptyBranch( node.Value, null );
          }
        }

        if( lastGroup != null )
          this.CreateEmptyBranch( lastGroup.Value, null );

        // Derives each merged column's visibility from its children, passing any change upward.
        foreach( IMergedColumnEditorTreeNode node in nodes.Values )
          this.UpdateVisibility( node.Value );
      }

      // Brings the flattened list in line with the new tree, raising the change events that the
      // view and the grid consume.
      collection.Refresh();
    }

    /// <summary>
    /// Empties the underlying tree, then refreshes so the flat list removes every item with
    /// notifications.
    /// </summary>
    private void ClearDataSource( DataItemList collection )
    {
      if( collection == null )
        return;

      collection.Source.Clear();
      collection.Refresh();
    }

    /// <summary>
    /// Defines one item property per merged header level (Level0, Level1 and so on) and a final
    /// Content property. Each is backed by ContentPropertyDescriptor, so an item's text appears
    /// only in the column named after its own FieldName. DeferCollectionChanged batches the
    /// additions. Calling this on a prepared view throws, so ClearCollectionView must run first.
    /// </summary>
    private void PrepareCollectionView( DataGridCollectionView collectionView, MergedHeaderCollection mergedHeaders )
    {
      if( collectionView == null )
        return;

      DataGridItemPropertyCollection properties = collectionView.ItemProperties;

      if( properties.Count > 0 )
        throw new ArgumentException( "The collection view is already prepared.", "collectionView" );

      using( properties.DeferCollectionChanged() )
      {
        int mergedHeadersCount = ( mergedHeaders != null ) ? mergedHeaders.Count : 0;

        for( int i = 0; i < mergedHeadersCount; i++ )
        {
          string propertyName = GetColumnName( i );

          var propertyDescriptor = new ContentPropertyDescriptor( propertyName );

          var dataGridItemProperty = new DataGridItemProperty( propertyName, propertyDescriptor );

          properties.Add( dataGridItemProperty );
        }

        string contentName = GetColumnName( -1 );

        var contentDescriptor = new ContentPropertyDescriptor( contentName );

        var contentItemProperty = new DataGridItemProperty( contentName, contentDescriptor );

        properties.Add( contentItemProperty );
      }
    }

    private void ClearCollectionView( DataGridCollectionView collectionView )
    {
      if( collectionView == null )
        return;

      collectionView.ItemProperties.Clear();
    }

    /// <summary>
    /// Binds the grid to the view and adds one column per level plus the read-only Content column,
    /// with field names matching the view's item properties. Existing columns are cleared first,
    /// and column updates are deferred so the grid handles the additions together. Level columns
    /// stay editable, which OnRenameColumn relies on. Sorting, grouping and filtering are off on
    /// every column, so rows keep the tree order.
    /// </summary>
    private void PrepareDataGridControl( MergedColumnEditorDataGridControl dataGridControl, MergedHeaderCollection mergedHeaders, DataGridCollectionView collectionView )
    {
      if( dataGridControl == null )
        return;

      ColumnCollection columns = dataGridControl.Columns;

      if( columns.Count > 0 )
        this.ClearDataGridControl( dataGridControl );

      dataGridControl.ItemsSource = collectionView;

      if( collectionView == null )
        return;

      using( dataGridControl.DeferColumnsUpdate() )
      {
        int mergedHeadersCount = ( mergedHeaders != null ) ? mergedHeaders.Count : 0;

        for( int i = 0; i < mergedHeadersCount; i++ )
        {
          columns.Add( new Column()
          {
            FieldName = GetColumnName( i ),
            Title = GetColumnTitle( dataGridControl, i ),
            AllowSort = false,
            AllowGroup = false,
            AllowAutoFilter = false,
            AllowAdvancedFilter = false,
            MinWidth = 100,
            CellVerticalContentAlignment = VerticalAlignment.Center
          } );
        }

        columns.Add( new Column()
        {
          FieldName = GetColumnName( -1 ),
          Title = GetColumnTitle( dataGridControl, -1 ),
          ReadOnly = true,
          AllowSort = false,
          AllowGroup = false,
          AllowAutoFilter = false,
          AllowAdvancedFilter = false,
          MinWidth = 100,
          CellVerticalContentAlignment = VerticalAlignment.Center
        } );
      }
    }

    private void ClearDataGridControl( MergedColumnEditorDataGridControl dataGridControl )
    {
      if( dataGridControl == null )
        return;

      dataGridControl.Columns.Clear();
      dataGridControl.ItemsSource = null;
    }

    /// <summary>
    /// Lists the grid's visible columns and preselects the last one, or null when there are none;
    /// without a grid, the combo box is emptied.
    /// </summary>
    private void PrepareComboBox( ComboBox comboBox, DataGridControl dataGridControl )
    {
      if( comboBox == null )
        return;

      if( dataGridControl != null )
      {
        ReadOnlyColumnCollection visibleColumns = dataGridControl.VisibleColumns;
        comboBox.ItemsSource = visibleColumns;
        comboBox.SelectedItem = visibleColumns.LastOrDefault();
      }
      else
      {
        comboBox.ItemsSource = null;
      }
    }

    private void ClearComboBox( ComboBox comboBox )
    {
      if( comboBox == null )
        return;

      comboBox.ItemsSource = null;
    }

    private void PrepareListBox( ListBox listBox )
    {
    }

    private void ClearListBox( ListBox listBox )
    {
    }

    /// <summary>
    /// Posts the selection write-back at Send priority, the highest dispatcher priority, and
    /// returns the operation so the caller can react when it completes. The null check runs at
    /// once, not when the work executes.
    /// </summary>
    private DispatcherOperation SynchronizeSelectedItems( IList selectedItems )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      return Dispatcher.BeginInvoke( new Action( () => this.SynchronizeSelectedItemsWorker( selectedItems ) ), DispatcherPriority.Send );
    }

    /// <summary>
    /// Makes the list's SelectedItems agree with each item's IsSelected. It repeatedly finds the
    /// first flattened item whose flag disagrees with list membership, adds or removes it, and
    /// rescans from the start until no item disagrees. Example: A is selected and B is not, and the
    /// list holds B. The first pass adds A, the second removes B, and the third finds nothing and
    /// stops.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
    private void SynchronizeSelectedItemsWorker( IList selectedItems )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      while( true )
      {
        MergedColumnEditorDataItem itemInInconsistentSelectionState = m_dataItemsList.FirstOrDefault( item => item.IsSelected != selectedItems.Contains( item ) );

        if( itemInInconsistentSelectionState == null )
          break;

        if( itemInInconsistentSelectionState.IsSelected )
          selectedItems.Add( itemInInconsistentSelectionState );
        else
          selectedItems.Remove( itemInInconsistentSelectionState );
      }
    }

    /// <summary>
    /// Decides every item's IsSelected after a grid selection change, with subtrees following their
    /// roots. Priority runs current item, then new selections, then new unselections. The current
    /// item and all its descendants join the selected set if the grid selection holds it, and the
    /// unselected set otherwise. New selections then add themselves and their descendants unless
    /// already unselected, and new unselections do the opposite unless already selected. Items in
    /// neither set keep their grid-selection membership.
    /// </summary>
    private void UpdateItemsSelectionState( IEnumerable<MergedColumnEditorDataItem> newSelectedItems, IEnumerable<MergedColumnEditorDataItem> newUnselectedItems, IEnumerable<MergedColumnEditorDataItem> currentSelectedItems, MergedColumnEditorDataItem currentItem )
    {
      HashSet<MergedColumnEditorDataItem> selectedItems = new HashSet<MergedColumnEditorDataItem>();
      HashSet<MergedColumnEditorDataItem> unselectedItems = new HashSet<MergedColumnEditorDataItem>();

      currentSelectedItems = currentSelectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>();

      if( currentItem != null )
      {
        Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>();
        HashSet<MergedColumnEditorDataItem> currentItems = ( currentSelectedItems.Contains( currentItem ) ) ? selectedItems : unselectedItems;
        queue.Enqueue( currentItem );

        while( queue.Count > 0 )
        {
          MergedColumnEditorDataItem current = queue.Dequeue();

          if( currentItems.Add( current ) )
          {
            foreach( MergedColumnEditorDataItem child in current.Children )
              queue.Enqueue( child );
          }
        }
      }

      {
        // Example: clicking merged column M, which becomes current and selected, selects M and
        // every descendant, even one listed as removed from the grid selection in the same event.
        Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>( newSelectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>() );

        while( queue.Count > 0 )
        {
          MergedColumnEditorDataItem current = queue.Dequeue();

          if( !unselectedItems.Contains( current ) && ( selectedItems.Add( current ) ) )
          {
            foreach( MergedColumnEditorDataItem child in current.Children )
              queue.Enqueue( child );
          }
        }

        {
          Queue<MergedColumnEditorDataItem> unselectionQueue = new Queue<MergedColumnEditorDataItem>( newUnselectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>() );

          while( unselectionQueue.Count > 0 )
          {
            MergedColumnEditorDataItem unselectionItem = unselectionQueue.Dequeue();

            if( !selectedItems.Contains( unselectionItem ) && ( unselectedItems.Add( unselectionItem ) ) )
            {
              foreach( MergedColumnEditorDataItem unselectionChild in unselectionItem.Children )
                unselectionQueue.Enqueue( unselectionChild );
            }
          }

          foreach( MergedColumnEditorDataItem item in m_dataItemsList )
          {
            if( selectedItems.Contains( item ) )
              item.IsSelected = true;
            else if( unselectedItems.Contains( item ) )
              item.IsSelected = false;
            else
              item.IsSelected = currentSelectedItems.Contains( item );
          }

          // Runs last so that the explicit settings above cannot leave a parent selected while one
          // of its children is not.
          this.UnselectItemOnUnselectedChild();
        }
      }
    }

    /// <summary>
    /// Lets callers always write a using block: it returns the view's deferral when a view exists
    /// and a no-op otherwise.
    /// </summary>
    private IDisposable DeferRefresh()
    {
      return ( m_collectionView != null ) ? m_collectionView.DeferRefresh() : new EmptyDisposable();
    }

    /// <summary>
    /// Sets the item and its subtree to the requested state, then re-derives the ancestors'
    /// visibility from their children.
    /// </summary>
    private void ToggleVisibility( MergedColumnEditorDataItem item, bool visible )
    {
      if( item == null )
        return;

      SetVisibility( item, visible );
      UpdateVisibility( item.Parent );
    }

    /// <summary>
    /// Recursion stops at any node already in the requested state, and that node's subtree is not
    /// visited.
    /// </summary>
    private void SetVisibility( MergedColumnEditorDataItem item, bool visible )
    {
      if( item == null || item.IsVisible == visible )
        return;

      item.IsVisible = visible;

      foreach( var child in item.Children )
        SetVisibility( child, visible );
    }

    /// <summary>
    /// Re-derives a grouping item's visibility: it is visible when at least one child is visible,
    /// and hidden when none is or it has no children. Leaf and placeholder types are skipped. When
    /// the value changes, the parent is re-derived too, so a change climbs only as far as it alters
    /// something. Example: M with A hidden and B visible is visible; hiding B hides M, and then M's
    /// parent is checked.
    /// </summary>
    private void UpdateVisibility( MergedColumnEditorDataItem item )
    {
      if( item == null || item.DataItemType == MergedColumnEditorDataItemType.Column || item.DataItemType == MergedColumnEditorDataItemType.NoColumn || item.DataItemType == MergedColumnEditorDataItemType.NoMergedColumn )
        return;

      bool visible = false;

      foreach( var child in item.Children )
      {
        visible = child.IsVisible;
        if( visible )
          break;
      }

      if( item.IsVisible == visible )
        return;

      item.IsVisible = visible;

      MergedColumnEditorDataItem parent = item.Parent;

      if( parent != null )
        this.UpdateVisibility( parent );
    }

    /// <summary>
    /// Applies the rule that a grouping item stays selected only while all its children are
    /// selected, starting at each root item.
    /// </summary>
    private void UnselectItemOnUnselectedChild()
    {
      foreach( var item in m_dataItems )
        this.UnselectItemOnUnselectedChild( item );
    }

    /// <summary>
    /// Depth first, with children handled before their parent so an unselection found low in the
    /// tree climbs up. The local flag means "should unselect": it starts true, becomes false when
    /// there are children, and turns true again for any unselected child. So an item with no child
    /// tree, no children or one unselected child is unselected, and one whose children are all
    /// selected keeps its state. Column and NoColumn items are never changed here.
    /// </summary>
    private void UnselectItemOnUnselectedChild( MergedColumnEditorDataItem item )
    {
      if( item == null )
        return;
      if( item.DataItemType == MergedColumnEditorDataItemType.Column || item.DataItemType == MergedColumnEditorDataItemType.NoColumn )
        return;

      bool selected = true;

      var children = item.Children;
      if( children != null )
      {
        selected = !children.Any();
        foreach( var child in children )
        {
          this.UnselectItemOnUnselectedChild( child );
          if( !child.IsSelected )
            selected = true;
        }
      }

      if( selected )
        item.IsSelected = false;
    }

    /// <summary>
    /// Skips all work when nothing changed. Otherwise it refreshes the flattened list inside a view
    /// deferral, so the view takes in the whole batch of list changes when the deferral is
    /// disposed.
    /// </summary>
    private void Update( ChangeSet changeSet )
    {
      if( ( changeSet == null ) || ( changeSet.IsEmpty ) )
        return;

      using( this.DeferRefresh() )
      {
        m_dataItemsList.Refresh();
      }
    }

    /// <summary>
    /// Keeps only items whose grid container is realized and has a non-negative index, orders them
    /// by that index, and schedules the first or the last. Items that are not realized are ignored,
    /// so an empty result schedules nothing.
    /// </summary>
    private void ScheduleBringItemIntoView( IEnumerable<MergedColumnEditorDataItem> items, bool first )
    {
      if( ( items == null ) || ( m_dataGridControl == null ) )
        return;

      IEnumerable<MergedColumnEditorDataItem> sortedItems =
        from pair in
          ( from item in items
            select new
            {
              item,
              container = m_dataGridControl.GetContainerFromItem( item )
            } )
          where pair.container != null
          let index = m_dataGridControl.GetIndexFromContainer( pair.container )
          where index >= 0
          orderby index
          select pair.item;

      this.ScheduleBringItemIntoView( first ? sortedItems.FirstOrDefault() : sortedItems.LastOrDefault() );
    }

    /// <summary>
    /// Runs at Background priority, below layout and render, so the grid has processed the refresh
    /// before it scrolls.
    /// </summary>
    private void ScheduleBringItemIntoView( MergedColumnEditorDataItem item )
    {
      if( ( item == null ) || ( m_dataGridControl == null ) )
        return;

      this.Dispatcher.BeginInvoke(
        new Action( () => this.BringItemIntoView( item ) ),
        DispatcherPriority.Background );
    }

    private void BringItemIntoView( MergedColumnEditorDataItem item )
    {
      if( m_dataGridControl == null )
        return;

      m_dataGridControl.BringItemIntoView( item );
    }

    /// <summary>
    /// Deferred in the same way; when it runs, it selects the item in the list box and gives the
    /// list box keyboard focus.
    /// </summary>
    private void ScheduleListBoxFocus( MergedColumnEditorDataItem item )
    {
      if( ( item == null ) || ( m_listBox == null ) )
        return;

      this.Dispatcher.BeginInvoke(
        new Action( () => this.ListBoxFocus( item ) ),
        DispatcherPriority.Background );
    }

    private void ListBoxFocus( MergedColumnEditorDataItem item )
    {
      if( ( item == null ) || ( m_listBox == null ) )
        return;

      m_listBox.SelectedItem = item;
      m_listBox.Focus();
    }

    /// <summary>
    /// Links a detached item next to an insertion point's target, in the target's own tree. Only
    /// Column and MergedColumn items are accepted, and the item must not already belong to a tree,
    /// which is why moves remove it first. When the target is a placeholder, the placeholder is
    /// removed because the branch now holds a real item. The new parent's visibility is then
    /// re-derived.
    /// </summary>
    private void InsertItem( MergedColumnEditorDataItem item,
     InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      if( ( item.DataItemType != MergedColumnEditorDataItemType.Column ) && ( item.DataItemType != MergedColumnEditorDataItemType.MergedColumn ) )
        throw new ArgumentException( "The item cannot be added.", "item" );

      if( item.Node != null )
        throw new ArgumentException( "The item is already within a data structure.", "item" );

      MergedColumnEditorDataItem target = insertionPoint.Target;

      if( target == null )
        throw new ArgumentException( "The item cannot be inserted at the target location.", "insertionPoint" );

      IMergedColumnEditorTreeNode node = target.Node;

      if( node == null )
        throw new ArgumentException( "The target location is not linked to a node.", "insertionPoint" );

      IBinaryTree<MergedColumnEditorDataItem> tree = node.Tree;

      if( tree == null )
        throw new ArgumentException( "The target location is not within the data structure.", "insertionPoint" );

      switch( insertionPoint.Location )
      {
        case RelativeLocation.Before:
          tree.InsertBefore( item, node );
          break;
        case RelativeLocation.After:
          tree.InsertAfter( item, node );
          break;
      }

      if( changeSet != null )
        changeSet.Add( item );

      if( ( target.DataItemType == MergedColumnEditorDataItemType.NoColumn ) || ( target.DataItemType == MergedColumnEditorDataItemType.NoMergedColumn ) )
      {
        tree.Remove( node );

        if( changeSet != null )
          changeSet.Add( target );
      }

      this.UpdateVisibility( item.Parent );
    }

    /// <summary>
    /// Unlinks a Column or MergedColumn item from its tree, reading the parent before the removal.
    /// If the removal empties that branch, placeholders are recreated under the parent so the
    /// branch keeps an insertion target, and the parent's visibility is re-derived. An item without
    /// a parent is simply taken out of the root tree.
    /// </summary>
    private void RemoveItem( MergedColumnEditorDataItem item, ChangeSet changeSet )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( ( item.DataItemType != MergedColumnEditorDataItemType.Column ) && ( item.DataItemType != MergedColumnEditorDataItemType.MergedColumn ) )
        throw new ArgumentException( "The item cannot be removed.", "item" );

      IMergedColumnEditorTreeNode node = item.Node;

      if( node == null )
        throw new ArgumentException( "The item is not linked to a node.", "item" );

      IBinaryTree<MergedColumnEditorDataItem> tree = node.Tree;

      if( tree == null )
        throw new ArgumentException( "The item is not within the data structure.", "item" );

      MergedColumnEditorDataItem parent = item.Parent;

      tree.Remove( node );

      if( changeSet != null )
        changeSet.Add( item );

      if( parent != null )
      {
        if( tree.Root == null )
          this.CreateEmptyBranch( parent, changeSet );

        this.UpdateVisibility( parent );
      }
    }

    /// <summary>
    /// Remove, then insert. The target must differ from the moving item, and that is checked before
    /// anything is removed.
    /// </summary>
    private void MoveItem( MergedColumnEditorDataItem item, InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( ( item.DataItemType != MergedColumnEditorDataItemType.Column ) && ( item.DataItemType != MergedColumnEditorDataItemType.MergedColumn ) )
        throw new ArgumentException( "The item cannot be moved.", "item" );

      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      if( insertionPoint.Target == item )
        throw new ArgumentException( "The target location cannot be the same as the moving item.", "insertionPoint" );

      this.RemoveItem( item, changeSet );
      this.InsertItem( item, insertionPoint, changeSet );
    }

    /// <summary>
    /// Fills an empty branch with a chain of placeholders, one per merged header level below the
    /// item's depth, each nested in the one before, ending with a placeholder for the column level.
    /// Example: with three header levels, a new merged column at depth 0 gets Level1 holding Level2
    /// holding Content, while one at depth 2 gets only Content. Column and NoColumn items and
    /// non-empty branches are left alone, but the context check runs before those tests and throws
    /// when there is no context.
    /// </summary>
    private void CreateEmptyBranch( MergedColumnEditorDataItem item, ChangeSet changeSet )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      DataGridContext context = DataGridControl.GetDataGridContext( this );

      if( context == null )
        throw new InvalidOperationException( "The current control's context is unknown." );

      if( ( item.DataItemType == MergedColumnEditorDataItemType.Column ) || ( item.DataItemType == MergedColumnEditorDataItemType.NoColumn ) )
        return;

      MergedColumnEditorTree children = item.ChildrenTree;

      if( children == null )
        return;

      if( children.Root != null )
        return;

      int mergedColumnCount = context.MergedHeaders.Count;

      for( int level = item.Depth + 1; level < mergedColumnCount; level++ )
      {
        MergedColumnEditorDataItem orphanGroup = MergedColumnEditorDataItem.CreateForInsertionPoint( GetColumnName( level ), false );
        children.Insert( orphanGroup );

        if( changeSet != null )
          changeSet.Add( orphanGroup );

        children = orphanGroup.ChildrenTree;
      }

      {
        MergedColumnEditorDataItem noColumn = MergedColumnEditorDataItem.CreateForInsertionPoint( GetColumnName( -1 ), true );
        children.Insert( noColumn );

        if( changeSet != null )
          changeSet.Add( noColumn );
      }
    }

    /// <summary>
    /// Creates a merged column at the model's depth, named from the static counter and titled the
    /// same, and inserts it before or after the model. It then gets a placeholder branch and its
    /// visibility is re-derived. Returns null with nothing inserted when the model's depth is not a
    /// merged header level. Reordering permission comes from that level's row configuration.
    /// </summary>
    private MergedColumnEditorDataItem CreateNewItem( InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      MergedColumnEditorDataItem model = insertionPoint.Target;

      IMergedColumnEditorTreeNode node = model.Node;

      if( node == null )
        throw new ArgumentException( "The target location is not linked to a node.", "insertionPoint" );

      IBinaryTree<MergedColumnEditorDataItem> tree = node.Tree;

      if( tree == null )
        throw new ArgumentException( "The target location is not within the data structure.", "insertionPoint" );

      DataGridContext context = DataGridControl.GetDataGridContext( this );

      if( context == null )
        throw new InvalidOperationException( "The current control's context is unknown." );

      int depth = model.Depth;
      int mergedColumnCount = context.MergedHeaders.Count;

      if( depth >= mergedColumnCount )
        return null;

      ColumnManagerRowConfiguration config = context.MergedHeaders[ depth ].MergedColumnManagerRowConfiguration;
      bool allowColumnReorder = ( config != null ) && config.AllowColumnReorder;

      StringBuilder sb = new StringBuilder( NewMergedColumn );
      // Pre-increment inside Append: with the counter at 4, the name becomes NewMergedColumn5.
      sb.Append( NewMergedColumnCount += 1 );
      string text = sb.ToString();

      MergedColumn newMergedColumn = new MergedColumn() { FieldName = text, Title = text };
      MergedColumnEditorDataItem newItem = MergedColumnEditorDataItem.CreateForMergedColumn( GetColumnName( depth ), newMergedColumn, allowColumnReorder );

      switch( insertionPoint.Location )
      {
        case RelativeLocation.Before:
          tree.InsertBefore( newItem, node );
          break;
        case RelativeLocation.After:
          tree.InsertAfter( newItem, node );
          break;
      }

      if( changeSet != null )
        changeSet.Add( newItem );

      this.CreateEmptyBranch( newItem, changeSet );
      this.UpdateVisibility( newItem );

      return newItem;
    }

    /// <summary>
    /// Deletes an item but keeps its real children. The children are copied first because moving
    /// them changes the item's child tree during the loop. Each Column or MergedColumn child moves,
    /// in order, into the orphan chain one level below: the first to the spot
    /// GetOrphanInsertionLocation finds, each later one right after the previous. Placeholders go
    /// with the item. Example: deleting root-level M1 with children N1 and N3 puts N1 then N3
    /// before the first draggable child of the level-0 orphan group.
    /// </summary>
    private void DeleteItem( MergedColumnEditorDataItem item, ChangeSet changeSet )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      InsertionPoint insertionPoint = this.GetOrphanInsertionLocation( item.Depth );

      List<MergedColumnEditorDataItem> children = item.Children.ToList();

      if( children.Count > 0 )
      {
        foreach( var child in children )
        {
          if( ( child.DataItemType == MergedColumnEditorDataItemType.Column ) || ( child.DataItemType == MergedColumnEditorDataItemType.MergedColumn ) )
          {
            this.MoveItem( child, insertionPoint, changeSet );
            insertionPoint = new InsertionPoint( child, RelativeLocation.After );
          }
        }
      }

      this.RemoveItem( item, changeSet );
    }

    /// <summary>
    /// Puts the item into edit mode, focuses the first TextBox inside its container if there is
    /// one, and hooks the focus and key handlers that end the edit. EndRenameListBoxItem and
    /// CancelRenameListBoxItem unhook both handlers before committing or cancelling.
    /// </summary>
    private void BeginRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      MergedColumnEditorDataItem dataItem = listBoxItem.Content as MergedColumnEditorDataItem;

      if( dataItem == null )
        return;

      dataItem.BeginEdit();
      TreeHelper.FindChild<TextBox>( listBoxItem )?.Focus();

      listBoxItem.IsKeyboardFocusWithinChanged += this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown += this.ListBoxItem_KeyDown;
    }

    private void EndRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      listBoxItem.IsKeyboardFocusWithinChanged -= this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown -= this.ListBoxItem_KeyDown;

      MergedColumnEditorDataItem dataItem = listBoxItem.Content as MergedColumnEditorDataItem;

      if( dataItem == null )
        return;

      dataItem.EndEdit();
    }

    private void CancelRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      listBoxItem.IsKeyboardFocusWithinChanged -= this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown -= this.ListBoxItem_KeyDown;

      MergedColumnEditorDataItem dataItem = listBoxItem.Content as MergedColumnEditorDataItem;

      if( dataItem == null )
        return;

      dataItem.CancelEdit();
    }

    /// <summary>
    /// Finds where orphaned items of the level below depth belong. It walks depth+1 steps down the
    /// chain of last children, each of which must be an orphan group or a placeholder. In the tree
    /// it reaches, it returns a point before the first item that is not FirstUndraggable, or after
    /// the last item if all of them are. Returns null when the chain breaks or a tree is empty.
    /// </summary>
    private InsertionPoint GetOrphanInsertionLocation( int depth )
    {
      MergedColumnEditorTree currentLevel = m_dataItems;

      for( int i = depth + 1; i >= 0; i-- )
      {
        IBinaryTreeNode<MergedColumnEditorDataItem> root = ( currentLevel != null ) ? currentLevel.Root : null;

        if( root == null )
          break;

        if( i == 0 )
        {
          IBinaryTreeNode<MergedColumnEditorDataItem> current = root.GetLeftmost() ?? root;

          while( current.Value.DraggableStatus == ColumnDraggableStatus.FirstUndraggable )
          {
            IBinaryTreeNode<MergedColumnEditorDataItem> next = current.GetNext();

            if( next == null )
              return new InsertionPoint( current.Value, RelativeLocation.After );

            current = next;
          }

          return new InsertionPoint( current.Value, RelativeLocation.Before );
        }
        else
        {
          // Above the target level, only the last item of each tree is followed; any type other
          // than an orphan group or a placeholder means there is no orphan location.
          IMergedColumnEditorTreeNode parent = ( root.GetRightmost() ?? root ) as IMergedColumnEditorTreeNode;

          switch( parent.Value.DataItemType )
          {
            case MergedColumnEditorDataItemType.OrphanGroup:
            case MergedColumnEditorDataItemType.NoColumn:
            case MergedColumnEditorDataItemType.NoMergedColumn:
              currentLevel = parent.Children;
              break;
            default:
              return null;
          }
        }
      }

      return null;
    }

    private Row GetDataGridRowForItem( MergedColumnEditorDataItem item )
    {
      if( ( item == null ) || ( m_dataGridControl == null ) )
        return null;

      return m_dataGridControl.GetContainerFromItem( item ) as Xceed.Wpf.DataGrid.Row;
    }

    /// <summary>
    /// Looks for the cell whose field name equals the item's FieldName, which is the level column
    /// that shows the item's text, among realized cells only. Returns null when the row or the cell
    /// is not in view.
    /// </summary>
    private Cell GetDataGridCellForItem( MergedColumnEditorDataItem item )
    {
      string fieldName = ( item != null ) ? item.FieldName : null;

      if( string.IsNullOrEmpty( fieldName ) )
        return null;

      Xceed.Wpf.DataGrid.Row row = this.GetDataGridRowForItem( item );

      if( row == null )
        return null;

      return row.CellsInView.FirstOrDefault( cell => cell.FieldName == fieldName );
    }

    /// <summary>
    /// Focuses the cell with the inhibit flag raised, so any selection change the focus would cause
    /// is cancelled in OnDataGrid_SelectionChanging; the flag drops when the using block ends.
    /// </summary>
    private void SetFocus( Cell cell )
    {
      if( cell == null )
        return;

      using( m_inhibitSelectionChanged.Set() )
      {
        cell.Focus();
      }
    }

    /// <summary>
    /// Yes/No prompt with an empty caption, defaulting to No.
    /// </summary>
    private MessageBoxResult ShowRemovePopup()
    {
      return MessageBox.Show( this.RemoveMergedColumnsPopupText, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No );
    }

    /// <summary>
    /// The override cursor doubles as the drop state: No means the last drag move found no valid
    /// target, and null means it did. IsCannotDropCursorSet reads it back and treats any override
    /// cursor as a refusal.
    /// </summary>
    private void SetDropCursor( bool canDrop )
    {
      Mouse.OverrideCursor = ( !canDrop ) ? Cursors.No : null;
    }

    private void ResetDropCursor()
    {
      Mouse.OverrideCursor = null;
    }

    private bool IsCannotDropCursorSet()
    {
      return ( Mouse.OverrideCursor != null );
    }

    /// <summary>
    /// Pattern shared by most command handlers here: an event that is already handled is left
    /// alone; otherwise it is marked handled before evaluating. Show/hide needs at least one
    /// selected cluster, and the verifier must accept every one, so an empty selection leaves it
    /// false.
    /// </summary>
    private void OnCanShowHideColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      ToggleVisibilityVerifier verifier = new ToggleVisibilityVerifier();
      bool canShowHide = false;

      foreach( var item in GetSelectedClusters( GetDataItems( e.Parameter ) ) )
      {
        canShowHide = verifier.CanToggleVisibility( item );

        if( !canShowHide )
          break;
      }

      e.CanExecute = canShowHide;
    }

    /// <summary>
    /// The new state is the opposite of the first parameter item's own visibility, not of each
    /// cluster's, and it is applied to every selected cluster. Example: if the first item is
    /// hidden, all clusters become visible, including ones that already were.
    /// </summary>
    private void OnShowHideColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      List<MergedColumnEditorDataItem> items = GetDataItems( e.Parameter ).ToList();

      MergedColumnEditorDataItem selectedItem = items.FirstOrDefault();

      if( selectedItem == null )
        return;

      bool visible = !selectedItem.IsVisible;

      foreach( var item in GetSelectedClusters( items ) )
        this.ToggleVisibility( item, visible );
    }

    /// <summary>
    /// List box variant: the items are used directly, without reducing them to selected clusters.
    /// </summary>
    private void OnCanShowHideColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      ToggleVisibilityVerifier verifier = new ToggleVisibilityVerifier();
      bool canShowHide = false;

      foreach( var item in GetDataItems( e.Parameter ) )
      {
        canShowHide = verifier.CanToggleVisibility( item );

        if( !canShowHide )
          break;
      }

      e.CanExecute = canShowHide;
    }

    private void OnShowHideColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      List<MergedColumnEditorDataItem> items = GetDataItems( e.Parameter ).ToList();

      MergedColumnEditorDataItem selectedItem = items.FirstOrDefault();

      if( selectedItem == null )
        return;

      bool visible = !selectedItem.IsVisible;

      foreach( var item in items )
        this.ToggleVisibility( item, visible );
    }

    /// <summary>
    /// Requires CanAddMergedColumns and that every selected cluster be an orphan group or a merged
    /// column; with no clusters, the result stays false.
    /// </summary>
    private void OnCanAddColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canAdd = false;

      if( this.CanAddMergedColumns )
      {
        AddColumnVerifier verifier = new AddColumnVerifier();

        foreach( var item in GetSelectedClusters( GetDataItems( e.Parameter ) ) )
        {
          canAdd = verifier.CanAddColumn( item );

          if( !canAdd )
            break;
        }
      }

      e.CanExecute = canAdd;
    }

    /// <summary>
    /// Uses the first cluster as the model. A new column goes before an orphan group, which keeps
    /// the orphan group after it, and after any other model. If CreateNewItem returns null, the
    /// change set stays empty, so Update and the scroll do nothing.
    /// </summary>
    private void OnAddColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      ICollection<MergedColumnEditorDataItem> selectedItems = GetSelectedClusters( GetDataItems( e.Parameter ) );

      if( ( selectedItems != null ) && ( selectedItems.Count > 0 ) )
      {
        MergedColumnEditorDataItem model = selectedItems.First();

        ChangeSet changeSet = new ChangeSet();

        bool isOrphanGroup = ( model.DataItemType == MergedColumnEditorDataItemType.OrphanGroup );
        InsertionPoint insertionPoint = new InsertionPoint( model, isOrphanGroup ? RelativeLocation.Before : RelativeLocation.After );

        MergedColumnEditorDataItem newItem = this.CreateNewItem( insertionPoint, changeSet );

        this.Update( changeSet );
        this.ScheduleBringItemIntoView( newItem );
      }
    }

    private void OnCanAddColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canAdd = false;

      if( this.CanAddMergedColumns )
      {
        AddColumnVerifier verifier = new AddColumnVerifier();

        foreach( var item in GetDataItems( e.Parameter ) )
        {
          // Together with the verifier, which accepts only OrphanGroup and MergedColumn, this
          // admits only MergedColumn items.
          canAdd = ( ( item.DataItemType == MergedColumnEditorDataItemType.MergedColumn ) || ( item.DataItemType == MergedColumnEditorDataItemType.Column ) ) && verifier.CanAddColumn( item );

          if( !canAdd )
            break;
        }
      }

      e.CanExecute = canAdd;
    }

    /// <summary>
    /// Always inserts after the first item, then, once the list has caught up, selects and focuses
    /// the new item in the list box.
    /// </summary>
    private void OnAddColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      List<MergedColumnEditorDataItem> items = GetDataItems( e.Parameter ).ToList();

      if( ( items != null ) && ( items.Count > 0 ) )
      {
        MergedColumnEditorDataItem model = items.First();

        InsertionPoint insertionPoint = new InsertionPoint( model, RelativeLocation.After );

        ChangeSet changeSet = new ChangeSet();

        MergedColumnEditorDataItem newItem = this.CreateNewItem( insertionPoint, changeSet );

        this.Update( changeSet );
        this.ScheduleListBoxFocus( newItem );
      }
    }

    /// <summary>
    /// Ignores the command parameter and reads the grid's current selection instead.
    /// RemoveColumnVerifier accepts a merged column only when every column beneath it is movable.
    /// </summary>
    private void OnCanRemoveColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canRemove = false;

      if( this.CanRemoveMergedColumns && ( m_dataGridControl != null ) )
      {
        RemoveColumnVerifier verifier = new RemoveColumnVerifier();

        foreach( var item in GetSelectedClusters( GetDataItems( m_dataGridControl.SelectedItems ) ) )
        {
          canRemove = verifier.CanRemoveColumn( item );

          if( !canRemove )
            break;
        }
      }

      e.CanExecute = canRemove;
    }

    /// <summary>
    /// Asks for confirmation, then deletes each selected cluster, moving its real children into the
    /// orphan chain, and refreshes once for the whole batch.
    /// </summary>
    private void OnRemoveColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      ICollection<MergedColumnEditorDataItem> selectedItems = GetSelectedClusters( GetDataItems( m_dataGridControl.SelectedItems ) );

      if( selectedItems.Count <= 0 )
        return;

      MessageBoxResult result = this.ShowRemovePopup();
      if( result != MessageBoxResult.Yes )
        return;

      ChangeSet changeSet = new ChangeSet();

      foreach( var item in selectedItems )
        this.DeleteItem( item, changeSet );

      this.Update( changeSet );
    }

    /// <summary>
    /// Uses the list box's selection as it is, without cluster reduction.
    /// </summary>
    private void OnCanRemoveColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canRemove = false;

      if( this.CanRemoveMergedColumns && ( m_listBox != null ) )
      {
        RemoveColumnVerifier verifier = new RemoveColumnVerifier();

        foreach( var item in GetDataItems( m_listBox.SelectedItems ) )
        {
          canRemove = verifier.CanRemoveColumn( item );

          if( !canRemove )
            break;
        }
      }

      e.CanExecute = canRemove;
    }

    private void OnRemoveColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      if( m_listBox == null )
        return;

      List<MergedColumnEditorDataItem> selectedItems = GetDataItems( m_listBox.SelectedItems ).ToList();

      if( selectedItems.Count <= 0 )
        return;

      MessageBoxResult result = this.ShowRemovePopup();
      if( result != MessageBoxResult.Yes )
        return;

      ChangeSet changeSet = new ChangeSet();

      foreach( var item in selectedItems )
        this.DeleteItem( item, changeSet );

      this.Update( changeSet );
    }


    /// <summary>
    /// Moving up is possible only when every selected cluster has an earlier insertion point that
    /// the locator accepts.
    /// </summary>
    private void OnCanMoveColumnUp( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canMoveUp = false;

      MoveColumnPreviousLocator locator = new MoveColumnPreviousLocator();
      InsertionPoint insertionPoint = null;

      foreach( var item in GetSelectedClusters( GetDataItems( e.Parameter ) ) )
      {
        insertionPoint = locator.FindInsertionPoint( item );

        canMoveUp = ( insertionPoint != null );

        if( !canMoveUp )
          break;
      }

      e.CanExecute = canMoveUp;
    }

    /// <summary>
    /// Each cluster moves one step, top-most first, which keeps adjacent blocks together. From X,
    /// A, B with A and B selected, A goes above X, then B goes above X too, giving A, B, X. Moving
    /// B first would put it above A and then A back above B, leaving the block where it was.
    /// Afterwards, the first selected item among the clusters and their descendants is scrolled
    /// into view.
    /// </summary>
    private void OnMoveColumnUp( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var selectedClusters =
        from cluster
        in GetSelectedClusters( GetDataItems( e.Parameter ) )
        let index = m_dataItemsList.IndexOf( cluster )
        orderby index
        select new { cluster, index };

      List<MergedColumnEditorDataItem> hierarchyItems = selectedClusters.Select( pair => pair.cluster ).ToList();

      if( hierarchyItems.Count <= 0 )
        return;

      MoveColumnPreviousLocator locator = new MoveColumnPreviousLocator();
      ChangeSet changeSet = new ChangeSet();

      foreach( var item in hierarchyItems )
      {
        InsertionPoint insertionPoint = locator.FindInsertionPoint( item );

        if( insertionPoint != null )
        {
          this.RemoveItem( item, changeSet );
          this.InsertItem( item, insertionPoint, changeSet );
        }
      }

      this.Update( changeSet );
      ScheduleBringItemIntoView( GetSelectedItems( hierarchyItems ), true );
    }

    /// <summary>
    /// Mirror of the up check, using the next locator.
    /// </summary>
    private void OnCanMoveColumnDown( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      bool canMoveDown = false;

      MoveColumnNextLocator locator = new MoveColumnNextLocator();
      InsertionPoint insertionPoint = null;

      foreach( var item in GetSelectedClusters( GetDataItems( e.Parameter ) ) )
      {
        insertionPoint = locator.FindInsertionPoint( item );
        canMoveDown = ( insertionPoint != null );

        if( !canMoveDown )
          break;
      }

      e.CanExecute = canMoveDown;
    }

    /// <summary>
    /// Mirror of moving up: clusters go bottom-most first, by descending flat index, and the last
    /// selected item is scrolled into view.
    /// </summary>
    private void OnMoveColumnDown( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      var selectedClusters =
        from cluster
        in GetSelectedClusters( GetDataItems( e.Parameter ) )
        let index = m_dataItemsList.IndexOf( cluster )
        orderby index descending
        select new { cluster, index };

      List<MergedColumnEditorDataItem> hierarchyItems = selectedClusters.Select( pair => pair.cluster ).ToList();

      if( hierarchyItems.Count <= 0 )
        return;

      MoveColumnNextLocator locator = new MoveColumnNextLocator();
      ChangeSet changeSet = new ChangeSet();

      foreach( var item in hierarchyItems )
      {
        InsertionPoint insertionPoint = locator.FindInsertionPoint( item );

        if( insertionPoint != null )
        {
          this.RemoveItem( item, changeSet );
          this.InsertItem( item, insertionPoint, changeSet );
        }
      }

      this.Update( changeSet );
      this.ScheduleBringItemIntoView( GetSelectedItems( hierarchyItems ), false );
    }


    /// <summary>
    /// Renaming needs exactly one selected cluster, and it must be a merged column.
    /// </summary>
    private void OnCanRenameColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canRename = false;

      if( this.CanRenameMergedColumns )
      {
        ICollection<MergedColumnEditorDataItem> selectedItems = GetSelectedClusters( GetDataItems( e.Parameter ) );

        if( selectedItems.Count == 1 )
        {
          RenameColumnVerifier verifier = new RenameColumnVerifier();
          canRename = verifier.CanRenameColumn( selectedItems.Single() );
        }
      }

      e.CanExecute = canRename;
    }

    /// <summary>
    /// Renaming happens in the grid. The cell in the item's level column is focused without letting
    /// the grid change its selection, then put into edit mode, and the edit reaches the item's
    /// Content through ContentPropertyDescriptor. Nothing happens when that cell is not realized.
    /// </summary>
    private void OnRenameColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      ICollection<MergedColumnEditorDataItem> selectedItems = GetSelectedClusters( GetDataItems( e.Parameter ) );
      if( selectedItems.Count <= 0 )
        return;

      Cell cell = this.GetDataGridCellForItem( selectedItems.First() );

      if( cell != null )
      {
        this.SetFocus( cell );
        cell.BeginEdit();
      }
    }

    /// <summary>
    /// Uses the list box's single SelectedItem, which GetDataItems turns into zero or one item.
    /// </summary>
    private void OnCanRenameColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      bool canRename = false;

      if( this.CanRenameMergedColumns && ( m_listBox != null ) )
      {
        List<MergedColumnEditorDataItem> selectedItems = GetDataItems( m_listBox.SelectedItem ).ToList();

        if( selectedItems.Count == 1 )
        {
          MergedColumnEditorDataItem item = selectedItems.Single();
          RenameColumnVerifier verifier = new RenameColumnVerifier();
          canRename = verifier.CanRenameColumn( item );
        }
      }

      e.CanExecute = canRename;
    }

    /// <summary>
    /// Containers may be missing for items that are not generated; BeginRenameListBoxItem ignores a
    /// null container.
    /// </summary>
    private void OnRenameColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      if( m_listBox == null )
        return;

      MergedColumnEditorDataItem main = GetDataItems( m_listBox.SelectedItem ).ToList().FirstOrDefault();
      if( main == null )
        return;

      ListBoxItem listBoxItem = m_listBox.ItemContainerGenerator.ContainerFromItem( main ) as ListBoxItem;

      this.BeginRenameListBoxItem( listBoxItem );
    }

    private void OnCanCancelEditFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      e.CanExecute = true;
    }

    /// <summary>
    /// No e.Handled check is made here. The template's ListBox is used, because the binding on this
    /// control gives this as the sender.
    /// </summary>
    private void OnCancelEditFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      ListBox listBox = m_listBox;

      if( listBox == null )
        return;

      MergedColumnEditorDataItem main = listBox.SelectedItem as MergedColumnEditorDataItem;

      if( main == null )
        return;

      ListBoxItem listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem( main ) as ListBoxItem;

      this.CancelRenameListBoxItem( listBoxItem );

      this.ScheduleListBoxFocus( main );
    }

    private void OnCanApplyChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      e.CanExecute = true;
    }

    /// <summary>
    /// Writes the edited tree into the context's column manager inside one deferred update, then
    /// calls Close.
    /// </summary>
    private void OnApplyChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      DataGridContext context = DataGridControl.GetDataGridContext( this );

      ColumnHierarchyManager columnManager = ( context != null ) ? context.ColumnManager : null;

      if( columnManager == null )
        return;

      using( columnManager.DeferUpdate() )
      {
        // The fixed column count is saved here and restored at the end, so the moves below do not
        // change how many columns stay fixed.
        int fixedColumnCount = columnManager.GetFixedColumnCount();
        MergedHeaderCollection mergedHeaders = columnManager.MergedHeaders;

        // allowedColumns starts as every column now in the context, merged or plain, and
        // deniedColumns as every column the editor received through the column-chooser sets.
        // Matching items shrinks both sets. What is left in deniedColumns afterwards are chooser
        // columns that no longer appear in the tree, meaning deleted ones.
        HashSet<ColumnBase> allowedColumns = new HashSet<ColumnBase>();
        HashSet<ColumnBase> deniedColumns = new HashSet<ColumnBase>();

        for( int level = 0; level < mergedHeaders.Count; level++ )
        {
          MergedHeader mergedHeader = mergedHeaders[ level ];

          foreach( ColumnBase column in mergedHeader.MergedColumns )
            allowedColumns.Add( column );

          foreach( ColumnBase column in mergedHeader.ColumnChooserMergedColumns )
            deniedColumns.Add( column );
        }

        foreach( ColumnBase column in context.Columns )
          allowedColumns.Add( column );

        foreach( ColumnBase column in context.ColumnChooserColumns )
          deniedColumns.Add( column );

        // The flat list is in depth-first preorder, so each parent is placed before its children.
        // A source column the context does not hold, which is a merged column created in the
        // editor, is added to the merged header of its depth, and a depth outside the headers
        // throws. Each column is then placed after its previous sibling's source column, or under
        // its parent's source column when it is the first child.
        foreach( MergedColumnEditorDataItem item in m_dataItemsList )
        {
          ColumnBase column = item.SourceColumn;

          if( column != null )
          {
            if( !allowedColumns.Contains( column ) )
            {
              int level = item.Depth;

              if( ( level < 0 ) || ( level >= mergedHeaders.Count ) )
                throw new DataGridInternalException( "The merged header of a column could not be found.", context.DataGridControl );

              mergedHeaders[ level ].MergedColumns.Add( column );
            }
            else
            {
              allowedColumns.Remove( column );
              deniedColumns.Remove( column );
            }

            IBinaryTreeNode<MergedColumnEditorDataItem> previousItem = item.Node.GetPrevious();

            if( previousItem != null )
            {
              ColumnBase previousColumn = previousItem.Value.SourceColumn;
              context.MoveColumnAfter( column, previousColumn );
            }
            else
            {
              MergedColumnEditorDataItem parent = item.Parent;

              if( parent != null )
              {
                context.MoveColumnUnder( column, parent.SourceColumn );
              }
            }
          }
        }

        // Columns offered for editing but matched by no item were deleted in the editor and are
        // removed from whichever collection holds them.
        foreach( var property in deniedColumns )
        {
          ColumnCollection collection = property.ContainingCollection;

          if( collection != null )
            collection.Remove( property );
        }

        // Second pass, after all moves: visibility and title come from the item, so renames made
        // through Content become column titles.
        foreach( MergedColumnEditorDataItem item in m_dataItemsList )
        {
          ColumnBase column = item.SourceColumn;

          if( column != null )
          {
            column.Visible = item.IsVisible;
            column.Title = item.Content;
          }
        }

        columnManager.SetFixedColumnCount( fixedColumnCount );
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

    /// <summary>
    /// Calls Close without touching the context; every edit existed only in the editor's tree.
    /// </summary>
    private void OnCancelChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      this.Close();
    }

    /// <summary>
    /// Updates the cursor during a drag. A drop is allowed only when the pointer is over a grid
    /// item and every dragged item is movable and has the target's depth. The target must also sit
    /// at the root or under a merged column or orphan group, so a target under a placeholder is
    /// refused. With no dragged items, the cursor shows refusal.
    /// </summary>
    private void OnDragMove( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      bool canDrop = false;

      UIElement row = ( m_dataGridControl != null ) ? GetContainerUnderMouse<UIElement>( m_dataGridControl, getPosition ) : null;
      DependencyObject container = ( row != null ) ? DataGridControl.GetContainer( row ) : null;
      MergedColumnEditorDataItem targetDataItem = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

      if( targetDataItem != null )
      {
        MergedColumnEditorDataItem mainDataItem;
        foreach( var dataItem in GetDraggedItems( draggedElement, out mainDataItem ) )
        {
          canDrop = dataItem.IsMovable && ( dataItem.Depth == targetDataItem.Depth ) && ( ( targetDataItem.Parent == null ) || ( targetDataItem.Parent.DataItemType == MergedColumnEditorDataItemType.MergedColumn ) || ( targetDataItem.Parent.DataItemType == MergedColumnEditorDataItemType.OrphanGroup ) );

          if( !canDrop )
            break;
        }
      }

      this.SetDropCursor( canDrop );
    }

    /// <summary>
    /// Performs the drop. It gives up if the last move showed the refusal cursor, if no grid item
    /// is under the pointer, or if nothing is dragged or the target is the item under the drag.
    /// Dragged items are sorted by flat index. The upper half of the target row places them before
    /// it and the lower half after it. When the target is itself dragged, the items before it stay
    /// before and the ones after it go after, whichever half is used.
    /// </summary>
    private void OnDrop( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      if( ( m_dataGridControl == null ) || this.IsCannotDropCursorSet() )
        return;

      UIElement row = ( m_dataGridControl != null ) ? GetContainerUnderMouse<UIElement>( m_dataGridControl, getPosition ) : null;
      FrameworkElement container = ( row != null ) ? DataGridControl.GetContainer( row ) : null;
      MergedColumnEditorDataItem targetDataItem = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

      if( targetDataItem == null )
        return;

      MergedColumnEditorDataItem mainDataItem;
      ICollection<MergedColumnEditorDataItem> draggedItems = GetDraggedItems( draggedElement, out mainDataItem );

      if( ( draggedItems.Count <= 0 ) || ( targetDataItem == mainDataItem ) )
        return;

      var selectedClusters =
        from item in draggedItems
        let index = m_dataItemsList.IndexOf( item )
        orderby index
        select new { item, index };

      List<MergedColumnEditorDataItem> hierarchyItems = selectedClusters.Select( pair => pair.item ).ToList();

      if( hierarchyItems.Count <= 0 )
        return;

      // The pointer position relative to the target row decides the side, split at half the row's
      // actual height.
      Point p = getPosition( container );

      MoveColumnPreviousLocator movePreviousLocator = new MoveColumnPreviousLocator();
      MoveColumnNextLocator moveNextLocator = new MoveColumnNextLocator();

      ChangeSet changeSet = new ChangeSet();

      // Upper half. Items earlier than the target in the sorted list go, in ascending order, to
      // the first acceptable point before the target, each landing after the one before. If the
      // target is met, the loop stops and the remaining items go after it in descending order,
      // which also keeps their order. Example: dragging A and B onto T, which is not dragged,
      // gives A, B, T.
      if( p.Y <= ( container.ActualHeight / 2.0 ) )
      {
        int sibblingUnselectedItem = -1;

        for( int i = 0; i < hierarchyItems.Count; i++ )
        {
          sibblingUnselectedItem = i;

          MergedColumnEditorDataItem item = hierarchyItems[ i ];

          if( item == targetDataItem )
            break;

          InsertionPoint insertionPoint = movePreviousLocator.FindInsertionPoint( item, targetDataItem );

          if( insertionPoint != null )
          {
            this.RemoveItem( item, changeSet );
            this.InsertItem( item, insertionPoint, changeSet );
          }
        }

        for( int i = hierarchyItems.Count - 1; i > sibblingUnselectedItem; i-- )
        {
          MergedColumnEditorDataItem item = hierarchyItems[ i ];

          InsertionPoint insertionPoint = moveNextLocator.FindInsertionPoint( item, targetDataItem );

          if( insertionPoint != null )
          {
            this.RemoveItem( item, changeSet );
            this.InsertItem( item, insertionPoint, changeSet );
          }
        }
      }
      else
      {
        // Lower half, mirrored. Starting from the last sorted item, each goes right after the
        // target, which keeps their order. If the target is met, the earlier items go before it
        // instead. Example: dragging A and B onto T, which is not dragged, gives T, A, B.
        int firstUnselectedItem = hierarchyItems.Count;

        for( int i = hierarchyItems.Count - 1; i >= 0; i-- )
        {
          firstUnselectedItem = i;
          MergedColumnEditorDataItem item = hierarchyItems[ i ];

          if( item == targetDataItem )
            break;

          InsertionPoint insertionPoint = moveNextLocator.FindInsertionPoint( item, targetDataItem );

          if( insertionPoint != null )
          {
            this.RemoveItem( item, changeSet );
            this.InsertItem( item, insertionPoint, changeSet );
          }
        }

        for( int i = 0; i < firstUnselectedItem; i++ )
        {
          MergedColumnEditorDataItem item = hierarchyItems[ i ];

          InsertionPoint insertionPoint = movePreviousLocator.FindInsertionPoint( item, targetDataItem );

          if( insertionPoint != null )
          {
            this.RemoveItem( item, changeSet );
            this.InsertItem( item, insertionPoint, changeSet );
          }
        }
      }

      this.Update( changeSet );
      this.ScheduleBringItemIntoView( mainDataItem );
    }

    /// <summary>
    /// Cancels grid selection changes while the inhibit flag is raised.
    /// </summary>
    private void OnDataGrid_SelectionChanging( object sender, DataGridSelectionChangingEventArgs e )
    {
      e.Cancel = m_inhibitSelectionChanged.IsSet;
    }

    /// <summary>
    /// Turns a grid selection change into item IsSelected flags, then writes those flags back into
    /// the grid. Added and removed items of all selection ranges are collected, and
    /// UpdateItemsSelectionState applies the subtree rules using the grid's current item. The
    /// synchronization flag is then raised, so grid events caused by the write-back are ignored,
    /// and it is lowered once the dispatched write-back completes.
    /// </summary>
    private void OnDataGrid_SelectionChanged( object sender, DataGridSelectionChangedEventArgs e )
    {
      DataGridControl dataGridControl = sender as DataGridControl;
      if( dataGridControl == null )
        return;

      IList<SelectionInfo> selectionInfos = e.SelectionInfos;
      if( selectionInfos == null )
        return;

      if( m_isSynchronizingSelectedItems.IsSet )
        return;

      List<MergedColumnEditorDataItem> newSelectedItems = new List<MergedColumnEditorDataItem>();
      List<MergedColumnEditorDataItem> oldUnselectedItems = new List<MergedColumnEditorDataItem>();

      foreach( var selectionInfo in selectionInfos )
      {
        foreach( object oldUnselectedItemCandidate in selectionInfo.RemovedItems )
        {
          MergedColumnEditorDataItem oldUnselectedItem = oldUnselectedItemCandidate as MergedColumnEditorDataItem;

          if( oldUnselectedItem != null )
            oldUnselectedItems.Add( oldUnselectedItem );
        }

        foreach( object newSelectedItemCandidate in selectionInfo.AddedItems )
        {
          MergedColumnEditorDataItem newSelectedItem = newSelectedItemCandidate as MergedColumnEditorDataItem;

          if( newSelectedItem != null )
            newSelectedItems.Add( newSelectedItem );
        }
      }

      this.UpdateItemsSelectionState( newSelectedItems, oldUnselectedItems, new IListWrapper<MergedColumnEditorDataItem>(
        dataGridControl.SelectedItems ),
        dataGridControl.CurrentItem as MergedColumnEditorDataItem );

      IDisposable synchronization = m_isSynchronizingSelectedItems.Set();

      // The lambda disposes the flag once and clears the reference, so the disposal happens at
      // most once.
      this.SynchronizeSelectedItems( dataGridControl.SelectedItems ).Completed += ( s, args ) =>
      {
        if( synchronization != null )
        {
          synchronization.Dispose();
          synchronization = null;
        }
      };

    }

    /// <summary>
    /// Double-click renaming in the list box, allowed only for a merged column under the pointer
    /// and only while renaming is enabled.
    /// </summary>
    private void OnListBox_MouseDoubleClick( object sender, MouseButtonEventArgs e )
    {
      if( !( sender is ListBox ) )
        return;

      if( !this.CanRenameMergedColumns )
        return;

      ListBoxItem listBoxItem = GetContainerUnderMouse<ListBoxItem>( m_listBox, e.GetPosition );
      MergedColumnEditorDataItem dataItem = ( listBoxItem != null ) ? listBoxItem.Content as MergedColumnEditorDataItem : null;

      RenameColumnVerifier verifier = new RenameColumnVerifier();

      if( !verifier.CanRenameColumn( dataItem ) )
        return;

      this.BeginRenameListBoxItem( listBoxItem );
    }

    /// <summary>
    /// A single press on an already selected item, without Ctrl and outside edit mode, is marked
    /// handled so the list box does not change its selection; an existing multi-selection therefore
    /// survives to be dragged together. Double presses and Ctrl presses pass through, so
    /// double-click renaming and Ctrl toggling still work.
    /// </summary>
    private void OnListBox_PreviewMouseDown( object sender, MouseButtonEventArgs e )
    {
      ListBox listBox = sender as ListBox;

      if( ( listBox == null ) || ( e.ClickCount >= 2 ) )
        return;

      DependencyObject container = listBox.InputHitTest( e.GetPosition( listBox ) ) as DependencyObject;

      if( container == null )
        return;

      bool isControlPressed = ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control;

      ListBoxItem listBoxItem = TreeHelper.FindParent<ListBoxItem>( container );

      if( ( listBoxItem != null ) && listBoxItem.IsSelected && !isControlPressed )
      {
        MergedColumnEditorDataItem dataItem = listBoxItem.Content as MergedColumnEditorDataItem;

        if( ( dataItem != null ) && !dataItem.IsEditing )
          e.Handled = true;
      }
    }

    /// <summary>
    /// Any change of keyboard focus within the item while renaming commits the rename; both exit
    /// paths detach these handlers.
    /// </summary>
    private void ListBoxItem_IsKeyboardFocusWithinChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      this.EndRenameListBoxItem( sender as ListBoxItem );
    }

    /// <summary>
    /// Enter commits and Escape cancels the rename, and both keys are marked handled; other keys
    /// are left to normal processing.
    /// </summary>
    private void ListBoxItem_KeyDown( object sender, KeyEventArgs e )
    {
      switch( e.Key )
      {
        case Key.Enter:
          this.EndRenameListBoxItem( sender as ListBoxItem );
          break;
        case Key.Escape:
          this.CancelRenameListBoxItem( sender as ListBoxItem );
          break;
        default:
          return;
      }

      e.Handled = true;
    }

    #endregion

    #endregion

    #region Nested Types

    #region DragDropManager Class

    /// <summary>
    /// Drag manager for this control. It adds edge auto-scrolling on the grid's scroll viewer and
    /// forwards moves and drops to the owner's OnDragMove and OnDrop.
    /// </summary>
    private sealed class DragDropManager : DragSourceManagerBase
    {
      #region Fields

      private readonly MergedColumnEditorControl m_owner;
      private AutoScrollManager m_autoScrollManager;

      #endregion

      #region Constructors

      internal DragDropManager( MergedColumnEditorControl owner,
        UIElement draggedElement, AdornerLayer adorner, DataGridControl dataGridControl )
        : base( draggedElement, adorner, dataGridControl, false )
      {
        m_owner = owner;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Creates the auto-scroller only when the container is a grid with a scroll viewer; the
      /// threshold of 40 sets the width of the scrolling band used in OnDragMove.
      /// </summary>
      protected override void OnDragStart( Func<IInputElement, Point> getPosition )
      {
        base.OnDragStart( getPosition );

        m_autoScrollManager = null;

        DataGridControl dataGridControl = this.Container as DataGridControl;

        if( ( dataGridControl != null ) && ( dataGridControl.ScrollViewer != null ) )
        {
          m_autoScrollManager = new AutoScrollManager( dataGridControl.ScrollViewer )
          {
            AutoScrollThreshold = 40
          };
        }
      }

      /// <summary>
      /// Auto-scrolls while the pointer is in a band that runs from 40 pixels inside to 40 pixels
      /// outside each edge of the viewer: the outer rectangle is the viewer grown by 40 on every
      /// side, and the dead zone is the viewer shrunk by 40. Example with a viewer 300 high: y = 20
      /// or y = 320 scrolls, while y = 150 or y = 400 stops scrolling. The owner is then told about
      /// the move so it can update the cursor.
      /// </summary>
      protected override void OnDragMove( Func<IInputElement, Point> getPosition )
      {
        base.OnDragMove( getPosition );

        var scrollViewer = m_autoScrollManager.ScrollViewer;
        Point p = getPosition( scrollViewer );
        int padding = m_autoScrollManager.AutoScrollThreshold;
        Size size = scrollViewer.RenderSize;

        bool shouldStop = true;
        Rect zone = new Rect( new Point( -padding, -padding ), new Point( size.Width + padding, size.Height + padding ) );

        if( zone.Contains( p ) )
        {
          Rect deadZone = new Rect( new Point( padding, padding ), new Point( size.Width - padding, size.Height - padding ) );

          if( !deadZone.Contains( p ) )
          {
            m_autoScrollManager.Start();
            m_autoScrollManager.HandleMove( getPosition );

            shouldStop = false;
          }
        }

        if( shouldStop )
          m_autoScrollManager.Stop();

        m_owner.OnDragMove( getPosition, this.DraggedElement );
      }

      /// <summary>
      /// Stops and discards the scroller, then resets the override cursor so the refusal cursor
      /// does not outlive the drag.
      /// </summary>
      protected override void OnDragEnd( Func<IInputElement, Point> getPosition, bool drop )
      {
        m_autoScrollManager.Stop();
        m_autoScrollManager = null;

        base.OnDragEnd( getPosition, drop );

        m_owner.ResetDropCursor();
      }

      /// <summary>
      /// The base drop runs before the owner edits the tree.
      /// </summary>
      protected override void OnDrop( Func<IInputElement, Point> getPosition )
      {
        base.OnDrop( getPosition );
        m_owner.OnDrop( getPosition, this.DraggedElement );
      }

      #endregion
    }

    #endregion

    #region EmptyDisposable Class

    /// <summary>
    /// No-op disposable returned by DeferRefresh when there is no view.
    /// </summary>
    private sealed class EmptyDisposable : IDisposable
    {
      #region Non-public Methods

      void IDisposable.Dispose()
      {
      }

      #endregion
    }

    #endregion

    #region ToggleVisibilityVerifier Class

    /// <summary>
    /// Show/hide rule. A plain column can always be toggled. A merged column can be toggled only
    /// when it has at least one child and every child can, recursively. Orphan groups, placeholders
    /// and any other type cannot. So a merged column that holds only its placeholder branch cannot
    /// be toggled.
    /// </summary>
    private sealed class ToggleVisibilityVerifier
    {
      #region Non-public Methods

      internal bool CanToggleVisibility( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        MergedColumnEditorDataItemType type = item.DataItemType;

        switch( type )
        {
          case MergedColumnEditorDataItemType.Column:
            return true;

          case MergedColumnEditorDataItemType.MergedColumn:
            IMergedColumnEditorTreeNode node = item.Node;
            MergedColumnEditorTree children = ( node != null ) ? node.Children : null;
            bool result = false;

            if( children != null )
            {
              foreach( var child in children )
              {
                result = this.CanToggleVisibility( child );

                if( !result )
                  break;
              }
            }

            return result;

          default:
            return false;
        }
      }

      #endregion
    }

    #endregion

    #region AddColumnVerifier Class

    /// <summary>
    /// New merged columns can be added only next to a merged column or an orphan group.
    /// </summary>
    private sealed class AddColumnVerifier
    {
      #region Non-public Methods

      internal bool CanAddColumn( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        MergedColumnEditorDataItemType type = item.DataItemType;

        switch( type )
        {
          case MergedColumnEditorDataItemType.OrphanGroup:
          case MergedColumnEditorDataItemType.MergedColumn:
            return true;

          default:
            return false;
        }
      }

      #endregion
    }

    #endregion

    #region RemoveColumnVerifier Class

    /// <summary>
    /// Removal rule, checked from the top item down. The top must be a merged column. Below it,
    /// plain columns must be movable, nested merged columns follow the same check, placeholders are
    /// accepted, and any other type, such as an orphan group, refuses. A merged column without a
    /// child tree is removable.
    /// </summary>
    private sealed class RemoveColumnVerifier
    {
      #region Non-public Methods

      internal bool CanRemoveColumn( MergedColumnEditorDataItem item )
      {
        return this.CanRemoveColumn( item, true );
      }

      private bool CanRemoveColumn( MergedColumnEditorDataItem item, bool startAtItem )
      {
        if( item == null )
          return false;

        MergedColumnEditorDataItemType type = item.DataItemType;

        switch( type )
        {
          case MergedColumnEditorDataItemType.Column:
            return !startAtItem && item.IsMovable;

          case MergedColumnEditorDataItemType.MergedColumn:
            IMergedColumnEditorTreeNode node = item.Node;
            MergedColumnEditorTree children = ( node != null ) ? node.Children : null;
            bool result = true;

            if( children != null )
            {
              foreach( var child in children )
              {
                result = this.CanRemoveColumn( child, false );

                if( !result )
                  break;
              }
            }

            return result;

          case MergedColumnEditorDataItemType.NoMergedColumn:
          case MergedColumnEditorDataItemType.NoColumn:
            return !startAtItem;

          default:
            return false;
        }
      }

      #endregion
    }

    #endregion

    #region RenameColumnVerifier Class

    /// <summary>
    /// Only merged columns can be renamed.
    /// </summary>
    private sealed class RenameColumnVerifier
    {
      #region Non-public Methods

      internal bool CanRenameColumn( MergedColumnEditorDataItem item )
      {
        return ( item != null ) && ( item.DataItemType == MergedColumnEditorDataItemType.MergedColumn );
      }

      #endregion
    }

    #endregion

    #region MoveColumnPreviousLocator Class

    /// <summary>
    /// Finds where a movable item goes when moved backward. For a plain move, the first candidate
    /// is before the item's previous sibling; with a separate startAt, it is before startAt itself.
    /// It then walks insertion points backward and returns the first one not inside a
    /// NoMergedColumn that is neither before a FirstUndraggable item, nor after a LastUndraggable
    /// one, nor just ahead of a FirstUndraggable next sibling. Returns null when there is none or
    /// the item is not movable.
    /// </summary>
    private sealed class MoveColumnPreviousLocator
    {
      #region Non-public Methods

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item )
      {
        return this.FindInsertionPoint( item, item );
      }

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item, MergedColumnEditorDataItem startAt )
      {
        if( ( item == null ) || !item.IsMovable )
          return null;

        for( InsertionPoint current = GetPreviousInsertionPoint( new InsertionPoint( startAt, ( item == startAt ) ? RelativeLocation.Before : RelativeLocation.After ) ); current != null; current = GetPreviousInsertionPoint( current ) )
        {
          MergedColumnEditorDataItem target = current.Target;

          if( ( target.Parent == null ) || ( target.Parent.DataItemType != MergedColumnEditorDataItemType.NoMergedColumn ) )
          {
            if( ( current.Location == RelativeLocation.Before ) && ( target.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) )
              continue;
            if( ( current.Location == RelativeLocation.After ) )
            {
              MergedColumnEditorDataItem sibling = target.Node.GetNext()?.Value;

              if( ( ( sibling != null ) && ( sibling.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) ) || ( target.DraggableStatus == ColumnDraggableStatus.LastUndraggable ) )
                continue;
            }

            return current;
          }
        }

        return null;
      }

      /// <summary>
      /// One step backward: after X becomes before X, and before X becomes before X's previous
      /// sibling. At the start of a branch, it climbs to the branch's owner and walks back from
      /// there until it finds a preceding item with children, then returns after that item's last
      /// child. Example: P1 holds A and B, P2 holds C. Stepping back from before C gives after B,
      /// so C moves to the end of P1.
      /// </summary>
      private static InsertionPoint GetPreviousInsertionPoint( InsertionPoint current )
      {
        IMergedColumnEditorTreeNode node = ( current != null ) ? current.Target.Node : null;

        if( node == null )
          return null;

        if( current.Location == RelativeLocation.After )
          return new InsertionPoint( current.Target, RelativeLocation.Before );

        IBinaryTreeNode<MergedColumnEditorDataItem> previous = node.GetPrevious();

        if( previous != null )
          return new InsertionPoint( previous.Value, RelativeLocation.Before );

        var mergedCnd = ( node.Tree as MergedColumnEditorTree );
        var parentCnd = ( mergedCnd != null ) ? mergedCnd.Owner : null;

        if( parentCnd != null )
        {
          for( InsertionPoint current2 = GetPreviousInsertionPoint( new InsertionPoint( parentCnd, RelativeLocation.Before ) ); current2 != null; current2 = GetPreviousInsertionPoint( current2 ) )
          {
            IMergedColumnEditorTreeNode parent = ( current2.Target != null ) ? current2.Target.Node : null;
            MergedColumnEditorTree children = ( parent != null ) ? parent.Children : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> root = ( children != null ) ? children.Root : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> last = ( root != null ) ? ( root.GetRightmost() ?? root ) : null;

            if( last != null )
              return new InsertionPoint( last.Value, RelativeLocation.After );
          }
        }

        return null;
      }

      #endregion
    }

    #endregion

    #region MoveColumnNextLocator Class

    /// <summary>
    /// Mirror of the previous locator for forward moves, with the same acceptance rules. For a
    /// plain move, the first candidate is after the next sibling; with a separate startAt, it is
    /// after startAt itself.
    /// </summary>
    private sealed class MoveColumnNextLocator
    {
      #region Non-public Methods

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item )
      {
        return this.FindInsertionPoint( item, item );
      }

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item, MergedColumnEditorDataItem startAt )
      {
        if( ( item == null ) || !item.IsMovable )
          return null;

        for( InsertionPoint current = GetNextInsertionPoint( new InsertionPoint( startAt, ( item == startAt ) ? RelativeLocation.After : RelativeLocation.Before ) ); current != null; current = GetNextInsertionPoint( current ) )
        {
          MergedColumnEditorDataItem target = current.Target;

          if( ( target.Parent == null ) || ( target.Parent.DataItemType != MergedColumnEditorDataItemType.NoMergedColumn ) )
          {
            if( ( current.Location == RelativeLocation.Before ) && ( target.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) )
              continue;
            if( ( current.Location == RelativeLocation.After ) )
            {
              MergedColumnEditorDataItem sibling = target.Node.GetNext()?.Value;

              if( ( ( sibling != null ) && ( sibling.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) ) || ( target.DraggableStatus == ColumnDraggableStatus.LastUndraggable ) )
                continue;
            }

            return current;
          }
        }

        return null;
      }

      /// <summary>
      /// One step forward: before X becomes after X, and after X becomes after X's next sibling. At
      /// the end of a branch, it walks forward from the owner to the next item with children and
      /// returns before its first child. Example: P1 holds A and B, P2 holds C. Stepping forward
      /// from after B gives before C, so B moves to the front of P2.
      /// </summary>
      private static InsertionPoint GetNextInsertionPoint( InsertionPoint current )
      {
        IMergedColumnEditorTreeNode node = ( current != null ) ? current.Target.Node : null;

        if( node == null )
          return null;

        if( current.Location == RelativeLocation.Before )
          return new InsertionPoint( current.Target, RelativeLocation.After );

        IBinaryTreeNode<MergedColumnEditorDataItem> next = node.GetNext();

        if( next != null )
          return new InsertionPoint( next.Value, RelativeLocation.After );

        var tree = ( node.Tree as MergedColumnEditorTree );
        var parentCandidate = ( tree != null ) ? tree.Owner : null;

        if( parentCandidate != null )
        {
          for( InsertionPoint current2 = GetNextInsertionPoint( new InsertionPoint( parentCandidate, RelativeLocation.After ) ); current2 != null; current2 = GetNextInsertionPoint( current2 ) )
          {
            IMergedColumnEditorTreeNode parent = ( current2.Target != null ) ? current2.Target.Node : null;
            MergedColumnEditorTree children = ( parent != null ) ? parent.Children : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> root = ( children != null ) ? children.Root : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> first = ( root != null ) ? ( root.GetLeftmost() ?? root ) : null;

            if( first != null )
              return new InsertionPoint( first.Value, RelativeLocation.Before );
          }
        }

        return null;
      }

      #endregion
    }

    #endregion

    #region RelativeLocation Enum

    private enum RelativeLocation
    {
      Before,
      After
    }

    #endregion

    #region InsertionPoint Class

    /// <summary>
    /// Immutable pair of a non-null target item and a side of that item.
    /// </summary>
    private sealed class InsertionPoint
    {
      #region Constructors

      internal InsertionPoint( MergedColumnEditorDataItem target, RelativeLocation location )
      {
        if( target == null )
          throw new ArgumentNullException( "target" );

        this.Target = target;
        this.Location = location;
      }

      #endregion

      #region Properties

      internal MergedColumnEditorDataItem Target
      {
        get;
        private set;
      }

      internal RelativeLocation Location
      {
        get;
        private set;
      }

      #endregion
    }

    #endregion

    #region ChangeSet Class

    /// <summary>
    /// Tracks only whether anything changed: IsEmpty starts true, turns false at the first non-null
    /// item added, and never turns back. The items themselves are not kept.
    /// </summary>
    private sealed class ChangeSet
    {
      #region Methods

      internal void Add( MergedColumnEditorDataItem item )
      {
        this.IsEmpty = this.IsEmpty && ( item == null );
      }

      #endregion

      #region Properties

      internal bool IsEmpty
      {
        get;
        private set;
      } = true;

      #endregion
    }

    #endregion

    #region DataItemListBase Class

    /// <summary>
    /// Read-only list facade over an observable collection. Every mutator throws
    /// NotSupportedException, and the inner collection's change events are raised again as this
    /// list's own. Subclasses supply the wanted contents through GetItems, and Refresh edits the
    /// inner collection in place to match, so consumers see individual adds, removes and moves
    /// rather than a reset.
    /// </summary>
    private abstract class DataItemListBase : IList<MergedColumnEditorDataItem>, IList, System.Collections.Specialized.INotifyCollectionChanged
    {
      #region Constructors

      protected DataItemListBase()
      {
        m_items.CollectionChanged += this.OnItemsCollectionChanged;
      }

      #endregion

      #region Properties

      public int Count
      {
        get
        {
          return m_items.Count;
        }
      }

      public MergedColumnEditorDataItem this[ int index ]
      {
        get
        {
          return m_items[ index ];
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      public bool IsReadOnly
      {
        get
        {
          return true;
        }
      }

      #endregion

      #region Methods

      protected abstract IEnumerable<MergedColumnEditorDataItem> GetItems();

      public int IndexOf( MergedColumnEditorDataItem item )
      {
        return m_items.IndexOf( item );
      }

      public void Insert( int index, MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void RemoveAt( int index )
      {
        throw new NotSupportedException();
      }

      public void Add( MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void Clear()
      {
        throw new NotSupportedException();
      }

      public bool Contains( MergedColumnEditorDataItem item )
      {
        return m_items.Contains( item );
      }

      public bool Remove( MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void CopyTo( MergedColumnEditorDataItem[] array, int index )
      {
        m_items.CopyTo( array, index );
      }

      public IEnumerator<MergedColumnEditorDataItem> GetEnumerator()
      {
        return m_items.GetEnumerator();
      }

      protected virtual void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
      {
        if( this.CollectionChanged != null )
          this.CollectionChanged( this, e );
      }

      /// <summary>
      /// Reconciles the inner collection with GetItems using the added, removed and moved sets that
      /// Diff fills. The first pass runs only when something was added or removed and walks old and
      /// new together. Removed old items are deleted, added new items inserted, moved items skipped
      /// on either side, and anything else must match or an exception is thrown. The second pass
      /// runs only when something moved and reorders the survivors.
      /// </summary>
      internal void Refresh()
      {
        HashSet<MergedColumnEditorDataItem> addedItems = new HashSet<MergedColumnEditorDataItem>();
        HashSet<MergedColumnEditorDataItem> removedItems = new HashSet<MergedColumnEditorDataItem>();
        HashSet<MergedColumnEditorDataItem> movedItems = new HashSet<MergedColumnEditorDataItem>();

        List<MergedColumnEditorDataItem> currentItems = this.GetItems().ToList();

        m_items.Diff( currentItems, addedItems, removedItems, movedItems );

        if( addedItems.Count > 0 || removedItems.Count > 0 )
        {
          int previousCount = 0;
          int currentCount = 0;

          while( currentCount < currentItems.Count )
          {
            if( previousCount < m_items.Count )
            {
              MergedColumnEditorDataItem actual = m_items[ previousCount ];
              MergedColumnEditorDataItem expected = currentItems[ currentCount ];

              if( removedItems.Contains( actual ) )
              {
                m_items.RemoveAt( previousCount );
              }
              else if( movedItems.Contains( actual ) )
              {
                previousCount++;
              }
              else if( addedItems.Contains( expected ) )
              {
                m_items.Insert( previousCount, expected );
                previousCount++;
                currentCount++;
              }
              else if( movedItems.Contains( expected ) )
              {
                currentCount++;
              }
              else
              {
                if( !object.Equals( actual, expected ) )
                  throw new DataGridInternalException( "Unexpected item found." );

                previousCount++;
                currentCount++;
              }
            }
            else
            {
              MergedColumnEditorDataItem expected = currentItems[ currentCount ];

              if( addedItems.Contains( expected ) )
              {
                m_items.Insert( previousCount, expected );
                previousCount++;
              }
              else if( !movedItems.Contains( expected ) )
              {
                throw new DataGridInternalException( "Unexpected item found." );
              }

              currentCount++;
            }
          }

          while( previousCount < m_items.Count )
          {
            MergedColumnEditorDataItem actual = m_items[ previousCount ];

            if( removedItems.Contains( actual ) )
            {
              m_items.RemoveAt( previousCount );
            }
            else if( movedItems.Contains( actual ) )
            {
              previousCount++;
            }
            else
            {
              throw new DataGridInternalException( "Unexpected item found." );
            }
          }
        }

        // Reordering. Equal items advance together. When the expected item is marked moved, it is
        // pulled from later in the collection into place, and finding it at or before the cursor
        // throws. Otherwise, the out-of-place current item is pushed to the end. Example, if A is
        // marked moved going from A, B, C to B, A, C: A is pushed to the end (B, C, A), B matches,
        // and A is pulled in before C.
        if( movedItems.Count > 0 )
        {
          int previousCount = 0;
          int currentCount = 0;

          while( ( previousCount < m_items.Count ) && ( currentCount < currentItems.Count ) )
          {
            MergedColumnEditorDataItem actual = m_items[ previousCount ];
            MergedColumnEditorDataItem expected = currentItems[ currentCount ];

            if( object.Equals( actual, expected ) )
            {
              previousCount++;
              currentCount++;
            }
            else if( movedItems.Contains( expected ) )
            {
              int index = m_items.IndexOf( expected );

              if( index <= previousCount )
                throw new DataGridInternalException( "The item to move was not detected earlier." );

              m_items.Move( index, previousCount );

              previousCount++;
              currentCount++;
            }
            else
            {
              m_items.Move( previousCount, m_items.Count - 1 );
            }
          }
        }
      }

      private void OnItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
        this.OnCollectionChanged( e );
      }

      #region Non-public IList Implementation

      int IList.Add( object value )
      {
        throw new NotSupportedException();
      }

      bool IList.Contains( object value )
      {
        return this.Contains( ( MergedColumnEditorDataItem )value );
      }

      int IList.IndexOf( object value )
      {
        return this.IndexOf( ( MergedColumnEditorDataItem )value );
      }

      void IList.Insert( int index, object value )
      {
        throw new NotSupportedException();
      }

      void IList.Remove( object value )
      {
        throw new NotSupportedException();
      }

      void ICollection.CopyTo( Array array, int index )
      {
        ( ( ICollection )m_items ).CopyTo( array, index );
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }

      #endregion

      #endregion

      #region Events

      public event NotifyCollectionChangedEventHandler CollectionChanged;

      #endregion

      #region Non-public Properties

      bool IList.IsFixedSize
      {
        get
        {
          return false;
        }
      }

      object IList.this[ int index ]
      {
        get
        {
          return this[ index ];
        }
        set
        {
          this[ index ] = ( MergedColumnEditorDataItem )value;
        }
      }

      object ICollection.SyncRoot
      {
        get
        {
          return ( ( ICollection )m_items ).SyncRoot;
        }
      }

      bool ICollection.IsSynchronized
      {
        get
        {
          return false;
        }
      }

      #endregion

      #region Fields

      private readonly System.Collections.ObjectModel.ObservableCollection<MergedColumnEditorDataItem> m_items = new System.Collections.ObjectModel.ObservableCollection<MergedColumnEditorDataItem>();

      #endregion
    }

    #endregion

    #region DataItemList Class

    /// <summary>
    /// List of every item in the tree; the constructor fills it with an initial Refresh.
    /// </summary>
    private sealed class DataItemList : DataItemListBase
    {
      #region Constructors

      internal DataItemList( MergedColumnEditorTree source )
      {
        if( source == null )
          throw new ArgumentNullException( "source" );

        this.Source = source;
        this.Refresh();
      }

      #endregion

      #region Methods

      /// <summary>
      /// Depth-first preorder: every item is yielded before its children, and siblings follow tree
      /// order. An explicit stack of enumerators stands in for recursion, and each enumerator is
      /// disposed once it is exhausted.
      /// </summary>
      protected override IEnumerable<MergedColumnEditorDataItem> GetItems()
      {
        Stack<IEnumerator<MergedColumnEditorDataItem>> stack = new Stack<IEnumerator<MergedColumnEditorDataItem>>();

        stack.Push( this.Source.GetEnumerator() );

        while( stack.Count > 0 )
        {
          IEnumerator<MergedColumnEditorDataItem> current = stack.Peek();

          if( current.MoveNext() )
          {
            MergedColumnEditorDataItem item = current.Current;

            yield return item;

            stack.Push( item.Children.GetEnumerator() );
          }
          else
          {
            stack.Pop();
            current.Dispose();
          }
        }
      }

      #endregion

      #region Properties

      internal MergedColumnEditorTree Source
      {
        get;
        private set;
      }

      #endregion
    }

    #endregion

    #region DataItemLevelList Class

    /// <summary>
    /// Filtered and sorted list over another item list. It refreshes in full whenever the source
    /// raises CollectionChanged, and, when registered with PropertyChangedEventManager, when an
    /// item's Content or all of its properties change.
    /// </summary>
    private sealed class DataItemLevelList : DataItemListBase, System.Windows.IWeakEventListener
    {
      #region Constructors

      /// <summary>
      /// Fills itself once, then subscribes to the source so every later source change triggers a
      /// full Refresh.
      /// </summary>
      internal DataItemLevelList( IList<MergedColumnEditorDataItem> source, int level, string criterion )
      {
        if( source == null )
          throw new ArgumentNullException( "source" );

        m_source = source;
        m_level = level;
        m_criterion = criterion;

        this.Refresh();

        INotifyCollectionChanged notify = source as INotifyCollectionChanged;

        if( notify != null )
        {
          notify.CollectionChanged += new NotifyCollectionChangedEventHandler( this.OnSourceCollectionChanged );
        }
      }

      #endregion

      #region Methods

      private void OnSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
        this.Refresh();
      }

      /// <summary>
      /// An empty property name means all properties changed, so it refreshes too.
      /// </summary>
      private void OnItemPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
        object item = sender as MergedColumnEditorDataItem;

        if( item == null )
          return;

        string propertyName = e.PropertyName;

        if( string.IsNullOrEmpty( propertyName ) || ( propertyName == "Content" ) )
          this.Refresh();
      }

      bool System.Windows.IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
      {
        if( typeof( PropertyChangedEventManager ) == managerType )
          OnItemPropertyChanged( sender, ( PropertyChangedEventArgs )e );
        else
          return false;

        return true;
      }

      /// <summary>
      /// Keeps only items whose Content is a string. A level of 0 or more keeps merged columns and
      /// columns at exactly that depth, and a negative level keeps every plain column at any depth.
      /// A non-empty criterion then keeps items whose text contains it, comparing both lowered with
      /// ToLowerInvariant, so Pri matches price. The result is ordered by Content.
      /// </summary>
      protected override IEnumerable<MergedColumnEditorDataItem> GetItems()
      {
        var stringItems = m_source.Where( item => item.Content is string );

        IEnumerable<MergedColumnEditorDataItem> items = ( m_level >= 0 ) ? from item in stringItems
        where
          ( ( item.DataItemType == MergedColumnEditorDataItemType.MergedColumn ) ||
          ( item.DataItemType == MergedColumnEditorDataItemType.Column ) ) &&
          ( item.Depth == m_level )
        select item : from item in stringItems
        where
          ( item.DataItemType == MergedColumnEditorDataItemType.Column )
        select item;

        if( !string.IsNullOrEmpty( m_criterion ) )
        {
          string match = m_criterion.ToLowerInvariant();

          items = from item in items
          where ( ( ( string )item.Content ).ToLowerInvariant().Contains( match ) )
          select item;
        }

        return from item in items
        orderby item.Content
        select item;
      }

      #endregion

      #region Fields

      private readonly int m_level;
      private readonly string m_criterion;
      private readonly IList<MergedColumnEditorDataItem> m_source;

      #endregion
    }

    #endregion

    #region ContentPropertyDescriptor Class

    /// <summary>
    /// Exposes an item's Content under one level's property name. It binds to an item only when the
    /// item's FieldName equals that name; other items read null and ignore writes. Example: for
    /// Level1, an item whose FieldName is Level1 shows and edits its Content there, while a Level0
    /// item shows nothing. Reads and writes go through reflection on
    /// MergedColumnEditorDataItem.Content, which also decides IsReadOnly and PropertyType.
    /// </summary>
    private sealed class ContentPropertyDescriptor : PropertyDescriptor
    {
      #region Constructors

      /// <summary>
      /// The base name is always Content; the level name lives in m_propertyName and in the
      /// DataGridItemProperty that wraps this descriptor.
      /// </summary>
      internal ContentPropertyDescriptor( string propertyName )
        : base( "Content", null )
      {
        m_propertyName = propertyName;
        m_propertyInfo = typeof( MergedColumnEditorDataItem ).GetProperty( "Content" );
      }

      #endregion

      #region Methods

      public override bool CanResetValue( object component )
      {
        return false;
      }

      public override void ResetValue( object component )
      {
        throw new NotSupportedException();
      }

      public override object GetValue( object component )
      {
        if( !this.IsBound( component ) )
          return null;

        return m_propertyInfo.GetValue( component, null );
      }

      public override void SetValue( object component, object value )
      {
        if( !this.IsBound( component ) )
          return;

        m_propertyInfo.SetValue( component, value, null );
      }

      public override bool ShouldSerializeValue( object component )
      {
        return false;
      }

      private bool IsBound( object component )
      {
        MergedColumnEditorDataItem item = component as MergedColumnEditorDataItem;
        return ( item != null ) && object.Equals( m_propertyName, item.FieldName );
      }

      #endregion

      #region Properties

      public override Type ComponentType
      {
        get
        {
          return m_propertyInfo.DeclaringType;
        }
      }

      public override bool IsReadOnly
      {
        get
        {
          return !m_propertyInfo.CanWrite;
        }
      }

      public override Type PropertyType
      {
        get
        {
          return m_propertyInfo.PropertyType;
        }
      }

      #endregion

      #region Fields

      private readonly string m_propertyName;
      private readonly PropertyInfo m_propertyInfo;

      #endregion
    }

    #endregion

    #endregion
  }
}
