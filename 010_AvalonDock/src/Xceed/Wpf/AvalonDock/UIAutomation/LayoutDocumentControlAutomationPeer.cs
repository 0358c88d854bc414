/*
 * Exposes a document control to UI Automation with the Document control type. Its accessible name
 * is the model's title when one is set; otherwise the name comes from the base peer.
 */
using Xceed.Wpf.AvalonDock.Controls;
using System;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.AvalonDock.UIAutomation
{
    public class LayoutDocumentControlAutomationPeer : GenericAutomationPeer
    {
        public LayoutDocumentControlAutomationPeer(LayoutDocumentControl owner) : base(owner) { }

        protected override string GetClassNameCore()
        {
            return "LayoutDocumentControl";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Document;
        }

        protected override string GetNameCore()
        {
            LayoutDocumentControl control = (LayoutDocumentControl)Owner;
            // A null Model counts the same as an empty Title, so both fall back to the base name.
            if (!String.IsNullOrEmpty(control.Model?.Title))
            {
                return control.Model.Title;
            }
            return base.GetNameCore();
        }
    }
}
