/*
 ########################################################################################################################################
 ################################################################################ Declaration ###########################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Markup node holding the content of a declaration, tagged ElementType.Declaration so callers
	/// can recognise it through Element.Type without a cast.
	/// </summary>
	internal class Declaration : Element
	{
    #region Constructors

    /// <summary>
    /// Leaves Content null.
    /// </summary>
    internal Declaration() : this( (string) null )
    {
    }

    /// <summary>
    /// The content string is stored exactly as given, null included.
    /// </summary>
    internal Declaration( string content )
    {
      _type = ElementType.Declaration;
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
