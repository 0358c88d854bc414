/*
 * A change-notifying view-model item for one entry in the merged column editor: a column, a merged
 * column, an orphan group, a no-merged-column group, or an insertion point. Items form a hierarchy
 * through MergedColumnEditorTree. Node is set by the tree that holds the item, Parent is that
 * tree's Owner, and container-type items own a child tree. The factory methods copy title,
 * description and visibility from a column, or build placeholder items. BeginEdit, EndEdit and
 * CancelEdit keep a snapshot of Content so an edit can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Utils;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class MergedColumnEditorDataItem : INotifyPropertyChanged
  {
    /// <summary>
    /// These names are sent in PropertyChanged notifications and serve as binding paths;
    /// MergedColumnEditorDataCell binds to FieldNamePropertyName.
    /// </summary>
    internal static readonly string ContentPropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, object>( m => m.Content );
    internal static readonly string DescriptionPropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, string>( m => m.Description );
    internal static readonly string FieldNamePropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, string>( m => m.FieldName );
    internal static readonly string IsEditingPropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, bool>( m => m.IsEditing );
    internal static readonly string IsSelectedPropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, bool>( m => m.IsSelected );
    internal static readonly string IsVisiblePropertyName = PropertyHelper.GetPropertyName<MergedColumnEditorDataItem, bool>( m => m.IsVisible );

    private object? m_content;
    private string? m_description;

    private bool m_isVisible;
    private bool m_isSelected;
    private bool m_isEditing;

    private string? m_fieldName;

    private readonly ColumnBase? m_sourceColumn;
    private readonly MergedColumnEditorDataItemType m_dataItemType;
    private ColumnDraggableStatus m_draggableStatus;
    private IMergedColumnEditorTreeNode? m_node;
    private readonly MergedColumnEditorTree? m_children;
    private readonly bool m_allowReorder;

    /// <summary>
    /// Holds the Content captured by BeginEdit; it is meaningful only while IsEditing is true.
    /// </summary>
    private object? m_oldContent;

    public event PropertyChangedEventHandler? PropertyChanged;



    private MergedColumnEditorDataItem(
      ColumnBase? column,
      MergedColumnEditorDataItemType dataItemType,
      ColumnDraggableStatus draggableStatus,
      bool allowReorder )
    {
      m_sourceColumn = column;
      m_dataItemType = dataItemType;
      m_draggableStatus = draggableStatus;
      m_allowReorder = allowReorder;

      // Only merged columns, orphan groups and no-merged-column items get a child tree. Columns
      // and insertion points have a null ChildrenTree and an empty Children.
      m_children = ( dataItemType == MergedColumnEditorDataItemType.MergedColumn )
        || ( dataItemType == MergedColumnEditorDataItemType.OrphanGroup )
        || ( dataItemType == MergedColumnEditorDataItemType.NoMergedColumn )
        ? new MergedColumnEditorTree( this )
        : null;
    }



    public object? Content
    {
      get
      {
        return m_content;
      }
      set
      {
        // On object operands this compares references, so a distinct but equal value, such as a
        // newly boxed number, still replaces the content and raises a notification.
        if( value == m_content )
          return;

        m_content = value;
        this.OnPropertyChanged( ContentPropertyName );
      }
    }

    public string? Description
    {
      get
      {
        return m_description;
      }
      set
      {
        // String equality compares by value, so assigning an equal string raises no notification.
        if( value == m_description )
          return;

        m_description = value;
        this.OnPropertyChanged( DescriptionPropertyName );
      }
    }

    public bool IsVisible
    {
      get
      {
        return m_isVisible;
      }
      set
      {
        if( value == m_isVisible )
          return;

        m_isVisible = value;
        this.OnPropertyChanged( IsVisiblePropertyName );
      }
    }

    public bool IsSelected
    {
      get
      {
        return m_isSelected;
      }
      set
      {
        if( value == m_isSelected )
          return;

        m_isSelected = value;
        this.OnPropertyChanged( IsSelectedPropertyName );
      }
    }

    public bool IsEditing
    {
      get
      {
        return m_isEditing;
      }
      // The private setter limits changes to BeginEdit, EndEdit and CancelEdit, which keep
      // m_oldContent consistent with the editing state.
      private set
      {
        if( value == m_isEditing )
          return;

        m_isEditing = value;
        this.OnPropertyChanged( IsEditingPropertyName );
      }
    }

    public bool IsMovable
    {
      get
      {
        // Both conditions must hold. Orphan groups and insertion points are always created with
        // allowReorder false, so they are never movable.
        return m_allowReorder && m_draggableStatus == ColumnDraggableStatus.Draggable;
      }
    }

    public bool HasDescription
    {
      get
      {
        // An item that cannot be moved reports a description even when Description is empty. For
        // example, a column with no description and allowReorder false returns true.
        return !string.IsNullOrEmpty( this.Description ) || !this.IsMovable;
      }
    }

    public string? FieldName
    {
      get
      {
        return m_fieldName;
      }
      set
      {
        if( value == m_fieldName )
          return;

        m_fieldName = value;
        this.OnPropertyChanged( FieldNamePropertyName );
      }
    }

    private void OnPropertyChanged( string propertyName )
    {
      // The delegate is copied to a local so that an unsubscribe between the null check and the
      // call cannot leave a null handler to invoke.
      var handlers = PropertyChanged;
      if( handlers == null )
        return;

      handlers( this, new PropertyChangedEventArgs( propertyName ) );
    }



    internal int Depth
    {
      // Computed by walking Parent links up to the top. An item with no node, or in a tree without
      // an owner, has depth 0, and each owning level adds 1.
      get
      {
        var owner = this.Parent;
        return ( owner != null ) ? ( owner.Depth + 1 ) : 0;
      }
    }

    internal ColumnBase? SourceColumn
    {
      get
      {
        return m_sourceColumn;
      }
    }

    internal MergedColumnEditorDataItemType DataItemType
    {
      get
      {
        return m_dataItemType;
      }
    }

    internal ColumnDraggableStatus DraggableStatus
    {
      get
      {
        return m_draggableStatus;
      }
    }

    internal IMergedColumnEditorTreeNode? Node
    {
      get
      {
        return m_node;
      }
      // Set by MergedColumnEditorTree when it creates or clears this item's node; the tree relies
      // on it to find the item's node.
      set
      {
        if( value == m_node )
          return;

        m_node = value;
      }
    }

    internal MergedColumnEditorDataItem? Parent
    {
      get
      {
        // The parent is the owner of whichever tree holds this item's node. It is null when the
        // item is in no tree or in an ownerless root tree.
        var tree = ( m_node != null ) ? m_node.Tree as MergedColumnEditorTree : null;
        return ( tree != null ) ? tree.Owner : null;
      }
    }

    internal IEnumerable<MergedColumnEditorDataItem> Children
    {
      get
      {
        var children = this.ChildrenTree;
        return children ?? Enumerable.Empty<MergedColumnEditorDataItem>();
      }
    }

    internal MergedColumnEditorTree? ChildrenTree
    {
      get
      {
        return m_children;
      }
    }



    internal static MergedColumnEditorDataItem CreateForColumn( string? fieldName, ColumnBase column, bool allowReorder )
    {
      // The column is required because its title, description, visibility and draggable status are
      // copied. Those copies are taken once, and this code does not refresh them when the column
      // changes.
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

    internal static MergedColumnEditorDataItem CreateForMergedColumn( string? fieldName, ColumnBase column, bool allowReorder )
    {
      if( column == null )
        throw new ArgumentNullException( "column" );

      // Identical to CreateForColumn except for the item type, which also gives this item a child
      // tree.
      return new MergedColumnEditorDataItem( column, MergedColumnEditorDataItemType.MergedColumn, column.DraggableStatus, allowReorder )
      {
        FieldName = fieldName,
        Content = column.Title,
        Description = column.Description,
        IsVisible = column.Visible
      };
    }

    internal static MergedColumnEditorDataItem CreateForOrphanGroup( string? fieldName, Brush foreground )
    {
      // An orphan group has no source column, is LastUndraggable and does not allow reorder, so
      // IsMovable is false and HasDescription is true.
      MergedColumnEditorDataItem result = new MergedColumnEditorDataItem( null, MergedColumnEditorDataItemType.OrphanGroup, ColumnDraggableStatus.LastUndraggable, false )
      {
        FieldName = fieldName,
      };

      result.Content = new Line()
      {
        X2 = 500.0,
        StrokeThickness = 2.0,
        Stroke = foreground,
        VerticalAlignment = VerticalAlignment.Center
      };

      return result;
    }

    internal static MergedColumnEditorDataItem CreateForInsertionPoint( string? fieldName, bool isLeaf )
    {
      MergedColumnEditorDataItemType type
          = isLeaf ? MergedColumnEditorDataItemType.LeafInsertionPoint : MergedColumnEditorDataItemType.InsertionPoint;

      // Insertion points start hidden. Their status is Draggable, but with allowReorder false they
      // are still not movable.
      return new MergedColumnEditorDataItem( null, type, ColumnDraggableStatus.Draggable, false )
      {
        FieldName = fieldName,
        IsVisible = false
      };
    }

    internal void BeginEdit()
    {
      // Calling it a second time during an edit is ignored, so the first snapshot is kept.
      if( this.IsEditing )
        return;

      m_oldContent = this.Content;
      this.IsEditing = true;
    }

    internal void EndEdit()
    {
      if( !this.IsEditing )
        return;

      // Keeps the current Content and drops the snapshot.
      m_oldContent = null;
      this.IsEditing = false;
    }

    internal void CancelEdit()
    {
      if( !this.IsEditing )
        return;

      // Rolls Content back through its setter, which raises a change notification if the value
      // differs.
      this.Content = m_oldContent;
      this.IsEditing = false;
    }
  }
}
