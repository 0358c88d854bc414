/*
 * Holds the document's comment entries as one XML container and adds each comment at most once by
 * Id. The comment list used for that check is rebuilt from the container's paragraphs, each
 * wrapped together with its parent element. Save writes the XML back over the package part.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Xceed.Document.NET
{
  internal class Comments : Container
  {
    internal Comments(Document document)
      : base(document, null)
    {
      Licenser.VerifyLicense();
    }

    internal Comment WriteComment(Comment comment)
    {
      List<Comment> childComments = this.GetChildComments();

      // An existing comment with the same id is returned instead of being added twice
      if (childComments.Any(c => c.Id == comment.Id))
      {
        return childComments.First(c => c.Id == comment.Id);
      }

      this.Xml.Add(comment.Xml);
      return comment;
    }

    internal void Save()
    {
      using (TextWriter textWriter = new StreamWriter(this.PackagePart.GetStream(FileMode.Create, FileAccess.Write)))
        this.Xml.Save(textWriter, SaveOptions.None);
    }

    /// <summary>
    /// Builds a fresh list on every call, so each lookup sees paragraphs added since the last one.
    /// </summary>
    private List<Comment> GetChildComments()
    {
      List<Comment> comments = new List<Comment>();

      foreach (Paragraph paragraph in this.Paragraphs)
      {
        Comment comment = new Comment(this.Document, paragraph, paragraph?.Xml?.Parent);
        comments.Add(comment);
      }

      return comments;
    }
  }
}
