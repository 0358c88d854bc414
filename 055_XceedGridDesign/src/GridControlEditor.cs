/*
 * Runs the design-time surface for a grid. The editor is a themed child control laid over the
 * persisted GridControl, and it builds a second grid, IDEGridControl, made of editor elements that
 * mirror the persisted one. Two hashtables map editor elements back to the components they stand
 * for. Designer services are given through property setters, which hook or unhook their events.
 * Each add verb follows the same path: create a component through the designer host, add it to the
 * persisted collection (usually between OnComponentChanging and OnComponentChanged), then add a
 * matching editor to the IDE grid and select the new component. The m_addingFromVerb and
 * m_preventBuild counters suppress reentrant handling while this happens, and BeginDrag starts a
 * row drag shown by a floating snapshot window.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Xceed.Grid;
using Xceed.Grid.Collections;
using System.Reflection;
using Xceed.Utils.Windows;


namespace Xceed.Grid.Design
{
  [ToolboxItem( false )]
  internal partial class GridControlEditor : Xceed.UI.ThemedControl
  {
    #region Constructors

    /// <summary>
    /// Runs once per AppDomain. It loads the deleted icon from an embedded resource found relative
    /// to GridControlEditor's namespace and converts it to a Bitmap that all instances share. It
    /// also creates the single EditorMouseHook that every instance registers with in its
    /// constructor and unregisters from in Dispose.
    /// </summary>
    static GridControlEditor()
    {
      GridControlEditor.m_deletedBitmap = new Icon( typeof( GridControlEditor ), "Bitmaps.Deleted.ico" ).ToBitmap();
      GridControlEditor.MouseHook = new GridControlEditor.EditorMouseHook();
    }

    /// <summary>
    /// The designer's control must be a GridControl, or the constructor throws before touching
    /// anything. The editor then places itself over that grid. It creates and configures
    /// IDEGridControl: virtualization off, not selectable, detail grids synchronized, row selector
    /// pane hidden. Only after that does it call AddGridComponents and register with the shared
    /// mouse hook.
    /// </summary>
    public GridControlEditor( GridControlDesigner gridDesigner )
    {
      m_gridDesigner = gridDesigner;
      Control designerControl = gridDesigner.Control;
      // Stays false until the designer host reports that loading is complete. Read through
      // LoadCompleted.
      m_loadCompleted = false;

      if( ! ( designerControl is GridControl ) )
      {
        // This error currently occurs if you implement the GridControlDesigner
        // but don't create the associated toolbox item.  This will disallow you
        // from dragging and dropping the grid into the designer itself.  Therefore,
        // this exception will be thrown.
        throw new Exception( "An internal error has occurred in the Grid Designer. Make sure that the Copy Local property of the Xceed.Grid reference is set to false." );
      }

      this.BackColor = SystemColors.AppWorkspace;
      m_gridToolTip = new ToolTip();

      // Once the editor is added to the persisted grid's Controls, PersistedGridControl (a cast of
      // Parent) resolves to that grid.
      designerControl.Controls.Add( this );

      // Bringing the editor to the front at (0, 0) makes it cover the persisted grid it is hosted
      // in.
      this.BringToFront();
      this.Left = 0;
      this.Top = 0;

      // Lets the editor react whenever the persisted grid's size changes.
      designerControl.Resize += new EventHandler( GridControl_Resize );

      IDEGridControl = new GridControl( typeof( GridControlEditor ), new RowSelectorPane(), new FixedColumnSplitter() );
      IDEGridControl.UIVirtualizationMode = UIVirtualizationMode.Disabled;
      IDEGridControl.CanSelect = false;
      IDEGridControl.SynchronizeDetailGrids = true;
      IDEGridControl.RowSelectorPane.Visible = false;

      // Fixed painting issue of the Grid loading indicator.
      IDEGridControl.Paint += new PaintEventHandler( IDEGridControlLoading_Paint );

      this.AddGridComponents();

      // Paired with the Unregister call in Dispose.
      GridControlEditor.MouseHook.Register( this );
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Detaches every handler that the service setters attached, so the designer services stop
    /// calling into a disposed editor. It also disposes the selection glyph and leaves the shared
    /// mouse hook. Nothing runs when disposing is false, other than the base call.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // Drag/drop state is reset first, before any service is released.
        ResetDropTarget();

        if( m_selectionService != null )
          m_selectionService.SelectionChanged -= new EventHandler( m_selectionService_SelectionChanged );

        if( m_changeService != null )
        {
          // A new delegate removes the earlier subscription because delegates compare equal when
          // they have the same target and method.
          m_changeService.ComponentRemoving -= new ComponentEventHandler( m_changeService_ComponentRemoving );
          m_changeService.ComponentRemoved -= new ComponentEventHandler( m_changeService_ComponentRemoved );
          m_changeService.ComponentChanging -= new ComponentChangingEventHandler( m_changeService_ComponentChanging );
          m_changeService.ComponentChanged -= new ComponentChangedEventHandler( m_changeService_ComponentChanged );
          m_changeService.ComponentAdding -= new ComponentEventHandler( m_changeService_ComponentAdding );
          m_changeService.ComponentAdded -= new ComponentEventHandler( m_changeService_ComponentAdded );
        }

        if( m_designerHost != null )
          m_designerHost.LoadComplete -= new EventHandler( m_designerHost_LoadComplete );

        if( m_gridSelectionGlyph != null )
          m_gridSelectionGlyph.Dispose();

        GridControlEditor.MouseHook.Unregister( this );
      }

      base.Dispose( disposing );
    }
    #endregion Dispose

    #region Public Static Properties

    /// <summary>
    /// Returns the one bitmap created in the static constructor. Every caller gets the same
    /// instance, so no caller should dispose it.
    /// </summary>
    public static Bitmap DeletedBitmap
    {
      get
      {
        return GridControlEditor.m_deletedBitmap;
      }
    }
    #endregion Public Static Properties

    #region Private Fields

    /// <summary>
    /// These handlers are stored as fields so that the same delegate instance can be queued and
    /// later removed.
    /// </summary>
    private EventHandler m_delayedUpdateGroupingHandler;
    private EventHandler m_delayedBuildHandler;
    private EventHandler m_delayedLoadIDEGridHandler;
    /// <summary>
    /// Each hashtable maps an editor element to the component it represents. GetComponentOfEditor
    /// checks the built dictionary first and this one second.
    /// </summary>
    private Hashtable m_templateEditorDictionary = new Hashtable();
    /// <summary>
    /// Keyed by rows and other elements built in IDEGridControl. BeginDrag uses it to find the
    /// component to select for a dragged row.
    /// </summary>
    private Hashtable m_builtEditorDictionary = new Hashtable();

    ToolTip m_gridToolTip;
    SelectionTab m_gridSelectionGlyph;
    IDesignerHost m_designerHost;
    IUIService m_UIService;
    IMenuCommandService m_menuCommandService;
    ISelectionService m_selectionService;
    IComponentChangeService m_changeService;
    IDesignerLoaderService m_designerLoader;

    GridControl m_ideGridControl;
    bool m_showEmptySections;

    IComponent m_oldSelection;
    GridElement m_highlightedElement;

    /// <summary>
    /// Public as well as exposed through DeletedBitmap; both give the same shared instance.
    /// </summary>
    public static Bitmap m_deletedBitmap;

    //Drag and drop
    private GridElement m_dragSource; //editor column/row
    Collections.RowList m_dropRowList;
    /// <summary>
    /// Cleared at the start of each drag.
    /// </summary>
    private Row m_dropRowForDropLine;
    private bool m_dropBefore;
    private int m_decreasedIndent;
    private FloatingWindow m_floatingRow;
    private XceedToolTip m_dragDropToolTip;
    private Bitmap m_dragBitmap;

    /// <summary>
    /// Pixel and opacity settings for the drag visuals. The 0.5 alpha is passed to the floating
    /// window. The tooltip distance is added to the dragged row's height to place the drag tooltip.
    /// </summary>
    private const int FloatingRowBorderWidth = 1;
    private const double FloatingRowAlphaFactor = 0.5;
    private const int DragDropToolTipDistance = 5;
    private const int DropLineWidth = 2;
    private const int AutomaticScrollZone = 10;
    private const int AutomaticScrollDelay = 400;
    public const int DistanceToBeginDrag = 3;

    /// <summary>
    /// Starts at the latest possible time.
    /// </summary>
    private DateTime m_dragScrollStart = DateTime.MaxValue;

    private Point m_mouseDownPositionForDrag = Point.Empty;

    private ListDictionary m_changesQueues = new ListDictionary();

    /// <summary>
    /// A counter rather than a flag, so nested suppressions unwind correctly. AddDetailGrid and
    /// InsertGroup raise it around work that must not trigger a Build and lower it in finally
    /// blocks.
    /// </summary>
    private int m_preventBuild;
    private bool m_inRowDeletion;
    private bool m_componentSelectedDuringMouseDown;
    // Used when a component/editor is manually added to the collection instead of via PlaceComponentEditor
    // to prevent a modification loop.
    private bool m_suppressComponentModification;

    private bool m_inInvokeComponentChanging;
    private bool m_inInvokeComponentChanged;
    private bool m_inComponentChanged;
    private bool m_loadCompleted;
    /// <summary>
    /// Counts the verbs in progress; the existing comments say this keeps the ComponentAdded events
    /// from being handled. Because it is a counter, nesting works: AddDetailGrid raises it to 1,
    /// AddDetailRow raises it to 2 around CreateComponent and drops it back to 1, and the outer
    /// finally returns it to 0.
    /// </summary>
    private int m_addingFromVerb;
    private object m_undoAddedElement;

    private GridControlDesigner m_gridDesigner;

    /// <summary>
    /// Shared by every editor instance; created in the static constructor.
    /// </summary>
    private static EditorMouseHook MouseHook;

    private const int GridLineWidth = 1;

    /// <summary>
    /// Alpha values on a 0–255 scale.
    /// </summary>
    private const int HighlightedAlphaFactor = 80;
    private const int SelectedAlphaFactor = 100;

    private const int Fixed3DBorderSize = 2;
    private const int FixedSingleBorderSize = 1;

    private const int SplitterHeight = 4;

    private const int DataRowSelectionGlyphWidth = 11;

    private Color DropLineColor = SystemColors.HotTrack;

    // Constants
    private const string ShowEmptySectionsRegValueName = "ShowEmptySections";
    #endregion

    #region COMPONENTS EXPOSED FOR THE DESIGNER

    #region Public Properties

    /// <summary>
    /// When a different service is assigned, all six change events are moved from the old service
    /// to the new one. The new value must not be null, because it is subscribed without a check.
    /// </summary>
    public IComponentChangeService ComponentChangeService
    {
      get
      {
        return m_changeService;
      }
      set
      {
        if( value != m_changeService )
        {
          if( m_changeService != null )
          {
            // Unhook from the event.
            m_changeService.ComponentRemoving -= new ComponentEventHandler( m_changeService_ComponentRemoving );
            m_changeService.ComponentRemoved -= new ComponentEventHandler( m_changeService_ComponentRemoved );
            m_changeService.ComponentChanging -= new ComponentChangingEventHandler( m_changeService_ComponentChanging );
            m_changeService.ComponentChanged -= new ComponentChangedEventHandler( m_changeService_ComponentChanged );
            m_changeService.ComponentAdding -= new ComponentEventHandler( m_changeService_ComponentAdding );
            m_changeService.ComponentAdded -= new ComponentEventHandler( m_changeService_ComponentAdded );
          }

          // Hook the event.
          m_changeService = value;
          m_changeService.ComponentRemoving += new ComponentEventHandler( m_changeService_ComponentRemoving );
          m_changeService.ComponentRemoved += new ComponentEventHandler( m_changeService_ComponentRemoved );
          m_changeService.ComponentChanging += new ComponentChangingEventHandler( m_changeService_ComponentChanging );
          m_changeService.ComponentChanged += new ComponentChangedEventHandler( m_changeService_ComponentChanged );
          m_changeService.ComponentAdding += new ComponentEventHandler( m_changeService_ComponentAdding );
          m_changeService.ComponentAdded += new ComponentEventHandler( m_changeService_ComponentAdded );
        }
      }
    }

    /// <summary>
    ///     Source of a drag/drop.
    /// </summary>
    public GridElement CurrentDropSource
    {
      get
      {
        return m_dragSource;
      }
    }

    /// <summary>
    /// Moves the LoadComplete subscription from the old host to the new one. As with
    /// ComponentChangeService, the new value is subscribed without a null check.
    /// </summary>
    public IDesignerHost DesignerHost
    {
      get
      {
        return m_designerHost;
      }
      set
      {
        if( m_designerHost != value )
        {
          if( m_designerHost != null )
            m_designerHost.LoadComplete -= new EventHandler( m_designerHost_LoadComplete );

          m_designerHost = value;
          m_designerHost.LoadComplete += new EventHandler( m_designerHost_LoadComplete );
        }
      }
    }

    public IDesignerLoaderService DesignerLoader
    {
      get
      {
        return m_designerLoader;
      }
      set
      {
        m_designerLoader = value;
      }
    }

    public GridControl IDEGridControl
    {
      get
      {
        return m_ideGridControl;
      }
      set
      {
        m_ideGridControl = value;
      }
    }

    /// <summary>
    /// Casts Parent, which the constructor set to the persisted grid. The result is null when the
    /// editor has no parent, and the verbs check for that case.
    /// </summary>
    public GridControl PersistedGridControl
    {
      get
      {
        return ( (GridControl)this.Parent );
      }
    }

    /// <summary>
    /// Does nothing when the value is unchanged. Otherwise the setting is saved under
    /// HKEY_CURRENT_USER as the string "True" or "False", opening the key or creating it if
    /// missing. Registry errors are swallowed, so the in-memory value and the display still change.
    /// Afterwards the sections are updated and the grid is scrolled to the end and then back home,
    /// which leaves the view at the top.
    /// </summary>
    public bool EmptySectionsVisible
    {
      get
      {
        return m_showEmptySections;
      }
      set
      {
        if( m_showEmptySections == value )
          return;

        m_showEmptySections = value;

        RegistryKey desingerKeyCategory = null;

        try
        {
          desingerKeyCategory = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath, true );

          // Add the category since it doesn't exist.
          if( desingerKeyCategory == null )
            desingerKeyCategory = Registry.CurrentUser.CreateSubKey( GridControlDesigner.RegistryDesignerPath );

          desingerKeyCategory.SetValue( GridControlEditor.ShowEmptySectionsRegValueName, m_showEmptySections.ToString() );
        }
        catch
        {
        }

        // The key is closed after the try block, so it is released even when SetValue throws.
        if( desingerKeyCategory != null )
          desingerKeyCategory.Close();

        this.UpdateEmptySections();
        this.IDEGridControl.Scroll( ScrollDirection.End );
        this.IDEGridControl.Scroll( ScrollDirection.Home );
      }
    }

    /// <summary>
    /// Repaints IDEGridControl and its children only when the element actually changes.
    /// </summary>
    public GridElement HighlightedElement
    {
      get
      {
        return m_highlightedElement;
      }
      set
      {
        if( m_highlightedElement == value )
          return;

        m_highlightedElement = value;

        IDEGridControl.Invalidate( true );
      }
    }

    /// <summary>
    /// Returns the primary selection, or null when no selection service has been assigned.
    /// </summary>
    public object SelectedComponent
    {
      get
      {
        object obj = null;

        if( SelectionService != null )
          obj = SelectionService.PrimarySelection;

        return obj;
      }
    }

    /// <summary>
    /// Accepts null. In that case the old service is unhooked and SelectedComponent returns null
    /// from then on.
    /// </summary>
    public ISelectionService SelectionService
    {
      get
      {
        return m_selectionService;
      }
      set
      {
        if( value != m_selectionService )
        {
          if( m_selectionService != null )
            m_selectionService.SelectionChanged -= new EventHandler( m_selectionService_SelectionChanged );

          m_selectionService = value;

          if( m_selectionService != null )
            m_selectionService.SelectionChanged += new EventHandler( m_selectionService_SelectionChanged );
        }
      }
    }

    public IUIService UIService
    {
      get
      {
        return m_UIService;
      }
      set
      {
        if( value != m_UIService )
        {
          m_UIService = value;
        }
      }
    }

    public IMenuCommandService MenuCommandService
    {
      get
      {
        return m_menuCommandService;
      }
      set
      {
        if( value != m_menuCommandService )
        {
          m_menuCommandService = value;
        }
      }
    }

    public bool InComponentChanged
    {
      get
      {
        return m_inComponentChanged;
      }
    }

    public bool LoadCompleted
    {
      get
      {
        return m_loadCompleted;
      }
    }
    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// The verb counter is raised for the whole insertion and lowered in finally, even if
    /// InsertDataRowStyle throws.
    /// </summary>
    public void AddDataRowStyle()
    {
      try
      {
        m_addingFromVerb++;

        InsertDataRowStyle( -1 );
      }
      finally
      {
        m_addingFromVerb--;
      }
    }

    public void AddDataRowStyle( Xceed.Grid.DetailGrid targetPersistedDetailGrid )
    {
      try
      {
        m_addingFromVerb++;

        InsertDataRowStyle( targetPersistedDetailGrid, -1 );
      }
      finally
      {
        m_addingFromVerb--;
      }
    }

    /// <summary>
    /// Chooses the parent from the selection. For a DataRow it uses the grid that owns the row, for
    /// a DetailGrid the grid itself, and for the GridControl the master grid reached through
    /// RowSelectorPane.ParentGrid. It then creates a named DetailGrid component and adds it to that
    /// parent's templates. Finally it builds the matching editor with its default rows and a design
    /// data row template, and selects the new template.
    /// </summary>
    public void AddDetailGrid()
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (6)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (7)" );

      Xceed.Grid.DetailGrid parentPersistedDetailGrid = null;
      Xceed.Grid.DetailGrid persistedDetailGridTemplate = null;

      if( this.SelectedComponent is Xceed.Grid.DataRow )
      {
        DataRow parentDataRow = this.SelectedComponent as DataRow;

        if( parentDataRow != null )
          parentPersistedDetailGrid = parentDataRow.ParentGrid;
      }
      else if( this.SelectedComponent is Xceed.Grid.DetailGrid )
      {
        parentPersistedDetailGrid = (Xceed.Grid.DetailGrid)this.SelectedComponent;
      }
      else if( this.SelectedComponent is Xceed.Grid.GridControl )
      {
        parentPersistedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      }

      // Both grids stay in initialization until the finally block ends it. EndInit runs in reverse
      // order, IDE grid first, then the persisted grid.
      this.PersistedGridControl.BeginInit();
      this.IDEGridControl.BeginInit();

      // to not handle the ComponentAdded events.
      this.m_addingFromVerb++;

      // prevents the Build() calls triggered by the ComponentAdded events.
      this.m_preventBuild++;

      try
      {
        PropertyDescriptor pdCell = null;

        persistedDetailGridTemplate = (Xceed.Grid.DetailGrid)this.DesignerHost.CreateComponent( typeof( Xceed.Grid.DetailGrid ), this.CreateComponentName( "detailGridTemplate", true ) );

        bool isMasterGrid = this.IsMasterGrid( parentPersistedDetailGrid );

        // For the master grid, the change is reported on the GridControl's DetailGridTemplates
        // property. For a nested grid it is reported on that grid's own property. The
        // changing/changed pair around Add lets the designer record and serialize the collection
        // change.
        if( isMasterGrid )
        {
          pdCell = TypeDescriptor.GetProperties( this.PersistedGridControl )["DetailGridTemplates"];
          this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, pdCell );
        }
        else
        {
          pdCell = TypeDescriptor.GetProperties( parentPersistedDetailGrid )["DetailGridTemplates"];
          this.ComponentChangeService.OnComponentChanging( parentPersistedDetailGrid, pdCell );
        }

        parentPersistedDetailGrid.DetailGridTemplates.Add( persistedDetailGridTemplate );

        if( isMasterGrid )
        {
          this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, pdCell, null, null );
        }
        else
        {
          this.ComponentChangeService.OnComponentChanged( parentPersistedDetailGrid, pdCell, null, null );
        }

        // CollapsedChanged is wired to the new editor so that collapsing it in the IDE grid is
        // handled by this editor.
        DetailGridEditor detailGridEditor = this.AddDetailGridEditor( persistedDetailGridTemplate );
        detailGridEditor.CollapsedChanged += new EventHandler( this.builtDetailGrid_CollapsedChanged );

        this.CreateDefaultDetailGridRows( persistedDetailGridTemplate, detailGridEditor );

        // The design data row has the same runtime type as the parent's data row template and is
        // built with a DesignRowSelector. That type must have a constructor that accepts it.
        detailGridEditor.DataRowTemplate = (DataRow)Activator.CreateInstance( parentPersistedDetailGrid.DataRowTemplate.GetType(), new object[] { new DesignRowSelector() } );
        this.SubscribeToCellEvents( ( (CellRow)detailGridEditor.DataRowTemplate ).Cells[ 0 ], true );
      }
      finally
      {
        // Build is called only after m_preventBuild has been lowered, and is passed false.
        // Selection waits until after the finally block so that it happens once the grid has been
        // rebuilt.
        this.IDEGridControl.UpdateDetailGrids();
        this.m_addingFromVerb--;
        this.IDEGridControl.EndInit();
        this.PersistedGridControl.EndInit();
        this.m_preventBuild--;

        // Delay the Build because the Grid is currently still waiting for Control
        // EndInit (waiting for internals GridMaster Initialize called)
        this.Build( /* forceBuild */ false );
      }

      // Selects the component after the grid has been rebuild.
      if( persistedDetailGridTemplate != null )
        this.SelectComponent( persistedDetailGridTemplate, true );
    }

    /// <summary>
    /// Works out where the new group goes. If a Group is selected, the new one sits one level below
    /// it: a selection at level 1 gives index 2. If a DetailGrid or the GridControl is selected,
    /// the group is appended after the existing ones: 3 group templates give index 3. The grouping
    /// field is left empty.
    /// </summary>
    public void AddGroup()
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (6)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (7)" );

      int groupLevel = 0;
      Xceed.Grid.DetailGrid persistedDetailGrid = null;

      if( this.SelectedComponent is Xceed.Grid.Group )
      {
        Xceed.Grid.Group persistedParentGroup = this.SelectedComponent as Group;

        persistedDetailGrid = persistedParentGroup.ParentGrid;
        groupLevel = persistedParentGroup.Level + 1;
      }
      else if( this.SelectedComponent is Xceed.Grid.DetailGrid )
      {
        persistedDetailGrid = this.SelectedComponent as DetailGrid;
        groupLevel = persistedDetailGrid.GroupTemplates.Count;
      }
      else if( this.SelectedComponent is Xceed.Grid.GridControl )
      {
        persistedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
        groupLevel = this.PersistedGridControl.GroupTemplates.Count;
      }

      this.InsertGroup( persistedDetailGrid, groupLevel, string.Empty );
    }

    /// <summary>
    /// Valid indexes run from 0 to GroupTemplates.Count inclusive; with 2 groups, index 3 throws.
    /// The component is created and inserted inside one "Add group" transaction. An empty fieldName
    /// leaves GroupBy unset. The group's editor is nested under the editor at index - 1, or at the
    /// top level when index is 0. A GroupManagerRow header is then added with builds suppressed,
    /// followed by one forced Build.
    /// </summary>
    public void InsertGroup( Xceed.Grid.DetailGrid persistedDetailGridTemplate, int index, string fieldName )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (8)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (9)" );

      if( fieldName == null )
        throw new ArgumentNullException( "fieldName" );

      if( index > persistedDetailGridTemplate.GroupTemplates.Count )
        throw new ArgumentOutOfRangeException( "index", index,
         "index must be less than or equals to the number of groups currently in the grid." );

      Xceed.Grid.Group persistedGroup = null;

      using( DesignerTransaction transaction = this.DesignerHost.CreateTransaction( "Add group" ) )
      {
        try
        {
          // to not handle the ComponentAdded event.
          this.m_addingFromVerb++;
          persistedGroup = (Xceed.Grid.Group)this.DesignerHost.CreateComponent( typeof( Xceed.Grid.Group ) );
        }
        finally
        {
          this.m_addingFromVerb--;
        }

        // Only a non-empty name is assigned. The empty string is the "no field" value used by
        // AddGroup.
        if( fieldName != string.Empty )
          persistedGroup.GroupBy = fieldName;

        GroupEditor parentGroupEditor = null;
        DetailGrid parentDetailGridEditor = null;

        if( this.IsMasterGrid( persistedDetailGridTemplate ) )
          parentDetailGridEditor = this.IDEGridControl.RowSelectorPane.ParentGrid;
        else
          parentDetailGridEditor = this.GetTemplateEditorOf( persistedDetailGridTemplate ) as DetailGrid;

        // With index 2, the new editor's parent is the editor at position 1, which is the group
        // directly above it.
        if( index > 0 )
          parentGroupEditor = parentDetailGridEditor.GroupTemplates[ index - 1 ] as GroupEditor;

        persistedDetailGridTemplate.GroupTemplates.Insert( index, persistedGroup );

        // AddGroupEditor runs before AddDetailRow. AddDetailRow looks up a GroupEditor for
        // persistedGroup and, when it finds one, puts the manager row into that group's header
        // rows.
        this.AddGroupEditor( parentGroupEditor, persistedGroup );

        // Delay the Build() because while EndInit is not called internally (GridMaster issue), the Build
        // doesn't work properly.
        this.m_preventBuild++;

        try
        {
          this.AddDetailRow( persistedDetailGridTemplate, persistedGroup, typeof( GroupManagerRow ), true, false );
        }
        finally
        {
          this.m_preventBuild--;
          // Runs in finally, so the IDE grid is rebuilt even if adding the row throws.
          this.Build( /* forceBuild */ true );
        }

        transaction.Commit();
      }

      this.SelectComponent( persistedGroup, true );

      // Update the sherlick icons.
      this.UpdateGrouping( false );
    }

    /// <summary>
    /// Places a new row in one of six places. Without a group editor, the row goes into the grid's
    /// header or footer rows. A fixed section is honored only on the master grid, so a header with
    /// fixedSection on a nested template still goes into that template's HeaderRows. With a group
    /// editor, the row goes into that group's header or footer rows. In each case an editor row is
    /// added to the matching IDE collection, and that editor row is returned.
    /// </summary>
    public Row AddDetailRow( Xceed.Grid.DetailGrid persistedDetailGrid, Xceed.Grid.Group persistedDestinationGroup, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (10)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (11)" );

      bool isMasterGrid = this.IsMasterGrid( persistedDetailGrid );

      // The IDE counterpart of the target grid: the IDE master grid, or the template editor of a
      // nested grid.
      DetailGrid parentOfPersistedDetailGrid = isMasterGrid ? this.IDEGridControl.RowSelectorPane.ParentGrid : (Xceed.Grid.DetailGrid)this.GetTemplateEditorOf( persistedDetailGrid );

      Row persistedRow = null;
      Row ideRow = null;

      using( DesignerTransaction transaction = this.DesignerHost.CreateTransaction( "Add row" ) )
      {
        try
        {
          this.m_addingFromVerb++;
          persistedRow = (Row)this.DesignerHost.CreateComponent( rowType );
        }
        finally
        {
          this.m_addingFromVerb--;
        }

        // A null group, or a group without a GroupEditor, yields null here and selects the
        // grid-level branch.
        GroupEditor parentGroupEditor = this.GetTemplateEditorOf( persistedDestinationGroup ) as GroupEditor;

        if( parentGroupEditor == null )
        {
          if( headerRow )
          {
            if( fixedSection && isMasterGrid )
            {
              GridControl gridControl = persistedDetailGrid.GridControl;
              PropertyDescriptor pdCell = TypeDescriptor.GetProperties( gridControl )["FixedHeaderRows"];

              this.ComponentChangeService.OnComponentChanging( gridControl, pdCell );
              gridControl.FixedHeaderRows.Add( persistedRow );
              this.ComponentChangeService.OnComponentChanged( gridControl, pdCell, null, null );

              ideRow = this.AddRowEditor( -1, gridControl.FixedHeaderRows, persistedRow );
            }
            else
            {
              PropertyDescriptor pdCell = TypeDescriptor.GetProperties( persistedDetailGrid )["HeaderRows"];

              this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, pdCell );
              persistedDetailGrid.HeaderRows.Add( persistedRow );
              this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, pdCell, null, null );

              ideRow = this.AddRowEditor( -1, parentOfPersistedDetailGrid.HeaderRows, persistedRow );
            }
          }
          else
          {
            if( fixedSection && isMasterGrid )
            {
              GridControl gridControl = persistedDetailGrid.GridControl;

              PropertyDescriptor pdCell = TypeDescriptor.GetProperties( gridControl )["FixedFooterRows"];

              this.ComponentChangeService.OnComponentChanging( gridControl, pdCell );
              gridControl.FixedFooterRows.Add( persistedRow );
              this.ComponentChangeService.OnComponentChanged( gridControl, pdCell, null, null );

              ideRow = this.AddRowEditor( -1, gridControl.FixedFooterRows, persistedRow );
            }
            else
            {
              PropertyDescriptor pdCell = TypeDescriptor.GetProperties( persistedDetailGrid )["FooterRows"];

              this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, pdCell );
              persistedDetailGrid.FooterRows.Add( persistedRow );
              this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, pdCell, null, null );

              ideRow = this.AddRowEditor( -1, parentOfPersistedDetailGrid.FooterRows, persistedRow );
            }
          }
        }
        else
        {
          //This coding style is used so the code is less complex.
          if( headerRow )
          {
            // Unlike the grid branches, group collections are changed here without
            // OnComponentChanging/OnComponentChanged calls.
            parentGroupEditor.PersistedGroup.HeaderRows.Add( persistedRow );

            ideRow = this.AddRowEditor( -1, parentGroupEditor.HeaderRows, persistedRow );
          }
          else
          {
            parentGroupEditor.PersistedGroup.FooterRows.Add( persistedRow );

            ideRow = this.AddRowEditor( -1, parentGroupEditor.FooterRows, persistedRow );
          }
        }

        // Completed, selected and committed inside the transaction, so these steps are undone
        // together with the add.
        this.CompleteAddRow( persistedDetailGrid, parentOfPersistedDetailGrid, persistedRow );

        this.SelectComponent( persistedRow, true );
        transaction.Commit();
      }

      return ideRow;
    }

    /// <summary>
    /// Uses the current selection as the destination group. If the selection is not a Group, the
    /// cast gives null and the row goes to grid level.
    /// </summary>
    public Row AddDetailRow( Xceed.Grid.DetailGrid detailGrid, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (12)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (13)" );

      return this.AddDetailRow( detailGrid, this.SelectedComponent as Xceed.Grid.Group, rowType, headerRow, fixedSection );
    }

    /// <summary>
    /// Master-grid version of AddDetailRow. Persisted rows are added directly to
    /// PersistedGridControl's collections, or to the group's, and mirrored into IDEGridControl's
    /// matching collections. Here fixedSection is honored for every grid-level row.
    /// </summary>
    public Row AddRow( Xceed.Grid.Group persistedDestinationGroup, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (10)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (11)" );

      Row persistedRow = null;
      Row ideRow = null;

      using( DesignerTransaction transaction = this.DesignerHost.CreateTransaction( "Add row" ) )
      {
        try
        {
          this.m_addingFromVerb++;
          persistedRow = (Row)this.DesignerHost.CreateComponent( rowType );
        }
        finally
        {
          this.m_addingFromVerb--;
        }

        GroupEditor parentGroupEditor = this.GetTemplateEditorOf( persistedDestinationGroup ) as GroupEditor;

        if( parentGroupEditor == null )
        {
          if( headerRow )
          {
            if( fixedSection )
            {
              this.PersistedGridControl.FixedHeaderRows.Add( persistedRow );

              ideRow = this.AddRowEditor( -1, IDEGridControl.FixedHeaderRows, persistedRow );
            }
            else
            {
              this.PersistedGridControl.HeaderRows.Add( persistedRow );

              ideRow = this.AddRowEditor( -1, IDEGridControl.HeaderRows, persistedRow );
            }
          }
          else
          {
            if( fixedSection )
            {
              this.PersistedGridControl.FixedFooterRows.Add( persistedRow );

              ideRow = this.AddRowEditor( -1, IDEGridControl.FixedFooterRows, persistedRow );
            }
            else
            {
              this.PersistedGridControl.FooterRows.Add( persistedRow );

              ideRow = this.AddRowEditor( -1, IDEGridControl.FooterRows, persistedRow );
            }
          }
        }
        else
        {
          //This coding style is used so the code is less complex.
          if( headerRow )
          {
            parentGroupEditor.PersistedGroup.HeaderRows.Add( persistedRow );

            ideRow = this.AddRowEditor( -1, parentGroupEditor.HeaderRows, persistedRow );
          }
          else
          {
            parentGroupEditor.PersistedGroup.FooterRows.Add( persistedRow );

            ideRow = this.AddRowEditor( -1, parentGroupEditor.FooterRows, persistedRow );
          }
        }

        // The one-argument CompleteAddRow is used because no nested detail grid is involved.
        this.CompleteAddRow( persistedRow );

        this.SelectComponent( persistedRow, true );
        transaction.Commit();
      }

      return ideRow;
    }

    /// <summary>
    /// Chooses the overload from the selection. A Group inside a nested grid goes to AddDetailRow.
    /// A Group of the master grid, or one without a parent grid, goes to the grid-level AddRow. A
    /// selected DetailGrid always gets a non-fixed row, and anything else adds to the master grid
    /// with no group.
    /// </summary>
    public Row AddRow( System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (12)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (13)" );

      if( this.SelectedComponent is Xceed.Grid.Group )
      {
        Xceed.Grid.Group selectedGroup = this.SelectedComponent as Xceed.Grid.Group;
        Xceed.Grid.DetailGrid parentDetailGrid = selectedGroup.ParentGrid;

        if( ( parentDetailGrid != null ) && !this.IsMasterGrid( parentDetailGrid ) )
          return this.AddDetailRow( parentDetailGrid, selectedGroup, rowType, headerRow, fixedSection );
        else
          return this.AddRow( selectedGroup, rowType, headerRow, fixedSection );
      }
      else if( this.SelectedComponent is Xceed.Grid.DetailGrid )
      {
        Xceed.Grid.DetailGrid selectedDetailGrid = this.SelectedComponent as Xceed.Grid.DetailGrid;
        return this.AddDetailRow( selectedDetailGrid, /* group */ null, rowType, headerRow, /* fixed */false );
      }

      return this.AddRow( /* group */ null, rowType, headerRow, fixedSection );
    }

    /// <summary>
    /// The persisted grid's style sheet is applied inside an undoable transaction and committed.
    /// The IDE grid is then styled separately, outside the transaction, and rebuilt without
    /// forcing.
    /// </summary>
    public void ApplyStyleSheet( Xceed.Grid.StyleSheet styleSheet )
    {
      using( DesignerTransaction transaction = this.DesignerHost.CreateTransaction( "Apply style sheet" ) )
      {
        this.ApplyPersistedStyleSheet( transaction, this.DesignerHost.Container, this.PersistedGridControl, styleSheet );
        transaction.Commit();
      }

      ApplyIDEStyleSheet( this.IDEGridControl, styleSheet );

      this.Build( false );
    }

    /// <summary>
    /// Starts dragging a row of IDEGridControl. A cell is converted to its parent row, and only in
    /// that case is the row's component selected. Data rows are ignored silently, and non-row
    /// elements throw. The source captures the mouse so that moves and releases still reach its
    /// handlers. A floating, half-transparent window showing the row follows the cursor, along with
    /// a tooltip offset below it.
    /// </summary>
    public void BeginDrag( VisualGridElement builtSource )
    {
      Row builtRow = null;

      if( builtSource == null )
        throw new ArgumentNullException( "builtSource" );

      if( builtSource is Cell )
      {
        builtSource = ( (Cell)builtSource ).ParentRow;
        builtRow = (Row)builtSource;
      }

      if( !( builtSource is Row ) )
        throw new Exception( "Internal error in the grid designer. (14)" );

      if( builtSource is Xceed.Grid.DataRow )
        return;

      if( builtRow != null )
        this.SelectComponent( m_builtEditorDictionary[ builtSource ], true );

      m_dragSource = builtSource;

      builtSource.MouseMove += new MouseEventHandler( dragObject_MouseMove );
      builtSource.MouseUp += new MouseEventHandler( dragObject_MouseUp );
      builtSource.MouseDown += new MouseEventHandler( dragObject_MouseDown );
      builtSource.Capture = true;

      if( m_builtEditorDictionary[ builtSource ] == null )
        throw new Exception( "Internal error in the grid designer. (15)" );

      Row dragRow = (Row)m_dragSource;

      m_dropRowForDropLine = null;

      // The initial size is the row's client area, capped at the grid's width, plus 2. A 500-wide,
      // 20-high row in a 300-wide grid gives 302 × 22. If a snapshot exists, its size plus the
      // grid line width replaces this; a 298 × 20 snapshot gives 299 × 21.
      int width = Math.Min( IDEGridControl.Width, /* = ContentWidth */ dragRow.ClientRectangle.Width ) + 2;
      int height = dragRow.ClientRectangle.Height + 2;

      // GetRowSnapshot is a non-public instance method of the grid type, so it is reached through
      // reflection.
      System.Reflection.MethodInfo snapshotInfo = this.IDEGridControl.GetType().GetMethod( "GetRowSnapshot", BindingFlags.Instance | BindingFlags.NonPublic );

      m_dragBitmap = (Bitmap)snapshotInfo.Invoke( this.IDEGridControl, new object[] { builtSource } );

      if( m_dragBitmap != null )
      {
        width = m_dragBitmap.Width + GridControlEditor.GridLineWidth;
        height = m_dragBitmap.Height + GridControlEditor.GridLineWidth;
      }

      m_floatingRow = new FloatingWindow( GridControlEditor.FloatingRowAlphaFactor, this.FindForm() );
      m_floatingRow.Height = height;
      m_floatingRow.Width = width;
      // Records where inside the row the mouse grabbed it, in the row's own coordinates.
      m_floatingRow.TranslationPoint = builtSource.PointToClient( Control.MousePosition );
      m_floatingRow.Paint += new PaintEventHandler( m_floatingRow_Paint );
      m_floatingRow.ShowWindow();

      m_dragDropToolTip = new XceedToolTip( dragRow.Height + GridControlEditor.DragDropToolTipDistance, this.FindForm() );
    }

    /// <summary>
    /// Gives a new detail template a non-fixed ColumnManagerRow header. If its data row template
    /// has no component, the template is restored.
    /// </summary>
    public void CreateDefaultDetailGridRows( Xceed.Grid.DetailGrid persistedDetailGridTemplate, DetailGridEditor ideDetailGridTemplate )
    {
      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (216)" );

      if( persistedDetailGridTemplate == null )
        throw new Exception( "Internal error in the grid designer. (217)" );

      this.AddDetailRow( persistedDetailGridTemplate, null, typeof( ColumnManagerRow ), true, false );

      if( !this.GridElementComponentExist( persistedDetailGridTemplate.DataRowTemplate ) )
        this.RestoreDataRowTemplateComponent( persistedDetailGridTemplate, ideDetailGridTemplate, true );
    }

    /// <summary>
    /// Appends a GroupByRow and then a ColumnManagerRow to the master grid's fixed header rows
    /// through AddRow. Each call selects its row, so the ColumnManagerRow ends up selected.
    /// </summary>
    public void CreateDefaultRows()
    {
      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (16)" );

      this.AddRow( null, typeof( GroupByRow ), true, true );
      this.AddRow( null, typeof( ColumnManagerRow ), true, true );

      if( !this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
        this.RestoreDataRowTemplateComponent( true );
    }

    /// <summary>
    /// Walks up from an IDE detail grid to the master grid. At each level it records the grid's
    /// index in its parent data row's DetailGrids, inserting at the front so the list reads from
    /// root to leaf. It then follows those indexes down the IDE master's DetailGridTemplates. For
    /// example, the second detail of a row that belongs to the first detail gives [0, 1], which
    /// resolves to Templates[0].Templates[1]. A master or null grid gives null.
    /// </summary>
    public Xceed.Grid.DetailGrid GetGlobalIDEDetailGridTemplate( Xceed.Grid.DetailGrid ideDetailGrid )
    {
      //Determine te DetailGridTemplate indexes.
      ArrayList detailGridIndex = new ArrayList( 4 );

      for( Xceed.Grid.DetailGrid ideParentDetailGrid = ideDetailGrid; ( ( ideParentDetailGrid != null ) && !this.IsMasterGrid( ideParentDetailGrid ) ); ideParentDetailGrid = ideParentDetailGrid.ParentGrid )
      {
        int detailGridIndexOfParentDataRow = ideParentDetailGrid.ParentDataRow.DetailGrids.IndexOf( ideParentDetailGrid );
        detailGridIndex.Insert( 0, detailGridIndexOfParentDataRow );
      }

      if( detailGridIndex.Count != 0 )
        return this.GetGlobalDetailGridTemplate( this.IDEGridControl.RowSelectorPane.ParentGrid, detailGridIndex, 0 );

      return null;
    }

    /// <summary>
    /// Searches the master grid first and then each template depth-first. The first grid whose
    /// DataRowTemplateStyles contains the style is returned, or null if none does.
    /// </summary>
    private Xceed.Grid.DetailGrid GetContainingDetailGridOf( VisualGridElementStyle style )
    {
      if( this.PersistedGridControl.DataRowTemplateStyles.Contains( style ) )
        return this.PersistedGridControl.RowSelectorPane.ParentGrid;

      Xceed.Grid.DetailGrid foundDetailGrid = null;

      foreach( DetailGrid detailGrid in this.PersistedGridControl.DetailGridTemplates )
      {
        foundDetailGrid = GetContainingDetailGridOf( detailGrid, style );

        if( foundDetailGrid != null )
          return foundDetailGrid;
      }

      return null;
    }

    /// <summary>
    /// Child templates are checked before the grid itself, so a style found at several levels
    /// resolves to the deepest, first-visited match.
    /// </summary>
    private Xceed.Grid.DetailGrid GetContainingDetailGridOf( Xceed.Grid.DetailGrid subDetailGrid, VisualGridElementStyle style )
    {
      Xceed.Grid.DetailGrid foundDetailGrid = null;

      foreach( DetailGrid detailGrid in subDetailGrid.DetailGridTemplates )
      {
        foundDetailGrid = GetContainingDetailGridOf( detailGrid, style );

        if( foundDetailGrid != null )
          return foundDetailGrid;
      }

      if( subDetailGrid.DataRowTemplateStyles.Contains( style ) )
        return subDetailGrid;

      return null;
    }

    /// <summary>
    /// Follows one index per level until the last one. With [2] it returns DetailGridTemplates[2]
    /// directly; with [0, 1] it recurses once into template 0 and returns that template's template
    /// 1.
    /// </summary>
    private Xceed.Grid.DetailGrid GetGlobalDetailGridTemplate( Xceed.Grid.DetailGrid detailGrid, ArrayList detailGridIndex, int currentLevel )
    {
      if( currentLevel != ( detailGridIndex.Count - 1 ) )
        return this.GetGlobalDetailGridTemplate( detailGrid.DetailGridTemplates[ (int)detailGridIndex[ currentLevel ] ], detailGridIndex, currentLevel + 1 );

      return detailGrid.DetailGridTemplates[ (int)detailGridIndex[ currentLevel ] ];
    }
    #endregion Public Methods

    #region Public Methods : Access of custom editors for design-time purposes

    /// <summary>
    /// Looks in the built-editor table and then in the template-editor table. A Hashtable indexer
    /// returns null for a missing key, so an unknown element gives null.
    /// </summary>
    public IComponent GetComponentOfEditor( GridElement element )
    {
      IComponent component = m_builtEditorDictionary[ element ] as IComponent;

      if( component == null )
        component = m_templateEditorDictionary[ element ] as IComponent;

      return component;
    }
    #endregion Public Methods : Access of custom editors for design-time purposes
    #endregion COMPONENTS EXPOSED FOR THE DESIGNER
  }
}
