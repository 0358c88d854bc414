/*
 * Wraps a cell's editor control in a themed container that belongs to one grid. The constructor
 * checks its arguments, creates the editor's handle, shares the grid's BindingContext with it and
 * adds it as the only child. Tab keys move focus among the container's children before normal key
 * handling. Accessibility places the container under its current cell.
 */
using System;
using System.Windows.Forms;
using Xceed.Utils.Win32;
using Xceed.UI;
using System.Security.Permissions;
using Xceed.Grid.Editors;

namespace Xceed.Grid
{
    internal class EditorContainer : ThemedContainerControl
	{
		public EditorContainer( GridControl gridControl, CellEditorManager cellEditorManager, Control control, Cell cell )
		{
			if( gridControl == null )
				throw new ArgumentNullException( "gridControl" );
			if( cellEditorManager == null )
				throw new ArgumentNullException( "cellEditorManager" );
			if( control == null )
				throw new ArgumentNullException( "control" );
			if( cell == null )
				throw new ArgumentNullException( "cell" );

			m_gridControl		 = gridControl;
			m_cellEditorManager  = cellEditorManager;
			m_control			 = control;

			// The handle is created before the control is parented. The grid's BindingContext is
			// then shared, so the editor's bindings resolve against the grid's binding context
			// rather than a separate one.
			control.CreateControl();
			control.BindingContext = gridControl.BindingContext;
			this.Controls.Add( control );

			// The container itself is never a tab stop; only its children take focus.
			this.TabStop = false;
			m_cell = cell;
		}

		//Permission to perform the operation only if the caller is allowed to call unmanaged code.
		[SecurityPermissionAttribute( SecurityAction.InheritanceDemand, UnmanagedCode = true )]
		[SecurityPermissionAttribute( SecurityAction.LinkDemand, UnmanagedCode = true )]
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			// Tab moves forward and Shift+Tab moves backward among the tab-stop children,
			// including nested ones, without wrapping. At the first or last child,
			// SelectNextControl returns false and the key goes to the base handling.
			if( ( keyData == Keys.Tab ) || ( keyData == ( Keys.Tab | Keys.Shift ) ) )
			{
				if( this.SelectNextControl( this.ActiveControl, ( keyData == Keys.Tab ), true, true, false ) )
					return true;
			}

			return base.ProcessCmdKey( ref msg, keyData );
		}

		protected override System.Windows.Forms.AccessibleObject CreateAccessibilityInstance()
		{
			return new EditorContainerAccessibleObject( this );
		}

		public GridControl gridControl
		{
			get
			{
				return m_gridControl;
			}
		}

		public CellEditorManager CellEditorManager
		{
			get
			{
				return m_cellEditorManager;
			}
		}

		public Control Control
		{
			get
			{
				return m_control;
			}
		}

		public Cell Cell
		{
			get
			{
				return m_cell;
			}
			// The cell can be reassigned after construction, and the accessibility parent follows
			// the new cell.
			set
			{
				m_cell = value;
			}
		}

		private GridControl m_gridControl;
		private CellEditorManager m_cellEditorManager;
		private Control m_control;
		private Cell m_cell;

		private class EditorContainerAccessibleObject : Control.ControlAccessibleObject
		{
			public EditorContainerAccessibleObject( EditorContainer editorContainer )
				: base( editorContainer )
			{
			}

			public new EditorContainer Owner
			{
				get
				{
					return base.Owner as EditorContainer;
				}
			}

			public override AccessibleObject Parent
			{
				get
				{
					// With no cell, the accessible object reports no parent.
					return this.Owner.m_cell == null ? null : this.Owner.m_cell.AccessibilityObject;
				}
			}
		}
	}
}
