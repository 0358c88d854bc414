/*
 * Holds the workbook's shared string items in a dictionary keyed by object.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  class SharedStrings
  {
    private Dictionary<object, StringItem> m_stringItems;
    
    internal SharedStrings()
    {
      m_stringItems = new Dictionary<object, StringItem>();
    }

    internal Dictionary<object, StringItem> StringItems => m_stringItems;
  }
}
