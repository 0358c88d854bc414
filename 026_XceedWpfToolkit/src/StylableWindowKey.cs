/*
 * Declares a public class with no members, so it carries no state or behavior.
 */
namespace Xceed.Wpf.Toolkit
{
    public class StylableWindowKey
    {
    }
}
