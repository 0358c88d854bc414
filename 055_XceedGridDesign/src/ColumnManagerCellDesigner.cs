/*
 * Designer that accepts only a ColumnManagerCell. In the property grid it re-describes the cell's
 * Value as a browsable string in the Appearance category that is not serialized and whose default
 * is the cell's FieldName.
 */
using System;
using System.Collections;
using System.ComponentModel;


namespace Xceed.Grid.Design
{
  internal class ColumnManagerCellDesigner : CellDesigner
  {
    public override void Initialize( IComponent component )
    {
      base.Initialize( component );

      if( !( component is ColumnManagerCell ) )
        throw new ArgumentException( "ColumnManagerCellDesigner has to be used by a ColumnManagerCell instance." );
    }

    protected override void PostFilterProperties( IDictionary properties )
    {
      properties[ "Value" ] = TypeDescriptor.CreateProperty(
        typeof( ColumnManagerCell ),
        ( PropertyDescriptor )properties[ "Value" ],
        new Attribute[]
          { BrowsableAttribute.Yes,
            DesignerSerializationVisibilityAttribute.Hidden,
            CategoryAttribute.Appearance,
            new DescriptionAttribute( "The corresponding parent column's title." ),
            new DefaultValueAttribute( ( ( Cell )this.Component ).FieldName ),
            new TypeConverterAttribute( typeof( StringConverter ) )
          } );

      // Base filtering runs after the replacement, so it receives the new Value descriptor.
      base.PostFilterProperties( properties );
    }
  }
}
