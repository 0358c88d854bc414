/*
 * One entry of the merged column editor's tree, built only through the static Create methods. An
 * entry is a column, a merged column, an orphan group separator or an insertion point. Merged
 * column, orphan group and no-merged-column items own a MergedColumnEditorTree of children. That
 * tree sets each child's Node, and Parent and Depth are derived from the node's tree owner. The
 * public properties raise PropertyChanged only when the value actually changes. BeginEdit, EndEdit
 * and CancelEdit keep a copy of Content so an edit can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.DataGrid
{
	internal sealed class MergedColumnEditorDataItem : INotifyPropertyChanged
	{
		#region DataItemType Property

		internal MergedColumnEditorDataItemType DataItemType
		{
			get;
			private set;
		}
		#endregion //DataItemType Property

		#region DraggableStatus Property

		internal ColumnDraggableStatus DraggableStatus
		{
			get;
			private set;
		}
		#endregion

		#region SourceColumn Property

		internal ColumnBase SourceColumn
		{
			get;
			private set;
		}
		#endregion

		#region ChildrenTree Property

		internal MergedColumnEditorTree ChildrenTree
		{
			get;
			private set;
		}
		#endregion

		#region Node Property

		internal IMergedColumnEditorTreeNode Node
		{
			get
			{
				return m_node;
			}
			set
			{
				if( object.ReferenceEquals( value, m_node ) )
					return;

				m_node = value;
			}
		}
		#endregion

		#region Depth Property

		internal int Depth
		{
			// Depth walks up through Parent recursively: a top-level item gives 0, its child 1, a
			// grandchild 2.
			get
			{
				var parent = this.Parent;
				return ( parent != null ) ? parent.Depth + 1 : 0;
			}
		}
		#endregion

		#region Parent Property

		internal MergedColumnEditorDataItem Parent
		{
			get
			{
				// The parent is the owner of the tree that holds this item's node. An item in no
				// tree, or in a tree built without an owner, has no parent.
				var tree = ( m_node != null ) ? m_node.Tree as MergedColumnEditorTree : null;
				return ( tree != null ) ? tree.Owner : null;
			}
		}
		#endregion

		#region Children Property

		internal IEnumerable<MergedColumnEditorDataItem> Children
		{
			get
			{
				var childrenTree = this.ChildrenTree;
				// Items without a children tree yield an empty sequence, so callers can enumerate
				// without a null check.
				return ( childrenTree ?? Enumerable.Empty<MergedColumnEditorDataItem>() );
			}
		}
		#endregion

		#region Content Property

		internal const string ContentPropertyName = "Content";

		public object Content
		{
			get
			{
				return m_content;
			}
			set
			{
				// Content uses reference equality, unlike the other setters, which use
				// object.Equals. An equal but distinct object, or a fresh boxed value, therefore
				// still raises PropertyChanged.
				if( value == m_content )
					return;

				m_content = value;
				this.OnPropertyChanged( ContentPropertyName );
			}
		}
		#endregion

		#region Description Property

		internal const string DescriptionPropertyName = "Description";

		public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				if( object.Equals( value, m_description ) )
					return;

				m_description = value;
				this.OnPropertyChanged( DescriptionPropertyName );
			}
		}
		#endregion

		#region IsVisible Property

		internal const string IsVisiblePropertyName = "IsVisible";

		public bool IsVisible
		{
			get
			{
				return m_isVisible;
			}
			set
			{
				if( object.Equals( value, m_isVisible ) )
					return;

				m_isVisible = value;
				this.OnPropertyChanged( IsVisiblePropertyName );
			}
		}
		#endregion

		#region IsSelected Property

		internal const string IsSelectedPropertyName = "IsSelected";

		public bool IsSelected
		{
			get
			{
				return m_isSelected;
			}
			set
			{
				if( object.Equals( value, m_isSelected ) )
					return;

				m_isSelected = value;
				this.OnPropertyChanged( IsSelectedPropertyName );
			}
		}
		#endregion

		#region IsEditing Property

		internal const string IsEditingPropertyName = "IsEditing";

		public bool IsEditing
		{
			get
			{
				return m_isEditing;
			}
			private set
			{
				if( object.Equals( value, m_isEditing ) )
					return;

				m_isEditing = value;
				this.OnPropertyChanged( IsEditingPropertyName );
			}
		}
		#endregion

		#region IsMovable Property

		public bool IsMovable
		{
			get
			{
				// Moving needs both reordering allowed at creation and a Draggable status. Orphan
				// groups and insertion points are created with reordering off, so they are never
				// movable.
				return m_allowReorder && ( this.DraggableStatus == ColumnDraggableStatus.Draggable );
			}
		}
		#endregion

		#region HasDescription Property

		public bool HasDescription
		{
			get
			{
				// An item that cannot be moved counts as having a description even when
				// Description is empty.
				return ( !string.IsNullOrEmpty( this.Description ) || !this.IsMovable );
			}
		}
		#endregion

		#region FieldName Property

		internal const string FieldNamePropertyName = "FieldName";

		public string FieldName
		{
			get
			{
				return m_fieldName;
			}
			set
			{
				if( object.Equals( value, m_fieldName ) )
					return;

				m_fieldName = value;
				this.OnPropertyChanged( FieldNamePropertyName );
			}
		}
		#endregion

		private MergedColumnEditorDataItem( ColumnBase column, MergedColumnEditorDataItemType dataItemType, ColumnDraggableStatus draggableStatus, bool allowReorder )
		{
			m_allowReorder = allowReorder;

			this.SourceColumn = column;

			this.DataItemType = dataItemType;

			this.DraggableStatus = draggableStatus;

			// Only the three container types get a children tree; for the rest ChildrenTree stays
			// null and Children falls back to empty.
			this.ChildrenTree = ( ( dataItemType == MergedColumnEditorDataItemType.MergedColumn ) || ( dataItemType == MergedColumnEditorDataItemType.OrphanGroup ) || ( dataItemType == MergedColumnEditorDataItemType.NoMergedColumn ) ) ? new MergedColumnEditorTree( this ) : null;
		}

		internal static MergedColumnEditorDataItem CreateForColumn( string fieldName, ColumnBase column, bool allowReorder )
		{
			if( column == null )
				throw new ArgumentNullException( "column" );

			return new MergedColumnEditorDataItem( column, MergedColumnEditorDataItemType.Column, column.DraggableStatus, allowReorder )
			{
				FieldName = fieldName,
				Content = column.Title,
				Description = column.Description,
				IsVisible = column.Visible
			};
		}

		internal static MergedColumnEditorDataItem CreateForMergedColumn( string fieldName, ColumnBase column, bool allowReorder )
		{
			if( column == null )
				throw new ArgumentNullException( "column" );

			return new MergedColumnEditorDataItem( column, MergedColumnEditorDataItemType.MergedColumn, column.DraggableStatus, allowReorder )
			{
				FieldName = fieldName,
				Content = column.Title,
				Description = column.Description,
				IsVisible = column.Visible
			};
		}

		internal static MergedColumnEditorDataItem CreateForOrphanGroup( string fieldName, Brush foreground )
		{
			// An orphan group has no source column and can never be moved. It shows a horizontal
			// line in the given brush instead of a title.
			MergedColumnEditorDataItem dataItem = new MergedColumnEditorDataItem( null, MergedColumnEditorDataItemType.OrphanGroup, ColumnDraggableStatus.LastUndraggable, false )
			{
				FieldName = fieldName,
				Content = new Line()
				{
					X2 = 500,
					StrokeThickness = 2,
					Stroke = foreground,
					VerticalAlignment = VerticalAlignment.Center
				}
			};

			return dataItem;
		}

		internal static MergedColumnEditorDataItem CreateForInsertionPoint( string fieldName, bool isLeaf )
		{
			// Insertion points start hidden and have no source column; isLeaf selects
			// InsertionLeaf, otherwise InsertionRoot.
			var type = isLeaf ? MergedColumnEditorDataItemType.InsertionLeaf : MergedColumnEditorDataItemType.InsertionRoot;

			MergedColumnEditorDataItem dataItem = new MergedColumnEditorDataItem( null, type, ColumnDraggableStatus.Draggable, false )
			{
				FieldName = fieldName,
				IsVisible = false
			};

			return dataItem;
		}

		#region Edit Methods

		internal void BeginEdit()
		{
			// A second BeginEdit during an edit is ignored, so the saved content keeps the value
			// from before the first call.
			if( this.IsEditing )
				return;

			m_oldContent = this.Content;

			this.IsEditing = true;
		}

		internal void EndEdit()
		{
			if( !this.IsEditing )
				return;

			m_oldContent = null;
			this.IsEditing = false;
		}

		internal void CancelEdit()
		{
			if( !this.IsEditing )
				return;

			// Restoring Content raises PropertyChanged if the value changed during the edit, and
			// this happens before IsEditing turns false.
			this.Content = m_oldContent;

			this.IsEditing = false;
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void OnPropertyChanged( string propertyName )
		{
			if( this.PropertyChanged != null )
			{
				this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		private object m_content;
		private string m_description;

		private bool m_isVisible;
		private bool m_isSelected;
		private bool m_isEditing;

		private string m_fieldName;
		private IMergedColumnEditorTreeNode m_node;

		private readonly bool m_allowReorder;
		private object m_oldContent;
	}
}
