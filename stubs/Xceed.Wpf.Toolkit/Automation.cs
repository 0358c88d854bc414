// Stand-in: the Toolkit core's UI Automation peers (the real ones expose each control's patterns);
// these report the owner's class name and the role of the WPF control they derive from.
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit.Core.UIAutomation
{
  public class GenericAutomationPeer : FrameworkElementAutomationPeer
  {
    public GenericAutomationPeer( FrameworkElement owner )
      : base( owner )
    {
    }

    protected override string GetClassNameCore()
    {
      return this.Owner.GetType().Name;
    }
  }

  public class ButtonAutomationPeer : System.Windows.Automation.Peers.ToggleButtonAutomationPeer
  {
    public ButtonAutomationPeer( ToggleButton owner )
      : base( owner )
    {
    }
  }

  public class ListBoxAutomationPeer : System.Windows.Automation.Peers.ListBoxAutomationPeer
  {
    public ListBoxAutomationPeer( ListBox owner )
      : base( owner )
    {
    }
  }

  public class TabItemAutomationPeer : GenericAutomationPeer
  {
    public TabItemAutomationPeer( TabItem owner )
      : base( owner )
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.TabItem;
    }
  }

  public class ProgressBarAutomationPeer : System.Windows.Automation.Peers.ProgressBarAutomationPeer
  {
    public ProgressBarAutomationPeer( ProgressBar owner )
      : base( owner )
    {
    }
  }

  public class SliderAutomationPeer : System.Windows.Automation.Peers.SliderAutomationPeer
  {
    public SliderAutomationPeer( Slider owner )
      : base( owner )
    {
    }
  }

  public class TabControlAutomationPeer : System.Windows.Automation.Peers.TabControlAutomationPeer
  {
    public TabControlAutomationPeer( TabControl owner )
      : base( owner )
    {
    }
  }

  public class WindowAutomationPeer : System.Windows.Automation.Peers.WindowAutomationPeer
  {
    public WindowAutomationPeer( Window owner )
      : base( owner )
    {
    }
  }
}

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Where a file imports both System.Windows.Automation.Peers and Core.UIAutomation, this name
  /// of the enclosing namespace is the one that binds (the Toolkit's peer).
  /// </summary>
  internal class TabControlAutomationPeer : Xceed.Wpf.Toolkit.Core.UIAutomation.TabControlAutomationPeer
  {
    public TabControlAutomationPeer( TabControl owner )
      : base( owner )
    {
    }
  }
}
