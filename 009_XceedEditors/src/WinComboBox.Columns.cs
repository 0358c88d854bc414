/*
 * Describes each column of a WinComboBox dropdown grid with a ColumnInfo. The info keeps its own
 * name, type, width, sort settings and visibility until it is attached to a grid column. After
 * that, most of its properties read from that column. ColumnInfoList holds these infos. Outside
 * batch initialization it creates and attaches a grid column for each inserted info, removes the
 * matching grid column when an info is removed, and empties the grid's columns on clear.
 * ColumnConverter copies settings between the two forms, and ColumnSortedIndexComparer orders
 * infos by their stored sort index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Collections;

namespace Xceed.Editors 
{
  internal abstract class ColumnConverter
  {
    /// <summary>
    /// Reuses the given grid column while its type and field name still match the info; otherwise
    /// it builds a new unbound column. In both cases only sort direction and width are copied onto
    /// it, so SortIndex and Visible are not carried over. Callers must keep the returned column,
    /// because it may not be the one passed in.
    /// </summary>
    public static Xceed.Grid.Column ColumnInfoToColumn( ColumnInfo columnInfo, Xceed.Grid.Column column )
    {
      if( columnInfo.DataType != column.DataType || column.FieldName != columnInfo.Name )
      {
        column = new Xceed.Grid.Column( columnInfo.Name, columnInfo.DataType );
      }

      column.SortDirection = ( Xceed.Grid.SortDirection )columnInfo.SortDirection;
      column.Width = columnInfo.Width;

      return column;
    }

    /// <summary>
    /// A type change yields a new ColumnInfo, visible by default. Otherwise the given info is
    /// updated in place. The in-place branch assigns Name and SortIndex, whose setters throw once
    /// the info is attached, so it expects a detached info.
    /// </summary>
    public static ColumnInfo ColumnToColumnInfo( Xceed.Grid.Column column, ColumnInfo columnInfo )
    {
      if( columnInfo.DataType != column.DataType )
      {
        columnInfo = new ColumnInfo( column.FieldName, 
          column.DataType, 
          column.Width, 
          column.SortIndex, 
          ( ColumnSortDirection )column.SortDirection );
      }
      else
      {
        columnInfo.Name = column.FieldName;
        columnInfo.SortIndex = column.SortIndex;
        columnInfo.SortDirection = ( ColumnSortDirection )column.SortDirection;
        columnInfo.Width = column.Width;
      }

      return columnInfo;
    }
  }

  /// <summary>
  /// Works in two states: detached, when m_column is null and every property uses the stored
  /// fields, and attached, when getters read the grid column and Name and SortIndex become
  /// read-only.
  /// </summary>
  [TypeConverter("Xceed.Editors.Design.ColumnInfoConverter,Xceed.Editors.Design")]
  public class ColumnInfo
  {
    /// <summary>
    /// Stores width as given, bypassing the Width setter's rule that turns a negative width into
    /// 100.
    /// </summary>
    public ColumnInfo( string columnName, Type dataType, int width, 
      int sortIndex, ColumnSortDirection sortDirection )
    {
      m_name = columnName;
      m_width = width;
      m_dataType = dataType;
      m_sortIndex = sortIndex;
      m_sortDirection = sortDirection;
    }

    public ColumnInfo( string columnName, Type dataType, int width,
      int sortIndex, ColumnSortDirection sortDirection, bool visible )
      : this( columnName, dataType, width, sortIndex, sortDirection )
    {
      m_visible = visible;
    }

    public ColumnInfo( string columnName, Type dataType, int width,
      int sortIndex, Xceed.Grid.SortDirection sortDirection, bool visible )
      : this( columnName, dataType, width, sortIndex, ( ColumnSortDirection )sortDirection, visible )
    {
    }

    /// <summary>
    /// Width, sort index, sort direction and visibility keep their field defaults: 100, -1, None
    /// and true.
    /// </summary>
    public ColumnInfo( string columnName, Type dataType )
    {
      m_name = columnName;
      m_dataType = dataType;
    }

    /// <summary>
    /// Width stays at the default of 100.
    /// </summary>
    public ColumnInfo( string columnName, Type dataType, 
      int sortIndex, ColumnSortDirection sortDirection )
    {
      m_name = columnName;
      m_dataType = dataType;
      m_sortIndex = sortIndex;
      m_sortDirection = sortDirection;
    }

    /// <summary>
    /// Creates an unsorted column: sort index -1 and direction None.
    /// </summary>
    public ColumnInfo( string columnName, Type dataType, int width )
      : this( columnName, dataType, width, -1, ColumnSortDirection.None )
    {      
    }

    /// <summary>
    /// Once attached, the name comes from the grid column's FieldName and renaming throws;
    /// ColumnInfoList looks grid columns up by this name when an info is removed.
    /// </summary>
    public string Name
    {
      get
      {
        if( m_column == null )
        {
          return m_name;
        }
        else
        {
          return m_column.FieldName;
        }
      }
      set
      {
        if( m_column == null )
        {
          m_name = value;
        }
        else
        {
          throw new InvalidOperationException( "The column name cannot be changed once the ColumnInfo object has been added to the WinComboBox control's list of columns." );
        }
      }
    }
      
    public int Width
    {
      get
      {
        if( m_column == null )
        {
          return m_width;
        }
        else
        {
          return m_column.Width;
        }
      }
      set
      {
        if( m_column == null )
        {
          // Detached, a negative width is replaced by 100, so setting -5 stores 100.
          if( value < 0 )
          {
            m_width = 100;
          }
          else
          {
            m_width = value;
          }
        }
        else
        {
          m_column.Width = value;
          // Reads the width back rather than storing value, so m_width holds whatever width the
          // grid column kept.
          m_width = m_column.Width;
        }        
      }
    }
    
    public int SortIndex
    {
      get
      {
        if( m_column == null )
        {
          return m_sortIndex;
        }
        else
        {
          return m_column.SortIndex;
        }
      }
      set
      {
        if( m_column == null )
        {
          m_sortIndex = value;
        }
        else
        {
          throw new InvalidOperationException( "The sort index cannot be changed once the ColumnInfo object has been added to the WinComboBox control's list of columns." );
        }
      }
    }

    /// <summary>
    /// Always returns the stored direction. The attached SortDirection setter writes only the grid
    /// column, so after attachment this can differ from SortDirection.
    /// </summary>
    internal ColumnSortDirection InternalSortDirection
    {
      get
      {
        return m_sortDirection;
      }
    }

    /// <summary>
    /// Always returns the stored sort index, even after attachment, unlike SortIndex, which
    /// reads the grid column.
    /// </summary>
    internal int InternalSortIndex
    {
      get
      {
        return m_sortIndex;
      }
    }

    public ColumnSortDirection SortDirection
    {
      get
      {
        if( m_column == null )
        {
          return m_sortDirection;
        }
        else
        {
          return ( ColumnSortDirection )m_column.SortDirection;
        }
      }
      set
      {
        if( m_column == null )
        {
          m_sortDirection = value;
        }
        else
        {
          m_column.SortDirection = ( Xceed.Grid.SortDirection )value;
        }
      }
    }

    public bool Visible
    {
      get
      {
        if( m_column == null )
        {
          return m_visible;
        }
        else
        {
          return m_column.Visible;
        }
      }
      set
      {
        // Stores the flag even when attached, so it stays in step with the grid column and remains
        // correct after detachment.
        m_visible = value;

        if( m_column != null )
          m_column.Visible = value;
      }
    }

    /// <summary>
    /// Read-only; the type is fixed at construction and is read from the grid column once attached.
    /// </summary>
    [ReadOnly( true )]
    public Type DataType
    {
      get
      {
        if( m_column == null )
        {
          return m_dataType;
        }
        else
        {
          return m_column.DataType;
        }
      }
    }

    /// <summary>
    /// Public but hidden from the designer, IntelliSense and serialization; it exposes the internal
    /// Column property to code outside this assembly.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Grid.Column InternalGetColumn()
    {
      return this.Column;
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public void InternalSetColumn( Xceed.Grid.Column value )
    {
      this.Column = value;
    }

    /// <summary>
    /// A non-null value attaches the info and null detaches it; ColumnInfoList does both around
    /// grid column creation and removal.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    internal Xceed.Grid.Column Column
    {
      get
      {
        return m_column;
      }
      set
      {
        m_column = value;
      }
    }

    /// <summary>
    /// These defaults apply wherever a constructor does not set the field.
    /// </summary>
    string m_name = string.Empty;
    int m_width = 100;
    int m_sortIndex = -1;
    ColumnSortDirection m_sortDirection = ColumnSortDirection.None;
    Type m_dataType = typeof( string );
    Xceed.Grid.Column m_column = null;
    bool m_visible = true;
  }

  /// <summary>
  /// Names must be unique within the list, and the base list's insert, remove and clear hooks keep
  /// the dropdown grid's columns in step.
  /// </summary>
  [Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
  public sealed class ColumnInfoList : Xceed.Utils.Collections.ListBase, IList
  {
    internal ColumnInfoList( WinComboBox winComboBox )
    {
      m_winComboBox = winComboBox;
    }
          
    /// <summary>
    /// Linear, case-sensitive search on Name that returns the first match or null. For attached
    /// infos, Name is the grid column's FieldName.
    /// </summary>
    public ColumnInfo this[ string columnName ]
    {
      get
      {
        foreach( ColumnInfo columnInfo in this )
        {
          if( columnInfo.Name == columnName )
            return columnInfo;
        }

        return null;    
      }
    }

    public ColumnInfo this [ int index ]
    {
      get
      {
        return ( this.ListGetItem( index ) as ColumnInfo );
      }
    }

    object IList.this[ int index ]
    {
      get
      {
        return this.ListGetItem( index );
      }
      // Replacing an item by position always throws; the public int indexer has no setter.
      set
      {
        throw new NotSupportedException( "Items in a ColumnInfoList cannot be replaced." );
      }
    }

    public void Clear()
    {
      this.ListClear();
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert ( int index, ColumnInfo columnInfo )
    {
      this.ListInsert( index, columnInfo );
    }

    public void Remove( ColumnInfo columnInfo )
    {
      this.ListRemove( columnInfo );
    }

    public bool Contains( ColumnInfo columnInfo )
    {
      return this.ListContains( columnInfo );
    }

    public int IndexOf ( ColumnInfo columnInfo )
    {
      return this.ListIndexOf( columnInfo );
    }

    /// <summary>
    /// Adds the infos one by one, so each one gets the duplicate-name check. Infos added before a
    /// duplicate stay in the list when the exception is thrown.
    /// </summary>
    public void AddRange( ColumnInfo[] columnInfos )
    {
      foreach( ColumnInfo info in columnInfos )
      {
        this.Add( info );
      }
    }

    public int Add ( ColumnInfo columnInfo )
    {
      return this.ListAdd ( columnInfo );
    }

    /// <summary>
    /// Returns null, not an empty array, when the list is empty; otherwise the names come in list
    /// order.
    /// </summary>
    public string[] GetNames()
    {
      int count = this.Count;

      string[] names = ( count > 0 ? new string[ count ] : null );
      for( int i = 0; i < count; i++ )
      {
        ColumnInfo ci = this[ i ];

        names[ i ] = ci.Name;
      }

      return names;

    }

    /// <summary>
    /// Rejects a second info with the same Name before the base insert runs, so nothing is stored
    /// for the duplicate.
    /// </summary>
    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      ColumnInfo newColumn = value as ColumnInfo;

      if ( this[ newColumn.Name ] != null )
      {
        throw new InvalidOperationException( "A column named " + newColumn.Name + " already exists in the combobox." );
      }

      base.OnInsert( ref index, value, ref cancel );
    }

    /// <summary>
    /// During batch initialization no grid column is made and the info stays detached. Otherwise,
    /// with no DataSource, it builds an unbound Column of the info's type; with a DataSource it
    /// builds a DataBoundColumn from the name alone. Width and visibility are copied while the info
    /// is still detached, so they come from its stored fields.
    /// </summary>
    protected override void OnInsertComplete( int index, object value )
    {
      ColumnInfo columnInfo = value as ColumnInfo;
      Xceed.Grid.Collections.ColumnList columns = m_winComboBox.DropDownControl.Columns;
      Xceed.Grid.Column newColumn = null;

      if( !m_winComboBox.InBatchInitialization )
      {
        if( m_winComboBox.DataSource == null )
        {
          newColumn = new Xceed.Grid.Column( columnInfo.Name, columnInfo.DataType );
        }
        else
        {
          newColumn = new Xceed.Grid.DataBoundColumn( columnInfo.Name );
        }

        newColumn.Width = columnInfo.Width;
        newColumn.Visible = columnInfo.Visible;
        // The visible position equals the list position; inserting at index 2 shows the column at
        // visible position 2.
        newColumn.VisibleIndex = index;
        columns.Add( newColumn );

        m_winComboBox.SortColumnsIndexes();

        // Attaches only after the grid column has been added and the indexes sorted; from here on
        // the info's getters read this column.
        columnInfo.Column = newColumn;
      }

      base.OnInsertComplete( index, value );
    }

    protected override void OnRemoveComplete( int index, object value )
    {
      if( !m_winComboBox.InBatchInitialization )
      {
        ColumnInfo columnInfo = value as ColumnInfo;
        Xceed.Grid.Collections.ColumnList columns = m_winComboBox.DropDownControl.Columns;

        // Looks the grid column up by Name while the info is still attached, that is, by its
        // FieldName. It then detaches the info, so it falls back to its stored fields.
        columns.Remove( columns[ columnInfo.Name ] );
        columnInfo.Column = null;
      }

      base.OnRemoveComplete( index, value );
    }

    protected override void OnClearComplete()
    {
      if( !m_winComboBox.InBatchInitialization )
      {
        Xceed.Grid.Collections.ColumnList columns = m_winComboBox.DropDownControl.Columns;

        // Removes every grid column, not only those created from this list.
        columns.Clear();
      }
      base.OnClearComplete();
    }

    [NonSerialized]
    private WinComboBox m_winComboBox;
  }

  /// <summary>
  /// Orders ColumnInfo objects by ascending stored SortIndex; InitializeColumns sorts them once
  /// attached, when SortIndex reads the grid column's instead.
  /// </summary>
  internal class ColumnSortedIndexComparer : IComparer
  {
    public ColumnSortedIndexComparer() 
    {
    }

    /// <summary>
    /// Unsorted infos keep -1, so they come before sorted ones: stored indexes 2, -1 and 0 order as
    /// -1, 0, 2.
    /// </summary>
    public int Compare(object x, object y)
    {
      ColumnInfo col1 = x as ColumnInfo;
      ColumnInfo col2 = y as ColumnInfo;

      return col1.InternalSortIndex.CompareTo( col2.InternalSortIndex );
    }
  }
}
