/*
 * Lists 37 pattern choices: Clear and Solid, the percentage steps Percent5 through Percent95, then
 * six Dk and six Lt line, grid and trellis patterns.
 */
namespace Xceed.Document.NET
{
    public enum PatternStyle
    {
        Clear,
        Solid,
        Percent5,
        Percent10,
        Percent12,
        Percent15,
        Percent20,
        Percent25,
        Percent30,
        Percent35,
        Percent37,
        Percent40,
        Percent45,
        Percent50,
        Percent55,
        Percent60,
        Percent62,
        Percent65,
        Percent70,
        Percent75,
        Percent80,
        Percent85,
        Percent87,
        Percent90,
        Percent95,
        /// <summary>
        /// Values are implicit by position, so Clear is 0, Solid 1 and Percent5 2; inserting or
        /// reordering members changes every later value.
        /// </summary>
        DkHorizonal,
        DkVertical,
        DkDwnDiagonal,
        DkUpDiagonal,
        DkGrid,
        DkTrellis,
        LtHorizonal,
        LtVertical,
        LtDwnDiagonal,
        LtUpDiagonal,
        LtGrid,
        LtTrellis
    }
}
