/*
 * Declares the handlers an RTF Reader calls for document start and end and for each info block,
 * keyword, character and image, with the reader passed along each time.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.RTF.Info;
using Xceed.Pdf.Utils.RTF.Keywords;

namespace Xceed.Pdf.Utils.RTF
{
	internal interface ICallback
	{
		void StartDocument( Reader reader );
		void EndDocument( Reader reader );
		void ProcessInfo( Reader reader, Info.Info info );
		void ProcessKeyword( Reader reader, Keyword keyword );
		void ProcessChar( Reader reader, char ch );
		void ProcessImage( Reader reader, Image internalImage, int width, int height );
	}
}
