/*
 * Buffers content in its own OutputStream, tracks an open state, and copies buffered bytes to a
 * target on FlushWrite.
 */
using Xceed.Pdf.Utils.Misc.Assert;

namespace Xceed.Pdf.Utils
{
	internal class Operator
	{
		// Constructors
		internal Operator()
		{
			_stream = new OutputStream();
			_active = false;
			_empty = true;
		}


		// Methods
		internal virtual void Open()
		{
			_active = true;
		}

		internal virtual void Close()
		{
			_active = false;
		}

		// Properties 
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

		// Methods
		internal void FlushWrite( IOutputStream stream )
		{
			// Copies only when _empty is false, which nothing here sets, so code writing to
			// _stream must clear it; the buffer is emptied either way.
			if ( _empty == false )
			{
				stream.WriteUnchecked( _stream );
				_empty = true;
			}

			_stream.Clear();
		}


		// Member data
		protected OutputStream _stream;
		protected bool _active;						   
		protected bool _empty;
	}
}
