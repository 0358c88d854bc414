using System;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the validation type for data validation. See <see cref="DataValidation.ValidationType"/> for more information.
  /// </summary>
  public enum ValidationType
  {
    /// <summary>
    /// Data validation kinds; AnyValue applies no restriction, Custom uses a formula.
    /// </summary>
    AnyValue,
    WholeNumber,
    Decimal,
    List,
    Date,
    Time,
    TextLength,
    Custom
  }
}
