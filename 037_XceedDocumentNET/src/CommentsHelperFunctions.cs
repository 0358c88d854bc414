/*
 * Generates random ids for comments. CommentsIds records each comment's paraId with its durableId
 * in the w16cid commentId list, adding one entry per paraId (none when Xml is null), and Save
 * writes that XML back over the package part.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace Xceed.Document.NET
{
  internal class CommentsHelperFunctions
  {
    internal static string GenerateValidHexParaOrDurableId()
    {
      byte[] value = new byte[4];
      uint decimalValue;
      using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
      {
        // Redraws four random bytes until their unsigned value lies in 1..0x7FFFFFFF, which
        // rejects zero and any value with the top bit set, roughly half of all draws.
        do
        {
          rng.GetBytes(value);
          decimalValue = BitConverter.ToUInt32(value, 0); //Convert 4 bytes into an unsigned integer
        } while (decimalValue < 1 || decimalValue > 0x7FFFFFFF); //Keep value between 1 and 0x7FFFFFFF.
      }

      // Pads to eight uppercase hex digits, e.g. 0x1A becomes 0000001A; the first digit is never
      // above 7.
      return decimalValue.ToString("X8"); //X8 is 8-digit hex
    }
  }

  internal class CommentsIds : Container
  {
    internal CommentsIds(Document document)
      : base(document, null)
    {
      Licenser.VerifyLicense();
    }

    internal void AddCommentElement(Comment comment)
    {
      if (!(this.Xml?.Elements(Document.w16cid + "commentId").Any(e => (string)e.Attribute(Document.w16cid + "paraId") == comment.ParaId) ?? true))
      {
        this.Xml.Add(new XElement(Document.w16cid + "commentId", 
          new XAttribute(Document.w16cid + "paraId", comment.ParaId), 
          new XAttribute(Document.w16cid + "durableId", comment.DurableId)));
      }
    }

    internal void Save()
    {
      using (TextWriter textWriter = new StreamWriter(this.PackagePart.GetStream(FileMode.Create, FileAccess.Write)))
        this.Xml.Save(textWriter, SaveOptions.None);
    }
  }
}
