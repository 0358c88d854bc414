using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// The dialog of the designers' "About" verb: the product and the versions of the editors and of
  /// this design assembly.
  /// </summary>
  internal class AboutBox : Form
  {
    public AboutBox()
    {
      this.Text = "About Xceed Editors";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size( 320, 110 );

      Label label = new Label();
      label.Bounds = new Rectangle( 12, 12, 296, 56 );
      // Both versions are read from the loaded assemblies at run time, so the dialog shows the
      // editors assembly the designer actually bound to, which may differ from this design
      // assembly's version.
      label.Text = "Xceed Editors for WinForms\n"
        + "Xceed.Editors " + typeof( WinTextBox ).Assembly.GetName().Version + "\n"
        + "Xceed.Editors.Design " + Assembly.GetExecutingAssembly().GetName().Version;

      Button okButton = new Button();
      okButton.Text = "OK";
      okButton.DialogResult = DialogResult.OK;
      okButton.Bounds = new Rectangle( 233, 76, 75, 23 );

      this.Controls.Add( label );
      this.Controls.Add( okButton );
      this.AcceptButton = okButton;
      // The one button is both accept and cancel, so Enter, Escape and the close box all end the
      // dialog with DialogResult.OK.
      this.CancelButton = okButton;
    }
  }
}
