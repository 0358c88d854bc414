using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Used to present parameters for a sample, and to contain sample-specific controls.
  /// </summary>
  public class XceedOptionsContainer : Xceed.Editors.WinPanel
  {
    /// <summary>
    /// Creates a <see cref="XceedOptionsContainer"/> object
    /// </summary>
    public XceedOptionsContainer()
    {
      // Opaque together with UserPaint means OnPaint must fill the background itself, which it
      // does with BackColor.
      this.SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true );
      // Padding at the bottom keeps docked controls 8 pixels above the lower edge.
      this.DockPadding.Bottom = 8;
    }

    /// <summary>
    /// Gets or sets the background color for the control.
    /// </summary>
    /// <value>A <see cref="Color"/> that represents the background color. The default is the value of the <see cref="Control.DefaultBackColor"/> property.</value>
    [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        base.BackColor = value;
      }
    }

    /// <summary>
    /// Gets the padding so that controls can be properly docked within the options container.
    /// </summary>
    /// <value>The padding as a <see cref="ScrollableControl.DockPaddingEdges"/> object.</value>
    [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new DockPaddingEdges DockPadding
    {
      get
      {
        return base.DockPadding;
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle clientRectangle = this.ClientRectangle;

      using (SolidBrush brush = new SolidBrush(this.BackColor))
      {
        e.Graphics.FillRectangle(brush, clientRectangle);
      }

      base.OnPaint( e );
    }
  }
}
