/*
 * Designer for the numeric text box, built on the text box designer. On first creation,
 * OnSetComponentDefaults drops any existing drop-down button from the side buttons and installs a
 * fresh, sited one prepared by SetDropDownButtonDefaults. A ComponentRemoving subscription made in
 * Initialize keeps DropDownButton from pointing at a button that has been deleted on the design
 * surface.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.CodeDom;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Xceed.Editors;

namespace Xceed.Editors.Design
{
  internal class WinNumericTextBoxDesigner : WinTextBoxDesigner
  {
    public override void Initialize( System.ComponentModel.IComponent component )
    {

      base.Initialize( component );


      // Looked up on the component's site after the base has initialized; when the service is
      // missing, removals are not tracked.
      IComponentChangeService componentChangeService = 
        ( IComponentChangeService )this.Component.Site.GetService( typeof( IComponentChangeService ) ) ;

      if( componentChangeService != null )
      {
        componentChangeService.ComponentRemoving += 
          new ComponentEventHandler( m_changeService_ComponentRemoving );
      }
    }

    public override void OnSetComponentDefaults()
    {
      // Uses WinTextBox, which carries the drop-down button members needed below.
      WinTextBox numericTextBox = ( WinTextBox )this.Component;

      WinButton dropDownButton = numericTextBox.DropDownButton;
      // Any current drop-down button leaves SideButtons before its replacement is added, so the
      // collection does not keep both.
      if( ( dropDownButton != null ) && numericTextBox.SideButtons.Contains( dropDownButton ) )
        numericTextBox.SideButtons.Remove( dropDownButton );
      
      IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
      // The inherited CreateComponentName yields dropDownButton1, or a higher number when that
      // name is already in the container.
      string dropDownButtonName = this.CreateComponentName( "DropDownButton", true );
      dropDownButton = designerHost.CreateComponent( typeof( WinButton ), dropDownButtonName ) as WinButton;
      numericTextBox.SetDropDownButtonDefaults( dropDownButton );

      numericTextBox.SideButtons.Add( dropDownButton );
      numericTextBox.DropDownButton = dropDownButton;
    }

    /// <summary>
    /// Filters to ASCII letters, underscores and non-leading digits, dropping the rest; for example
    /// 7Spin Up becomes SpinUp.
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
      WinNumericTextBox numericTextBox = this.Component as WinNumericTextBox;

      // Only the removal of the current drop-down button matters; the property is then cleared
      // through its descriptor so the designer records the change.
      if( ( numericTextBox != null ) && e.Component.Equals( numericTextBox.DropDownButton ) )
      {
        PropertyDescriptor dropDownButtonProperty = TypeDescriptor.GetProperties( numericTextBox )[ "DropDownButton" ];
        dropDownButtonProperty.SetValue( numericTextBox, null );
      }
    }
  }

}
