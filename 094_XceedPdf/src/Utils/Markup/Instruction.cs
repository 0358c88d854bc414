/*
 ########################################################################################################################################
 ################################################################################ Instruction ###########################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Markup node holding the content of an instruction, tagged ElementType.Instruction so callers
	/// can recognise it through Element.Type without a cast.
	/// </summary>
	internal class Instruction : Element
  {
    #region Constructors

    /// <summary>
    /// Leaves Content null.
    /// </summary>
    internal Instruction() : this( (string) null )
    {
    }

    /// <summary>
    /// The content string is stored exactly as given, null included.
    /// </summary>
    internal Instruction( string content )
    {
      _type = ElementType.Instruction;
      _content = content;
    }

    #endregion

    #region Properties

    internal string Content
    {
      get
      { return _content; }
      set
      { _content = value; }
    }

    #endregion

    #region Private Fields

    private string _content;

    #endregion
	}
}
