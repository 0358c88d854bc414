/*
 * Describes one side of a block's border: stroke width, color, dash style and custom pattern, how
 * far outside the edge it lies, and whether it is drawn as a double line. Block.DrawBorders reads
 * these values, and the Value setter and Clone copy them between instances.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Layout
{
/*- CLASS ------------------------------------------------------------------*/


public class Border
{


/*- MEMBERS (FIELDS) -------------------------------------------------------*/


private float _width;
private Xceed.Drawing.Color _color;
private DashStyle _dashStyle;
/// <summary>
/// Outward offset from the block edge; DrawBorders enlarges the drawn rectangle by it.
/// </summary>
private float _distance;
/// <summary>
/// Used only when the dash style is Custom.
/// </summary>
private float[] _dashPattern;
private bool _isDouble;


/*- MEMBERS (CONSTRUCTORS) --------------------------------------------------*/


// Default
public Border():this(0.0f,Xceed.Drawing.Color.Transparent,0.0f,DashStyle.Solid,null,false){
}
// Overload
public Border(float width, Xceed.Drawing.Color color):this(width,color,0.0f,DashStyle.Solid,null,false){
}
// Overload
public Border(float width,Xceed.Drawing.Color color,float distance):this(width,color,distance,DashStyle.Solid,null,false){
}
// Overload
public Border(float width, Xceed.Drawing.Color color, float distance, DashStyle dashStyle) : this(width, color, distance, dashStyle, null, false) {
}
// Overload
public Border(float width, Xceed.Drawing.Color color, float distance, DashStyle dashStyle, float[] dashPattern, bool isDouble) {
    // Every overload ends here. The default is width 0, Transparent, distance 0, solid, no pattern
    // and a single line.
    _width       =width;
    _color       =color;
    _dashStyle   =dashStyle;
    _dashPattern =dashPattern;
    _distance    =distance;
    _isDouble    =isDouble;
}


/*- MEMBERS (PROPERTIES) ----------------------------------------------------*/


public float Width             {set{_width=value;}get{return _width;}}
internal Xceed.Drawing.Color Color {set{_color=value;}get{return _color;}}
internal DashStyle DashStyle   {set{_dashStyle=value;}get{return _dashStyle;}}
internal float[] DashPattern   {set{_dashPattern=value;}get{return _dashPattern;}}
internal float Distance        {set{_distance=value;}get{return _distance;}}
public bool IsDouble           {set{_isDouble=value;}get{return _isDouble;}}
/// <summary>
/// The setter copies every field from another border into this instance, so objects already holding
/// this border see the new values; null is ignored. The dash pattern array is shared, not
/// duplicated.
/// </summary>
internal Border Value {
    set {
        if (value!=null) {
            // overwrite
            _width       =value.Width;
            _color       =value.Color;
            _dashStyle   =value.DashStyle;
            _dashPattern =value.DashPattern;
            _distance    =value.Distance;
            _isDouble    =value.IsDouble;
        }
    }
    get {
        return this;
    }
}


/*- MEMBERS (FUNCTIONS) -----------------------------------------------------*/


public Border Clone() {
    // Builds a new Border with the same values; the dash pattern array is shared with this one.
    return new Border(){
        Width=_width,
        Color=_color,
        DashStyle=_dashStyle,
        DashPattern=_dashPattern,
        Distance=_distance,
        IsDouble=_isDouble};
}


}
}
