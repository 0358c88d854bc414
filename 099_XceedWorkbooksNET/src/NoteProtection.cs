/*
 * Tracks whether a note is locked and whether its text is locked, marking itself dirty on any real
 * change, and writes only the settings that differ from the default of true.
 */
namespace Xceed.Workbooks.NET
{
  public
  class NoteProtection
  {
    public
    NoteProtection ()
    {
      // The fields start false, so these assignments already mark a new instance dirty.
      this.Locked = true;
      this.LockText = true;
    }

    public
    bool Locked
    {
      get
      {
        return m_locked;
      }
      set
      {
        if( m_locked != value )
        {
          m_locked = value;
          m_isDirty = true;
        }
      }
    }

    public
    bool LockText
    {
      get
      {
        return m_lockText;
      }
      set
      {
        if( m_lockText != value )
        {
          m_lockText = value;
          m_isDirty = true;
        }
      }
    }

    internal
    bool
    IsDirty (
      )
    {
      return m_isDirty;
    }

    internal
    void
    SetIsDirty (
      bool isDirty
      )
    {
      m_isDirty = isDirty;
    }

    internal
    NoteProtection
    Clone (
      )
    {
      // Built through the constructor, so the copy is dirty as well, whatever the source's flag.
      return new NoteProtection {
        Locked = this.Locked,
        LockText = this.LockText
      };
    }

    internal
    void
    Write (
      System.Xml.XmlWriter xmlWriter
      )
    {
      //Ignore null values.
      if( xmlWriter == null )
        return;

      // A missing element stands for true, so only false values are written.
      if( this.Locked == false )
      {
        xmlWriter.WriteStartElement( "Locked", Workbook.x.NamespaceName );
        xmlWriter.WriteString( "False" );
        xmlWriter.WriteEndElement(); // End of the element "Locked".
      }

      if( this.LockText == false )
      {
        xmlWriter.WriteStartElement( "LockText", Workbook.x.NamespaceName );
        xmlWriter.WriteString( "False" );
        xmlWriter.WriteEndElement(); // End of the element "LockText".
      }
    }

    private bool m_locked;
    private bool m_lockText;

    private bool m_isDirty;
  }
}
