/*
 * Declares a void callback type whose only argument is a Rect.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Toolkit.Zoombox
{
    public delegate void ZoomboxCroppingEndEventHandler( Rect rect );
}
