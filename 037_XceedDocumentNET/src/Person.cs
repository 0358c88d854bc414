/*
 * Describes a comment author. The public constructor defaults a blank author to the current domain
 * and user name, validates it, and builds UserId as S::email::id from the email (a new GUID when
 * absent) and a new GUID Id. The internal constructor leaves every field for the caller.
 */
using System;
using System.Linq;

namespace Xceed.Document.NET
{
  public class Person
  {
    internal string Id;

    public string Author { get; internal set; }

    public string Email { get; internal set; }

    public string UserId { get; internal set; }

    public string ProviderId { get; internal set; } = "AD";

    internal Person()
    {
      Licenser.VerifyLicense();
    }

    public Person(string author, string email = null)
    {
      Licenser.VerifyLicense();
      if (string.IsNullOrWhiteSpace(author))
      {
        author = Environment.UserDomainName + "\\" + Environment.UserName; //Author style is "Domain\UserName".
      }
      // Validation checks a trimmed copy, while Author keeps the string as passed.
      ValidateAuthor(author);

      this.Author = author;

      this.Email = string.IsNullOrEmpty(email) ? Guid.NewGuid().ToString() : email;
      this.Id = Guid.NewGuid().ToString();

      this.UserId = "S::" + this.Email + "::" + this.Id; //S::email::guid
    }

    private void ValidateAuthor(string author)
    {
      // Remove whitespace
      author = author.Trim();

      // Check length
      if (author.Length > 255)
      {
        throw new ArgumentException("Author name cannot exceed 255 characters.");
      }

      // Control characters
      if (author.Any(c => Char.IsControl(c) && c != '\t' && c != '\n' && c != '\r'))
      {
        throw new ArgumentException("Author name cannot contain control characters.");
      }

      // Must have a letter
      if (!author.Any(char.IsLetter))
      {
        throw new ArgumentException("Author name must contain at least one letter.");
      }
    }
  }
}
