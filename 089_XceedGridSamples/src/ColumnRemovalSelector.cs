using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The dialog of UnboundMode's "remove column" action: a checked list of the column titles; the
  /// checked ones are to be removed.
  /// </summary>
  public class ColumnRemovalSelector : Form
  {
    public ColumnRemovalSelector()
    {
      m_list = new CheckedListBox();
      m_okButton = new Button();
      m_cancelButton = new Button();

      // One click toggles an item's check, without first selecting it.
      m_list.CheckOnClick = true;
      m_list.SetBounds( 8, 8, 240, 200 );

      m_okButton.Text = "Remove";
      m_okButton.DialogResult = DialogResult.OK;
      m_okButton.SetBounds( 92, 216, 75, 24 );

      m_cancelButton.Text = "Cancel";
      m_cancelButton.DialogResult = DialogResult.Cancel;
      m_cancelButton.SetBounds( 173, 216, 75, 24 );

      // Enter acts as Remove and Esc as Cancel. Their DialogResult closes the dialog when it is
      // shown with ShowDialog.
      this.AcceptButton = m_okButton;
      this.CancelButton = m_cancelButton;
      this.ClientSize = new Size( 256, 248 );
      this.Controls.AddRange( new Control[] { m_list, m_okButton, m_cancelButton } );
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Remove columns";
    }

    public CheckedListBox.ObjectCollection Items
    {
      get
      {
        return m_list.Items;
      }
    }

    public void Clear()
    {
      m_list.Items.Clear();
    }

    public void Add( string title )
    {
      m_list.Items.Add( title );
    }

    /// <summary>
    /// Contains compares with Equals. If two columns share a title, checking either one marks both
    /// as removed.
    /// </summary>
    public bool ShouldRemove( object item )
    {
      return m_list.CheckedItems.Contains( item );
    }

    private CheckedListBox m_list;
    private Button m_okButton;
    private Button m_cancelButton;
  }
}
