namespace Xceed.Document.NET
{
	/// <summary>
	/// Members carry no explicit values, so reordering them changes the underlying integers.
	/// </summary>
	public enum TextDecorationLine
	{
		underline,// Underline text
		lineThrough, // Draw a line through the text
		overline // Draw a line above text
	}
}
