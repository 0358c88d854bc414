/*
 * Says whether Unicode is used always or only for non-ASCII text.
 */
namespace Xceed.Zip
{
  public enum UnicodeUsagePolicy
  {
    Always,
    NonASCIIOnly,
  }
}
