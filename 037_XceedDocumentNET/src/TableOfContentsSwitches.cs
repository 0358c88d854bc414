using System;
using System.ComponentModel;

namespace Xceed.Document.NET
{
	[Flags]
    public enum TableOfContentsSwitches
    {
		/// <summary>
		/// Each Description holds the field switch text for its flag. The values are powers of two,
		/// so switches combine with |, and None means no switch.
		/// </summary>
		None = 0,
        [Description(@"\a")] A = 1,     //Builds a table of figures without caption labels - opposite of \c
		[Description(@"\b")] B = 2,
		[Description(@"\c")] C = 4,     //\\c \"caption-label\" - Builds a table of figures of the specified caption label.
		[Description(@"\d")] D = 8,
        [Description(@"\f")] F = 16,
        [Description(@"\h")] H = 32,     //Create hyperlinks to the items listed in the table of contents or index
        [Description(@"\l")] L = 64,
        [Description(@"\n")] N = 128,
        [Description(@"\o")] O = 256,    //\\o \"n1-n2\" where n1 and n2 are numbers of table of content levels to include
        [Description(@"\p")] P = 512,
        [Description(@"\s")] S = 1024,
        [Description(@"\t")] T = 2048,  //\\t \"text, level\" text = style name with given level, Tl level outline text
        [Description(@"\u")] U = 4096,   //Full paragraph outline level displayed defined by OutlineLevel value
        [Description(@"\w")] W = 8192,
        [Description(@"\x")] X = 16384, 
        /// <summary>
        /// Z = 32768 is bit 15, so all sixteen switches fit in the low 16 bits.
        /// </summary>
        [Description(@"\z")] Z = 32768, //Hides tab leader and page numbers in Web Layout view
	}
}
