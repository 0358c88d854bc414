/*
 * Keeps a worksheet's notes and threaded comments keyed by cell address, together with the author
 * list that becomes the <authors> block of the comments part. A note author is stored by name;
 * each thread instead gets a placeholder Person holding only the comment Id. An author's position
 * in that list is the authorId written for, and read back from, each <comment>. Each add or remove
 * updates the annotation dictionary, the legacy VML drawing and, for comments, the
 * ThreadCommentCollection, and these must stay keyed by the same address. Read rebuilds notes from
 * the package and returns a reader for the threaded part, whose comments come back through
 * AddReadComment; Write serializes authors, annotations and the drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class AnnotationCollection : WorksheetElement, IEnumerable<Annotation>
  {
    /// <summary>
    /// The user name is captured once when the type is first used, and it names every note author
    /// added through AddNote.
    /// </summary>
    internal static readonly string EnvironmentUserName = Environment.UserName;

    /// <summary>
    /// The keys are cell addresses compared with the default case-sensitive comparer, so "A1" and
    /// "a1" are different keys.
    /// </summary>
    private readonly Dictionary<string, Annotation> m_annotations;
    /// <summary>
    /// The order of this list matters, because an author's index is the authorId written in the
    /// XML.
    /// </summary>
    private readonly List<Person> m_notesAuthor;
    private ThreadCommentCollection m_threadComments;

    internal AnnotationCollection( Worksheet worksheet )
      : base( worksheet )
    {
      // The counter is post-incremented. Example: with a counter of 2 the name becomes
      // "comments2", the URI becomes "/xl/comments2.xml" and the counter becomes 3.
      this.Name = @"comments" + this.Workbook.CommentCounter++;
      this.UriString = @"/xl/" + this.Name + ".xml";
      this.Drawing = new LegacyDrawing( worksheet );
      m_annotations = new Dictionary<string, Annotation>();
      m_notesAuthor = new List<Person>();
      m_threadComments = new ThreadCommentCollection( worksheet );
    }

    public int Count
    {
      get
      {
        return m_annotations.Count();
      }
    }

    public Annotation this[ int rowId, int columnId ]
    {
      get
      {
        // Both ids are validated before the address is built; an address with no annotation
        // returns null.
        HelperFunctions.ValidateColumnID( columnId );
        HelperFunctions.ValidateRowID( rowId );

        string cellAdress = HelperFunctions.CreateCellAddress( rowId, columnId );

        Annotation annotation;
        m_annotations.TryGetValue( cellAdress, out annotation );

        return annotation;
      }
    }

    public Annotation this[ string cellAddress ]
    {
      get
      {
        // This indexer does no validation; an unknown or differently-cased address simply returns
        // null.
        Annotation annotation;
        m_annotations.TryGetValue( cellAddress, out annotation );

        return annotation;
      }
    }

    public ThreadCommentCollection Comments
    {
      get
      {
        return m_threadComments;
      }
    }

    internal string UriString
    {
      get;
      private set;
    }

    internal LegacyDrawing Drawing
    {
      get;
      private set;
    }

    internal string Name
    {
      get;
      private set;
    }

    public Note AddNote( FormattedText text, int rowId, int columnId, bool addUserName = true )
    {
      return this.AddNote( text, HelperFunctions.CreateCellAddress( rowId, columnId ), addUserName );
    }

    /// <summary>
    /// A single text is wrapped in a list so that all overloads end in the list-and-address
    /// version.
    /// </summary>
    public Note AddNote( FormattedText text, string cellAddress, bool addUserName=true )
    {
      FormattedTextList texts = new FormattedTextList { text };
      return this.AddNote( texts, cellAddress, addUserName );
    }

    public Note AddNote( FormattedTextList texts, int rowId, int columnId, bool addUserName=true )
    {
      return this.AddNote( texts, HelperFunctions.CreateCellAddress( rowId, columnId ), addUserName );
    }

    public Note AddNote( FormattedTextList texts, string cellAddress, bool addUserName = true )
    {
      this.ValidateCanModify();
      string authorName = EnvironmentUserName;

      var worksheet = this.Worksheet;
      // Authors are matched by name, so every note added by the same user shares one Person entry.
      var author = m_notesAuthor.Where( lookedAuthor => lookedAuthor.Name == authorName ).FirstOrDefault();

      if( ( author == null ) || ( author.Name != authorName ) )
      {
        author = new Person( authorName );
        m_notesAuthor.Add( author );
      }

      Annotation annotation;
      m_annotations.TryGetValue( cellAddress, out annotation );
      if( annotation == null )
      {
        // If there is no annotation yet, we create one.

        Note note;

        // Create the note
        Cell cell = worksheet.Cells[ cellAddress ];

        // When addUserName is set, a bold "name:\n" run is placed before the caller's texts.
        if( addUserName == true )
        {
          var userNameText = new FormattedText( authorName + ":\n" );
          userNameText.Font.Bold = true;
          note = new Note( this.Worksheet, cell, author, userNameText );
          note.AddTexts( texts );
        }
        else
        {
          note = new Note( this.Worksheet, cell, author, texts );
        }

        // Draw the note in the xlsx file.
        this.Drawing.Add( note, this.Name );

        // Add the note in the worksheet;
        m_annotations.Add( cellAddress, note );

        return note;
      }
      else
        throw new Exception( "There is already a comment related to cell (" + cellAddress + ")." );
    }

    public Comment AddComment( string text, string cellAddress )
    {
      this.ValidateCanModify();

      var worksheet = this.Worksheet;
      // The workbook-level author is reused when found, otherwise it is added.
      Person author = this.Workbook.Authors.LookForAuthor();

      if( author == null )
        author = this.Workbook.Authors.Add();

      Annotation annotation;
      m_annotations.TryGetValue( cellAddress, out annotation );
      var isAnnotationComment = Comments[ cellAddress ];

      // The method proceeds when the cell has no annotation, or when it has one and a thread
      // exists there. A note without a thread falls through to the exception.
      if( ( annotation == null ) || ( annotation != null && isAnnotationComment != null ) )
      {
        Comment comment = null;

        // Create the note
        Cell cell = worksheet.Cells[ cellAddress ];

        // We manage comments thread.
        // If there is a thread, we add the new comment to the right dictionary of 
        // the main list.
        // If no thread exist yet, we create one.

        if( isAnnotationComment == null )
        {
          this.Comments.Add( cellAddress );
          comment = new Comment( worksheet, cell, author, text, null );
          m_annotations.Add( cellAddress, comment );
        }
        else
        {
          // A reply takes the DateTime of the thread's last comment and is attached to that last
          // comment. It is not put in m_annotations, so the dictionary keeps the thread's first
          // comment for this cell.
          comment = new Comment( worksheet, cell, author, text, isAnnotationComment.Last().DateTime );
          isAnnotationComment[ isAnnotationComment.Count - 1 ].Reply( comment );
        }

        // We need to know if the LegacyDrawing for the current thread (new or not)
        // allready exist. If so, we doesn't add it otherwise, an error will occur
        // when trying to open the file.
        if( !this.Drawing.Any( legacyDrawing =>
                             legacyDrawing.CommentPart != null &&
                             legacyDrawing.CommentPart.CellReference == comment.CellReference ) )
        {
          this.Drawing.Add( comment, this.Name );
        }

        // If there is a thread, no need to add the information at the list
        // of author for the AnnotationCollection.
        if( this.Comments[ cellAddress ].Count >= 2 )
          return comment;

        // We add the comment
        this.Comments.Add( comment );

        // The placeholder Person carries only the comment Id; Write later finds its index by that
        // Id to produce the authorId.
        Person personAddThread = new Person();
        personAddThread.Id = comment.Id;

        m_notesAuthor.Add( personAddThread );

        return comment;
      }
      else
        throw new Exception( "There is already a note related to cell " + cellAddress + "." );
    }

    public Comment AddComment( string text, int rowId, int columnId )
    {
      return this.AddComment( text, HelperFunctions.CreateCellAddress( rowId, columnId ) );
    }

    public void Remove( Annotation annotationToRemove )
    {
      // A null argument is ignored by RemoveCore; the overloads that take an address throw
      // InvalidDataException when nothing is found.
      this.ValidateCanModify();
      this.RemoveCore( annotationToRemove );
    }

    public void Remove( int rowId, int columnId )
    {
      this.ValidateCanModify();

      Annotation annotation = this[ rowId, columnId ];
      if( annotation == null )
        throw new InvalidDataException( "Can't find an annotation at (" + rowId.ToString() + ", " + columnId.ToString() + ")." );

      this.RemoveCore( annotation );
    }

    public void Remove( string cellAddress )
    {
      this.ValidateCanModify();

      Annotation annotation = this[ cellAddress ];
      if( annotation == null )
        throw new InvalidDataException( "Can't find an annotation at " + cellAddress + "." );

      this.RemoveCore( annotation );
    }

    internal void Write( System.IO.Packaging.PackagePart annotationPackagePart,
      System.IO.Packaging.PackagePart legacyDrawingPackagePart )
    {
      ThreadCommentCollection threadComment = this.Comments;
      // FileMode.Create replaces the part's previous content.
      var partStream = new Xceed.Document.NET.PackagePartStream( annotationPackagePart.GetStream( FileMode.Create, FileAccess.Write ) );

      var xmlWriterSettings = new XmlWriterSettings();
      xmlWriterSettings.Indent = true;
      xmlWriterSettings.IndentChars = " ";

      using( XmlWriter xmlWriter = XmlWriter.Create( partStream, xmlWriterSettings ) )
      {
        xmlWriter.WriteStartElement( "comments", Workbook.nsMain.NamespaceName );

        xmlWriter.WriteStartElement( "authors" );

        // Authors are written in list order, so the index used for each comment's authorId below
        // points at the matching <author> entry.
        foreach( var author in m_notesAuthor )
        {
          author.WriteAnnotation( xmlWriter );
        }
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement( "commentList" );
        foreach( KeyValuePair<string, Annotation> comment in m_annotations )
        {
          // A key with no thread is written as a Note, using its author's index. Otherwise it is
          // written as a Comment, using the index of the placeholder whose Id matches the comment
          // Id, ignoring case.
          if( threadComment[ comment.Key ] == null )
          {
            (( Note )comment.Value).Write( xmlWriter, this.m_notesAuthor.IndexOf( comment.Value.Author ).ToString() );
            continue;
          }

          Comment comm = ( Comment )comment.Value;
          comm.Write( xmlWriter, this.m_notesAuthor.FindIndex( delegate( Person person ) { return person.Id.Equals( comm.Id, StringComparison.OrdinalIgnoreCase ); } ).ToString() );
        }
        xmlWriter.WriteEndElement();

        xmlWriter.WriteEndElement();
      }

      // write the drawing vml file
      if( this.Drawing.Count > 0 )
        this.Drawing.Write( legacyDrawingPackagePart );
    }

    internal System.Xml.XmlReader Read( System.IO.Packaging.PackagePart worksheetPackagePart, string relationId )
    {
      XmlReader xmlReader;
      string commentsPath;

      // Read the notes from the legacy comments parts.
      foreach( var comment in worksheetPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments" ) )
      {
        // The target path is normalized by removing "/xl/" and "../" and then adding "/xl/" in
        // front. Example: "../comments1.xml" becomes "/xl/comments1.xml".
        commentsPath = @"/xl/" + comment.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( @"../", "" );
        xmlReader = System.Xml.XmlReader.Create( this.Workbook.Package.GetPart( new System.Uri( commentsPath, UriKind.Relative ) ).GetStream() );

        while( xmlReader.Read() )
        {
          // Read the authors
          if( xmlReader.LocalName == "authors" )
            while( xmlReader.Read() )
            {
              if( xmlReader.LocalName == "author" )
              {
                var persontName = xmlReader.ReadString();
                Person person;

                // There is a thread, we don't get the UserName
                if( persontName.StartsWith( "tc=" ) )
                {
                  person = new Person();
                  person.Id = persontName.Split( '=' )[ 1 ];
                }
                else
                  person = new Person( persontName );

                // Authors are appended in document order so that authorId values read below index
                // the same entries.
                this.m_notesAuthor.Add( person );
              }
              if( xmlReader.LocalName == "authors" && xmlReader.NodeType == XmlNodeType.EndElement )
                break;
            }

          // Read the comments
          if( xmlReader.LocalName == "comment" && xmlReader.NodeType == XmlNodeType.Element )
          {
            string position = xmlReader.GetAttribute( "ref" );
            int authorId = Convert.ToInt32( xmlReader.GetAttribute( "authorId" ) );

            Person author = this.m_notesAuthor[ authorId ];

            // We can only read notes
            if( !string.IsNullOrEmpty( author.Name ) )
            {
              Note note = new Note( this.Worksheet, this.Worksheet.Cells[ position ], author );
              note.Read( xmlReader );
              // Dictionary.Add throws ArgumentException if two notes name the same cell.
              m_annotations.Add( position, note );
              this.Drawing.Add( note, Name );
            }
          }
        }
      }

      var relationship = worksheetPackagePart.GetRelationship( relationId );

      foreach( var annotation in m_annotations.Values )
      {
        // Everything just loaded is marked clean, so an unchanged file is not reported as dirty.
        annotation.SetIsDirty( false );
      }

      commentsPath = @"/xl/" + relationship.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( @"../", "" );
      // Returns a new reader over the part that the given relationship id targets, using the same
      // path normalization as above.
      return XmlReader.Create( this.Workbook.Package.GetPart( new Uri( commentsPath, UriKind.Relative ) ).GetStream() );
    }

    internal void AddReadComment( Comment comment )
    {
      // A comment that was read back starts clean and is registered in both the dictionary and the
      // drawing, the same way a new thread's first comment is.
      comment.SetIsDirty( false );
      m_annotations.Add( comment.CellReference.Address, comment );
      this.Drawing.Add( comment, this.Name );
    }

    internal bool IsDirty()
    {
      // The collection is dirty if any annotation or any note author is dirty.
      if( m_annotations.Any( annotation => annotation.Value.IsDirty() == true ) )
        return true;

      if( m_notesAuthor.Any( author => author.IsDirty() == true ) )
        return true;

      return false;
    }

    internal AnnotationCollection Clone( Worksheet worksheet )
    {
      // The new collection takes a fresh counter value and therefore gets its own part name and
      // URI.
      var annotationCollection = new AnnotationCollection( worksheet );

      annotationCollection.m_threadComments = m_threadComments.Clone( worksheet );

      foreach( var annotation in m_annotations )
      {
        if( annotation.Value.AnnotationType == AnnotationType.Note )
          annotationCollection.m_annotations.Add( annotation.Key, (( Note )annotation.Value).Clone( worksheet ) );
        else
          annotationCollection.m_annotations.Add( annotation.Key, (( Comment )annotation.Value).Clone( worksheet ) );
      }

      foreach( var author in m_notesAuthor )
      {
        // Author Person objects are shared with the source collection, not copied.
        annotationCollection.m_notesAuthor.Add( author );
      }

      // The cloned drawing replaces the one the constructor created and is tied to the new
      // collection.
      annotationCollection.Drawing = this.Drawing.Clone( worksheet, annotationCollection );

      return annotationCollection;
    }

    internal void UpdateDictionary( string oldCellAddress, string newCellAddress )
    {
      // Throws KeyNotFoundException if the old address is missing, and ArgumentException if the
      // new address is already used; the CellReference setter checks the new address beforehand.
      Annotation annotation = m_annotations[ oldCellAddress ];

      m_annotations.Remove( oldCellAddress );
      m_annotations.Add( newCellAddress, annotation );

      // The thread collection and the drawing are re-keyed as well, so all three stay keyed by the
      // same address.
      if( annotation.AnnotationType == AnnotationType.Comment )
        this.Comments.UpdateDictionary( oldCellAddress, newCellAddress );

      this.Drawing.UpdateDictionary( oldCellAddress, newCellAddress );
    }

    internal void UpdateRemovedCells( IEnumerable<Cell> cells )
    {
      // The cells are copied with ToList first because RemoveCore may remove cells from their rows
      // while the loop runs.
      foreach( var cell in cells.ToList() )
      {
        if( cell.HasAnnotation() == true )
          this.RemoveCore( cell.ParentAnnotation );
      }
    }

    internal void RemoveCore( Annotation annotationToRemove )
    {
      if( annotationToRemove == null )
        return;

      // Worksheets are compared by Id, and removing another sheet's annotation throws.
      if( annotationToRemove.Worksheet.Id != this.Worksheet.Id )
        throw new InvalidDataException( "The AnnotationCollection from Worksheet " + this.Worksheet.Name + " can't remove the Annotation at "
                                         + annotationToRemove.CellReference.Address + " which belong to Worksheet " + annotationToRemove.Worksheet.Name );

      this.Drawing.Remove( annotationToRemove );
      m_annotations.Remove( annotationToRemove.CellReference.Address );
      // The cell's link back to its annotation is cleared so that HasAnnotation no longer reports
      // it.
      annotationToRemove.CellReference.ParentAnnotation = null;

      // Update the author of comments removed if needed
      var noteToRemove = annotationToRemove as Note;
      if( noteToRemove != null )
      {
        Person author = noteToRemove.Author;

        // If the author has no other annotation, we delete him.
        if( !m_annotations.Any( annotation => ( annotation.Value is Note ) && annotation.Value.Author.Name == author.Name ) )
          m_notesAuthor.Remove( author );
      }

      // If we remove a comment
      var commentToRemove = annotationToRemove as Comment;
      if( commentToRemove != null )
      {
        // For a comment, the placeholder author with the matching Id is removed and the thread is
        // removed from the thread collection.
        Person authorId = m_notesAuthor.Where( person => person.Id == commentToRemove.Id ).FirstOrDefault();

        if( authorId != null )
          m_notesAuthor.Remove( authorId );

        // We must remove the thread in the dictionary
        Comments.Remove( annotationToRemove.CellReference.Address );

        // Remove the author in the ThreadAuthor
        Person commentAuthor = this.Workbook.Authors.LookForAuthor();
        // The workbook's current author is removed when no remaining thread contains a comment by
        // that author's Id.
        if( ( commentAuthor != null ) &&
          !Comments.Any( threadComments => threadComments.Any( comment => comment.Author.Id == commentAuthor.Id ) ) )
          Workbook.Authors.Remove();
      }

      // The cell itself is removed from its row only when it reports that it can be removed.
      if( annotationToRemove.CellReference.CanRemove() )
        this.Worksheet.Rows[ annotationToRemove.CellReference.RowId ].RemoveCell( annotationToRemove.CellReference, true );
    }

    internal void Clear()
    {
      // Each RemoveCore call deletes the first entry, so Count decreases on each pass until the
      // loop ends.
      while( this.Count != 0 )
      {
        this.RemoveCore( m_annotations.First().Value );
      }
    }
    #region IEnumerable<Annotation> Members

    public IEnumerator<Annotation> GetEnumerator()
    {
      // Enumerates the annotation values in the dictionary's own order, not sorted by address.
      return m_annotations.Values.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
