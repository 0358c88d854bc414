using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// The comments parts of a document: comments, commentsExtended, commentsIds,
  /// commentsExtensible and people, each a Container over its part's root element.
  /// </summary>
  public partial class Document
  {
    /// <summary>
    /// Each row is part name, relationship type, content type. Row order must match CommentRoots
    /// and the container order in InitializeCommentsParts, whose casts pick containers by index.
    /// </summary>
    private static readonly string[][] CommentParts =
    {
      new[] { "comments", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml" },
      new[] { "commentsExtended", "http://schemas.microsoft.com/office/2011/relationships/commentsExtended", "application/vnd.openxmlformats-officedocument.wordprocessingml.commentsExtended+xml" },
      new[] { "commentsIds", "http://schemas.microsoft.com/office/2016/09/relationships/commentsIds", "application/vnd.openxmlformats-officedocument.wordprocessingml.commentsIds+xml" },
      new[] { "commentsExtensible", "http://schemas.microsoft.com/office/2018/08/relationships/commentsExtensible", "application/vnd.openxmlformats-officedocument.wordprocessingml.commentsExtensible+xml" },
      new[] { "people", "http://schemas.microsoft.com/office/2011/relationships/people", "application/vnd.openxmlformats-officedocument.wordprocessingml.people+xml" },
    };

    /// <summary>
    /// The root element of each newly created part, index-aligned with CommentParts.
    /// </summary>
    private static readonly XName[] CommentRoots = { w + "comments", w15 + "commentsEx", w16cid + "commentsIds", w16cex + "commentsExtensible", w15 + "people" };

    internal Comments GetCommentsInternal() { return m_comments; }
    internal CommentsExtended GetCommentsExtended() { return m_commentsEx; }
    internal CommentsIds GetCommentsIds() { return m_commentsIds; }
    internal CommentsExtensible GetCommentsExtensible() { return m_commentsExtensible; }
    internal People GetPeople() { return m_people; }

    private Container[] CommentContainers
    {
      get { return new Container[] { m_comments, m_commentsEx, m_commentsIds, m_commentsExtensible, m_people }; }
    }

    /// <summary>Reads the comments parts the main part relates to.</summary>
    private void LoadCommentsParts()
    {
      // All five are cleared first, so a main part with no comments relationship ends with none
      // loaded, and saving then skips them.
      m_comments = null; m_commentsEx = null; m_commentsIds = null; m_commentsExtensible = null; m_people = null;
      // Only the comments relationship decides. Once it exists, any of the other four parts that
      // is missing is created.
      var relationship = this.PackagePart.GetRelationshipsByType( CommentParts[ 0 ][ 1 ] ).FirstOrDefault();
      if( relationship == null )
        return;
      this.InitializeCommentsParts();
    }

    /// <summary>Creates (or reads, where they exist) the five comments parts.</summary>
    internal void InitializeCommentsParts()
    {
      var containers = new Container[] { new Comments( this ), new CommentsExtended( this ), new CommentsIds( this ), new CommentsExtensible( this ), new People( this ) };
      for( int i = 0; i < containers.Length; i++ )
      {
        var relationship = this.PackagePart.GetRelationshipsByType( CommentParts[ i ][ 1 ] ).FirstOrDefault();
        PackagePart part;
        XDocument xml;
        if( relationship != null )
        {
          part = _package.GetPart( PackUriHelper.ResolvePartUri( this.PackagePart.Uri, relationship.TargetUri ) );
          xml = ReadPart( part );
        }
        else
        {
          var uri = new Uri( "/word/" + CommentParts[ i ][ 0 ] + ".xml", UriKind.Relative );
          // The part can already exist without a relationship from the main part, and CreatePart
          // throws for a URI already in the package.
          part = _package.PartExists( uri ) ? _package.GetPart( uri ) : _package.CreatePart( uri, CommentParts[ i ][ 2 ], CompressionOption.Normal );
          // The target is relative to the main part: with the main part at /word/document.xml,
          // "comments.xml" resolves to /word/comments.xml.
          this.PackagePart.CreateRelationship( new Uri( CommentParts[ i ][ 0 ] + ".xml", UriKind.Relative ), TargetMode.Internal, CommentParts[ i ][ 1 ] );
          xml = new XDocument( new XElement( CommentRoots[ i ], DocumentTemplate.RootNamespaces() ) );
        }
        containers[ i ].PackagePart = part;
        containers[ i ].Xml = xml.Root;
      }
      // The fields are set only after all five containers are filled, and elsewhere they are
      // cleared together, so a non-null m_comments means the other four are set.
      m_comments = ( Comments )containers[ 0 ];
      m_commentsEx = ( CommentsExtended )containers[ 1 ];
      m_commentsIds = ( CommentsIds )containers[ 2 ];
      m_commentsExtensible = ( CommentsExtensible )containers[ 3 ];
      m_people = ( People )containers[ 4 ];
    }

    internal void SaveCommentsOnPackages()
    {
      // A null m_comments means the parts were never initialized, and nothing is written.
      if( m_comments == null )
        return;
      m_comments.Save();
      m_commentsEx?.Save();
      m_commentsIds?.Save();
      m_commentsExtensible?.Save();
      m_people?.Save();
    }

    /// <summary>Removes the five comments parts and the main part's relationships to them.</summary>
    internal void DeleteCommentPackages()
    {
      foreach( var container in this.CommentContainers.Where( c => c != null && c.PackagePart != null ) )
      {
        // ToList snapshots the matches so that deleting does not change the sequence being
        // enumerated. Relationships go before the part so that none points at a deleted part.
        foreach( var relationship in this.PackagePart.GetRelationships().Where( r => PackUriHelper.ResolvePartUri( this.PackagePart.Uri, r.TargetUri ) == container.PackagePart.Uri ).ToList() )
          this.PackagePart.DeleteRelationship( relationship.Id );
        _package.DeletePart( container.PackagePart.Uri );
      }
      m_comments = null; m_commentsEx = null; m_commentsIds = null; m_commentsExtensible = null; m_people = null;
    }

    /// <summary>One more than the highest comment id in the comments part.</summary>
    internal int GetNextCommentId()
    {
      if( m_comments?.Xml == null )
        return 0;
      // Ids that do not parse count as -1. Ids 0, 3 and 1 give 4, and gaps are not reused. No
      // comments, or only unparsable ids, give 0.
      var ids = m_comments.Xml.Elements( w + "comment" ).Select( e => { int id; return int.TryParse( e.Attribute( w + "id" )?.Value, out id ) ? id : -1; } ).ToList();
      return ids.Count == 0 ? 0 : ids.Max() + 1;
    }

    /// <summary>
    /// Creates a comment (a reply when parentParaId is given), writes it in the comments part and
    /// its entry in commentsExtended.
    /// </summary>
    internal Comment AddComment( string text, string author, DateTime date, string parentParaId = null )
    {
      if( m_comments == null )
        this.InitializeCommentsParts();
      // Each comment gets a new durable id. A null parentParaId makes a top-level comment.
      var comment = new Comment( this, text, author, date ) { ParentParaId = parentParaId, DurableId = CommentsHelperFunctions.GenerateValidHexParaOrDurableId() };
      comment = this.WriteComment( comment );
      m_commentsEx.AddCommentElement( comment );
      return comment;
    }

    internal Comment WriteComment( Comment comment )
    {
      if( m_comments == null )
        this.InitializeCommentsParts();
      return m_comments.WriteComment( comment );
    }

    /// <summary>The comments of the comments part, each with the body paragraph its range starts in.</summary>
    private List<Comment> GetCommentsList()
    {
      var result = new List<Comment>();
      if( m_comments?.Xml == null )
        return result;
      var paragraphs = this.Paragraphs;
      foreach( var xml in m_comments.Xml.Elements( w + "comment" ) )
      {
        var id = xml.Attribute( w + "id" )?.Value;
        // Only a commentRangeStart that is a direct child of a body paragraph counts. A comment
        // without one gets a null paragraph.
        var paragraph = paragraphs.FirstOrDefault( p => p.Xml.Elements( w + "commentRangeStart" ).Any( s => s.Attribute( w + "id" )?.Value == id ) );
        result.Add( new Comment( this, paragraph, xml ) );
      }
      return result;
    }

    internal void CopyCommentInComments( XElement comment, int id )
    {
      // The deep copy leaves the source element in its own tree. The id is replaced so that it
      // does not clash with the existing comments.
      var copy = new XElement( comment );
      copy.SetAttributeValue( w + "id", id );
      // None of the copy methods initializes the parts, so they must already be loaded.
      m_comments.Xml.Add( copy );
    }

    internal void CopyCommentInCommentIds( XElement commentId )
    {
      // A null entry, as when the source has no such part, adds nothing.
      if( commentId != null )
        m_commentsIds.Xml.Add( new XElement( commentId ) );
    }

    internal void CopyCommentInCommentEx( XElement commentEx )
    {
      if( commentEx != null )
        m_commentsEx.Xml.Add( new XElement( commentEx ) );
    }

    internal void CopyCommentInCommentExtensible( XElement commentExtensible )
    {
      if( commentExtensible != null )
        m_commentsExtensible.Xml.Add( new XElement( commentExtensible ) );
    }

    internal void CopyPersonInPeople( XElement person )
    {
      if( person == null )
        return;
      var author = person.Attribute( w15 + "author" )?.Value;
      // There is one person per author: an entry whose w15:author already exists is skipped, and
      // entries lacking the attribute match each other.
      if( !m_people.Xml.Elements( w15 + "person" ).Any( p => p.Attribute( w15 + "author" )?.Value == author ) )
        m_people.Xml.Add( new XElement( person ) );
    }
  }
}
