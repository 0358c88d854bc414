/*
 * Classifies the kinds of markup node a parser can produce.
 */
namespace Xceed.Pdf.Utils.Markup
{
	internal enum ElementType
	{
		Default,    
		StartTag,   
		EndTag,     
		Content,    
		Comment,    
		Declaration,
		Instruction,
		WhiteSpace
	}
}
