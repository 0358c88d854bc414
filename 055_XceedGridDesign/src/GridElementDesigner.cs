/*
 * Gives grid elements a design-time Visible property stored in the designer's shadow properties
 * instead of on the component. A null shadow value means "not set". Reading it then returns the
 * component's non-public DefaultVisible, or true when that property does not exist.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Design
{
  internal class GridElementDesigner : ComponentDesigner
  {
    public override void Initialize( IComponent component )
    {
      base.Initialize( component );

      this.ShadowProperties[ "Visible" ] = null;
    }

    private bool Visible
    {
      get
      {
        object visibleObject = this.ShadowProperties[ "Visible" ];

        if( visibleObject == null )
        {
          PropertyInfo visibleProp = this.Component.GetType().GetProperty( "DefaultVisible", BindingFlags.NonPublic | BindingFlags.Instance );

          return ( visibleProp == null ) ? true : ( bool )visibleProp.GetValue( this.Component, null );
        }
        else
        {
          return ( bool )visibleObject;
        }
      }
      set { this.ShadowProperties[ "Visible" ] = value; }
    }

    private bool ShouldSerializeVisible()
    {
      return ( this.ShadowProperties[ "Visible" ] != null );
    }

    private void ResetVisible()
    {
      this.ShadowProperties[ "Visible" ] = null;
    }

    protected override void PreFilterProperties( IDictionary properties )
    {
      base.PreFilterProperties( properties );

      // Replaces the Visible descriptor with one bound to this designer type, so reads, writes,
      // ShouldSerialize and Reset go to the private members above.
      properties[ "Visible" ] = TypeDescriptor.CreateProperty(
        typeof( GridElementDesigner ),
        ( PropertyDescriptor )properties[ "Visible" ] );
    }
  }
}
