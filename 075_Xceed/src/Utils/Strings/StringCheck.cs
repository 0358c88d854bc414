namespace Xceed.Utils.Strings
{
  internal static class StringCheck
  {
    /// <summary>
    /// An empty string in place of null.
    /// </summary>
    public static string ReplaceNull( string value )
    {
      return ( value == null ) ? string.Empty : value;
    }
  }
}
