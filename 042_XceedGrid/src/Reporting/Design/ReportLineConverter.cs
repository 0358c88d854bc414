using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Expandable converter that renders a ReportLine as one summary line for property grids, such as
  /// "2, Red, Dash" for thickness, color name and dash style.
  /// </summary>
  public class ReportLineConverter : ExpandableObjectConverter
  {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Only string conversion with a context is handled here; other cases go to the base
      // converter.
      if (destinationType == typeof(string) && context != null)
      {
        if (value == null)
        {
          return NoneText;
        }

        ReportLine reportLine = (ReportLine)value;

        // Set text to (none) if the thickness is 0 as well.
        if (reportLine.Thickness == 0)
          return NoneText;

        // Colors without a known name print as "Custom".
        string name = (reportLine.ForeColor.IsNamedColor) ? reportLine.ForeColor.Name : "Custom";

        return string.Format("{0}, {1}, {2}", reportLine.Thickness, name, reportLine.DashStyle);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    private const string NoneText = "(none)";
  }
}
