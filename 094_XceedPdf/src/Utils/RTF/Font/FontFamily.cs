/*
 * Lists the font family classes that an RTF font table entry can name.
 */
namespace Xceed.Pdf.Utils.RTF.Font
{
	internal enum FontFamily
	{
		Default,  
		Roman,    
		Swiss,    
		Modern,   
		Script,   
		Decor,    
		Tech,     
		Bidi,     
	}
}
