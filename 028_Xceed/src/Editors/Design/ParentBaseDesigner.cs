/*
 * Parent-control designer that calls Licenser.Unlock when constructed. It adds one design-time
 * verb, which opens the AboutBox as a modal dialog. This is the same verb PanelDesigner offers.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Xceed.Editors.Design
{
	internal class ParentBaseDesigner : ParentControlDesigner
	{
		public ParentBaseDesigner()
		{
			Licenser.Unlock();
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
