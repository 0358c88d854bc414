/*
 * Designer support for the numeric text box. It follows the same pattern as the date picker
 * designer. On first placement, a freshly created WinButton replaces any existing drop-down button
 * in SideButtons and becomes DropDownButton. Initialize subscribes to component removal, so that
 * deleting that button from the design surface resets DropDownButton to null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Xceed.Editors.Design
{
  internal class WinNumericTextBoxDesigner : WinTextBoxDesigner
  {
    #region Public Methods

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      // The subscription depends on the site providing IComponentChangeService; if the service is
      // missing, no removal handling takes place.
      IComponentChangeService changeService = (IComponentChangeService)this.Component.Site.GetService(typeof(IComponentChangeService));
      if(changeService != null)
      {
        changeService.ComponentRemoving += new ComponentEventHandler(this.m_changeService_ComponentRemoving);
      }
    }
    public override void OnSetComponentDefaults()
    {
      WinTextBox winNumericTextBox = (WinTextBox)this.Component;

      WinButton winButton = winNumericTextBox.DropDownButton;
      if( winButton != null )
      {
        // The previous drop-down button is removed before the new one is added, which keeps
        // SideButtons from holding both of them.
        if( winNumericTextBox.SideButtons.Contains( winButton ) )
        {
          winNumericTextBox.SideButtons.Remove( winButton );
        }
      }

      IDesignerHost host = ( IDesignerHost )this.Component.Site.GetService(typeof(IDesignerHost));
      string uniqueName = this.CreateComponentName( "DropDownButton", true );
      // The host creates and sites the new WinButton. SetDropDownButtonDefaults then configures it
      // before it is added and assigned.
      winButton = host.CreateComponent( typeof( WinButton ), uniqueName ) as WinButton;

      winNumericTextBox.SetDropDownButtonDefaults( winButton );

      winNumericTextBox.SideButtons.Add( winButton );
      winNumericTextBox.DropDownButton = winButton;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds an identifier from ASCII letters, underscores, and non-leading digits, and drops all
    /// other characters. For "9_x.5", the '9' is dropped because nothing has been kept yet, and the
    /// result is "_x5". Empty input gives an empty string.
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
      WinNumericTextBox winNumericTextBox = this.Component as WinNumericTextBox;
      if( winNumericTextBox != null )
      {
        // Only the removal of the current drop-down button is handled; removing any other
        // component leaves the property as it is.
        if( e.Component.Equals( winNumericTextBox.DropDownButton ) )
        {
          PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties( winNumericTextBox );
          // Resetting through the property descriptor sets DropDownButton to null on this text
          // box.
          propertyCollection[ "DropDownButton" ].SetValue( winNumericTextBox, null );
        }
      }
    }//m_changeService_ComponentRemoving
    #endregion


  }
}
