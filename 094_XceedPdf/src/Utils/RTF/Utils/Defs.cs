/*
 * Holds the RTF control-word tables as constants, with no methods or state. Names keeps the
 * spelling of each control word as it appears after the backslash. Symbols gives most of those
 * words an integer identifier, and the keyword classes carry that integer in their Symbol field.
 * The two classes share member names, so a word and its number are paired by name and never by
 * position. FontCharset holds numeric values that can follow an fcharset word, and Font.Charset
 * stores a number of that kind.
 */
using System.Runtime.CompilerServices;

namespace Xceed.Pdf.Utils.RTF.Utils
{
  /// <summary>
  /// The Defs class only includes various RTF class definitions.  Definitions
  /// include symbols names and various mappings.
  /// </summary>
  internal class Defs
  {
    /// <summary>
    /// Returns all RTF control word names.
    /// </summary>
    internal class Names
    {
      // Document

      internal const string RTF = "rtf";
      /// <summary>
      /// The bin control word is followed by a byte count of raw binary data rather than by RTF
      /// text.
      /// </summary>
      internal const string BIN = "bin";

      // Other

      internal const string Asterisk = "*";
      /// <summary>
      /// These single-character control symbols follow a backslash in RTF, for example \* or \'.
      /// Their constants are spelled without the backslash, like every other entry.
      /// </summary>
      internal const string Apostrophe = "'";
      /// <summary>
      /// In RTF, \- is an optional hyphen, \_ a nonbreaking hyphen and \~ a nonbreaking space.
      /// </summary>
      internal const string HyphenMinus = "-";
      internal const string Colon = ":";
      /// <summary>
      /// The verbatim string holds a single backslash, for the escaped \\ that stands for a literal
      /// backslash in the text.
      /// </summary>
      internal const string ReverseSolidus = @"\";
      internal const string LowLine = "_";
      /// <summary>
      /// Escaped braces stand for literal { and } characters. An unescaped brace opens or closes a
      /// group instead.
      /// </summary>
      internal const string LeftCurlyBracket = "{";
      internal const string VerticalLine = "|";
      internal const string RightCurlyBracket = "}";
      internal const string Tilde = "~";

      // Miscellaneous symbols

      internal const string LINE = "line";
      /// <summary>
      /// These words stand for single typographic characters such as quotes, dashes, special spaces
      /// and bullets. They fit SymbolKeyword, whose summary describes appending the character a
      /// keyword stands for.
      /// </summary>
      internal const string LQUOTE = "lquote";
      internal const string RQUOTE = "rquote";
      internal const string LDBLQUOTE = "ldblquote";
      internal const string RDBLQUOTE = "rdblquote";
      internal const string TAB = "tab";
      internal const string EMDASH = "emdash";
      internal const string ENDASH = "endash";
      internal const string EMSPACE = "emspace";
      internal const string ENSPACE = "enspace";
      internal const string QMSPACE = "qmspace";
      internal const string BULLET = "bullet";

      // Unicode

      internal const string UPR = "upr";
      /// <summary>
      /// u carries a signed decimal character code. uc sets how many fallback characters follow
      /// each u. State.UnicodeCounter is the count of characters to skip after a Unicode character.
      /// </summary>
      internal const string UD = "ud";
      internal const string U = "u";
      internal const string UC = "uc";

      // Font and Color Tables

      internal const string FONTTBL = "fonttbl";
      /// <summary>
      /// f takes a font index as its parameter. CharacterProperties.FontIndex and Font.Index hold
      /// that number. For example, f2 selects the font-table entry whose index is 2.
      /// </summary>
      internal const string F = "f";
      /// <summary>
      /// The family words from fnil to fbidi classify a font-table entry. They correspond to the
      /// FontFamily value that Font.Family stores.
      /// </summary>
      internal const string FNIL = "fnil";
      internal const string FROMAN = "froman";
      internal const string FSWISS = "fswiss";
      internal const string FMODERN = "fmodern";
      internal const string FSCRIPT = "fscript";
      internal const string FDECOR = "fdecor";
      internal const string FTECH = "ftech";
      internal const string FBIDI = "fbidi";
      internal const string FCHARSET = "fcharset";
      /// <summary>
      /// deff names the index of the default font. red, green and blue set the components of each
      /// entry in the color table.
      /// </summary>
      internal const string DEFF = "deff";
      internal const string COLORTBL = "colortbl";
      internal const string RED = "red";
      internal const string GREEN = "green";
      internal const string BLUE = "blue";

      // DocumentProperties Properties

      internal const string INFO = "info";
      /// <summary>
      /// These eight words name the document text properties that Info stores, one buffer per
      /// property.
      /// </summary>
      internal const string TITLE = "title";
      internal const string SUBJECT = "subject";
      internal const string AUTHOR = "author";
      internal const string MANAGER = "manager";
      internal const string COMPANY = "company";
      internal const string OPERATOR = "operator";
      internal const string CATEGORY = "category";
      internal const string KEYWORDS = "keywords";
      /// <summary>
      /// deftab, paperw, paperh and the four marg words set document-wide values measured in twips.
      /// DocumentProperties defaults to 720, 12240, 15840, 1800, 1440, 1800 and 1440 for them.
      /// </summary>
      internal const string DEFTAB = "deftab";
      internal const string PAPERW = "paperw";
      internal const string PAPERH = "paperh";
      internal const string MARGL = "margl";
      internal const string MARGT = "margt";
      internal const string MARGR = "margr";
      internal const string MARGB = "margb";
      internal const string LANDSCAPE = "landscape";
      internal const string SECT = "sect";
      /// <summary>
      /// The sxn-suffixed words are the section-level counterparts of the paper and margin words,
      /// and SectionProperties stores them.
      /// </summary>
      internal const string SECTD = "sectd";
      internal const string PGWSXN = "pgwsxn";
      internal const string PGHSXN = "pghsxn";
      internal const string MARGLSXN = "marglsxn";
      internal const string MARGTSXN = "margtsxn";
      internal const string MARGRSXN = "margrsxn";
      internal const string MARGBSXN = "margbsxn";
      internal const string LNDSCPSXN = "lndscpsxn";

      // Paragraph Properties

      internal const string PAR = "par";
      /// <summary>
      /// pard resets paragraph formatting. The q words choose alignment for ParagraphAlignment, and
      /// fi, li and ri set indents that ParagraphProperties stores as integers.
      /// </summary>
      internal const string PARD = "pard";
      internal const string INTBL = "intbl";
      internal const string QC = "qc";
      internal const string QJ = "qj";
      internal const string QL = "ql";
      internal const string QR = "qr";
      internal const string QD = "qd";
      internal const string FI = "fi";
      internal const string LI = "li";
      internal const string RI = "ri";
      /// <summary>
      /// row and cell end table rows and cells. intbl marks the paragraph as inside a table, which
      /// sets ParagraphProperties.InTable.
      /// </summary>
      internal const string ROW = "row";
      internal const string CELL = "cell";

      // Character Properties

      internal const string PLAIN = "plain";
      /// <summary>
      /// plain resets character formatting, which maps to a fresh CharacterProperties with no flags
      /// set and indexes of -1.
      /// </summary>
      internal const string B = "b";
      internal const string CAPS = "caps";
      /// <summary>
      /// cb and cf take indexes into the color table. fs takes a size in half points, so fs24 means
      /// 12 points.
      /// </summary>
      internal const string CB = "cb";
      internal const string CF = "cf";
      internal const string FS = "fs";
      internal const string I = "i";
      /// <summary>
      /// nosupersub clears both the Subscript and Superscript flags, and ulnone turns off
      /// underline.
      /// </summary>
      internal const string NOSUPERSUB = "nosupersub";
      internal const string SUB = "sub";
      internal const string SUPER = "super";
      internal const string UL = "ul";
      internal const string ULNONE = "ulnone";

      // Destinations

      internal const string FIELD = "field";
      /// <summary>
      /// In RTF, fldrslt holds the displayed result of a field, while fldinst holds its
      /// instruction.
      /// </summary>
      internal const string FLDRSLT = "fldrslt";

      // Picture

      internal const string SHPPICT = "shppict";
      /// <summary>
      /// picw and pich give the picture's width and height. wmetafile marks the picture data as a
      /// Windows metafile.
      /// </summary>
      internal const string PICT = "pict";
      internal const string WMETAFILE = "wmetafile";
      internal const string PICW = "picw";
      internal const string PICH = "pich";

      // Miscellaneous Keywords

      internal const string AFTNCN = "aftncn";
      internal const string AFTNSEP = "aftnsep";
      internal const string AFTNSEPC = "aftnsepc";
      internal const string ANNOTATION = "annotation";
      internal const string ATNAUTHOR = "atnauthor";
      internal const string ATNDATE = "atndate";
      internal const string ATNICN = "atnicn";
      internal const string ATNID = "atnid";
      internal const string ATNPARENT = "atnparent";
      internal const string ATNREF = "atnref";
      internal const string ATNTIME = "atntime";
      internal const string ATRFEND = "atrfend";
      internal const string ATRFSTART = "atrfstart";
      internal const string BACKGROUND = "background";
      internal const string BKMKEND = "bkmkend";
      internal const string BKMKSTART = "bkmkstart";
      internal const string BUPTIM = "buptim";
      internal const string COMMENT = "comment";
      internal const string CREATIM = "creatim";
      internal const string DATAFIELD = "datafield";
      internal const string DO = "do";
      internal const string DOCCOMM = "doccomm";
      internal const string DOCVAR = "docvar";
      internal const string DPTXBXTEXT = "dptxbxtext";
      internal const string FALT = "falt";
      internal const string FCHARS = "fchars";
      internal const string FFDEFTEXT = "ffdeftext";
      internal const string FFENTRYMCR = "ffentrymcr";
      internal const string FFEXITMCR = "ffexitmcr";
      internal const string FFFORMAT = "ffformat";
      internal const string FFHELPTEXT = "ffhelptext";
      internal const string FFL = "ffl";
      internal const string FFNAME = "ffname";
      internal const string FFSTATTEXT = "ffstattext";
      internal const string FILE = "file";
      internal const string FILETBL = "filetbl";
      internal const string FLDINST = "fldinst";
      internal const string FLDTYPE = "fldtype";
      internal const string FNAME = "fname";
      internal const string FONTEMB = "fontemb";
      internal const string FONTFILE = "fontfile";
      internal const string FOOTER = "footer";
      internal const string FOOTERF = "footerf";
      internal const string FOOTERL = "footerl";
      internal const string FOOTNOTE = "footnote";
      internal const string FORMFIELD = "formfield";
      internal const string FTNCN = "ftncn";
      internal const string FTNSEP = "ftnsep";
      internal const string FTNSEPC = "ftnsepc";
      internal const string G = "g";
      internal const string GCW = "gcw";
      internal const string GENERATOR = "generator";
      internal const string GRIDTBL = "gridtbl";
      internal const string HEADER = "header";
      internal const string HEADERF = "headerf";
      internal const string HEADERL = "headerl";
      internal const string HTMLTAG = "htmltag";
      internal const string KEYCODE = "keycode";
      internal const string LCHARS = "lchars";
      internal const string LEVELNUMBERS = "levelnumbers";
      internal const string LISTNAME = "listname";
      internal const string LISTTEXT = "listtext";
      internal const string MHTMLTAG = "mhtmltag";
      internal const string NESTTABLEPROPS = "nesttableprops";
      internal const string NEXTFILE = "nextfile";
      internal const string NONESTTABLES = "nonesttables";
      internal const string OBJALIAS = "objalias";
      internal const string OBJCLASS = "objclass";
      internal const string OBJDATA = "objdata";
      internal const string OBJECT = "object";
      internal const string OBJNAME = "objname";
      internal const string OBJSECT = "objsect";
      internal const string OBJTIME = "objtime";
      internal const string OLDCPROPS = "oldcprops";
      internal const string OLDPPROPS = "oldpprops";
      internal const string OLDSPROPS = "oldsprops";
      internal const string OLDTPROPS = "oldtprops";
      internal const string PANOSE = "panose";
      internal const string PGP = "pgp";
      internal const string PGPTBL = "pgptbl";
      internal const string PICPROP = "picprop";
      internal const string PN = "pn";
      internal const string PNSECLVL = "pnseclvl";
      internal const string PNTEXT = "pntext";
      internal const string PNTXTA = "pntxta";
      internal const string PNTXTB = "pntxtb";
      internal const string PRINTIM = "printim";
      internal const string PRIVATE = "private";
      internal const string PWD = "pwd";
      internal const string PXE = "pxe";
      internal const string RESULT = "result";
      internal const string REVTBL = "revtbl";
      internal const string REVTIM = "revtim";
      internal const string RSIDTBL = "rsidtbl";
      internal const string RXE = "rxe";
      internal const string STYLESHEET = "stylesheet";
      internal const string TC = "tc";
      internal const string TEMPLATE = "template";
      internal const string TXE = "txe";
      internal const string URTF = "urtf";
      internal const string USERPROPS = "userprops";
      internal const string XE = "xe";
    } // Names


    /// <summary>
    /// Returns all RTF control word symbols.
    /// </summary>
    internal class Symbols
    {
      // Document

      internal const int RTF = 1;
      /// <summary>
      /// The values run from 1 to 102 with no gaps or repeats. A new symbol must take an unused
      /// number, or two words would share an identifier.
      /// </summary>
      internal const int BIN = 2;

      // Other

      internal const int Asterisk = 3;
      internal const int Apostrophe = 4;
      internal const int HyphenMinus = 5;
      internal const int Colon = 6;
      internal const int ReverseSolidus = 7;
      internal const int LowLine = 8;
      internal const int LeftCurlyBracket = 9;
      internal const int VerticalLine = 10;
      internal const int RightCurlyBracket = 11;
      internal const int Tilde = 12;

      // Miscellaneous symbols

      internal const int LINE = 13;
      internal const int LQUOTE = 14;
      internal const int RQUOTE = 15;
      internal const int LDBLQUOTE = 16;
      internal const int RDBLQUOTE = 17;
      internal const int TAB = 18;
      internal const int EMDASH = 19;
      internal const int ENDASH = 20;
      internal const int EMSPACE = 21;
      internal const int ENSPACE = 22;
      internal const int QMSPACE = 23;
      internal const int BULLET = 24;

      // Unicode

      internal const int UPR = 25;
      internal const int UD = 26;
      internal const int U = 27;
      internal const int UC = 28;

      // Font and Color Tables

      internal const int FONTTBL = 29;
      /// <summary>
      /// The font and color table words use 29 through 44.
      /// </summary>
      internal const int F = 30;
      internal const int FNIL = 31;
      internal const int FROMAN = 32;
      internal const int FSWISS = 33;
      internal const int FMODERN = 34;
      internal const int FSCRIPT = 35;
      internal const int FDECOR = 36;
      internal const int FTECH = 37;
      internal const int FBIDI = 38;
      internal const int FCHARSET = 39;
      internal const int DEFF = 40;
      internal const int COLORTBL = 41;
      internal const int RED = 42;
      internal const int GREEN = 43;
      internal const int BLUE = 44;

      // DocumentProperties Properties

      internal const int INFO = 45;
      /// <summary>
      /// The info, document and section words use numbers 45 through 70.
      /// </summary>
      internal const int TITLE = 46;
      internal const int SUBJECT = 47;
      internal const int AUTHOR = 48;
      internal const int MANAGER = 49;
      internal const int COMPANY = 50;
      internal const int OPERATOR = 51;
      internal const int CATEGORY = 52;
      internal const int KEYWORDS = 53;
      internal const int DEFTAB = 54;
      internal const int PAPERW = 55;
      internal const int PAPERH = 56;
      internal const int MARGL = 57;
      internal const int MARGT = 58;
      internal const int MARGR = 59;
      internal const int MARGB = 60;
      internal const int LANDSCAPE = 61;
      internal const int SECT = 62;
      internal const int SECTD = 63;
      internal const int PGWSXN = 64;
      internal const int PGHSXN = 65;
      internal const int MARGLSXN = 66;
      internal const int MARGTSXN = 67;
      internal const int MARGRSXN = 68;
      internal const int MARGBSXN = 69;
      internal const int LNDSCPSXN = 70;

      // Paragraph Properties

      internal const int PAR = 71;
      internal const int PARD = 72;
      internal const int INTBL = 73;
      internal const int QC = 74;
      internal const int QJ = 75;
      internal const int QL = 76;
      internal const int QR = 77;
      internal const int QD = 78;
      /// <summary>
      /// Here LI is 79 and FI is 80, although Names lists fi before li. Pairing by position between
      /// the two classes would swap these two indents.
      /// </summary>
      internal const int LI = 79;
      internal const int FI = 80;
      internal const int RI = 81;
      internal const int ROW = 82;
      internal const int CELL = 83;

      // Character Properties

      internal const int PLAIN = 84;
      /// <summary>
      /// The character-formatting words use 84 through 95.
      /// </summary>
      internal const int B = 85;
      internal const int CAPS = 86;
      internal const int CB = 87;
      internal const int CF = 88;
      internal const int FS = 89;
      internal const int I = 90;
      internal const int NOSUPERSUB = 91;
      internal const int SUB = 92;
      internal const int SUPER = 93;
      internal const int UL = 94;
      internal const int ULNONE = 95;

      // Destinations

      internal const int FIELD = 96;
      /// <summary>
      /// The destination words use 96 and 97, and the picture words continue from 98 up to the
      /// highest value, 102.
      /// </summary>
      internal const int FLDRSLT = 97;

      // Picture

      internal const int SHPPICT = 98;
      internal const int PICT = 99;
      internal const int WMETAFILE = 100;
      internal const int PICW = 101;
      internal const int PICH = 102;
    } // Symbols


    /// <summary>
    /// Returns all RTF font charsets.  Charset is used to determine which
    /// code page conversion table to use.
    /// </summary>
    internal class FontCharset
    {
      /// <summary>
      /// These are decimal values of the fcharset parameter. For example, fcharset204 in a
      /// font-table entry would set Font.Charset to 204, named Russian here.
      /// </summary>
      internal const int Greek = 161;
      internal const int Turkish = 162;
      internal const int Hebrew = 177;
      internal const int Arabic = 178;
      internal const int Baltic = 186;
      internal const int Russian = 204;
      internal const int EasternEuropean = 238;
      internal const int EasternPC437 = 254;
    } // FontCharset
  } // Defs
} // Xceed.Pdf.Utils.RTF.Utils
