/*
 * Provides the rectangular layout box that other layout items build on. It holds a position
 * relative to the parent block, a size that layout may recompute unless flagged fixed, and
 * spacing, border, padding and background settings. Points are mapped into view space by walking
 * up the parent chain and adding each ancestor's Left and Top, unless a block has its own site,
 * which then maps the point. The static helpers paint a background fill and up to four border
 * lines for any rectangle; subclasses call them after computing their view position.
 */
using System;
using Xceed.Drawing;
using Xceed.Pdf;

namespace Xceed.Pdf.Layout
{


/*- CLASS -----------------------------------------------------------------*/


public class Block : Element
{


/*- MEMBERS (FIELDS) ------------------------------------------------------*/


protected Block        _parent;
/// <summary>
/// Left and Top are measured from the parent block's origin; LeftOffset and TopOffset supply the
/// parent's own view position.
/// </summary>
protected float        _left;
protected float        _top;
protected float        _width;
/// <summary>
/// Percent of the parent's available inner width that Group.Measure assigns when the width is not
/// fixed; blocks created through Group's Add methods get 100.
/// </summary>
protected float        _widthPercentage;
protected float        _height;
/// <summary>
/// When set, DropLayout keeps the width and Group.Measure does not overwrite it; the height flag
/// protects the height in the same two places.
/// </summary>
protected bool         _widthIsFixed;
protected bool         _heightIsFixed;
protected Spacings     _spacings;
protected Borders      _borders;
protected Paddings     _paddings;
protected Xceed.Drawing.Color _backColor;


/*- MEMBERS (CONSTRUCTORS) ------------------------------------------------*/


internal Block() {

    _parent         = null;
    _left           = 0.0f;
    _top            = 0.0f;
    _width          = 0.0f;
    _widthPercentage= 0.0f;
    _height         = 0.0f;
    _widthIsFixed   = false;
    _heightIsFixed  = false;
    // The three setting objects are created here and exposed only through getters, so callers
    // change them in place.
    _spacings       = new Spacings();
    _borders        = new Borders();
    _paddings       = new Paddings();
    // Transparent means no background: DrawBackground skips the fill for this value.
    _backColor      = Xceed.Drawing.Color.Transparent;

}


/*- MEMBERS (PROPERTIES) --------------------------------------------------*/


internal Block Parent{set{_parent=value;}get{return _parent;}}
/// <summary>
/// Follows Parent links recursively to the topmost block, and returns this block when it has no
/// parent.
/// </summary>
internal Block Root   {get{if(_parent!=null) return _parent.Root; else return this;}}

public float Left  {set{_left=value;}get{return _left;}}
public float Top   {set{_top=value;}get{return _top;}}
public float Width {set{_width=value;}get{return _width;}}
internal float WidthPercentage {set{_widthPercentage=value;}get{return _widthPercentage;}}
public float Height{set{_height=value;}get{return _height;}}
public bool WidthIsFixed  {set{_widthIsFixed=value;}get{return _widthIsFixed;}}
public bool HeightIsFixed {set{_heightIsFixed=value;}get{return _heightIsFixed;}}

public Spacings  Spacings {get{return _spacings;}}
public Borders   Borders  {get{return _borders;}}
public Paddings  Paddings {get{return _paddings;}}
public Xceed.Drawing.Color BackColor{set{_backColor=value;}get{return _backColor;}}

/// <summary>
/// Reports the block's own rectangle with the rotation held by Element, whose version returns an
/// empty rectangle.
/// </summary>
internal override Location Location {
    get { return new Location(_left,_top,_width,_height,_rotationAngle,_rotationBase); }
}


/*- MEMBERS (STATIC FUNCTIONS) --------------------------------------------*/


internal static void DrawBackground(Graphics graphics,float left,float top,float width,float height,Xceed.Drawing.Color color)
{
    // The fill uses a transparent zero-width pen so only the interior is painted; the pen and
    // brush stay set afterwards, and callers such as Group.Draw restore the graphics state.
    if (color!=Xceed.Drawing.Color.Transparent) {
        graphics.Pen   =new Pen(Xceed.Drawing.Color.Transparent,0.0f);
        graphics.Brush =new SolidBrush(color);
        graphics.FillRectangle(left,top,width,height);
    }
}

/// <summary>
/// Draws each present side as a line pushed outward by its Distance; a side with zero width or
/// colored White is not drawn.
/// </summary>
public static void DrawBorders(Graphics graphics,float left,float top,float width,float height,Borders borders)
{
    // A null Borders draws nothing, and a null side is treated as absent throughout.
    if (borders==null) return;

    // border distances
    if (borders.Left  !=null) {left   -=borders.Left.Distance;width +=borders.Left.Distance;}
    // The left and top distances move the origin back and grow the size; the right and bottom
    // distances only grow it. Example: left=10, width=100 and a left distance of 3 give left=7,
    // width=103.
    if (borders.Right !=null) {width  +=borders.Right.Distance;}
    if (borders.Top   !=null) {top    -=borders.Top.Distance;height+=borders.Top.Distance;}
    if (borders.Bottom!=null) {height +=borders.Bottom.Distance;}

    // border widths
    float bw1=(borders.Left  !=null ? borders.Left.Width/2.0f   : 0.0f);
    // Half of each stroke width, since a stroke is centered on its line.
    float bw2=(borders.Right !=null ? borders.Right.Width/2.0f  : 0.0f);
    float bw3=(borders.Top   !=null ? borders.Top.Width/2.0f    : 0.0f);
    float bw4=(borders.Bottom!=null ? borders.Bottom.Width/2.0f : 0.0f);

    // split and draw outside borders
    width =Math.Max(0.0f,width-bw1-bw2);
    height=Math.Max(0.0f,height-bw3-bw4);

    // Each side gets its own pen with its color, width and dash style; the dash pattern is applied
    // only for DashStyle.Custom.
    if (borders.Left!=null && borders.Left.Width>0.0f && borders.Left.Color!=Xceed.Drawing.Color.White) {
        Pen pen=new Pen(borders.Left.Color,borders.Left.Width);
        pen.DashStyle=borders.Left.DashStyle;
        if (pen.DashStyle==DashStyle.Custom) pen.DashPattern=borders.Left.DashPattern;
        graphics.Pen=pen;
        graphics.DrawLine(left,top,left,top+height);
        if (borders.Left.IsDouble) {
            float t1=(borders.Top   !=null ? (borders.Top.IsDouble   ? top+2 : top) : top);
            float t2=(borders.Bottom!=null ? (borders.Bottom.IsDouble? top+height-2 : top+height) : top+height);
            graphics.DrawLine(left+2,t1,left+2,t2);
        }
    }
    if (borders.Right!=null && borders.Right.Width>0.0f && borders.Right.Color!=Xceed.Drawing.Color.White) {
        Pen pen=new Pen(borders.Right.Color,borders.Right.Width);
        pen.DashStyle=borders.Right.DashStyle;
        if (pen.DashStyle==DashStyle.Custom) pen.DashPattern=borders.Right.DashPattern;
        graphics.Pen=pen;
        graphics.DrawLine(left+width,top,left+width,top+height);
        if (borders.Right.IsDouble) {
            float t1=(borders.Top   !=null ? (borders.Top.IsDouble   ? top+2 : top) : top);
            float t2=(borders.Bottom!=null ? (borders.Bottom.IsDouble? top+height-2 : top+height) : top+height);
            graphics.DrawLine(left+width-2,t1,left+width-2,t2);
        }
    }
    // Top and bottom mirror the vertical sides: the top's inner line lies 2 units below it and the
    // bottom's 2 units above, shortened at the ends next to double vertical sides.
    if (borders.Top!=null && borders.Top.Width>0.0f && borders.Top.Color!=Xceed.Drawing.Color.White) {
        Pen pen=new Pen(borders.Top.Color,borders.Top.Width);
        pen.DashStyle=borders.Top.DashStyle;
        if (pen.DashStyle==DashStyle.Custom) pen.DashPattern=borders.Top.DashPattern;
        graphics.Pen=pen;
        graphics.DrawLine(left,top,left+width,top);
        if (borders.Top.IsDouble) {
            float t1=(borders.Left !=null ? (borders.Left.IsDouble ? left+2 : left) : left);
            float t2=(borders.Right!=null ? (borders.Right.IsDouble? left+width-2 : left+width) : left+width);
            graphics.DrawLine(t1,top+2,t2,top+2);
        }
    }
    if (borders.Bottom!=null && borders.Bottom.Width>0.0f && borders.Bottom.Color!=Xceed.Drawing.Color.White) {
        Pen pen=new Pen(borders.Bottom.Color,borders.Bottom.Width);
        pen.DashStyle=borders.Bottom.DashStyle;
        if (pen.DashStyle==DashStyle.Custom) pen.DashPattern=borders.Bottom.DashPattern;
        graphics.Pen=pen;
        graphics.DrawLine(left,top+height,left+width,top+height);
        if (borders.Bottom.IsDouble) {
            float t1=(borders.Left !=null ? (borders.Left.IsDouble ? left+2 : left) : left);
            float t2=(borders.Right!=null ? (borders.Right.IsDouble? left+width-2 : left+width) : left+width);
            graphics.DrawLine(t1,top+height-2,t2,top+height-2);
        }
    }
}   


/*- MEMBERS (FUNCTIONS) ---------------------------------------------------*/


public override void DropLayout()
{
    // reset calculated size
    if (!_widthIsFixed ) _width =0.0f;
    // Only computed sizes are cleared, so the next Measure recomputes them while fixed sizes
    // survive a relayout.
    if (!_heightIsFixed) _height=0.0f;

    base.DropLayout();
}

/// <summary>
/// Parent's Left plus the parent's own offset, recursively; a block with no parent returns its
/// site's view X of (0,0), or 0 without a site. Example: a sited topmost block at view X 50 with
/// Left 10, and a parent with Left 20, give the child 20+10+50=80.
/// </summary>
internal float LeftOffset {
    get {
        if (_parent!=null) return _parent.Left+_parent.LeftOffset;
        else if (_site!=null) return _site.SiteToView(0.0f,0.0f).X;
        else return 0.0f;
    }
}
/// <summary>
/// Vertical counterpart of LeftOffset, summing Top values.
/// </summary>
internal float TopOffset {
    get {
        if (_parent!=null) return _parent.Top+_parent.TopOffset;
        else if (_site!=null) return _site.SiteToView(0.0f,0.0f).Y;
        else return 0.0f;
    }
}

/// <summary>
/// A block with its own site maps through that site and ignores its parents; otherwise the point is
/// shifted by the block's Left/Top and its ancestors' offsets. Example: LeftOffset 80, Left 5 and
/// x=3 give view X 88.
/// </summary>
internal Xceed.Drawing.PointF ClientToView(float x,float y)
{
    if (_site!=null) return _site.SiteToView(_left+x,_top+y);
    else return new PointF(x+LeftOffset+_left,y+TopOffset+_top);
}
/// <summary>
/// Same mapping as the coordinate overload, taking a PointF.
/// </summary>
internal Xceed.Drawing.PointF ClientToView(PointF position)
{
    if (_site!=null) return _site.SiteToView(_left+position.X,_top+position.Y);
    else return new PointF(position.X+LeftOffset+_left,position.Y+TopOffset+_top);
}
/// <summary>
/// Reverses ClientToView: it subtracts the same offsets, or removes the block's Left/Top and then
/// passes the point to the site's ViewToSite.
/// </summary>
internal Xceed.Drawing.PointF ViewToClient(float x,float y)
{
    if (_site!=null) return _site.ViewToSite(x-_left,y-_top);
    else return new PointF(x-LeftOffset-_left,y-TopOffset-_top);
}
/// <summary>
/// Same mapping as the coordinate overload, taking a PointF.
/// </summary>
internal Xceed.Drawing.PointF ViewToClient(PointF position)
{
    if (_site!=null) return _site.ViewToSite(position.X-_left,position.Y-_top);
    else return new PointF(position.X-LeftOffset-_left,position.Y-TopOffset-_top);
}


}
}
