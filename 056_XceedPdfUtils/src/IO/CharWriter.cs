/*
 * Writes a 16-bit char to an OutputStream as its high byte, its low byte, or both, in the order
 * chosen by Order, which defaults to high byte first.
 */
using Xceed.Pdf.Utils.Misc.Defs;

namespace Xceed.Pdf.Utils.IO
{
	public class CharWriter
	{
		public CharWriter()
			: this(null)
		{ }
		public CharWriter(OutputStream stream)
		{
			_stream = stream;
			_order = ByteOrder.HighFirst;
		}

		public OutputStream Stream
		{
			get { return _stream; }
			set { _stream = value; }
		}
		public ByteOrder Order
		{
			get { return _order; }
			set { _order = value; }
		}

		public void Write(char ch)
		{
			// For 0x0041 the high byte is 0x00 and the low byte is 0x41, so HighFirst writes 00 41
			// and LowFirst writes 41 00.
			byte high = (byte)(ch >> 8);
			byte low = (byte)ch;
			switch (_order)
			{
				case ByteOrder.HighOnly:
					_stream.Write(high);
					break;
				case ByteOrder.LowOnly:
					_stream.Write(low);
					break;
				case ByteOrder.HighFirst:
					_stream.Write(high);
					_stream.Write(low);
					break;
				case ByteOrder.LowFirst:
					_stream.Write(low);
					_stream.Write(high);
					break;
			}
		}

		private OutputStream _stream;
		private ByteOrder _order;
	}
}
