/*
 * Drop-down property editor for ErrorBehaviors flags. It shows an ErrorBehaviorsSelector through
 * the Windows Forms editor service and returns the flags that are checked when the drop-down
 * closes.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System;


namespace Xceed.Grid.Design
{
  internal class ErrorBehaviorsUIEditor : UITypeEditor
  {
    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      // Without a context instance, a provider or the editor service, the value is returned
      // unchanged.
      if( context != null &&
          context.Instance != null &&
          provider != null )
      {
        m_edSvc = ( IWindowsFormsEditorService )provider.GetService( typeof( IWindowsFormsEditorService ) );

        if( m_edSvc != null )
        {
          ErrorBehaviorsSelector selector = new ErrorBehaviorsSelector();
          selector.ErrorBehaviors = ( ErrorBehaviors )value;
          // DropDownControl returns only when the drop-down closes, so the checks read next are
          // the user's final choice.
          m_edSvc.DropDownControl( selector );

          value = ( object )selector.ErrorBehaviors;
        }
      }

      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
    {
      // The drop-down style is offered only when there is an instance to edit. Otherwise the base
      // style is used.
      if( context != null && context.Instance != null )
      {
        return UITypeEditorEditStyle.DropDown;
      }

      return base.GetEditStyle( context );
    }

    private IWindowsFormsEditorService m_edSvc;
  }
}
