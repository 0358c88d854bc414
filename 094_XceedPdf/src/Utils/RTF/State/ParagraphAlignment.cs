/*
 * Lists the paragraph alignment values that the RTF state tracks.
 */
namespace Xceed.Pdf.Utils.RTF.State
{
	internal enum ParagraphAlignment
	{
		LeftAligned,
		Centered,   
		RightAligned,
		Justified,  
		Distributed 
	}
}
