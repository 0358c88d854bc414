/*
 * Lets the designer pick a mask for a TextBoxArea from a modal MaskSelector form. GetEditStyle
 * reports Modal whenever there is an instance to edit, and EditValue shows the form through the
 * Windows Forms editor service. On OK, EditValue brackets the edit with changing and changed
 * notifications on the instance's parent. It then clears the old mask and text, sets Mask through
 * its property descriptor and returns the chosen mask. Otherwise the incoming value is returned
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Xceed.Editors.Design
{
  internal class MaskUIEditor : UITypeEditor
  {
    private IWindowsFormsEditorService m_edSvc = null;
		private TextBoxArea m_instance = null;

		public WinTextBoxDesigner TextBoxDesigner = null;

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
																		object value)
    {
      if(context != null && context.Instance != null && provider != null)
      {
        this.m_edSvc = ( IWindowsFormsEditorService )provider.GetService( typeof(
					IWindowsFormsEditorService ));

        if(this.m_edSvc != null)
        {
          MaskSelector selectorForm = new MaskSelector();
					// context.Instance must be a TextBoxArea; any other type throws
					// InvalidCastException here.
					m_instance = (TextBoxArea)context.Instance;

          selectorForm.SetEditorProps(m_instance);

          m_edSvc.ShowDialog(selectorForm);

          if(DialogResult.OK == selectorForm.DialogResult)
          {
						#region Handling the changes before setting the value
						IComponentChangeService componentChangeService = context.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;

						// The parent's TextBoxArea property is reported as changing, not Mask
						// itself, so the designer sees the parent as modified.
						PropertyDescriptor changingPropDescriptor = TypeDescriptor.GetProperties( m_instance.Parent )[ "TextBoxArea" ];

						// Notify the designer about the beginning of change.
						componentChangeService.OnComponentChanging( m_instance.Parent,
							changingPropDescriptor );
						#endregion

						#region Reset the previous mask/text
						m_instance.Mask = string.Empty;
						m_instance.RawText = string.Empty;
						m_instance.Text = string.Empty;
						#endregion

            // Setting the value through the property descriptor, not the property, lets the
            // designer see the new Mask value.
            TypeDescriptor.GetProperties(m_instance)["Mask"].SetValue(m_instance, selectorForm.ChosenMask);

						#region Handling the changes after setting the value
						// Notify the designer about the end of change.
						componentChangeService.OnComponentChanged( m_instance.Parent,
							changingPropDescriptor, null, null );
						#endregion
						
						value = selectorForm.ChosenMask;
          }
        }
      }

      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if(context != null && context.Instance != null)
      {
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }

  }
}
