/*
 * Exposes a docked anchorable control to UI Automation as a pane. Its accessible name is the
 * model's title when one is set; otherwise the name comes from the base peer.
 */
using Xceed.Wpf.AvalonDock.Controls;
using System;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.AvalonDock.UIAutomation
{
    public class LayoutAnchorableControlAutomationPeer : GenericAutomationPeer
    {
        public LayoutAnchorableControlAutomationPeer(LayoutAnchorableControl owner) : base(owner) { }

        protected override string GetClassNameCore()
        {
            return "LayoutAnchorableControl";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        protected override string GetNameCore()
        {
            LayoutAnchorableControl control = (LayoutAnchorableControl)Owner;
            // The null-conditional makes a missing Model behave like an empty Title, so both fall
            // back to the base name.
            if (!String.IsNullOrEmpty(control.Model?.Title))
            {
                return control.Model.Title;
            }
            return base.GetNameCore();
        }
    }
}
