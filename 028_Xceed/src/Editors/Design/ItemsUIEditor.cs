using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Xceed.Editors.Design
{
	/// <summary>
	/// Summary description for ItemsUIEditor.
	/// </summary>
	internal class ItemsUIEditor : UITypeEditor
	{
		private IWindowsFormsEditorService m_edSvc = null;

		public ItemsUIEditor()
		{
		}

		// Indicates whether the UITypeEditor provides a form-based 
		// (modal dialog box) or drop down user interface.
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
		  // Modal only when there is a combo to edit; otherwise the base style applies, which
		  // offers no editor.
		  if( ( context != null ) && ( context.Instance != null ) )
		  {
			return UITypeEditorEditStyle.Modal;
		  }

		  return base.GetEditStyle( context );
		}

		// Displays the UI for value selection.
		public override object EditValue(
			ITypeDescriptorContext context,
			IServiceProvider provider,
			object value )
		{
			WinComboBox combo = (WinComboBox)context.Instance;

			if(( context != null ) && ( context.Instance != null ) && ( provider != null ) )
			{
				// Uses the IWindowsFormsEditorService to display the
				// items dialog.
				m_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (m_edSvc != null)
				{
					ItemsSelector itemsSelector = new ItemsSelector(context.Container as ComponentDesigner, combo);

					m_edSvc.ShowDialog( itemsSelector );
					// Changes are announced only when the dialog returns OK; on cancel the combo
					// is left untouched.
					if( DialogResult.OK == itemsSelector.DialogResult )
					{
						// On va chercher le service qui fera les OnComponentChanging et OnComponentChanged
						IComponentChangeService changeService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
						// Columns and Items are both announced as changing before GetChoices
						// rewrites them, and as changed afterwards, so the designer sees both
						// edits.
						MemberDescriptor descriptor = TypeDescriptor.GetProperties(combo)["Columns"];
					
						// On avertit ce service
						changeService.OnComponentChanging(
							combo, descriptor);

						// Pour les items, mm circus
						MemberDescriptor itemsDescriptor = TypeDescriptor.GetProperties(combo)["Items"];
										
						// On avertit ce service
						changeService.OnComponentChanging(
							combo, itemsDescriptor);


						// Faire le travail de modif ici
						itemsSelector.GetChoices(combo);


						// On infirme le service que la mdoif est faite
						changeService.OnComponentChanged(combo,descriptor, null, null);
						changeService.OnComponentChanged(combo,itemsDescriptor, null, null);
					}
				}
			}
			// Returns the combo's own Items collection, so the property keeps the same object
			// whether or not the dialog was accepted.
			return combo.Items;
		}
	}
}
