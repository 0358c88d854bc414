/*
 * Base of the PDF value atoms; Write does nothing unless a subclass overrides it.
 */
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Atoms
{
  public class Atom
  {
    internal Atom()
    {
    }

    internal virtual void Write( IOutputStream stream )
    {
    }
  }
}
