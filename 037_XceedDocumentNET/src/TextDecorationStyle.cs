namespace Xceed.Document.NET
{
	/// <summary>
	/// Declaration order sets the integer values; none is zero and so the default.
	/// </summary>
	public enum TextDecorationStyle
	{
		none ,// No line
		solid,// A simple, single line
		doubleStyle,// A double line
		dotted,// A dotted line
		dashed,// A dashed line
		wavy // A wavy line
	}
}
