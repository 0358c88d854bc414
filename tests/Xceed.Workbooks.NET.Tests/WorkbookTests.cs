/*
 * Exercises the workbook library end to end. Each test builds a workbook with Workbook.Create and
 * edits sheets, cells, formulas, styles, ranges, tables, pictures, annotations, validations,
 * protection and layout. It then saves and checks the result three ways: through the object model,
 * by reloading with Workbook.Load, and by reading the package with openpyxl through
 * TestHelpers.Openpyxl and the Open XML schema check in TestHelpers.AssertValidOpenXml. Several
 * tests first write or edit a file outside the library, with a Python script or by rewriting a
 * package part through TestHelpers.Part, to check that such content loads and is written back.
 * Tests that switch the thread culture restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET.Tests
{
  public class WorkbookTests
  {
    /// <summary>
    /// xUnit creates a new instance for each test, so the library is unlocked before every test
    /// here.
    /// </summary>
    public WorkbookTests()
    {
      TestHelpers.Unlock();
    }

    [Fact]
    public void CreateSaveLoad_FileAndStream()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1" ].Value = "Hello";
        workbook.Worksheets[ 0 ].Cells[ "B2" ].Value = 42;
        workbook.Save();
        // The workbook is saved to its file and then also to a second stream while still open;
        // both outputs come from the same state.
        var saved = new MemoryStream();
        workbook.SaveAs( saved );
        // Writing leaves the stream at its end, so it is rewound before Load reads it.
        saved.Position = 0;
        using( var fromSaved = Workbook.Load( saved ) )
          Assert.Equal( "Hello", fromSaved.Worksheets[ 0 ].Cells[ "A1" ].Value );
      }

      TestHelpers.AssertValidOpenXml( path );
      // openpyxl sees the default sheet name, and B2 prints as 42, so the integer was stored as a
      // plain number.
      Assert.Equal( "Sheet1|Hello|42", TestHelpers.Openpyxl( path, "ws = wb.worksheets[0]\nprint(ws.title + '|' + ws['A1'].value + '|' + str(ws['B2'].value))" ) );

      var stream = new MemoryStream();
      using( var loaded = Workbook.Load( path ) )
      {
        Assert.Equal( "Hello", loaded.Worksheets[ 0 ].Cells[ "A1" ].Value );
        loaded.Worksheets[ 0 ].Cells[ "A2" ].Value = "Again";
        loaded.SaveAs( stream );
      }

      stream.Position = 0;
      using( var fromStream = Workbook.Load( stream ) )
      {
        Assert.Equal( "Again", fromStream.Worksheets[ 0 ].Cells[ "A2" ].Value );
        // A loaded number may come back as a double, so it is converted before comparing.
        Assert.Equal( 42d, Convert.ToDouble( fromStream.Worksheets[ 0 ].Cells[ "B2" ].Value ) );
      }
    }
  

    /// <summary>
    /// Reports CanSeek as false while still buffering everything, so the test can recover the bytes
    /// with ToArray. SaveAs must write the whole package to a stream that cannot seek.
    /// </summary>
    private class ForwardOnlyStream : MemoryStream
    {
      public override bool CanSeek { get { return false; } }
    }

    [Fact]
    public void SaveAs_ForwardOnlyStream_WritesTheWorkbook()
    {
      var output = new ForwardOnlyStream();
      using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1" ].Value = "Streamed";
        workbook.SaveAs( output );
      }

      // The bytes are copied into a normal MemoryStream because Load reads from a fresh, seekable
      // stream.
      using( var loaded = Workbook.Load( new MemoryStream( output.ToArray() ) ) )
        Assert.Equal( "Streamed", loaded.Worksheets[ 0 ].Cells[ "A1" ].Value );
    }

    [Fact]
    public void Worksheets_AddRenameMoveDelete()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var data = workbook.Worksheets.Add( "Data" );
        workbook.Worksheets.Add( "Temp" );
        workbook.Worksheets.Add( "Summary" );
        data.Name = "Figures";
        data.Cells[ "A1" ].Value = "original";
        data.Cells[ "A2", "B3" ].MergeCells();
        // The copy is independent: inserting a column in it moves its A1 to B1 while the source
        // sheet keeps A1.
        var copy = workbook.Worksheets.Copy( "Figures", "Copy" );
        copy.InsertColumns( 0 );
        Assert.Equal( "original", copy.Cells[ "B1" ].Value );
        Assert.Equal( "original", data.Cells[ "A1" ].Value );
        workbook.Worksheets.Remove( "Copy" );
        // Sheets are now Sheet1, Figures, Temp, Summary; moving Summary to index 0 gives Summary,
        // Sheet1, Figures, Temp.
        workbook.Worksheets.Move( "Summary", 0 );
        workbook.Worksheets.Remove( "Temp" );
        // With no name given, the copy takes the source name with " (2)" added.
        var again = workbook.Worksheets.Copy( "Figures" );
        Assert.Equal( "Figures (2)", again.Name );
        workbook.Worksheets.Remove( again.Name );
        Assert.Equal( 3, workbook.Worksheets.Count );
        // After Temp and the second copy are removed, three sheets remain. Adding a name already
        // in use throws rather than renaming.
        Assert.Throws<InvalidDataException>( () => workbook.Worksheets.Add( "Figures" ) );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      Assert.Equal( "Summary,Sheet1,Figures", TestHelpers.Openpyxl( path, "print(','.join(wb.sheetnames))" ) );
      using( var loaded = Workbook.Load( path ) )
      {
        Assert.Equal( "Summary", loaded.Worksheets[ 0 ].Name );
        Assert.NotNull( loaded.Worksheets[ "Figures" ] );
      }
    }

    [Fact]
    public void CellValues_EachType_AndRichText()
    {
      var path = TestHelpers.TempFile();
      var date = new DateTime( 2024, 3, 15, 10, 30, 0 );
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = 12.5;
        cells[ "A2" ].Value = true;
        cells[ "A3" ].Value = date;
        cells[ "A4" ].Value = new TimeSpan( 1, 30, 0 );
        cells[ "A5" ].Value = "plain text";
        cells[ "A6" ].Value = "bold part, normal part";
        // The first nine characters are "bold part", so the text splits into a bold run and a
        // plain run ", normal part".
        cells[ "A6" ].FormatText( new Font { Bold = true }, 0, 9 );
        Assert.Equal( DataType.Number, cells[ "A1" ].DataType );
        Assert.Equal( DataType.Boolean, cells[ "A2" ].DataType );
        Assert.Equal( DataType.DateTime, cells[ "A3" ].DataType );
        Assert.Equal( DataType.TimeSpan, cells[ "A4" ].DataType );
        Assert.Equal( DataType.Text, cells[ "A5" ].DataType );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      // A4's TimeSpan is left out of the openpyxl check. The rich text A6 prints as its plain
      // joined text.
      Assert.Equal( "12.5|True|2024-03-15 10:30:00|plain text|bold part, normal part",
        TestHelpers.Openpyxl( path, "ws = wb.active\nprint('|'.join(str(ws[c].value) for c in ['A1','A2','A3','A5','A6']))" ) );

      using( var loaded = Workbook.Load( path ) )
      {
        var cells = loaded.Worksheets[ 0 ].Cells;
        Assert.Equal( 12.5, Convert.ToDouble( cells[ "A1" ].Value ) );
        Assert.Equal( true, cells[ "A2" ].Value );
        // The DateTime must round-trip exactly, to the second, and the TimeSpan must load back as
        // a TimeSpan rather than as a number.
        Assert.Equal( date, cells[ "A3" ].Value );
        Assert.Equal( new TimeSpan( 1, 30, 0 ), cells[ "A4" ].Value );
        Assert.Equal( "plain text", cells[ "A5" ].Value );
        var richText = Assert.IsType<FormattedTextList>( cells[ "A6" ].Value );
        Assert.Equal( 2, richText.Count );
        Assert.Equal( "bold part", richText[ 0 ].Text );
        Assert.True( richText[ 0 ].Font.Bold );
        Assert.False( richText[ 1 ].Font.Bold );
      }
    }

    [Fact]
    public void Formulas_SetAndEvaluate()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = 1;
        cells[ "A2" ].Value = 2;
        cells[ "A3" ].Value = 6;
        cells[ "B1" ].Formula = "SUM(A1:A3)";
        // A leading "=" is accepted the same as none, and every formula reads back with one.
        cells[ "B2" ].Formula = "=AVERAGE(A1:A3)*2";
        cells[ "B3" ].Formula = "ROUND(SQRT(A3),2)";
        cells[ "B4" ].Formula = "MAX(A1:A3)-MIN(A1:A3)";
        cells[ "B5" ].Formula = "MEDIAN(A1:A3)";
        cells[ "B6" ].Formula = "PMT(0.05/12,12,-1000)";
        // With A1:A3 = 1, 2, 6: SUM is 9, AVERAGE 3 times 2 is 6, SQRT(6) rounds to 2.45, MAX
        // minus MIN is 6 - 1 = 5, and MEDIAN is 2. PMT on a negative present value of 1000 over 12
        // months at 5%/12 comes out positive, about 85.61.
        workbook.CalculateFormulas();
        Assert.Equal( 9d, Convert.ToDouble( cells[ "B1" ].Value ) );
        Assert.Equal( 6d, Convert.ToDouble( cells[ "B2" ].Value ) );
        Assert.Equal( 2.45, Convert.ToDouble( cells[ "B3" ].Value ) );
        Assert.Equal( 5d, Convert.ToDouble( cells[ "B4" ].Value ) );
        Assert.Equal( 2d, Convert.ToDouble( cells[ "B5" ].Value ) );
        Assert.Equal( 85.61, Math.Round( Convert.ToDouble( cells[ "B6" ].Value ), 2 ) );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      // Without data_only, openpyxl returns the formula text, which shows the formulas were
      // written as formulas and not only as values.
      Assert.Equal( "=SUM(A1:A3)|=AVERAGE(A1:A3)*2", TestHelpers.Openpyxl( path, "ws = wb.active\nprint(ws['B1'].value + '|' + ws['B2'].value)" ) );
      using( var loaded = Workbook.Load( path ) )
      {
        var cell = loaded.Worksheets[ 0 ].Cells[ "B1" ];
        Assert.Equal( "=SUM(A1:A3)", cell.Formula );
        // After load, A1 changes to 11 and recalculation uses the current values: 11 + 2 + 6 = 19.
        loaded.Worksheets[ 0 ].Cells[ "A1" ].Value = 11;
        cell.CalculateFormula();
        Assert.Equal( 19d, Convert.ToDouble( cell.Value ) );
      }
    }

    /// <summary>
    /// Each case pins one spreadsheet rule. Subtraction groups left (10-2-3 is 5). "=A1=1" compares
    /// and gives a boolean. Sales[Qty] covers only the data rows, (2+5)*2 = 14. ROUND rounds half
    /// away from zero, giving 3 and not 2. QUOTIENT truncates toward zero. ODD rounds up and away
    /// from zero to an odd number. Doubled quotes inside a literal give one quote. Numbers are
    /// written as doubles because a boxed int would not equal the boxed double the cell holds.
    /// </summary>
    [Theory]
    [InlineData( "=10-2-3", 5d )]
    [InlineData( "=A1=1", true )]
    [InlineData( "=SUM(Sales[Qty]*2)", 14d )]
    [InlineData( "=ROUND(2.5,0)", 3d )]
    [InlineData( "=QUOTIENT(-7,2)", -3d )]
    [InlineData( "=ODD(0)", 1d )]
    [InlineData( "=ODD(1.5)", 3d )]
    [InlineData( "=ROUND(IPMT(0.1,2,3,1000,0,1),2)", -63.44 )]
    [InlineData( "=ROUND(PPMT(0.1,2,3,1000,0,1),2)", -302.11 )]
    [InlineData( "=COUNTA(\"ab\",1)", 2d )]
    [InlineData( "=\"say \"\"hi\"\"\"", "say \"hi\"" )]
    public void Formulas_GiveTheSpreadsheetResult( string formula, object expected )
    {
      using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = 1;
        cells[ "C1" ].Value = "Qty";
        cells[ "C2" ].Value = 2;
        cells[ "C3" ].Value = 5;
        // The table header is C1, so its Qty column covers the data rows C2:C3.
        workbook.Worksheets[ 0 ].Tables.Add( "Sales", "C1", "C3", TableStyle.TableStyleMedium2 );
        cells[ "B1" ].Formula = formula;
        cells[ "B1" ].CalculateFormula();
        Assert.Equal( expected, cells[ "B1" ].Value );
      }
    }

    [Fact]
    public void Formulas_ReadDecimalsAlikeInEveryCulture()
    {
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      // de-DE uses a comma as the decimal separator. The formula text must still read "1.5" as one
      // and a half, giving 1.5 + 1.5 + 2.5 = 5.5.
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "de-DE" );
      try
      {
        using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
        {
          var cell = workbook.Worksheets[ 0 ].Cells[ "A1" ];
          cell.Formula = "=1.5+SUM({1.5,2.5})";
          cell.CalculateFormula();
          Assert.Equal( 5.5, cell.Value );
        }
      }
      finally
      {
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void Styles_NumberFormats_Fonts_Fills_Borders_Themes()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = 1234.5;
        cells[ "A1" ].Style.CustomFormat = "#,##0.00";
        // openpyxl reports the red font colour as FFFF0000, the RGB with a full alpha byte in
        // front.
        cells[ "A1" ].Style.Font = new Font { Name = "Arial", Size = 14, Bold = true, Italic = true, Color = Xceed.Drawing.Color.Parse( 255, 0, 0 ) };
        cells[ "A2" ].Value = "filled";
        cells[ "A2" ].Style.Fill = new Fill { PatternStyle = FillPattern.Solid, BackgroundColor = Xceed.Drawing.Color.Parse( 0, 0, 255 ) };
        cells[ "A3" ].Value = "bordered";
        cells[ "A3" ].Style.Borders.SetOutline( LineStyle.Thick, Xceed.Drawing.Color.Black );
        cells[ "A4" ].Value = "themed";
        cells[ "A4" ].Style.Font.ThemeColor = new ThemeColor( ThemeColorType.Accent2 );
        cells[ "A5" ].Value = 0.25;
        // A predefined number format id is stored by number rather than as text; openpyxl shows id
        // 9 as "0%".
        cells[ "A5" ].Style.PredefinedNumberFormatId = 9;
        Assert.Equal( "Office", workbook.Theme.Name );
        // Masking with 0xFFFFFF drops the alpha byte, so only the RGB part of the theme colour is
        // compared.
        Assert.Equal( 0xC0504D, workbook.Theme.Colors[ ThemeColorType.Accent2 ].Color.ToArgb() & 0xFFFFFF );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      Assert.Equal( "#,##0.00|Arial|14.0|True|True|FFFF0000|solid|FF0000FF|thick|thick|5|0%",
        TestHelpers.Openpyxl( path, "ws = wb.active\na1 = ws['A1']; a2 = ws['A2']; a3 = ws['A3']; a4 = ws['A4']\n" +
          "print('|'.join(str(x) for x in [a1.number_format, a1.font.name, a1.font.sz, a1.font.b, a1.font.i, a1.font.color.rgb, a2.fill.patternType, a2.fill.fgColor.rgb, a3.border.left.style, a3.border.bottom.style, a4.font.color.theme, ws['A5'].number_format]))" ) );

      using( var loaded = Workbook.Load( path ) )
      {
        var style = loaded.Worksheets[ 0 ].Cells[ "A1" ].Style;
        Assert.Equal( "#,##0.00", style.CustomFormat );
        Assert.True( style.Font.Bold );
        Assert.Equal( 14d, style.Font.Size );
        Assert.Equal( LineStyle.Thick, loaded.Worksheets[ 0 ].Cells[ "A3" ].Style.Borders[ BorderType.Left ].Style );
        Assert.Equal( ThemeColorType.Accent2, loaded.Worksheets[ 0 ].Cells[ "A4" ].Style.Font.ThemeColor.Type );
      }
    }
  

    [Fact]
    public void InsertDelete_RowsColumnsRanges_AutoFit()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var cells = worksheet.Cells;
        cells[ "A1" ].Value = 1;
        cells[ "A2" ].Value = 2;
        cells[ "A3" ].Value = 3;
        cells[ "B1" ].Value = "b1";
        cells[ "C1" ].Formula = "SUM(A1:A3)";

        // Inserting two rows before zero-based index 1 moves A2's value 2 down to A4 and leaves
        // A2:A3 empty. The SUM range grows from A1:A3 to A1:A5.
        worksheet.InsertRows( 1, 2 );
        Assert.Equal( 2d, Convert.ToDouble( cells[ "A4" ].Value ) );
        Assert.Null( cells[ "A2" ].Value );
        Assert.Equal( "=SUM(A1:A5)", cells[ "C1" ].Formula );

        // Deleting those two empty rows puts every value and the formula back where they were.
        worksheet.DeleteRows( 1, 2 );
        Assert.Equal( 2d, Convert.ToDouble( cells[ "A2" ].Value ) );
        Assert.Equal( "=SUM(A1:A3)", cells[ "C1" ].Formula );

        // Inserting column A shifts B1's text to C1 and the formula to D1, with its references
        // moved to B1:B3.
        worksheet.InsertColumns( 0 );
        Assert.Equal( "b1", cells[ "C1" ].Value );
        Assert.Equal( "=SUM(B1:B3)", cells[ "D1" ].Formula );
        // The column deleted here is the empty one just inserted, so the data moves back left.
        worksheet.DeleteColumns( 0 );
        Assert.Equal( "b1", cells[ "B1" ].Value );

        // Only column B shifts down by the two-row range, so B1's text lands in B3 while A1 stays.
        worksheet.InsertRange( "B1", "B2", InsertRangeShiftType.ShiftCellsDown );
        Assert.Equal( "b1", cells[ "B3" ].Value );
        Assert.Equal( 1d, Convert.ToDouble( cells[ "A1" ].Value ) );
        worksheet.DeleteRange( "B1", "B2", DeleteRangeShiftType.ShiftCellsUp );
        Assert.Equal( "b1", cells[ "B1" ].Value );

        cells[ "E1" ].Value = "A much longer text than the default column width holds";
        // AutoFit must widen column E past 30 width units to hold the long text.
        worksheet.Columns[ "E" ].AutoFit();
        Assert.True( worksheet.Columns[ "E" ].Width > 30, "AutoFit width " + worksheet.Columns[ "E" ].Width );
        cells[ "F5" ].Value = "tall";
        cells[ "F5" ].Style.Font.Size = 36;
        // Rows are zero-based here, so index 4 is row 5 with the 36-point text; openpyxl's
        // row_dimensions[5] names the same row one-based.
        worksheet.Rows[ 4 ].AutoFit();
        Assert.True( worksheet.Rows[ 4 ].Height > 30, "AutoFit height " + worksheet.Rows[ 4 ].Height );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\nprint(str(ws['A2'].value) + '|' + ws['C1'].value + '|' + str(ws.column_dimensions['E'].width > 30) + '|' + str(ws.row_dimensions[5].height > 30))" );
      // After the inserts and deletes undo each other, A2 is 2 again and C1 again holds
      // SUM(A1:A3).
      Assert.Equal( "2|=SUM(A1:A3)|True|True", output );
    }

    [Fact]
    public void CopyCutPaste_Clear_Merge_FindReplace()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var cells = worksheet.Cells;
        cells[ "A1" ].Value = "apple";
        cells[ "A2" ].Value = 5;
        cells[ "A2" ].Style.Font.Bold = true;
        cells[ "A3" ].Formula = "A2*2";

        // A plain copy carries value, style and formula. The relative reference A2*2 moves with it
        // to C2*2.
        cells[ "A1", "A3" ].CopyAndPasteTo( "C1" );
        Assert.Equal( "apple", cells[ "C1" ].Value );
        Assert.True( cells[ "C2" ].Style.Font.Bold );
        Assert.Equal( "=C2*2", cells[ "C3" ].Formula );

        // Values-only paste writes C2's 5 to E2 but not its bold font.
        cells[ "C1", "C3" ].CopyAndPasteTo( "E1", PasteOptions.Values );
        Assert.Equal( 5d, Convert.ToDouble( cells[ "E2" ].Value ) );
        Assert.False( cells[ "E2" ].Style.Font.Bold );

        // Cut empties the source cells, unlike copy.
        cells[ "E1", "E2" ].CutAndPasteTo( "G1" );
        Assert.Null( cells[ "E1" ].Value );
        Assert.Equal( "apple", cells[ "G1" ].Value );

        cells[ "G1", "G2" ].Clear( ClearOptions.Contents );
        Assert.Null( cells[ "G1" ].Value );

        // A second merge overlapping A5:C6 throws, leaving one merged area.
        cells[ "A5", "C6" ].MergeCells();
        Assert.Equal( 1, worksheet.MergedCells.Count );
        Assert.Throws<InvalidDataException>( () => cells[ "B6", "D7" ].MergeCells() );

        // Only A1 and C1 still hold "apple" (E1 was cut and G1 cleared), so two cells are
        // replaced.
        Assert.Equal( 2, worksheet.ReplaceContent( "apple", "pear" ) );
        Assert.Equal( "pear", cells[ "C1" ].Value );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      Assert.Equal( "A5:C6|pear|pear", TestHelpers.Openpyxl( path, "ws = wb.active\nprint(','.join(str(r) for r in ws.merged_cells.ranges) + '|' + ws['A1'].value + '|' + ws['C1'].value)" ) );
      using( var loaded = Workbook.Load( path ) )
      {
        var worksheet = loaded.Worksheets[ 0 ];
        Assert.Equal( 1, worksheet.MergedCells.Count );
        worksheet.Cells[ "A5", "C6" ].UnmergeCells();
        Assert.Equal( 0, worksheet.MergedCells.Count );
      }
    }
  

    [Fact]
    public void Tables_Pictures_Hyperlinks()
    {
      var path = TestHelpers.TempFile();
      // A 40 by 20 red PNG is written beside the workbook for the pictures.
      var imagePath = Path.Combine( Path.GetDirectoryName( path ), "red.png" );
      using( var bitmap = new System.Drawing.Bitmap( 40, 20 ) )
      {
        using( var graphics = System.Drawing.Graphics.FromImage( bitmap ) )
          graphics.Clear( System.Drawing.Color.Red );
        bitmap.Save( imagePath, System.Drawing.Imaging.ImageFormat.Png );
      }

      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var cells = worksheet.Cells;
        cells[ "A1" ].Value = "Name";
        cells[ "B1" ].Value = "Amount";
        cells[ "A2" ].Value = "x";
        cells[ "B2" ].Value = 10;
        cells[ "A3" ].Value = "y";
        cells[ "B3" ].Value = 20;
        var table = worksheet.Tables.Add( "Sales", "A1", "B3", TableStyle.TableStyleMedium2 );
        // Showing the total row adds a row under the data, so openpyxl reads the table range as
        // A1:B4.
        table.ShowTotalRow = true;
        table.Columns[ "Amount" ].TotalRowFunction = TotalRowFunction.Sum;
        Assert.Equal( 2, table.Columns.Count );

        // A picture placed at one cell uses a one-cell anchor; the next call, with two cells,
        // spans D6 to F9.
        var picture = worksheet.Pictures.Add( imagePath, "D2" );
        Assert.Equal( Anchor.OneCellAnchor, picture.AnchorType );
        worksheet.Pictures.Add( imagePath, "D6", "F9" );

        worksheet.Hyperlinks.Add( "https://example.com/", "H1" );
        worksheet.Hyperlinks.Add( "Sheet1!A1", "H2", 1, 1, "Back to top" );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\nt = ws.tables['Sales']\n" +
        "print('|'.join(str(x) for x in [t.ref, t.tableStyleInfo.name, t.totalsRowCount, len(ws._images), ws['H1'].hyperlink.target, ws['H2'].hyperlink.location, ws['H2'].value]))" );
      // The external link keeps its target, and the internal one keeps its location and the
      // display text written into H2.
      Assert.Equal( "A1:B4|TableStyleMedium2|1|2|https://example.com/|Sheet1!A1|Back to top", output );

      using( var loaded = Workbook.Load( path ) )
      {
        var worksheet = loaded.Worksheets[ 0 ];
        Assert.Equal( "Sales", worksheet.Tables[ 0 ].Name );
        Assert.Equal( 2, worksheet.Pictures.Count );
        Assert.Equal( 2, worksheet.Hyperlinks.Count );
        worksheet.Cells[ "A10" ].Value = "edited";
        // Table, both pictures and links must survive a load and a save under a new name,
        // alongside a new edit.
        loaded.SaveAs( path + ".2.xlsx" );
      }
      Assert.Equal( "A1:B4|2|edited", TestHelpers.Openpyxl( path + ".2.xlsx", "ws = wb.active\nprint(ws.tables['Sales'].ref + '|' + str(len(ws._images)) + '|' + ws['A10'].value)" ) );
    }
  

    [Fact]
    public void CustomTableStyle_StdDevTotal_AndNumberFormatsWithWords_Load()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = "Name";
        cells[ "B1" ].Value = "Amount";
        cells[ "A2" ].Value = "x";
        cells[ "B2" ].Value = 10;
        workbook.Worksheets[ 0 ].Tables.Add( "Sales", "A1", "B2", TableStyle.TableStyleMedium2 ).ShowTotalRow = true;
        cells[ "D1" ].Value = 1.5;
        cells[ "D1" ].Style.CustomFormat = "[Red]0.00";
        cells[ "D2" ].Value = 3;
        cells[ "D2" ].Style.CustomFormat = "0 \"days\"";
        workbook.Save();
      }
      // The table as another program writes it: a table style of its own and the standard stdDev
      // spelling.
      using( var zip = System.IO.Compression.ZipFile.Open( path, System.IO.Compression.ZipArchiveMode.Update ) )
      {
        using( var stream = System.Linq.Enumerable.Single( zip.Entries, e => e.FullName.StartsWith( "xl/tables/" ) ).Open() )
        {
          var xml = new StreamReader( stream ).ReadToEnd();
          stream.SetLength( 0 );
          using( var writer = new StreamWriter( stream ) )
            writer.Write( xml.Replace( "TableStyleMedium2", "MyOwnStyle" ).Replace( "name=\"Amount\"", "name=\"Amount\" totalsRowFunction=\"stdDev\"" ) );
        }
      }

      using( var loaded = Workbook.Load( path ) )
      {
        var worksheet = loaded.Worksheets[ 0 ];
        // The file spelling "stdDev" loads as StandardDeviation.
        Assert.Equal( TotalRowFunction.StandardDeviation, worksheet.Tables[ 0 ].Columns[ "Amount" ].TotalRowFunction );
        // Number formats holding a colour tag or quoted words must not disturb the stored values
        // 1.5 and 3.
        Assert.Equal( 1.5, worksheet.Cells[ "D1" ].Value );
        Assert.Equal( 3d, Convert.ToDouble( worksheet.Cells[ "D2" ].Value ) );
        loaded.SaveAs( path + ".2.xlsx" );
      }
      // The custom table style must not block the load, and the function is written back as
      // "stdDev".
      Assert.Equal( "stdDev|1.5", TestHelpers.Openpyxl( path + ".2.xlsx", "ws = wb.active\nprint(ws.tables['Sales'].tableColumns[1].totalsRowFunction + '|' + str(ws['D1'].value))" ) );
    }

    [Fact]
    public void PicturePositions_SurviveSaveAndLoad()
    {
      var path = TestHelpers.TempFile();
      var imagePath = Path.Combine( Path.GetDirectoryName( path ), "red.png" );
      using( var bitmap = new System.Drawing.Bitmap( 40, 20 ) )
        bitmap.Save( imagePath, System.Drawing.Imaging.ImageFormat.Png );
      // openpyxl writes a two-cell picture whose start marker has column and row offsets in EMU,
      // reading the PNG saved beside the workbook.
      TestHelpers.Python( path, "from openpyxl.drawing.image import Image\n" +
        "from openpyxl.drawing.spreadsheet_drawing import TwoCellAnchor, AnchorMarker\n" +
        "wb = openpyxl.Workbook(); ws = wb.active; img = Image(sys.argv[1].replace('book.xlsx', 'red.png'))\n" +
        "img.anchor = TwoCellAnchor(_from=AnchorMarker(col=3, colOff=304800, row=5, rowOff=190500), to=AnchorMarker(col=5, row=8))\n" +
        "ws.add_image(img); wb.save(sys.argv[1])" );

      // The offsets of a loaded two-cell picture, and a picture placed 12 inches from the left,
      // are written back as they were and read again.
      using( var loaded = Workbook.Load( path ) )
      {
        // Places a new picture at an absolute position, and the saved file must keep both this
        // position and the loaded picture's offsets.
        loaded.Worksheets[ 0 ].Pictures.Add( imagePath ).AbsolutePosition = new Position( 12, 1 );
        loaded.SaveAs( path + ".2.xlsx" );
      }
      // The absolute picture reloads with X = 12 to three decimals.
      using( var reloaded = Workbook.Load( path + ".2.xlsx" ) )
        Assert.Equal( 12d, System.Linq.Enumerable.Single( reloaded.Worksheets[ 0 ].Pictures, p => p.AnchorType == Anchor.AbsoluteAnchor ).AbsolutePosition.X, 3 );
      // At 914400 EMU per inch, 12 inches is 10972800. The loaded picture's offsets 304800 and
      // 190500 must be written back unchanged. The sort makes the order of the two anchors
      // irrelevant.
      Assert.Equal( "10972800|304800,190500", TestHelpers.Openpyxl( path + ".2.xlsx", "anchors = [i.anchor for i in wb.active._images]\n" +
        "print('|'.join(sorted(str(a.pos.x) if hasattr(a, 'pos') else '%d,%d' % (a._from.colOff, a._from.rowOff) for a in anchors)))" ) );
    }

    [Fact]
    public void DeletingRows_RemovesAPictureTheyCover_AndLeavesOneAboveThemAlone()
    {
      var imagePath = TestHelpers.TempFile( ".png" );
      using( var bitmap = new System.Drawing.Bitmap( 40, 20 ) )
        bitmap.Save( imagePath, System.Drawing.Imaging.ImageFormat.Png );
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var above = worksheet.Pictures.Add( imagePath, "B2", "C4" );
        worksheet.Pictures.Add( imagePath, "B10", "C12" );

        // Zero-based index 9 with count 3 deletes rows 10 to 12. The picture covering B10:C12
        // loses all its rows and is removed, while the picture above keeps its C4 end.
        worksheet.DeleteRows( 9, 3 );

        Assert.Equal( 1, worksheet.Pictures.Count );
        Assert.Equal( "C4", above.AnchorPosition.EndingElement.Address );
      }
    }

    [Fact]
    public void DataValidation_Notes_Comments()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var cells = worksheet.Cells;
        // One rule covers A1:A3. A1 = 5 passes, A2 = 50 fails, and the empty A3 passes, so only A2
        // is reported.
        cells[ "A1", "A3" ].DataValidation = DataValidation.Create( ValidationType.WholeNumber ).SetRange( 1, 10 ).SetError( "Wrong", "1 to 10 only" );
        cells[ "A1" ].Value = 5;
        cells[ "A2" ].Value = 50;
        Assert.True( cells[ "A1" ].GetValidationResult() );
        Assert.False( cells[ "A2" ].GetValidationResult() );
        Assert.Equal( new[] { "A2" }, worksheet.DataValidations.GetValidationResults().ConvertAll( cell => cell.Address ) );

        var note = worksheet.Annotations.AddNote( new FormattedText( "Check this value" ), "B2", false );
        Assert.Equal( "Check this value", note.Text );
        var comment = worksheet.Annotations.AddComment( "First remark", "C3" );
        var reply = worksheet.Annotations.AddComment( "A reply", "C3" );
        Assert.Equal( 2, worksheet.Annotations.Comments[ "C3" ].Count );
        // The two comments on C3 form one thread, so the note and the thread count as two
        // annotations.
        Assert.Equal( 2, worksheet.Annotations.Count );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\ndv = ws.data_validations.dataValidation[0]\n" +
        "print('|'.join(str(x) for x in [dv.type, dv.operator, dv.formula1, dv.formula2, dv.sqref, ws['B2'].comment.text, 'First remark' in ws['C3'].comment.text]))" );
      // openpyxl reads the thread as a single comment whose text contains the first remark.
      Assert.Equal( "whole|None|1|10|A1:A3|Check this value|True", output );

      using( var loaded = Workbook.Load( path ) )
      {
        var worksheet = loaded.Worksheets[ 0 ];
        // Indexing by cell returns the annotation; a note has to be cast to Note to read its text.
        Assert.Equal( "Check this value", ( ( Note )worksheet.Annotations[ "B2" ] ).Text );
        Assert.Equal( "A reply", worksheet.Annotations.Comments[ "C3" ][ 1 ].Text );
        Assert.False( worksheet.Cells[ "A2" ].GetValidationResult() );
        worksheet.Annotations.Remove( "B2" );
        // After removal, indexing the cell gives null.
        Assert.Null( worksheet.Annotations[ "B2" ] );
        worksheet.Annotations.AddNote( new FormattedText( "Second note" ), "D4", false );
        // Save writes back to the loaded path: B2 must lose its note, D4 gain one, and the comment
        // thread on C3 stay.
        loaded.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      Assert.Equal( "None|Second note|True", TestHelpers.Openpyxl( path, "ws = wb.active\nprint('|'.join(str(x) for x in [ws['B2'].comment, ws['D4'].comment.text, 'A reply' in ws['C3'].comment.text or 'First remark' in ws['C3'].comment.text]))" ) );
    }

    [Fact]
    public void NoteAndCommentAnchors_EndPastTheirCell_AndSavingKeepsTheNoteSize()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var annotations = workbook.Worksheets[ 0 ].Annotations;
        var note = annotations.AddNote( new FormattedText( "note" ), "B2", false );
        note.Width = 150;
        annotations.AddComment( "remark", "E6" );
        workbook.Save();
        // Saving must leave the note's set width as it was.
        Assert.Equal( 150d, note.Width, 3 );
      }

      // Reads the Anchor text of each shape in the notes drawing, the note first and then the
      // comment.
      var anchors = System.Text.RegularExpressions.Regex.Matches( TestHelpers.Part( path, "xl/drawings/vmlDrawing" ), "<x:Anchor>([^<]*)</x:Anchor>" );
      // Both anchors must end past their own cell. The comment's anchor is compared with its
      // trailing space, as written.
      Assert.Equal( "2, 0, 1, 0, 4, 54, 4, 19|5, 12, 5, 0, 7, 17, 9, 14 ", string.Join( "|", anchors.Cast<System.Text.RegularExpressions.Match>().Select( match => match.Groups[ 1 ].Value ) ) );
    }

    [Fact]
    public void NoteSize_IsWrittenWithADecimalPoint_UnderACommaCulture()
    {
      var path = TestHelpers.TempFile();
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      // de-DE would format 100.5 as "100,5"; the note's style text must still use a decimal point.
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "de-DE" );
      try
      {
        using( var workbook = Workbook.Create( path ) )
        {
          workbook.Worksheets[ 0 ].Annotations.AddNote( new FormattedText( "note" ), "A1", false ).Width = 100.5;
          workbook.Save();
        }
      }
      finally
      {
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
      }

      Assert.Contains( "width:100.5pt;", TestHelpers.Part( path, "xl/drawings/vmlDrawing" ) );
    }

    [Fact]
    public void LoadedNote_TakesItsHexFillColour_BesideAComment()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Annotations.AddNote( new FormattedText( "note" ), "A1", false );
        workbook.Worksheets[ 0 ].Annotations.AddComment( "remark", "B1" );
        workbook.Save();
      }
      // Fill colours as Excel writes them for a coloured note and for a comment.
      TestHelpers.Part( path, "xl/drawings/vmlDrawing", xml => xml.Replace( "infoBackground [80]", "#ffcc00" ) );

      // The hex colour ffcc00 loads with a full alpha byte as 0xFFFFCC00.
      using( var loaded = Workbook.Load( path ) )
        Assert.Equal( unchecked( ( int )0xFFFFCC00 ), ( ( Note )loaded.Worksheets[ 0 ].Annotations[ "A1" ] ).BackgroundColor.Value.ToArgb() );
    }
  

    [Fact]
    public void DateValidation_StoresTheSpreadsheetSerial()
    {
      var path = TestHelpers.TempFile();
      var date = new DateTime( 2024, 1, 1 );
      using( var workbook = Workbook.Create( path ) )
      {
        // A DateTime value is stored as a serial day number, which openpyxl reads back as
        // formula1.
        workbook.Worksheets[ 0 ].Cells[ "A1" ].DataValidation = DataValidation.Create( ValidationType.Date, DataComparisonType.GreaterThan ).SetValue( date );
        workbook.Save();
      }

      Assert.Equal( "45292", TestHelpers.Openpyxl( path, "print(wb.active.data_validations.dataValidation[0].formula1)" ) );
      // On load the serial is turned back into the same DateTime.
      using( var loaded = Workbook.Load( path ) )
        Assert.Equal( date, loaded.Worksheets[ 0 ].DataValidations[ 0 ].Value );
    }

    [Fact]
    public void Protection_PageLayout_Breaks_FreezePanes_Zoom()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        worksheet.Cells[ "A1" ].Value = "locked";
        // A wrong password throws and leaves the sheet protected.
        worksheet.Protect( new WorksheetProtection { AllowFormatCells = true }, "secret" );
        Assert.True( worksheet.IsProtected );
        Assert.Throws<InvalidOperationException>( () => worksheet.Unprotect( "wrong" ) );
        Assert.True( worksheet.IsProtected );
        workbook.Protect( new WorkbookProtection { ProtectStructure = true }, "book" );

        var layout = worksheet.PageLayout;
        layout.Orientation = OrientationType.Landscape;
        layout.PaperSize = PaperSizeType.A4;
        layout.Margins.Left = 1.25;
        layout.InsertPageBreakRow( 20 );
        layout.InsertPageBreakColumn( 5 );

        worksheet.SheetView.FrozenRows = 1;
        worksheet.SheetView.FrozenColumns = 2;
        worksheet.SheetView.ZoomScale = 150;
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\n" +
        "print('|'.join(str(x) for x in [ws.protection.sheet, ws.protection.formatCells, ws.page_setup.orientation, ws.page_setup.paperSize, ws.page_margins.left, [b.id for b in ws.row_breaks.brk], [b.id for b in ws.col_breaks.brk], ws.freeze_panes, ws.sheet_view.zoomScale, wb.security.lockStructure]))" );
      // AllowFormatCells writes formatCells as false, since in the file true means formatting is
      // locked. One frozen row and two frozen columns give the top-left pane C2. The paper size is
      // written by its number in the format.
      Assert.Equal( "True|False|landscape|9|1.25|[20]|[5]|C2|150|True", output );

      using( var loaded = Workbook.Load( path ) )
      {
        var worksheet = loaded.Worksheets[ 0 ];
        Assert.True( worksheet.IsProtected );
        Assert.Equal( PaperSizeType.A4, worksheet.PageLayout.PaperSize );
        Assert.Equal( 1.25, worksheet.PageLayout.Margins.Left );
        Assert.Equal( 2, worksheet.SheetView.FrozenColumns );
        // After load, the password given here still unprotects the sheet.
        worksheet.Unprotect( "secret" );
        Assert.False( worksheet.IsProtected );
      }
    }

    [Fact]
    public void PageBreakRow_PastRow16384_IsAccepted()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var layout = workbook.Worksheets[ 0 ].PageLayout;
        // A row break past 16384 is accepted. A column break there throws, since a sheet has at
        // most 16384 columns.
        layout.InsertPageBreakRow( 20000 );
        Assert.Contains( 20000, layout.RowBreaks );
        Assert.Throws<InvalidDataException>( () => layout.InsertPageBreakColumn( 20000 ) );
      }
    }

    [Fact]
    public void LikeColumnsApart_AreWrittenApart()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        // A and C have equal widths, but B lies between them, so they must be written as the
        // separate ranges 1-1 and 3-3 and not as one range 1-3.
        workbook.Worksheets[ 0 ].Columns[ "A" ].Width = 20;
        workbook.Worksheets[ 0 ].Columns[ "C" ].Width = 20;
        workbook.Save();
      }

      Assert.Equal( "1-1|3-3", TestHelpers.Openpyxl( path, "print('|'.join('%d-%d' % (d.min, d.max) for d in wb.active.column_dimensions.values()))" ) );
    }

    [Fact]
    public void LoadedExtLst_IsWrittenLast_AfterTheNotesDrawing()
    {
      var path = TestHelpers.TempFile();
      TestHelpers.Python( path, "wb = openpyxl.Workbook(); wb.active['A1'] = 5; wb.save(sys.argv[1])" );
      // Appends an extLst element after openpyxl has written the sheet.
      TestHelpers.Part( path, "xl/worksheets/sheet1.xml", xml => xml.Replace( "</worksheet>", "<extLst><ext uri=\"{XCEED-TEST}\"><kept/></ext></extLst></worksheet>" ) );

      using( var loaded = Workbook.Load( path ) )
      {
        // Adding a note adds a drawing reference to the sheet. The schema wants it before extLst,
        // which the validator checks, and the Contains check below shows extLst is kept.
        loaded.Worksheets[ 0 ].Annotations.AddNote( new FormattedText( "note" ), "C1", false );
        loaded.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      Assert.Contains( "{XCEED-TEST}", TestHelpers.Part( path, "xl/worksheets/sheet1.xml" ) );
    }
  

    [Fact]
    public void Import_DataTable_Collections_Arrays_Csv()
    {
      var path = TestHelpers.TempFile();
      var csvPath = Path.Combine( Path.GetDirectoryName( path ), "data.csv" );
      // The CSV is separated by semicolons and has a header line and two data lines.
      File.WriteAllText( csvPath, "item;qty\npen;3\nink;1.5\n" );

      var table = new System.Data.DataTable();
      table.Columns.Add( "Name", typeof( string ) );
      table.Columns.Add( "Age", typeof( int ) );
      table.Rows.Add( "Ann", 31 );
      table.Rows.Add( "Bob", 42 );

      using( var workbook = Workbook.Create( path ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        // The count is the number of data rows, two, not counting the header row shown in A1:B1.
        Assert.Equal( 2, worksheet.ImportData( table, new DataTableImportOptions { IsColumnNamesShown = true, DestinationTopLeftAddress = "A1" } ) );
        worksheet.ImportData( new List<int> { 7, 8, 9 }, new ImportOptions { DestinationTopLeftAddress = "D1" } );
        worksheet.ImportData( new object[ , ] { { 1, "x" }, { 2, "y" } }, new ImportOptions { DestinationTopLeftAddress = "F1" } );
        worksheet.ImportData( new Dictionary<string, int> { { "k", 5 } }, new ImportOptions { DestinationTopLeftAddress = "H1" } );
        // Here the count is three, so the CSV header line is counted with the data lines.
        Assert.Equal( 3, worksheet.ImportData( csvPath, new CSVImportOptions { Separator = ";", DestinationTopLeftAddress = "J1" } ) );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\n" +
        "print('|'.join(str(ws[c].value) for c in ['A1','B1','A2','B3','D1','D3','F2','G2','H1','J1','K3']))" );
      // The list fills D1:D3 downward, the 2-D array fills F1:G2, the dictionary puts its value 5
      // in H1, and "1.5" from the CSV lands in K3.
      Assert.Equal( "Name|Age|Ann|42|7|9|2|y|5|item|1.5", output );
    }
  

    [Fact]
    public void Import_ListsWithNullEntries()
    {
      using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        // A null entry still takes its row, so three rows are counted and "b" lands in B3 with B2
        // empty.
        Assert.Equal( 3, worksheet.ImportData( new System.Collections.ArrayList { 1, null, 3 }, new ImportOptions { DestinationTopLeftAddress = "A1" } ) );
        Assert.Equal( 3, worksheet.ImportData( new List<string> { "a", null, "b" }, new ImportOptions { DestinationTopLeftAddress = "B1" } ) );
        Assert.Null( worksheet.Cells[ "B2" ].Value );
        Assert.Equal( "b", worksheet.Cells[ "B3" ].Value );
      }
    }

    [Fact]
    public void Example_WritesXlsxFromCsv_WithSumFormula()
    {
      var path = TestHelpers.TempFile();
      var csvPath = Path.Combine( Path.GetDirectoryName( path ), "input.csv" );
      File.WriteAllText( csvPath, "name,amount,price\nx,10,1.5\ny,32,2.25\n" );

      // The example program returns 0 after reading the CSV and writing the workbook with a sums
      // row.
      Assert.Equal( 0, Examples.WorkbooksExample.Run( new[] { csvPath, path } ) );

      TestHelpers.AssertValidOpenXml( path );
      var output = TestHelpers.Openpyxl( path, "ws = wb.active\nprint('|'.join(str(ws[c].value) for c in ['A1','B2','B3','B4','C4']))\n" +
        "wb2 = openpyxl.load_workbook(sys.argv[1], data_only=True)\nprint(str(wb2.active['B4'].value) + '|' + str(wb2.active['C4'].value))" );
      // The first load reads the SUM formulas. The data_only load reads their cached results, 10 +
      // 32 = 42 and 1.5 + 2.25 = 3.75, so the example stored calculated values too.
      Assert.Equal( "name|10|32|=SUM(B1:B3)|=SUM(C1:C3)\n42|3.75", output );
    }

    [Fact]
    public void MergeStyles_KeepsTheOriginalsPredefinedFormat()
    {
      var original = new Style { PredefinedNumberFormatId = 14 };
      var other = new Style { CustomFormat = "0.00" };

      // The original's predefined format id wins over the other style's custom format, which is
      // not copied in.
      Styles.MergeStyles( original, other );

      Assert.Equal( 14, original.PredefinedNumberFormatId );
      Assert.Equal( string.Empty, original.CustomFormat );
    }

    [Fact]
    public void InlineStringAndIsoDateCells_Load()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1" ].Value = "x";
        workbook.Save();
      }
      // Adds an inline-string cell and an ISO date cell, as other writers produce them, after the
      // library saved the sheet.
      TestHelpers.Part( path, "xl/worksheets/sheet1.xml", xml => xml.Replace( "</sheetData>",
        "<row r=\"2\"><c r=\"A2\" t=\"inlineStr\"><is><t>Inline</t></is></c><c r=\"B2\" t=\"d\"><v>2024-01-15T12:00:00</v></c></row></sheetData>" ) );

      var saved = new MemoryStream();
      using( var loaded = Workbook.Load( path ) )
      {
        Assert.Equal( "Inline", loaded.Worksheets[ 0 ].Cells[ "A2" ].Value );
        Assert.Equal( new DateTime( 2024, 1, 15, 12, 0, 0 ), loaded.Worksheets[ 0 ].Cells[ "B2" ].Value );
        // The inline string must be written back in a form that loads again as the same text.
        loaded.SaveAs( saved );
      }

      saved.Position = 0;
      using( var reloaded = Workbook.Load( saved ) )
        Assert.Equal( "Inline", reloaded.Worksheets[ 0 ].Cells[ "A2" ].Value );
    }

    [Fact]
    public void FormulaEngine_TableColumn_TakesEveryDataRow()
    {
      using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "C1" ].Value = "Qty";
        cells[ "C2" ].Value = 2;
        cells[ "C3" ].Value = 5;
        var table = workbook.Worksheets[ 0 ].Tables.Add( "Sales", "C1", "C3", TableStyle.TableStyleMedium2 );
        var engine = new Formulas.FormulaEngine( workbook );

        // The table column reference sums the data rows C2:C3: 2 + 5 = 7.
        Assert.Equal( 7d, engine.Evaluate( workbook.Worksheets[ 0 ], "=SUM(Sales[Qty])" ) );
        table.ShowTotalRow = true;
        // Showing the total row adds a row to the table, but the column reference still covers
        // only the data rows, so the sum stays 7.
        Assert.Equal( 7d, engine.Evaluate( workbook.Worksheets[ 0 ], "=SUM(Sales[Qty])" ) );
      }
    }

    [Fact]
    public void TableNames_AreUniqueInTheWorkbook()
    {
      using( var workbook = Workbook.Create( TestHelpers.TempFile() ) )
      {
        var second = workbook.Worksheets.Add( "Second" );
        workbook.Worksheets[ 0 ].Tables.Add( "Sales", "A1", "B3" );

        // Table names are unique across the whole workbook, not only within one sheet.
        Assert.Throws<InvalidDataException>( () => second.Tables.Add( "Sales", "A1", "B3" ) );
        // Copying a sheet gives its table a different name, so the copy does not break that rule.
        Assert.NotEqual( "Sales", workbook.Worksheets.Copy( workbook.Worksheets[ 0 ].Name ).Tables[ 0 ].Name );
      }
    }
  }
}
