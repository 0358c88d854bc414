using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// Maps one layoutable renderer to another; the getter returns null for a key that was never set.
  /// </summary>
  internal class LayoutableRendererDictionary : DictionaryBase
  {
    public ILayoutableRenderer this[ ILayoutableRenderer key ]
    {
      get
      {
        // Return dictionary value of specified key
        return (ILayoutableRenderer) this.Dictionary[ key ];
      }

      set
      {
        // Set dictionary value of specified key
        this.Dictionary[ key ] = value;
      }
    }
  }
}
