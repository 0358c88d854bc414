/*
 * Exposes the grid's behaviour, data-binding and scroll settings on the control itself, mostly by
 * forwarding each property, Reset and ShouldSerialize call to the root grid held in m_rootGrid,
 * where the value is actually kept. Each setting has a matching changed event. Its handlers sit in
 * the component's Events list under a static key and are fired through RaiseEvent from a protected
 * On...Changed method. Default... virtual properties expose default values that derived controls
 * can override. ScrollBars is the exception: it is stored in the control's own property store, and
 * changing it recomputes layout rectangles before the event fires. FirstVisibleColumn and
 * FirstVisibleRow go through the paint manager and check that the element belongs to this grid and
 * is paintable before scrolling to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Resources;
using System.Security;
using System.Security.Permissions;
using System.Drawing.Design;
using Microsoft.Win32;
using Xceed.Validation;
using Xceed.Grid.Collections;
using Xceed.UI;

namespace Xceed.Grid
{
   public partial class GridControl : ThemedControl, 
      ISupportInitialize , 
      ICellEditor, 
      ICloneable
   {
      #region UIVirtualizationMode Property

      /// <summary>
      /// Only the change notification is declared here. Handlers are kept in the inherited Events
      /// list under UIVirtualizationModeChangedEventKey rather than in a delegate field, so adding
      /// and removing must use that same key.
      /// </summary>
      [Category( "Property Changed" )]
      [Description( "Raised when the value of the UIVirtualizationMode property is changed." )]
      public event EventHandler UIVirtualizationModeChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.UIVirtualizationModeChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.UIVirtualizationModeChangedEventKey, value );
         }
      }

      /// <summary>
      /// Fires the handlers stored under the shared key. An override that does not call the base
      /// method stops subscribers from being notified.
      /// </summary>
      protected internal virtual void OnUIVirtualizationModeChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.UIVirtualizationModeChangedEventKey, e );
      }
      #endregion

      #region ClipCurrentCellSelection Property

      /// <summary>
      /// The value lives on the root grid, so any validation or change handling runs there; this
      /// control only passes reads and writes through.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates whether the selection state of a row will be applied to the current cell." )]
      public bool ClipCurrentCellSelection
      {
         get
         {
            return this.m_rootGrid.ClipCurrentCellSelection;
         }
         set
         {
            this.m_rootGrid.ClipCurrentCellSelection = value;
         }
      }

      /// <summary>
      /// With no Theme the default is true. With a Theme whose GetIsThemeVisualRenderOnVista
      /// returns true the default is false, and when it returns false the default is true. The
      /// value is recomputed on each read, so swapping the Theme changes the default.
      /// </summary>
      protected internal virtual bool DefaultClipCurrentCellSelection
      {
         get
         {
            return ( this.Theme == null ) ? true : !this.Theme.GetIsThemeVisualRenderOnVista();
         }
      }

      /// <summary>
      /// Reset and ShouldSerialize follow the WinForms designer naming pattern found by reflection:
      /// ShouldSerialize decides whether the value is written to designer code, and Reset backs the
      /// property window's Reset command. Both defer to the root grid, so it alone decides whether
      /// a value counts as explicitly set.
      /// </summary>
      public void ResetClipCurrentCellSelection()
      {
         this.m_rootGrid.ResetClipCurrentCellSelection();
      }

      /// <summary>
      /// Private on purpose: the designer finds it by name, so it needs no public surface and must
      /// keep this exact name to keep working.
      /// </summary>
      private bool ShouldSerializeClipCurrentCellSelection()
      {
         return this.m_rootGrid.ShouldSerializeClipCurrentCellSelection();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ClipCurrentCellSelection property is changed." )]
      public event EventHandler ClipCurrentCellSelectionChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.ClipCurrentCellSelectionChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.ClipCurrentCellSelectionChangedEventKey, value );
         }
      }

      /// <summary>
      /// Every On...Changed method in this file uses the same pattern: look up the handler under
      /// its key and invoke it. The key must match the one used by the event accessors.
      /// </summary>
      protected internal virtual void OnClipCurrentCellSelectionChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.ClipCurrentCellSelectionChangedEventKey, e );
      }

      #endregion

      #region HideSelection Property

      /// <summary>
      /// A forwarded setting, like ClipCurrentCellSelection. The setter does not call
      /// OnHideSelectionChanged itself, so any raising of the event has to come from elsewhere.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates whether the selected item in the grid remains highlighted when the grid loses focus." )]
      public bool HideSelection
      {
         get
         {
            return this.m_rootGrid.HideSelection;
         }
         set
         {
            this.m_rootGrid.HideSelection = value;
         }
      }

      /// <summary>
      /// Fixed at false; a derived control can override it to change what an unset value means.
      /// </summary>
      protected internal virtual bool DefaultHideSelection
      {
         get
         {
            return false;
         }
      }

      public void ResetHideSelection()
      {
         this.m_rootGrid.ResetHideSelection();
      }

      private bool ShouldSerializeHideSelection()
      {
         return this.m_rootGrid.ShouldSerializeHideSelection();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the HideSelection property is changed." )]
      public event EventHandler HideSelectionChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.HideSelectionChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.HideSelectionChangedEventKey, value );
         }
      }

      protected internal virtual void OnHideSelectionChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.HideSelectionChangedEventKey, e );
      }

      #endregion

      #region AllowCellNavigation Property

      /// <summary>
      /// Forwarded to the root grid. Reads and writes go straight through with no checks at this
      /// level.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates if it is possible to navigate to each cell in the grid." )]
      public bool AllowCellNavigation
      {
         get
         {
            return this.m_rootGrid.AllowCellNavigation;
         }
         set
         {
            this.m_rootGrid.AllowCellNavigation = value;
         }
      }

      /// <summary>
      /// Defaults to true, so cell navigation is on unless turned off explicitly.
      /// </summary>
      protected internal virtual bool DefaultAllowCellNavigation
      {
         get
         {
            return true;
         }
      }

      public void ResetAllowCellNavigation()
      {
         this.m_rootGrid.ResetAllowCellNavigation();
      }

      private bool ShouldSerializeAllowCellNavigation()
      {
         return this.m_rootGrid.ShouldSerializeAllowCellNavigation();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the AllowCellNavigation property is changed." )]
      public event EventHandler AllowCellNavigationChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.AllowCellNavigationChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.AllowCellNavigationChangedEventKey, value );
         }
      }

      protected internal virtual void OnAllowCellNavigationChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.AllowCellNavigationChangedEventKey, e );
      }
      #endregion

      #region AutoCreateColumns Property

      /// <summary>
      /// Browsable(false) and Hidden keep this out of the property window and out of generated
      /// designer code, so a value other than the default has to be assigned from code.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public bool AutoCreateColumns
      {
         get
         {
            return this.m_rootGrid.AutoCreateColumns;
         }
         set
         {
            this.m_rootGrid.AutoCreateColumns = value;
         }
      }

      protected internal virtual bool DefaultAutoCreateColumns
      {
         get
         {
            return true;
         }
      }

      public void ResetAutoCreateColumns()
      {
         this.m_rootGrid.ResetAutoCreateColumns();
      }

      private bool ShouldSerializeAutoCreateColumns()
      {
         return this.m_rootGrid.ShouldSerializeAutoCreateColumns();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the AutoCreateColumns property is changed." )]
      public event EventHandler AutoCreateColumnsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.AutoCreateColumnsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.AutoCreateColumnsChangedEventKey, value );
         }
      }

      protected internal virtual void OnAutoCreateColumnsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.AutoCreateColumnsChangedEventKey, e );
      }

      #endregion

      #region Title Property

      /// <summary>
      /// The title is stored on the root grid. When nothing has been set, DefaultTitle supplies a
      /// value derived from DataMember.
      /// </summary>
      [ApplyToDesigner( true ) ]
      [Category( "Appearance" )]
      [Description( "The title of the grid in the GroupByRow." )]
      public string Title
      {
         get
         {
            return this.m_rootGrid.Title;
         }
         set
         {
            this.m_rootGrid.Title = value;
         }
      }

      /// <summary>
      /// The default tracks DataMember and is computed on each read. If DataMember is "Orders", the
      /// default title is "Orders". If DataMember is null, the ?? yields "" rather than null.
      /// </summary>
      protected internal virtual string DefaultTitle
      {
         get
         {
            return this.m_rootGrid.DataMember ?? "";
         }
      }

      public void ResetTitle()
      {
         this.m_rootGrid.ResetTitle();
      }

      /// <summary>
      /// Decided by the root grid. Because the default moves with DataMember, whether a stored
      /// title equals the default can change when DataMember changes.
      /// </summary>
      private bool ShouldSerializeTitle()
      {
         return this.m_rootGrid.ShouldSerializeTitle();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the Title property is changed." )]
      public event EventHandler TitleChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.TitleChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.TitleChangedEventKey, value );
         }
      }

      protected internal virtual void OnTitleChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.TitleChangedEventKey, e );
      }
      #endregion

      #region ScrollBars Property

      [ApplyToDesigner( true ) ]
      [Category( "Appearance" )]
      [Description( "Indicates which scrollbars will be diplayed." )]
      public GridScrollBars ScrollBars
      {
         // Unlike the forwarded properties, ScrollBars is read from the control's own property
         // store.
         get
         {
            object returnValue = base.GetPropertyValue( GridControl.ScrollBarsPropertyKey );

            // GetPropertyValue yields null when no value has been stored. In that case the getter
            // falls back to DefaultScrollBars, which is Both unless overridden.
            if( returnValue != null )
               return ( GridScrollBars )returnValue;
            else
               return this.DefaultScrollBars;
         }
         set
         {
            // The enum value is boxed and compared with the stored object. When nothing is stored,
            // Equals(null) is false. So the first assignment of Both on a fresh control is still
            // stored, relayouts the control and raises ScrollBarsChanged, even though the getter
            // already returned Both.
            if( value.Equals( this.GetPropertyValue( GridControl.ScrollBarsPropertyKey ) ) )
               return;

            // Writing into Properties marks the value as defined. From then on IsPropertyDefined
            // is true and ShouldSerializeScrollBars reports it.
            this.Properties[GridControl.ScrollBarsPropertyKey] = value;
            // Layout is recomputed before the event fires, so handlers see rectangles that already
            // reflect the new scrollbar choice.
            this.UpdateRectangles();
            this.OnScrollBarsChanged( EventArgs.Empty );
         }
      }

      protected internal virtual GridScrollBars DefaultScrollBars
      {
         get
         {
            return GridScrollBars.Both;
         }
      }

      /// <summary>
      /// Resetting removes the stored entry instead of writing the default, so the getter goes back
      /// to DefaultScrollBars and the value is no longer serialized.
      /// </summary>
      public void ResetScrollBars()
      {
         // Guarded, so resetting a never-set value neither recomputes rectangles nor raises the
         // event.
         if( this.IsPropertyDefined( GridControl.ScrollBarsPropertyKey ) )
         {
            this.RemovePropertyValue( GridControl.ScrollBarsPropertyKey );

            this.UpdateRectangles();
            this.OnScrollBarsChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// True as soon as any value has been stored, including one equal to the default. Setting
      /// Both explicitly still causes it to be written to designer code.
      /// </summary>
      private bool ShouldSerializeScrollBars()
      {
         return ( this.IsPropertyDefined( GridControl.ScrollBarsPropertyKey ) );
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ScrollBars property is changed." )]
      public event EventHandler ScrollBarsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.ScrollBarsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.ScrollBarsChangedEventKey, value );
         }
      }

      /// <summary>
      /// Declared protected virtual, not protected internal like the other raise methods here, so
      /// only subclasses can call or override it.
      /// </summary>
      protected virtual void OnScrollBarsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.ScrollBarsChangedEventKey, e );
      }
      #endregion

      #region DataSource Property

      /// <summary>
      /// DefaultValue(null) tells the designer that a null source is the default, so no assignment
      /// is generated for it.
      /// </summary>
      [Category( "Data" )]
      [DefaultValue( ( string )null ) ]
      [Description( "The data source used to populate the grid." )]
      public object DataSource
      {
         get
         {
            // The getter tolerates a root grid that has not been created yet and returns null in
            // that case. The setter writes straight to m_rootGrid.
            if( this.m_rootGrid == null )
               return null;

            return this.m_rootGrid.DataSource;
         }
         set
         {
            this.m_rootGrid.DataSource = value;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the DataSource property is changed." )]
      public event EventHandler DataSourceChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.DataSourceChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.DataSourceChangedEventKey, value );
         }
      }

      protected internal virtual void OnDataSourceChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.DataSourceChangedEventKey, e );
      }
      #endregion

      #region DataMember Property

      /// <summary>
      /// The editor is named by a type-name string, so the WinForms design assembly is loaded only
      /// when the property window needs the data member list editor. DefaultValue("") keeps an
      /// empty member out of generated code.
      /// </summary>
      [Category( "Data" )]
      [DefaultValue( "" ) ]
      [Description( "The specific table in the data source." )]
      [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) ) ]
      public string DataMember
      {
         get
         {
            return this.m_rootGrid.DataMember;
         }
         set
         {
            this.m_rootGrid.DataMember = value;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the DataMember property is changed." )]
      public event EventHandler DataMemberChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.DataMemberChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.DataMemberChangedEventKey, value );
         }
      }

      protected internal virtual void OnDataMemberChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.DataMemberChangedEventKey, e );
      }
      #endregion

      #region SingleClickEdit Property

      /// <summary>
      /// Forwarded to the root grid. With the default of false, the editor is not opened just
      /// because a cell receives focus.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates if the cell editor should be activated when the cell receives focus." )]
      [ApplyToDesigner( true ) ]
      public bool SingleClickEdit
      {
         get
         {
            return this.m_rootGrid.SingleClickEdit;
         }
         set
         {
            this.m_rootGrid.SingleClickEdit = value;
         }
      }

      protected internal virtual bool DefaultSingleClickEdit
      {
         get
         {
            return false;
         }
      }

      public void ResetSingleClickEdit()
      {
         this.m_rootGrid.ResetSingleClickEdit();
      }

      private bool ShouldSerializeSingleClickEdit()
      {
         return this.m_rootGrid.ShouldSerializeSingleClickEdit();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SingleClickEdit property is changed." )]
      public event EventHandler SingleClickEditChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.SingleClickEditChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.SingleClickEditChangedEventKey, value );
         }
      }

      protected internal virtual void OnSingleClickEditChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.SingleClickEditChangedEventKey, e );
      }

      #endregion

      #region CurrentRow Property

      /// <summary>
      /// Run-time state: hidden from the property window and from designer code, so it is never
      /// persisted with the form.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Row CurrentRow
      {
         get
         {
            return this.m_rootGrid.CurrentRow;
         }
         set
         {
            this.m_rootGrid.CurrentRow = value;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the CurrentRow property is changed." )]
      public event EventHandler CurrentRowChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.CurrentRowChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.CurrentRowChangedEventKey, value );
         }
      }

      protected internal virtual void OnCurrentRowChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.CurrentRowChangedEventKey, e );
      }
      #endregion

      #region CurrentCell Property

      /// <summary>
      /// Like CurrentRow, this is run-time position state. Assigning it passes the cell to the root
      /// grid, which decides what becomes current.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Cell CurrentCell
      {
         get
         {
            return this.m_rootGrid.CurrentCell;
         }
         set
         {
            this.m_rootGrid.CurrentCell = value;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the CurrentCell property is changed." )]
      public event EventHandler CurrentCellChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.CurrentCellChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.CurrentCellChangedEventKey, value );
         }
      }

      protected internal virtual void OnCurrentCellChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.CurrentCellChangedEventKey, e );
      }
      #endregion

      #region CurrentColumn Property

      /// <summary>
      /// Forwarded to the root grid and, like the other Current... properties, never serialized by
      /// the designer.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Column CurrentColumn
      {
         get
         {
            return this.m_rootGrid.CurrentColumn;
         }
         set
         {
            this.m_rootGrid.CurrentColumn = value;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the CurrentColumn property is changed." )]
      public event EventHandler CurrentColumnChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.CurrentColumnChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.CurrentColumnChangedEventKey, value );
         }
      }

      protected internal virtual void OnCurrentColumnChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.CurrentColumnChangedEventKey, e );
      }
      #endregion

      #region CurrentGrid Property

      /// <summary>
      /// Read-only at this level: the current grid can be observed here but not assigned through
      /// the control.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public DetailGrid CurrentGrid
      {
         get
         {
            return this.m_rootGrid.CurrentGrid;
         }
      }
      #endregion

      #region FirstVisibleColumn Property

      /// <summary>
      /// Reads come from the paint manager, not from the root grid.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Column FirstVisibleColumn
      {
         get
         {
            // Before the paint manager exists there is nothing to report, so null is returned
            // instead of throwing.
            if( this.m_paintManager == null )
               return null;

            // Returns the paint manager's RootGridFirstVisibleRow value as this property's result.
            return this.m_paintManager.RootGridFirstVisibleRow;
         }
         set
         {
            // Validation order matters: null is rejected first, so the ParentGrid and GetPaintable
            // checks below can dereference the column.
            if( value == null )
               throw new ArgumentNullException( "FirstVisibleColumn" );

            // Only columns whose ParentGrid is the root grid are accepted. A column from a detail
            // grid or another control fails here with ArgumentException.
            if( value.ParentGrid != this.m_rootGrid )
               throw new ArgumentException( "The specified column cannot be used because it does not belong to the grid.", "FirstVisibleColumn" );

            // A column that is not paintable has no meaningful paint position, so it is rejected
            // before any scrolling happens.
            if( !value.GetPaintable() )
               throw new ArgumentException( "The specified column cannot be used because it is not visible.", "FirstVisibleColumn" );

            // The paint manager scrolls by position, so the column's PaintIndex is passed rather
            // than the column itself.
            this.m_paintManager.SetFirstVisibleColumn( value.PaintIndex );
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the FirstVisibleColumn property is changed." )]
      public event EventHandler FirstVisibleColumnChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.FirstVisibleColumnChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.FirstVisibleColumnChangedEventKey, value );
         }
      }

      protected internal virtual void OnFirstVisibleColumnChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.FirstVisibleColumnChangedEventKey, e );
      }
      #endregion

      #region FirstVisibleRow Property

      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Row FirstVisibleRow
      {
         // Like FirstVisibleColumn, the value comes from the paint manager and is null until one
         // exists.
         get
         {
            if( this.m_paintManager == null )
               return null;

            return this.m_paintManager.FirstVisibleBodyRow;
         }
         set
         {
			 // Null is rejected before the row's members are read.
			 if( value == null )
				 {
				   throw new ArgumentNullException( "FirstVisibleRow" );
				 } 
			 
		     // Read once and reused. The null test below must come before IsInGridBody and
		     // IsInFixedHeaderFooter because the || chain short-circuits.
		     IStructuredList containingList = value.ContainingList;
		
			 // A row is accepted only if it belongs to this control and sits in a list that is in
			 // the grid body or in the fixed header or footer. A row from another GridControl, a
			 // row with no containing list, or a row in a list that is in neither place throws
			 // ArgumentException.
			 if( value.GridControl != this
				 || containingList == null 
				 || ( !containingList.IsInGridBody() && !containingList.IsInFixedHeaderFooter() ) )
				 {
					throw new ArgumentException( "The specified row cannot be used because it does not belong to the grid.", "FirstVisibleRow" );
				 }

			 // Checked after ownership, so a foreign row gets the ownership message even if it is
			 // also not paintable.
			 if( !value.GetPaintable() )
				 {
					throw new ArgumentException( "The specified row cannot be used because it is not visible.", "FirstVisibleRow" );
				 }

			 // The paint manager needs both the row and its paint index, computed here through
			 // GetRowPaintIndex with true as its second argument.
			 this.m_paintManager.SetFirstVisibleBodyRow( value, this.m_paintManager.GetRowPaintIndex( value, true ) );
		 }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the FirstVisibleRow property is changed." )]
      public event EventHandler FirstVisibleRowChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.FirstVisibleRowChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.FirstVisibleRowChangedEventKey, value );
         }
      }

      protected internal virtual void OnFirstVisibleRowChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.FirstVisibleRowChangedEventKey, e );
      }
      #endregion

      #region SortedColumns Property

      /// <summary>
      /// Content visibility makes the designer write the list's items into the existing instance
      /// rather than assign a new list. That is why there is no setter.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public SortedColumnList SortedColumns
      {
         get
         {
            return this.m_rootGrid.SortedColumns;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SortedColumns property is changed." )]
      public event EventHandler SortedColumnsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.SortedColumnsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.SortedColumnsChangedEventKey, value );
         }
      }

      protected internal virtual void OnSortedColumnsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.SortedColumnsChangedEventKey, e );
      }
      #endregion

      #region SelectedRows Property

      /// <summary>
      /// Selection is run-time state: the list is exposed for reading and manipulation but never
      /// written to designer code.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public SelectedRowList SelectedRows
      {
         get
         {
            return this.m_rootGrid.SelectedRows;
         }
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SelectedRows property is changed." )]
      public event EventHandler SelectedRowsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.SelectedRowsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.SelectedRowsChangedEventKey, value );
         }
      }

      protected internal virtual void OnSelectedRowsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.SelectedRowsChangedEventKey, e );
      }
      #endregion

      #region FixedHeaderRows Property

      /// <summary>
      /// The fixed header row collection belongs to the root grid. Content serialization persists
      /// its rows, and the list itself cannot be replaced.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public RowList FixedHeaderRows
      {
         get
         {
            return this.m_rootGrid.FixedHeaderRows;
         }
      }
      #endregion

      #region FixedFooterRows Property

      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public RowList FixedFooterRows
      {
         get
         {
            return this.m_rootGrid.FixedFooterRows;
         }
      }
      #endregion

      #region HeaderRows
      /// <summary>
      /// Same arrangement as FixedHeaderRows: the root grid owns the list and the designer
      /// serializes its contents.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public RowList HeaderRows
      {
         get
         {
            return this.m_rootGrid.HeaderRows;
         }
      }
      #endregion

      #region FooterRows Property

      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public RowList FooterRows
      {
         get
         {
            return this.m_rootGrid.FooterRows;
         }
      }
      #endregion

      #region SideMargin Property

      /// <summary>
      /// The converter is named by a string into the design assembly so it loads only at design
      /// time. MergableProperty(false) hides the margin when several controls are selected together
      /// in the property window.
      /// </summary>
      [Category( "Appearance" )]
      [Description( "The side margin of the grid." )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
      [MergableProperty ( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public GroupMargin SideMargin
      {
         get
         {
            return this.m_rootGrid.SideMargin;
         }
      }
      #endregion

      #region GridLinePen Property

      /// <summary>
      /// Read-only and hidden. The pen is owned by the root grid and is not persisted by the
      /// designer.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public Pen GridLinePen
      {
         get
         {
            return this.m_rootGrid.GridLinePen;
         }
      }
      #endregion

      #region DataRows Property

      /// <summary>
      /// Rows produced from the data source are hidden from serialization, so bound data is never
      /// written into designer code.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public DataRowList DataRows
      {
         get
         {
            return this.m_rootGrid.DataRows;
         }
      }
      #endregion

      #region Groups Property

      /// <summary>
      /// Read-only view of the root grid's groups, not persisted by the designer.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public ReadOnlyGroupList Groups
      {
         get
         {
            return this.m_rootGrid.Groups;
         }
      }
      #endregion

      #region Columns Property

      /// <summary>
      /// Columns are persisted by content, so designer code adds columns to the existing list
      /// rather than replacing it.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public Xceed.Grid.Collections.ColumnList Columns
      {
         get
         {
            return this.m_rootGrid.Columns;
         }
      }
      #endregion

      #region DataRowTemplate Property

      /// <summary>
      /// Visible, unlike the Content lists, so the designer serializes the property value itself.
      /// The setter lets the whole template be replaced, and that replacement goes to the root
      /// grid.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
      public DataRow DataRowTemplate
      {
         get
         {
            return this.m_rootGrid.DataRowTemplate;
         }
         set
         {
            this.m_rootGrid.DataRowTemplate = value;
         }
      }
      #endregion

      #region DetailGridTemplates Property

      /// <summary>
      /// Detail grid templates are persisted as list content, and the root grid owns the list
      /// instance.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public DetailGridList DetailGridTemplates
      {
         get
         {
            return this.m_rootGrid.DetailGridTemplates;
         }
      }
      #endregion

      #region SynchronizeDetailGrids Property

      /// <summary>
      /// Forwarded to the root grid. Note ApplyToDesigner(false) here, where Title, ScrollBars and
      /// SingleClickEdit use true.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates if the detail grids should be synchronized." )]
      [ApplyToDesigner( false ) ]
      public bool SynchronizeDetailGrids
      {
         get
         {
            return this.m_rootGrid.SynchronizeDetailGrids;
         }
         set
         {
            this.m_rootGrid.SynchronizeDetailGrids = value;
         }
      }

      /// <summary>
      /// Defaults to true, so detail grid synchronization is on unless turned off.
      /// </summary>
      protected internal virtual bool DefaultSynchronizeDetailGrids
      {
         get
         {
            return true;
         }
      }

      public void ResetSynchronizeDetailGrids()
      {
         this.m_rootGrid.ResetSynchronizeDetailGrids();
      }

      private bool ShouldSerializeSynchronizeDetailGrids()
      {
         return this.m_rootGrid.ShouldSerializeSynchronizeDetailGrids();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SynchronizeDetailGrids property is changed." )]
      public event EventHandler SynchronizeDetailGridsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.SynchronizeDetailGridsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.SynchronizeDetailGridsChangedEventKey, value );
         }
      }

      protected internal virtual void OnSynchronizeDetailGridsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.SynchronizeDetailGridsChangedEventKey, e );
      }
      #endregion

      #region GroupTemplates Property

      /// <summary>
      /// Group templates are persisted by content into the root grid's list, which has no setter
      /// here.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public GroupList GroupTemplates
      {
         get
         {
            return this.m_rootGrid.GroupTemplates;
         }
      }
      #endregion

      #region RowSelectorPane Property

      /// <summary>
      /// The pane object belongs to the root grid. Content visibility makes the designer serialize
      /// its individual settings instead of the pane reference.
      /// </summary>
      [Category( "Appearance" )]
      [Description( "The grid's RowSelectorPane." )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
      [MergableProperty ( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public RowSelectorPane RowSelectorPane
      {
         get
         {
            return this.m_rootGrid.RowSelectorPane;
         }
      }
      #endregion

      #region FixedColumnSplitter Property

      /// <summary>
      /// Same designer treatment as RowSelectorPane: expandable in the property window, not merged
      /// across multiple selections, and serialized by content.
      /// </summary>
      [Category( "Appearance" )]
      [Description( "The grid's fixed column splitter." )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
      [MergableProperty ( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      public FixedColumnSplitter FixedColumnSplitter
      {
         get
         {
            return this.m_rootGrid.FixedColumnSplitter;
         }
      }
      #endregion

      #region ShowUnlinkedColumns Property

      /// <summary>
      /// Controls whether DataBoundColumns stay visible when no field in the data source links to
      /// them. The value is kept by the root grid.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates if the DataBoundColumns should be visible even if they are not linked to a field in the data source." )]
      public bool ShowUnlinkedColumns
      {
         get
         {
            return this.m_rootGrid.ShowUnlinkedColumns;
         }
         set
         {
            this.m_rootGrid.ShowUnlinkedColumns = value;
         }
      }

      /// <summary>
      /// Defaults to false, so unlinked DataBoundColumns are hidden unless this is turned on.
      /// </summary>
      protected internal virtual bool DefaultShowUnlinkedColumns
      {
         get
         {
            return false;
         }
      }

      public void ResetShowUnlinkedColumns()
      {
         this.m_rootGrid.ResetShowUnlinkedColumns();
      }

      private bool ShouldSerializeShowUnlinkedColumns()
      {
         return this.m_rootGrid.ShouldSerializeShowUnlinkedColumns();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ShowUnlinkedColumns property is changed." )]
      public event EventHandler ShowUnlinkedColumnsChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.ShowUnlinkedColumnsChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.ShowUnlinkedColumnsChangedEventKey, value );
         }
      }

      protected internal virtual void OnShowUnlinkedColumnsChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.ShowUnlinkedColumnsChangedEventKey, e );
      }
      #endregion

      #region Text Property

      /// <summary>
      /// The override changes only metadata: Text is hidden from the property window, from
      /// IntelliSense and from designer code. Get and set pass straight to the base control.
      /// </summary>
      [Browsable( false ) ]
      [EditorBrowsable( EditorBrowsableState.Never ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
      public override string Text
      {
         get
         {
            return base.Text;
         }
         set
         {
            base.Text = value;
         }
      }
      #endregion

      #region DataRowTemplateStyles Property

      /// <summary>
      /// The style list belongs to the root grid and is serialized by content, so the designer adds
      /// styles to the existing list.
      /// </summary>
      [Browsable( false ) ]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
      public VisualGridElementStyleList DataRowTemplateStyles
      {
         get
         {
            return this.m_rootGrid.DataRowTemplateStyles;
         }
      }
      #endregion

      /// <summary>
      /// Any style change on the data row template styles may affect every data row, so the whole
      /// control is invalidated. Invalidate only queues a repaint, so several changes in a row cost
      /// a single paint.
      /// </summary>
      private void m_dataRowTemplateStyles_StyleChanged( object sender, EventArgs e )
      {
         this.Invalidate();
      }

      #region ValueMember Property

      /// <summary>
      /// The converter is named by string into the design assembly, and MergableProperty(false)
      /// keeps ValueMember out of multi-control selections. The setter appears before the getter,
      /// but access is unaffected.
      /// </summary>
      [Category( "Data" )]
      [Description( "Specifies the property of the data source from which to draw the value." )]
      [MergableProperty( false ) ]
      [TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
      public string ValueMember
      {
         set
         {
            this.m_rootGrid.ValueMember = value;
         }
         get
         {
            return this.m_rootGrid.ValueMember;
         }
      }

      /// <summary>
      /// An empty string is the default. Whether a stored value differs from it is decided by the
      /// root grid's ShouldSerializeValueMember.
      /// </summary>
      protected internal virtual string DefaultValueMember
      {
         get
         {
            return String.Empty;
         }
      }

      public void ResetValueMember()
      {
         this.m_rootGrid.ResetValueMember();
      }

      private bool ShouldSerializeValueMember()
      {
         return this.m_rootGrid.ShouldSerializeValueMember();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ValueMember property is changed." )]
      public event EventHandler ValueMemberChanged
      {
         add
         {
            this.Events.AddHandler( GridControl.ValueMemberChangedEventKey, value );
         }
         remove
         {
            this.Events.RemoveHandler( GridControl.ValueMemberChangedEventKey, value );
         }
      }

      protected internal virtual void OnValueMemberChanged( EventArgs e )
      {
         this.RaiseEvent( GridControl.ValueMemberChangedEventKey, e );
      }
      #endregion
   }
}
