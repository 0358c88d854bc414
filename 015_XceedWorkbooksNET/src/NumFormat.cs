/*
 * Pairs a number format id, held as a string, with its format code; StartId is a static value of
 * 164 shared by all instances.
 */
namespace Xceed.Workbooks.NET
{
    class NumFormat
    {
        internal static int StartId = 164;
        internal string FormatCode { get; set; }
        internal string NumFmtId { get; set; }

        internal NumFormat(string numFmtId, string formatCode)
        {
            NumFmtId = numFmtId;
            FormatCode = formatCode;
        }
    }
}
