/*
 * Designer for the date picker, built on the text box designer. When the control is first created,
 * OnSetComponentDefaults replaces any existing drop-down side button with a newly sited one set up
 * by the control's own defaults. Initialize subscribes to ComponentRemoving, so deleting the
 * drop-down button at design time clears the DropDownButton property.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Xceed.Editors;

namespace Xceed.Editors.Design
{
  internal class WinDatePickerDesigner : WinTextBoxDesigner
  {
    public override void Initialize( System.ComponentModel.IComponent component )
    {
      base.Initialize( component );

      // The change service is taken from the component's site after base initialization; if there
      // is none, no removal handler is attached.
      IComponentChangeService componentChangeService =
        (IComponentChangeService)this.Component.Site.GetService( typeof( IComponentChangeService ) );

      if( componentChangeService != null )
      {
        componentChangeService.ComponentRemoving +=
          new ComponentEventHandler( m_changeService_ComponentRemoving );
      }
    }

    public override void OnSetComponentDefaults()
    {
      // Cast to WinTextBox, the type that exposes DropDownButton, SideButtons and
      // SetDropDownButtonDefaults.
      WinTextBox datePicker = (WinTextBox)this.Component;

      WinButton dropDownButton = datePicker.DropDownButton;
      // A drop-down button already present is taken out of SideButtons first, so it is not left
      // beside the new one.
      if( (dropDownButton != null) && datePicker.SideButtons.Contains( dropDownButton ) )
        datePicker.SideButtons.Remove( dropDownButton );

      IDesignerHost designerHost = (IDesignerHost)this.Component.Site.GetService( typeof( IDesignerHost ) );

      // Named through the inherited CreateComponentName, giving dropDownButton1 or the next free
      // number.
      string dropDownButtonName = this.CreateComponentName( "DropDownButton", true );
      dropDownButton = designerHost.CreateComponent( typeof( WinButton ), dropDownButtonName ) as WinButton;
      datePicker.SetDropDownButtonDefaults( dropDownButton );

      datePicker.SideButtons.Add( dropDownButton );
      datePicker.DropDownButton = dropDownButton;
    }

    /// <summary>
    /// Keeps ASCII letters and underscores, and keeps digits once a character has been kept; for
    /// example 1Drop_Down 2 gives Drop_Down2.
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      System.Text.StringBuilder validString = new System.Text.StringBuilder();

      foreach( char c in nameToValidate.ToCharArray() )
      {
        if( ( ( c >= 'A' ) && ( c <= 'Z' ) ) || ( ( c >= 'a' ) && ( c <= 'z' ) ) || ( c == '_' ) )
          validString.Append( c );
        else if( ( ( c >= '0' ) && ( c <= '9' ) ) && ( validString.Length > 0 ) )
          validString.Append( c );
      }

      return validString.ToString();
    }

    private void m_changeService_ComponentRemoving( object sender, System.ComponentModel.Design.ComponentEventArgs e )
    {
      WinDatePicker datePicker = this.Component as WinDatePicker;

      // When the component being removed is the current drop-down button, DropDownButton is set to
      // null through its property descriptor, so the change goes through the designer's change
      // notifications rather than a direct assignment.
      if( ( datePicker != null ) && e.Component.Equals( datePicker.DropDownButton ) )
      {
        PropertyDescriptor dropDownButtonProperty = TypeDescriptor.GetProperties( datePicker )[ "DropDownButton" ];
        dropDownButtonProperty.SetValue( datePicker, null );
      }
    }
  }

}
