/*
 * Base for operators that build content-stream text in a private buffer. Open enables writing,
 * subclasses append to _stream and clear _empty, and FlushWrite moves the bytes into a target
 * stream and resets the buffer.
 */
namespace Xceed.Pdf.Utils
{
  	internal class Operator
  	{
    		protected OutputStream _stream = null;
    		protected bool _active = false;
    		protected bool _empty = false;

    		// ===============================
    		// == constructor
    		// ===============================
    		internal Operator( ) : base( )
    		{
      			_stream = new OutputStream( );
      			_active = false;
      			_empty = true;
    		}

    		// ===============================
    		// == methods
    		// ===============================
    		internal virtual void Open( )
    		{
      			_active = true;
    		}

    		internal virtual void Close( )
    		{
      			_active = false;
    		}

    		// ===============================
    		// == properties
    		// ===============================
    		internal bool Active
    		{
      			get
      			{
        				return _active;
      			}
    		}

    		internal bool Empty
    		{
      			get
      			{
        				return _empty;
      			}
    		}

    		/// <summary>
    		/// Copies raw with WriteUnchecked so text already formatted here is not formatted again
    		/// by the target. The buffer is cleared even when nothing was written, while Close
    		/// leaves it untouched.
    		/// </summary>
    		internal void FlushWrite( Xceed.Pdf.Utils.IOutputStream stream )
    		{
      			if( _empty == false )
      			{
        				stream.WriteUnchecked( ( Xceed.Pdf.Utils.IOutputStream )_stream );

        				_empty = true;
      			}

      			_stream.Clear( );
    		}
  	}
}
