using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// D2: the code the designer writes for a column (InitializeComponent).
  /// </summary>
  public class SerializerTests
  {
    [Fact]
    public void ColumnIsWrittenWithItsFieldNameAndDataType()
    {
      using( DesignHost design = new DesignHost() )
      {
        GridControl grid = design.AddGrid();
        design.Verb( grid, "Add column (unbound)" ).Invoke();
        Column column = grid.Columns[ 0 ];

        // The code-DOM serialization provider a designer loader adds (Mono's manager does not add
        // it by itself): it serves the component serializer the column serializer builds on.
        DesignerSerializationManager manager = new DesignerSerializationManager( design.Host );
        // The provider is looked up by name through reflection. throwOnError true makes its
        // absence fail plainly.
        Type provider = typeof( CodeDomSerializer ).Assembly.GetType( "System.ComponentModel.Design.Serialization.CodeDomSerializationProvider", true );
        ( ( IDesignerSerializationManager )manager ).AddSerializationProvider( ( IDesignerSerializationProvider )Activator.CreateInstance( provider, true ) );

        // GetSerializer and Serialize run inside a session.
        using( manager.CreateSession() )
        {
          CodeDomSerializer serializer = ( CodeDomSerializer )manager.GetSerializer( typeof( Column ), typeof( CodeDomSerializer ) );
          Assert.IsType<ColumnSerializer>( serializer );

          CodeStatementCollection statements = Assert.IsType<CodeStatementCollection>( serializer.Serialize( manager, column ) );
          CodeMethodInvokeExpression initialize = null;

          // Keeps the last method call among the statements, expected to be Initialize.
          foreach( CodeStatement statement in statements )
          {
            CodeExpressionStatement expression = statement as CodeExpressionStatement;

            if( ( expression != null ) && ( expression.Expression is CodeMethodInvokeExpression ) )
              initialize = ( CodeMethodInvokeExpression )expression.Expression;
          }

          Assert.NotNull( initialize );
          Assert.Equal( "Initialize", initialize.Method.MethodName );
          Assert.Equal( column.FieldName, ( ( CodePrimitiveExpression )initialize.Parameters[ 0 ] ).Value );
          // A column added by the unbound verb has string as its data type.
          Assert.Equal( typeof( string ).FullName, ( ( CodeTypeOfExpression )initialize.Parameters[ 1 ] ).Type.BaseType );
        }
      }
    }
  }
}
