using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  // Peer of a row showing cells (column manager rows, stat rows...): its children are its cells' peers, in the
  // order of GetColumns (the context's visible columns unless overridden).
  public class RowAutomationPeer : RowBaseAutomationPeer
  {
    public RowAutomationPeer( Row owner )
      : base( owner )
    {
    }

    protected virtual IList<ColumnBase> GetColumns()
    {
      var dataGridContext = this.DataGridContext;
      return ( dataGridContext != null ) ? dataGridContext.VisibleColumns : null;
    }

    internal Cell GetCell( ColumnBase column )
    {
      var row = this.Owner as Row;
      return ( row != null && column != null ) ? row.Cells[ column ] : null;
    }

    protected override List<AutomationPeer> GetChildrenOverride()
    {
      var row = this.Owner as Row;
      var columns = this.GetColumns();
      if( row == null || columns == null )
        return null;

      var peers = new List<AutomationPeer>();
      foreach( var column in columns )
      {
        var cell = row.Cells[ column ];
        var peer = ( cell != null ) ? UIElementAutomationPeer.CreatePeerForElement( cell ) : null;
        if( peer != null )
          peers.Add( peer );
      }

      return peers;
    }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      return AutomationControlType.DataItem;
    }
  }

  // Peer of a header or footer of the grid or of a group; the context or group peer sets its place (Type, Index).
  public class DataGridHeaderFooterAutomationPeer : ContextualDataGridContentAutomationPeer
  {
    public DataGridHeaderFooterAutomationPeer( object item )
    {
      this.Item = item;
    }

    public object Item { get; private set; }

    internal HeaderFooterType Type { get; set; }

    internal int Index { get; set; }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      return ( this.Type == HeaderFooterType.Header || this.Type == HeaderFooterType.FixedHeader ) ? AutomationControlType.Header : AutomationControlType.Custom;
    }

    protected override string GetAutomationIdOverride()
    {
      return this.Type.ToString() + "_" + this.Index;
    }

    internal enum HeaderFooterType
    {
      Header,
      Footer,
      FixedHeader,
      FixedFooter
    }
  }
}
