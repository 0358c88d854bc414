using System;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The data types of the values stored in cells.
  /// </summary>
#if !PUBLIC_CXLSFILE_DLL
	public
#endif
    enum DataType
  {
    Number,
    Boolean,
    DateTime,
    TimeSpan,
    Text,
    Error,
    FormulaString
  }
}
