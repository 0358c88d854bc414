/*
 * Represents one comment as a w:comment element and keeps it in step with the document's other
 * comment-related parts: extended, ids, extensible and people. A comment is built in one of two
 * ways. When loaded from existing XML, it looks up its durable id, resolved flag, parent link,
 * author email and reactions by matching ParaId or DurableId. When new, it builds fresh markup
 * from text, author and date. The Person, Text and Date setters edit the element when it exists
 * and otherwise hand the whole comment to the document to write. Replies, reactions, paragraph
 * range markers and deletion all rely on the Id, ParaId and DurableId keys staying stable after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using System.Xml.Linq;

namespace Xceed.Document.NET;

/// <summary>
/// Each value is kept twice, once in a field and once in Xml, so the setters update both to keep
/// reads and the saved markup in agreement.
/// </summary>
public class Comment : Container
{
    private Person m_person;

    private string m_text;

    private DateTime m_date;

    /// <summary>
    /// Loaded from the w15:done flag; the Resolved setter compares against it so that Resolve or
    /// Unresolve runs only on a real change.
    /// </summary>
    private bool m_resolved;

    /// <summary>
    /// Key into the extensible part; on load it comes from the comments-ids entry whose paraId
    /// equals ParaId, and stays null when that part or match is absent.
    /// </summary>
    internal string DurableId
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        set;
    }

    /// <summary>
    /// The w14:paraId of the comment's first w:p; it is the key for the commentEx and commentId
    /// entries and the value replies store as their parent.
    /// </summary>
    internal string ParaId
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        private set;
    }

    internal string Rsid
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        private set;
    } = null;

    /// <summary>
    /// Holds only replies added through AddReply on this instance; loading does not fill it.
    /// </summary>
    internal List<Comment> Replies
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        private set;
    } = new List<Comment>();

    /// <summary>
    /// Filled from the extensible part on load and by React; Reactions hands out a copy of it.
    /// </summary>
    internal List<Reaction> m_reactions
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        private set;
    } = new List<Reaction>();

    /// <summary>
    /// Anchor paragraph; AddReply throws when it is null, because reply markers are inserted into
    /// it.
    /// </summary>
    internal Paragraph ParentParagraph
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        set;
    }

    internal Paragraph EndingParagraph
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        set;
    } = null;

    /// <summary>
    /// paraId of the parent comment when this comment is a reply, read from w15:paraIdParent on
    /// load or set by AddReply.
    /// </summary>
    internal string ParentParaId
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        set;
    } = null;

    public bool Resolved
    {
        get
        {
            return m_resolved;
        }
        set
        {
            // Setting the current value again does nothing, so the extended part is written only
            // on a real change.
            if (value != m_resolved)
            {
                m_resolved = value;
                if (m_resolved)
                {
                    Resolve();
                }
                else
                {
                    Unresolve();
                }
            }
        }
    }

    public int Id
    {
        [CompilerGenerated]
        get;
        [CompilerGenerated]
        internal set;
    }

    public Person Person
    {
        get
        {
            return m_person;
        }
        set
        {
            // With no element yet, the new person is stored and the document writes the whole
            // comment instead of patching attributes.
            XElement xml = Xml;
            if (xml == null)
            {
                m_person = value;
                base.Document.WriteComment(this);
                return;
            }
            XAttribute authorAttribute = xml.Attribute(Document.w + "author");
            // A null person or empty author removes the old person from the people part and strips
            // both author and initials from the element.
            if (value == null || string.IsNullOrEmpty(value.Author))
            {
                base.Document.GetPeople().DeletePerson(m_person);
                XAttribute initialsAttribute = Xml.Attribute(Document.w + "initials");
                initialsAttribute?.Remove();
                authorAttribute?.Remove();
            }
            else
            {
                // Initials are derived only when the author attribute is being created; replacing
                // an existing author leaves the initials attribute as it was.
                if (authorAttribute == null)
                {
                    xml.Add(new XAttribute(Document.w + "author", value.Author));
                    xml.Add(new XAttribute(Document.w + "initials", GetInitials(value.Author)));
                }
                else
                {
                    authorAttribute.Value = value.Author;
                }

                base.Document.GetPeople().AddPerson(value);
            }

            m_person = value;
        }
    }

    public string Text
    {
        get
        {
            return m_text;
        }
        set
        {
            m_text = value;
            XElement xml = Xml;
            if (xml == null)
            {
                base.Document.WriteComment(this);
                return;
            }

            // Only the first w:t is rewritten; when there is none, a new run is appended to the
            // first w:p, and with no w:p the XML is left unchanged while m_text still holds the
            // new value.
            XElement textElement = xml.Descendants(Document.w + "t")?.FirstOrDefault();
            if (textElement == null)
            {
                xml.Element(Document.w + "p")?.Add(new XElement(Document.w + "r", new XElement(Document.w + "t", value)));
            }
            else
            {
                textElement.Value = value;
            }
        }
    }

    public DateTime Date
    {
        get
        {
            return m_date;
        }
        set
        {
            m_date = value;
            XElement xml = Xml;
            if (xml == null)
            {
                base.Document.WriteComment(this);
                return;
            }

            if (xml.Attribute(Document.w + "date") != null)
            {
                // m_date is formatted as it stands, with Z written as a literal suffix and no
                // time-zone conversion done here.
                xml.SetAttributeValue(Document.w + "date", m_date.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            }
            else
            {
                xml.Add(new XAttribute(Document.w + "date", m_date.ToString("yyyy-MM-ddTHH:mm:ssZ")));
            }

            // Besides w:date, the dateUtc of the commentExtensible entry matching DurableId is
            // updated or added; without that part or entry only w:date changes.
            CommentsExtensible commentsExtensible = base.Document.GetCommentsExtensible();
            if (commentsExtensible == null)
            {
                return;
            }

            XElement extensibleXml = commentsExtensible.Xml;
            if (extensibleXml != null)
            {
                XElement commentExtensible = extensibleXml.Elements(Document.w16cex + "commentExtensible")?.FirstOrDefault((XElement c) => c.Attribute(Document.w16cex + "durableId")?.Value == DurableId);
                if (commentExtensible != null)
                {
                    XAttribute dateUtcAttribute = commentExtensible.Attribute(Document.w16cex + "dateUtc");
                    if (dateUtcAttribute != null)
                    {
                        dateUtcAttribute.SetValue(m_date.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                        return;
                    }

                    commentExtensible.Add(new XAttribute(Document.w16cex + "dateUtc", m_date.ToString("yyyy-MM-ddTHH:mm:ssZ")));
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy, so adding to or removing from the result does not change the comment; use
    /// Like or React instead.
    /// </summary>
    public List<Reaction> Reactions => m_reactions.ToList();

    internal Comment(Document document, Paragraph paragraph, XElement xml)
        : base(document, xml)
    {
        Licenser.VerifyLicense();
        // All three arguments are required; the checks rely on the base constructor having already
        // received them.
        if (document == null || paragraph == null || xml == null)
        {
            throw new ArgumentNullException("document or paragraph or xml cannot be null.");
        }

        // When w:id is missing or not numeric, Id keeps its default of 0.
        XAttribute idAttribute = xml?.Attribute(Document.w + "id");
        if (idAttribute != null && int.TryParse(idAttribute.Value, out var id))
        {
            Id = id;
        }

        base.Xml = xml;
        // ParaId and Rsid both come from the first w:p; they are null when that paragraph or
        // attribute is absent.
        ParaId = xml.Element(Document.w + "p")?.Attribute(Document.w14 + "paraId")?.Value;
        ParentParagraph = paragraph;
        Rsid = xml.Element(Document.w + "p")?.Attribute(Document.w + "rsidR")?.Value;
        if (base.Document.GetCommentsIds() != null && base.Document.GetCommentsIds().Xml != null)
        {
            DurableId = base.Document.GetCommentsIds()?.Xml?.Elements()?.FirstOrDefault((XElement c) => c.Attribute(Document.w16cid + "paraId")?.Value == ParaId)?.Attribute(Document.w16cid + "durableId")?.Value;
        }

        // The author string is the key into the people part; a person entry matches only when its
        // w15:author is exactly equal.
        string author = xml.Attribute(Document.w + "author")?.Value;
        string email = null;
        if (base.Document.GetPeople() != null)
        {
            string personUserId = base.Document.GetPeople().Xml?.Elements(Document.w15 + "person")?.FirstOrDefault((XElement p) => p.Attribute(Document.w15 + "author")?.Value == author)?.Element(Document.w15 + "presenceInfo")?.Attribute(Document.w15 + "userId")?.Value;
            // The userId is split on ':' with empty pieces dropped, and the second piece is the
            // email. For example, "x::y:z" gives [x, y, z], so the email is y; a userId with a
            // single piece leaves the email null.
            string[] personUserIdParts = ((personUserId != null) ? personUserId.Split(new char[1] { ':' })?.Where((string v) => v.Length > 0).ToArray() : null);
            if (personUserIdParts != null && personUserIdParts.Length > 1)
            {
                email = personUserIdParts[1];
            }
        }

        if (base.Document.GetCommentsExtended() != null)
        {
            // The commentEx entry is matched by ParaId; done equal to "1" marks the comment
            // resolved, and any other value or a missing attribute marks it unresolved.
            XElement commentEx = base.Document.GetCommentsExtended()?.Xml?.Elements(Document.w15 + "commentEx")?.FirstOrDefault((XElement c) => c.Attribute(Document.w15 + "paraId").Value == ParaId);
            if (commentEx != null)
            {
                m_resolved = commentEx.Attribute(Document.w15 + "done")?.Value == "1";
                ParentParaId = commentEx.Attribute(Document.w15 + "paraIdParent")?.Value;
            }
        }

        if (base.Document.GetCommentsExtensible() != null)
        {
            XElement commentExtensible = base.Document.GetCommentsExtensible().Xml.Elements(Document.w16cex + "commentExtensible").FirstOrDefault((XElement c) => c.Attribute(Document.w16cex + "durableId")?.Value == DurableId);
            if (commentExtensible != null)
            {
                // Each reaction element supplies a type, and each of its reactionInfo children
                // becomes one Reaction. So a reaction with two reactionInfo entries adds two
                // Reactions of the same type.
                foreach (XElement reactionElement in commentExtensible.Descendants(Document.cr + "reaction"))
                {
                    IEnumerable<XElement> reactionInfos = reactionElement.Elements(Document.cr + "reactionInfo");
                    if (!int.TryParse(reactionElement.Attribute("reactionType")?.Value, out var reactionType))
                    {
                        // A missing or non-numeric reactionType falls back to 1, the same type
                        // Like uses.
                        reactionType = 1;
                    }

                    foreach (XElement reactionInfo in reactionInfos)
                    {
                        string userId = reactionInfo.Element(Document.cr + "user")?.Attribute("userId")?.Value;
                        // The user id is split like the author's: the second piece becomes Email
                        // and the third becomes Id. For "a:b:c" that gives Email b and Id c.
                        string[] userIdParts = ((userId != null) ? userId.Split(new char[1] { ':' })?.Where((string s) => s.Length > 0).ToArray() : null);
                        if (!DateTime.TryParse(reactionInfo.Attribute("dateUtc")?.Value, out var dateUtc))
                        {
                            // An unparsable or absent dateUtc is replaced by the load time.
                            dateUtc = DateTime.UtcNow;
                        }

                        Reaction reaction = new Reaction
                        {
                            Parent = this,
                            ReactionType = reactionType,
                            DateUtc = dateUtc,
                            Person = new Person
                            {
                                Author = reactionInfo.Element(Document.cr + "user")?.Attribute("userName")?.Value,
                                Email = ((userIdParts != null && userIdParts.Length > 1) ? userIdParts[1] : null),
                                Id = ((userIdParts != null && userIdParts.Length > 2) ? userIdParts[2] : null),
                                UserId = userId,
                                ProviderId = reactionInfo.Element(Document.cr + "user")?.Attribute("userProvider")?.Value
                            }
                        };
                        m_reactions.Add(reaction);
                    }
                }
            }
        }

        // The person is built from the element's author and the email found above; it is not added
        // to the people part here.
        m_person = new Person(author, email);
        // Only the first w:t is read, so text split across several runs loads as its first piece;
        // the text is an empty string when there is no w:t.
        m_text = xml.Descendants(Document.w + "t")?.FirstOrDefault()?.Value ?? string.Empty;
        // A missing or unparsable date attribute leaves m_date at its default.
        if (DateTime.TryParse(xml.Attribute(Document.w + "date")?.Value, out var date))
        {
            m_date = date;
        }
    }

    internal Comment(Document document, string text, string author, DateTime date)
        : base(document, null)
    {
        Licenser.VerifyLicense();
        // A fresh Id, ParaId and Rsid are drawn before any markup is built, because the string
        // below embeds all three.
        Id = document.GetNextCommentId();
        ParaId = CommentsHelperFunctions.GenerateValidHexParaOrDurableId();
        Rsid = MicrosoftWordRsidGenerator.CreateRsidR().ToString();
        m_date = date;
        XDocument settings = document._settings;
        // The new Rsid is registered under w:rsids in settings, creating that list when absent;
        // the Any check keeps a value from being listed twice.
        if (settings != null)
        {
            XElement rsids = settings.Root.Element(XName.Get("rsids", Document.w.NamespaceName));
            if (rsids == null)
            {
                rsids = new XElement(new XElement(XName.Get("rsids", Document.w.NamespaceName)));
                settings.Root.Add(rsids);
            }

            if (!rsids.Elements(XName.Get("rsid", Document.w.NamespaceName)).Any((XElement e) => (string)e.Attribute(XName.Get("val", Document.w.NamespaceName)) == Rsid))
            {
                rsids.Add(new XElement(XName.Get("rsid", Document.w.NamespaceName), new XAttribute(XName.Get("val", Document.w.NamespaceName), Rsid)));
            }
        }

        m_person = new Person(author, null);
        m_text = text;
        // Author, initials and text pass through SecurityElement.Escape, so characters such as < &
        // or quotes still parse as XML. Date reads m_date, which must be assigned before this
        // line.
        base.Xml = XElement.Parse("<w:comment w:id=\"" + Id + "\" w:author=\"" + SecurityElement.Escape(m_person.Author) + "\" w:date=\"" + Date.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\" w:initials=\"" + SecurityElement.Escape(GetInitials(m_person.Author)) + "\" \r\n                                             xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" \r\n                                             xmlns:w14=\"http://schemas.microsoft.com/office/word/2010/wordml\">\r\n                                    <w:p w14:paraId=\"" + ParaId + "\" w14:textId=\"77777777\" w:rsidR=\"" + Rsid + "\" w:rsidRDefault=\"" + MicrosoftWordRsidGenerator.CreateRsidR().ToString() + "\" w:rsidP=\"" + Rsid + "\">\r\n                                      <w:pPr>\r\n                                        <w:pStyle w:val=\"CommentText\"/>\r\n                                      </w:pPr>\r\n                                      <w:r>\r\n                                        <w:rPr>\r\n                                          <w:rStyle w:val=\"CommentReference\"/>\r\n                                        </w:rPr>\r\n                                        <w:annotationRef/>\r\n                                      </w:r>\r\n                                      <w:r>\r\n                                        <w:t>" + SecurityElement.Escape(m_text) + "</w:t>\r\n                                      </w:r>\r\n                                    </w:p>\r\n                                  </w:comment>");
    }

    /// <summary>
    /// Validates the input, lets the document create the reply with this comment's ParaId as the
    /// parent key, then places its markers in ParentParagraph and registers it in the ids,
    /// extensible and people parts.
    /// </summary>
    public Comment AddReply(string text, string author, DateTime date)
    {
        if (string.IsNullOrEmpty(text))
        {
            throw new ArgumentNullException("text", "Comment text cannot be null or empty.");
        }

        if (string.IsNullOrEmpty(author))
        {
            throw new ArgumentNullException("author", "Comment author cannot be null or empty.");
        }

        if (ParentParagraph == null)
        {
            throw new InvalidOperationException("Cannot insert a reply because the parent comment is not attached to a paragraph or has not been inserted yet.");
        }

        Comment comment = base.Document.AddComment(text, author, date, ParaId);
        AddReplyCommentToContainerParagraph(ParentParagraph, comment);
        base.Document?.GetCommentsIds()?.AddCommentElement(comment);
        base.Document?.GetCommentsExtensible()?.AddCommentElement(comment);
        base.Document?.GetPeople()?.AddPerson(comment.m_person);
        Replies.Add(comment);
        return comment;
    }

    /// <summary>
    /// For a reply built elsewhere, ParentParaId is set before insertion.
    /// UpdateReplyCommentReferences then writes paraIdParent into the reply's commentEx entry when
    /// one exists.
    /// </summary>
    public Comment AddReply(Comment replyComment)
    {
        if (replyComment == null)
        {
            throw new ArgumentNullException("replyComment");
        }

        if (string.IsNullOrEmpty(replyComment.Text))
        {
            throw new ArgumentNullException("Text", "Comment text cannot be null or empty.");
        }

        if (replyComment == null)
        {
            throw new ArgumentNullException("replyComment");
        }

        if (replyComment.Person == null)
        {
            throw new ArgumentNullException("Person");
        }

        if (string.IsNullOrEmpty(replyComment.Person.Author))
        {
            throw new ArgumentNullException("Author", "Comment author cannot be null or empty.");
        }

        if (ParentParagraph == null)
        {
            throw new InvalidOperationException("Cannot insert a reply because the parent comment is not attached to a paragraph or has not been inserted yet.");
        }

        replyComment.ParentParaId = ParaId;
        AddReplyCommentToContainerParagraph(ParentParagraph, replyComment);
        UpdateReplyCommentReferences(this, replyComment);
        base.Document?.GetCommentsIds()?.AddCommentElement(replyComment);
        base.Document?.GetCommentsExtensible()?.AddCommentElement(replyComment);
        base.Document?.GetPeople()?.AddPerson(replyComment.m_person);
        Replies.Add(replyComment);
        return replyComment;
    }

    public void Like(string author = null)
    {
        // A null author is accepted here and becomes a Person with no email.
        Like(new Person(author, null));
    }

    public void Like(Person person)
    {
        // A like is reaction type 1 stamped with the current UTC time; React may throw if the same
        // user already reacted.
        React(new Reaction
        {
            Parent = this,
            ReactionType = 1,
            DateUtc = DateTime.UtcNow,
            Person = person
        });
    }

    public void RemoveAllReactions()
    {
        // A snapshot is iterated, so the loop stays valid even if Delete alters m_reactions; the
        // list is then cleared.
        foreach (Reaction item in m_reactions.ToList())
        {
            item.Delete();
        }

        m_reactions.Clear();
    }

    /// <summary>
    /// Entries are removed from each part by that part's own key: comments by Id, extended and ids
    /// by ParaId, extensible by DurableId, and paragraph markers by Id.
    /// </summary>
    public void Delete()
    {
        Comments commentsInternal = base.Document.GetCommentsInternal();
        if (commentsInternal != null)
        {
            commentsInternal.Xml.Elements(Document.w + "comment").Where((XElement e) => e.Attribute(Document.w + "id")?.Value == Id.ToString())
                .Remove();
        }

        CommentsExtended commentsExtended = base.Document.GetCommentsExtended();
        if (commentsExtended != null)
        {
            commentsExtended.Xml.Elements(Document.w15 + "commentEx").Where((XElement e) => e.Attribute(Document.w15 + "paraId")?.Value == ParaId)
                .Remove();
        }

        CommentsIds commentsIds = base.Document.GetCommentsIds();
        if (commentsIds != null)
        {
            commentsIds.Xml.Elements(Document.w16cid + "commentId").Where((XElement e) => e.Attribute(Document.w16cid + "paraId")?.Value == ParaId)
                .Remove();
        }

        CommentsExtensible commentsExtensible = base.Document.GetCommentsExtensible();
        if (commentsExtensible != null)
        {
            commentsExtensible.Xml.Elements(Document.w16cex + "commentExtensible").Where((XElement e) => e.Attribute(Document.w16cex + "durableId")?.Value == DurableId)
                .Remove();
        }

        List<Comment> comments = base.Document.Comments;
        // The people entry is removed only when no comment in Document.Comments has the same
        // author, so authors of other comments keep their entry.
        if (comments.FirstOrDefault((Comment c) => c.Person.Author == Person.Author) == null)
        {
            base.Document.GetPeople().Xml.Elements(Document.w15 + "person").Where((XElement e) => e.Attribute(Document.w15 + "author").Value == Person.Author)
                .Remove();
        }

        foreach (Paragraph paragraph in base.Document.Paragraphs)
        {
            if (paragraph.Comments.Where((Comment c) => c.ParaId == ParaId) != null)
            {
                // Range start and end markers are direct children of the paragraph, so Elements
                // finds them. The reference sits inside a run, so Descendants is used and its
                // whole parent run is removed.
                paragraph.Xml.Elements(Document.w + "commentRangeStart").Where((XElement e) => e.Attribute(Document.w + "id")?.Value == Id.ToString())
                    .Remove();
                paragraph.Xml.Elements(Document.w + "commentRangeEnd").Where((XElement e) => e.Attribute(Document.w + "id")?.Value == Id.ToString())
                    .Remove();
                paragraph.Xml.Descendants(Document.w + "commentReference").Where((XElement e) => e.Attribute(Document.w + "id")?.Value == Id.ToString())
                    .Select((XElement r) => r.Parent)
                    .Remove();
            }
        }

        // Once the document lists no comments, the comment parts themselves are deleted through
        // DeleteCommentPackages.
        if (comments.Count == 0)
        {
            base.Document.DeleteCommentPackages();
        }
    }

    public void SetCommentEndTo(Paragraph endParagraph)
    {
        if (endParagraph == null)
        {
            throw new ArgumentNullException("Insert comment To end paragrah received null value ");
        }

        EndingParagraph = endParagraph;
        endParagraph.Comments.Add(this);
        // The range end goes after the paragraph element, as its sibling, while the reference run
        // is appended inside the paragraph. The paragraph's Comments list also gains this comment.
        endParagraph.Xml.AddAfterSelf(new XElement(XName.Get("commentRangeEnd", Document.w.NamespaceName), new XAttribute(XName.Get("id", Document.w.NamespaceName), Id)));
        endParagraph.Xml.Add(new XElement(XName.Get("r", Document.w.NamespaceName), new XAttribute(Document.w + "rsidR", Rsid), new XElement(XName.Get("rPr", Document.w.NamespaceName), new XElement(XName.Get("rStyle", Document.w.NamespaceName), new XAttribute(Document.w + "val", "CommentReference"))), new XElement(XName.Get("commentReference", Document.w.NamespaceName), new XAttribute(XName.Get("id", Document.w.NamespaceName), Id))));
    }

    public void SetCommentEndTo(Paragraph endParagraph, int index)
    {
        if (endParagraph == null)
        {
            throw new ArgumentNullException("Insert comment To end paragrah received null value ");
        }

        EndingParagraph = endParagraph;
        // SplitRuns receives the character index and this callback; the callback puts the range
        // end and a reference run just before the run it is given.
        Action<XElement> splitRun = delegate(XElement run)
        {
            run.AddBeforeSelf(new XElement(Document.w + "commentRangeEnd", new XAttribute(Document.w + "id", Id)), CreateCommentReferenceRun());
        };
        endParagraph.SplitRuns(index, 3, splitRun, null);
    }

    public void Resolve()
    {
        // Writes done = 1 through the extended part; calling this directly does not change
        // m_resolved, which only the Resolved setter and the loading constructor set.
        base.Document.GetCommentsExtended().Resolve(this, 1);
    }

    public void Unresolve()
    {
        base.Document.GetCommentsExtended().Resolve(this, 0);
    }

    internal void AddRsid(XElement commentXml, string rsid = null)
    {
        // Acts only when the element has no rsidR. If Rsid is empty, a new one is generated and
        // used in place of the rsid argument; otherwise the argument is written to rsidR,
        // rsidRDefault and rsidP.
        if (commentXml != null && string.IsNullOrEmpty(commentXml.Attribute(Document.w + "rsidR")?.Value))
        {
            if (string.IsNullOrEmpty(Rsid))
            {
                Rsid = MicrosoftWordRsidGenerator.CreateRsidR().ToString();
                rsid = Rsid;
            }

            commentXml.Add(new XAttribute(Document.w + "rsidR", rsid));
            commentXml.Add(new XAttribute(Document.w + "rsidRDefault", rsid));
            commentXml.Add(new XAttribute(Document.w + "rsidP", rsid));
        }
    }

    internal XElement CreateCommentReferenceRun()
    {
        // Builds the same styled reference run as SetCommentEndTo, but without an rsidR attribute.
        return new XElement(Document.w + "r", new XElement(Document.w + "rPr", new XElement(Document.w + "rStyle", new XAttribute(Document.w + "val", "CommentReference"))), new XElement(Document.w + "commentReference", new XAttribute(Document.w + "id", Id)));
    }

    private string GetInitials(string author)
    {
        // Splits on backslash, space and dot with empties dropped, then uppercases each word's
        // first character and keeps at most three. For example, "x y.z" gives XYZ, "a.b.c.d" gives
        // ABCD cut to ABC, and an empty author gives an empty string.
        char[] separator = new char[3] { '\\', ' ', '.' };
        string[] words = author.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        return string.Concat(words.Select((string p) => char.ToUpperInvariant(p[0]))).Substring(0, Math.Min(3, words.Length));
    }

    /// <summary>
    /// Builds a start marker, an end marker and a styled reference run, all carrying the reply's
    /// Id, and places them beside the existing comment markers in the parent paragraph.
    /// </summary>
    private void AddReplyCommentToContainerParagraph(Paragraph parentParagraph, Comment replyComment)
    {
        if (parentParagraph == null || replyComment == null)
        {
            return;
        }

        int id = replyComment.Id;
        XElement rangeStart = new XElement(XName.Get("commentRangeStart", Document.w.NamespaceName), new XAttribute(XName.Get("id", Document.w.NamespaceName), id));
        XElement rangeEnd = new XElement(XName.Get("commentRangeEnd", Document.w.NamespaceName), new XAttribute(XName.Get("id", Document.w.NamespaceName), id));
        XElement reference = new XElement(XName.Get("commentReference", Document.w.NamespaceName), new XAttribute(XName.Get("id", Document.w.NamespaceName), id));
        XElement runProperties = new XElement(XName.Get("rPr", Document.w.NamespaceName));
        runProperties.Add(new XElement(XName.Get("rStyle", Document.w.NamespaceName), new XAttribute(XName.Get("val", Document.w.NamespaceName), "CommentReference")));
        XElement referenceRun = new XElement(XName.Get("r", Document.w.NamespaceName));
        referenceRun.Add(new XAttribute(XName.Get("rsidR", Document.w.NamespaceName), replyComment.Rsid));
        referenceRun.Add(runProperties);
        referenceRun.Add(reference);
        // The start marker goes after the last existing commentRangeStart; when the paragraph has
        // none, the reply gets no start marker.
        XElement lastRangeStart = parentParagraph.Xml.Elements(XName.Get("commentRangeStart", Document.w.NamespaceName))?.LastOrDefault();
        if (lastRangeStart != null)
        {
            lastRangeStart.AddAfterSelf(rangeStart);
        }

        if (parentParagraph.Xml.Elements(XName.Get("commentRangeEnd", Document.w.NamespaceName)).LastOrDefault() != null)
        {
            XElement lastReference = parentParagraph.Xml.Descendants(XName.Get("commentReference", Document.w.NamespaceName))?.LastOrDefault();
            if (lastReference != null)
            {
                XElement parent = lastReference.Parent;
                if (parent != null)
                {
                    // Both AddAfterSelf calls target the same run, so the later one lands closer:
                    // the result is run, rangeEnd, referenceRun. ParentParagraph of the reply is
                    // assigned only in this branch.
                    parent.AddAfterSelf(referenceRun);
                    parent.AddAfterSelf(rangeEnd);
                    replyComment.ParentParagraph = parentParagraph;
                }
            }
            else
            {
                // With a range end but no reference, or with no range end at all, the end marker
                // and reference run are appended at the end of the paragraph.
                parentParagraph.Xml.Add(rangeEnd);
                parentParagraph.Xml.Add(referenceRun);
            }
        }
        else
        {
            parentParagraph.Xml.Add(rangeEnd);
            parentParagraph.Xml.Add(referenceRun);
        }
    }

    private void UpdateReplyCommentReferences(Comment parentComment, Comment replyComment)
    {
        CommentsExtended commentsExtended = base.Document.GetCommentsExtended();
        if (commentsExtended == null || commentsExtended.Xml == null)
        {
            return;
        }

        XElement xml = commentsExtended.Xml;
        // The reply's own commentEx entry is found by its ParaId and pointed at the parent's
        // ParaId; when the part or entry is missing, nothing is written.
        XElement commentEx = xml?.Elements(XName.Get("commentEx", Document.w15.NamespaceName))?.FirstOrDefault((XElement e) => (string)e.Attribute(XName.Get("paraId", Document.w15.NamespaceName)) == replyComment.ParaId);
        if (commentEx != null)
        {
            XAttribute paraIdParent = commentEx.Attribute(XName.Get("paraIdParent", Document.w15.NamespaceName));
            if (paraIdParent == null)
            {
                commentEx.Add(new XAttribute(XName.Get("paraIdParent", Document.w15.NamespaceName), parentComment.ParaId));
            }
            else
            {
                paraIdParent.Value = parentComment.ParaId;
            }
        }
    }

    internal void React(Reaction reaction)
    {
        // Throws when AddPerson returns false and an existing reaction has the same UserId. With
        // no document or people part, the null result is not equal to false, so the reaction is
        // added without the check.
        if (base.Document?.GetPeople()?.AddPerson(reaction.Person) == false && Reactions.Any((Reaction r) => r.Person.UserId == reaction.Person.UserId))
        {
            throw new DuplicateNameException("A Person with the same UserId already reacted to this comment. Only one reaction per comment per person");
        }

        m_reactions?.Add(reaction);
        // After the in-memory add, the extensible part is rewritten from this comment's reactions,
        // so the list must be updated first.
        base.Document?.GetCommentsExtensible()?.AddReactionsToCommentElement(this);
    }
}
