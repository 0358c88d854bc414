using System.Collections.Generic;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represents a column definition from a colgroup/col element.
    /// </summary>
    internal class ColumnDefinition
    {
        internal double Width { get; set; }
        internal Dictionary<string, string> Styles { get; set; }

        internal ColumnDefinition()
        {
            // A width of -1 marks that no width was given, since a real width is never negative.
            Width = -1;
            Styles = new Dictionary<string, string>();
        }
    }
}
