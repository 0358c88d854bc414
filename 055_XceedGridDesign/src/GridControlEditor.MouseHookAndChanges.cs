/*
 * Keeps the design-time editor's grid copies in step with the persisted grid. A low-level mouse
 * hook replays mouse moves to child controls of registered editors. Component-change handlers copy
 * or reset changed values onto each element's template editor and built editor, then rebuild or
 * repaint the IDE grid. Removal handlers run pre- and post-destroy steps for each kind of element.
 * A paint handler draws the floating row shown while dragging. m_suppressComponentModification is
 * raised around the handlers' own property writes and lowered in a finally block.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Xceed.Grid.Editors;
using Xceed.Grid;
using Xceed.UI;
using Xceed.Utils.Win32;
using Xceed.Utils.Windows;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
    /// <summary>
    /// Hook that finds which editor child lies under the mouse by matching window handles. It
    /// searches every GridControlEditor returned by GetRegisteredReferences and calls that
    /// control's non-public OnMouseMove through reflection.
    /// </summary>
    private class EditorMouseHook : SingletonWin32Hook
    {
      public EditorMouseHook()
        : base( HookType.Mouse )
      {
      }

      /// <summary>
      /// Hook compares the message identifier passed in wparam against this value.
      /// </summary>
      private const int WM_MOUSEMOVE = 0x0200;

      private const int WM_LBUTTONDOWN = 0x0201;
      private const int WM_RBUTTONDOWN = 0x0204;
      private const int WM_MBUTTONDOWN = 0x0207;

      private const int WM_NCMOUSEMOVE = 0x00A0;
      private const int WM_NCLBUTTONDOWN = 0x00A1;
      private const int WM_NCRBUTTONDOWN = 0x00A4;
      private const int WM_NCMBUTTONDOWN = 0x00A7;

      [ DllImport( "user32.dll", CharSet = CharSet.Auto )]
      private static extern IntPtr WindowFromPoint( int x, int y );

      /// <summary>
      /// Acts only on WM_MOUSEMOVE. It unpacks MOUSEHOOKSTRUCT from lparam and finds the editor
      /// child whose handle matches. It converts the screen point to client coordinates and calls
      /// OnMouseMove with a synthesized MouseEventArgs carrying Control.MouseButtons, zero clicks
      /// and zero wheel delta. It returns true only when the point hits a terminator, the control
      /// was not capturing, and the replay left a non-default cursor. In every other case it
      /// returns false.
      /// </summary>
      protected override bool Hook( int code, IntPtr wparam, IntPtr lparam )
      {
        if( ( int )wparam == WM_MOUSEMOVE )
        {
          MOUSEHOOKSTRUCT mouseHookStruct = ( MOUSEHOOKSTRUCT )Marshal.PtrToStructure( lparam, typeof( MOUSEHOOKSTRUCT ) );

          Control hookControl = this.GetControlFromMouseHookStruct( mouseHookStruct );
          if( hookControl != null )
          {
            Point pointScreen = new Point( mouseHookStruct.pt.x, mouseHookStruct.pt.y );
            Point pointClient = hookControl.PointToClient( pointScreen );

            MethodInfo method = hookControl.GetType().GetMethod( "OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance );

            if( method != null )
            {
              // Defaults to true. When an enclosing editor is found, the designer's hit test at
              // the screen point decides instead.
              bool hitTerminator = true;
              GridControlEditor gridEditor = this.GetGridEditor( hookControl );
              if( gridEditor != null )
                hitTerminator = gridEditor.m_gridDesigner.InternalGetHitTest( pointScreen );

              // Capture state and cursor are sampled before the replay, so the checks below refer
              // to the state before OnMouseMove ran.
              bool hookControlcaptured = hookControl.Capture;
              Cursor oldCursor = Cursor.Current;

              // Resetting to Default first means any non-default cursor seen after the call was
              // set by OnMouseMove itself.
              if( hitTerminator && !hookControlcaptured )
                Cursor.Current = Cursors.Default;

              method.Invoke( hookControl, new object[] { new MouseEventArgs( Control.MouseButtons, 0, pointClient.X, pointClient.Y, 0 ) } );

              // A cursor chosen by the control over a terminator is kept. Otherwise the cursor
              // from before the replay is restored below.
              if( ( hitTerminator ) && ( !hookControlcaptured ) && ( Cursor.Current != Cursors.Default ) )
                return true;

              if( Cursor.Current != oldCursor )
                Cursor.Current = oldCursor;
            }
          }
        }

        return false;
      }

      /// <summary>
      /// Walks up Parent until a GridControlEditor is reached. The control comes from a recursive
      /// search under a registered editor, so the chain ends at one.
      /// </summary>
      private GridControlEditor GetGridEditor( Control child )
      {
        Control parent = child;
        while( !( parent is GridControlEditor ) )
          parent = parent.Parent;

        return parent as GridControlEditor;
      }

      /// <summary>
      /// Tries registered editors in enumeration order, and the first editor containing a matching
      /// handle wins. Returns null when the handle belongs to no editor's descendants, including
      /// the editor window itself, because only children are compared.
      /// </summary>
      private Control GetControlFromMouseHookStruct( MOUSEHOOKSTRUCT mouseHookStruct )
      {
        IntPtr hwnd = mouseHookStruct.hwnd;

        foreach( GridControlEditor gridEditor in this.GetRegisteredReferences() )
        {
          Control control = this.FindControlFromHwnd( gridEditor, hwnd );
          if( control != null )
            return control;
        }

        return null;
      }

      /// <summary>
      /// Depth-first search by handle. A disposed or disposing root yields null. A child whose
      /// Handle getter throws InvalidOperationException, or whose handle is zero, is skipped
      /// together with its whole subtree.
      /// </summary>
      private Control FindControlFromHwnd( Control rootControl, IntPtr hwnd )
      {
        if( !rootControl.IsDisposed && !rootControl.Disposing )
        {
          foreach( Control child in rootControl.Controls )
          {         
            IntPtr handle = IntPtr.Zero;
            try
            {
              handle = child.Handle;
            }
            catch( InvalidOperationException )
            {
            }

            if( handle != IntPtr.Zero )
            {
              if( handle == hwnd )
                return child;

              Control hitControl = this.FindControlFromHwnd( child, hwnd );
              if( hitControl != null )
                return hitControl;
            }
          }
        }

        return null;
      }

      /// <summary>
      /// Marshal.PtrToStructure fills these fields in declaration order, so the order pt, hwnd,
      /// hit-test code, extra info must be kept.
      /// </summary>
      private struct MOUSEHOOKSTRUCT
      {
        public POINT pt;
        public IntPtr hwnd;
        public uint wHitTestCode;
        public ulong dwExtraInfo;
      }

      private struct POINT
      {
        public int x;
        public int y;
      }
    }

    /// <summary>
    /// Handles changes that are not copied through a property descriptor. templateEditor and
    /// builtEditor are the editor-side copies of e.Component, and either may be null. Column
    /// changes whose new value equals the old one are ignored.
    /// </summary>
    private void ComponentChangedWithApplyToDesignerFalse(
      object templateEditor,
      object builtEditor,
      ComponentChangedEventArgs e )
    {
      if( e.Component is Column )
      {
        if( object.Equals( e.NewValue, e.OldValue ) == false )
        {
          Column column = e.Component as Column;

          // A rename is applied to GroupBy in both the persisted grid's and the template grid's
          // group templates. Example: renaming "Name" to "FullName" while a group template has
          // GroupBy "Name" sets it to "FullName", and the whole grid is rebuilt. With no group
          // affected, only the built column is renamed and the grid repainted.
          if( e.Member.Name == "FieldName" )
          {
            bool groupingChanged = false;

            foreach( Group group in column.ParentGrid.GroupTemplates )
            {
              if( group.GroupBy == ( string )e.OldValue )
              {
                group.GroupBy = ( string )e.NewValue;
                groupingChanged = true;
              }
            }

            if( templateEditor != null )
            {
              ( ( Column )templateEditor ).SetFieldName( ( string )e.NewValue );

              foreach( Group group in ( ( Column )templateEditor ).ParentGrid.GroupTemplates )
              {
                if( group.GroupBy == ( string )e.OldValue )
                {
                  group.GroupBy = ( string )e.NewValue;
                  groupingChanged = true;
                }
              }
            }

            if( groupingChanged == true )
              this.Build( true );
            else
            {
              if( builtEditor != null )

                ( ( Column )builtEditor ).SetFieldName( ( string )e.NewValue );

              this.IDEGridControl.Invalidate();
            }
          }
          else if( e.Member.Name == "DataType" )
          {
            // Pushes the new type to both copies. It destroys the existing editor and viewer
            // manager components, then resets both managers to defaults. Cells are then refreshed:
            // a master-grid column updates its cells in place and repaints, while a detail-grid
            // column updates from the persisted and template detail grids and rebuilds.
            if( templateEditor != null )
            {
              ( ( Column )templateEditor ).SetDataType( ( Type )e.NewValue );
            }
            if( builtEditor != null )
            {
              ( ( Column )builtEditor ).SetDataType( ( Type )e.NewValue );
            }

            if( column.CellEditorManager != null )
              this.DesignerHost.DestroyComponent( column.CellEditorManager );

            // The viewer manager is destroyed only when it is also an IComponent.
            if( column.CellViewerManager is IComponent )
              this.DesignerHost.DestroyComponent( ( IComponent )column.CellViewerManager );

            column.ResetCellEditorManager();
            column.ResetCellViewerManager();

            if( this.IsMasterGrid( column.ParentGrid ) == true )
            {
              this.UpdateColumnCells( column, false );
              this.IDEGridControl.Invalidate();
            }
            else if( ( column.ParentGrid != null ) && ( templateEditor != null ) && ( ( ( Column )templateEditor ).ParentGrid != null ) )
            {
              this.UpdateColumnCells( column.ParentGrid, ( ( Column )templateEditor ).ParentGrid, column );
              this.Build( true );
            }
          }
          else if( ( e.Member.Name == "CellEditorManager" ) || ( e.Member.Name == "CellViewerManager" ) )
          {
            // Compares references. The old manager is destroyed as a designer component, and the
            // new one is added to the designer container only when the property would be
            // serialized, that is, when it differs from its default.
            if( e.OldValue != e.NewValue )
            {
              if( e.OldValue != null )
                this.DesignerHost.DestroyComponent( e.OldValue as IComponent );

              if( ( e.NewValue != null ) && ( ( PropertyDescriptor )e.Member ).ShouldSerializeValue( e.Component ) )
                this.DesignerHost.Container.Add( e.NewValue as IComponent );
            }
          }
        }
      }
      else if( ( e.Component is DetailGrid ) && ( e.Member != null ) )
      {
        this.DetailGridChangedWithApplyToDesignerFalse( ( DetailGrid )e.Component, ( DetailGrid )templateEditor, e );
      }
      else if( ( e.Component is ColumnManagerCell ) && ( e.Member != null ) && ( e.Member.Name == "Value" ) )
      {
        this.ColumnManagerCellValueChanged( ( ColumnManagerCell )e.Component, ( ColumnManagerCell )templateEditor, ( ColumnManagerCell )builtEditor, e );
      }
    }

    /// <summary>
    /// Copies e.NewValue onto the template editor, and usually the built editor, through the
    /// descriptor when the value would be serialized; otherwise both are reset. Exceptions raised
    /// during the copy are swallowed, and the suppression flag is cleared in finally either way.
    /// Rebuild or repaint decisions run after the flag is lowered.
    /// </summary>
    private void ComponentChangedWithApplyToDesignerTrue(
      object templateEditor,
      object builtEditor,
      PropertyDescriptor prop,
      ComponentChangedEventArgs e )
    {
      try
      {
        this.m_suppressComponentModification = true;

        if( prop.ShouldSerializeValue( e.Component ) )
        {
          prop.SetValue( templateEditor, e.NewValue );

          // The built copy is left untouched for GroupBy changes, and, when setting but not when
          // resetting, for style templates.
          if( ( builtEditor != null )
            && ( !( templateEditor is GridElementStyle ) )
            && ( e.Member.Name != "GroupBy" ) )
            prop.SetValue( builtEditor, e.NewValue );
        }
        else
        {
          prop.ResetValue( templateEditor );

          if( ( builtEditor != null )
            && ( e.Member.Name != "GroupBy" ) )
            prop.ResetValue( builtEditor );
        }

        if( e.Component is DetailGrid )
        {
          // Needed to update caption in visible grid.
          if( ( e.Member.Name == "Title" )
            && ( builtEditor != null ) )
          {
            this.Build( true );
          }
        }
        else if( ( e.Component is Column ) && ( e.Member.Name == "CanBeGrouped" ) && ( ( bool )e.NewValue == false ) )
        {
          // Turning CanBeGrouped off triggers one UpdateGrouping call if any group template groups
          // by this column's field name. The loop breaks after the first match.
          Column column = e.Component as Column;

          foreach( Group groupTemplate in column.ParentGrid.GroupTemplates )
          {
            if( groupTemplate.GroupBy == column.FieldName )
            {
              this.UpdateGrouping( true );
              break;
            }
          }

        }
        
        // Minimum and maximum bounds interact with each other and with the current size. A change
        // to one bound therefore raises change notifications for the other bound and for Height
        // (Width for columns).
        if( ( e.Component is Row ) )
        {
          if( e.Member.Name == "MinHeight" )
          {
            this.InvokeComponentChanged( e.Component, "MaxHeight" );
            this.InvokeComponentChanged( e.Component, "Height" );
          }

          if( e.Member.Name == "MaxHeight" )
          {
            this.InvokeComponentChanged( e.Component, "MinHeight" );
            this.InvokeComponentChanged( e.Component, "Height" );
          }
        }

        if( ( e.Component is Column ) )
        {
          if( e.Member.Name == "MinWidth" )
          {
            this.InvokeComponentChanged( e.Component, "MaxWidth" );
            this.InvokeComponentChanged( e.Component, "Width" );
          }

          if( e.Member.Name == "MaxWidth" )
          {
            this.InvokeComponentChanged( e.Component, "MinWidth" );
            this.InvokeComponentChanged( e.Component, "Width" );
          }
        }
      }
      catch( Exception )
      {
      }
      finally
      {
        this.m_suppressComponentModification = false;
      }

      // A full rebuild happens for GroupBy changes, for data row or cell changes while row
      // template styles exist, and for height bounds on rows with automatic height. Style
      // templates otherwise only need a repaint.
      if( ( e.Component is Group )
        && ( e.Member.Name == "GroupBy" ) )
      {
        this.Build( true );
      }
      else if( ( ( ( e.Component is DataRow ) || ( e.Component is DataCell ) )
        && ( this.PersistedGridControl.DataRowTemplateStyles.Count > 0 ) )
        ||
        ( ( e.Component is Row )
        && ( ( e.Member.Name == "MaxHeight" ) || ( e.Member.Name == "MinHeight" ) )
        && ( ( ( Row )e.Component ).AutoHeightMode != AutoHeightMode.None ) ) )
      {
        // Rebuild the whole IDE grid to reflect the style changes or 
        // AutoHeight changes.
        this.Build( true );
      }
      else if( templateEditor is GridElementStyle )
      {
        this.IDEGridControl.Invalidate();
      }
    }

    /// <summary>
    /// Ignores components that belong neither to this grid nor to its detail grids. The template
    /// editor is looked up before the type-specific pre-destroy step, which receives it cast to the
    /// matching editor type (null on mismatch).
    /// </summary>
    private void m_changeService_ComponentRemoving( object sender, ComponentEventArgs e )
    {
      if( ( !this.IsChildComponent( e.Component ) ) && ( !this.IsChildDetailComponent( e.Component ) ) )
        return;

      if( ( e.Component is GridElement ) || ( e.Component is VisualGridElementStyle ) )
      {
        object templateEditor = this.GetTemplateEditorOf( e.Component );

        if( e.Component is Row )
        {
          Row row = ( Row )e.Component;
          this.PreDestroyRow( row, templateEditor as Row );
        }
        else if( e.Component is Column )
        {
          Column column = ( Column )e.Component;
          this.PreDestroyColumn( column, templateEditor as Column );
        }
        else if( e.Component is Group )
        {
          Group group = ( Group )e.Component;
          this.PreDestroyGroup( group, templateEditor as GroupEditor );
        }
        else if( e.Component is Cell )
        {
          Cell cell = ( Cell )e.Component;
          this.PreDestroyCell( cell );
        }
        else if( e.Component is VisualGridElementStyle )
        {
          VisualGridElementStyle visualStyle = ( VisualGridElementStyle )e.Component;
          this.PreDestroyDataRowStyle( visualStyle, templateEditor as VisualGridElementStyle );
        }
        else if( e.Component is DetailGrid )
        {
          DetailGrid detailGrid = ( DetailGrid )e.Component;
          this.PreDestroyDetailGrid( detailGrid, templateEditor as DetailGridEditor );
        }

        // The mapping is dropped only after the pre-destroy step has used it. Cells and detail
        // grids keep their dictionary entries here.
        if( ( templateEditor != null ) && ( !( e.Component is Cell ) ) && ( !( e.Component is DetailGrid ) ) )
          this.m_templateEditorDictionary.Remove( templateEditor );
      }
    }

    /// <summary>
    /// A serialized Value on the persisted cell is copied to the template and built cells. A Value
    /// back at its default instead resets the parent column's Title.
    /// </summary>
    private void ColumnManagerCellValueChanged( 
      ColumnManagerCell persistedCell,
      ColumnManagerCell templateCell,
      ColumnManagerCell builtCell, 
      ComponentChangedEventArgs e )
    {
      if( TypeDescriptor.GetProperties( persistedCell )[ "Value" ].ShouldSerializeValue( persistedCell ) )
      {
        if( templateCell != null )
          templateCell.Value = e.NewValue;
        if( builtCell != null )
          builtCell.Value = e.NewValue;
      }
      else if( persistedCell.ParentColumn != null )
      {
        PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedCell.ParentColumn )[ "Title" ];

        if( prop != null )
          prop.ResetValue( persistedCell.ParentColumn );
      }
    }

    /// <summary>
    /// Applies a change on the persisted grid control to the IDE grid. Data source changes refresh
    /// column and data row components and rebuild. Data row template changes are skipped while a
    /// row is being deleted or a verb is adding elements, which is tracked as a counter. Other
    /// properties are copied with suppression raised, and failures are ignored before a resize.
    /// </summary>
    private void GridControlChanged( PropertyDescriptor prop, ComponentChangedEventArgs e )
    {
      if( e.Member.Name == "Title" )
      {
        prop.SetValue( this.IDEGridControl, e.NewValue );
        this.IDEGridControl.Invalidate();
      }
      else if( ( e.Member.Name == "DataSource" ) || ( e.Member.Name == "DataMember" ) )
      {
        this.UpdateColumnComponents( true );
        this.UpdateDataRowComponent( false );

        // Full rebuild
        this.Build( true );
      }
      else if( e.Member.Name == "DataRowTemplate" )
      {
        if( this.m_inRowDeletion == false && this.m_addingFromVerb == 0 )
        {
          this.UpdateDataRowComponent( false );
          this.SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );

          // Full rebuild
          this.Build( true );
        }
      }
      else if( prop != null )
      {
        try
        {
          this.m_suppressComponentModification = true;
          prop.SetValue( this.IDEGridControl, e.NewValue );
        }
        catch( Exception )
        {
        }
        finally
        {
          this.m_suppressComponentModification = false;
        }

        this.ResizeInGridControl();
      }
    }

    /// <summary>
    /// Copies the new value onto the IDE detail grid template with suppression raised, swallowing
    /// any exception, then resizes. A null descriptor does nothing.
    /// </summary>
    private void DetailGridChanged(
      PropertyDescriptor prop,
      DetailGrid persistedDetailGridTemplate,
      DetailGrid ideDetailGridTemplate,
      ComponentChangedEventArgs e )
    {
      if( prop != null )
      {
        try
        {
          this.m_suppressComponentModification = true;
          prop.SetValue( ideDetailGridTemplate, e.NewValue );
        }
        catch( Exception )
        { }
        finally
        {
          this.m_suppressComponentModification = false;
        }
        this.ResizeInGridControl();
      }
    }

    /// <summary>
    /// Detail-grid counterpart of the data source and data row template handling in
    /// GridControlChanged. Row events are resubscribed only when the IDE template exists.
    /// </summary>
    private void DetailGridChangedWithApplyToDesignerFalse(
      DetailGrid persistedDetailGridTemplate,
      DetailGrid ideDetailGridTemplate,
      ComponentChangedEventArgs e )
    {
      if( ( e.Member.Name == "DataSource" ) || ( e.Member.Name == "DataMember" ) )
      {
        this.UpdateColumnComponents( persistedDetailGridTemplate, ideDetailGridTemplate, true );
        this.UpdateDataRowComponent( persistedDetailGridTemplate, ideDetailGridTemplate, false );

        // Full rebuild
        this.Build( true );
      }
      else if( e.Member.Name == "DataRowTemplate" && this.m_inRowDeletion == false && this.m_addingFromVerb == 0 )
      {
        this.UpdateDataRowComponent( persistedDetailGridTemplate, ideDetailGridTemplate, false );
        if( ideDetailGridTemplate != null )
          this.SubscribeToRowEvents( ideDetailGridTemplate.DataRowTemplate, true );

        // Full rebuild
        this.Build( true );
      }
    }

    /// <summary>
    /// Runs after removal for this grid's components. DataRow is tested first so it is handled
    /// before the broad Group/GridElement branch, which does nothing. Whole grids and row styles
    /// have their own post-destroy steps.
    /// </summary>
    private void m_changeService_ComponentRemoved( object sender, ComponentEventArgs e )
    {
      if( ( !this.IsChildComponent( e.Component ) ) && ( !this.IsChildDetailComponent( e.Component ) ) )
        return;

      if( e.Component is DataRow )
        this.PostDestroyDataRow( ( DataRow )e.Component );
      else if( ( e.Component is Group ) || ( e.Component is GridElement ) )
      {
      }
      else if( e.Component is GridControl )
        this.PostDestroyGrid();
      else if( e.Component is VisualGridElementStyle )
        this.PostDestroyDataRowStyle( e.Component as VisualGridElementStyle );
    }

    /// <summary>
    /// For a dragged row, paints it offset by one pixel inside a graphics container, so the
    /// translation is undone by EndContainer. It uses the cached drag bitmap when present, or
    /// otherwise calls the row's own non-public paint methods through reflection. It then draws a
    /// one-pixel border in a darker shade of the row's back color with the same alpha. Any other
    /// drag source fills the area with the highlight color.
    /// </summary>
    private void m_floatingRow_Paint( object sender, PaintEventArgs e )
    {
      // the source is a row (not a column)
      if( m_dragSource is Row )
      {
        GraphicsContainer cont = e.Graphics.BeginContainer();

        try
        {
          e.Graphics.TranslateTransform( 1, 1 );

          if( m_dragBitmap == null )
          {
            // Call the OnPaintBackground and OnPaint methods of Row object, via reflection.
            m_dragSource.GetType().GetMethod(
              "OnPaintBackground",
              BindingFlags.Instance
              | BindingFlags.NonPublic )
              .Invoke( m_dragSource, new object[] { e } );

            m_dragSource.GetType().GetMethod(
              "OnPaint",
              BindingFlags.Instance
              | BindingFlags.NonPublic )
              .Invoke( m_dragSource, new object[] { e } );
          }
          else
          {
            e.Graphics.DrawImageUnscaled( m_dragBitmap, 0, 0 );
          }
        }
        finally
        {
          e.Graphics.EndContainer( cont );
        }

        using( Brush border = new SolidBrush( Color.FromArgb( m_dragSource.BackColor.A, ControlPaint.Dark( m_dragSource.BackColor ) ) ) )
        {
          using( Pen pen = new Pen( border, 1 ) )
          {
            Rectangle rect = m_floatingRow.ClientRectangle;

            // DrawRectangle covers Width+1 by Height+1 pixels. Shrinking by one keeps the right
            // and bottom edges inside the client area.
            rect.Width--;
            rect.Height--;

            e.Graphics.DrawRectangle( pen, rect );
          }
        }
      }
      else
      {
        e.Graphics.FillRectangle( SystemBrushes.Highlight, ( ( Control )sender ).ClientRectangle );
      }
    }

    /// <summary>
    /// The IDE grid is loaded only once the designer host has finished loading the persisted
    /// components.
    /// </summary>
    private void m_designerHost_LoadComplete( object sender, EventArgs e )
    {
      this.LoadIDEGrid();
    }
  }
}
