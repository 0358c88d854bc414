/*
 * Placeholder scopes; Both is a plain value of 2, not a flag combination.
 */
namespace Xceed.Document.NET
{
	public enum PlaceholderScope
	{
		BlockLevel,
		Inline,
		Both
	}
}
