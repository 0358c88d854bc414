/*
 * Checks the workbook rules that other features depend on, using small workbooks built in memory
 * or in a fresh temporary file from TestHelpers. Each test edits cells, ranges, validations,
 * annotations or charts and then checks one of three things: the object model directly, the file
 * reloaded with Workbook.Load, or the saved package read by openpyxl and the Open XML validator.
 * The constructor unlocks the library before each test. The last test alone runs Workbook.Create
 * in a separate application domain, where that unlock has not happened.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET.Tests
{
  /// <summary>
  /// The rules the jobs rest on: formula references across deletions, merged areas across
  /// deletions, rich text splitting, saving twice, comment threads in the file, and the licence
  /// check inside Workbook().
  /// </summary>
  public class RuleTests
  {
    /// <summary>
    /// xUnit creates a new instance for every test, so this unlock runs before each test in the
    /// class; the application-domain test shows that Workbook.Create throws a LicenseException
    /// where no unlock was made.
    /// </summary>
    public RuleTests()
    {
      TestHelpers.Unlock();
    }

    [Fact]
    public void DeletingRows_ShiftsReferencesBelow_AndBreaksReferencesIntoThem()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        var cells = worksheet.Cells;
        // Fills A1:A6 with 1 to 6, so each sum and reference shift below can be traced by value.
        for( int rowId = 0; rowId < 6; rowId++ )
          cells[ rowId, 0 ].Value = rowId + 1;
        cells[ "C1" ].Formula = "A6*2";
        cells[ "C2" ].Formula = "A3+1";
        cells[ "C6" ].Formula = "SUM(A1:A6)";

        // Deletes two rows starting at zero-based index 2, which are rows 3 and 4 holding 3 and 4.
        // References below them move up by two, a reference into them becomes #REF!, and a range
        // spanning them shrinks.
        worksheet.DeleteRows( 2, 2 );

        Assert.Equal( "=A4*2", cells[ "C1" ].Formula );
        // C2 pointed at A3, one of the deleted rows, so its reference turns into #REF! while the
        // rest of the formula is kept.
        Assert.Equal( "=#REF!+1", cells[ "C2" ].Formula );
        // C6 moves up to C4 with the deleted rows, and SUM(A1:A6) shrinks to A1:A4.
        Assert.Equal( "=SUM(A1:A4)", cells[ "C4" ].Formula );
        cells[ "C4" ].CalculateFormula();
        // The shrunk range now holds 1, 2, 5 and 6, the values left after the two rows went.
        Assert.Equal( 1d + 2 + 5 + 6, Convert.ToDouble( cells[ "C4" ].Value ) );

        // Inserting one column at index 0 shifts every cell right, so C1's formula lands in D1 and
        // its reference A4 becomes B4.
        worksheet.InsertColumns( 0, 1 );
        Assert.Equal( "=B4*2", cells[ "D1" ].Formula );
      }
    }

    [Fact]
    public void DeletingRowsOrColumns_ShrinksOrDropsMergedAreas()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        worksheet.Cells[ "A1", "B4" ].MergeCells();
        worksheet.Cells[ "D1", "D2" ].MergeCells();

        // Deleting five rows from zero-based index 2 removes rows 3 to 7. A1:B4 loses its lower
        // two rows and is kept as A1:B2.
        worksheet.DeleteRows( 2, 5 );
        Assert.Equal( "A1:B2", worksheet.MergedCells[ 0 ].StartingElement.Address + ":" + worksheet.MergedCells[ 0 ].EndingElement.Address );

        // Column index 3 is D, so the D1:D2 merged area loses every cell and is dropped, leaving
        // only A1:B2.
        worksheet.DeleteColumns( 3 );
        Assert.Equal( 1, worksheet.MergedCells.Count );
      }
    }

    [Fact]
    public void FormatText_SplitsRuns_AndKeepsEqualTextsInOneSharedString()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = "abcdef";
        // The arguments act as start and length: the italic font covers "bc", leaving runs "a",
        // "bc" and "def".
        cells[ "A1" ].FormatText( new Font { Italic = true }, 1, 2 );
        // Bold over start 2 and length 3 ("cde") splits "bc" into "b" and "c" and splits "def"
        // into "de" and "f". The new font replaces the old one on the covered runs, so "c" loses
        // its italic and only "b" keeps it.
        var runs = cells[ "A1" ].FormatText( new Font { Bold = true }, 2, 3 );
        Assert.Equal( new[] { "a", "b", "c", "de", "f" }, runs.Select( run => run.Text ) );
        Assert.Equal( new[] { false, true, false, false, false }, runs.Select( run => run.Font.Italic ) );
        Assert.Equal( new[] { false, false, true, true, false }, runs.Select( run => run.Font.Bold ) );
        // Start 4 plus length 5 runs past the six characters, so the call throws instead of
        // clipping.
        Assert.Throws<ArgumentOutOfRangeException>( () => cells[ "A1" ].FormatText( new Font(), 4, 5 ) );

        cells[ "B1" ].Value = "same";
        cells[ "B2" ].Value = "same";
        cells[ "B3" ].Value = "other";
        workbook.Save();
      }

      using( var zip = ZipFile.OpenRead( path ) )
      using( var reader = new StreamReader( zip.GetEntry( "xl/sharedStrings.xml" ).Open() ) )
      {
        var sharedStrings = reader.ReadToEnd();
        // Splitting on the quoted text and subtracting one counts its occurrences, so B1 and B2
        // must share one shared-string entry.
        Assert.Equal( 1, sharedStrings.Split( new[] { ">same<" }, StringSplitOptions.None ).Length - 1 );
      }
      // openpyxl reads the rich-text cell as plain text, so the runs must join back into the
      // original "abcdef".
      Assert.Equal( "abcdef|same|same|other", TestHelpers.Openpyxl( path, "ws = wb.active\nprint('|'.join(str(ws[c].value) for c in ['A1','B1','B2','B3']))" ) );
    }

    [Fact]
    public void RichTextWithAHalfPointSize_LoadsWithThatSize()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1" ].Value = "abc";
        // A half-point size is checked because writing or reading the size as a whole number would
        // load 10 or 11 instead.
        workbook.Worksheets[ 0 ].Cells[ "A1" ].FormatText( new Font { Size = 10.5 }, 0, 1 );
        workbook.Save();
      }

      using( var loaded = Workbook.Load( path ) )
        Assert.Equal( 10.5, ( ( FormattedTextList )loaded.Worksheets[ 0 ].Cells[ "A1" ].Value )[ 0 ].Font.Size );
    }

    [Fact]
    public void CopyingOntoAnOverlappingDestination_PastesTheOriginalValues()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        for( int rowId = 0; rowId < 3; rowId++ )
          cells[ rowId, 0 ].Value = rowId + 1;

        // The source A1:A3 and the destination A2:A4 overlap. Reading the source values before
        // writing gives 1, 1, 2, 3. Copying cell by cell from the live sheet would give 1, 1, 1,
        // 1.
        cells[ "A1", "A3" ].CopyAndPasteTo( "A2" );

        Assert.Equal( new[] { 1d, 1, 2, 3 }, Enumerable.Range( 0, 4 ).Select( rowId => Convert.ToDouble( cells[ rowId, 0 ].Value ) ) );
      }
    }

    [Fact]
    public void TransposedPaste_TurnsAColumnIntoARowAtTheTarget()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A2" ].Value = "top";
        cells[ "A3" ].Value = "bottom";

        // Transpose turns the two-row column A2:A3 into a two-column row starting at D5, so A3
        // lands in E5.
        cells[ "A2", "A3" ].CopyAndPasteTo( "D5", PasteOptions.All | PasteOptions.Transpose );

        Assert.Equal( "top|bottom", cells[ "D5" ].Value + "|" + cells[ "E5" ].Value );
      }
    }

    [Fact]
    public void ClearedStyle_IsEditedWithoutChangingTheDefaultStyle()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        cells[ "A1" ].Value = 1;
        cells[ "A1" ].Style.Font.Bold = true;
        // Clearing styles returns A1 to the default style, and the alignment edited next must go
        // to a style of A1's own. B1 keeps the default, and openpyxl reports it as None.
        cells[ "A1" ].Clear( ClearOptions.Styles );
        cells[ "A1" ].Style.Alignment.Horizontal = HorizontalAlignment.Center;
        cells[ "B1" ].Value = 2;
        workbook.Save();
      }

      Assert.Equal( "center|None", TestHelpers.Openpyxl( path, "ws = wb.active\nprint(str(ws['A1'].alignment.horizontal) + '|' + str(ws['B1'].alignment.horizontal))" ) );
    }

    [Fact]
    public void ListValidation_KeepsItsInCellDropdownShown()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1" ].DataValidation = DataValidation.Create( ValidationType.List ).SetValue( "\"Yes,No\"" );
        workbook.Save();
      }

      // In the file, showDropDown set to true hides the in-cell list. openpyxl reading None means
      // the attribute is left out, so the dropdown stays visible, and InCellDropdown loads as
      // true.
      Assert.Equal( "None", TestHelpers.Openpyxl( path, "print(wb.active.data_validations.dataValidation[0].showDropDown)" ) );
      using( var loaded = Workbook.Load( path ) )
        Assert.True( loaded.Worksheets[ 0 ].DataValidations[ 0 ].InCellDropdown );
    }

    [Fact]
    public void DateValidationSetFromDateTexts_IsSavedAsDateSerials()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        workbook.Worksheets[ 0 ].Cells[ "A1", "A2" ].DataValidation = DataValidation.Create( ValidationType.Date ).SetRange( "2024-01-01", "2024-12-31" );
        workbook.Save();
      }

      // The two date texts are parsed and written as serial day numbers, which openpyxl reads back
      // as formula1 and formula2.
      Assert.Equal( "45292|45657", TestHelpers.Openpyxl( path, "dv = wb.active.data_validations.dataValidation[0]\nprint(dv.formula1 + '|' + dv.formula2)" ) );
    }

    [Fact]
    public void ValidationOfTwoCells_IsDroppedWhenBothCellsLoseIt()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var cells = workbook.Worksheets[ 0 ].Cells;
        // One rule object is given to two cells; the Same assertion shows a cell returns that
        // instance itself, not a copy.
        var rule = DataValidation.Create( ValidationType.WholeNumber ).SetRange( 1, 10 );
        cells[ "A1" ].DataValidation = rule;
        cells[ "B1" ].DataValidation = rule;
        Assert.Same( rule, cells[ "A1" ].DataValidation );

        // The rule is dropped only once its last cell loses it; clearing A1 alone would still
        // leave it on B1.
        cells[ "A1" ].DataValidation = null;
        cells[ "B1" ].DataValidation = null;

        Assert.Equal( 0, workbook.Worksheets[ 0 ].DataValidations.Count() );
      }
    }

    [Fact]
    public void RemovingValidationsOnALargerRange_DropsTheRuleItEmpties()
    {
      using( var workbook = Workbook.Create( new MemoryStream() ) )
      {
        var worksheet = workbook.Worksheets[ 0 ];
        worksheet.Cells[ "A1", "A3" ].DataValidation = DataValidation.Create( ValidationType.WholeNumber ).SetRange( 1, 10 );
        // A1 is empty and still passes the whole-number rule.
        Assert.True( worksheet.Cells[ "A1" ].GetValidationResult() );

        // The removal range A1:A5 is larger than the rule's A1:A3 and still empties it, so the
        // rule is removed and not kept with no cells.
        worksheet.DataValidations.RemoveValidationsOnRange( "A1:A5" );

        Assert.Equal( 0, worksheet.DataValidations.Count() );
      }
    }

    [Fact]
    public void SavingTwice_RewritesTheFileFromItsLastState()
    {
      var path = TestHelpers.TempFile();
      var workbook = Workbook.Create( path );
      workbook.Worksheets[ 0 ].Cells[ "A1" ].Value = "first";
      workbook.Worksheets[ 0 ].Hyperlinks.Add( "https://example.com/a", "B1" );
      // Two saves in a row: the second rewrites the package from the workbook's current state. The
      // validator and openpyxl then check the file the second save produced.
      workbook.Save();
      workbook.Save();

      TestHelpers.AssertValidOpenXml( path );
      Assert.Equal( "first|https://example.com/a", TestHelpers.Openpyxl( path, "ws = wb.active\nprint(ws['A1'].value + '|' + ws['B1'].hyperlink.target)" ) );
    }

    [Fact]
    public void CommentReplies_NameTheFirstCommentOfTheirThread()
    {
      var path = TestHelpers.TempFile();
      using( var workbook = Workbook.Create( path ) )
      {
        var annotations = workbook.Worksheets[ 0 ].Annotations;
        annotations.AddComment( "question", "A1" );
        annotations.AddComment( "answer", "A1" );
        annotations.AddComment( "thanks", "A1" );
        // A cell holding a comment thread refuses a note; Throws<Exception> requires that exact
        // exception type.
        Assert.Throws<Exception>( () => annotations.AddNote( new FormattedText( "note" ), "A1" ) );
        workbook.Save();
      }

      using( var loaded = Workbook.Load( path ) )
      {
        var thread = loaded.Worksheets[ 0 ].Annotations.Comments[ "A1" ];
        Assert.Equal( new[] { "question", "answer", "thanks" }, thread.Select( comment => comment.Text ) );
        // The first comment starts the thread and replies to nothing.
        Assert.Null( thread[ 0 ].RepliedId );
        // Every reply names the first comment's Id, not the comment just before it.
        Assert.All( thread.Skip( 1 ), comment => Assert.Equal( thread[ 0 ].Id, comment.RepliedId ) );
        // The DateTime texts are compared ordinally, so the first comment must not carry a later
        // stamp than the last one.
        Assert.True( string.CompareOrdinal( thread[ 0 ].DateTime, thread[ 2 ].DateTime ) <= 0 );
      }
    }

    [Fact]
    public void ChartOfALoadedFile_IsWrittenBackAsAChart()
    {
      var path = TestHelpers.TempFile();
      // openpyxl writes a workbook with one bar chart over A1:A4, a file the library did not
      // produce.
      TestHelpers.Python( path, "from openpyxl.chart import BarChart, Reference\nwb = openpyxl.Workbook(); ws = wb.active\n" +
        "for i in range(1, 5): ws.cell(i, 1, i * 2)\nchart = BarChart(); chart.add_data(Reference(ws, min_col=1, min_row=1, max_row=4)); ws.add_chart(chart, 'C2')\nwb.save(sys.argv[1])" );

      using( var workbook = Workbook.Load( path ) )
      {
        // The loaded chart is counted among the worksheet's Pictures.
        Assert.Equal( 1, workbook.Worksheets[ 0 ].Pictures.Count );
        workbook.Worksheets[ 0 ].Cells[ "A6" ].Value = 10;
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      // openpyxl must still find exactly one chart after an unrelated cell edit and save.
      Assert.Equal( "1|10", TestHelpers.Openpyxl( path, "ws = wb.active\nprint(str(len(ws._charts)) + '|' + str(ws['A6'].value))" ) );
    }

    [Fact]
    public void TwoChartsOfALoadedFile_AreWrittenBackOnceEach()
    {
      var path = TestHelpers.TempFile();
      TestHelpers.Python( path, "from openpyxl.chart import BarChart, LineChart, Reference\nwb = openpyxl.Workbook(); ws = wb.active\n" +
        "for i in range(1, 5): ws.cell(i, 1, i * 2)\nfor chart, anchor in ((BarChart(), 'C2'), (LineChart(), 'C20')):\n  chart.add_data(Reference(ws, min_col=1, min_row=1, max_row=4)); ws.add_chart(chart, anchor)\nwb.save(sys.argv[1])" );

      using( var workbook = Workbook.Load( path ) )
      {
        // Both charts load, one bar and one line, each counted once among the Pictures.
        Assert.Equal( 2, workbook.Worksheets[ 0 ].Pictures.Count );
        workbook.Save();
      }

      TestHelpers.AssertValidOpenXml( path );
      // Sorted type names show each chart written back once and with its own kind.
      Assert.Equal( "BarChart,LineChart", TestHelpers.Openpyxl( path, "print(','.join(sorted(type(c).__name__ for c in wb.active._charts)))" ) );
    }

    [Fact]
    public void WorkbookWithoutUnlock_IsRefusedByTheLicenceCheck()
    {
      // A fresh application domain has its own Licenser, not unlocked.
      var domain = AppDomain.CreateDomain( "licence", null, AppDomain.CurrentDomain.SetupInformation );
      try
      {
        // DoCallBack runs the static method inside the other domain. Its result comes back only as
        // a type name stored with SetData.
        domain.DoCallBack( CreateWorkbookInDomain );
        Assert.Equal( typeof( LicenseException ).FullName, domain.GetData( "exception" ) );
      }
      finally
      {
        // Unloading in finally removes the domain even when the assertion fails.
        AppDomain.Unload( domain );
      }
    }

    /// <summary>
    /// Runs inside the fresh domain and records the outcome as a string: "none" when creation
    /// succeeds, otherwise the full name of the exception type.
    /// </summary>
    private static void CreateWorkbookInDomain()
    {
      try
      {
        Workbook.Create( new MemoryStream() );
        AppDomain.CurrentDomain.SetData( "exception", "none" );
      }
      catch( Exception exception )
      {
        AppDomain.CurrentDomain.SetData( "exception", exception.GetType().FullName );
      }
    }
  }
}
