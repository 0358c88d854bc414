using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// The grid's Designer, DesignerSerializer, Editor and TypeConverter attributes name classes of
  /// this assembly by their full names: each one is there.
  /// </summary>
  public class AttributeNameTests
  {
    [Fact]
    public void EveryDesignClassTheGridNamesExists()
    {
      // Called before any Type.GetType on a design-assembly name.
      DesignHost.EnsureResolver();
      List<string> missing = new List<string>();
      int count = 0;

      foreach( string typeName in AttributeNameTests.GetDesignTypeNames() )
      {
        // The combo box editor's items editor is built in the editors' design assembly (with its
        // items dialog, for a WinComboBox), not in the grid design assembly this name gives.
        if( typeName.StartsWith( "Xceed.Editors.Design.ItemsUIEditor," ) )
          continue;

        count++;

        // With throwOnError false, a missing type or assembly gives null, so every missing name is
        // collected rather than stopping at the first.
        if( Type.GetType( typeName, false ) == null )
          missing.Add( typeName );
      }

      // Guards against a scan that finds nothing, which would let Assert.Empty pass vacuously.
      Assert.True( count > 10 );
      Assert.Empty( missing );
      Assert.Equal( typeof( GridControlDesigner ), AttributeNameTests.GetDesignerType( typeof( GridControl ) ) );
    }

    private static Type GetDesignerType( Type type )
    {
      foreach( DesignerAttribute attribute in type.GetCustomAttributes( typeof( DesignerAttribute ), false ) )
      {
        // Only the designer whose base type is IDesigner is wanted. StartsWith allows an
        // assembly-qualified base type name.
        if( attribute.DesignerBaseTypeName.StartsWith( typeof( IDesigner ).FullName ) )
          return Type.GetType( attribute.DesignerTypeName, true );
      }

      return null;
    }

    private static IEnumerable<string> GetDesignTypeNames()
    {
      foreach( Type type in typeof( GridControl ).Assembly.GetTypes() )
      {
        List<object> attributes = new List<object>( type.GetCustomAttributes( false ) );

        // DeclaredOnly reads each member's attributes once, on its declaring type.
        foreach( MemberInfo member in type.GetMembers( BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly ) )
          attributes.AddRange( member.GetCustomAttributes( false ) );

        foreach( object attribute in attributes )
        {
          string typeName = null;

          if( attribute is EditorAttribute )
            typeName = ( ( EditorAttribute )attribute ).EditorTypeName;
          else if( attribute is TypeConverterAttribute )
            typeName = ( ( TypeConverterAttribute )attribute ).ConverterTypeName;
          else if( attribute is DesignerAttribute )
            typeName = ( ( DesignerAttribute )attribute ).DesignerTypeName;
          else if( attribute is DesignerSerializerAttribute )
            typeName = ( ( DesignerSerializerAttribute )attribute ).SerializerTypeName;

          // Only assembly-qualified names (a comma after the type name) can be checked against an
          // assembly.
          if( ( typeName != null ) && ( typeName.IndexOf( ',' ) > 0 ) )
          {
            // The second comma segment is the assembly's simple name: "Ns.T, Xceed.Grid.X.Design"
            // gives "Xceed.Grid.X.Design".
            string assemblyName = typeName.Split( ',' )[ 1 ].Trim();

            if( assemblyName.StartsWith( "Xceed.Grid." ) && assemblyName.EndsWith( ".Design" ) )
              yield return typeName;
          }
        }
      }
    }
  }
}
