// Stand-in: the members of the WPF designer's extensibility assembly (Microsoft.Windows.Design.Extensibility) that
// Xceed.Wpf.DataGrid.Design (068) calls. The designer assemblies are on no registry and only a designer host
// loads them. Plain: the builder collects the attributes per type and member; the table hands them back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Windows.Design
{
  [AttributeUsage( AttributeTargets.Class, AllowMultiple = false )]
  public sealed class ToolboxBrowsableAttribute : Attribute
  {
    public static readonly ToolboxBrowsableAttribute Yes = new ToolboxBrowsableAttribute( true );
    public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute( false );

    public ToolboxBrowsableAttribute( bool browsable )
    {
      this.Browsable = browsable;
    }

    public bool Browsable { get; private set; }
  }
}

namespace Microsoft.Windows.Design.Features
{
  internal static class Namespace { }
}

namespace Microsoft.Windows.Design.Metadata
{
  public interface IProvideAttributeTable
  {
    AttributeTable AttributeTable { get; }
  }

  public sealed class AttributeTableBuilder
  {
    private readonly Dictionary<Type, Dictionary<string, List<Attribute>>> m_attributes = new Dictionary<Type, Dictionary<string, List<Attribute>>>();

    public void AddCustomAttributes( Type type, params Attribute[] attributes )
    {
      this.Add( type, string.Empty, attributes );
    }

    public void AddCustomAttributes( Type ownerType, string memberName, params Attribute[] attributes )
    {
      this.Add( ownerType, memberName, attributes );
    }

    public AttributeTable CreateTable()
    {
      return new AttributeTable( m_attributes.ToDictionary( type => type.Key,
        type => type.Value.ToDictionary( member => member.Key, member => ( IEnumerable<Attribute> )member.Value.ToArray() ) ) );
    }

    private void Add( Type type, string memberName, Attribute[] attributes )
    {
      if( type == null )
        throw new ArgumentNullException( "type" );

      Dictionary<string, List<Attribute>> members;
      if( !m_attributes.TryGetValue( type, out members ) )
        m_attributes.Add( type, members = new Dictionary<string, List<Attribute>>() );

      List<Attribute> list;
      if( !members.TryGetValue( memberName ?? string.Empty, out list ) )
        members.Add( memberName ?? string.Empty, list = new List<Attribute>() );

      list.AddRange( attributes );
    }
  }

  public sealed class AttributeTable
  {
    private readonly Dictionary<Type, Dictionary<string, IEnumerable<Attribute>>> m_attributes;

    internal AttributeTable( Dictionary<Type, Dictionary<string, IEnumerable<Attribute>>> attributes )
    {
      m_attributes = attributes;
    }

    // What a designer host reads: the attributes added for a type (memberName empty) or one of its members.
    public IEnumerable<Attribute> GetCustomAttributes( Type ownerType, string memberName )
    {
      Dictionary<string, IEnumerable<Attribute>> members;
      IEnumerable<Attribute> attributes;
      if( m_attributes.TryGetValue( ownerType, out members ) && members.TryGetValue( memberName ?? string.Empty, out attributes ) )
        return attributes;

      return Enumerable.Empty<Attribute>();
    }
  }

  public struct PropertyIdentifier
  {
    public PropertyIdentifier( Type declaringType, string name )
      : this()
    {
      this.DeclaringType = declaringType;
      this.Name = name;
    }

    public Type DeclaringType { get; private set; }
    public string Name { get; private set; }
  }
}
