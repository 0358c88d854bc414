namespace Xceed.Samples.SnippetExplorer
{
  /// <summary>
  /// The fields of a CodeTreeNode that CodeTreeNode.Search visits, in this order.
  /// </summary>
  public enum SearchField
  {
    Label,
    Description,
    CSharpCode,
    VisualBasicCode
  }
}
