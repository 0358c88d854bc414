/*
 * Wraps a control in a new white form, filling it inside 8 pixels of padding, and returns the form
 * for the caller to show.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class XceedUnifiedLook
  {
    public static Form GetStartUpForm( Control userControl, string title )
    {
      userControl.Dock = DockStyle.Fill;

      Form form = new Form();
      // ResumeLayout(false) ends the batch without forcing an immediate layout pass.
      form.SuspendLayout();

      form.BackColor = Color.White;
      form.ForeColor = Color.Black;
      form.Controls.Add( userControl );
      form.StartPosition = FormStartPosition.WindowsDefaultLocation;

      form.DockPadding.All = 8;
      form.Font = new Font( "Verdana", 8.25f );
      // The content area is 800x574 plus padding, so the client size becomes 816x590.
      form.ClientSize = new Size( 800 + form.DockPadding.Left + form.DockPadding.Right, 574 + form.DockPadding.Top + form.DockPadding.Bottom );
      // Uses the resulting outer size, so the form can grow but never shrink below its starting
      // size.
      form.MinimumSize = form.Size;
      form.Text = title;

      form.ResumeLayout( false );

      return form;
    }
  }
}
