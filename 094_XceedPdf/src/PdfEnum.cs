/*
 * Defines the option, permission, font, rotation, paint and stream settings used when writing a
 * PDF document.
 */
namespace Xceed.Pdf
{
	internal enum CatalogPageMode
	{
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen
	}
	
	/// <summary>
	/// A flags enum: options combine with bitwise OR, so Compress | Encrypt gives 0x0014.
	/// </summary>
	[System.FlagsAttribute()]
	public enum DocumentOption
	{
		None			= 0x0000,
		EmbedBasicFonts	= 0x0001,
		SubsetFonts		= 0x0002,
		Compress		= 0x0004,
		Encode			= 0x0008,
		Encrypt			= 0x0010,
		AddUnicodeMap	= 0x0020
	}
	
	[System.FlagsAttribute()]
	public enum DocumentPermission
	{
		Print	= 0x0001,
		Modify	= 0x0002,
		Copy	= 0x0004,
		Add		= 0x0008
	}
	
	internal enum FeatureID
	{
		NoFeatureSpecified	= 0,
	}

	internal enum FontType
	{
		Type0,
		Type1,
		TrueType,
		Type3
	}
	
	/// <summary>
	/// Members hold 0 to 3, not degrees; Angle90 is the value 1.
	/// </summary>
	public enum PageRotate
	{
		Angle0,
		Angle90,
		Angle180,
		Angle270
	}
	
	internal enum PaintMode
	{
		Fill,
		Stroke,
		Clip
	}
	
	[System.FlagsAttribute()]
	public enum StreamFilter
	{
		ASCII85Decode	= 0x0001,
		FlateDecode		= 0x0002
	}
	
	[System.FlagsAttribute()]
	public enum StreamProcset
	{
		None	= 0x0000,
		PDF		= 0x0001,
		Text	= 0x0002,
		ImageB	= 0x0004,
		ImageC	= 0x0008,
		ImageI	= 0x0010
	}
}
