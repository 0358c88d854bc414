using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Modal editor that opens a UnitValueForm for integer values and returns the dialog's Value, in
  /// hundredths of an inch, when the user presses OK.
  /// </summary>
  internal class UnitValueEditor : UITypeEditor
  {
    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      object returnValue = value;

      // Non-integer values and cancelled dialogs return the original value unchanged.
      if( value is int )
      {
        using( UnitValueForm unitValueControl = new UnitValueForm( value ) )
        {
          if( unitValueControl.ShowDialog() == DialogResult.OK )
            returnValue = unitValueControl.Value;
        }
      }

      return returnValue;
    }

    public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
    {
      return UITypeEditorEditStyle.Modal;
    }
  }

}
