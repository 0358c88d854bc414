namespace Xceed.Editors
{
  /// <summary>
	/// An enumeration used to specify basic search behaviors used when searching for items in the ListBox by typing.
	/// </summary>
	public enum SearchMode
	{
		/// <summary>
		/// FirstChar is zero, so it is the default rather than None.
		/// </summary>
		FirstChar,
		None,
		/// <summary>
		/// Typing completes the text with the first item that starts with what was typed so far;
		/// the completed part stays selected, so the next character replaces it.
		/// </summary>
		AutoComplete,
	}
}
