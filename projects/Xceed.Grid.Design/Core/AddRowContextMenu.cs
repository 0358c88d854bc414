using System;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// The designer's "Add row" menu: one item per kind of row. When a GridControlEditor is given,
  /// an item adds that row to the section the editor has selected; the Add… events are raised in
  /// any case.
  /// </summary>
  internal class AddRowContextMenu : ContextMenu
  {
    public AddRowContextMenu()
      : this( "Add" )
    {
    }

    /// <summary>
    /// Each item reads as the verb followed by the row type, for example "Add TextRow". Each item
    /// is wired to its own handler.
    /// </summary>
    public AddRowContextMenu( string verb )
    {
      this.MenuItems.Add( new MenuItem( verb + " ColumnManagerRow", new EventHandler( this.ColumnManagerRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " GroupByRow", new EventHandler( this.GroupByRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " GroupManagerRow", new EventHandler( this.GroupManagerRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " InsertionRow", new EventHandler( this.InsertionRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " TextRow", new EventHandler( this.TextRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " ValueRow", new EventHandler( this.ValueRow_Click ) ) );
      this.MenuItems.Add( new MenuItem( verb + " SummaryRow", new EventHandler( this.SummaryRow_Click ) ) );
    }

    /// <summary>
    /// When this is null, the menu only raises its events and adds nothing itself.
    /// </summary>
    public GridControlEditor GridControlEditor;

    public event EventHandler AddColumnManagerRow;
    public event EventHandler AddGroupByRow;
    public event EventHandler AddGroupManagerRow;
    public event EventHandler AddInsertionRow;
    public event EventHandler AddTextRow;
    public event EventHandler AddValueRow;
    public event EventHandler AddSummaryRow;

    /// <summary>
    /// The editor adds the row first, then the handler runs. If AddRow throws, the handler is not
    /// called.
    /// </summary>
    private void AddRow( Type rowType, EventHandler handler, EventArgs e )
    {
      if( this.GridControlEditor != null )
        this.GridControlEditor.AddRow( rowType, true, false );

      // An event with no subscribers is null, so raising it needs this check.
      if( handler != null )
        handler( this, e );
    }

    private void ColumnManagerRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( ColumnManagerRow ), this.AddColumnManagerRow, e );
    }

    private void GroupByRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( GroupByRow ), this.AddGroupByRow, e );
    }

    private void GroupManagerRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( GroupManagerRow ), this.AddGroupManagerRow, e );
    }

    private void InsertionRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( InsertionRow ), this.AddInsertionRow, e );
    }

    private void TextRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( TextRow ), this.AddTextRow, e );
    }

    private void ValueRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( ValueRow ), this.AddValueRow, e );
    }

    private void SummaryRow_Click( object sender, EventArgs e )
    {
      this.AddRow( typeof( SummaryRow ), this.AddSummaryRow, e );
    }
  }
}
