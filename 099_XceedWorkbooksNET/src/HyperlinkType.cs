namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The type of <see cref="Link"/> stored in a <see cref="Hyperlink"/>.
  /// </summary>
  public enum HyperlinkType
  {
    Email,
    Internal,
    ExternalFile,
    WebSite
  }
}
