/*
 * Supplies distinct object instances that serve as identity tokens, compared only by reference.
 */
namespace Xceed.UI
{
  internal abstract class StaticPropertyKeys
  {
    /// <summary>
    /// Each new object() is a separate instance, so no two of these keys are ever equal.
    /// </summary>
    public static readonly object UIStyleKey = new object();
    public static readonly object UIStyleChangedEventKey = new object();
    public static readonly object ThemeKey = new object();
    public static readonly object ResourceAssemblyKey = new object();
  }
}
