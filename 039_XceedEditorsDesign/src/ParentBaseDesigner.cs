/*
 * Parent-control designer that calls Licenser.Unlock when constructed and exposes a single
 * About... verb, which opens an AboutBox as a modal dialog.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using Xceed.UI;
using System.Windows.Forms.Design;

namespace Xceed.Editors.Design
{
	internal class ParentBaseDesigner : ParentControlDesigner
	{
		public ParentBaseDesigner()
			: base()
		{
			Licenser.Unlock();
		}

		/// <summary>
		/// A new collection is built on every read, and it holds only this verb.
		/// </summary>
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
	} //Class ParentBaseDesigner
} //namespace Xceed.Editors.Design
