/*
 * Holds an author's display name and braced identifier and writes them as XML. WriteAnnotation
 * writes an author element and WritePerson writes a person element with displayName and id
 * attributes. A dirty flag starts true and is read and set through IsDirty and SetIsDirty.
 */
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class Person
  {
    private bool m_isDirty; 

    internal Person()
    {
      m_isDirty = true;
    }

    internal Person( string authorName, string Id = null )
    {
      Name = authorName;
      // The Id is wrapped in braces, so a null Id becomes "{}".
      this.Id = "{" + Id + "}";
      m_isDirty = true;
    }

    public string Name
    {
      get; 
      internal set;
    }

    internal string Id
    {
      get;
      set;
    }

    internal void WriteAnnotation( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "author" );
      // Without a name, the text falls back to "tc=" followed by the braced Id.
      if (string.IsNullOrEmpty(Name))
        xmlWriter.WriteString( "tc=" + Id );
      else
        xmlWriter.WriteString( Name );
      xmlWriter.WriteEndElement();
    }

    internal void WritePerson( System.Xml.XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "person" );
      xmlWriter.WriteAttributeString( "displayName", Name );
      xmlWriter.WriteAttributeString( "id", Id );
      xmlWriter.WriteEndElement();
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
    }
  }
}
