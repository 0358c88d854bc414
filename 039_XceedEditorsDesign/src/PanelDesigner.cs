/*
 * Designer for WinPanel. When its BorderStyle is None, it paints a dashed rectangle along the
 * client area so the panel's edges stay visible, and its verb list holds only About....
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Xceed.Editors.Design
{
	internal class PanelDesigner : ScrollableControlDesigner
	{
		public PanelDesigner()
			: base()
		{
			Licenser.Unlock();
		}

		void DrawBorder( Graphics graphics )
		{
			Color borderColor;
			Control control = this.Control;
			Rectangle rectangle = control.ClientRectangle;


			// Dark backgrounds (brightness under 0.5) get a lighter border and light ones a darker
			// border, which keeps the dashes in contrast.
			if( control.BackColor.GetBrightness() < .5 )
			{
				borderColor = ControlPaint.Light( control.BackColor );
			}
			else
			{
				borderColor = ControlPaint.Dark( control.BackColor );
			}

			Pen pen = new Pen( borderColor );
			pen.DashStyle = DashStyle.Dash;

			// move the rectangle over a bit so it doesn't
			// push the children off 1x1
			rectangle.Width -= 1;
			rectangle.Height -= 1;

			// DrawRectangle covers Width+1 by Height+1 pixels, so the shrink above keeps the right
			// and bottom edges inside the client area.
			graphics.DrawRectangle( pen, rectangle );

			pen.Dispose();
		}

		protected override void OnPaintAdornments( PaintEventArgs pe )
		{
			if( ( ( WinPanel )this.Component ).BorderStyle == EnhancedBorderStyle.None )
			{
				DrawBorder( pe.Graphics );
			}

			base.OnPaintAdornments( pe );
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				DesignerVerbCollection verbs = new DesignerVerbCollection();

				verbs.AddRange( new DesignerVerb[] 
				{
					new DesignerVerb( "About...", new System.EventHandler( ParentBaseDesigner_About ) )
        });

				return verbs;
			}
		}

		private void ParentBaseDesigner_About( object sender, System.EventArgs e )
		{
			AboutBox abb = new AboutBox();
			abb.ShowDialog();
		}
	}
}
