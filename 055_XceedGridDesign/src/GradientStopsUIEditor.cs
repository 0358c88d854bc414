/*
 * Opens the gradient stops dialog as a modal property-grid editor for a GradientMap. It commits
 * the edit through the component change service so the change joins undo and redo.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  internal class GradientStopsUIEditor : UITypeEditor
  {
    private IWindowsFormsEditorService m_edSvc;


    public GradientStopsUIEditor()
    {
    }


    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      // Without a context, an instance or a provider, the editor returns null rather than the
      // current value.
      if( context == null || context.Instance == null || provider == null )
        return null;

      Xceed.Grid.GradientMap button = context.Instance as Xceed.Grid.GradientMap;

      if( button == null )
        return null;

      GradientStopList list = button.GradientStops;

      m_edSvc = ( IWindowsFormsEditorService )provider.GetService( typeof( IWindowsFormsEditorService ) );
      if( m_edSvc != null )
      {
        GradientStopsSelector selector = new GradientStopsSelector( context.Container as ComponentDesigner, list );
        m_edSvc.ShowDialog( selector );

        // The list is rewritten only after OK, between OnComponentChanging and OnComponentChanged,
        // so the designer records it as one change.
        if( System.Windows.Forms.DialogResult.OK == selector.DialogResult )
        {
          // UnDo and ReDo.
          IComponentChangeService changeService =
              ( IComponentChangeService )( provider.GetService( typeof( IComponentChangeService ) ) );

          MemberDescriptor member = TypeDescriptor.GetProperties( button )[ "GradientStops" ];

          changeService.OnComponentChanging( button, member );

          selector.UpdateGradientStopList();

          changeService.OnComponentChanged( button, member, null, null );
        }
      }

      // The same list instance is returned whether or not it changed, because edits are made in
      // place.
      return list;
    }

    public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
    {
      // Modal gives the property an ellipsis button that calls EditValue.
      if( ( context != null ) && ( context.Instance != null ) )
        return UITypeEditorEditStyle.Modal;

      return base.GetEditStyle( context );
    }
  }
}
