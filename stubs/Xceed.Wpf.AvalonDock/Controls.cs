// Stand-in: the AvalonDock controls and the automation peer base that 010's peers and splitter event name. Plain:
// each control holds its layout model; no templates or docking behaviour.
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
  /// <summary>The splitter between two panes.</summary>
  public class LayoutGridResizerControl : Thumb
  {
  }

  /// <summary>The control of an anchorable (tool) pane.</summary>
  public class LayoutAnchorableControl : Control
  {
    public LayoutAnchorable Model { get; set; }
  }

  /// <summary>The control of a document.</summary>
  public class LayoutDocumentControl : Control
  {
    public LayoutContent Model { get; set; }
  }
}

namespace Xceed.Wpf.AvalonDock.UIAutomation
{
  /// <summary>Base of the docking controls' automation peers.</summary>
  public class GenericAutomationPeer : FrameworkElementAutomationPeer
  {
    public GenericAutomationPeer( FrameworkElement owner )
      : base( owner )
    {
    }
  }
}
