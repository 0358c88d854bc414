using System;
using System.Globalization;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A threaded comment: a text by an author at a date, bound to one cell. Replies share the cell
  /// and name the first comment of the thread as RepliedId.
  /// </summary>
  public class Comment : Annotation
  {
    internal const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.ff";

    private string m_text;

    /// <summary>
    /// previousDateTime is the date of the comment replied to; a reply is never dated before it.
    /// </summary>
    internal Comment( Worksheet worksheet, Cell refCell, Person author, string text, string previousDateTime )
      : base( worksheet, refCell, author )
    {
      m_text = text ?? string.Empty;
      this.Id = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";

      var now = System.DateTime.Now;
      System.DateTime previous;
      if( !string.IsNullOrEmpty( previousDateTime )
          && System.DateTime.TryParse( previousDateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out previous )
          && previous >= now )
      {
        now = previous.AddMilliseconds( 10 );
      }
      this.DateTime = now.ToString( DateTimeFormat, CultureInfo.InvariantCulture );

      if( refCell != null )
        refCell.ParentAnnotation = this;
    }

    public override AnnotationType AnnotationType
    {
      get { return AnnotationType.Comment; }
    }

    public string Text
    {
      get { return m_text; }
      set
      {
        this.ValidateCanModify();
        if( m_text != value )
        {
          m_text = value ?? string.Empty;
          this.SetIsDirty( true );
        }
      }
    }

    /// <summary>
    /// The file's dT value, e.g. "2024-01-31T12:00:00.00".
    /// </summary>
    public string DateTime
    {
      get;
      internal set;
    }

    internal string Id
    {
      get;
      set;
    }

    /// <summary>
    /// Id of the first comment of the thread, null for that first comment.
    /// </summary>
    internal string RepliedId
    {
      get;
      set;
    }

    /// <summary>
    /// Adds reply to the thread of this comment.
    /// </summary>
    internal void Reply( Comment reply )
    {
      if( reply == null )
        return;

      reply.RepliedId = this.RepliedId ?? this.Id;
      this.Worksheet.Annotations.Comments.Add( reply );
      this.SetIsDirty( true );
    }

    internal override Annotation Clone( Worksheet worksheet )
    {
      var comment = new Comment( worksheet, worksheet.Cells[ this.CellReference.Address ], this.Author, m_text, null );
      comment.Id = this.Id;
      comment.DateTime = this.DateTime;
      comment.RepliedId = this.RepliedId;
      comment.IsShown = this.IsShown;
      return comment;
    }

    /// <summary>
    /// The comment element of the legacy comments part, which older readers show.
    /// </summary>
    internal void Write( XmlWriter xmlWriter, string position )
    {
      this.WriteStartElements( xmlWriter, position );
      xmlWriter.WriteStartElement( "t" );
      xmlWriter.WriteAttributeString( "xml", "space", null, "preserve" );
      xmlWriter.WriteString( "[Threaded comment]\n" + m_text );
      xmlWriter.WriteEndElement();
      this.WriteEndElements( xmlWriter );
    }

    internal void WriteThreadComment( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "threadedComment", Workbook.threadComments.NamespaceName );
      xmlWriter.WriteAttributeString( "ref", this.CellReference.Address );
      xmlWriter.WriteAttributeString( "dT", this.DateTime );
      if( this.Author != null )
        xmlWriter.WriteAttributeString( "personId", this.Author.Id );
      xmlWriter.WriteAttributeString( "id", this.Id );
      if( !string.IsNullOrEmpty( this.RepliedId ) )
        xmlWriter.WriteAttributeString( "parentId", this.RepliedId );

      xmlWriter.WriteElementString( "text", Workbook.threadComments.NamespaceName, m_text );
      xmlWriter.WriteEndElement();
    }
  }
}
