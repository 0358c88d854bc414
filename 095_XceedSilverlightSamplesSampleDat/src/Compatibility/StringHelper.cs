namespace Xceed.Silverlight.Compatibility
{
  /// <summary>
  /// String helpers shared by the Silverlight and WPF builds of the samples.
  /// </summary>
  internal static class StringHelper
  {
    public static bool IsNullOrWhiteSpace( string value )
    {
      return string.IsNullOrWhiteSpace( value );
    }
  }
}
