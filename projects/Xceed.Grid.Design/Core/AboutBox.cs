using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// The "About" dialog of the grid designer: product name and version of the grid assembly.
  /// </summary>
  internal class AboutBox : Form
  {
    public AboutBox()
    {
      // Name and version are read from the grid's assembly, not from this designer assembly.
      AssemblyName gridAssembly = typeof( GridControl ).Assembly.GetName();

      this.Text = "About";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterParent;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ShowInTaskbar = false;
      // The controls below leave a 12-pixel margin on both sides: 12 + 276 = 288 and 213 + 75 =
      // 288, out of 300.
      this.ClientSize = new Size( 300, 110 );

      Label product = new Label();
      product.Text = gridAssembly.Name;
      product.Font = new Font( this.Font, FontStyle.Bold );
      product.Location = new Point( 12, 12 );
      product.Size = new Size( 276, 20 );

      Label version = new Label();
      version.Text = "Version " + gridAssembly.Version.ToString();
      version.Location = new Point( 12, 38 );
      version.Size = new Size( 276, 20 );

      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.Location = new Point( 213, 76 );
      ok.Size = new Size( 75, 24 );

      this.Controls.Add( product );
      this.Controls.Add( version );
      this.Controls.Add( ok );
      // OK is both the accept and the cancel button, so Enter and Esc both close the box with OK.
      this.AcceptButton = ok;
      this.CancelButton = ok;
    }
  }
}
