/*
 * Bit flags combinable with |; All joins four flags (value 15) but leaves out Transpose (16).
 */
using System;

namespace Xceed.Workbooks.NET
{
  [Flags]
  public enum PasteOptions
  {
    None = 0,
    Values = 1 << 0,
    Formulas = 1 << 1,
    Formatting = 1 << 2,
    DataValidation = 1 << 3,
    Transpose = 1 << 4,
    All = Values | Formulas | Formatting | DataValidation
  }
}
