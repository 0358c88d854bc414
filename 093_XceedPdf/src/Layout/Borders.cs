/*
 * Groups the four border sides of a block. The constructor creates all four, and Group.Measure and
 * Align read each side's width without a null check, so the sides are expected to stay non-null.
 * The Value setter and SetBorders copy values into the existing side objects rather than replacing
 * them.
 */
namespace Xceed.Pdf.Layout
{
/*- CLASS -----------------------------------------------------------------*/


public class Borders
{


/*- MEMBERS (FIELDS) ------------------------------------------------------*/


private Border _left;
private Border _top;
private Border _right;
private Border _bottom;


/*- MEMBERS (CONSTRUCTORS) ------------------------------------------------*/


public Borders(){
    _left  =new Border();
    _top   =new Border();
    _right =new Border();
    _bottom=new Border();
}


/*- MEMBERS (PROPERTIES) --------------------------------------------------*/


public Border Left {set{_left=value;}get{return _left;}}
public Border Top  {set{_top=value;}get{return _top;}}
public Border Right{set{_right=value;}get{return _right;}}
public Border Bottom{set{_bottom=value;}get{return _bottom;}}
/// <summary>
/// Copies each side of another Borders into the matching side here; a null argument changes
/// nothing.
/// </summary>
internal Borders Value {
    set {
        if (value!=null) {
            _left.Value  =value.Left;
            _top.Value   =value.Top;
            _right.Value =value.Right;
            _bottom.Value=value.Bottom;
        }
    }
    get {
        return this;
    }
}


/*- MEMBERS (FUNCTIONS) ---------------------------------------------------*/


public void SetBorders(Border border) {
    // Copies one border's values onto all four sides; they stay separate objects, so a later
    // change to one side leaves the others alone.
    if (border!=null) {
        _left.Value=border;
        _top.Value=border;
        _right.Value=border;
        _bottom.Value=border;
    }
}
/// <summary>
/// Only non-null arguments are applied, so passing null keeps that side as it was.
/// </summary>
public void SetBorders(Border leftBorder,Border topBorder,Border rightBorder,Border bottomBorder) {
    if (leftBorder!=null)   _left.Value  =leftBorder;
    if (topBorder!=null)    _top.Value   =topBorder;
    if (rightBorder!=null)  _right.Value =rightBorder;
    if (bottomBorder!=null) _bottom.Value=bottomBorder;
}


}
}
