/*
 * A worksheet cell that keeps a value, an optional formula and a style, and loads and saves itself
 * as a "c" element of sheet XML. Setting Value works out a DataType with
 * HelperFunctions.GetValueType and adjusts the number format for dates and time spans. Text values
 * go into the workbook's shared strings, and the index of the entry is kept in SharedStringId,
 * which Write later emits as the "v" content. Read applies the style first and then the type,
 * because ReadValue branches on that type. Setting Formula builds an ExcelParser, which
 * CalculateFormula and UpdateFormula then use. The width and height measures are expressed in
 * units of the width of "0" in the default font, which is measured once and cached in static
 * fields.
 */
using System;
using System.Xml;
using Xceed.Drawing;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Overrides the style hooks of StyledWorksheetElement (ReadStyle, WriteStyle,
  /// UpdateStyleBorders, Reset, GetNewStyle) for a single cell.
  /// </summary>
  public class Cell : StyledWorksheetElement
  {
    /// <summary>
    /// Width of "0" in Style.DefaultFont after Math.Round, used as the divisor in the column-width
    /// formula.
    /// </summary>
    private static float Character0WidthRounded;
    /// <summary>
    /// Same rounded width as an integer, so 128 / Character0WidthInt in the width formula is an
    /// integer division.
    /// </summary>
    internal static ushort Character0WidthInt;
    /// <summary>
    /// Raw measured width of "0", shared by all cells. While it is zero the width has not been
    /// measured yet, and the measuring methods call MeasureCharacter0Width first.
    /// </summary>
    internal static float Character0Width;
    /// <summary>
    /// Stored value. The Value getter can return a different shape, such as a plain string for a
    /// single unstyled run.
    /// </summary>
    private object m_value;
    private string m_formula;
    /// <summary>
    /// Set by the Value, Formula, SetRowId and SetColumnId setters. Outside code reads and resets
    /// it through IsDirty and SetIsDirty.
    /// </summary>
    private bool m_isDirty;
    /// <summary>
    /// Created on first use by ParentRanges. HasParentRanges tests the field directly, so the Is...
    /// queries don't allocate an empty list.
    /// </summary>
    private List<CellRange> m_parentRanges;
    /// <summary>
    /// Kept as an unsigned 16-bit number, so the ColumnId getter never returns a negative value.
    /// </summary>
    private ushort m_columnId;
    /// <summary>
    /// Rebuilt whenever Formula changes, and null when there is no formula. CalculateFormula and
    /// UpdateFormula do nothing without it.
    /// </summary>
    private ExcelParser m_parser;
    /// <summary>
    /// Cleared only for the duration of SetValueInternal, so values set during Reset or Clear don't
    /// pull row or column styles into the cell.
    /// </summary>
    private bool m_updateStyleFromParent = true;
    internal static int MaxCharacterCount = 32767;

    /// <summary>
    /// The ColumnId setter writes only when the value differs from the field, so column 0 simply
    /// keeps the field's default.
    /// </summary>
    internal Cell(Worksheet worksheet, int rowId, int columnId) : base(worksheet)
    {
      RowId = rowId;
      ColumnId = columnId;
    }

    /// <summary>
    /// The address of the Cell, such as "A1" or "B2". 
    /// </summary>
    public string Address
    {
      // Rebuilt from RowId and ColumnId on every call, so it follows SetRowId and SetColumnId. It
      // is the key used to find data validations and appears in error messages.
      get => HelperFunctions.CreateCellAddress(RowId, ColumnId);
    }

    public int ColumnId
    {
      get => m_columnId;
      private set
      {
        // The cast keeps only the low 16 bits of value.
        if(m_columnId != value)
          m_columnId = (ushort)value;
      }
    }

    /// <summary>
    /// The type of value contained in the Cell.
    /// </summary>
    public DataType DataType { get; private set; }

    public DataValidation DataValidation
    {
      // Reading this property also switches the worksheet to dynamic validation (see
      // GetDataValidationFromWorsheet).
      get => GetDataValidationFromWorsheet();
      // In dynamic mode, null removes this address from the current rule's range, and a different
      // rule is added for this cell through AddFromCell. Assigning the rule the cell already has
      // does nothing. Outside dynamic mode only a non-null rule is added, and null is ignored.
      set
      {
        if(Worksheet.IsDynamicValidation)
        {
          // This lookup sets Worksheet.IsDynamicValidation to true, so the first assignment can
          // reach the dynamic branch only on a later call.
          var internalValidation = GetDataValidationFromWorsheet();
          if(value == null && internalValidation != null)
          {
            internalValidation.RangeBuilder.RemoveCell(Address, true);
            return;
          }
          else if(value != internalValidation)
          {
            Worksheet.DataValidations.AddFromCell(value, this);
            return;
          }
        }
        else if(value != null)
          Worksheet.DataValidations.AddFromCell(value, this);
      }
    }

    /// <summary>
    /// A cell with no validation rule always passes. Otherwise the rule checks the getter form of
    /// Value, which may be a plain string or a FormattedText.
    /// </summary>
    public bool GetValidationResult() => GetDataValidationFromWorsheet()?.Validate(Value) ?? true;

    /// <summary>
    /// Gets or sets the formula in the cell.
    /// </summary>
    public string Formula
    {
      // ValidateCanModify runs only when the text actually changes. The stored text always starts
      // with "=" unless it is null or empty: "SUM(A1:A2)" becomes "=SUM(A1:A2)", while "=A1" is
      // kept as is.
      get
      {
        return m_formula;
      }
      set
      {
        if(m_formula != value)
        {
          ValidateCanModify();

          m_formula = (string.IsNullOrEmpty(value)) ? value : value.StartsWith("=") ? value : "=" + value;
          m_isDirty = true;

          // A null or empty formula drops the parser. Any other formula gets a new parser built
          // from the normalized text and this worksheet.
          m_parser = (string.IsNullOrEmpty(m_formula)) ? null : new ExcelParser(m_formula, Worksheet);
        }
      }
    }

    /// <summary>
    /// The result goes through the Value setter, so DataType, style and shared strings are updated
    /// as if the user had set it.
    /// </summary>
    public void CalculateFormula()
    {
      if(m_parser == null)
        return;

      // Parser.Evaluate runs once per call. Results are not cached between calls.
      Value = m_parser.Evaluate();
      if(Value is object[,])
      {
        SpillValues();
      }
    }

    /// <summary>
    /// Writes each element of the array result into the cell offset by its indices. A 2x3 array in
    /// the cell at row 5, column 2 fills rows 5–6 and columns 2–4. Element [0,0] lands on this cell
    /// itself, which replaces the array with a single value. The target cells receive values only,
    /// not formulas.
    /// </summary>
    private void SpillValues()
    {
      var values = Value as object[,];
      int numRows = values.GetLength(0);
      int numCols = values.GetLength(1);
      for(int i = 0; i < numRows; i++)
      {
        for(int j = 0; j < numCols; j++)
        {
          Worksheet.Cells[RowId + i, ColumnId + j].Value = values[i, j];
        }
      }
    }

    /// <summary>
    /// The row id of the Cell.
    /// </summary>
    public int RowId { get; private set; }

    /// <summary>
    /// The value of the Cell.
    /// </summary>
    public object Value
    {
      // For Text cells holding rich content, a List<FormattedText> or a FormattedTextList with
      // several runs is returned as stored. A single run becomes a plain string when both the run
      // and the cell font are default. Otherwise the run is returned with the cell's font.
      get
      {
        if(DataType == DataType.Text && (m_value is FormattedText || m_value is FormattedTextList || m_value is List<FormattedText>))
        {
          FormattedText singleFormattedText;
          Style style;
          if(m_value is FormattedTextList)
          {
            var genericFormattedText = m_value as FormattedTextList;
            if(genericFormattedText.Count == 1)
            {
              singleFormattedText = genericFormattedText[0];
            }
            else
              return m_value;
          }
          else if(m_value is List<FormattedText>)
          {
            return m_value;
          }
          else
            singleFormattedText = m_value as FormattedText;

          style = GetStyle();
          if(singleFormattedText.IsDefaultStyle() && Equals(style.Font, Style.DefaultFont))
          //return simple string instead of FormattedText(as there is no need for styling).
          {
            return singleFormattedText.Text;
          }
          else
          {
            // This writes the cell font into the run kept in m_value, so the stored run changes
            // each time it is read.
            singleFormattedText.Font = style.Font;
            return singleFormattedText;
          }
        }
        return m_value;
      }
      // The check is reference inequality on object, so a boxed number equal to the current one
      // still counts as a change and runs the whole setter again.
      set
      {
        if(m_value != value)
        {
          ValidateCanModify();

          // Hyperlinks are rejected before anything is stored.
          if(value is Hyperlink)
            throw new InvalidDataException("Cell.Value at " + Address + " must be a Number, Text, DateTime or TimeSpan. To set an hyperlink, use the Worksheet.Hyperlinks.Add methods.");

          m_value = value;
          m_isDirty = true;

          // Set the style according to the parents
          if(m_updateStyleFromParent)
            SetStyleFromParent();

          // Types are recomputed on every change. The type-specific work runs when the type
          // changes, or always for Text, so each new string is registered in shared strings.
          // SharedStringId returns to 0 for every non-text value.
          var valueType = HelperFunctions.GetValueType(value, RowId, ColumnId);
          if(valueType != DataType || DataType == DataType.Text)
          {
            DataType = valueType;
            SharedStringId = 0;
            switch(DataType)
            {
              case DataType.DateTime:
                SetDateTimeFormat(m_value);
                break;
              case DataType.TimeSpan:
                SetDateTimeFormat(m_value);
                break;
              case DataType.Text:

                var style = GetReadonlyStyle();

                // A text cell is reset to the General format with no custom format, so a leftover
                // number or date format doesn't apply to text.
                if(!(style.PredefinedNumberFormatId == Style.DefaultGeneralPredefinedFormat && string.IsNullOrEmpty(style.CustomFormat)))
                {
                  var cellNewStyle = GetStyle();
                  cellNewStyle.PredefinedNumberFormatId = Style.DefaultGeneralPredefinedFormat;
                  cellNewStyle.CustomFormat = string.Empty;
                  SetStyle(cellNewStyle);
                }

                // Builds the shared-string form. A FormattedTextList is used directly, and a
                // List<FormattedText> is copied run by run. A single FormattedText is cloned, its
                // font is moved into the cell style and cleared on the clone. Char, Enum and Guid
                // values are turned into strings.
                FormattedTextList formattedTextList;
                if(m_value is FormattedTextList)
                {
                  formattedTextList = m_value as FormattedTextList;
                }
                else if(m_value is List<FormattedText>)
                {
                  FormattedTextList newList = new FormattedTextList();
                  foreach(var item in value as List<FormattedText>)
                  {
                    newList.Add(item);
                  }
                  formattedTextList = newList;
                }
                else if(m_value is FormattedText)
                {
                  var formattedText = m_value as FormattedText;
                  formattedText = formattedText.Clone();
                  var newStyle = GetStyle();
                  newStyle.Font = formattedText.Font;
                  SetStyle(newStyle);
                  formattedText.Font = null;
                  formattedTextList = new FormattedTextList() { formattedText };
                }
                else if(m_value is char)
                {
                  formattedTextList = new FormattedTextList() { new FormattedText((m_value as char?).ToString(), null) };
                }
                else if(m_value is Enum)
                {
                  formattedTextList = new FormattedTextList() { new FormattedText((m_value as Enum).ToString(), null) };
                }
                else if(m_value is Guid)
                {
                  formattedTextList = new FormattedTextList() { new FormattedText((m_value as Guid?).ToString(), null) };
                }
                else
                {
                  // Any other value is cast with "as string", so a non-string value here gives a
                  // run with null text.
                  formattedTextList = new FormattedTextList() { new FormattedText(m_value as string, null) };

                }
                // An equal entry that already exists is reused. Otherwise the list is appended,
                // and its index is the new count minus one: with 3 entries, a new text gets id 3.
                var sharedStrings = Workbook.SharedStrings;
                var index = sharedStrings.IndexOf(formattedTextList);
                if(index >= 0)
                {
                  SharedStringId = (uint)index;
                }
                else
                {
                  sharedStrings.Add(formattedTextList);
                  SharedStringId = (uint)sharedStrings.Count() - 1;
                }
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Checked by CanRemove, HasAnnotation and Clear.
    /// </summary>
    internal Annotation ParentAnnotation { get; set; }

    internal List<CellRange> ParentRanges
    {
      get
      {
        if(m_parentRanges == null)
          m_parentRanges = new List<CellRange>();

        return m_parentRanges;
      }
    }

    /// <summary>
    /// Index into Workbook.SharedStrings. It is only meaningful when DataType is Text, and it is
    /// written as the "v" content.
    /// </summary>
    internal uint SharedStringId { get; set; }

    /// <summary>
    /// A text value is turned into rich text, then the font is applied over
    /// startingIndex/length. A null or non-text value throws.
    /// </summary>
    public FormattedTextList FormatText(Font newTextFont, int startingIndex, int length = 0)
    {
      // A stored FormattedTextList is edited in place, not copied. Every other text form is
      // wrapped in a new list. The result is assigned through Value, so the shared string is
      // registered again.
      FormattedTextList newValue = null;

      if(m_value is FormattedTextList)
        newValue = m_value as FormattedTextList;
      else if(m_value is FormattedText)
        newValue = new FormattedTextList() { m_value as FormattedText };
      else if(m_value is List<FormattedText>)
        newValue = new FormattedTextList(m_value as List<FormattedText>);
      else if(m_value is char)
        newValue = new FormattedTextList() { new FormattedText((m_value as char?).ToString(), null) };
      else if(m_value is Enum)
        newValue = new FormattedTextList() { new FormattedText((m_value as Enum).ToString(), null) };
      else if(m_value is Guid)
        newValue = new FormattedTextList() { new FormattedText((m_value as Guid?).ToString(), null) };
      else if(m_value is string)
        newValue = new FormattedTextList() { new FormattedText(m_value as string, null) };
      else
        throw new Exception("The given value in the cell " + Address + " must be of type Text to use this method.");

      Value = newValue.FormatText(newTextFont, startingIndex, length);
      // Returns the new text value
      return m_value as FormattedTextList;
    }

    /// <summary>
    /// Each PasteOptions flag is handled on its own, in the order values, formulas, formatting,
    /// validation. With Cut, the source part is cleared right after it is copied.
    /// </summary>
    public void CopyAndPasteTo(Cell to, PasteOptions pasteOptions = PasteOptions.All, CopyOptions copyOptions = CopyOptions.Copy)
    {
      if(pasteOptions.HasFlag(PasteOptions.Values))
      {
        to.Value = this.Value;
        if(copyOptions == CopyOptions.Cut)
          this.Value = null;
      }

      // A formula is pasted only when the source has one, after the value, so a pasted formula is
      // kept next to the copied value.
      if(pasteOptions.HasFlag(PasteOptions.Formulas) && IsFormula())
      {
        to.Formula = this.Formula;
        // References shift by the distance between the cells. Copying from column 2, row 3 to
        // column 5, row 7 passes columnIncrement 3 and rowIncrement 4.
        to.UpdateFormula(to.ColumnId - this.ColumnId, to.RowId - this.RowId, new UpdateFormulaInfo());
        if(copyOptions == CopyOptions.Cut)
          this.Formula = null;
      }

      if(pasteOptions.HasFlag(PasteOptions.Formatting))
      {
        // The target takes the source's Style. On Cut, the source style is then reverted to
        // default.
        to.SetStyle(this.Style);
        if(copyOptions == CopyOptions.Cut)
          this.Style.RevertToDefault();
      }

      if(pasteOptions.HasFlag(PasteOptions.DataValidation))
      {
        // Within one worksheet the same rule object is assigned, so the target joins the source's
        // rule.
        if(to.Worksheet == Worksheet)
          to.DataValidation = DataValidation;
        else
        {
          // Across worksheets, a rule equal to the source's is reused if the target sheet has one.
          // Otherwise a clone is added, so the two sheets don't share one rule object.
          var existingValidation = to.Worksheet.DataValidations.FirstOrDefault(p => p.Equals(DataValidation));
          if(existingValidation is null && DataValidation != null)
          {
            // Send a copy to avoid any problem of the same DataValidation object could be referenced in two different worksheets
            to.Worksheet.DataValidations.AddFromCell(DataValidation.Clone(), to);
          }
          else
          {
            // When the source has no rule, this assigns null, which removes any existing rule from
            // the target in dynamic mode.
            to.DataValidation = existingValidation; //can be null or an existing validation rule
          }
        }

        if(copyOptions == CopyOptions.Cut)
          this.DataValidation = null;
      }
    }

    protected internal override void ReadStyle(XmlReader xmlReader)
    {
      var attr = xmlReader.GetAttribute("s");
      // A missing or empty "s" attribute gives -1. int.Parse throws on text that is not a number.
      var styleId = !string.IsNullOrEmpty(attr) ? int.Parse(attr) : -1;

      if(styleId > 0)
        UpdateStyle(styleId);
    }

    /// <summary>
    /// The "s" attribute is written only when GetStyleIdForWritingXml returns 0 or more.
    /// </summary>
    protected internal override void WriteStyle(XmlWriter xmlWriter)
    {
      if(xmlWriter == null)
        return;

      int styleId = GetStyleIdForWritingXml();
      if(styleId >= 0)
        xmlWriter.WriteAttributeString("s", styleId.ToString());
    }

    /// <summary>
    /// A cell keeps every border except Horizontal and Vertical. A null or empty collection is left
    /// alone.
    /// </summary>
    protected internal override void UpdateStyleBorders(BorderCollection borders)
    {
      if(borders == null || borders.Count == 0)
        return;

      borders.Remove(BorderType.Horizontal);
      borders.Remove(BorderType.Vertical);
    }

    protected internal override void Reset()
    {
      base.Reset();

      // A RowId of -1 makes SetStyleFromParent skip this cell. The value is also cleared through
      // SetValueInternal, so no parent style is pulled in.
      RowId = -1;
      ColumnId = -1;

      Formula = null;
      SetValueInternal(null);

      ParentRanges.Clear();
    }

    /// <summary>
    /// Row and column styles are merged into the cell before the base creates a new style, so the
    /// new style starts from the inherited one.
    /// </summary>
    protected internal override Style GetNewStyle()
    {
      SetStyleFromParent();
      return base.GetNewStyle();
    }

    /// <summary>
    /// Used by Reset and Clear to change the value without copying row or column styles.
    /// </summary>
    internal void SetValueInternal(object newValue)
    {
      m_updateStyleFromParent = false;
      Value = newValue;
      m_updateStyleFromParent = true;
    }

    internal void Read(XmlReader xmlReader)
    {
      if(xmlReader == null)
        return;

      // The style must be read before the type, because ReadType uses the cell's number format to
      // detect dates. The type must be known before ReadValue.
      ReadStyle(xmlReader);
      ReadType(xmlReader);

      // A self-closing "c" element has only attributes.
      if(xmlReader.IsEmptyElement)
        return;

      // Reads the "f", "v" and "is" children until the closing "c". It also stops at a closing
      // "row", so the reader never runs into the next row.
      while(xmlReader.Read())
      {
        if(xmlReader.NodeType == XmlNodeType.Element)
        {
          if(xmlReader.Name == "f")
            ReadFormula(xmlReader);

          if(xmlReader.Name == "v")
            ReadValue(xmlReader);

          if(xmlReader.Name == "is")
            ReadInlineString(xmlReader);
        }

        if(xmlReader.NodeType != XmlNodeType.EndElement)
          continue;

        if(xmlReader.Name == "c" || xmlReader.Name == "row")
          break;
      }
    }

    /// <summary>
    /// Writes the cell element: address, style id, type, optional formula, then value. The formula
    /// is written before the value, as in sheet XML.
    /// </summary>
    internal void Write(XmlWriter xmlWriter)
    {
      if(xmlWriter == null)
        return;

      xmlWriter.WriteStartElement("c");
      xmlWriter.WriteAttributeString("r", Address);

      WriteStyle(xmlWriter);
      WriteType(xmlWriter);

      if(IsFormula())
        WriteFormula(xmlWriter);

      WriteValue(xmlWriter);

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// A cell is worth saving when it has a value, a style other than the default, or a formula.
    /// </summary>
    internal bool CanWrite()
    {
      return Value != null || !IsUsingDefaultStyle() || IsFormula();
    }

    /// <summary>
    /// A cell may be dropped only when it has nothing to write, no annotation and no bound picture,
    /// and it has a valid position.
    /// </summary>
    internal bool CanRemove()
    {
      return !CanWrite() &&
             ParentAnnotation == null &&
             !IsPictureBound() &&
             RowId >= 0 &&
             ColumnId >= 0;
    }

    internal bool IsFormula()
    {
      return !string.IsNullOrEmpty(Formula);
    }

    /// <summary>
    /// Tests the field directly so that asking does not create the list.
    /// </summary>
    internal bool HasParentRanges()
    {
      return m_parentRanges != null;
    }

    /// <summary>
    /// "In" methods match any range owned by that kind of element. "Bound" methods also require
    /// range.IsBoundElement(this).
    /// </summary>
    internal bool IsInMergedCell()
    {
      return (HasParentRanges() && ParentRanges.Any(range => range.ParentWorksheetElement is MergedCellCollection));
    }

    internal bool IsMergedCellBound()
    {
      return (HasParentRanges() && ParentRanges.Any(range => (range.ParentWorksheetElement is MergedCellCollection) && range.IsBoundElement(this)));
    }

    internal bool IsHyperlinkBound()
    {
      return (HasParentRanges() && ParentRanges.Any(range => (range.ParentWorksheetElement is Hyperlink) && range.IsBoundElement(this)));
    }

    internal bool IsInHyperlink()
    {
      return (HasParentRanges() && ParentRanges.Any(range => range.ParentWorksheetElement is Hyperlink));
    }

    internal bool IsPictureBound()
    {
      return (HasParentRanges() && ParentRanges.Any(range => (range.ParentWorksheetElement is Picture) && range.IsBoundElement(this)));
    }

    internal bool IsTableBound()
    {
      return (HasParentRanges() && ParentRanges.Any(range => (range.ParentWorksheetElement is Table) && range.IsBoundElement(this)));
    }

    internal bool HasAnnotation()
    {
      return ParentAnnotation != null;
    }

    internal bool IsInTable()
    {
      return (HasParentRanges() && ParentRanges.Any(range => range.ParentWorksheetElement is Table));
    }

    /// <summary>
    /// Value is set through the setter first, which applies parent styles and shared strings in the
    /// new workbook. DataType and SharedStringId are then overwritten with the source's, so the two
    /// cells agree.
    /// </summary>
    internal Cell Clone(Worksheet worksheet)
    {
      var newCell = new Cell(worksheet, RowId, ColumnId);

      newCell.Value = this.Value;
      newCell.DataType = this.DataType;
      // Setting Formula builds a fresh parser against the new worksheet.
      newCell.Formula = this.Formula;
      newCell.ParentAnnotation = this.ParentAnnotation;
      newCell.SharedStringId = this.SharedStringId;

      // Each range is cloned for the new worksheet but keeps the original owner element.
      foreach(var parentRange in ParentRanges)
      {
        var newParentRange = parentRange.Clone(worksheet);
        newParentRange.ParentWorksheetElement = parentRange.ParentWorksheetElement;

        newCell.ParentRanges.Add(newParentRange);
      }

      // Copied last, so it overrides any style the Value setter applied.
      newCell.SetStylePoolIndex(GetStylePoolIndex());

      return newCell;
    }

    /// <summary>
    /// The cell is marked dirty only when the row actually changes, and the same holds for
    /// SetColumnId.
    /// </summary>
    internal void SetRowId(int rowId)
    {
      if(rowId != RowId)
      {
        RowId = rowId;
        m_isDirty = true;
      }
    }

    internal void SetColumnId(int columnId)
    {
      if(columnId != ColumnId)
      {
        ColumnId = columnId;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// The two cells share the same style pool entry. A null source is ignored.
    /// </summary>
    internal void CopyStyleFrom(Cell sourceCell)
    {
      if(sourceCell == null)
        return;

      SetStylePoolIndex(sourceCell.GetStylePoolIndex());
    }

    /// <summary>
    /// Nothing happens without a formula or parser, or when both offsets are zero.
    /// </summary>
    internal void UpdateFormula(int columnIncrement, int rowIncrement, UpdateFormulaInfo info)
    {
      if(!IsFormula() || ((rowIncrement == 0 && columnIncrement == 0) || m_parser is null))
        return;

      m_parser.UpdateFormula(columnIncrement, rowIncrement, info);
      // The shifted tokens are written back through Formula, which builds a new parser from the
      // updated text.
      Formula = "=" + m_parser.TokenListToString();
    }

    /// <summary>
    /// Returns the number of Character0Width the content of the cell spans horizontally(*what we consider 1, common term)
    /// </summary>
    internal double GetCharactersWidthFromContent()
    {
      // Width = Round((pixels / rounded "0" width × 256 − 128 / integer "0" width) / 256 …). For a
      // 70-pixel text with "0" measured as 7 pixels: 128/7 is 18 in integer division, and (10×256
      // − 18)/256 = 9.9297. The plain branch adds 0.2, rounds to 10.13 and adds 1, giving 11.13.
      if(Value == null)
        return 0;

      // The "0" width is measured once on first use and shared by all cells.
      if(Character0Width == 0)
        MeasureCharacter0Width();

      if(Value is List<FormattedText>)
      {
        // Rich text adds 1 inside the rounding and has no 0.2 margin, so the same 70 pixels give
        // 10.93.
        return Math.Round((((MeasureMaxWidth() / Character0WidthRounded) * 256) - (128 / Character0WidthInt)) / 256 + 1, 2);
      }

      // Other values are measured as their formatted text in the cell's font.
      var font = GetReadonlyStyle().Font;
      var measuredLength = Math.Round((((Xceed.Drawing.Font.GetTextWidth(GetValueToMeasure(), font.Name, (float)(font.Size)) / Character0WidthRounded) * 256) - (128 / Character0WidthInt)) / 256 + 0.2, 2) + 1;
      // Round((((File Length in pixels / Maximum Digit Width) * 256) - (128 / Maximum Digit Width)) / 256, 2)
      return measuredLength;
    }

    /// <summary>
    /// Returns the number of Character0Height the content of the cell spans vertically(1 line of text)
    /// </summary>
    internal double GetCharactersHeightFromContent()
    {
      // Rich text uses the sum of line heights from MeasureMaxHeight, scaled by 0.75.
      if(Value == null)
        return 0;

      if(Value is List<FormattedText>)
        return MeasureMaxHeight() * .75;

      if(Character0Width == 0)
        MeasureCharacter0Width();

      var style = GetReadonlyStyle();
      var font = style.Font;
      // Unwrapped text is always one line high, so only a capital letter is measured. Wrapped text
      // is measured in full.
      var contentText = style.Alignment.IsTextWrapped ? GetValueToMeasure() : "X"; //"X" mean any capital letter, character dependant
      // For wrapped text the limit is the column width in pixels minus 4. A width of 10 with a "0"
      // of 7 pixels gives 70 − 4 = 66. int.MaxValue means no wrapping.
      var width = (style.Alignment.IsTextWrapped ? Convert.ToUInt16(Worksheet.Columns[this.ColumnId].Width * Character0Width) - 4 : int.MaxValue); //-4 as taken to avoid text cut by MS Excel;

      // The measured height is scaled by 0.72.
      var textHeight = (Xceed.Drawing.Font.GetTextHeight(contentText, font.Name, Convert.ToSingle(font.Size), width) * 0.72f);
      return textHeight;
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty(bool newValue)
    {
      m_isDirty = newValue;
    }

    internal void SetBuiltInStyle(BuiltinStyleType builtinStyle)
    {
      var newStyle = GetStyle();
      newStyle.BuiltinType = builtinStyle;
      SetStyle(newStyle);
    }

    internal void Clear(ClearOptions clearOptions)
    {
      if(IsInTable())
        throw new InvalidOperationException("Can't remove cell " + Address + " from a Table.");

      if((clearOptions & ClearOptions.Contents) != 0)
      {
        SetValueInternal(null);

        Formula = null;
      }

      if((clearOptions & ClearOptions.Styles) != 0 && !IsUsingDefaultStyle())
        Style.Reset();

      if(((clearOptions & ClearOptions.Hyperlinks) != 0) ||
        ((clearOptions & ClearOptions.Contents) != 0))
      {
        if(IsHyperlinkBound())
        {
          var hyperlinkRange = ParentRanges.FirstOrDefault(range => (range.ParentWorksheetElement is Hyperlink) && range.IsBoundElement(this));
          if(hyperlinkRange != null)
          {
            var hyperlink = hyperlinkRange.ParentWorksheetElement as Hyperlink;
            if(hyperlink != null)
              Worksheet.Hyperlinks.Remove(hyperlink);
          }
        }
      }

      if(((clearOptions & ClearOptions.Annotations) != 0) && HasAnnotation())
        Worksheet.Annotations.Remove(ParentAnnotation);
    }

    /// <summary>
    /// Fills all three static caches from one measure of "0" in Style.DefaultFont.
    /// </summary>
    internal static void MeasureCharacter0Width()
    {
      Character0Width = Xceed.Drawing.Font.GetTextWidth("0", Style.DefaultFont.Name, Convert.ToSingle(Style.DefaultFont.Size));
      // Math.Round rounds halves to even by default, so 6.5 becomes 6 and 7.5 becomes 8.
      Character0WidthRounded = (float)System.Math.Round(Character0Width);
      Character0WidthInt = Convert.ToUInt16(Character0WidthRounded);
    }

    /// <summary>
    /// Adds up the widths of runs on the same visual line and returns the widest line, in the units
    /// Font.GetTextWidth returns. Text is only split at newlines inside runs, and a run without a
    /// newline continues the current line.
    /// </summary>
    internal double MeasureMaxWidth()
    {
      double allLinesLength = 0, lineLength = 0;
      foreach(var thisFormattedText in m_value as List<FormattedText>)
      {
        var font = thisFormattedText.Font;
        if(thisFormattedText.Text.Contains('\n'))
        {
          var lines = thisFormattedText.Text.Split('\n').ToList();
          foreach(var line in lines)
          {
            lineLength += Xceed.Drawing.Font.GetTextWidth(line, font.Name, Convert.ToSingle(font.Size));
            if(((thisFormattedText.Text.Length == thisFormattedText.Text.IndexOf(line) + line.Length) || (thisFormattedText.Text.IndexOf(line) + line.Length < thisFormattedText.Text.Length)))
            {
              // A piece before a newline ends its line. The running width replaces the maximum and
              // restarts at zero only when it is larger. The last piece of a run stays open, so
              // the next run continues that line.
              if((lines.IndexOf(line) < lines.Count() - 1) && (lineLength > allLinesLength))
              {
                allLinesLength = lineLength;
                lineLength = 0;
              }
            }
          }
          continue;
        }
        lineLength += Xceed.Drawing.Font.GetTextWidth(thisFormattedText.Text, thisFormattedText.Font.Name, Convert.ToSingle(font.Size));
      }
      // The line still open at the end is compared too.
      if(lineLength != 0 && lineLength > allLinesLength)
      {
        allLinesLength = lineLength;
      }
      return allLinesLength;
    }

    /// <summary>
    /// Measure the maximum height of the contents, in font height unit.
    /// </summary>
    internal double MeasureMaxHeight()
    {
      // Each line is as tall as its tallest run, and the line heights are added up. For runs "Ab"
      // (height 15) and "c\nd" (height 20), the first line is 20, the newline adds it and resets,
      // and "d" gives 20, for a total of 40.
      double allLinesHeight = 0; double maxHeight = 0;
      foreach(var thisFormattedText in m_value as List<FormattedText>)
      {
        var font = thisFormattedText.Font;
        if(thisFormattedText.Text.Contains('\n'))
        {
          var lines = thisFormattedText.Text.Split('\n').ToList();
          for(int i = 0; i < lines.Count; i++)
          {
            var partHeight = Xceed.Drawing.Font.GetTextHeight(lines[i], font.Name, Convert.ToSingle(font.Size), int.MaxValue);
            if(partHeight > maxHeight)
            {
              maxHeight = partHeight;
            }
            if(i < lines.Count - 1)
            {
              allLinesHeight += maxHeight;
              maxHeight = 0;
            }
          }
          continue;
        }
        var lineHeight = Xceed.Drawing.Font.GetTextHeight(thisFormattedText.Text, thisFormattedText.Font.Name, Convert.ToSingle(font.Size), int.MaxValue);
        if(lineHeight > maxHeight)
        {
          maxHeight = lineHeight;
        }
      }
      if(maxHeight != 0)
      {
        allLinesHeight += maxHeight;
      }
      return allLinesHeight;
    }

    /// <summary>
    /// Returns the text as the cell would display it, for measuring. Booleans become TRUE or FALSE,
    /// and numbers and dates are formatted with the cell's effective format.
    /// </summary>
    private string GetValueToMeasure()
    {
      var returnValue = string.Empty;
      switch(DataType)
      {
        case DataType.Boolean:
          returnValue = (Value.ToString().ToLower() == "true" ? "TRUE" : "FALSE");
          break;

        case DataType.Number:
        case DataType.DateTime:
        case DataType.TimeSpan:
          var customFormat = GetCustomFormat();
          var predefinedFormatId = GetPredefinedNumberFormatId();

          // When a predefined id other than General applies, its format string replaces the custom
          // format. An id not found in Style.DefaultPredefinedNumberFormat throws.
          if(predefinedFormatId != Style.DefaultGeneralPredefinedFormat && !Style.DefaultPredefinedNumberFormat.TryGetValue(predefinedFormatId, out customFormat))
            throw new InvalidDataException("Cell " + Address + " contains an invalid PredefinedNumberFormatId.");

          if(DataType == DataType.Number)
          {
            returnValue = Convert.ToDouble(Value).ToString(customFormat);
          }
          else if(DataType == DataType.DateTime)
          {
            // "AM/PM" is replaced with the .NET "tt" specifier before formatting.
            customFormat = HelperFunctions.Replace(customFormat, "AM/PM", "tt", StringComparison.OrdinalIgnoreCase);
            returnValue = ((DateTime)Value).ToString(customFormat);
          }
          else if(DataType == DataType.TimeSpan)
          {
            returnValue = ((TimeSpan)Value).ToString(customFormat);
          }

          // Color section tags are removed from the formatted text, so they are not counted in its
          // width.
          returnValue = HelperFunctions.Replace(returnValue, "[Black]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Blue]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Cyan]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Green]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Magenta]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Red]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[White]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Yellow]", "", StringComparison.OrdinalIgnoreCase);
          returnValue = HelperFunctions.Replace(returnValue, "[Colour]", "", StringComparison.OrdinalIgnoreCase);
          return returnValue;

        default:
          returnValue = Value.ToString();
          break;
      }
      return returnValue;
    }

    /// <summary>
    /// "s" and "inlineStr" both mean Text, and unknown codes throw. "n" and a missing attribute go
    /// on to the style check. Without either, DataType keeps its current value.
    /// </summary>
    private void ReadType(XmlReader xmlReader)
    {
      var type = xmlReader.GetAttribute("t");
      if(!string.IsNullOrEmpty(type))
      {
        switch(type)
        {
          case "b":
            DataType = DataType.Boolean;
            return;
          case "s":
          case "inlineStr":
            DataType = DataType.Text;
            return;
          case "e":
            DataType = DataType.Error;
            return;
          case "str":
            DataType = DataType.FormulaString;
            return;
          case "d":
            DataType = DataType.DateTime;
            return;
          case "n":
            DataType = DataType.Number;
            break;
          default:
            throw new InvalidOperationException("Cell " + Address + " contains an unknown cell type.");
        }
      }

      // A cell that is not General takes its type from the format, so a numeric cell with a date
      // format reads as DateTime or TimeSpan.
      var style = GetReadonlyStyle();
      if(!(style.PredefinedNumberFormatId == Style.DefaultGeneralPredefinedFormat && string.IsNullOrEmpty(style.CustomFormat)))
      {
        DataType = Style.GetDataTypeFromFormat(style);
      }
    }

    /// <summary>
    /// Read through the Formula setter, so the leading "=" is added back and a parser is built.
    /// </summary>
    private void ReadFormula(XmlReader xmlReader)
    {
      Formula = xmlReader.ReadElementContentAsString();
    }

    /// <summary>
    /// Values are stored straight into m_value, bypassing the Value setter, so reading changes
    /// neither the style nor the shared strings.
    /// </summary>
    private void ReadValue(XmlReader xmlReader)
    {
      switch(DataType)
      {
        case DataType.Boolean:
          m_value = xmlReader.ReadElementContentAsBoolean();
          return;

        // "v" holds an index into shared strings. A single-run entry becomes a plain string, and a
        // multi-run entry keeps its list.
        case DataType.Text:
          var sharedStrings = this.Workbook.SharedStrings;
          SharedStringId = (uint)xmlReader.ReadElementContentAsInt();
          var formattedTextList = sharedStrings[(int)SharedStringId];
          if(formattedTextList.Count > 1)
            m_value = formattedTextList;
          else
            m_value = formattedTextList[0].Text;
          return;

        case DataType.DateTime:
          // A "d" cell holds an ISO 8601 date, any other date cell a serial number.
          string dateText = xmlReader.ReadElementContentAsString();
          double doubleValue;
          m_value = double.TryParse(dateText, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue) ? DateTime.FromOADate(doubleValue) : XmlConvert.ToDateTime(dateText, XmlDateTimeSerializationMode.Unspecified);
          return;

        case DataType.TimeSpan:
          // The serial number is turned into a span by subtracting Style.DefaultOLEDate.
          // WriteValue adds it back.
          var span = DateTime.FromOADate(xmlReader.ReadElementContentAsDouble()) - Style.DefaultOLEDate;

          m_value = new TimeSpan(span.Ticks);
          return;

        case DataType.Error:
        case DataType.FormulaString:
          m_value = xmlReader.ReadElementContentAsString();
          return;

        default:

          string value = xmlReader.ReadElementContentAsString();

          // Default: text that parses as an invariant number is stored as a double. Any other text
          // is kept as a string and the type becomes Text.
          if(double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
          {
            m_value = result;
          }
          else
          {
            m_value = value;
            DataType = DataType.Text;
          }
          return;
      }
    }

    /// <summary>
    /// The inline text joins the shared strings, since a Text cell is written back with its shared
    /// string id. Rich runs are read as one plain text.
    /// </summary>
    private void ReadInlineString(XmlReader xmlReader)
    {
      // XElement.Value joins the text of all nested runs into one string.
      using(var inlineStringReader = xmlReader.ReadSubtree())
        m_value = System.Xml.Linq.XElement.Load(inlineStringReader).Value;

      // IndexOf finds an equal entry or the one just appended, and that index becomes
      // SharedStringId.
      var formattedTextList = new FormattedTextList() { new FormattedText(m_value as string, null) };
      var sharedStrings = this.Workbook.SharedStrings;
      if(sharedStrings.IndexOf(formattedTextList) < 0)
        sharedStrings.Add(formattedTextList);
      SharedStringId = (uint)sharedStrings.IndexOf(formattedTextList);
    }

    /// <summary>
    /// Number, DateTime and TimeSpan get no "t" attribute. They are saved as plain numbers, and
    /// ReadType finds dates again through the style.
    /// </summary>
    private void WriteType(XmlWriter xmlWriter)
    {
      if(xmlWriter == null)
        return;

      switch(DataType)
      {
        case DataType.Boolean:
          xmlWriter.WriteAttributeString("t", "b");
          break;

        case DataType.Text:
          xmlWriter.WriteAttributeString("t", "s");
          break;

        case DataType.Error:
          xmlWriter.WriteAttributeString("t", "e");
          break;

        case DataType.FormulaString:
          xmlWriter.WriteAttributeString("t", "str");
          break;
      }
    }

    private void WriteFormula(XmlWriter xmlWriter)
    {
      if(xmlWriter == null)
        return;

      xmlWriter.WriteStartElement("f");
      // The file holds the formula without the "=" that Formula starts with.
      xmlWriter.WriteString(Formula.StartsWith("=") ? Formula.Substring(1) : Formula);
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// A null Value writes no "v" element.
    /// </summary>
    private void WriteValue(XmlWriter xmlWriter)
    {
      if(xmlWriter == null || Value == null)
        return;

      string valueString = "";
      switch(DataType)
      {
        case DataType.Number:
          // Numbers are converted to double and written with the invariant culture, so 0.5 is
          // always "0.5".
          valueString = Convert.ToDouble(Value).ToString(CultureInfo.InvariantCulture);
          break;

        case DataType.Boolean:
          // Booleans are written as "1" or "0".
          valueString = (bool)Value ? "1" : "0";
          break;

        case DataType.DateTime:
          {
            var dtValue = (System.DateTime)Value;
            // Dates are written as OLE serial numbers.
            valueString = dtValue.ToOADate().ToString(CultureInfo.InvariantCulture);
            break;
          }

        case DataType.TimeSpan:
          // A span is saved as the serial of Style.DefaultOLEDate plus the span, the inverse of
          // the subtraction in ReadValue.
          valueString = (Style.DefaultOLEDate + (System.TimeSpan)Value).ToOADate().ToString(CultureInfo.InvariantCulture);
          break;

        case DataType.Text:
          // Text writes its shared string index, not the text.
          valueString = SharedStringId.ToString();
          break;

        default:
          valueString = Value.ToString();
          break;
      }

      xmlWriter.WriteStartElement("v");
      xmlWriter.WriteString(valueString);
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Lookup order: the cell's custom format, then the row's, then the column's, else empty.
    /// </summary>
    private string GetCustomFormat()
    {
      var style = GetReadonlyStyle();
      if(!string.IsNullOrEmpty(style.CustomFormat))
        return style.CustomFormat;

      var rowStyle = Worksheet.Rows[RowId].GetReadonlyStyle();
      if(!string.IsNullOrEmpty(rowStyle.CustomFormat))
        return rowStyle.CustomFormat;

      var columnStyle = Worksheet.Columns[ColumnId].GetReadonlyStyle();
      if(!string.IsNullOrEmpty(columnStyle.CustomFormat))
        return columnStyle.CustomFormat;

      return string.Empty;
    }

    /// <summary>
    /// Same order as GetCustomFormat: cell, row, column. The first id that is not General wins.
    /// </summary>
    private int GetPredefinedNumberFormatId()
    {
      var style = GetReadonlyStyle();
      if(style.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat)
        return style.PredefinedNumberFormatId;

      var rowStyle = Worksheet.Rows[RowId].GetReadonlyStyle();
      if(rowStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat)
        return rowStyle.PredefinedNumberFormatId;

      var columnStyle = Worksheet.Columns[ColumnId].GetReadonlyStyle();
      if(columnStyle.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat)
        return columnStyle.PredefinedNumberFormatId;

      return Style.DefaultGeneralPredefinedFormat;
    }

    /// <summary>
    /// Only acts when the cell has neither a custom format nor a date format id. An inherited row
    /// or column format is tried first.
    /// </summary>
    private void SetDateTimeFormat(object newValue)
    {
      var style = GetReadonlyStyle();
      if(string.IsNullOrEmpty(style.CustomFormat)
        && !Style.IsPredefinedFormatDateId(style.PredefinedNumberFormatId))
      {
        var cellStyle = GetStyle();
        cellStyle.CustomFormat = GetCustomFormat();

        if(string.IsNullOrEmpty(cellStyle.CustomFormat))
        {
          cellStyle.PredefinedNumberFormatId = GetPredefinedNumberFormatId();

          // When nothing inherited is a date format, a date with no time part gets the default
          // date format. Other dates get the date-time format, and spans get "hh\:mm\:ss". Any
          // other type throws.
          if(!Style.IsPredefinedFormatDateId(cellStyle.PredefinedNumberFormatId))
          {
            if(newValue is System.DateTime)
            {
              var dtValue = (System.DateTime)newValue;
              cellStyle.PredefinedNumberFormatId = (dtValue.Date == dtValue) ? Style.DefaultDatePredefinedFormat : Style.DefaultDateTimePredefinedFormat;
            }
            else if(newValue is System.TimeSpan)
            {
              cellStyle.CustomFormat = @"hh\:mm\:ss";
            }
            else
              throw new InvalidDataException("Cell " + Address + " can't set format for value of type " + newValue.GetType().ToString() + ".");
          }
        }
        SetStyle(cellStyle);
      }
    }

    private void SetStyleFromParent()
    {
      // Only cells with a position inherit. Reset's RowId of -1 turns this off.
      if(RowId >= 0 && ColumnId >= 0)
      {
        var row = Worksheet.Rows[RowId];
        var column = Worksheet.Columns[ColumnId];

        // A cell on the default style shares the pool index of a single styled row or column. When
        // both row and column are styled, it gets their merged style.
        if(IsUsingDefaultStyle())
        {
          if(!row.IsUsingDefaultStyle() && !column.IsUsingDefaultStyle())
          {
            var newStyle = Style.MergeStyles(row.GetReadonlyStyle(), column.GetReadonlyStyle());
            SetStyle(newStyle);
          }
          else if(!row.IsUsingDefaultStyle())
          {
            SetStylePoolIndex(row.GetStylePoolIndex());
          }
          else if(!column.IsUsingDefaultStyle())
          {
            SetStylePoolIndex(column.GetStylePoolIndex());
          }
        }
        else
        {
          // A cell with its own style is merged with the row's style, the column's, or both. A
          // styled cell is never replaced by a parent's style.
          if(!row.IsUsingDefaultStyle() && !column.IsUsingDefaultStyle())
          {
            var tmpStyle = Style.MergeStyles(row.GetReadonlyStyle(), column.GetReadonlyStyle());
            var newStyle = Style.MergeStyles(GetReadonlyStyle(), tmpStyle);
            SetStyle(newStyle);
          }
          else if(!row.IsUsingDefaultStyle())
          {
            var newStyle = Style.MergeStyles(GetReadonlyStyle(), row.GetReadonlyStyle());
            SetStyle(newStyle);
          }
          else if(!column.IsUsingDefaultStyle())
          {
            var newStyle = Style.MergeStyles(GetReadonlyStyle(), column.GetReadonlyStyle()); ;
            SetStyle(newStyle);
          }
        }
      }
    }

    private Xceed.Drawing.Font GetTextFont(Font formattedTextFont)
    {
      // Builds style flags as bits: bold 1, italic 2, underline 4, strikethrough 8. Bold plus
      // underline gives 5.
      Xceed.Drawing.FontStyle fontStyle = (Xceed.Drawing.FontStyle)((formattedTextFont.Bold ? 1 : 0) |
        (formattedTextFont.Italic ? 2 : 0) |
        (formattedTextFont.Underline ? 4 : 0) |
        (formattedTextFont.Strikethrough ? 8 : 0));

      return new Xceed.Drawing.Font(formattedTextFont.Name, Convert.ToSingle(formattedTextFont.Size), fontStyle);
    }

    private DataValidation GetDataValidationFromWorsheet()
    {
      // Every lookup sets the worksheet's dynamic validation flag.
      this.Worksheet.IsDynamicValidation = true;
      // Returns the first rule whose cell addresses include this cell's address, or null.
      var internalValidation = Worksheet.DataValidations.FirstOrDefault(validation => validation.RangeBuilder.CellAddresses.ContainsKey(Address));
      return internalValidation;
    }
  }
}
