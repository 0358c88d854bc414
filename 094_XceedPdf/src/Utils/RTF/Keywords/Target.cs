/*
 * Lists the destinations an RTF keyword can apply to, from formatting and symbols to tables,
 * fields and images.
 */
namespace Xceed.Pdf.Utils.RTF.Keywords
{
	public enum Target
	{
		Default,
		Format,
		Symbol,     
		Unicode,		      
		FontTable,  
		ColorTable, 
		InfoGroup,  
		DocumentProperties,  
		SectionProperties,  
		ParagraphProperties,  
		TableProperties,  
		CharacterProperties,
		Field,  
		Image,  
		Skip,  
	}
}
