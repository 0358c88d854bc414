/*
 * Base class for the notes and comments attached to a worksheet cell. It keeps the target cell,
 * the author and the shown state, plus a dirty flag that the owning collection checks before
 * saving. Moving CellReference re-keys the worksheet's AnnotationCollection. WriteStartElements
 * and WriteEndElements wrap the XML that a subclass writes for the annotation's text.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public abstract class Annotation : WorksheetElement
  {
    private Cell m_cell;
    private bool m_isDirty;
    private bool m_show;

    public abstract AnnotationType AnnotationType { get; }

    internal abstract Annotation Clone( Worksheet worksheet );

    internal Annotation( Worksheet worksheet, Cell refCell, Person author )
      : base( worksheet )
    {
      m_cell = refCell;
      this.Author = author;
    }

    public Person Author
    {
      get;
      private set;
    }

    public Cell CellReference
    {
      get
      {
        return m_cell;
      }
      set
      {
        // The target must be in the same worksheet and must not already carry a note or comment.
        // The collection is re-keyed before m_cell changes, because UpdateDictionary looks the
        // annotation up under its old address.
        this.ValidateCanModify();
        if( m_cell.Worksheet == value.Worksheet )
        {
          if( this.Worksheet.Annotations[ value.Address ] != null )
            throw new Exception( "There is already a note or a comment associated to the cell " + value.Address + "." );

          if( m_cell.Worksheet == value.Worksheet )
          {
            this.Worksheet.Annotations.UpdateDictionary( m_cell.Address,
                                                         value.Address );
            m_cell = value;
            m_isDirty = true;
          }
          else
          {
            throw new Exception( "The cell " + value.Address + " must be in " + this.Worksheet.Name );
          }
        }
        else
        {
          throw new Exception( "The cell " + value.Address + " must be in the same worksheet" );
        }
      }
    }

    public bool IsShown
    {
      get
      {
        return m_show;
      }
      set
      {
        // Only an actual change marks the annotation dirty.
        if( value != m_show )
        {
          m_isDirty = true;
          m_show = value;
        }
      }
    }

    protected internal virtual bool IsDirty()
    {
      return m_isDirty;
    }

    protected internal virtual void SetIsDirty( bool isDirty )
    {
      // The flag is also passed on to the Author, so clearing it after a read or save clears the
      // author's flag as well; a null Author is skipped.
      m_isDirty = isDirty;
      if( this.Author != null )
      {
        this.Author.SetIsDirty( isDirty );
      }
    }

    internal void WriteStartElements( XmlWriter xmlWriter,
                                      string position )
    {
      // Opens <comment ref authorId> and then <text>; position is the author's list index as a
      // string. The caller writes the text runs and must then call WriteEndElements, which closes
      // both elements.
      xmlWriter.WriteStartElement( "comment" );
      xmlWriter.WriteAttributeString( "ref",
                               this.CellReference.Address );
      xmlWriter.WriteAttributeString( "authorId",
                                       position );
      xmlWriter.WriteStartElement( "text" );
    }

    internal void WriteEndElements( XmlWriter xmlWriter )
    {
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// The signature matches PropertyChangedEventHandler, so this method can be subscribed to
    /// change events; any notification marks the annotation dirty whatever its arguments.
    /// </summary>
    protected void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      m_isDirty = true;
    }
  }
}
