/*
 * Code-DOM serializer for Column that appends a call to Initialize, with the column's FieldName
 * and DataType, to the base column serializer's output. Both values are read through
 * TypeDescriptor, so the designer's surrogate properties supply them. Deserialization is left to
 * the base class.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;


namespace Xceed.Grid.Design
{
  internal class ColumnSerializer : BaseColumnSerializer
  {
    public override object Deserialize( IDesignerSerializationManager manager, object codeDomObject )
    {
      return base.Deserialize( manager, codeDomObject );
    }

    public override object Serialize( IDesignerSerializationManager manager, object value )
    {
      object codeDomObject = base.Serialize( manager, value );

      // Only a statement collection can take an extra statement; any other output is returned as
      // is.
      if( codeDomObject is CodeStatementCollection )
      {
        CodeStatementCollection statements = ( CodeStatementCollection )codeDomObject;

        CodeExpression expression = this.SerializeToReferenceExpression( manager, value );

        Column column = value as Column;
        if( expression != null && column != null )
        {
          PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( column );
          if( pdc != null && pdc[ "FieldName" ] != null && pdc[ "DataType" ] != null )
          {
            string fieldName = ( string )( pdc[ "FieldName" ].GetValue( column ) );
            Type dataType = ( Type )( pdc[ "DataType" ].GetValue( column ) );

            // The call is added only when DataType is set: FieldName "Price" with decimal gives
            // roughly column.Initialize("Price", typeof(decimal)), and a null FieldName is written
            // as a null literal.
            if( dataType != null )
            {
              CodeMethodInvokeExpression methodInvoke =
                new CodeMethodInvokeExpression(
                expression,
                "Initialize",
                new CodePrimitiveExpression( fieldName ),
                new CodeTypeOfExpression( dataType ) );

              statements.Add( methodInvoke );
            }
          }
        }
      }

      return codeDomObject;
    }
  }
}
