namespace Xceed.Document.NET
{
    /// <summary>
    /// Result of building a cell grid from HTML table rows.
    /// </summary>
    internal class CellGridResult
    {
        internal int RowCount { get; set; }
        internal int ColCount { get; set; }
        /// <summary>
        /// Grid stays null until a grid is built; zero counts mean no rows were parsed.
        /// </summary>
        internal ParsedCell[,] Grid { get; set; }

        internal CellGridResult()
        {
            RowCount = 0;
            ColCount = 0;
            Grid = null;
        }
    }
}
