/*
 ########################################################################################################################################
 ################################################################################ Content ###############################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Markup node holding a run of text, tagged ElementType.Content so callers can recognise it
	/// through Element.Type without a cast.
	/// </summary>
	internal class Content : Element
	{
    #region Constructors

    /// <summary>
    /// Leaves Text null.
    /// </summary>
    internal Content() : this( (string) null )
    {
    }

    /// <summary>
    /// The text is stored exactly as given, null included.
    /// </summary>
    internal Content( string text )
    {
      _type = ElementType.Content;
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
