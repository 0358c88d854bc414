/*
 * Flags of placeholder content kinds, one bit each from 1 to 128.
 */
using System;

namespace Xceed.Document.NET
{
	[Flags]
	public enum PlaceholderContentTypes
	{
		None = 0,
		PlainText = 1,
		RichText = 2,
		DropDownList = 4,
		ComboBox = 8,
		DatePicker = 16,
		CheckBox = 32,
		BuildingBlockGallery = 64,
		Picture = 128,
		/// <summary>
		/// 255 is the OR of all eight bits: 1+2+4+...+128.
		/// </summary>
		All = 255
	}
}
