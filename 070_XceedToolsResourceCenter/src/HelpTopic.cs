namespace Xceed.Tools.ResourceCenter
{
  /// <summary>
  /// Help topics a page can open; each session maps the ones it has to a local topic id and an
  /// online page (ProductSessionData.HelpTopicLocations). An unmapped topic opens nothing.
  /// </summary>
  public enum HelpTopic
  {
    Home,
    Licensing,
    AddingThemes,
    Samples
  }
}
