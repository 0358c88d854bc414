/*
 * Holds the page a destination points at and writes it as a fit-page destination array.
 */
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Atoms
{
  public class Destination : Atom
  {
    internal Destination()
    {
      _page = null;
    }

    #region Public Properties

    public Page Page
    {
      get
      {
        return _page;
      }
      set
      {
        _page = value;
      }
    }

    #endregion

    /// <summary>
    /// Written as [ page /Fit ]: the whole page in the window.
    /// </summary>
    internal override void Write( IOutputStream stream )
    {
      stream.Write( "[ " );
      new Reference( _page ).Write( stream );
      stream.Write( " /Fit ]" );
    }

    #region Internal Members

    /// <summary>
    /// Protected, so subclasses can set the page directly.
    /// </summary>
    protected Page _page;

    #endregion
  }
}
