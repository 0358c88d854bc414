using System;

namespace Xceed.Editors
{
	/// <summary>
	/// An enumeration used to specify basic comparison behaviors used when searching for items in the ListView.
	/// </summary>
	[Flags]
	public enum CompareType
	{
	    /// <summary>
	    /// Flags enum with zero as ExactMatch, so testing (value &amp; ExactMatch) is always zero;
	    /// compare to ExactMatch directly.
	    /// </summary>
	    ExactMatch = 0x0000,
		CaseInsensitive = 0x0002,
		AccentInsensitive = 0x0004,
		CaseAndAccentInsensitive = CaseInsensitive | AccentInsensitive,
	}
}
