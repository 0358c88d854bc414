/*
 * Groups a worksheet's threaded comments by cell address, each address holding its thread as an
 * ordered list, and reads and writes them as a threaded comments part. Read fills the lists from
 * the related parts, resolving each author by id against the workbook's people and passing the
 * first comment of each new cell to the worksheet's annotations. Write streams every list back
 * out. Add and Remove mark the collection dirty, Read clears the flag at the closing element, and
 * UpdateDictionary moves a thread when its cell address changes.
 */
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public
  class ThreadCommentCollection : WorksheetElement, System.Collections.Generic.IEnumerable<System.Collections.Generic.List<Comment>>
  {
    internal
    ThreadCommentCollection (
      Worksheet worksheet
      )
      : base( worksheet )
    {
      // Names follow the worksheet id plus one: id 0 gives threadedComment1 and the part
      // /xl/threadedComments/threadedComment1.xml.
      this.Name = "threadedComment" + ( worksheet.Id + 1 ).ToString();
      this.UriString = @"/xl/threadedComments/" + Name + ".xml";
    }

    public
    System.Collections.Generic.List<Comment>
    this[
      int rowId,
      int columnId
      ]
    {
      get
      {
        // Both ids are validated before the address is built; a cell with no thread yields null
        // rather than an empty list.
        HelperFunctions.ValidateColumnID( columnId );
        HelperFunctions.ValidateRowID( rowId );

        string cellAddress = HelperFunctions.CreateCellAddress( rowId, columnId );
        System.Collections.Generic.List<Comment> comments;
        this.m_commentList.TryGetValue( cellAddress, out comments );

        return comments;
      }
    }

    public
    System.Collections.Generic.List<Comment>
    this[
      string cellAddress
    ]
    {
      get
      {
        System.Collections.Generic.List<Comment> comments;
        this.m_commentList.TryGetValue( cellAddress, out comments );

        return comments;
      }
    }

    public
    int Count
    {
      get
      {
        return m_commentList.Count;
      }
    }

    internal
    string UriString
    {
      get;
      private set;
    }

    internal
    string Name
    {
      get;
      private set;
    }

    internal
    void Add (
      string cellAddress
      )
    {
      // Dictionary.Add throws if the address already has a thread.
      this.m_commentList.Add( cellAddress, new System.Collections.Generic.List<Comment>() );

      m_isDirty = true;
    }

    internal
    void Add (
      Comment comment
      )
    {
      string commentAddress = comment.CellReference.Address;

      // The first comment for a cell creates its list; later ones append, keeping the order they
      // were added.
      if( this[commentAddress] == null )
        this.m_commentList.Add( commentAddress, new System.Collections.Generic.List<Comment>() );

      this.m_commentList[commentAddress].Add( comment );

      m_isDirty = true;
    }

    internal
    void
    Remove (
      string cellAddress
      )
    {
      System.Collections.Generic.List<Comment> commentList;

      //Remove the comment for the specified address.
      bool commentFind = this.m_commentList.TryGetValue( cellAddress, out commentList );

      if( commentFind == true )
      {
        // Clearing first empties the list for any caller still holding it from an indexer.
        commentList.Clear();
        this.m_commentList.Remove( cellAddress );

        m_isDirty = true;
      }
    }

    internal
    void
    Write (
      System.IO.Packaging.PackagePart threadCommentPackPart
      )
    {
      // FileMode.Create replaces the part's previous contents.
      Xceed.Document.NET.PackagePartStream packagePartStream = new Xceed.Document.NET.PackagePartStream(
        threadCommentPackPart.GetStream(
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

        xmlWriter.WriteStartElement( "ThreadedComments", Xceed.Workbooks.NET.Workbook.threadComments.NamespaceName );

        //Browse the collection of comments.
        foreach( System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<Comment>> commentAndCellAdress in m_commentList )
        {
          System.Collections.Generic.List<Comment> listOfComments = m_commentList[commentAndCellAdress.Key];

          // Comments go out thread by thread, each in list order.
          for( int indexOfComment = 0; indexOfComment < System.Linq.Enumerable.Count( listOfComments ); indexOfComment++ )
            listOfComments[indexOfComment].WriteThreadComment( xmlWriter );
        }

        xmlWriter.WriteEndElement(); // For the end of the element "ThreadedComments"
      }
    }

    internal
    void
    Read (
      System.IO.Packaging.PackagePart worksheetPackagePart
      )
    {
      foreach( System.IO.Packaging.PackageRelationship threadPackageRelationship in worksheetPackagePart.GetRelationshipsByType( "http://schemas.microsoft.com/office/2017/10/relationships/threadedComment" ) )
      {
        string threadCommentPath = @"/xl/" + threadPackageRelationship.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "../", "" );

        System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(
          this.Workbook.Package.GetPart( new System.Uri( threadCommentPath, System.UriKind.Relative ) ).GetStream()
          );

        while( xmlReader.Read() )
        {
          if( xmlReader.LocalName == "threadedComment" && xmlReader.NodeType == System.Xml.XmlNodeType.Element )
          {
            string addressableCellRef = xmlReader.GetAttribute( "ref" );
            string commentId = xmlReader.GetAttribute( "id" );
            string commentAuthorId = xmlReader.GetAttribute( "personId" );
            string text = string.Empty;
            string dateAndTime = xmlReader.GetAttribute( "dT" );
            string parentCommentId = xmlReader.GetAttribute( "parentId" );

            // Author is null when no person has the matching personId.
            Person author = this.Workbook.Authors
              .Where( ( person ) => person.Id == commentAuthorId )
              .FirstOrDefault();

            // Skips forward to the comment's text element, whose content becomes the comment text.
            while( xmlReader.Read() )
            {
              if( xmlReader.LocalName == "text" && xmlReader.NodeType == System.Xml.XmlNodeType.Element )
                break;
            }

            text = xmlReader.ReadElementString();

            Comment threadComment = new Comment( this.Worksheet, this.Worksheet.Cells[addressableCellRef], author, text, null );
            threadComment.Id = commentId;
            threadComment.DateTime = dateAndTime;
            threadComment.RepliedId = parentCommentId;

            System.Collections.Generic.List<Comment> listOfcomment;
            // Only the comment that opens a cell's list is handed to AddReadComment; later
            // comments for that cell are just appended.
            this.m_commentList.TryGetValue( addressableCellRef, out listOfcomment );
            if( listOfcomment == null )
            {
              listOfcomment = new System.Collections.Generic.List<Comment>();
              this.m_commentList.Add( addressableCellRef, listOfcomment );

              this.Worksheet.Annotations.AddReadComment( threadComment );
            }

            listOfcomment.Add( threadComment );
          }
          else if( xmlReader.LocalName == "ThreadedComments" && xmlReader.NodeType == System.Xml.XmlNodeType.EndElement )
          {
            // The closing element ends the whole method and leaves the collection clean.
            m_isDirty = false;
            return;
          }
        }
      }
    }

    internal
    bool
    IsDirty ()
    {
      return m_isDirty;
    }

    internal
    ThreadCommentCollection
    Clone (
      Worksheet worksheet
      )
    {
      // The copy gets its own lists, with each comment cloned against the target worksheet;
      // filling the dictionary directly leaves the copy's dirty flag false.
      var clone = new ThreadCommentCollection( worksheet );
      foreach( var keyValue in m_commentList )
      {
        var newList = new System.Collections.Generic.List<Comment>();
        foreach( Comment item in keyValue.Value )
        {
          newList.Add( (Comment)item.Clone( worksheet ) );
        }

        clone.m_commentList.Add( keyValue.Key, newList );
      }

      return clone;
    }

    internal
    void
    UpdateDictionary (
    string oldCellAddress,
    string newCellAddress
    )
    {
      // Removing before adding lets the old and new addresses be equal; a missing old address
      // throws KeyNotFoundException and a new address already in use throws ArgumentException.
      var list = this.m_commentList[oldCellAddress]; // Get the list with the old cellReference
      this.m_commentList.Remove( oldCellAddress );  //Remove the key.
      this.m_commentList.Add( newCellAddress, list ); //Put a new key.
    }

    public
    System.Collections.Generic.IEnumerator<System.Collections.Generic.List<Comment>>
    GetEnumerator ()
    {
      // Yields one list per cell, not single comments.
      return m_commentList.Values.GetEnumerator();
    }

    System.Collections.IEnumerator
    System.Collections.IEnumerable.GetEnumerator ()
    {
      return this.GetEnumerator();
    }

    private bool m_isDirty = false;
    private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Comment>> m_commentList = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Comment>>();
  }
}
