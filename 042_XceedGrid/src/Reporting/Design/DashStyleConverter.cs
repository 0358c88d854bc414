using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design.Serialization;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Type converter for DashStyle that lists every standard value from the enum converter except
  /// DashStyle.Custom, so a property grid drop-down offers only the predefined dash patterns.
  /// </summary>
  public class DashStyleConverter : EnumConverter
  {
    public DashStyleConverter()
      : base(typeof(System.Drawing.Drawing2D.DashStyle))
    {
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      TypeConverter.StandardValuesCollection standardValues = base.GetStandardValues(context);
      ArrayList valueList = new ArrayList(standardValues.Count);

      foreach(object o in standardValues)
      {
        // Entries that are not DashStyle values are kept as they are; only Custom is dropped.
        if (! (o is System.Drawing.Drawing2D.DashStyle) || (((System.Drawing.Drawing2D.DashStyle)o) != System.Drawing.Drawing2D.DashStyle.Custom))
        {
          valueList.Add( o );
        }
      }

      return new TypeConverter.StandardValuesCollection ( valueList ) ;
    }
  }
}
