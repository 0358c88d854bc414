/*
 ########################################################################################################################################
 ################################################################################ Comment ###############################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Markup node holding the text of a comment, tagged ElementType.Comment so callers can
	/// recognise it through Element.Type without a cast.
	/// </summary>
	internal class Comment : Element
	{
    #region Constructors

    /// <summary>
    /// Leaves Text null.
    /// </summary>
    internal Comment() : this( (string) null )
    {
    }

    /// <summary>
    /// The text is stored exactly as given, null included.
    /// </summary>
    internal Comment( string text )
    {
      _type = ElementType.Comment;
      _text = text;
    }

    #endregion

    #region Properties

    internal string Text
    {
      get
      { return _text; }
      set
      { _text = value; }
    }

    #endregion

    #region Private Fields

    private string _text;

    #endregion
  }
}
