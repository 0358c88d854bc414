/*
 * Container block that stacks its children top to bottom inside its borders and padding. Each Add
 * method creates a child, parents it here and gives it the full width. Measure then places every
 * child, derives unfixed widths from WidthPercentage, measures the child and sums the heights into
 * this group's own height. Align can afterwards shift children within the measured box. Draw clips
 * to the box and paints the background, then the children, then the borders, and DropLayout clears
 * the layout recursively.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;

  using Xceed.Pdf.Utils;
  using Xceed.Pdf.Layout.Grid;
  using Xceed.Pdf.Layout.List;
  using Xceed.Pdf.Layout.Shape;
  using Xceed.Pdf.Layout.Table;
  using Xceed.Pdf.Layout.Text;

  public class Group : Block
  {
    #region Constructors and destructor

    /// <summary>
    /// The defaults align children to the left and top, matching the positions Measure assigns.
    /// </summary>
    internal Group() : base()
    {
      _content = new BlockCollection();
      _horizontalAlignment = HorizontalAlignment.Left;
      _verticalAlignment = VerticalAlignment.Top;
    }

    #endregion Constructors and destructor

    #region Public properties

    public BlockCollection Content
    {
      get
      {
        return _content;
      }
    }

    internal HorizontalAlignment HorizontalAlignment
    {
      get
      {
        return _horizontalAlignment;
      }
      set
      {
        _horizontalAlignment = value;
      }
    }

    public VerticalAlignment VerticalAlignment
    {
      get
      {
        return _verticalAlignment;
      }
      set
      {
        _verticalAlignment = value;
      }
    }

    #endregion Public properties

    #region Methods

    /// <summary>
    /// Every Add method follows the same steps: setting Parent lets the child's view offsets
    /// resolve through this group, and WidthPercentage 100 makes the next Measure give it the full
    /// content width.
    /// </summary>
    public Xceed.Pdf.Layout.Text.Text AddText()
    {
      Xceed.Pdf.Layout.Text.Text text = new Xceed.Pdf.Layout.Text.Text();

      text.Parent = this;
      text.WidthPercentage = 100;
      _content.Add(text);

      return text;
    }

    public Image AddImage()
    {
      Image image = new Image();

      image.Parent = this;
      image.WidthPercentage = 100;
      _content.Add(image);

      return image;
    }

    internal Group AddGroup()
    {
      Group group = new Group();

      group.Parent = this;
      group.WidthPercentage = 100;
      _content.Add(group);

      return group;
    }

    public Xceed.Pdf.Layout.Table.Table AddTable()
    {
      Xceed.Pdf.Layout.Table.Table table = new Xceed.Pdf.Layout.Table.Table();

      table.Parent = this;
      table.WidthPercentage = 100;
      _content.Add(table);

      return table;
    }

    internal Xceed.Pdf.Layout.Grid.Grid AddGrid()
    {
      Xceed.Pdf.Layout.Grid.Grid grid = new Xceed.Pdf.Layout.Grid.Grid();

      grid.Parent = this;
      grid.WidthPercentage = 100;
      _content.Add(grid);

      return grid;
    }

    internal Xceed.Pdf.Layout.List.List AddList()
    {
      Xceed.Pdf.Layout.List.List list = new Xceed.Pdf.Layout.List.List();

      list.Parent = this;
      list.WidthPercentage = 100;
      _content.Add(list);

      return list;
    }

    internal HR AddHR()
    {
      HR hr = new HR();

      hr.Parent = this;
      hr.WidthPercentage = 100;
      _content.Add(hr);

      return hr;
    }

    internal Xceed.Pdf.Layout.Shape.Shape AddShape()
    {
      Xceed.Pdf.Layout.Shape.Shape shape = new Xceed.Pdf.Layout.Shape.Shape();

      shape.Parent = this;
      shape.WidthPercentage = 100;
      _content.Add(shape);

      return shape;
    }

    /// <summary>
    /// Children are drawn after the background and before the borders, so the borders lie on top of
    /// child content. Each child works out its own view position through its Parent chain. The clip
    /// and the graphics state are saved first and restored last.
    /// </summary>
    public override void Draw( Graphics graphics )
    {
      GraphicsState savedState = graphics.State;
      PointF viewPosition = this.ClientToView(0, 0);
      float viewLeft = viewPosition.X;
      float viewTop = viewPosition.Y;
      
      graphics.SaveClip(viewLeft, viewTop, _width, _height);
      Block.DrawBackground(graphics, viewLeft, viewTop, _width, _height, _backColor );
      
      for (int i = 0, size = _content.Size; i < size; i++)
        _content[i].Draw( graphics );

      Block.DrawBorders( graphics, viewLeft, viewTop, _width, _height, _borders );
      graphics.RestoreClip();
      graphics.State = savedState;
    }


    /// <summary>
    /// Each border contributes half its width to the inset, so a top border of 2 with padding 4
    /// puts the first child at 1 + 4 plus its top spacing. This group's own Width must already be
    /// set, since the child widths derive from it.
    /// </summary>
    public override void Measure(Graphics graphics)
    {
      float contentLeft = 0;
      float contentTop = _borders.Top.Width / 2 + _paddings.Top;

      for(int i = 0, size = _content.Size; i < size; i++)
      {
        Block block = _content[i];

        contentLeft = _borders.Left.Width / 2 + _paddings.Left + block.Spacings.Left;
        contentTop += block.Spacings.Top;

        block.Left = contentLeft;
        block.Top = contentTop;

        if (block.WidthIsFixed == false)
        {
          // Example: group width 200, left and right borders 2, paddings 5 and no child spacing
          // give 200 - 1 - 1 - 5 - 5 = 188, and WidthPercentage 50 then gives 94.
          float contentWidth = _width - _borders.Left.Width / 2 - _borders.Right.Width / 2 - _paddings.Left - _paddings.Right - block.Spacings.Left - block.Spacings.Right;

          block.Width = contentWidth * block.WidthPercentage / 100;
        }
        
        // The child is measured after its Left, Top and Width are set, so it can size itself from
        // that width; its resulting Height then advances the stacking position.
        block.Measure(graphics);

        contentTop += block.Height + block.Spacings.Bottom;
      }

      // The total covers all children with their spacing, plus half the bottom border and the
      // bottom padding; a fixed height keeps its value regardless.
      contentTop += _borders.Bottom.Width / 2 + _paddings.Bottom;

      if (_heightIsFixed==false)
      {
        _height = contentTop;
      }
    }

    /// <summary>
    /// Children are reset before this group, so every nested unfixed size is cleared in one pass.
    /// </summary>
    public override void DropLayout()
    {
      for(int i = 0, size = _content.Size; i < size; i++)
        _content[i].DropLayout();
      
      base.DropLayout();
    }

    /// <summary>
    /// Repositions children inside the measured box, replacing the Left and Top that Measure gave
    /// them. Run it after Measure, since it reads the child sizes and this group's Width and
    /// Height. An empty group is left unchanged.
    /// </summary>
    internal void Align()
    {
      int size = _content.Size;
      
      if (size == 0)
        return;

      int i = 0;

      // align horizontal

      while( i < size )
      {
        Block block = _content[ i ];
        // Free width for this child between its spacings and the group's inset. Example: 188 free
        // with a 94-wide child makes Center add 47 and Right add 94, while Left keeps the base
        // position.
        float left = _width - block.Spacings.Left - block.Spacings.Right - _borders.Left.Width / 2 - _borders.Right.Width / 2 - _paddings.Left - _paddings.Right;

        block.Left = _borders.Left.Width / 2 + _paddings.Left + block.Spacings.Left;

        switch( _horizontalAlignment )
        {
          case HorizontalAlignment.Center:

            block.Left += ( left - block.Width ) / 2;
            break;

          case HorizontalAlignment.Right:

            block.Left += left - block.Width;
            break;
        }

        i++;
      }

      // align vertical

      float deltaHeight = _height - _borders.Top.Width / 2 - _borders.Bottom.Width / 2 - _paddings.Top - _paddings.Bottom;

      // deltaHeight ends as the inner height left after subtracting every child's height and
      // spacings; it is negative when the children overflow.
      i = 0;
      while( i < size )
      {
        Block block = _content[ i ];
        deltaHeight = deltaHeight - block.Spacings.Top - block.Spacings.Bottom - block.Height;
        i++;
      }
      
      // Children are restacked from the top inset in order, as in Measure, before any vertical
      // shift.
      float top = _borders.Top.Width / 2 + _paddings.Top;

      i = 0;
      while( i < size )
      {
        Block block = _content[ i ];
        top += block.Spacings.Top;
        block.Top = top;
        top += block.Height + block.Spacings.Bottom;

        // Middle moves each child down by half the free height and Bottom by all of it, but only
        // when the shifted Top stays above 0. Example: 40 of free height moves each child down 20
        // for Middle.
        switch( _verticalAlignment )
        {
          case VerticalAlignment.Middle:

            if( block.Top + deltaHeight / 2 > 0 )
              block.Top += deltaHeight / 2;
            break;

          case VerticalAlignment.Bottom:

            if( block.Top + deltaHeight > 0 )
              block.Top += deltaHeight;
            break;
        }

        i++;
      }
    }

    #endregion Methods

    #region Members

    protected BlockCollection _content;
    protected HorizontalAlignment _horizontalAlignment;
    protected VerticalAlignment _verticalAlignment;

    #endregion Members
  }
}
