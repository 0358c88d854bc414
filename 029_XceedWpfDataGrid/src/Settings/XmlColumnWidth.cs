using System.Diagnostics.CodeAnalysis;

namespace Xceed.Wpf.DataGrid.Settings
{
  /// <summary>
  /// Flattened copy of a ColumnWidth with settable value and unit, so saved settings can store it
  /// and rebuild the width later.
  /// </summary>
  public struct XmlColumnWidth
  {
#pragma warning disable 618
    public XmlColumnWidth( ColumnWidth columnWidth )
    {
      this.Value = columnWidth.Value;
      this.UnitType = columnWidth.UnitType;
    }
#pragma warning restore 618

    public double Value
    {
      get;
      set;
    }

    public ColumnWidthUnitType UnitType
    {
      get;
      set;
    }

#pragma warning disable 618
    public ColumnWidth ConvertToColumnWidth()
    {
      return new ColumnWidth( this.Value, this.UnitType );
    }
#pragma warning restore 618
  }
}
