/*
 * Designer support for the date picker. When the picker is first placed on a design surface, a new
 * WinButton is created through the designer host and installed both as a side button and as the
 * drop-down button. Initialize also watches for components being removed, so that deleting that
 * button clears the picker's DropDownButton property instead of leaving it pointing at a removed
 * component.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Xceed.Editors.Design
{
  internal class WinDatePickerDesigner : WinTextBoxDesigner
  {
    #region Public Methods

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      // The removal handler is attached only when the site supplies the change service; otherwise,
      // deleting the button leaves DropDownButton unchanged.
      IComponentChangeService changeService = (IComponentChangeService)this.Component.Site.GetService(typeof(IComponentChangeService));
      if(changeService != null)
      {
        changeService.ComponentRemoving += new ComponentEventHandler(this.m_changeService_ComponentRemoving);
      }
    }
    public override void OnSetComponentDefaults()
    {
      WinTextBox winDatePicker = (WinTextBox)this.Component;

      WinButton winButton = winDatePicker.DropDownButton;
      if( winButton != null )
      {
        // Any earlier drop-down button is taken out of SideButtons first, so that the old and new
        // buttons do not both remain in the collection.
        if( winDatePicker.SideButtons.Contains( winButton ) )
        {
          winDatePicker.SideButtons.Remove( winButton );
        }
      }

      IDesignerHost host = ( IDesignerHost )this.Component.Site.GetService(typeof(IDesignerHost));
      string uniqueName = this.CreateComponentName( "DropDownButton", true );
      // Creating the button through the host adds it to the design container under the unique
      // name.
      winButton = host.CreateComponent( typeof( WinButton ), uniqueName ) as WinButton;

      winDatePicker.SetDropDownButtonDefaults( winButton );

      winDatePicker.SideButtons.Add( winButton );
      winDatePicker.DropDownButton = winButton;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Keeps ASCII letters and underscores, and keeps digits only after a character has been kept;
    /// everything else is dropped. For "1ab-2c", the leading '1' is skipped and the result is
    /// "ab2c".
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach( char c in nameToValidate.ToCharArray() )
      {
        if( ( ( c >= 'A' ) && ( c <= 'Z' ) ) ||
          ( ( c >= 'a' ) && ( c <= 'z' ) ) || ( c == '_' ) )
        {
          sb.Append( c );
        }
        else if( ( ( c >= '0' ) && ( c <= '9' ) ) && ( sb.Length > 0 ) )
        {
          sb.Append( c );
        }
      }
      return sb.ToString();
    }

    private void m_changeService_ComponentRemoving( object sender, ComponentEventArgs e )
    {
      // If the designed component is not a WinDatePicker, the cast gives null and the event is
      // ignored.
      WinDatePicker winDatePicker = this.Component as WinDatePicker;
      if( winDatePicker != null )
      {
        if( e.Component.Equals( winDatePicker.DropDownButton ) )
        {
          PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties( winDatePicker );
          // Setting the value through the property descriptor, rather than assigning it directly,
          // clears the reference to the button being removed.
          propertyCollection[ "DropDownButton" ].SetValue( winDatePicker, null );
        }
      }
    }//m_changeService_ComponentRemoving

    #endregion
  }
}
