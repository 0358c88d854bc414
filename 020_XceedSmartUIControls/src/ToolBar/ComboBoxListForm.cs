/*
 * Shows the combo box tool's item list in a drop-down window. The constructor styles the list's
 * borders and background according to the UI style. DroppingDown sizes the list and marks the
 * tool's current item before the base drop-down runs. OnSettingLocation lines the window up with
 * the combo box part of the tool and keeps it on the screen. The location and sizing code casts
 * the parent item to ComboBoxTool without checking, so the parent item must be one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI;
using Xceed.SmartUI.Forms;

using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.ToolBar
{
    internal class ComboBoxListForm : DropDownForm
    {
        public ComboBoxListForm( Form owner, SmartItem parentItem )
            : base( owner, parentItem )
        {
            this.AccessibleRole = AccessibleRole.List;

            SmartControl control = this.SmartControl;
            SmartItemCollection items = control.Items;

            // Normal, VS2005 and Professional styles get a single themed border line, and every
            // other style gets a two-line border in system colors.
            if( ( control.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Normal )
                || ( control.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.VS2005 ) || ( control.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Professional ) )
            {
                SingleLineBorders border = new SingleLineBorders();
                border.Color = SmartPaint.GetColorFromTheme( ThemeColor.Border, control );
                items.Borders = border;
            }
            else
            {
                DoubleLineBorders border = new DoubleLineBorders();
                border.OuterLineColor = SystemColors.ControlDark;
                border.InnerLineColor = SystemColors.Window;
                items.Borders = border;
            }

            items.BackColor = SystemColors.Window;
            items.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        protected override void DroppingDown()
        {
            UpdateSize();

            ComboBoxTool parent = this.SmartControl.ParentItem as ComboBoxTool;
            
            // Marking the tool's selected item as selected highlights it in the list when the list
            // opens.
            if( (parent != null) && (parent.SelectedItem != null))
              parent.SelectedItem.Selected = true;

            base.DroppingDown();
        }

        protected override void OnSettingLocation( SettingLocationEventArgs e )
        {
            Point location = e.Location;
            Rectangle comboBoxBounds = ( (ComboBoxTool)this.SmartControl.ParentItem ).ComboBoxBounds;

            // The location is shifted right by the combo box part's offset, then clamped so the
            // window's right edge stays on the screen.
            location.X += comboBoxBounds.X;

            Screen currentScreen = Screen.FromPoint( location );
            location.X = Math.Min( location.X, currentScreen.Bounds.Right - e.Size.Width );

            // If the list would run past the screen bottom, it opens above the anchor, no higher
            // than the screen top. Otherwise it moves up by the anchor height minus the combo box
            // bottom, for example 30 − 22 = 8 pixels.
            if( ( location.Y + e.Size.Height ) > currentScreen.Bounds.Bottom )
            {
                Rectangle anchorRectangle = e.AnchorRectangle;
                location.Y = Math.Max( anchorRectangle.Top - e.Size.Height, currentScreen.Bounds.Top );
                location.Y += comboBoxBounds.Y;
            }
            else
                location.Y -= e.AnchorRectangle.Height - comboBoxBounds.Bottom;

            e.Location = location;

            base.OnSettingLocation( e );
        }

        private void UpdateSize()
        {
            // Checked arithmetic makes an overflowing size sum throw instead of wrapping.
            checked
            {
                // Because numItems starts at 1, a limit of 8 lets only seven items add their
                // height.
                int numItems = 1;
                int maxHeight = 8;
                bool setWidth = false;

                SmartControl control = this.SmartControl;
                Margins itemsMargins = control.Items.Margins;

                if (this.ParentItem is ComboBoxTool)
                {
                  maxHeight = ((ComboBoxTool) this.ParentItem).MaxDropDownItems;
                  setWidth =  ((ComboBoxTool) this.ParentItem).FitDropDownWidthToItems;
                }


                // The height starts from the list's top and bottom margins.
                int deltaHeight = itemsMargins.Top + itemsMargins.Bottom;
                int maxWidth = 0;

                Screen currentScreen = Screen.FromPoint( this.Location );

                foreach( SmartItem item in control.VisibleItems )
                {
                    // Once the item limit or the screen height is reached, the height stops
                    // growing, and the loop goes on only when it still needs to measure widths.
                    if( ( numItems >= maxHeight ) || ( ( deltaHeight + item.IdealSize.Height ) > currentScreen.Bounds.Height ) )
                    {
                        if( !setWidth )
                            break;
                    }
                    else
                        deltaHeight += item.IdealSize.Height;

                    if (setWidth)
                    {
                      if (item.IdealSize.Width > maxWidth )
                          maxWidth = item.IdealSize.Width;
                    }

                    ++numItems;
                }

                // The width is capped at the screen width and is never narrower than the combo box
                // part.
                if( maxWidth > currentScreen.Bounds.Width )
                    maxWidth = currentScreen.Bounds.Width;

                Rectangle comboBoxBounds = ( (ComboBoxTool)control.ParentItem ).ComboBoxBounds;
                Size newSize = new Size( Math.Max( comboBoxBounds.Width, maxWidth ), deltaHeight );

                if( control.Size != newSize )
                    control.Size = newSize;
            }
        }
    }
}
