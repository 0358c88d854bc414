/*
 * Element for an opening tag. It holds the tag name, its attribute collection, and a Closed flag
 * that Reader sets when a '/' appears inside the tag, as in '<br/>'. Reader fills the attributes
 * after construction.
 */
namespace Xceed.Pdf.Utils.Markup
{
  internal class StartTag : Element
  {
    private string _name = null;
    private AttributeCollection _attributes = null;
    private bool _closed = false;


    internal StartTag()
      : this( null )
    {
    }


    internal StartTag( string name )
    {
      _type = ElementType.StartTag;
      _name = name;

      _attributes = new AttributeCollection();
      _closed = false;
    }


    internal string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
      }
    }


    internal AttributeCollection Attributes
    {
      get
      {
        return _attributes;
      }
    }


    internal bool Closed
    {
      get
      {
        return _closed;
      }
      set
      {
        _closed = value;
      }
    }
  }
}
