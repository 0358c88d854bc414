/*
 * Records one user's reaction of a numbered type on a comment, with its UTC time.
 */
using System;

namespace Xceed.Document.NET
{
  public class Reaction
  {
    public int ReactionType { get; internal set; }

    public DateTime DateUtc { get; internal set; }

    public Person Person { get; internal set; }

    internal Comment Parent { get; set; }

    public static Person Default()
    {
      return new Person(Environment.UserDomainName+"\\"+Environment.UserName, null);
    }

    /// <summary>
    /// Parent must be set; the reaction leaves the comment's list first, and XML removal follows
    /// only when GetCommentsExtensible returns a container.
    /// </summary>
    public void Delete()
    {
      this.Parent.m_reactions.Remove(this);

      var commentsExtensible = Parent.Document.GetCommentsExtensible();
      if (commentsExtensible != null)
        commentsExtensible.RemoveReactionToComment(Parent,this);
    }

  }
}
