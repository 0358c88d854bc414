/*
 * Numbers the built-in cell styles with consecutive hex values from Normal at 0x0 to ColumnLevel
 * at 0x32, with no gaps and none repeated.
 */
namespace Xceed.Workbooks.NET
{
  public enum BuiltinStyleType
  {
    /// <summary>
    /// Normal is 0, so it is also the default value of an unset field of this type.
    /// </summary>
    Normal = 0x0,
    Bad = 0x1,
    Good = 0x2,
    Neutral = 0x3,
    Calculation = 0x4,
    CheckCell = 0x5,
    ExplanatoryText = 0x6,
    Input = 0x7,
    LinkedCell = 0x8,
    Note = 0x9,
    Output = 0xA,
    WarningText = 0xB,
    Heading1 = 0xC,
    Heading2 = 0xD,
    Heading3 = 0xE,
    Heading4 = 0xF,
    Title = 0x10,
    Total = 0x11,
    /// <summary>
    /// Each accent takes four consecutive values, the plain accent followed by its 20, 40 and 60
    /// percent variants, so Accent2 at 0x16 is Accent1 at 0x12 plus four.
    /// </summary>
    Accent1 = 0x12,
    Accent1_20_Percent = 0x13,
    Accent1_40_Percent = 0x14,
    Accent1_60_Percent = 0x15,
    Accent2 = 0x16,
    Accent2_20_Percent = 0x17,
    Accent2_40_Percent = 0x18,
    Accent2_60_Percent = 0x19,
    Accent3 = 0x1A,
    Accent3_20_Percent = 0x1B,
    Accent3_40_Percent = 0x1C,
    Accent3_60_Percent = 0x1D,
    Accent4 = 0x1E,
    Accent4_20_Percent = 0x1F,
    Accent4_40_Percent = 0x20,
    Accent4_60_Percent = 0x21,
    Accent5 = 0x22,
    Accent5_20_Percent = 0x23,
    Accent5_40_Percent = 0x24,
    Accent5_60_Percent = 0x25,
    Accent6 = 0x26,
    Accent6_20_Percent = 0x27,
    Accent6_40_Percent = 0x28,
    Accent6_60_Percent = 0x29,
    Comma = 0x2A,
    Comma_0 = 0x2B,
    Currency = 0x2C,
    Currency_0 = 0x2D,
    Percent = 0x2E,
    Hyperlink = 0x2F,
    FollowedHyperlink = 0x30,
    RowLevel = 0x31,
    ColumnLevel = 0x32
  }

}
