/*
 * Declares a public class with no members, fields or behavior.
 */
namespace Xceed.Wpf.Toolkit
{
    public class BugFixBranchMarker
    {
    }
}
