/*
 * Wraps a framework element in an automation peer that always reports an empty accessible name,
 * leaving other properties to the base peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.AvalonDock.UIAutomation
{
    public class QuietAutomationPeer : GenericAutomationPeer
    {
        public QuietAutomationPeer(FrameworkElement owner) : base(owner)
        {
        }

        protected override string GetNameCore()
        {
            return string.Empty;
        }
    }
}
