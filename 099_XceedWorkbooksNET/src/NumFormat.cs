/*
 * Pairs a number-format id with its format code, both stored as strings exactly as passed in and
 * changeable afterward.
 */
namespace Xceed.Workbooks.NET
{
  class NumFormat
  {
    internal static int StartId = 164;

    internal NumFormat( string numFmtId, string formatCode )
    {
      this.NumFmtId = numFmtId;
      this.FormatCode = formatCode;
    }

    internal string FormatCode
    {
      get;
      set;
    }

    internal string NumFmtId
    {
      get;
      set;
    }
  }
}
