/*
 * Gives a panel a plain background with 8 pixels of bottom padding below docked children. OnPaint
 * fills the whole client area itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
	public class XceedOptionsContainer : Xceed.Editors.WinPanel
	{
		public XceedOptionsContainer() : base()
		{
			// Reduce the flickering.
			this.SetStyle( ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer , true );

      // Keeps docked children 8 pixels above the bottom edge.
      this.DockPadding.Bottom = 8;
		}

    /// <summary>
    /// Hidden from the designer and never serialized.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new DockPaddingEdges DockPadding
    {
      get
      {
        return base.DockPadding;
      }
    }

    /// <summary>
    /// Required because the Opaque style stops the background from being erased; without this fill,
    /// stale pixels would show through.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle rect = this.ClientRectangle;

      using( SolidBrush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        e.Graphics.FillRectangle( backgroundBrush, rect );
      }

      base.OnPaint( e );
    }
	}
}
