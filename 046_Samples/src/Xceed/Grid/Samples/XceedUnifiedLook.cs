/*
 * Wraps a control in a centered white form with 8-pixel margins. The form is sized so the control
 * gets 800x574 pixels, and the window cannot shrink below that.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class XceedUnifiedLook
  {
    public static System.Windows.Forms.Form GetStartUpForm( Control userControl, string title )
    {
      userControl.Dock = DockStyle.Fill;

      Form startUpForm = new Form();

      startUpForm.SuspendLayout();
      startUpForm.BackColor = Color.White;
      startUpForm.ForeColor = Color.Black;
      startUpForm.Controls.Add( userControl );
      startUpForm.StartPosition = FormStartPosition.CenterScreen;
      startUpForm.DockPadding.All = 8;
      startUpForm.Font = new Font("Verdana", 8.25f); // 11 pixels 
      // With 8 pixels of padding per side, this is 816 by 590.
      startUpForm.ClientSize = new Size( 800 + startUpForm.DockPadding.Left + startUpForm.DockPadding.Right, 574 + startUpForm.DockPadding.Top + startUpForm.DockPadding.Bottom );
      // Size includes the borders and title bar, so the minimum is the full window size.
      startUpForm.MinimumSize = startUpForm.Size;
      startUpForm.Text = title;
      startUpForm.ResumeLayout( false );

      return startUpForm;
    }
  }
}
