namespace Xceed.Samples.SnippetExplorer
{
  /// <summary>
  /// The language of the code shown in the editor; each CodeTreeNode holds code in both.
  /// </summary>
  public enum Language
  {
    CSharp,
    VisualBasic
  }
}
