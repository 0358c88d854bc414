using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The title screen shown modally when the game starts outside the demo explorer; a click, a
  /// key or two seconds close it.
  /// </summary>
  public class SplashScreen : Form
  {
    public SplashScreen()
    {
      m_titleLabel = new Label();
      m_hintLabel = new Label();
      m_timer = new Timer();

      m_titleLabel.Text = "Arkanoid";
      m_titleLabel.Font = new Font( FontFamily.GenericSansSerif, 28f, FontStyle.Bold );
      m_titleLabel.ForeColor = Color.White;
      m_titleLabel.TextAlign = ContentAlignment.MiddleCenter;
      m_titleLabel.Dock = DockStyle.Fill;

      m_hintLabel.Text = "A game built on the grid. Mouse moves the paddle, F5 launches the ball.";
      m_hintLabel.ForeColor = Color.White;
      m_hintLabel.TextAlign = ContentAlignment.MiddleCenter;
      m_hintLabel.Dock = DockStyle.Bottom;
      m_hintLabel.Height = 40;

      // Two seconds, counted from OnShown rather than from construction.
      m_timer.Interval = 2000;
      m_timer.Tick += new EventHandler( this.Dismiss );
      // The title label fills the form and catches most clicks, so it is wired as well as the
      // form.
      m_titleLabel.Click += new EventHandler( this.Dismiss );

      this.BackColor = Color.Black;
      this.ClientSize = new Size( 400, 200 );
      this.Controls.Add( m_titleLabel );
      this.Controls.Add( m_hintLabel );
      this.FormBorderStyle = FormBorderStyle.None;
      // KeyPreview lets the form see keys before any child control does.
      this.KeyPreview = true;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.KeyDown += new KeyEventHandler( this.SplashScreen_KeyDown );
      this.Click += new EventHandler( this.Dismiss );
    }

    protected override void OnShown( EventArgs e )
    {
      base.OnShown( e );
      m_timer.Start();
    }

    private void SplashScreen_KeyDown( object sender, KeyEventArgs e )
    {
      this.Dismiss( sender, e );
    }

    private void Dismiss( object sender, EventArgs e )
    {
      // Stopping first keeps a pending tick from closing the form again after a click or key.
      m_timer.Stop();
      this.Close();
    }

    protected override void Dispose( bool disposing )
    {
      // The timer is not in a component container, so it is disposed here.
      if( disposing )
        m_timer.Dispose();

      base.Dispose( disposing );
    }

    private Label m_titleLabel;
    private Label m_hintLabel;
    private Timer m_timer;
  }
}
