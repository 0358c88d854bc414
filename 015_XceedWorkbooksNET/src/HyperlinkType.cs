/*
 * Declares four hyperlink kinds: Email, Internal, ExternalFile and WebSite.
 */
namespace Xceed.Workbooks.NET
{
  public enum HyperlinkType
  {
    Email,
    Internal,
    ExternalFile,
    WebSite
  }
}
