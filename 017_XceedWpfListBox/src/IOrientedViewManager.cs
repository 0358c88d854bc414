/*
 * Extends IOrientedView with layout and scrolling operations that depend on orientation. Each
 * member takes the PanelBase it acts on as an argument instead of holding one. The operations
 * cover arranging, reading item offsets and viewport counts, setting offsets, handling the mouse
 * wheel and syncing the extent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Xceed.Wpf.ListBox
{
  internal interface IOrientedViewManager : IOrientedView
  {
    void ArrangeElement( PanelBase panel, Size finalSize );
    double GetAverageContainerSize( PanelBase panel );
    double ItemsOffset( PanelBase panel );
    double ItemsInViewport( PanelBase panel );
    /// <summary>
    /// SetOffset, the horizontal and vertical setters, and ForceItemOffset are declared as separate
    /// entry points.
    /// </summary>
    void SetOffset( PanelBase panel, double offset );
    void SetHorizontalOffset( PanelBase panel, double offset );
    void SetVerticalOffset( PanelBase panel, double offset );
    void ForceItemOffset( PanelBase panel, double offset );
    void ProcessMouseWheel( PanelBase panel, MouseWheelEventArgs e );
    void SyncExtentToPanel( PanelBase panel );
    double GetAccurateScrollableRange( PanelBase panel );
  }
}
