using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Utils.Windows
{
  /// <summary>
  /// A borderless top-most window owned by a form that shows without taking the focus (tool tips).
  /// </summary>
  internal class FloatingWindow : Form
  {
    public FloatingWindow( Form owner )
    {
      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.TopMost = true;
      this.Owner = owner;
    }

    protected override bool ShowWithoutActivation
    {
      get { return true; }
    }

    protected override CreateParams CreateParams
    {
      get
      {
        const int WS_EX_TOOLWINDOW = 0x00000080;
        const int WS_EX_NOACTIVATE = 0x08000000;

        CreateParams createParams = base.CreateParams;
        createParams.ExStyle |= WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
        return createParams;
      }
    }

    public virtual void ShowWindow()
    {
      if( !this.Visible )
        this.Show();
    }

    public virtual void HideWindow()
    {
      if( this.Visible )
        this.Hide();
    }
  }
}
