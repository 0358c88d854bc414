using System;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// The event argument args to the Add Tab command
    /// </summary>
    public class AddTabEventArgs : EventArgs
    {
        /// <summary>
        /// The LayoutDocumentPane that the new tab has been added to
        /// </summary>
        public LayoutDocumentPane LayoutDocumentPane { get; set; }
    }

}
