/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace Xceed.Reporting.Paper
{
  internal class Trace
  {
    public Trace()
    {
    }
  }
}
