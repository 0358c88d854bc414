namespace Xceed.Pdf.Layout.Text
{
	/// <summary>
	/// Enumerates the trimming modes for text that overflows its area.
	/// </summary>
	public enum StringTrimming
	{
		None,
		Character,
		Word,
		EllipsisCharacter,
		EllipsisWord,
		EllipsisPath
	}

}
