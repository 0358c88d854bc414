/*
 * Supplies the preset cell styles of a workbook in two forms. The first is a static table that
 * gives, for each built-in style type, the alignment, fill, font, borders and number format that
 * make up its defaults. The second is three switch-based translators between a style's display
 * name, its enum value and a numeric id returned as a string. All three translators use the same
 * set of names. A name produced by GetStringFromBuiltinType is read back to the same enum value by
 * GetBuiltinTypeFromString, and it yields a non-"0" id from GetBuiltinIdFromString except for
 * "Normal", which yields "0". The only state is the table, which the static field initializer
 * builds once.
 */
using System;
using System.Collections.Generic;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The class is static, and it and every member in it are internal. Code reaches the table and
  /// the translators only through the class name, from inside this assembly.
  /// </summary>
  static class BuiltinStyles
  {
    /// <summary>
    /// A plain holder of optional style parts, with auto-properties and no validation. When an
    /// entry doesn't set a property, it stays at its default: null for the four part objects and
    /// CustomFormat, 0 for PredefinedNumberFormatId. Only the Normal entry sets all six properties.
    /// Every other entry sets just the parts that differ, so reading a property from any other
    /// entry can give null.
    /// </summary>
    internal class BuiltinStyleInfos
    {
      /// <summary>
      /// Only the Normal entry sets this, to a new Alignment. Every other entry leaves it null.
      /// </summary>
      internal Alignment Alignment
      {
        get;
        set;
      }

      /// <summary>
      /// Set by Normal and by every entry with a background. Bad, Good, Neutral, Calculation,
      /// CheckCell, Input, Note and Output use a fixed BackgroundColor built from three ColorHelper
      /// arguments. All Accent entries use BackgroundThemeColor instead, with a second ThemeColor
      /// argument of 0 for the 20 Percent variant, 0.8 for 40, 0.6 for 60 and 0.4 for the plain
      /// accent.
      /// </summary>
      internal Fill Fill
      {
        get;
        set;
      }

      /// <summary>
      /// No entry sets both Color and ThemeColor on its font; each uses one or the other. Bold,
      /// Italic, Underline, Size and Name appear only where a style differs, for example Title with
      /// Size 15 and Heading4 with Size 18 and Name "Calibri Light". The 20 Percent accent entries
      /// pair their fill with a Background1 font color, while the 40, 60 and plain accent entries
      /// use Text1.
      /// </summary>
      internal Font Font
      {
        get;
        set;
      }

      /// <summary>
      /// Filled through the BorderCollection indexer keyed by BorderType. Calculation, CheckCell,
      /// Input, Note and Output set all four sides. LinkedCell, Title, Heading1 and Heading2 set
      /// only Bottom, and Total sets Bottom and Top. The four-sided entries and LinkedCell give
      /// fixed colors. Title, the headings and Total give Accent1 theme colors.
      /// </summary>
      internal BorderCollection Borders
      {
        get;
        set;
      }

      /// <summary>
      /// Normal takes Style.DefaultGeneralPredefinedFormat and Percent sets 9. Every other entry
      /// leaves it at 0. Because the property is a plain int, that 0 can't be told apart from an
      /// explicitly assigned 0.
      /// </summary>
      internal int PredefinedNumberFormatId
      {
        get;
        set;
      }

      internal string CustomFormat
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Filled by a collection initializer, which calls Add for each pair. A repeated key therefore
    /// throws while the static field is initialized, and the failure surfaces as a
    /// TypeInitializationException on any use of the class. The readonly modifier only stops the
    /// field from being reassigned. The dictionary and its BuiltinStyleInfos objects stay mutable,
    /// and indexing returns the same instance for a key each time. RowLevel and ColumnLevel map to
    /// null, so looking them up succeeds but gives no entry to read.
    /// </summary>
    internal static readonly Dictionary<BuiltinStyleType, BuiltinStyleInfos> DefaultBuiltinStyles = new Dictionary<BuiltinStyleType, BuiltinStyleInfos>()
    {
      { BuiltinStyleType.Normal, new BuiltinStyleInfos()
      {
        Alignment = new Alignment(),
        Fill = new Fill(),
        Font = new Font(),
        Borders = new BorderCollection(),
        CustomFormat = string.Empty,
        PredefinedNumberFormatId = Style.DefaultGeneralPredefinedFormat,
      }
      },
      { BuiltinStyleType.Bad, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 255, 199, 206 )
        },
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 156, 0, 6 )
        }
      }
      },
      { BuiltinStyleType.Good, new BuiltinStyleInfos()
      {

        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 198, 239, 206 )
        },
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 0, 97, 0 )
        }
      }
      },
      { BuiltinStyleType.Neutral, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 255, 235, 156 )
        },
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 156, 87, 0 )
        }
      }
      },
      { BuiltinStyleType.Calculation, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 242, 242, 242 )
        },
        Font = new Font()
        {
          Bold = true,
          Color = ColorHelper.ToColor( 250, 125, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Left] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Right] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Top] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
        }
      }
      },
      { BuiltinStyleType.CheckCell, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 165, 165, 165 )
        },
        Font = new Font()
        {
          Bold = true,
          ThemeColor = new ThemeColor( ThemeColorType.Background1, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Double
          }
          ,
          [BorderType.Left] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Double
          }
          ,
          [BorderType.Right] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Double
          }
          ,
          [BorderType.Top] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Double
          }
        }
      }
      },
      { BuiltinStyleType.ExplanatoryText, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Italic = true,
          Color = ColorHelper.ToColor( 127, 127, 127 )
        }
      }
      },
      { BuiltinStyleType.Input, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 255, 204, 153 )
        },
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 63, 63, 118 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Left] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Right] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Top] = new Border()
          {
            Color = ColorHelper.ToColor( 127, 127, 127 ),
            Style = LineStyle.Thin
          }
        }
      }
      },
      { BuiltinStyleType.LinkedCell, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 250, 125, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Double,
            Color = ColorHelper.ToColor( 255, 128, 1 )
          }
        }
      }
      },
      { BuiltinStyleType.Note, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 255, 255, 204 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Thin,
            Color = ColorHelper.ToColor( 178, 178, 178 )
          }
          ,
          [BorderType.Left] = new Border()
          {
            Color = ColorHelper.ToColor( 178, 178, 178 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Right] = new Border()
          {
            Color = ColorHelper.ToColor( 178, 178, 178 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Top] = new Border()
          {
            Color = ColorHelper.ToColor( 178, 178, 178 ),
            Style = LineStyle.Thin
          }
        }
      }
      },
      { BuiltinStyleType.Output, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundColor = ColorHelper.ToColor( 242, 242, 242 )
        },
        Font = new Font()
        {
          Bold = true,
          Color = ColorHelper.ToColor( 63, 63, 63 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Left] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Right] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Thin
          }
          ,
          [BorderType.Top] = new Border()
          {
            Color = ColorHelper.ToColor( 63, 63, 63 ),
            Style = LineStyle.Thin
          }
        }
      }
      },
      { BuiltinStyleType.WarningText, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Color = ColorHelper.ToColor( 255, 0, 0 )
        }
      }
      },
      { BuiltinStyleType.Title, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Bold = true,
          Size = 15,
          ThemeColor = new ThemeColor( ThemeColorType.Text2, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Thick,
            ThemeColor = new ThemeColor( ThemeColorType.Accent1, 0 )
          }
        }
      }
      },
      { BuiltinStyleType.Heading1, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Bold = true,
          Size = 13,
          ThemeColor = new ThemeColor( ThemeColorType.Text2, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Thick,
            ThemeColor = new ThemeColor( ThemeColorType.Accent1, 0.5 )
          }
        }
      }
      },
      { BuiltinStyleType.Heading2, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Bold = true,
          ThemeColor = new ThemeColor( ThemeColorType.Text2, 0 )
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Medium,
            ThemeColor = new ThemeColor( ThemeColorType.Accent1, 0.4 )
          }
        }
      }
      },
      { BuiltinStyleType.Heading3, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Bold = true,
          ThemeColor = new ThemeColor( ThemeColorType.Text2, 0 )
        }
      }
      },
      { BuiltinStyleType.Heading4, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Size = 18,
          Name = "Calibri Light",
          ThemeColor = new ThemeColor( ThemeColorType.Text2, 0 )
        },
      }
      },
      { BuiltinStyleType.Total, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Bold = true,
          ThemeColor = new ThemeColor( ThemeColorType.Text1, 0 ),
        },
        Borders = new BorderCollection()
        {
          [BorderType.Bottom] = new Border()
          {
            Style = LineStyle.Double,
            ThemeColor = new ThemeColor( ThemeColorType.Accent1, 0 )
          },
          [BorderType.Top] = new Border()
          {
            Style = LineStyle.Thin,
            ThemeColor = new ThemeColor( ThemeColorType.Accent1, 0 )
          }
        }
      }
      },
      { BuiltinStyleType.Accent1_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent1, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent1_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent1, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent1_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent1, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent1, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent1, 0.4 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent2_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent2, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent2_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent2, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent2_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent2, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent2, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent2, 0.4 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent3_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent3, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent3_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent3, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent3_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent3, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent3, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent3, 0.4 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent4_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent4, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent4_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent4, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent4_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent4, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent4, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent4, 0.4 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent5_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent5, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent5_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent5, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent5_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent5, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent5, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent5, 0.4 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent6_20_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent6, 0 )
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Background1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent6_40_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent6, 0.8)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent6_60_Percent, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent6, 0.6)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Accent6, new BuiltinStyleInfos()
      {
        Fill = new Fill()
        {
          BackgroundThemeColor = new ThemeColor( ThemeColorType.Accent6, 0.4)
        },
        Font = new Font()
        {
          ThemeColor = new ThemeColor(ThemeColorType.Text1, 0)
        }
      }
      },
      { BuiltinStyleType.Comma, new BuiltinStyleInfos()
      {
        CustomFormat = "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \" - \"??_);_(@_)",
      }
      },
      { BuiltinStyleType.Comma_0, new BuiltinStyleInfos()
      {
        CustomFormat = "_(* #,##0_);_(* \\(#,##0\\);_(* \" - \"_);_(@_)",
      }
      },
      { BuiltinStyleType.Currency, new BuiltinStyleInfos()
      {
        CustomFormat = "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \" - \"??_);_(@_)",
      }
      },
      { BuiltinStyleType.Currency_0, new BuiltinStyleInfos()
      {
        CustomFormat = "_(\"$\"* #,##0_);_(\"$\"* \\(#,##0\\);_(\"$\"* \" - \"_);_(@_)",
      }
      },
      { BuiltinStyleType.Percent, new BuiltinStyleInfos()
      {
        PredefinedNumberFormatId = 9
      }
      },
      {BuiltinStyleType.Hyperlink, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Underline = true,
          ThemeColor = new ThemeColor(ThemeColorType.Hyperlink, 0)
        }
      }
      },
      {BuiltinStyleType.FollowedHyperlink, new BuiltinStyleInfos()
      {
        Font = new Font()
        {
          Underline = true,
          ThemeColor = new ThemeColor(ThemeColorType.FollowedHyperlink, 0)
        }
      }
      },
      {BuiltinStyleType.RowLevel, null },
      {BuiltinStyleType.ColumnLevel, null }
    };

    /// <summary>
    /// Maps a display name, spelled as GetStringFromBuiltinType produces it, to a numeric id
    /// returned as a decimal string rather than an int. Matching is exact, ordinal and
    /// case-sensitive. "Heading 1" gives "16", but "heading 1" or "Heading1" falls through to "0".
    /// "Normal" has no case of its own, so it also returns "0".
    /// </summary>
    internal static string GetBuiltinIdFromString( string name )
    {
      // A null name matches no case and reaches default, so it returns "0" without throwing.
      switch( name )
      {
      case "Bad":
        return "27";
      case "Good":
        return "26";
      case "Neutral":
        return "28";
      case "Calculation":
        return "22";
      case "Check Cell":
        return "23";
      case "Explanatory Text":
        return "53";
      case "Input":
        return "20";
      case "Linked Cell":
        return "24";
      case "Note":
        return "10";
      case "Output":
        return "21";
      case "Warning Text":
        return "11";
      case "Heading 1":
        return "16";
      case "Heading 2":
        return "17";
      case "Heading 3":
        return "18";
      case "Heading 4":
        return "19";
      case "Title":
        return "15";
      case "Total":
        return "25";
      // Accent ids come in blocks of four per accent: the plain accent first, then the 20, 40 and
      // 60 percent variants. For example, Accent1 is 29 and its variants are 30, 31 and 32.
      // Accent2 starts at 33, so Accent n starts at 29 + 4 × (n − 1), which gives 49 for Accent6.
      case "20% - Accent1":
        return "30";
      case "40% - Accent1":
        return "31";
      case "60% - Accent1":
        return "32";
      case "Accent1":
        return "29";
      case "20% - Accent2":
        return "34";
      case "40% - Accent2":
        return "35";
      case "60% - Accent2":
        return "36";
      case "Accent2":
        return "33";
      case "20% - Accent3":
        return "38";
      case "40% - Accent3":
        return "39";
      case "60% - Accent3":
        return "40";
      case "Accent3":
        return "37";
      case "20% - Accent4":
        return "42";
      case "40% - Accent4":
        return "43";
      case "60% - Accent4":
        return "44";
      case "Accent4":
        return "41";
      case "20% - Accent5":
        return "46";
      case "40% - Accent5":
        return "47";
      case "60% - Accent5":
        return "48";
      case "Accent5":
        return "45";
      case "20% - Accent6":
        return "50";
      case "40% - Accent6":
        return "51";
      case "60% - Accent6":
        return "52";
      case "Accent6":
        return "49";
      // The number-format styles take low ids: Comma 3, Currency 4, Percent 5, Comma [0] 6 and
      // Currency [0] 7.
      case "Comma":
        return "3";
      case "Comma [0]":
        return "6";
      case "Currency":
        return "4";
      case "Currency [0]":
        return "7";
      case "Percent":
        return "5";
      // The outline-level names are "RowLevel" and "ColLevel", not "ColumnLevel". The other two
      // methods use the same spelling, so "ColumnLevel" would fall through to "0" here.
      case "RowLevel":
        return "1";
      case "ColLevel":
        return "2";
      case "Hyperlink":
        return "8";
      case "Followed Hyperlink":
        return "9";
      // Both "Normal" and any unrecognized name end here. A caller can't use "0" alone to tell
      // whether a name was recognized.
      default:
        return "0";
      }
    }

    /// <summary>
    /// The inverse of GetStringFromBuiltinType over the same names. Any name it doesn't know,
    /// including null and "Normal", gives BuiltinStyleType.Normal, so the result never signals an
    /// unrecognized name. Every value it can return is a key in DefaultBuiltinStyles, so indexing
    /// the table with the result never throws.
    /// </summary>
    internal static BuiltinStyleType GetBuiltinTypeFromString( string name )
    {
      switch( name )
      {
      case "Bad":
        return BuiltinStyleType.Bad;
      case "Good":
        return BuiltinStyleType.Good;
      case "Neutral":
        return BuiltinStyleType.Neutral;
      case "Calculation":
        return BuiltinStyleType.Calculation;
      case "Check Cell":
        return BuiltinStyleType.CheckCell;
      case "Explanatory Text":
        return BuiltinStyleType.ExplanatoryText;
      case "Input":
        return BuiltinStyleType.Input;
      case "Linked Cell":
        return BuiltinStyleType.LinkedCell;
      case "Note":
        return BuiltinStyleType.Note;
      case "Output":
        return BuiltinStyleType.Output;
      case "Warning Text":
        return BuiltinStyleType.WarningText;
      case "Heading 1":
        return BuiltinStyleType.Heading1;
      case "Heading 2":
        return BuiltinStyleType.Heading2;
      case "Heading 3":
        return BuiltinStyleType.Heading3;
      case "Heading 4":
        return BuiltinStyleType.Heading4;
      case "Title":
        return BuiltinStyleType.Title;
      case "Total":
        return BuiltinStyleType.Total;
      // Accent names put the percentage first with a " - " separator. "40% - Accent3" gives
      // Accent3_40_Percent, while "Accent3 40%" gives Normal.
      case "20% - Accent1":
        return BuiltinStyleType.Accent1_20_Percent;
      case "40% - Accent1":
        return BuiltinStyleType.Accent1_40_Percent;
      case "60% - Accent1":
        return BuiltinStyleType.Accent1_60_Percent;
      case "Accent1":
        return BuiltinStyleType.Accent1;
      case "20% - Accent2":
        return BuiltinStyleType.Accent2_20_Percent;
      case "40% - Accent2":
        return BuiltinStyleType.Accent2_40_Percent;
      case "60% - Accent2":
        return BuiltinStyleType.Accent2_60_Percent;
      case "Accent2":
        return BuiltinStyleType.Accent2;
      case "20% - Accent3":
        return BuiltinStyleType.Accent3_20_Percent;
      case "40% - Accent3":
        return BuiltinStyleType.Accent3_40_Percent;
      case "60% - Accent3":
        return BuiltinStyleType.Accent3_60_Percent;
      case "Accent3":
        return BuiltinStyleType.Accent3;
      case "20% - Accent4":
        return BuiltinStyleType.Accent4_20_Percent;
      case "40% - Accent4":
        return BuiltinStyleType.Accent4_40_Percent;
      case "60% - Accent4":
        return BuiltinStyleType.Accent4_60_Percent;
      case "Accent4":
        return BuiltinStyleType.Accent4;
      case "20% - Accent5":
        return BuiltinStyleType.Accent5_20_Percent;
      case "40% - Accent5":
        return BuiltinStyleType.Accent5_40_Percent;
      case "60% - Accent5":
        return BuiltinStyleType.Accent5_60_Percent;
      case "Accent5":
        return BuiltinStyleType.Accent5;
      case "20% - Accent6":
        return BuiltinStyleType.Accent6_20_Percent;
      case "40% - Accent6":
        return BuiltinStyleType.Accent6_40_Percent;
      case "60% - Accent6":
        return BuiltinStyleType.Accent6_60_Percent;
      case "Accent6":
        return BuiltinStyleType.Accent6;
      case "Comma":
        return BuiltinStyleType.Comma;
      case "Comma [0]":
        return BuiltinStyleType.Comma_0;
      case "Currency":
        return BuiltinStyleType.Currency;
      case "Currency [0]":
        return BuiltinStyleType.Currency_0;
      case "Percent":
        return BuiltinStyleType.Percent;
      case "Hyperlink":
        return BuiltinStyleType.Hyperlink;
      case "Followed Hyperlink":
        return BuiltinStyleType.FollowedHyperlink;
      // Indexing DefaultBuiltinStyles with either of these two results gives null, not a style
      // entry.
      case "RowLevel":
        return BuiltinStyleType.RowLevel;
      // Only the short spelling "ColLevel" reaches ColumnLevel, which matches what
      // GetStringFromBuiltinType writes for it.
      case "ColLevel":
        return BuiltinStyleType.ColumnLevel;
      // Matching is ordinal and case-sensitive, as in GetBuiltinIdFromString. A name that differs
      // only in case or spacing, such as "Check cell", lands here as Normal.
      default:
        return BuiltinStyleType.Normal;
      }
    }

    /// <summary>
    /// Turns an enum value into the display name used by the other two methods. For every member
    /// named in this switch, GetBuiltinTypeFromString returns the same value for the resulting
    /// name. For example, Comma_0 gives "Comma [0]", which reads back as Comma_0 and gives id "6"
    /// from GetBuiltinIdFromString.
    /// </summary>
    internal static string GetStringFromBuiltinType( BuiltinStyleType builtinType )
    {
      // Each case returns directly. A value not listed, such as an integer cast to
      // BuiltinStyleType, goes to default.
      switch( builtinType )
      {
      case BuiltinStyleType.Normal:
        return "Normal";
      case BuiltinStyleType.Bad:
        return "Bad";
      case BuiltinStyleType.Good:
        return "Good";
      case BuiltinStyleType.Neutral:
        return "Neutral";
      case BuiltinStyleType.Calculation:
        return "Calculation";
      case BuiltinStyleType.CheckCell:
        return "Check Cell";
      case BuiltinStyleType.ExplanatoryText:
        return "Explanatory Text";
      case BuiltinStyleType.Input:
        return "Input";
      case BuiltinStyleType.LinkedCell:
        return "Linked Cell";
      case BuiltinStyleType.Note:
        return "Note";
      case BuiltinStyleType.Output:
        return "Output";
      case BuiltinStyleType.WarningText:
        return "Warning Text";
      case BuiltinStyleType.Heading1:
        return "Heading 1";
      case BuiltinStyleType.Heading2:
        return "Heading 2";
      case BuiltinStyleType.Heading3:
        return "Heading 3";
      case BuiltinStyleType.Heading4:
        return "Heading 4";
      case BuiltinStyleType.Title:
        return "Title";
      case BuiltinStyleType.Total:
        return "Total";
      case BuiltinStyleType.Accent1_20_Percent:
        return "20% - Accent1";
      case BuiltinStyleType.Accent1_40_Percent:
        return "40% - Accent1";
      case BuiltinStyleType.Accent1_60_Percent:
        return "60% - Accent1";
      case BuiltinStyleType.Accent1:
        return "Accent1";
      case BuiltinStyleType.Accent2_20_Percent:
        return "20% - Accent2";
      case BuiltinStyleType.Accent2_40_Percent:
        return "40% - Accent2";
      case BuiltinStyleType.Accent2_60_Percent:
        return "60% - Accent2";
      case BuiltinStyleType.Accent2:
        return "Accent2";
      case BuiltinStyleType.Accent3_20_Percent:
        return "20% - Accent3";
      case BuiltinStyleType.Accent3_40_Percent:
        return "40% - Accent3";
      case BuiltinStyleType.Accent3_60_Percent:
        return "60% - Accent3";
      case BuiltinStyleType.Accent3:
        return "Accent3";
      case BuiltinStyleType.Accent4_20_Percent:
        return "20% - Accent4";
      case BuiltinStyleType.Accent4_40_Percent:
        return "40% - Accent4";
      case BuiltinStyleType.Accent4_60_Percent:
        return "60% - Accent4";
      case BuiltinStyleType.Accent4:
        return "Accent4";
      case BuiltinStyleType.Accent5_20_Percent:
        return "20% - Accent5";
      case BuiltinStyleType.Accent5_40_Percent:
        return "40% - Accent5";
      case BuiltinStyleType.Accent5_60_Percent:
        return "60% - Accent5";
      case BuiltinStyleType.Accent5:
        return "Accent5";
      case BuiltinStyleType.Accent6_20_Percent:
        return "20% - Accent6";
      case BuiltinStyleType.Accent6_40_Percent:
        return "40% - Accent6";
      case BuiltinStyleType.Accent6_60_Percent:
        return "60% - Accent6";
      case BuiltinStyleType.Accent6:
        return "Accent6";
      case BuiltinStyleType.Comma:
        return "Comma";
      case BuiltinStyleType.Comma_0:
        return "Comma [0]";
      case BuiltinStyleType.Currency:
        return "Currency";
      case BuiltinStyleType.Currency_0:
        return "Currency [0]";
      case BuiltinStyleType.Percent:
        return "Percent";
      case BuiltinStyleType.Hyperlink:
        return "Hyperlink";
      case BuiltinStyleType.FollowedHyperlink:
        return "Followed Hyperlink";
      case BuiltinStyleType.RowLevel:
        return "RowLevel";
      // Written as "ColLevel" so that GetBuiltinTypeFromString and GetBuiltinIdFromString
      // recognize it.
      case BuiltinStyleType.ColumnLevel:
        return "ColLevel";
      // Gives the same name as the Normal case. An unlisted value therefore reads back as Normal
      // and gets id "0".
      default:
        return "Normal";
      }
    }
  }
}
