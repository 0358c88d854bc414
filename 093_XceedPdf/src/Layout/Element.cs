/*
 * Base class for items placed on a page. It carries the site that maps coordinates to the view, a
 * style, fill and stroke flags, and a rotation. Draw, Measure and DropLayout do nothing here;
 * blocks such as Group override them to measure, align and paint their children.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Layout
{
/*- CLASS -----------------------------------------------------------------*/


public class Element
{


/*- MEMBERS (FIELDS) ------------------------------------------------------*/


protected internal ISite _site;
protected Style      _style;
protected bool       _fill;
protected bool       _stroke;
protected float      _rotationAngle;
protected RotationBase _rotationBase;


/*- MEMBERS (CONSTRUCTORS) ------------------------------------------------*/


internal Element() {
    _site=null;
    _style=null;
    _fill=false;
    _stroke=false;
    _rotationAngle=0.0f;
    // Rotation defaults to an angle of zero about the center.
    _rotationBase=RotationBase.Center;
}


/*- MEMBERS (PROPERTIES) --------------------------------------------------*/


internal ISite Site {
    set {
        _site=value;
    }
    get {
        return _site;
    }
}
public Style Style  {set{_style=value;}get{return _style;}}
public bool Fill   {set{_fill=value;}get{return _fill;}}
public bool Stroke {set{_stroke=value;}get{return _stroke;}}
internal float RotationAngle{set{_rotationAngle=value;}get{return _rotationAngle;}}
internal RotationBase RotationBase {set{_rotationBase=value;}get{return _rotationBase;}}

/// <summary>
/// The base has no rectangle, so it reports zeros along with its rotation; Block overrides this
/// with its own position and size.
/// </summary>
internal virtual Location Location {
    get { return new Location(0.0f,0.0f,0.0f,0.0f,_rotationAngle,_rotationBase); }
}


/*- MEMBERS (FUNCTIONS) ---------------------------------------------------*/


public virtual void Draw(Graphics graphics) {
}
public virtual void Measure(Graphics graphics) {
}
public virtual void DropLayout() {
}


}
}
