/*
 * Code-DOM serializer for DataBoundColumn that appends to the base column serializer's statements
 * an Initialize call carrying only the FieldName. Unlike ColumnSerializer it passes no data type
 * and reads FieldName straight from the column.
 */
using System.CodeDom;


namespace Xceed.Grid.Design
{
  internal class DataBoundColumnSerializer : BaseColumnSerializer
  {
    public override object Deserialize( System.ComponentModel.Design.Serialization.IDesignerSerializationManager manager, object codeDomObject )
    {
      return base.Deserialize( manager, codeDomObject );
    }

    public override object Serialize( System.ComponentModel.Design.Serialization.IDesignerSerializationManager manager, object value )
    {
      object codeDomObject = base.Serialize( manager, value );

      if( codeDomObject is CodeStatementCollection )
      {
        CodeStatementCollection statements = ( CodeStatementCollection )codeDomObject;

        CodeExpression expression = this.SerializeToReferenceExpression( manager, value );

        DataBoundColumn dataBoundColumn = value as DataBoundColumn;
        // Nothing is added when the value is not a DataBoundColumn or has no reference expression.
        if( expression != null && dataBoundColumn != null )
        {
          CodeMethodInvokeExpression methodInvoke =
            new CodeMethodInvokeExpression(
            expression,
            "Initialize",
            new CodePrimitiveExpression( dataBoundColumn.FieldName ) );

          statements.Add( methodInvoke );
        }
      }

      return codeDomObject;
    }
  }
}
