/*
 * Row selector whose default back color follows its row and which never reports its back color as
 * ambient. When the row has no parent group, it outlines itself in its own back color and paints
 * no foreground; otherwise the base painting is used.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  public class GroupByRowSelector : RowSelector
  {
    public GroupByRowSelector()
    {
    }

    protected GroupByRowSelector( RowSelector template, Row parentRow )
      : base( template, parentRow )
    { }

    /// <summary>
    /// Clones this selector as a template for another row, so the copy keeps the GroupByRowSelector
    /// type.
    /// </summary>
    protected internal override RowSelector CreateInstance( Row parentRow )
    {
      return new GroupByRowSelector( this, parentRow );
    }

    protected override Color DefaultBackColor
    {
      get
      {
        // Before a row is attached, falls back to the system dark control color.
        if( this.Row != null )
          return this.Row.BackColor;

        return SystemColors.ControlDark;
      }
    }

    public override bool IsBackColorAmbient
    {
      get
      {
        return false;
      }
    }

    protected internal override void PaintBorders( GridPaintEventArgs e )
    {
      if( this.Row.ParentGroup == null )
      {
        Rectangle rectangle = this.ClientRectangle;
        // Lines run one pixel outside the client rectangle's top and left edges and along its
        // right and bottom edges.
        using( Pen pen = new Pen( this.BackColor ) )
        {
          e.Graphics.DrawLine( pen, rectangle.Left - 1, rectangle.Top - 1, rectangle.Right, rectangle.Top - 1 );
          e.Graphics.DrawLine( pen, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom );
          e.Graphics.DrawLine( pen, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Bottom );
          e.Graphics.DrawLine( pen, rectangle.Left - 1, rectangle.Top, rectangle.Left - 1, rectangle.Bottom );
        }
      }
      else
        base.PaintBorders( e );
    }

    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      if( this.Row.ParentGroup != null )
        base.PaintForeground( e );
    }
  }
}
