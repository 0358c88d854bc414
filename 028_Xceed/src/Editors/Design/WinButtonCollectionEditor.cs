/*
 * Design-time collection editor that runs the standard collection editing dialog, then forces a
 * layout pass on the edited WinButtonContainerControl. A SuspendLayout/ResumeLayout pair, run
 * after the base editor returns, makes WinForms process layout on the control once the edit is
 * done.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Xceed.Editors.Design
{
  public class WinButtonCollectionEditor : CollectionEditor
  {
    public WinButtonCollectionEditor( Type type )
      : base( type )
    {
     
    }
  
    
    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      // The instance is read before editing; it is null when the edited object is not a
      // WinButtonContainerControl, and the layout step is then skipped.
      WinButtonContainerControl theControl = context.Instance as WinButtonContainerControl;

      object newValue = base.EditValue (context,provider,value);

      if ( theControl != null )
      {
        theControl.SuspendLayout();
        theControl.ResumeLayout();
      }

      return newValue;
    }
  }

}
