// Declarations only (reference assembly, no code that runs): the grid types and members the editors' combo box
// names, with the signatures its calls and overrides need. See Xceed.Grid.Bootstrap.csproj.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// The flag is accepted and stored nowhere, because these declarations only have to compile
  /// against the combo box's usage.
  /// </summary>
  [AttributeUsage( AttributeTargets.All )]
  public sealed class ApplyToDesignerAttribute : Attribute
  {
    public ApplyToDesignerAttribute( bool applyToDesigner ) { }
  }

  /// <summary>
  /// Current is 0, so an unset GridSection reads as Current.
  /// </summary>
  public enum GridSection { Current = 0, Data, Header, Footer }
  public enum VerticalDirection { Up, Down, Top, Bottom, PageUp, PageDown }
  public enum SortDirection { None, Ascending, Descending }
  /// <summary>
  /// The members start at 1, so default(ScrollDirection), which is 0, matches no named member.
  /// </summary>
  public enum ScrollDirection { LineUp = 1, LineDown = 2 }
  /// <summary>
  /// Forced values are separate bits that combine with the plain ones: Both is 1 | 2 = 3,
  /// ForcedBoth is 4 | 8 = 12, and Both | ForcedBoth is 15.
  /// </summary>
  [Flags]
  public enum GridScrollBars { None = 0, Horizontal = 1, Vertical = 2, Both = 3, ForcedHorizontal = 4, ForcedVertical = 8, ForcedBoth = 12 }
  /// <summary>
  /// EditControl is an alias of Editor (both 3), so a switch cannot list both as case labels.
  /// </summary>
  public enum AutoHeightMode { None = 0, Minimum = 1, AllContent = 2, Editor = 3, EditControl = Editor, VisibleAndInvisibleCells = 4 }
  /// <summary>
  /// Each behaviour is its own bit, so they combine: ErrorIcon | ErrorToolTip is 9.
  /// </summary>
  [Flags]
  public enum ErrorBehaviors { None = 0, ErrorIcon = 1, ErrorBackColor = 2, ErrorForeColor = 4, ErrorToolTip = 8 }

  public abstract class GridElement
  {
    /// <summary>
    /// The bodies exist only so the declarations compile. A getter that is run throws, while
    /// setters and event accessors do nothing.
    /// </summary>
    public virtual bool Visible { get { throw null; } set { } }
    public GridControl GridControl { get { throw null; } }
  }

  public abstract class VisualGridElement : GridElement
  {
    public event EventHandler MouseEnter { add { } remove { } }
    public event MouseEventHandler MouseDown { add { } remove { } }
  }

  public abstract class Cell : VisualGridElement
  {
    public virtual object Value { get { throw null; } set { } }
    public CellRow ParentRow { get { throw null; } }
    public Column ParentColumn { get { throw null; } }
    public bool CanBeCurrent { get { throw null; } set { } }
  }

  public class DataCell : Cell
  {
  }

  public abstract class Row : VisualGridElement
  {
    public virtual int Height { get { throw null; } set { } }
    public int MinHeight { get { throw null; } set { } }
    public int MaxHeight { get { throw null; } set { } }
    public bool CanBeCurrent { get { throw null; } set { } }
    public DetailGrid ParentGrid { get { throw null; } }
    public void BringIntoView() { }
    public void ResetHeight() { }
    public int GetFittedHeight() { throw null; }
    public int GetFittedHeight( AutoHeightMode mode ) { throw null; }
  }

  public abstract class CellRow : Row
  {
    public Collections.CellList Cells { get { throw null; } }
    public void EndEdit() { }
  }

  public class DataRow : CellRow
  {
    public int Index { get { throw null; } }
    public AutoHeightMode AutoHeightMode { get { throw null; } set { } }
  }

  public class Column : VisualGridElement
  {
    public Column( string fieldName, Type dataType ) { }
    public string FieldName { get { throw null; } }
    public string Title { get { throw null; } set { } }
    public Type DataType { get { throw null; } }
    public virtual int Width { get { throw null; } set { } }
    public int VisibleIndex { get { throw null; } set { } }
    public SortDirection SortDirection { get { throw null; } set { } }
    public IComparer DataComparer { get { throw null; } set { } }
    public int GetFittedWidth() { throw null; }
    public int SortIndex { get { throw null; } }
    public int Index { get { throw null; } }
    public string FormatSpecifier { get { throw null; } set { } }
  }

  public class DataBoundColumn : Column
  {
    /// <summary>
    /// The data type passed to the base is always null here.
    /// </summary>
    public DataBoundColumn( string fieldName ) : base( fieldName, null ) { }
    public bool Linked { get { throw null; } }
  }

  public class AddingDataRowEventArgs : EventArgs
  {
    public DataRow DataRow { get { throw null; } }
  }

  public class RowSelectorPane : VisualGridElement
  {
    public RowSelectorPane() { }
    public int Width { get { throw null; } set { } }
  }

  public class FixedColumnSplitter : VisualGridElement
  {
    public FixedColumnSplitter() { }
  }

  /// <summary>
  /// An empty type, declared so that members typed with it resolve.
  /// </summary>
  public class DetailGrid
  {
  }

  /// <summary>
  /// The protected Default… properties and On… methods are virtual so the combo box can override
  /// them with these exact signatures.
  /// </summary>
  public class GridControl : Xceed.UI.ThemedControl
  {
    public GridControl() { }
    /// <summary>
    /// Overload that receives the caller type and the row selector pane and splitter to use.
    /// </summary>
    public GridControl( Type callerType, RowSelectorPane rowSelectorPane, FixedColumnSplitter fixedColumnSplitter ) { }

    public RowSelectorPane RowSelectorPane { get { throw null; } }
    public Collections.SelectedRowList SelectedRows { get { throw null; } }
    public Collections.ColumnList Columns { get { throw null; } }
    public Collections.SortedColumnList SortedColumns { get { throw null; } }
    public Collections.DataRowList DataRows { get { throw null; } }
    public DataRow DataRowTemplate { get { throw null; } }
    public Row CurrentRow { get { throw null; } set { } }
    public Cell CurrentCell { get { throw null; } set { } }
    public object DataSource { get { throw null; } set { } }
    public string DataMember { get { throw null; } set { } }
    public void SetDataBinding( object dataSource, string dataMember ) { }
    public string ValueMember { get { throw null; } set { } }
    public new BorderStyle BorderStyle { get { throw null; } set { } }
    public bool SingleClickEdit { get { throw null; } set { } }
    public bool HideSelection { get { throw null; } set { } }
    public bool ReadOnly { get { throw null; } set { } }
    public Color ErrorBackColor { get { throw null; } set { } }
    public Color ErrorForeColor { get { throw null; } set { } }
    public ErrorBehaviors ErrorBehaviors { get { throw null; } set { } }
    public Icon ErrorIcon { get { throw null; } set { } }
    public ErrorBlinkStyle ErrorBlinkStyle { get { throw null; } set { } }
    public int ErrorBlinkRate { get { throw null; } set { } }
    public SelectionMode SelectionMode { get { throw null; } set { } }
    public Xceed.UI.GripLocation GripLocation { get { throw null; } set { } }
    public bool ShowFocusRectangle { get { throw null; } set { } }
    public GridScrollBars ScrollBars { get { throw null; } set { } }

    protected virtual BorderStyle DefaultBorderStyle { get { throw null; } }
    protected virtual bool DefaultAllowCellNavigation { get { throw null; } }
    protected virtual Color DefaultGridLineColor { get { throw null; } }
    protected virtual Color DefaultInactiveSelectionBackColor { get { throw null; } }
    protected virtual Color DefaultInactiveSelectionForeColor { get { throw null; } }
    protected virtual GridScrollBars DefaultScrollBars { get { throw null; } }
    protected virtual bool DefaultShowFocusRectangle { get { throw null; } }

    /// <summary>
    /// Two overloads for the same hit test: one takes coordinates, the other a Point.
    /// </summary>
    public VisualGridElement GetVisualGridElementAtPoint( int x, int y ) { throw null; }
    public VisualGridElement GetVisualGridElementAtPoint( Point point ) { throw null; }
    public void MoveCurrentRow( VerticalDirection direction ) { }
    public void MoveCurrentRow( VerticalDirection direction, GridSection section ) { }
    public void Scroll( ScrollDirection direction ) { }
    public void BeginInit() { }
    public void EndInit() { }

    protected virtual void OnAddingDataRow( AddingDataRowEventArgs e ) { }
    protected virtual void OnCurrentRowChanged( EventArgs e ) { }
    protected virtual void OnDataMemberChanged( EventArgs e ) { }
    protected virtual void OnDataRowsChanged( EventArgs e ) { }
    protected virtual void OnDataSourceChanged( EventArgs e ) { }

    public event EventHandler CurrentRowChanged { add { } remove { } }
    public event EventHandler DataSourceChanged { add { } remove { } }
  }
}

namespace Xceed.Grid.Collections
{
  public class CellList : IEnumerable
  {
    public int Count { get { throw null; } }
    /// <summary>
    /// Cells can be looked up by position, by field name or by column.
    /// </summary>
    public Cell this[ int index ] { get { throw null; } }
    public Cell this[ string fieldName ] { get { throw null; } }
    public Cell this[ Column column ] { get { throw null; } }
    public IEnumerator GetEnumerator() { throw null; }
  }

  public class ColumnList : IEnumerable
  {
    public int Count { get { throw null; } }
    public Column this[ int index ] { get { throw null; } }
    public Column this[ string fieldName ] { get { throw null; } }
    /// <summary>
    /// Looks up by display position, unlike the indexer, which uses the list position.
    /// </summary>
    public Column GetColumnAtVisibleIndex( int visibleIndex ) { throw null; }
    public void Add( Column column ) { }
    public void Insert( int index, Column column ) { }
    public void Remove( Column column ) { }
    public void Clear() { }
    public bool Contains( Column column ) { throw null; }
    public IEnumerator GetEnumerator() { throw null; }
  }

  public class SortedColumnList : IEnumerable
  {
    public int Count { get { throw null; } }
    public Column this[ int index ] { get { throw null; } }
    public void Add( Column column ) { }
    /// <summary>
    /// Sorted columns can be added with a direction, either by column or by field name.
    /// </summary>
    public void Add( Column column, bool ascending ) { }
    public void Add( string fieldName, bool ascending ) { }
    public void Clear() { }
    public IEnumerator GetEnumerator() { throw null; }
  }


  public class SelectedRowList : IEnumerable
  {
    public int Count { get { throw null; } }
    public Row this[ int index ] { get { throw null; } }
    public bool Contains( Row row ) { throw null; }
    public void Add( Row row ) { }
    public void Clear() { }
    public IEnumerator GetEnumerator() { throw null; }
  }

  public class DataRowList : IEnumerable
  {
    public int Count { get { throw null; } }
    public DataRow this[ int index ] { get { throw null; } }
    public object SyncRoot { get { throw null; } }
    public DataRow AddNew() { throw null; }
    public void Clear() { }
    public void Remove( DataRow row ) { }
    public void RemoveAt( int index ) { }
    public int IndexOf( DataRow row ) { throw null; }
    public IEnumerator GetEnumerator() { throw null; }
  }
}

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// An empty type, declared so that references to it resolve.
  /// </summary>
  public class CellEditorManager
  {
  }
}
