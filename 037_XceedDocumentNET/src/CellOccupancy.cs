/*
 * Plain record of two coordinates and three flags, all false or zero until a caller sets them.
 */
namespace Xceed.Document.NET
{
    /// <summary>
    /// Tracks which grid cells are occupied by multi-cell (rowspan/colspan) cells.
    /// </summary>
    internal class CellOccupancy
    {
        internal bool IsOccupied { get; set; }
        internal int OriginRow { get; set; }
        internal int OriginCol { get; set; }
        internal bool IsRowSpanContinuation { get; set; }
        internal bool IsColSpanContinuation { get; set; }

        /// <summary>
        /// Zero for OriginRow and OriginCol is also a real grid index, so check IsOccupied before
        /// trusting them.
        /// </summary>
        internal CellOccupancy()
        {
            IsOccupied = false;
            OriginRow = 0;
            OriginCol = 0;
            IsRowSpanContinuation = false;
            IsColSpanContinuation = false;
        }
    }
}
