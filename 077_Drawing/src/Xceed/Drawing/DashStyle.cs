/*
 * Mirrors the GDI+ dash styles: each member takes the matching System.Drawing.Drawing2D value, so
 * either enum converts to the other with a plain integer cast.
 */
using System.Drawing.Drawing2D;


namespace Xceed.Drawing
{
  public enum DashStyle
  {
    Solid = ( int )System.Drawing.Drawing2D.DashStyle.Solid,
    Dash = ( int )System.Drawing.Drawing2D.DashStyle.Dash,
    Dot = ( int )System.Drawing.Drawing2D.DashStyle.Dot,
    DashDot = ( int )System.Drawing.Drawing2D.DashStyle.DashDot,
    DashDotDot = ( int )System.Drawing.Drawing2D.DashStyle.DashDotDot,
    Custom = ( int )System.Drawing.Drawing2D.DashStyle.Custom
  };
}
