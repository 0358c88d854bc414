/*
 * Two wrap kinds: None is 0 and Square is 1.
 */
namespace Xceed.Document.NET
{
    public enum TextWrapType
    {
        None, Square
    }
}
