/*
 * Stacks child blocks vertically inside a box with its own borders, padding and background. The
 * Add methods create a child, link it to this group as its parent and append it at full width.
 * Measure places each child below the previous one, gives unfixed children a share of the inner
 * width and sets the group's height from the stack. Align then moves the already measured children
 * for the chosen horizontal and vertical alignment. Draw paints the background, the children and
 * then the borders inside a clip of the group's rectangle.
 */
using Xceed.Drawing;
using Xceed.Pdf.Layout.Shape;
using Xceed.Pdf.Layout.Text;
using Xceed.Pdf.Layout.Table;
using Xceed.Pdf.Layout.Grid;
using Xceed.Pdf.Layout.List;

namespace Xceed.Pdf.Layout
{
/*- CLASS ------------------------------------------------------------------*/


public class Group : Block
{


/*- MEMBERS (FIELDS) -------------------------------------------------------*/


protected BlockCollection      _content;
/// <summary>
/// Used only by Align; Measure always places children at the left and top.
/// </summary>
protected HorizontalAlignment  _horizontalAlignment;
protected VerticalAlignment    _verticalAlignment;


/*- MEMBERS (CONSTRUCTORS) --------------------------------------------------*/


internal Group()
:base(){

    _content=new BlockCollection();
    _horizontalAlignment=HorizontalAlignment.Left;
    _verticalAlignment=VerticalAlignment.Top;
}


/*- MEMBERS (PROPERTIES) ----------------------------------------------------*/


public BlockCollection  Content {
    get {
        return _content;
    }
}
internal HorizontalAlignment HorizontalAlignment {
    set {
        _horizontalAlignment=value;
    }
    get {
        return _horizontalAlignment;
    }
}
public VerticalAlignment VerticalAlignment {
    set {
        _verticalAlignment=value;
    }
    get {
        return _verticalAlignment;
    }
}


/*- MEMBERS (FUNCTIONS) -----------------------------------------------------*/


public Xceed.Pdf.Layout.Text.Text AddText() {
    Xceed.Pdf.Layout.Text.Text text=new Xceed.Pdf.Layout.Text.Text();
    // Setting Parent is what lets the child find its view position through this group in
    // ClientToView.
    text.Parent=this;
    text.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(text);
    return text;
}
public Image AddImage() {
    Image image=new Image();
    image.Parent=this;
    image.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(image);
    return image;
}
internal Group AddGroup() {
    Group group=new Group();
    group.Parent=this;
    group.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(group);
    return group;
}
public Xceed.Pdf.Layout.Table.Table AddTable() {
    Xceed.Pdf.Layout.Table.Table table=new Xceed.Pdf.Layout.Table.Table();
    table.Parent=this;
    table.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(table);
    return table;
}
internal Xceed.Pdf.Layout.Grid.Grid AddGrid() {
    Xceed.Pdf.Layout.Grid.Grid grid=new Xceed.Pdf.Layout.Grid.Grid();
    grid.Parent=this;
    grid.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(grid);
    return grid;
}
internal Xceed.Pdf.Layout.List.List AddList() {
    Xceed.Pdf.Layout.List.List list=new Xceed.Pdf.Layout.List.List();
    list.Parent=this;
    list.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(list);
    return list;
}
internal HR AddHR() {
    HR hr=new HR();
    hr.Parent=this;
    hr.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(hr);
    return hr;
}
internal Xceed.Pdf.Layout.Shape.Shape AddShape() {
    Xceed.Pdf.Layout.Shape.Shape shape=new Xceed.Pdf.Layout.Shape.Shape();
    shape.Parent=this;
    shape.WidthPercentage=100.0f;// force full width without indents if added this way
    _content.Add(shape);
    return shape;
}

public override void Draw(Graphics graphics) {
    // The whole graphics state is saved and restored at the end, since the background and border
    // drawing change the pen and brush.
    Xceed.Pdf.Utils.GraphicsState oldState=graphics.State;

    // get view position of group
    PointF p=ClientToView(0.0f,0.0f);
    float left=p.X;
    float top =p.Y;

    // clip to group area
    graphics.SaveClip(left,top,_width,_height);
    // draw background color only if specified
    DrawBackground(graphics,left,top,_width,_height,_backColor);

    // draw contents
    int size=_content.Size;
    // Children are drawn after the background and before the borders, so the borders stay on top;
    // each child works out its own view position from its parent chain.
    for (int i=0;i<size;i++) {
        _content[i].Draw(graphics);
    }

    DrawBorders(graphics,left,top,_width,_height,_borders);

    // The clip is released before the saved state is put back, pairing with SaveClip above.
    graphics.RestoreClip();
    graphics.State=oldState;
}
public override void Measure(Graphics graphics) {
    int size=_content.Size;
    float left=0.0f;
    // The first child starts below half the top border width plus the top padding, since the
    // border stroke is centered on the edge.
    float top =_borders.Top.Width/2.0f+_paddings.Top;

    // measure contents
    for (int i=0;i<size;i++) {
        Block block=_content[i];
        // The left position is recomputed for each child from its own left spacing; tables add
        // their extra indent.
        left=_borders.Left.Width/2.0f+_paddings.Left+block.Spacings.Left;
        if (block is Xceed.Pdf.Layout.Table.Table)
            left+=((Xceed.Pdf.Layout.Table.Table)block).IndentFromLeft;
        top+=block.Spacings.Top;
        block.Left=left;
        block.Top=top;
        if (!block.WidthIsFixed) {
            // Inner width less the child's side spacings, scaled by its percentage. Example: width
            // 200, borders 2, paddings 5, no spacings and 100 percent give 200-1-1-5-5=188.
            float width=_width-(_borders.Left.Width/2.0f)-(_borders.Right.Width/2.0f)
              -_paddings.Left-_paddings.Right-block.Spacings.Left-block.Spacings.Right;
            block.Width=width*block.WidthPercentage/100.0f;
        }
        // The width is set before the child measures, so the child lays out its content in that
        // width and reports its height.
        block.Measure(graphics);
        top+=block.Height+block.Spacings.Bottom;
    }
    // Example: top and bottom borders 2, paddings 5 and one child of height 30 give 1+5+30+1+5=42.
    top+=_borders.Bottom.Width/2.0f+_paddings.Bottom;

    // A fixed height is kept whether the content is taller or shorter.
    if (!_heightIsFixed) _height=top;
}
/// <summary>
/// Children drop their layout before the group resets its own size.
/// </summary>
public override void DropLayout() {
    int size=_content.Size;
    for (int i=0;i<size;i++) {
        _content[i].DropLayout();
    }
    base.DropLayout();
}

/// <summary>
/// Repositions the children using widths and heights already set on them and on the group; it
/// computes no sizes itself. It does nothing for an empty group.
/// </summary>
internal void Align() {

    int size=_content.Size;
    if (size==0) return;

    int i;

    // horizontal align
    for (i=0;i<size;i++) {
        Block block=_content[i];

        // Inner width left for this child. Example: container 188 and child width 100: Center adds
        // 44, Right adds 88.
        float container=_width-block.Spacings.Left-block.Spacings.Right
            -_borders.Left.Width/2.0f-_borders.Right.Width/2.0f
            -_paddings.Left-_paddings.Right;

        // use indent ?
        float indentLeft=_borders.Left.Width/2.0f+_paddings.Left
            +block.Spacings.Left;
        if (block is Xceed.Pdf.Layout.Table.Table)
            indentLeft+=((Xceed.Pdf.Layout.Table.Table)block).IndentFromLeft;
        // Left is reset to the plain indent first, so running Align again does not add the offset
        // twice.
        block.Left=indentLeft;

        switch (_horizontalAlignment) {
            case HorizontalAlignment.Left:
                break;
            case HorizontalAlignment.Center:
                block.Left+=(container-block.Width)/2.0f;
                break;
            case HorizontalAlignment.Right:
                block.Left+=container-block.Width;
                break;
        }
    }

    // vertical align
    float height=_height-(_borders.Top.Width/2.0f)-(_borders.Bottom.Width/2.0f)
      -_paddings.Top-_paddings.Bottom;
    for (i=0;i<size;i++) {
        Block block=_content[i];
        // After this loop, height is the vertical space left once all children and their spacings
        // are subtracted; it is negative when the content overflows.
        height=height-block.Spacings.Top-block.Spacings.Bottom-block.Height;
    }

    // Children are restacked from the top in order, then each gets the same shift, so their
    // spacing is kept.
    float top=_borders.Top.Width/2.0f+_paddings.Top;
    for (i=0;i<size;i++) {
        Block block=_content[i];
        top+=block.Spacings.Top;
        block.Top=top;
        top+=block.Height+block.Spacings.Bottom;
        switch (_verticalAlignment) {
            case VerticalAlignment.Top:
                break;
            case VerticalAlignment.Middle:
                // Example: an inner height of 100 and children totaling 60 leave 40, so Middle
                // shifts by 20 and Bottom by 40. The shift is skipped for any child whose shifted
                // top would not be positive.
                if (block.Top+height/2.0f>0.0f)
                    block.Top+=height/2.0f;
                break;
            case VerticalAlignment.Bottom:
                if (block.Top+height>0.0f)
                    block.Top+=height;
                break;
        }
    }
}

}
}
