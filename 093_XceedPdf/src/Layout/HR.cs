using Xceed.Drawing;

namespace Xceed.Pdf.Layout
{
/*- CLASS -------------------------------------------------------------------*/


public class HR : Block
{


/*- MEMBERS (CONSTRUCTORS) --------------------------------------------------*/


internal HR()
:base(){
}


/*- MEMBERS (FUNCTIONS) -----------------------------------------------------*/


public override void Draw(Graphics graphics) {
    Xceed.Pdf.Utils.GraphicsState oldState=graphics.State;

    // get view position of rule
    PointF p=ClientToView(0.0f,0.0f);
    float left=p.X;
    float top =p.Y;

    // clip to rule area
    graphics.SaveClip(left,top,_width,_height);
    // draw background color only if specified
    DrawBackground(graphics,left,top,_width,_height,_backColor);
    DrawBorders(graphics,left,top,_width,_height,_borders);

    graphics.RestoreClip();
    graphics.State=oldState;
}


}
}
