/*
 * Designer for WinPanel. At design time, a panel with no border gets a dashed outline so its
 * bounds stay visible, and the designer adds an About verb. The pen colour depends on the back
 * colour: ControlPaint.Light is used when brightness is below 0.5 and ControlPaint.Dark otherwise,
 * so the outline contrasts with the panel.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace Xceed.Editors.Design
{
	internal class PanelDesigner : ScrollableControlDesigner
	{
		public PanelDesigner()
		{
			// Runs when the designer is constructed, before any painting or verb use.
			Licenser.Unlock();
		}

		private void DrawBorder( Graphics graphics )
		{
		  Control parentControl = (Control) this.Control;
      Rectangle borderRec = parentControl.ClientRectangle;
			Color penColor;

			if (parentControl.BackColor.GetBrightness() < 0.5)
			{
				penColor = ControlPaint.Light(parentControl.BackColor);
			}
				
			else
			{
				penColor = ControlPaint.Dark(parentControl.BackColor);
			}

			Pen borderPen = new Pen (penColor);
			borderPen.DashStyle = DashStyle.Dash;

			// DrawRectangle covers Width+1 by Height+1 pixels. Without shrinking the rectangle,
			// the right and bottom edges would fall outside the client area and be clipped.
			borderRec.Width  -= 1;
			borderRec.Height -= 1;

			graphics.DrawRectangle (borderPen, borderRec);
			borderPen.Dispose();
		}
		
		protected override void OnPaintAdornments ( PaintEventArgs pe )
		{
			// The designer must be attached to a WinPanel; any other component makes this cast
			// throw.
			WinPanel panel = (WinPanel)this.Component;

			if (panel.BorderStyle == EnhancedBorderStyle.None)
				this.DrawBorder (pe.Graphics);

			base.OnPaintAdornments(pe);
		}

		public override System.ComponentModel.Design.DesignerVerbCollection Verbs
		{			
			get
			{
				// A new collection is built on each read. Its only entry is the About verb.
				DesignerVerbCollection dvs = new DesignerVerbCollection();				
				dvs.AddRange( new DesignerVerb[] { 
					new DesignerVerb("About...", new EventHandler(ParentBaseDesigner_About))											 
				});
				return dvs;
			}
		}

		private void ParentBaseDesigner_About(object sender, EventArgs e)
		{
			AboutBox aboutDlg = new AboutBox();
			aboutDlg.ShowDialog();
		}
	}
}
