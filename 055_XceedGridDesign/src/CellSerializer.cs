/*
 * Code-DOM serializer for Cell that lets the serializer registered for Cell's base type produce
 * the usual statements, then appends a call to Initialize with the parent column's FieldName.
 * Deserialization is passed to that same base-type serializer unchanged.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;


namespace Xceed.Grid.Design
{
  internal class CellSerializer : CodeDomSerializer
  {
    public override object Deserialize( IDesignerSerializationManager manager, object codeDomObject )
    {
      CodeDomSerializer baseSerializer =
        ( CodeDomSerializer )manager.GetSerializer(
        typeof( Cell ).BaseType, typeof( CodeDomSerializer ) );

      return baseSerializer.Deserialize( manager, codeDomObject );
    }

    public override object Serialize( IDesignerSerializationManager manager, object value )
    {
      CodeDomSerializer baseSerializer =
        ( CodeDomSerializer )manager.GetSerializer(
        typeof( Cell ).BaseType, typeof( CodeDomSerializer ) );

      object codeDomObject = baseSerializer.Serialize( manager, value );

      // Only a statement collection can take an extra statement; any other result is returned
      // exactly as the base serializer produced it.
      if( codeDomObject is CodeStatementCollection )
      {
        CodeStatementCollection statements = ( CodeStatementCollection )codeDomObject;

        CodeExpression expression = this.SerializeToReferenceExpression( manager, value );

        Cell cell = value as Cell;
        // The call is added only for a Cell with a reference expression and a parent column whose
        // descriptors expose FieldName; for a column named "Price" the statement is roughly
        // cellRef.Initialize("Price").
        if( expression != null && cell != null
          && cell.ParentColumn != null )
        {
          // Reading through TypeDescriptor picks up designer-filtered properties, such as the
          // FieldName surrogate that ColumnDesigner installs.
          PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( cell.ParentColumn );
          if( pdc != null && pdc[ "FieldName" ] != null )
          {
            CodeMethodInvokeExpression methodInvoke =
              new CodeMethodInvokeExpression(
              expression,
              "Initialize",
              new CodePrimitiveExpression( ( string )( pdc[ "FieldName" ].GetValue( cell.ParentColumn ) ) ) );

            statements.Add( methodInvoke );
          }
        }
      }

      return codeDomObject;
    }
  }
}
