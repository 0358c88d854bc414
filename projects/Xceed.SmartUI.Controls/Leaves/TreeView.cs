using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// The tree view's node 020 names and no folder holds, modelled on OutlookShortcutBar.Group.
namespace Xceed.SmartUI.Controls.TreeView
{
  /// <summary>A tree node: its items show under it, indented, while it is expanded.</summary>
  public class Node : SmartItem, IExpandable
  {
    /// <summary>
    /// Key for the stored Expanded value; a node never set reads as collapsed.
    /// </summary>
    private static readonly object ExpandedPropertyKey = new object();

    public Node() { }
    public Node( string text ) : base( text ) { }
    public Node( int imageIndex ) : base( imageIndex ) { }
    public Node( string text, int imageIndex ) : base( text, imageIndex ) { }

    public event EventHandler ExpandedChanged;

    [DefaultValue( false )]
    public bool Expanded
    {
      get { return (bool)this.GetPropertyValue( ExpandedPropertyKey, false ); }
      set
      {
        // Setting the same value does nothing, so ExpandedChanged is raised only on a real change.
        if( this.Expanded != value )
        {
          this.SetPropertyValue( ExpandedPropertyKey, value );
          // A collapsed node takes the selection from a hidden child.
          SmartControl control = this.ParentSmartControl;
          // This runs after the value is stored and before the refresh, so the node is selected
          // before its children are hidden.
          if( !value && control != null && control.SelectedItem != null && this.IsAncestorOf( control.SelectedItem ) )
            this.Selected = true;
          // Refresh(true) lays the collection out again, so the children show or hide.
          if( this.ContainingCollection != null )
            this.ContainingCollection.Refresh( true );
          this.OnExpandedChanged( EventArgs.Empty );
        }
      }
    }

    private bool IsAncestorOf( SmartItem item )
    {
      // The search starts at the item's parent, so a node does not count as its own ancestor.
      for( SmartItem parent = item.ParentItem; parent != null; parent = parent.ParentItem )
        if( parent == this )
          return true;
      return false;
    }

    protected virtual void OnExpandedChanged( EventArgs e )
    {
      if( this.ExpandedChanged != null )
        this.ExpandedChanged( this, e );
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new NodeLayout();
    }

    protected override Type[] PreferredSmartItemTypes
    {
      get { return new Type[] { typeof( Node ) }; }
    }

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get { return this.Expanded ? "Collapse" : "Expand"; }
    }

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new NodeAccessibleObject( this );
    }

    protected override void MakeVisible()
    {
      // Every Node ancestor is expanded. The walk stops at the first parent that is not a Node.
      for( Node parent = this.ParentItem as Node; parent != null; parent = parent.ParentItem as Node )
        parent.Expanded = true;
    }

    private SmartTreeView TreeView
    {
      get { return this.RootSmartControl as SmartTreeView; }
    }

    /// <summary>A top-level node shows itself right of the room of its plus/minus box, where the tree's click toggles it (a sub-node's box is in its parent's indent).</summary>
    public override Rectangle DisplayRectangle
    {
      get
      {
        Rectangle bounds = base.DisplayRectangle;
        int box = this.BoxRoom;
        // Math.Max keeps the width at 0 when the bounds are narrower than the box room.
        return new Rectangle( bounds.X + box, bounds.Y, Math.Max( 0, bounds.Width - box ), bounds.Height );
      }
    }

    /// <summary>The width of the tree's toggle zone for a top-level node, else 0.</summary>
    private int BoxRoom
    {
      // No image, or a 16-pixel image, gives 16+3 = 19; a 24-pixel image gives 27. Sub-nodes, and
      // nodes outside a SmartTreeView, get 0.
      get { return ( this.ParentItem != null || this.TreeView == null ) ? 0 : ( this.ImageSize.Width == 0 ? 16 : this.ImageSize.Width ) + 3; }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      switch( e.KeyData )
      {
        case Keys.Right:
        case Keys.Add:
          // A collapsed node with items expands. An expanded one moves to its first item on Right,
          // while Add does nothing more. A node without items ignores both keys.
          if( this.Items.Count > 0 && !this.Expanded )
            this.Expanded = true;
          else if( this.Items.Count > 0 && e.KeyData == Keys.Right )
            this.Items.SelectFirstItem();
          // Both keys are always marked handled and never reach the base handling, even when
          // nothing changed.
          e.Handled = true;
          return;
        case Keys.Left:
        case Keys.Subtract:
          // An expanded node collapses. Otherwise Left moves the selection to the parent when the
          // parent can take it, and Subtract does nothing.
          if( this.Expanded )
            this.Expanded = false;
          else if( this.ParentItem != null && e.KeyData == Keys.Left && this.ParentItem.CanBeSelected )
            this.ParentItem.Selected = true;
          e.Handled = true;
          return;
      }
      base.OnKeyDown( e );
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size text = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ) );
      int imageWidth = this.HasImage ? this.ImageSize.Width + 3 : 0;
      // Box room 19, a 16-pixel image and 50x13 text give 19+19+50+4 = 92 by max(13,16)+2 = 18.
      return new Size( this.BoxRoom + imageWidth + text.Width + 4, Math.Max( text.Height, this.ImageSize.Height ) + 2 );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      int box = this.BoxRoom;
      // The box is centred in its room: 19 pixels puts it at X+9.
      if( box > 0 )
        PaintBox( e.Graphics, this, e.Bounds.X + box / 2, e.Bounds.Y + e.Bounds.Height / 2 );
      this.PaintNode( e.SmartPaint, new Rectangle( e.Bounds.X + box, e.Bounds.Y, e.Bounds.Width - box, e.Bounds.Height ) );
    }

    /// <summary>The image, then the text, highlighted when selected and underlined when hot-tracked.</summary>
    protected void PaintNode( SmartPaint paint, Rectangle bounds )
    {
      int x = bounds.X;
      if( this.HasImage )
      {
        paint.DrawImage( new Rectangle( x, bounds.Y + ( bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
        x += this.ImageSize.Width + 3;
      }
      Rectangle text = new Rectangle( x, bounds.Y, Math.Max( 0, bounds.Right - x ), bounds.Height );
      SmartTreeView treeView = this.TreeView;
      if( this.IsSelected )
      {
        // When the tree lacks focus the selection is shown in Control colour and the text keeps
        // its colour.
        bool focused = treeView != null && treeView.Focused;
        paint.FillRectangle( focused ? SystemColors.Highlight : SystemColors.Control, text );
        if( focused )
          paint.ForeColor = SystemColors.HighlightText;
      }
      Font underline = null;
      Font font = paint.Font;
      // The finally puts the caller's font back and disposes the underlined one, even if drawing
      // throws.
      try
      {
        if( treeView != null && treeView.HotTracking && this.HasMouseOver )
        {
          underline = new Font( font, font.Style | FontStyle.Underline );
          paint.Font = underline;
          // A selected hot node keeps its selection colours; only its font gets the underline.
          if( !this.IsSelected )
            paint.ForeColor = paint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.LinkText );
        }
        // The text starts 1 pixel inside the highlight so it does not touch its left edge.
        paint.DrawString( this.Text, new Rectangle( text.X + 1, text.Y, Math.Max( 0, text.Width - 1 ), text.Height ), ContentAlignment.MiddleLeft );
      }
      finally
      {
        paint.Font = font;
        if( underline != null )
          underline.Dispose();
      }
    }

    /// <summary>In the indent left of its sub-nodes: the tree lines and the plus/minus boxes of those that have sub-nodes.</summary>
    protected override void PaintItemsBackground( SmartPaintEventArgs e )
    {
      base.PaintItemsBackground( e );
      SmartTreeView treeView = this.TreeView;
      if( treeView == null )
        return;
      int indent = this.Items.InnerMargins.Left;
      SmartItemList visible = this.Items.VisibleItems;
      using( Pen pen = new Pen( SystemColors.ControlDark ) )
      {
        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        // Lines and boxes share the middle of the indent. With an indent of 20 they run at X+10.
        int lineX = e.Bounds.X + indent / 2;
        for( int i = 0; i < visible.Count; i++ )
        {
          SmartItem child = visible[ i ];
          Rectangle bounds = child.Bounds;
          int middle = bounds.Y + bounds.Height / 2;
          if( treeView.ShowLines )
          {
            e.Graphics.DrawLine( pen, lineX, middle, bounds.X - 1, middle );
            // The vertical line runs from this child's top to the next child's middle. For the
            // last child it stops at its own middle, ending at its branch.
            int bottom = ( i + 1 < visible.Count ) ? visible[ i + 1 ].Bounds.Y + visible[ i + 1 ].Bounds.Height / 2 : middle;
            e.Graphics.DrawLine( pen, lineX, bounds.Y, lineX, bottom );
          }
          PaintBox( e.Graphics, child, lineX, middle );
        }
      }
    }

    /// <summary>The plus/minus box of a node that has sub-nodes, centred on x, middle.</summary>
    private static void PaintBox( Graphics graphics, SmartItem node, int x, int middle )
    {
      SmartTreeView treeView = node.RootSmartControl as SmartTreeView;
      // Nothing is drawn when the tree hides plus/minus boxes, when the node has no items, or when
      // it cannot expand.
      if( treeView == null || !treeView.ShowPlusMinus || node.Items.Count == 0 || !( node is IExpandable ) )
        return;
      // The box is 8x8 and centred on (x, middle).
      Rectangle box = new Rectangle( x - 4, middle - 4, 8, 8 );
      graphics.FillRectangle( SystemBrushes.Window, box );
      graphics.DrawRectangle( SystemPens.ControlDark, box );
      graphics.DrawLine( SystemPens.ControlText, box.X + 2, middle, box.Right - 2, middle );
      // The horizontal stroke is always drawn; the vertical one, added only while collapsed, turns
      // the minus into a plus.
      if( !( (IExpandable)node ).Expanded )
        graphics.DrawLine( SystemPens.ControlText, x, box.Y + 2, x, box.Bottom - 2 );
    }
  }
}
