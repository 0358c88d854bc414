/*
 * Subclass of Series whose two constructors only pass a name or XML element to the base.
 */
using System.Xml.Linq;

using Xceed.Drawing;

namespace Xceed.Document.NET
{
  public class BarSeries:Series
  {
    public BarSeries( string name ): base(name) { }

    internal BarSeries( XElement xml ) : base( xml )  { }
  }

}
