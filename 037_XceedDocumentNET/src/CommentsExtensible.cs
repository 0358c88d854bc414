/*
 * Maintains the w16cex commentExtensible list, where each entry is keyed by a comment's durableId,
 * stamped with its date, and can carry reactions under extLst, ext and cr:reactions.
 * AddCommentElement creates an entry holding all current reactions. AddReactionsToCommentElement
 * appends reactions to an existing entry, or falls back to AddCommentElement when there is none.
 * RemoveReactionToComment deletes one user's reaction and prunes wrappers left empty, and Save
 * writes the XML back over the package part.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  internal class CommentsExtensible : Container
  {
    internal CommentsExtensible(Document document)
      : base(document, null)
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Walks down from the entry matching DurableId to the reaction of the given type, then to the
    /// reactionInfo of the reaction's user. It returns without changes as soon as any level is
    /// missing.
    /// </summary>
    internal void RemoveReactionToComment(Comment comment, Reaction reaction)
    {
      var commentExElement = this.Xml?.Elements(Document.w16cex + "commentExtensible")
        .FirstOrDefault(e => (string)e.Attribute(Document.w16cex + "durableId") == comment.DurableId);
      if (commentExElement == null)
        return;


      var extLstElement = commentExElement.Element(Document.w16cex + "extLst");
      if (extLstElement == null)
        return;


      XElement extElement = extLstElement.Element(Document.w16 + "ext");
      if (extElement == null)
        return;

      var reactionsElement = extElement.Element(Document.cr + "reactions");
      if (reactionsElement == null)
        return;

      var reactionElement = reactionsElement.Elements(Document.cr + "reaction")
      .FirstOrDefault(a => a.Attribute("reactionType").Value == reaction.ReactionType.ToString());
      if (reactionElement == null)
        return;


      // Only the first reactionInfo with that userId is taken, so duplicate entries for one user
      // need one call each.
      var onlyReactionInfoElement = reactionElement.Elements(Document.cr + "reactionInfo")
      .FirstOrDefault(ri => ri.Element(Document.cr + "user").Attribute("userId").Value == reaction.Person.UserId);
      if (onlyReactionInfoElement == null)
        return;


      if (onlyReactionInfoElement != null)
      {
        onlyReactionInfoElement.Remove();
      }

      // Pruning runs bottom-up, with each check made after the level below may have been removed.
      // Removing the last reactionInfo can therefore clear every wrapper up to extLst, while the
      // commentExtensible entry itself stays.
      if (!reactionElement.Elements(Document.cr + "reactionInfo").Any())
        reactionElement.Remove();

      if (!reactionsElement.Elements(Document.cr + "reaction").Any())
        reactionsElement.Remove();

      if (!extElement.Elements(Document.cr + "reactions").Any())
        extElement.Remove();

      if (!extLstElement.Elements(Document.w16 + "ext").Any())
        extLstElement.Remove();
    }

    /// <summary>
    /// Appends one reactionInfo for every reaction in comment.Reactions, with no check against
    /// reactionInfo entries already present.
    /// </summary>
    internal void AddReactionsToCommentElement(Comment comment)
    {
      var commentExElement = this.Xml?.Elements(Document.w16cex + "commentExtensible").FirstOrDefault(e => (string)e.Attribute(Document.w16cex + "durableId") == comment.DurableId);
      if (commentExElement is null)
      {
        // AddCommentElement already writes every current reaction, so returning here keeps them
        // from being written a second time.
        this.AddCommentElement(comment);
        return;
      }

      // Each wrapper level is created only when missing, so later calls reuse the chain built by
      // earlier ones.
      if (commentExElement.Element(Document.w16cex + "extLst") == null)
      {
        commentExElement.Add(new XElement(Document.w16cex + "extLst"));
      }

      var extLstElement = commentExElement.Element(Document.w16cex + "extLst");

      if (extLstElement.Element(Document.w16 + "ext") == null)
      {
        extLstElement.Add(
          new XElement(Document.w16 + "ext",
            new XAttribute(Document.w16 + "uri", "{CE6994B0-6A32-4C9F-8C6B-6E91EDA988CE}")
          )
        );
      }

      XElement extElement = extLstElement.Element(Document.w16 + "ext");

      // Declares the cr prefix on the new reactions element so its children serialize with that
      // prefix.
      if (extElement.Element(Document.cr + "reactions") == null)
      {
        extElement.Add(
          new XElement(Document.cr + "reactions",
            new XAttribute(XNamespace.Xmlns + "cr", Document.cr)
          )
        );
      }

      var reactionsElement = extElement.Element(Document.cr + "reactions");

      foreach (var reaction in comment.Reactions)
      {
        // Reactions are grouped by type: two type-1 reactions from different users end up as one
        // reaction element with two reactionInfo children. ReactionType is matched through its
        // decimal string, the form the attribute is written in.
        var reactionElement = reactionsElement.Elements(Document.cr + "reaction").FirstOrDefault(a => a.Attribute("reactionType").Value == reaction.ReactionType.ToString());
        if (reactionElement == null)
        {
          reactionElement = new XElement(Document.cr + "reaction", new XAttribute("reactionType", reaction.ReactionType));
          reactionsElement.Add(reactionElement);
        }
        reactionElement.Add(
         new XElement(Document.cr + "reactionInfo",
          new XAttribute("dateUtc", reaction.DateUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")),
             new XElement(Document.cr + "user",
            new XAttribute("userId", reaction.Person.UserId),
            new XAttribute("userProvider", reaction.Person.ProviderId),
            new XAttribute("userName", reaction.Person.Author)
             )
          )
        );
      }
    }

    internal void AddCommentElement(Comment comment)
    {
      var commentExElement = this.Xml?.Elements(Document.w16cex + "commentExtensible").FirstOrDefault(e => e.Attribute(Document.w16cex + "durableId")?.Value.ToString() == comment.DurableId);
      if (commentExElement is null) 
      {
        // The date is formatted as stored; the custom pattern does not convert it to UTC.
        XElement commentElement = new XElement(Document.w16cex + "commentExtensible", 
          new XAttribute(Document.w16cex + "durableId", comment.DurableId), 
          new XAttribute(Document.w16cex + "dateUtc", comment.Date.ToString("yyyy-MM-ddTHH:mm:ssZ"))
          );

        // Unlike the append path, each reaction gets its own reaction element here, so two
        // reactions of the same type become two reaction elements.
        if (comment.Reactions.Count > 0)
        {
          commentElement.Add(
            new XElement(Document.w16cex + "extLst", 
              new XElement(Document.w16 + "ext", 
                new XAttribute(Document.w16 + "uri", "{CE6994B0-6A32-4C9F-8C6B-6E91EDA988CE}"), 
                new XElement(Document.cr + "reactions", 
                  comment.Reactions.Select(r => 
                    new XElement(Document.cr + "reaction", 
                      new XAttribute("reactionType", r.ReactionType),
                      new XElement(Document.cr + "reactionInfo", 
                        new XAttribute("dateUtc", r.DateUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                        new XElement(Document.cr + "user",
                                        new XAttribute("userId", r.Person.UserId),
                                        new XAttribute("userProvider", r.Person.ProviderId),
                                        new XAttribute("userName", r.Person.Author)
                        )
                      )
                    )
                  )
                ))));
        }

        this.Xml.Add(commentElement);
      }
    }

    internal void Save()
    {
      using (StreamWriter streamWriter = new StreamWriter(this.PackagePart.GetStream(FileMode.Create, FileAccess.Write)))
        this.Xml.Save(streamWriter, SaveOptions.None);
    }
  }
}
