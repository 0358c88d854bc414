namespace Xceed.Grid
{
    public enum RowLocation
    {
        FixedHeader = 0,
        Header = 1,
        Data = 2,
        Footer = 3,
        FixedFooter = 4,
        None = 5,
        DataRowTemplate=6,
        /// <summary>
        /// TopMargin (8) follows BottomMargin (7), so numeric order is not top-to-bottom order.
        /// </summary>
        BottomMargin = 7,
        TopMargin = 8,
        // Where the report (Xceed.Grid.Reporting) places a row list or reads a group's properties.
        NotRow = 9,
        BodyBefore = 10,
        BodyItems = 11,
        BodyAfter = 12,
        GroupsFirst = 13,
        GroupsLast = 14,
        Group = 15,
    }
}
