/*
 * Collection editor that runs the base editing first. If the edited object is a
 * WinButtonContainerControl, it then calls SuspendLayout and ResumeLayout on it, so the container
 * can lay out its changed buttons.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.UI;

namespace Xceed.Editors.Design
{
  public class WinButtonCollectionEditor : CollectionEditor
  {
    public WinButtonCollectionEditor( System.Type type )
      : base( type )
    {
    }

    public override object EditValue( ITypeDescriptorContext context, System.IServiceProvider provider, object value )
    {
      WinButtonContainerControl container = context.Instance as WinButtonContainerControl;

      object returnValue = base.EditValue( context, provider, value );

      if( container != null )
      {
        container.SuspendLayout();
        container.ResumeLayout();
      }

      return returnValue;
    }
  }
}
