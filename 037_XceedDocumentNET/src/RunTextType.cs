/*
 * Two run text kinds: Text is 0 and DelText is 1.
 */
namespace Xceed.Document.NET
{
	public enum RunTextType
    {
        Text,
        DelText
    }
}
