/*
 * Script options; none is last, so default(Script) is superscript.
 */
namespace Xceed.Document.NET
{
    public enum Script
    {
        superscript,
        subscript,
        none
    }
}
