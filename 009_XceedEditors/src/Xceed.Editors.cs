/*
 * Backs a combo box whose list is a grid. ComboBoxTextBoxArea is the combo box's text area. It
 * paints the selected item's image. It turns arrow keys, page keys and wheel turns into moves of
 * the drop-down GridControl's current row. In AutoComplete and FirstChar search modes it maps
 * typed characters to WinComboBox.Find over the first DisplayFormat column that the grid has.
 * ListBoxGrid is a drop-down grid that highlights the row under the pointer without changing its
 * current row. On a click it makes the hit row current and closes the list. It reports
 * current-row, data-source and data-member changes back to its WinComboBox, and it recomputes
 * column widths whenever its size or data rows change. QueryItemTextEventArgs carries an item and
 * a display format in, and a text out that a handler fills.
 */
namespace Xceed.Editors
{
    using System;
    using System.CodeDom;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Xceed.Grid;
    using Xceed.UI;

    public class ComboBoxTextBoxArea : TextBoxArea
    {
        /// <summary>
        /// Besides keeping the combo box for every later lookup, the constructor sets one flag on
        /// the combo box and one on this area through their flag masks.
        /// </summary>
        public ComboBoxTextBoxArea(WinComboBox winComboBox) : base(winComboBox)
        {
            this.m_comboBox = winComboBox;
            winComboBox.m_flags[WinTextBox.mask_denyDropDownSetControl] = true;
            base.m_flags[TextBoxArea.mask_enableMaskOnEnter] = true;
        }

        /// <summary>
        /// This constructor leaves m_comboBox null. Among the members here, only PaintBordersCore
        /// checks for that, and it returns right after the base borders.
        /// </summary>
        internal ComboBoxTextBoxArea(WinTextBoxBase textBox)
        {
        }

        /// <summary>
        /// The image of the selected item is drawn over the border band after the base borders,
        /// in the area the combo box keeps free for it beside the text (ImagePosition).
        /// </summary>
        protected override void PaintBordersCore(Graphics graphics, Rectangle windowRectangle)
        {
            base.PaintBordersCore(graphics, windowRectangle);

            if ((this.m_comboBox == null) || (this.m_comboBox.ImagePosition == ImagePosition.None))
            {
                return;
            }
            Image image = this.m_comboBox.GetImageToPaint();
            if (image == null)
            {
                return;
            }
            // With ImagePosition.Right, the image slot ends ImagePadding.Right inside the right
            // edge. Otherwise it starts ImagePadding.Left inside the left edge. Example: a
            // 200-pixel-wide window, 2-pixel side padding, 1-pixel top and bottom padding and a
            // 16x16 ImageSize give left = 200 - 2 - 16 = 182. For a 20-pixel-high window the area
            // is then (182, 1, 16, 18).
            Margins padding = this.m_comboBox.ImagePadding;
            Size imageSize = this.m_comboBox.ImageSize;
            int left = (this.m_comboBox.ImagePosition == ImagePosition.Right)
                ? (windowRectangle.Right - padding.Right - imageSize.Width)
                : (windowRectangle.Left + padding.Left);
            Rectangle area = new Rectangle(left, windowRectangle.Top + padding.Top, imageSize.Width, windowRectangle.Height - padding.Top - padding.Bottom);
            // Padding larger than the window height, or a zero ImageSize width, leaves an empty
            // area, and nothing is drawn.
            if ((area.Width <= 0) || (area.Height <= 0))
            {
                return;
            }
            bool preserveAspectRatio = this.m_comboBox.PreserveImageAspectRatio;
            // With aspect ratio kept, DrawTool picks a size that fits the image's proportions
            // inside the area. Otherwise the image is stretched to the whole area.
            Size drawnImageSize = preserveAspectRatio ? Xceed.Utils.Drawing.DrawTool.GetAspectRatioSize(area.Size, image.Size) : area.Size;
            // The container scopes the clip to this draw. EndContainer in the finally block
            // restores the caller's clip even if DrawImage throws, so later border and text
            // painting is not cut to the image slot.
            System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();
            try
            {
                graphics.SetClip(area, System.Drawing.Drawing2D.CombineMode.Intersect);
                // The combo box's ImageStyle is passed to DrawTool by its numeric value, so both
                // enums must keep matching values.
                Xceed.Utils.Drawing.DrawTool.DrawImage(graphics, area, image, this.m_comboBox.ImageAlignment, (Xceed.Utils.Drawing.ImageStyle)(int)this.m_comboBox.ImageStyle, this.m_comboBox.Enabled, 1, preserveAspectRatio, drawnImageSize);
            }
            finally
            {
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// Returns the first name between a pair of '%' in DisplayFormat that the drop-down grid
        /// has as a column, or null. DisplayFormat must not be null. Each pass searches from
        /// position i, so the text between two pairs is also tried as a name. Example: for "%Name%
        /// - %Code%", "Name" is tried first. If the grid has no such column, " - " is tried next,
        /// and then "Code".
        /// </summary>
        private string getFirstDisplayColumnName()
        {
            string displayFormat = this.m_comboBox.DisplayFormat;
            int length = displayFormat.Length;
            for (int i = 0; (i < length) && (i >= 0); i++)
            {
                int index = displayFormat.IndexOf("%", i);
                if ((index < 0) || ((index + 1) > length))
                {
                    return null;
                }
                int endIndex = displayFormat.IndexOf("%", index + 1);
                if (endIndex < 0)
                {
                    return null;
                }
                // An empty pair "%%" is skipped, because it names no column.
                if ((index + 1) != endIndex)
                {
                    string columnName = displayFormat.Substring(index + 1, (endIndex - index) - 1);
                    // Any exception from the column lookup is swallowed and treated as "not a
                    // column", so the search goes on with the next position.
                    try
                    {
                        if (this.m_comboBox.DropDownControl.Columns[columnName] != null)
                        {
                            return columnName;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return null;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt combinations and keys already handled go straight to the base class. The four
            // navigation keys below are handled and return early, so the base never sees them.
            if (!e.Handled && !e.Alt)
            {
                switch (e.KeyCode)
                {
                    case Keys.PageUp:
                    {
                        GridControl dropDownControl = this.m_comboBox.DropDownControl;
                        // When the list is open, its selected row can differ from its current row,
                        // for example after ListBoxGrid highlights the row under the pointer.
                        // Making the selected row current first makes the move start from the
                        // highlighted row.
                        if (this.m_comboBox.DroppedDown && (dropDownControl.SelectedRows.Count > 0))
                        {
                            dropDownControl.CurrentRow = dropDownControl.SelectedRows[0];
                        }
                        // Ctrl+PageUp jumps to the top of the data section, while PageUp alone
                        // moves one page up from the current row.
                        if (e.Control)
                        {
                            dropDownControl.MoveCurrentRow(VerticalDirection.Top, GridSection.Data);
                        }
                        else
                        {
                            dropDownControl.MoveCurrentRow(VerticalDirection.PageUp, GridSection.Current);
                        }
                        // Scrolling the new row into view only matters while the list is shown.
                        // When it is closed, the move changes the selection without any visible
                        // list.
                        if ((dropDownControl.CurrentRow != null) && this.m_comboBox.DroppedDown)
                        {
                            dropDownControl.CurrentRow.BringIntoView();
                        }
                        // The whole text is selected after each move, so the next typed character
                        // replaces the text shown for the newly chosen row.
                        base.SelectAll();
                        e.Handled = true;
                        return;
                    }
                    case Keys.PageDown:
                    {
                        GridControl dropDownControl = this.m_comboBox.DropDownControl;
                        if (this.m_comboBox.DroppedDown && (dropDownControl.SelectedRows.Count > 0))
                        {
                            dropDownControl.CurrentRow = dropDownControl.SelectedRows[0];
                        }
                        // Ctrl+PageDown jumps to the bottom of the data section, mirroring
                        // Ctrl+PageUp.
                        if (e.Control)
                        {
                            dropDownControl.MoveCurrentRow(VerticalDirection.Bottom, GridSection.Data);
                        }
                        else
                        {
                            dropDownControl.MoveCurrentRow(VerticalDirection.PageDown, GridSection.Current);
                        }
                        if ((dropDownControl.CurrentRow != null) && this.m_comboBox.DroppedDown)
                        {
                            dropDownControl.CurrentRow.BringIntoView();
                        }
                        base.SelectAll();
                        e.Handled = true;
                        return;
                    }
                    // Up and Down follow the same steps as the page keys, but they move a single
                    // row and have no Ctrl variant.
                    case Keys.Up:
                    {
                        GridControl dropDownControl = this.m_comboBox.DropDownControl;
                        if (this.m_comboBox.DroppedDown && (dropDownControl.SelectedRows.Count > 0))
                        {
                            dropDownControl.CurrentRow = dropDownControl.SelectedRows[0];
                        }
                        dropDownControl.MoveCurrentRow(VerticalDirection.Up, GridSection.Current);
                        if ((dropDownControl.CurrentRow != null) && this.m_comboBox.DroppedDown)
                        {
                            dropDownControl.CurrentRow.BringIntoView();
                        }
                        base.SelectAll();
                        e.Handled = true;
                        return;
                    }
                    case Keys.Down:
                    {
                        GridControl dropDownControl = this.m_comboBox.DropDownControl;
                        if (this.m_comboBox.DroppedDown && (dropDownControl.SelectedRows.Count > 0))
                        {
                            dropDownControl.CurrentRow = dropDownControl.SelectedRows[0];
                        }
                        dropDownControl.MoveCurrentRow(VerticalDirection.Down, GridSection.Current);
                        if ((dropDownControl.CurrentRow != null) && this.m_comboBox.DroppedDown)
                        {
                            dropDownControl.CurrentRow.BringIntoView();
                        }
                        base.SelectAll();
                        e.Handled = true;
                        return;
                    }
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // AutoComplete: the text typed so far (before the selection) plus the key selects the
            // first item whose first display column starts with it; the rest of the item's text
            // is selected. With no such item the key is typed when free text is allowed.
            // Backspace searches again with one typed character less.
            if (!e.Handled && (this.m_comboBox.SearchMode == SearchMode.AutoComplete) && (!char.IsControl(e.KeyChar) || (e.KeyChar == '\b')))
            {
                string firstDisplayColumnName = this.getFirstDisplayColumnName();
                if ((firstDisplayColumnName != null) && (firstDisplayColumnName.Length > 0))
                {
                    // Only the text before the caret counts as typed. The selected rest is what a
                    // previous match filled in. Example: items "Apple" and "Apricot" with "A"
                    // typed show "Apple" with "pple" selected. Typing 'p' searches "Ap", and the
                    // match again leaves "ple" selected after the caret at 2.
                    string typedText = base.Text.Substring(0, Math.Min(base.SelectionStart, base.Text.Length));
                    if (e.KeyChar != '\b')
                    {
                        typedText += e.KeyChar;
                    }
                    else if (typedText.Length > 0)
                    {
                        // Backspace removes one typed character and searches again. Because a
                        // match marks the key as handled, the backspace itself never reaches the
                        // base text box, and the shorter prefix's item is shown instead. Backspace
                        // with nothing typed searches for the empty string, starting at item 0.
                        typedText = typedText.Substring(0, typedText.Length - 1);
                    }
                    int foundIndex = this.m_comboBox.Find(typedText, 0, firstDisplayColumnName, WinComboBox.SearchPattern.StartsWith, this.m_comboBox.CompareType);
                    if (foundIndex >= 0)
                    {
                        this.m_comboBox.SelectedIndex = foundIndex;
                        this.m_comboBox.RefreshSelectedItemText();
                        // The caret goes back to the end of the typed prefix, and the remainder of
                        // the item's text stays selected, so further typing keeps narrowing the
                        // match.
                        int length = Math.Min(typedText.Length, base.Text.Length);
                        base.Select(length, base.Text.Length - length);
                        e.Handled = true;
                    }
                    else if (!this.m_comboBox.AllowFreeText)
                    {
                        e.Handled = true;
                    }
                }
            }
            // FirstChar mode applies only when free text is not allowed. Each printable key is
            // marked as handled at the end of this block, so it never becomes text, even when no
            // display column is found.
            if ((!e.Handled && !this.m_comboBox.AllowFreeText) && ((this.m_comboBox.SearchMode == SearchMode.FirstChar) && !char.IsControl(e.KeyChar)))
            {
                string firstDisplayColumnName = this.getFirstDisplayColumnName();
                if ((firstDisplayColumnName != null) && (firstDisplayColumnName.Length > 0))
                {
                    // The search starts after the selected item so that pressing the same letter
                    // again cycles through the items that start with it. Example: with item 2
                    // selected and key 'b', the search runs from 3. If nothing from 3 onward
                    // starts with 'b', a second search from 0 wraps around. A selection of -1
                    // gives a start of 0, and that case needs no second search.
                    int index = this.m_comboBox.SelectedIndex + 1;
                    if (index < 0)
                    {
                        index = 0;
                    }
                    int foundIndex = this.m_comboBox.Find(e.KeyChar.ToString(), index, firstDisplayColumnName, WinComboBox.SearchPattern.StartsWith, this.m_comboBox.CompareType);
                    if ((index != 0) && (foundIndex < 0))
                    {
                        foundIndex = this.m_comboBox.Find(e.KeyChar.ToString(), 0, firstDisplayColumnName, WinComboBox.SearchPattern.StartsWith, this.m_comboBox.CompareType);
                    }
                    if (foundIndex >= 0)
                    {
                        this.m_comboBox.SelectedIndex = foundIndex;
                    }
                }
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // When the list is closed, the wheel changes the chosen row. When it is open, the
            // wheel only scrolls the list and leaves the selection alone. Both branches count one
            // step per 120 units of delta, and the base handler runs afterwards in either case.
            if (!this.m_comboBox.DroppedDown)
            {
                GridControl dropDownControl = this.m_comboBox.DropDownControl;
                if (dropDownControl.DataRows.Count > 0)
                {
                    // Navigation starts from the selected row, or from the first data row when the
                    // grid has no current row. This gives the first wheel step a defined starting
                    // point.
                    if (dropDownControl.SelectedRows.Count > 0)
                    {
                        dropDownControl.CurrentRow = dropDownControl.SelectedRows[0];
                    }
                    if (dropDownControl.CurrentRow == null)
                    {
                        dropDownControl.CurrentRow = (DataRow)dropDownControl.DataRows[0];
                    }
                    // Positive delta moves up, and each step takes 120 off. Example: a delta of
                    // 240 moves up two rows, and a delta of 60 still moves up once.
                    int i = e.Delta;
                    while (i > 0)
                    {
                        this.m_comboBox.DropDownControl.MoveCurrentRow(VerticalDirection.Up, GridSection.Current);
                        i -= 120;
                        base.SelectAll();
                    }
                    // The loop also tests e.Delta, so a positive delta that ends below zero (60
                    // becomes -60) does not step back down. A negative delta moves down once per
                    // 120, and -60 moves down once.
                    while ((e.Delta < 0) && (i < 0))
                    {
                        this.m_comboBox.DropDownControl.MoveCurrentRow(VerticalDirection.Down, GridSection.Current);
                        i += 120;
                        base.SelectAll();
                    }
                }
            }
            else
            {
                // When the list is open, the same 120-unit counting scrolls the list one line per
                // step instead of moving the current row.
                GridControl dropDownControl = this.m_comboBox.DropDownControl;
                if (dropDownControl.DataRows.Count > 0)
                {
                    int delta = e.Delta;
                    while (delta > 0)
                    {
                        this.m_comboBox.DropDownControl.Scroll(ScrollDirection.LineUp);
                        delta -= 120;
                    }
                    while ((e.Delta < 0) && (delta < 0))
                    {
                        this.m_comboBox.DropDownControl.Scroll(ScrollDirection.LineDown);
                        delta += 120;
                    }
                }
            }
            base.OnMouseWheel(e);
        }

        private WinComboBox m_comboBox;
    }
}

namespace Xceed.Editors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using Xceed.Grid;
    using Xceed.Grid.Collections;
    using Xceed.UI;
    using System.CodeDom;
    using System.Windows.Forms.Design;

    /// <summary>
    /// A grid that serves as the drop-down list of a WinComboBox. It cannot be selected, and it
    /// hides its row selectors. Pointer movement only highlights rows through SelectedRows, while
    /// clicks make a row current and close the list. Its Default overrides give it no border,
    /// transparent grid lines, no cell navigation, a vertical scroll bar only and no focus
    /// rectangle.
    /// </summary>
    [ToolboxItem(false)]
    internal class ListBoxGrid : GridControl, ISupportIntegralResizing
    {
        private static readonly object IntegralHeightChangedEventKey = new object();
        /// <summary>
        /// This is the property-store key behind IntegralHeight. The key is only stored to record
        /// false, so its absence means the default, true.
        /// </summary>
        private static readonly object IntegralHeightKey = new object();
        private WinComboBox m_combobox = null;
        /// <summary>
        /// These hold the last pointer position seen by OnMouseMove. Starting at -1 makes the first
        /// move always run a hit test. Later moves that report the same point skip it.
        /// </summary>
        private int m_previousX = -1;
        private int m_previousY = -1;
        private static readonly object SingleClickEditChangedEventKey = new object();

        /// <summary>
        /// The grid gets its own BindingContext. Its currency managers are therefore not shared
        /// with the form's, so moving through the list does not move other controls bound to the
        /// same source.
        /// </summary>
        public ListBoxGrid(WinComboBox combobox) : base(combobox.GetType(), new RowSelectorPane(), new FixedColumnSplitter())
        {
            this.m_combobox = combobox;
            base.SetStyle(ControlStyles.Selectable, false);
            base.RowSelectorPane.Visible = false;
            this.BindingContext = new BindingContext();
            this.CanSelect = false;
        }

        /// <summary>
        /// Any mouse press on a data cell closes the list. OnMouseDown has already made the row
        /// under the pointer current.
        /// </summary>
        private void Cell_MouseDown(object sender, MouseEventArgs e)
        {
            DataCell cell = sender as DataCell;
            if (cell != null)
            {
                this.m_combobox.DroppedDown = false;
            }
        }

        private void Cell_MouseEnter(object sender, EventArgs e)
        {
            DataCell cell = sender as DataCell;
            if (cell != null)
            {
                DataRow row = cell.ParentRow as DataRow;
                // The selection is replaced only when the hovered row is not already selected.
                // Moving between cells of the same row therefore does not clear and re-add it.
                if (!base.SelectedRows.Contains(row))
                {
                    base.SelectedRows.Clear();
                    base.SelectedRows.Add(row);
                }
            }
        }

        /// <summary>
        /// The mode comes from the combo box each time, so a change to ColumnWidthAdjustment takes
        /// effect on the next resize or data-row change. Any other value leaves column widths as
        /// they are.
        /// </summary>
        private void UpdateColumnsWidth()
        {
            switch (this.m_combobox.ColumnWidthAdjustment)
            {
                case ColumnWidthAdjustment.ExtendLastColumn:
                    this.ExtendLastColumn(null);
                    break;
                case ColumnWidthAdjustment.FitToItems:
                    this.FitColumnsToFittedWidth();
                    break;
                case ColumnWidthAdjustment.FitToContent:
                case ColumnWidthAdjustment.ExtendToFitLargestCellContent:
                    this.FitVisibleColumnsToContent(this.m_combobox.ColumnWidthAdjustment == ColumnWidthAdjustment.ExtendToFitLargestCellContent);
                    break;
            }
        }

        /// <summary>
        /// With extendOnly set, a column only grows. Example: a column 80 wide whose content fits
        /// in 60 keeps 80 in ExtendToFitLargestCellContent mode, but becomes 60 in FitToContent
        /// mode. Hidden columns keep their widths.
        /// </summary>
        private void FitVisibleColumnsToContent(bool extendOnly)
        {
            foreach (Column column in base.Columns)
            {
                if (column.Visible)
                {
                    int width = column.GetFittedWidth();
                    if (!extendOnly || width > column.Width)
                    {
                        column.Width = width;
                    }
                }
            }
        }

        private void ExtendLastColumn(Column resizedColumn)
        {
            // After counting, index is the visible index of the last visible column, or -1 when no
            // column is visible, in which case nothing changes.
            int index = -1;
            ColumnList columns = base.Columns;
            foreach (Column column in columns)
            {
                if (column.Visible)
                {
                    index++;
                }
            }
            if (index >= 0)
            {
                Column columnAtVisibleIndex = columns.GetColumnAtVisibleIndex(index);
                // The last column gets whatever width the other visible columns and the row
                // selector pane leave. Example: a 300-pixel display width and visible columns of
                // 100 and 120 leave 80 for the last column.
                int width = base.DisplayRectangle.Width - (base.RowSelectorPane.Visible ? base.RowSelectorPane.Width : 0);
                for (int i = 0; i < index; i++)
                {
                    width -= columns.GetColumnAtVisibleIndex(i).Width;
                }
                // When the other columns already overflow, the last column shrinks to 0. If a
                // resized column was passed, it gives back the overflow. Example: columns
                // totalling 350 in 300 pixels give -50, so the resized column loses 50.
                // UpdateColumnsWidth passes null, so there only the clamping to 0 happens.
                if (width < 0)
                {
                    if (resizedColumn != null)
                    {
                        resizedColumn.Width += width;
                    }
                    width = 0;
                }
                columnAtVisibleIndex.Width = width;
            }
        }

        /// <summary>
        /// Unlike FitVisibleColumnsToContent, this sizes every column, hidden ones included, to its
        /// fitted width.
        /// </summary>
        private void FitColumnsToFittedWidth()
        {
            ColumnList columns = base.Columns;
            int count = columns.Count;
            for (int i = 0; i < count; i++)
            {
                columns[i].Width = columns[i].GetFittedWidth();
            }
        }

        /// <summary>
        /// Rounds the given height down to whole data rows and caps it at MaxDropDownItems when
        /// that is positive. It then adds the border. DataRowTemplate.Height must be non-zero.
        /// Example: 100 pixels with 18-pixel rows and MaxDropDownItems 4 gives min(5, 4) * 18 = 72,
        /// plus 2 for a Fixed3D border, so 74.
        /// </summary>
        public int GetPreferredHeight(int height)
        {
            if (this.m_combobox.MaxDropDownItems <= 0)
            {
                height = (height / base.DataRowTemplate.Height) * base.DataRowTemplate.Height;
            }
            else
            {
                height = Math.Min((int)(height / base.DataRowTemplate.Height), this.m_combobox.MaxDropDownItems) * base.DataRowTemplate.Height;
            }
            switch (base.BorderStyle)
            {
                case BorderStyle.Fixed3D:
                    height += 2;
                    break;
                case BorderStyle.FixedSingle:
                    height++;
                    break;
            }
            return height;
        }

        /// <summary>
        /// The width is returned unchanged, because this grid does no integral width sizing, as
        /// IntegralWidth also reports.
        /// </summary>
        public int GetPreferredWidth(int width)
        {
            return width;
        }

        private void Row_MouseDown(object sender, MouseEventArgs e)
        {
            DataRow row = sender as DataRow;
            if (row != null)
            {
                this.m_combobox.DroppedDown = false;
            }
        }

        private void Row_MouseEnter(object sender, EventArgs e)
        {
            DataRow row = sender as DataRow;
            if ((row != null) && !base.SelectedRows.Contains(row))
            {
                if (base.SelectedRows.Count > 0)
                {
                    base.SelectedRows.Clear();
                }
                base.SelectedRows.Add(row);
            }
        }

        /// <summary>
        /// Like the other public properties below, this re-declares a base property to set its own
        /// designer attributes. Its getter and setter go straight to the base.
        /// </summary>
        [ApplyToDesigner(true), Category("Behavior"), Browsable(true), Description("Indicates if the cell editor should be activated when the cell receives focus."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SingleClickEdit
        {
            get
            {
                return base.SingleClickEdit;
            }
            set
            {
                base.SingleClickEdit = value;
            }
        }

        [Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Indicates whether the selected item in the grid remains highlighted when the grid loses focus.")]
        public bool HideSelection
        {
            get
            {
                return base.HideSelection;
            }
            set
            {
                base.HideSelection = value;
            }
        }

        protected override BorderStyle DefaultBorderStyle
        {
            get
            {
                return BorderStyle.None;
            }
        }

        protected override bool DefaultAllowCellNavigation
        {
            get
            {
                return false;
            }
        }

        protected override Color DefaultGridLineColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        protected override Color DefaultInactiveSelectionBackColor
        {
            // The inactive selection colours equal the usual highlight colours. The grid is never
            // selectable, so without this the highlighted row would always be drawn in the
            // inactive colours.
            get
            {
                return SystemColors.Highlight;
            }
        }

        protected override Color DefaultInactiveSelectionForeColor
        {
            get
            {
                return SystemColors.HighlightText;
            }
        }

        protected override GridScrollBars DefaultScrollBars
        {
            get
            {
                return GridScrollBars.Vertical;
            }
        }

        [ApplyToDesigner(false), Browsable(false), Description("Indicates if the grid can be edited."), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        [Browsable(false), Description("The background color that is used when an error occurs in the grid."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("Appearance")]
        public Color ErrorBackColor
        {
            get
            {
                return base.ErrorBackColor;
            }
            set
            {
                base.ErrorBackColor = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The behavior the grid will exhibit if an error occurs."), Category("Behavior"), ApplyToDesigner(true)]
        public ErrorBehaviors ErrorBehaviors
        {
            get
            {
                return base.ErrorBehaviors;
            }
            set
            {
                base.ErrorBehaviors = value;
            }
        }

        [Description("The error icon displayed on the row selector when an error occurs in the grid."), Category("Appearance"), Browsable(false), ApplyToDesigner(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Icon ErrorIcon
        {
            get
            {
                return base.ErrorIcon;
            }
            set
            {
                base.ErrorIcon = value;
            }
        }

        [Category("Appearance"), Description("The foreground color that is used when an error occurs in the grid."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color ErrorForeColor
        {
            get
            {
                return base.ErrorForeColor;
            }
            set
            {
                base.ErrorForeColor = value;
            }
        }

        [Browsable(false), Category("Appearance"), Description("The blink style of the error icon (on the row selector) and the background of cells and rows when an error occurs in the grid."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ErrorBlinkStyle ErrorBlinkStyle
        {
            get
            {
                return base.ErrorBlinkStyle;
            }
            set
            {
                base.ErrorBlinkStyle = value;
            }
        }

        [Browsable(false), Category("Appearance"), Description("The blink rate of the error icon (on the row selector and the background of cells and rows when an error occurs in the grid."), ApplyToDesigner(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ErrorBlinkRate
        {
            get
            {
                return base.ErrorBlinkRate;
            }
            set
            {
                base.ErrorBlinkRate = value;
            }
        }

        [Browsable(false), Category("Behavior"), Description("The selection mode of the grid."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionMode SelectionMode
        {
            get
            {
                return base.SelectionMode;
            }
            set
            {
                base.SelectionMode = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RowSelectorPane RowSelectorPane
        {
            get
            {
                return base.RowSelectorPane;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The location of the resizing grip when the grid is dock-filled on a form."), Category("Appearance"), Browsable(false), ApplyToDesigner(true)]
        public GripLocation GripLocation
        {
            get
            {
                return base.GripLocation;
            }
            set
            {
                base.GripLocation = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool IntegralHeight
        {
            get
            {
                if (base.IsPropertyDefined(IntegralHeightKey))
                {
                    return false;
                }
                return true;
            }
            // Only false is stored. Setting true removes the stored key, so the default is kept as
            // the absence of the key, and the getter reads only that presence.
            set
            {
                if (!value.Equals(base.GetPropertyValue(IntegralHeightKey)))
                {
                    if (!value)
                    {
                        base.Properties[IntegralHeightKey] = value;
                    }
                    else if (base.IsPropertyDefined(IntegralHeightKey))
                    {
                        base.RemovePropertyValue(IntegralHeightKey);
                    }
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IntegralWidth
        {
            get
            {
                return false;
            }
            // Reading always gives false, while any assignment throws NotSupportedException, even
            // an assignment of false.
            set
            {
                throw new NotSupportedException("Setting the IntegralWidth is not supported by the WinComboBox control.");
            }
        }

        /// <summary>
        /// Each new data row, and each cell it has at this point, gets the hover and click handlers
        /// before the base adds the row. Hovering and clicking anywhere on the row then drive the
        /// selection and close the list.
        /// </summary>
        protected override void OnAddingDataRow(AddingDataRowEventArgs e)
        {
            e.DataRow.MouseEnter += new EventHandler(this.Row_MouseEnter);
            e.DataRow.MouseDown += new MouseEventHandler(this.Row_MouseDown);
            foreach (Cell cell in ((IEnumerable)((CellRow)e.DataRow).Cells))
            {
                cell.MouseDown += new MouseEventHandler(this.Cell_MouseDown);
                cell.MouseEnter += new EventHandler(this.Cell_MouseEnter);
            }
            base.OnAddingDataRow(e);
        }

        protected override void OnCurrentRowChanged(EventArgs e)
        {
            // The selection is made to match the new current row, whether it was moved by keys or
            // by code. The combo box is notified before the base handler runs.
            DataRow currentRow = base.CurrentRow as DataRow;
            if ((currentRow != null) && !base.SelectedRows.Contains(currentRow))
            {
                base.SelectedRows.Clear();
                base.SelectedRows.Add(currentRow);
            }
            this.m_combobox.DropDownGrid_CurrentRowChanged();
            base.OnCurrentRowChanged(e);
        }

        protected override void OnDataMemberChanged(EventArgs e)
        {
            // For the data member and the data source, the base updates first, then the combo box
            // is told, so it sees the grid's new state.
            base.OnDataMemberChanged(e);
            this.m_combobox.OnDataMemberChanged(e);
        }

        protected override void OnDataRowsChanged(EventArgs e)
        {
            // Column widths are recomputed before the base handler, so they already fit the new
            // rows when it runs.
            this.UpdateColumnsWidth();
            base.OnDataRowsChanged(e);
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);
            this.m_combobox.OnDataSourceChanged(e);
        }

        /// <summary>
        /// The hit test is done at the left edge of the data area, just after the row selector and
        /// border, so a click anywhere along the row's height finds that row, which becomes the
        /// current row before the list is closed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The border adds 2 pixels for Fixed3D and 1 for FixedSingle, matching
            // GetPreferredHeight. Example: with row selectors hidden and a Fixed3D border, the hit
            // test runs at x = 2.
            int left = base.RowSelectorPane.Visible ? base.RowSelectorPane.Width : 0;
            switch (base.BorderStyle)
            {
                case BorderStyle.Fixed3D:
                    left += 2;
                    break;
                case BorderStyle.FixedSingle:
                    left++;
                    break;
            }
            object visualGridElementAtPoint = base.GetVisualGridElementAtPoint(left, e.Y);
            DataRow row = visualGridElementAtPoint as DataRow;
            DataCell cell = visualGridElementAtPoint as DataCell;
            // A hit on a cell is mapped to its parent row, so cells and row areas are handled
            // alike.
            if (cell != null)
            {
                row = cell.ParentRow as DataRow;
            }
            if (row != null)
            {
                base.CurrentRow = row;
                this.m_combobox.DroppedDown = false;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The hit test runs only when the pointer really moved. The highlighted row changes
            // through SelectedRows alone, while the current row, which the combo box reacts to,
            // stays until a click or a key commits it.
            if ((e.X != this.m_previousX) || (e.Y != this.m_previousY))
            {
                int left = base.RowSelectorPane.Visible ? base.RowSelectorPane.Width : 0;
                switch (base.BorderStyle)
                {
                    case BorderStyle.Fixed3D:
                        left += 2;
                        break;
                    case BorderStyle.FixedSingle:
                        left++;
                        break;
                }
                object visualGridElementAtPoint = base.GetVisualGridElementAtPoint(left, e.Y);
                DataRow row = visualGridElementAtPoint as DataRow;
                DataCell cell = visualGridElementAtPoint as DataCell;
                if (cell != null)
                {
                    row = cell.ParentRow as DataRow;
                }
                if ((row != null) && !base.SelectedRows.Contains(row))
                {
                    base.SelectedRows.Clear();
                    base.SelectedRows.Add(row);
                }
            }
            // The position is stored on every call, including calls that skip the hit test.
            this.m_previousX = e.X;
            this.m_previousY = e.Y;
            base.OnMouseMove(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            this.UpdateColumnsWidth();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The grip location is copied from the combo box each time the list is shown, so a change
        /// to DropDownGripLocation applies the next time the list opens.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (base.Visible)
            {
                this.GripLocation = this.m_combobox.DropDownGripLocation;
            }
            base.OnVisibleChanged(e);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public System.Drawing.Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DataMember
        {
            get
            {
                return base.DataMember;
            }
            set
            {
                base.DataMember = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValueMember
        {
            get
            {
                return base.ValueMember;
            }
            set
            {
                base.ValueMember = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                base.Dock = value;
            }
        }

        [Browsable(false), Description("Indicates if the button can be selected."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("Behavior")]
        public bool CanSelect
        {
            get
            {
                return base.CanSelect;
            }
            // The constructor sets this to false, and DefaultCanSelect is also false, which keeps
            // the list from taking focus from the combo box.
            set
            {
                base.CanSelect = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override bool DefaultCanSelect
        {
            get
            {
                return false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool ShowFocusRectangle
        {
            get
            {
                return base.ShowFocusRectangle;
            }
            set
            {
                base.ShowFocusRectangle = value;
            }
        }

        protected override bool DefaultShowFocusRectangle
        {
            get
            {
                return false;
            }
        }
    }
}

namespace Xceed.Editors
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using Xceed.Grid;

    /// <summary>
    /// Carries an item and the display format into a handler. The handler may set Text, which stays
    /// null until it does.
    /// </summary>
    public class QueryItemTextEventArgs : EventArgs
    {
        private ComboBoxItem m_comboBoxItem;
        private string m_displayFormat;
        private string m_text;

        public QueryItemTextEventArgs(ComboBoxItem item, string displayFormat)
        {
            this.m_comboBoxItem = item;
            this.m_displayFormat = displayFormat;
        }

        public ComboBoxItem Item
        {
            get { return this.m_comboBoxItem; }
        }

        public string DisplayFormat
        {
            get { return this.m_displayFormat; }
        }

        public string Text
        {
            get { return this.m_text; }
            // Text is the only settable member, so a handler's answer comes back through it.
            set
            {
                this.m_text = value;
            }
        }
    }
}
