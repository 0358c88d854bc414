/*
 * Base for content operators that write into their own buffer stream. Open and Close only set the
 * active flag, which subclasses check before writing and which they pair with clearing Empty.
 * FlushWrite copies the buffer to a target stream only when something was written, then always
 * clears it.
 */
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Utils
{
  public class Operator
  {
    protected OutputStream _stream;
    protected bool _active;
    protected bool _empty;

    public Operator()
    {
      _stream = new OutputStream();
      _active = false;
      _empty = true;
    }

    public virtual void Open()
    {
      _active = true;
    }

    public virtual void Close()
    {
      _active = false;
    }

    public bool Active
    {
      get
      {
        return( _active );
      }
    }

    public bool Empty
    {
      get
      {
        return( _empty );
      }
    }

    public void FlushWrite( IOutputStream stream )
    {
      if( !_empty )
      {
        stream.WriteUnchecked( _stream );
        _empty = true;
      }

      _stream.Clear();
    }
  }
}
