/*
 * Keeps the w15 commentEx list, where each entry ties a comment's paraId to the paraId of its
 * parent comment and records whether it is done. AddCommentElement adds one entry per paraId with
 * done set to 0. Resolve later rewrites done across a thread, and Save writes the XML back over
 * the package part.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  internal class CommentsExtended : Container
  {
    internal CommentsExtended(Document document)
      : base(document, null)
    {
      Licenser.VerifyLicense();
    }

    internal void AddCommentElement(Comment comment)
    {
      // Check if a commentEx element with the specified paraId already exists
      bool commentExists = this.Xml?.Elements(Document.w15 + "commentEx")
                               .Any(e => (string)e.Attribute(Document.w15 + "paraId") == comment.ParaId) ?? true;

      if (!commentExists)
      {
        XElement xElement = new XElement(Document.w15 + "commentEx", 
          new XAttribute(Document.w15 + "paraId", comment.ParaId)
        );

        // A null or empty ParentParaId leaves out the paraIdParent attribute.
        if (!string.IsNullOrEmpty(comment.ParentParaId))
        {
          xElement.Add(new XAttribute(Document.w15 + "paraIdParent", comment.ParentParaId));
        }

        xElement.Add(new XAttribute(Document.w15 + "done", "0"));
        this.Xml.Add(xElement);
      }
    }

    /// <summary>
    /// Does nothing if the comment has no commentEx entry. Otherwise it sets done on the comment's
    /// own entry, then on every related thread entry it finds.
    /// </summary>
    internal void Resolve(Comment comment, int value)
    {
      var commentElement = Xml.Elements(Document.w15 + "commentEx")
                        .FirstOrDefault(e => (string)e.Attribute(Document.w15 + "paraId") == comment.ParaId)?.Attribute(Document.w15 + "done");
      if (commentElement == null)
        return;

      commentElement.SetValue(value.ToString());

      // For a comment with ParaId B and ParentParaId A, this loop sets the same done value on
      // three kinds of entry: the one whose paraId is A, any whose paraIdParent is A, and any
      // whose paraIdParent is B.
      foreach (var element in Xml.Elements(Document.w15 + "commentEx").ToList())
      {
        if (element.Attribute(Document.w15 + "paraId").Value == comment.ParentParaId
          || (element.Attribute(Document.w15 + "paraIdParent") != null 
          && (element.Attribute(Document.w15 + "paraIdParent").Value == comment.ParentParaId 
          || (element.Attribute(Document.w15 + "paraIdParent") != null 
          && element.Attribute(Document.w15 + "paraIdParent").Value == comment.ParaId))))
        {
          element.SetAttributeValue(Document.w15 + "done", value.ToString());
          continue;
        }
      }
    }

    internal void Save()
    {
      using (TextWriter textWriter = new StreamWriter(this.PackagePart.GetStream(FileMode.Create, FileAccess.Write)))
        this.Xml.Save(textWriter, SaveOptions.None);
    }
  }
}
