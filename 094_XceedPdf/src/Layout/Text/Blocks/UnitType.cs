/*
 * Enumerates the kinds of unit a text block is broken into.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
	internal enum UnitType
	{
		Default,                  
		Word,                     
		Separator,                
		Image,                    
		Shape
	}
}
