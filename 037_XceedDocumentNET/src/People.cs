/*
 * Keeps the w15 person list of comment authors, each entry holding an author and a presenceInfo
 * element with providerId and userId. A Person list is read lazily from the XML on first use and
 * then kept in step with it. AddPerson appends to both unless the UserId is already known, and
 * DeletePerson removes matching entries from both.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Xceed.Document.NET
{
  internal class People : Container
  {
    internal People(Document document)
      : base(document, null)
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Stays null until InitializePersonList runs; once built, it is never rebuilt from the XML.
    /// </summary>
    internal List<Person> m_personList;

    internal bool AddPerson(Person person)
    {
      InitializePersonList();

      // Won't add person to xml because person already exists
      if (m_personList.Any(p => p.UserId == person.UserId))
      {
        return false;
      }

      m_personList.Add(person);

      // Returns true only after both the list and the XML have gained the new entry.
      this.Xml.Add(new XElement(Document.w15 + "person", new object[2]
        {
              new XAttribute(Document.w15 + "author", person.Author),
              new XElement(Document.w15 + "presenceInfo", new object[2]
              {
                      new XAttribute(Document.w15 + "providerId", person.ProviderId),
                      new XAttribute(Document.w15 + "userId", person.UserId)
              })
        }));

      return true;
    }

    internal void DeletePerson(Person person)
    {
      InitializePersonList();

      if (!m_personList.Any(p => p.UserId == person.UserId))
      {
        return;
      }

      m_personList.RemoveAll(p => p.UserId == person.UserId);

      // Every person element whose userId matches is removed, duplicates included; elements
      // lacking presenceInfo or userId are kept.
      this.Xml.Elements(Document.w15 + "person")?
          .Where(p => p.Element(Document.w15 + "presenceInfo")?.Attribute(Document.w15 + "userId")?.Value == person.UserId)?
          .Remove();
    }

    internal void Save()
    {
      using (TextWriter textWriter = new StreamWriter(this.PackagePart.GetStream(FileMode.Create, FileAccess.Write)))
        this.Xml.Save(textWriter, SaveOptions.None);
    }

    private void InitializePersonList()
    {
      if (m_personList is null)
      {
        m_personList = new List<Person>();

        // A null Xml leaves the list empty instead of throwing.
        foreach (var personElement in Xml?.Elements(Document.w15 + "person") ?? Enumerable.Empty<XElement>())
        {
          Person p = new Person();
          p.Author = personElement.Attribute(Document.w15+"author")?.Value;
          p.UserId = personElement.Element(Document.w15 + "presenceInfo")?.Attribute(Document.w15 + "userId")?.Value;

          // Expects the "S::email::id" form. Empty pieces are dropped, giving [S, email, id], so
          // Email is index 1 and Id is index 2. A person element without a userId leaves UserId
          // null, and Email and Id are then left unset.
          var splitWords = p.UserId?.Split(':')?.Where(word => !string.IsNullOrEmpty(word))?.ToList();
          if (splitWords != null)
          {
            p.Email = splitWords.ElementAtOrDefault(1);
            p.Id = splitWords.ElementAtOrDefault(2);
          }

          m_personList.Add(p);
        }
      }
    }
  }
}
