using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Dialog listing the data fields not bound to a column yet; the user picks the ones to add.
  /// </summary>
  internal class BoundColumnAdditionSelector : Form
  {
    public BoundColumnAdditionSelector()
    {
      this.Text = "Add Bound Columns";
      this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ShowInTaskbar = false;
      this.ClientSize = new Size( 260, 300 );

      m_listBox = new ListBox();
      // MultiExtended lets Shift and Ctrl select several fields at once.
      m_listBox.SelectionMode = SelectionMode.MultiExtended;
      m_listBox.Location = new Point( 8, 8 );
      m_listBox.Size = new Size( 244, 246 );
      m_listBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      m_listBox.DoubleClick += new EventHandler( this.ListBox_DoubleClick );

      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      // The two buttons sit 6 pixels apart (96 + 75 = 171 and 177), and Cancel ends at 252,
      // matching the list box's right edge.
      ok.Location = new Point( 96, 264 );
      ok.Size = new Size( 75, 24 );
      ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.Location = new Point( 177, 264 );
      cancel.Size = new Size( 75, 24 );
      cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

      this.Controls.Add( m_listBox );
      this.Controls.Add( ok );
      this.Controls.Add( cancel );
      this.AcceptButton = ok;
      this.CancelButton = cancel;
    }

    /// <summary>
    /// Returns the list box's own collection, read after the dialog closes.
    /// </summary>
    public ListBox.SelectedObjectCollection SelectedItems
    {
      get { return m_listBox.SelectedItems; }
    }

    /// <summary>
    /// Returns the index at which the list box placed the item.
    /// </summary>
    public int Add( object item )
    {
      return m_listBox.Items.Add( item );
    }

    public void Clear()
    {
      m_listBox.Items.Clear();
    }

    private void ListBox_DoubleClick( object sender, EventArgs e )
    {
      // A double-click with nothing selected leaves the dialog open. With a selection, it closes
      // the dialog as OK.
      if( m_listBox.SelectedItems.Count > 0 )
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private ListBox m_listBox;
  }
}
