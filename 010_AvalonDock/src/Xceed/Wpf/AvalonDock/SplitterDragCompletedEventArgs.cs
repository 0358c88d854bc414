/*
 * Event data that holds the resizer control whose drag has finished; it is set once in the
 * constructor and is read-only afterward.
 */
using System;
using Xceed.Wpf.AvalonDock.Controls;

namespace Xceed.Wpf.AvalonDock
{
    public class SplitterDragCompletedEventArgs : EventArgs
    {
        public SplitterDragCompletedEventArgs(LayoutGridResizerControl splitter)
        {
            Splitter = splitter;
        }

        public LayoutGridResizerControl Splitter { get; }
    }
}
