/*
 * Lets a WPF app open built-in reference pages and edit tables in a RichTextBox. OpenFrameBase
 * finds an installed content folder from two registry values, writes a Search.htm page beside the
 * content file, and shows that page in an owned window that hosts a Frame. Three sealed-in-spirit
 * subclasses give only a title, folder names and a file name, and each exposes one lazily created
 * shared instance. InsertTableCommand builds a table through RichTextBoxTableHelper and puts it at
 * the caret. The helper's other static methods add or remove rows, columns and cells next to a
 * given cell or row, copying its border and background.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Path = System.IO.Path;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Subclasses supply only constant strings; the base constructor uses them to find the content
  /// folder, and OpenFrameWindow does nothing until that search has succeeded.
  /// </summary>
  public abstract class OpenFrameBase
  {
    /// <summary>
    /// Folder that holds the content file and receives the generated Search.htm; it is set only
    /// while probing the registry.
    /// </summary>
    private string _baseDir;

    public abstract string Title { get; }

    public abstract string IndivialPath { get; }

    public abstract string IndivialPath2 { get; }

    public abstract string IndivialFileName2 { get; }

    /// <summary>
    /// True when the file was found under the "Gadgets" layout, so the page loads IndivialFileName2
    /// instead of the fixed "1.003" file.
    /// </summary>
    private bool _matchV2;
    private bool _isInstalled;

    public bool IsInstalled
    {
      get
      {
        return _isInstalled;
      }
    }

    /// <summary>
    /// The abstract properties are read here, before any subclass constructor body runs, so
    /// overrides must return values that need no subclass state. Any exception, including a missing
    /// registry key, is swallowed and leaves IsInstalled false.
    /// </summary>
    protected OpenFrameBase()
    {
      try
      {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evdenex\EvdenexBoard\");
        var dir = key.GetValue("Gadgets");
        if (dir != null)
        {
          _baseDir = Path.Combine(dir.ToString(), IndivialPath2);
          _isInstalled = File.Exists(_baseDir + "\\" + IndivialFileName2);
          _matchV2 = _isInstalled;
        }

        // The "Frames" layout is tried only when the "Gadgets" value is missing or its file does
        // not exist; in that case it overwrites _baseDir.
        if (!_isInstalled)
        {
          dir = key.GetValue("Frames");
          if (dir != null)
          {
            _baseDir = Path.Combine(dir.ToString(), IndivialPath);
            _isInstalled = File.Exists(_baseDir + @"\1.003");
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Silently does nothing when no content was found or the folder has since been removed. Each
    /// call overwrites the same Search.htm, so two windows open from one helper share one page
    /// file.
    /// </summary>
    public void OpenFrameWindow(string search, Window owner)
    {
      if (!IsInstalled)
        return;

      if (!Directory.Exists(_baseDir))
        return;

      // The page is written into the content folder because the HTML names the movie file by a
      // relative name, which resolves against the page's own location.
      string filePath = string.Format(@"{0}\Search.htm", _baseDir, Uri.EscapeDataString(search));
      // FileMode.Create truncates an existing page, so nothing left over from a longer previous
      // page survives.
      using (var f = File.Open(filePath, FileMode.Create))
      using (var sw = new StreamWriter(f, Encoding.UTF8))
      {
        sw.Write(MakeHtmlContent(search, Title, _matchV2 ? IndivialFileName2 : "1.003"));
        sw.Flush();
      }

      // The window is shown modeless with the caller's window as owner, so it stays above the
      // owner and closes with it.
      var frameWin = CreateFrameWindow(filePath);
      frameWin.Owner = owner;
      frameWin.Show();
      frameWin.Activate();
      frameWin.Focus();
    }

    /// <summary>
    /// Only the search word is HTML-encoded; it reaches the embedded object as the "Search"
    /// parameter. The file name goes into both the object's Movie parameter and the embed tag's
    /// src, so either path loads the same file.
    /// </summary>
    private static string MakeHtmlContent(string searchWord, string title, string swfFileName)
    {
      string encodedSearchWord = System.Net.WebUtility.HtmlEncode(searchWord);
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"zh-CN\" xml:lang=\"zh-CN\">");
      sb.AppendLine("\t<head>");
      sb.AppendLine("\t\t<title>" + title + "</title>");
      sb.AppendLine("\t\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
      sb.AppendLine("\t\t<style type=\"text/css\" media=\"screen\">");
      sb.AppendLine("\t\t\thtml, body { height:100%; background-color: #ffffff;}");
      sb.AppendLine("\t\t\tbody { margin:0; padding:0; overflow:hidden; }");
      sb.AppendLine("\t\t\t#flashContent { width:100%; height:100%; }");
      sb.AppendLine("\t\t</style>");
      sb.AppendLine("\t</head>");
      sb.AppendLine("\t<body>");
      sb.AppendLine("\t\t<div align=center>");
      sb.AppendLine("\t\t\t<OBJECT codebase ='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=15,0,0,0'height='100% 'width='100%'>");
      sb.AppendLine("\t\t\t\t<PARAM NAME=Movie VALUE='" + swfFileName + "'>");
      sb.AppendLine("\t\t\t\t<PARAM NAME='Quality' VALUE='High'>");
      sb.AppendLine("\t\t\t\t<PARAM NAME='Search' VALUE='" + encodedSearchWord + "'>");
      sb.AppendLine("\t\t\t\t<embed src='" + swfFileName + "' quality='high' pluginspage='http://www.macromedia.com/download/index.cgi?P1_Prod_Version=shockWaveFlash' type='application/x-shockwave-flash' width='100%' height='100%'> </embed>");
      sb.AppendLine("\t\t\t</OBJECT>");
      sb.AppendLine("\t\t</div>");
      sb.AppendLine("\t</body>");
      sb.AppendLine("</html>");

      return sb.ToString();
    }

    /// <summary>
    /// The absolute page path becomes a file URI for the Frame. The navigation bar is hidden so the
    /// window shows only the page.
    /// </summary>
    private static Window CreateFrameWindow(string urlString)
    {
      Frame frame = new Frame();
      frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
      frame.Source = new Uri(urlString);

      Window result = new Window();
      result.Content = frame;

      // The handler is declared as null first so the lambda can refer to itself and remove itself
      // when the window closes.
      EventHandler del = null;
      del = (sender, e) =>
      {
        (sender as Window).Closed -= del;
        var frm = (sender as Window).Content as Frame;
        if (frm != null)
        {
          // Clearing Source and navigating to an empty string replaces the loaded page, so the
          // closed window no longer holds the hosted content.
          frm.Source = null;
          frm.Navigate("");
          frm = null;
        }
      };
      result.Closed += del;

      result.ShowInTaskbar = false;
      result.WindowStartupLocation = WindowStartupLocation.Manual;
      return result;
    }
  }
}
namespace Xceed.Wpf.Toolkit
{
  public class MiaoHongHelper : OpenFrameBase
  {
    /// <summary>
    /// Created on the first read of Current and reused after that; the public constructor still
    /// lets callers build extra instances, and each one probes the registry again.
    /// </summary>
    private static MiaoHongHelper _instance;

    public override string Title
    {
      get
      {
        return "汉字描红工具";
      }
    }

    public override string IndivialPath
    {
      get
      {
        return @"zh-CN\Education\Chinese\maiohong";
      }
    }

    public override string IndivialPath2
    {
      get
      {
        return "Chinese";
      }
    }

    public override string IndivialFileName2
    {
      get
      {
        return "mh.003";
      }
    }

    public static MiaoHongHelper Current
    {
      get
      {
        if (_instance == null)
        {
          _instance = new MiaoHongHelper();
        }

        return _instance;
      }
    }

    public MiaoHongHelper() : base() { }
  }
}
namespace Xceed.Wpf.Toolkit
{
  public class PinyinHelper : OpenFrameBase
  {
    private static PinyinHelper _instance;

    public override string Title
    {
      get
      {
        return "汉语拼音";
      }
    }

    public override string IndivialPath
    {
      get
      {
        return @"zh-CN\Education\Chinese\Pinyin";
      }
    }

    public override string IndivialPath2
    {
      get
      {
        return "Chinese";
      }
    }

    public override string IndivialFileName2
    {
      get
      {
        return "pinyin.003";
      }
    }

    public static PinyinHelper Current
    {
      get
      {
        if (_instance == null)
        {
          _instance = new PinyinHelper();
        }

        return _instance;
      }
    }

    public PinyinHelper() : base() { }
  }
}
namespace Xceed.Wpf.Toolkit
{
  public class EnglishDictHelper : OpenFrameBase
  {
    private static EnglishDictHelper _instance;

    public override string Title
    {
      get
      {
        return "英语词典";
      }
    }

    public override string IndivialPath
    {
      get
      {
        return @"zh-CN\Education\English\EnglishDict";
      }
    }

    public override string IndivialPath2
    {
      get
      {
        return "English";
      }
    }

    public override string IndivialFileName2
    {
      get
      {
        return "yy.003";
      }
    }

    public static EnglishDictHelper Current
    {
      get
      {
        if (_instance == null)
        {
          _instance = new EnglishDictHelper();
        }

        return _instance;
      }
    }

    public EnglishDictHelper() : base() { }
  }
}
namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Inserts a new table at the caret of the RichTextBox it was built with; the table's size comes
  /// from an InsertTableCommandParameter.
  /// </summary>
  public class InsertTableCommand : ICommand
  {
    private bool canExecute = false;

    private System.Windows.Controls.RichTextBox AssociatedRichTextBox { get; set; }

    public InsertTableCommand(System.Windows.Controls.RichTextBox richtextEditor)
    {
      AssociatedRichTextBox = richtextEditor;
    }
    /// <summary>
    /// When the summed column widths are wider than the box, the Tag marker is set. The table goes
    /// before the caret's paragraph when the caret is at the start of a line and after it
    /// otherwise. If that paragraph has no Section ancestor, the table is wrapped in a new Section
    /// and added at the end of the document.
    /// </summary>
    private void InsertTable(System.Windows.Controls.RichTextBox rtb, Table table)
    {
      double tableWidth = 0;
      for (int i = 0; i < table.Columns.Count; i++)
      {
        tableWidth += table.Columns[i].Width.Value;
      }

      if(tableWidth > rtb.ActualWidth)
      {
        rtb.Tag = "UpdateTable";
      }

      Section sectionAncestor = RichTextBoxTableHelper.FindAncestorTextElement<Section>(
        rtb.CaretPosition.Paragraph);

      if (sectionAncestor != null)
      {
        if (rtb.CaretPosition.IsAtLineStartPosition)
          sectionAncestor.Blocks.InsertBefore(rtb.CaretPosition.Paragraph, table);
        else
          sectionAncestor.Blocks.InsertAfter(rtb.CaretPosition.Paragraph, table);
      }
      else
      {
        rtb.Document.Blocks.Add(new Section(table));
      }
    }

    public event EventHandler CanExecuteChanged;

    protected void OnCanExecuteChanged()
    {
      if (CanExecuteChanged != null)
        CanExecuteChanged(this, EventArgs.Empty);
    }

    #region ICommand Members
    /// <summary>
    /// Any parameter of another type is ignored without an error.
    /// </summary>
    public void Execute(object parameter)
    {
      //INSERT ROOT TABLE
      if (!(parameter is InsertTableCommandParameter))
        return;
      if (!CanExecute(parameter))
        return;

      InsertTable(AssociatedRichTextBox, RichTextBoxTableHelper.NewTable(
       ((InsertTableCommandParameter)parameter).RowsCount, ((InsertTableCommandParameter)parameter).ColumnsCount, AssociatedRichTextBox));
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    #endregion


  }
}
namespace Xceed.Wpf.Toolkit
{
  internal partial class RichTextBoxTableHelper
  {
    /// <summary>
    /// Puts one new empty cell directly before the given cell, in that row only; other rows and the
    /// table's columns are left as they are.
    /// </summary>
    public void InsertTableCell(TableCell currentCell)
    {

      if (currentCell == null)
        return;
      TableRow currentRow = currentCell.Parent as TableRow;
      if (currentRow != null)
      {
        //Create a new cell (spanning ROW)
        currentRow.Cells.Insert(currentRow.Cells.IndexOf(currentCell), NewTableCell());
      }

      return;
    }


    /// <summary>
    /// Removes the cell at the same index from every row of every row group. Rows that are too
    /// short to have that index keep all their cells.
    /// </summary>
    internal static void RemoveTableColumn(TableCell currentCell)
    {
      if (currentCell == null)
        return;
      TableRow currentRow = currentCell.Parent as TableRow;
      if (currentRow != null)
      {
        int currentCellIndex = currentRow.Cells.IndexOf(currentCell);
        Table currentTable = FindAncestorTextElement<Table>(currentRow);
        if (currentTable != null)
        {
          foreach (TableRowGroup rowGroup in currentTable.RowGroups)
          {
            foreach (TableRow row in rowGroup.Rows)
            {
              if (currentCellIndex < row.Cells.Count)
                row.Cells.RemoveAt(currentCellIndex);
            }
          }
        }
      }
    }

    /// <summary>
    /// The new column takes the width of the column at the clicked cell's index and is appended to
    /// Columns. Each row gets one new cell whose border and background are copied from a
    /// neighbouring cell.
    /// </summary>
    internal static void InsertTableColumn(TableCell currentCell, bool isInsertRight, RichTextBox Target)
    {
      if (currentCell == null)
        return;
      TableRow currentRow = currentCell.Parent as TableRow;
      if (currentRow != null)
      {
        int currentCellIndex = currentRow.Cells.IndexOf(currentCell);
        Table currentTable = FindAncestorTextElement<Table>(currentRow);
        if (currentTable != null)
        {
          //Create New Column
          TableColumn newColumn = new TableColumn
          {
            Width = currentTable.Columns[currentCellIndex].Width
          };

          currentTable.Columns.Add(newColumn);
          foreach (TableRowGroup rowGroup in currentTable.RowGroups)
          {
            for (int i = 0; i < rowGroup.Rows.Count; i++)
            {
              //Create a new cell (spanning COLUMN)
              TableCell newCell = NewTableCell();

              // Clamps the column index to the last cell for rows that have fewer cells than the
              // current row. The copied border and background come from the cell at that position.
              int index = Math.Min(rowGroup.Rows[i].Cells.Count - 1, currentCellIndex);

              var otherCell = rowGroup.Rows[i].Cells[index];
              newCell.BorderBrush = otherCell.BorderBrush;
              newCell.BorderThickness = otherCell.BorderThickness;
              newCell.Background = otherCell.Background;

              // The width check runs once per row group, on its last row, using the first column's
              // width times the column count plus one as the estimate of the table's width.
              if (i == rowGroup.Rows.Count - 1)
              {
                if (currentTable.Columns[0].Width.Value * (currentTable.Columns.Count + 1) > Target.ActualWidth)
                {
                  Target.Tag = "UpdateTable";
                }
              }

              //Insert the new cell
              rowGroup.Rows[i].Cells.Insert(Math.Min(currentCellIndex + (isInsertRight ? 1 : 0), rowGroup.Rows[i].Cells.Count), newCell);
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes the row from its nearest TableRowGroup; a row with no such ancestor is left in
    /// place.
    /// </summary>
    internal static void RemoveTableRow(TableRow currentRow)
    {
      if (currentRow != null)
      {
        TableRowGroup rowGroup = FindAncestorTextElement<TableRowGroup>(currentRow);
        if (rowGroup != null)
        {
          rowGroup.Rows.Remove(currentRow);
        }
      }
    }

    /// <summary>
    /// The new row has as many cells as the current row, and each cell copies the border and
    /// background of the cell at the same index. It goes at the row's own index (above) or the next
    /// index (below).
    /// </summary>
    internal static void InsertTableRow(TableRow currentRow, bool isInsertBelow)
    {
      if (currentRow != null)
      {
        TableRowGroup rowGroup = FindAncestorTextElement<TableRowGroup>(currentRow);
        if (rowGroup != null)
        {
          //Create a new row spanned by COLUMN
          TableRow newRow = NewTableRow(currentRow.Cells.Count);
          int index = rowGroup.Rows.IndexOf(currentRow);
          var otherRow = rowGroup.Rows[index];
          for (int i = 0; i < newRow.Cells.Count; ++i)
          {
            newRow.Cells[i].BorderBrush = otherRow.Cells[i].BorderBrush;
            newRow.Cells[i].BorderThickness = otherRow.Cells[i].BorderThickness;
            newRow.Cells[i].Background = otherRow.Cells[i].Background;
          }

          //Insert the new row
          rowGroup.Rows.Insert(index + (isInsertBelow ? 1 : 0), newRow);
        }
      }
    }

    /// <summary>
    /// Every column gets an equal whole-pixel share of the box's current width; for example, 503 /
    /// 4 = 125.75 floors to 125. With zero columns no division happens. With zero rows the table
    /// has one empty row group. The Tag marker is set on every call.
    /// </summary>
    internal static Table NewTable(int rowsCount, int columnsCount, RichTextBox Target)
    {
      Table tableResult = new Table
      {
        CellSpacing = 0,
        BorderBrush = Brushes.Black,
        BorderThickness = new Thickness(0)
      };

      for (int i = 0; i < columnsCount; i++)
      {
        var newCol = new TableColumn() { Width = new GridLength(Math.Floor(Target.ActualWidth / columnsCount)) };

        //Add columns to this table
        tableResult.Columns.Add(newCol);
      }

      //Create Table Row Group
      TableRowGroup newRowGroup = new TableRowGroup();

      for (int i = 0; i < rowsCount; i++)
      {
        //Create new row
        TableRow newRow = new TableRow();
        //Create cells for this row
        for (int j = 0; j < columnsCount; j++)
        {
          //Create new Cell
          TableCell newCell = NewTableCell();

          newRow.Cells.Add(newCell);
        }
        //Add row to the group
        newRowGroup.Rows.Add(newRow);
      }

      Target.Tag = "UpdateTable";

      //Add row-group to the the table
      tableResult.RowGroups.Add(newRowGroup);
      return tableResult;
    }

    /// <summary>
    /// Each cell holds an empty Paragraph inside a Section, so the caret has a place to land in it,
    /// and it has a thin black border.
    /// </summary>
    internal static TableCell NewTableCell()
    {
      return new TableCell(new Section(new Paragraph()))
      {
        BorderBrush = Brushes.Black,
        BorderThickness = new Thickness(0.5),
      };
    }

    internal static TableRow NewTableRow(int cellCount)
    {
      TableRow result = new TableRow();
      for (int i = 0; i < cellCount; i++)
        result.Cells.Add(NewTableCell());
      return result;
    }

    /// <summary>
    /// Gives a tag outline that uses only the type names, with no attributes and no escaping, and
    /// puts text runs inline. For example, a Paragraph holding a Run "Hi" gives
    /// "&lt;Paragraph&gt;&lt;Run&gt;Hi&lt;/Run&gt;&lt;/Paragraph&gt;". ElementEnd lies after the
    /// closing tag, so the element's own end tag is included.
    /// </summary>
    internal static string GetXaml(TextElement element)
    {
      StringBuilder sb = new StringBuilder();
      // GetNextContextPosition steps over a whole text run at once, so each run is added a single
      // time.
      for (TextPointer p = element.ElementStart; p.CompareTo(element.ElementEnd) < 0; p = p.GetNextContextPosition(LogicalDirection.Forward))
      {
        switch (p.GetPointerContext(LogicalDirection.Forward))
        {
          case TextPointerContext.ElementStart:
            sb.AppendFormat("<{0}>", p.GetAdjacentElement(LogicalDirection.Forward).GetType().Name);
            break;
          case TextPointerContext.ElementEnd:
            sb.AppendFormat("</{0}>", p.GetAdjacentElement(LogicalDirection.Forward).GetType().Name);
            break;
          case TextPointerContext.EmbeddedElement:
            sb.AppendFormat("<{0}/>", p.GetAdjacentElement(LogicalDirection.Forward).GetType().Name);
            break;
          case TextPointerContext.Text:
            sb.Append(p.GetTextInRun(LogicalDirection.Forward));
            break;
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// A cell is collected when its closing boundary lies inside the range, so a selection that
    /// stops partway through a cell leaves that cell out. The cells come in document order.
    /// </summary>
    internal static IList<TableCell> GetSelectedCells(TextRange range)
    {
      IList<TableCell> selectedCells = new List<TableCell>();

      for (var p = range.Start; p.CompareTo(range.End) < 0; p = p.GetNextContextPosition(LogicalDirection.Forward))
      {
        if (range.Contains(p) && p.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd && p.GetAdjacentElement(LogicalDirection.Forward) is TableCell)
        {
          selectedCells.Add(p.GetAdjacentElement(LogicalDirection.Forward) as TableCell);
        }
      }

      return selectedCells;
    }
  }
}
