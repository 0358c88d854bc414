// Stand-in (plain) for the SmartUI item framework that no folder holds: the items of a control or of an item, with
// their layout, margins, borders and the one of them whose drop-down is open.
// Not the product's framework.
using System;
using System.Collections;
using System.Drawing;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI
{
  public class SmartItemCollection : IList
  {
    private readonly ArrayList m_list = new ArrayList();
    private readonly SmartItem m_parentItem;
    private SmartControl m_ownerControl;
    private SmartControl m_displayControl;
    private SmartLayout m_layout;
    private SmartItem m_droppedDownItem;
    private bool m_hasShortcuts, m_sorted;
    private Margins m_innerMargins;
    private Color m_backColor = Color.Empty;
    private Borders m_borders;
    private ScrollBarVisibility m_vertical = ScrollBarVisibility.Never, m_horizontal = ScrollBarVisibility.Never;
    private ScrollBarStyle m_scrollBarStyle = ScrollBarStyle.Standard;
    internal Point RelativeOrigin;
    internal Size m_containerSize;
    internal Size m_areaSize;

    /// <summary>The room of the items with their margins, in the client coordinates of the control.</summary>
    internal Rectangle Area
    {
      get
      {
        Margins margins = this.Margins;
        Point origin = this.Origin;
        Size size = m_areaSize.IsEmpty ? this.GetRequiredSize() : m_areaSize;
        return new Rectangle( origin.X - margins.Left, origin.Y - margins.Top, size.Width, size.Height );
      }
    }
    internal Size m_requiredSize;
    internal bool Shown;

    internal SmartItemCollection( SmartItem parentItem, SmartControl ownerControl )
    {
      m_parentItem = parentItem;
      m_ownerControl = ownerControl;
      m_displayControl = ownerControl;
    }

    public SmartItem ParentItem { get { return m_parentItem; } }

    /// <summary>Where the items' bounds start, in the client coordinates of the control that shows them.</summary>
    internal Point Origin
    {
      get
      {
        if( m_displayControl != null || m_parentItem == null || m_parentItem.ContainingCollection == null )
          return this.RelativeOrigin;
        Point parent = m_parentItem.ContainingCollection.Origin;
        return new Point( parent.X + this.RelativeOrigin.X, parent.Y + this.RelativeOrigin.Y );
      }
    }

    /// <summary>The control showing these items now (the owner, or the drop-down's control while it is open).</summary>
    internal SmartControl SmartControl
    {
      get { return m_displayControl; }
      set { m_displayControl = value; }
    }

    public int Count { get { return m_list.Count; } }

    public SmartItem this[ int index ] { get { return (SmartItem)m_list[ index ]; } }

    public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

    public int Add( SmartItem item )
    {
      this.Insert( m_list.Count, item );
      return item.Index;
    }

    public void AddRange( SmartItem[] items )
    {
      foreach( SmartItem item in items )
        this.Add( item );
    }

    public void Insert( int index, SmartItem item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );
      if( item.ContainingCollection != null )
        item.ContainingCollection.Remove( item );
      m_list.Insert( index, item );
      if( m_sorted )
        this.Sort();
      item.SetContainingCollection( this );
      this.UpdateHasShortcuts();
      item.AddedToCollectionInternal();
      this.Changed();
    }

    public void Remove( SmartItem item )
    {
      int index = m_list.IndexOf( item );
      if( index < 0 )
        return;
      this.RemoveAt( index );
    }

    public void RemoveAt( int index )
    {
      SmartItem item = this[ index ];
      item.CloseDropDown();
      SmartControl control = item.ParentSmartControl;
      if( control != null )
        control.ForgetItem( item );
      m_list.RemoveAt( index );
      item.SetContainingCollection( null );
      item.RemovedFromCollectionInternal();
      this.UpdateHasShortcuts();
      this.Changed();
    }

    public void Clear()
    {
      for( int i = m_list.Count - 1; i >= 0; i-- )
        this.RemoveAt( i );
    }

    public bool Contains( SmartItem item ) { return m_list.Contains( item ); }

    public int IndexOf( SmartItem item ) { return m_list.IndexOf( item ); }

    private void Changed()
    {
      SmartControl control = this.DisplayOrAbove;
      if( control != null )
        control.InvalidateLayout();
    }

    private SmartControl DisplayOrAbove
    {
      get
      {
        if( m_displayControl != null )
          return m_displayControl;
        return ( m_parentItem == null ) ? null : m_parentItem.ParentSmartControl;
      }
    }

    public SmartItemList VisibleItems
    {
      get
      {
        SmartItemList list = new SmartItemList();
        foreach( SmartItem item in m_list )
          if( item.IsVisible )
            list.Add( item );
        return list;
      }
    }

    #region Layout

    public SmartLayout Layout
    {
      get
      {
        if( m_layout == null )
        {
          m_layout = ( m_ownerControl != null ) ? m_ownerControl.CreateDefaultLayoutInternal() : m_parentItem.CreateDefaultLayoutInternal();
          if( m_layout != null )
            m_layout.SetSmartItems( this );
        }
        return m_layout;
      }
      set
      {
        m_layout = value;
        if( value != null )
          value.SetSmartItems( this );
        this.Changed();
      }
    }

    /// <summary>Room the items are laid out in (the parent collection's when none was given).</summary>
    internal Size ContainerSize
    {
      get
      {
        if( !m_containerSize.IsEmpty || m_parentItem == null || m_parentItem.ContainingCollection == null )
          return m_containerSize;
        return m_parentItem.ContainingCollection.ContainerSize;
      }
    }

    public Size GetRequiredSize()
    {
      Margins margins = this.Margins;
      return new Size( m_requiredSize.Width + margins.Left + margins.Right, m_requiredSize.Height + margins.Top + margins.Bottom );
    }

    public void Refresh( bool layout )
    {
      SmartControl control = this.DisplayOrAbove;
      if( control == null )
        return;
      if( layout )
        control.InvalidateLayout();
      else
        control.Invalidate();
    }

    public Margins InnerMargins
    {
      get { return m_innerMargins; }
      set { m_innerMargins = value; }
    }

    /// <summary>The inner margins plus the borders' width.</summary>
    public Margins Margins
    {
      get
      {
        int border = ( m_borders == null ) ? 0 : m_borders.Width;
        return new Margins( m_innerMargins.Left + border, m_innerMargins.Right + border, m_innerMargins.Top + border, m_innerMargins.Bottom + border );
      }
    }

    public Color BackColor
    {
      get { return m_backColor; }
      set { m_backColor = value; this.Refresh( false ); }
    }

    public Borders Borders
    {
      get { return m_borders; }
      set { m_borders = value; this.Refresh( true ); }
    }

    public ScrollBarVisibility VerticalScrollBarVisibility { get { return m_vertical; } set { m_vertical = value; } }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get { return m_horizontal; } set { m_horizontal = value; } }
    public ScrollBarStyle ScrollBarStyle { get { return m_scrollBarStyle; } set { m_scrollBarStyle = value; } }

    public bool Sorted
    {
      get { return m_sorted; }
      set
      {
        m_sorted = value;
        if( value )
        {
          this.Sort();
          this.Changed();
        }
      }
    }

    private void Sort()
    {
      m_list.Sort( new TextComparer() );
    }

    private class TextComparer : IComparer
    {
      public int Compare( object x, object y )
      {
        return string.Compare( ( (SmartItem)x ).Text, ( (SmartItem)y ).Text, StringComparison.CurrentCulture );
      }
    }

    #endregion

    #region Drop-down, shortcuts

    /// <summary>The item whose drop-down is open; setting it closes the other one and opens this one.</summary>
    public SmartItem DroppedDownItem
    {
      get { return m_droppedDownItem; }
      set
      {
        if( m_droppedDownItem == value )
          return;
        SmartItem old = m_droppedDownItem;
        m_droppedDownItem = null;
        if( old != null )
          old.CloseDropDown();
        m_droppedDownItem = value;
        if( value != null )
        {
          value.OpenDropDown();
          if( !value.IsDropDownOpen )
            m_droppedDownItem = null;
        }
      }
    }

    internal void ClearDroppedDownItem()
    {
      m_droppedDownItem = null;
    }

    public bool HasShortcuts { get { return m_hasShortcuts; } }

    public void UpdateHasShortcuts()
    {
      m_hasShortcuts = false;
      foreach( SmartItem item in m_list )
      {
        IShortcut shortcut = item as IShortcut;
        if( shortcut != null && shortcut.Shortcut != System.Windows.Forms.Shortcut.None )
          m_hasShortcuts = true;
      }
    }

    #endregion

    #region Searching and selecting

    private static bool Matches( SmartItem item, SmartItemState state )
    {
      if( ( state & SmartItemState.Visible ) != 0 && !item.IsVisible )
        return false;
      if( ( state & SmartItemState.Enabled ) != 0 && !item.IsEnabled )
        return false;
      return true;
    }

    public SmartItem GetFirstItem( SmartItemState state )
    {
      foreach( SmartItem item in m_list )
        if( Matches( item, state ) )
          return item;
      return null;
    }

    public SmartItem GetLastItem( SmartItemState state )
    {
      for( int i = m_list.Count - 1; i >= 0; i-- )
        if( Matches( this[ i ], state ) )
          return this[ i ];
      return null;
    }

    public SmartItem GetNextItem( SmartItem item, SmartItemState state )
    {
      for( int i = m_list.IndexOf( item ) + 1; i < m_list.Count; i++ )
        if( Matches( this[ i ], state ) )
          return this[ i ];
      return null;
    }

    public SmartItem GetPreviousItem( SmartItem item, SmartItemState state )
    {
      int index = m_list.IndexOf( item );
      if( index < 0 )
        index = m_list.Count;
      for( int i = index - 1; i >= 0; i-- )
        if( Matches( this[ i ], state ) )
          return this[ i ];
      return null;
    }

    private bool SelectFrom( int start, int step )
    {
      for( int i = start; i >= 0 && i < m_list.Count; i += step )
      {
        if( this[ i ].CanBeSelected )
        {
          this[ i ].Selected = true;
          return true;
        }
      }
      return false;
    }

    public bool SelectFirstItem() { return this.SelectFrom( 0, 1 ); }
    public bool SelectLastItem() { return this.SelectFrom( m_list.Count - 1, -1 ); }

    private int SelectedIndex
    {
      get
      {
        foreach( SmartItem item in m_list )
          if( item.IsSelected )
            return item.Index;
        return -1;
      }
    }

    public bool SelectNextItem() { return this.SelectFrom( this.SelectedIndex + 1, 1 ); }

    public bool SelectPreviousItem()
    {
      int index = this.SelectedIndex;
      return this.SelectFrom( ( index < 0 ? m_list.Count : index ) - 1, -1 );
    }

    #endregion

    #region IList

    object IList.this[ int index ] { get { return m_list[ index ]; } set { throw new NotSupportedException(); } }
    int IList.Add( object value ) { return this.Add( (SmartItem)value ); }
    bool IList.Contains( object value ) { return m_list.Contains( value ); }
    int IList.IndexOf( object value ) { return m_list.IndexOf( value ); }
    void IList.Insert( int index, object value ) { this.Insert( index, (SmartItem)value ); }
    void IList.Remove( object value ) { this.Remove( (SmartItem)value ); }
    bool IList.IsFixedSize { get { return false; } }
    bool IList.IsReadOnly { get { return false; } }
    void ICollection.CopyTo( Array array, int index ) { m_list.CopyTo( array, index ); }
    bool ICollection.IsSynchronized { get { return false; } }
    object ICollection.SyncRoot { get { return this; } }

    #endregion
  }

  /// <summary>A read-only list of items (the visible ones of a collection).</summary>
  public class SmartItemList : IEnumerable
  {
    private readonly ArrayList m_list = new ArrayList();

    internal void Add( SmartItem item ) { m_list.Add( item ); }
    public int Count { get { return m_list.Count; } }
    public SmartItem this[ int index ] { get { return (SmartItem)m_list[ index ]; } }
    public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
  }
}
