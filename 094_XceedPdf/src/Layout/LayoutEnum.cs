/*
 * Defines the value sets used by layout elements for bullets, font variants, alignments, leader
 * characters and rotation origins.
 */
namespace Xceed.Pdf.Layout
{
	/// <summary>
	/// Members carry explicit values 0 through 10, so their integer order is fixed.
	/// </summary>
	internal enum BulletType
	{
		BlackCircle	= 0,
		WhiteCircle	= 1,
		BlackSquare	= 2,
		WhiteSquare	= 3,
		Asterisk	= 4,
		Custom		= 5,
		Decimal		= 6,
		SmallLetters = 7,
		BigLetters	= 8,
		SmallRoman	= 9,
		BigRoman	= 10
	}
	
	public enum FontVariant
	{
		Normal		= 0,
		Subscript	= 1,
		Superscript	= 2
	}
	
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}
	
	public enum ImageAlignment
	{
		Top,
		Middle,
		Bottom
	}
	
	public enum LeaderCharacter
	{
		None,
		Dot,
		Underscore,
		Hyphen
	}
	
	public enum RotationBase
	{
		LeftBottom,
		LeftTop,
		Center,
		RightTop,
		RightBottom
	}
	
	public enum TextAlignment
	{
		Left,
		Center,
		Right,
		Justify
	}

	public enum VerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}
}
