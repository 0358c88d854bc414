/*
 * Keeps the workbook's people by display name and reads and writes them as the personList part.
 * Add, Remove and LookForAuthor all work on the one entry named by
 * AnnotationCollection.EnvironmentUserName, so beyond what Read loads the collection gains at most
 * that entry. Add and Remove set the dirty flag when they change the dictionary, and Read clears
 * it.
 */
namespace Xceed.Workbooks.NET
{
  internal
  class PersonCollection
    : System.Collections.Generic.IEnumerable<Person>
  {
    private bool m_isDirty = false;
    /// <summary>
    /// Keyed by Person.Name, so two people with the same display name cannot coexist.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, Person> m_persons = new System.Collections.Generic.Dictionary<string, Person>();

    internal
    PersonCollection ()
    {
      this.UriString = "/xl/persons/person.xml";
    }

    internal
    int Count
    {
      get
      {
        return m_persons.Count;
      }
    }

    internal
    string UriString
    {
      get;
      private set;
    }

    internal
    Person
    Add()
    {
      Person personToReturn = null;

      bool personFind = this.m_persons.TryGetValue( AnnotationCollection.EnvironmentUserName, out personToReturn );

      if( personFind == false )
      {
        // A new person gets a fresh upper-case GUID string as its id; an existing entry is
        // returned unchanged and leaves the dirty flag as it was.
        Person newPerson = new Person( AnnotationCollection.EnvironmentUserName, System.Guid.NewGuid().ToString().ToUpper() );
        this.m_persons.Add( newPerson.Name, newPerson );

        m_isDirty = true;

        return ( newPerson );
      }

      return ( personToReturn ); // return the person that already exists
    }

    internal
    void
    Remove ()
    {
      Person personToRemove;
      bool personFind = m_persons.TryGetValue( AnnotationCollection.EnvironmentUserName, out personToRemove );

      if( personFind == true )
      {
        this.m_persons.Remove( personToRemove.Name );

        m_isDirty = true;
      }
    }

    internal
    Person
    LookForAuthor ()
    {
      Person personToReturn;

      this.m_persons.TryGetValue( AnnotationCollection.EnvironmentUserName, out personToReturn );

      return ( personToReturn );
    }

    internal
    void
    Write (
      System.IO.Packaging.PackagePart personPart
      )
    {
      // FileMode.Create replaces whatever the part held, so the written list is the whole
      // collection.
      Xceed.Document.NET.PackagePartStream packagePartStream = new Xceed.Document.NET.PackagePartStream(
        personPart.GetStream(
        System.IO.FileMode.Create,
        System.IO.FileAccess.Write
        )
      );

      var settings = new System.Xml.XmlWriterSettings {
        Indent = true,
        IndentChars = " "
      };

      using( System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create( packagePartStream, settings ) )
      {
        //Indicate that the value has been standalone attribute.
        xmlWriter.WriteStartDocument( true );

        xmlWriter.WriteStartElement( "personList", Workbook.threadComments.NamespaceName );

        foreach( System.Collections.Generic.KeyValuePair<string, Person> person in m_persons )
        {
          person.Value.WritePerson( xmlWriter );
        }

        xmlWriter.WriteEndElement(); // For the end of the element "personList"
      }
    }

    internal
    void
    Read (
      System.Xml.XmlReader xmlReader
      )
    {
      // Reads forward from the reader's current position until the closing personList element or
      // the end of input; only person element nodes are taken.
      while( xmlReader.Read() )
      {
        string localName = xmlReader.LocalName;

        switch( localName )
        {
          case "person":
            {
              if( xmlReader.NodeType != System.Xml.XmlNodeType.Element )
                break;

              // Each person is loaded as clean; a repeated or missing displayName makes
              // Dictionary.Add throw.
              Person person = new Person();
              person.Name = xmlReader.GetAttribute( "displayName" );
              person.Id = xmlReader.GetAttribute( "id" );
              person.SetIsDirty( false );
              m_persons.Add( person.Name, person );

              break;
            }

          //Stop reading when the end element is reach.
          case "personList":
            {
              if( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement )
                return;

              break;
            }
        }

        // Runs after each node, so a finished read leaves the collection clean even though entries
        // were added.
        m_isDirty = false;
      }
    }

    internal
    bool
    IsDirty ()
    {
      return m_isDirty;
    }

    public
    System.Collections.Generic.IEnumerator<Person>
    GetEnumerator ()
    {
      return m_persons.Values.GetEnumerator();
    }

    System.Collections.IEnumerator
    System.Collections.IEnumerable.GetEnumerator ()
    {
      return this.GetEnumerator();
    }
  }
}
