/*
 ########################################################################################################################################
 ################################################################################ End Tag ###############################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Markup node holding the name of a closing tag, tagged ElementType.EndTag so callers can
	/// recognise it through Element.Type without a cast.
	/// </summary>
	internal class EndTag : Element
  {
    #region Constructors

    /// <summary>
    /// Leaves Name null.
    /// </summary>
    internal EndTag() : this( (string) null )
    {
    }

    /// <summary>
    /// The name is stored exactly as given, null included.
    /// </summary>
    internal EndTag( string name )
    {
      _type = ElementType.EndTag;
      _name = name;
    }

    #endregion

    #region Properties

    internal string Name
    {
      get
      { return _name; }
      set
      { _name = value; }
    }

    #endregion

    #region Private Fields

    private string _name;

    #endregion
  }
}
