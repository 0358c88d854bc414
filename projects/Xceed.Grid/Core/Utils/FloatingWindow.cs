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

    /// <summary>
    /// A see-through window (opacity from 0 to 1), e.g. the image of a dragged row.
    /// </summary>
    public FloatingWindow( double opacity, Form owner )
      : this( owner )
    {
      this.Opacity = opacity;
    }

    /// <summary>
    /// The offset of the pointer inside the window, kept by SetLocation.
    /// </summary>
    public Point TranslationPoint
    {
      get { return m_translationPoint; }
      set { m_translationPoint = value; }
    }

    public bool IsVisible
    {
      get { return this.Visible; }
    }

    /// <summary>
    /// Moves the window so that the screen point falls at TranslationPoint inside it.
    /// </summary>
    public void SetLocation( Point screenPoint )
    {
      this.Location = new Point( screenPoint.X - m_translationPoint.X, screenPoint.Y - m_translationPoint.Y );
    }

    private Point m_translationPoint = Point.Empty;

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
