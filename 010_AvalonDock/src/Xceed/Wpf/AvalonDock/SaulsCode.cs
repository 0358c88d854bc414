namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Fixed sizing limits for panes. These are consts, so other assemblies copy the values when
    /// they compile and must be rebuilt after a change. MinimumPaneHeight evaluates to 79.
    /// </summary>
    public class SaulsCode
    {
        /// <summary>
        /// The pane size that will be preserved when divide the pane container horizontally either or vertically.
        /// </summary>
        public const double FractionalSize = 2.0;

        /// <summary>
        /// The minimum height of the pane that is acceptable to be put in the docking manager without splitting it.
        /// </summary>
        public const double MinimumPaneHeight = 78 + 1;


        /// <summary>
        /// The minimum width of the pane that is acceptable to be put in the docking manager without splitting it.
        /// </summary>
        public const double MinimumPaneWidth = 208.2;
    }
}
