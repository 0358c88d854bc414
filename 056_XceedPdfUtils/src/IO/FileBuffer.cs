/*
 * Appends byte blocks to a file that is created or truncated when the buffer is built. Each write
 * hands back a Marker holding the block's offset and length, so Read can seek back and fetch that
 * block later. Clear closes the stream and deletes the file, after which this object can no longer
 * read or write.
 */
using System.IO;

namespace Xceed.Pdf.Utils.IO
{
	public class FileBuffer
	{
		public class Marker
		{
			public Marker()
				: this(0, 0)
			{ }

			public Marker(int position, int size)
			{
				_position = position;
				_size = size;
			}

			public int Position
			{
				get { return _position; }
				set { _position = value; }
			}
			public int Size
			{
				get { return _size; }
				set { _size = value; }
			}

			private int _position;
			private int _size;
		}

		public FileBuffer(string fileName)
		{
			_fileName = fileName;

			_stream = new FileStream(_fileName, FileMode.Create, FileAccess.ReadWrite);
		}

		public string FileName
		{
			get { return _fileName; }
		}
		public Marker Write(byte[] buffer)
		{
			return Write(buffer, 0, buffer.Length);
		}
		public Marker Write(byte[] buffer, int size)
		{
			return Write(buffer, 0, size);
		}
		public Marker Write(byte[] buffer, int offset, int size)
		{
			// Seeking to the end first keeps every block appended, even after a Read has moved the
			// position.
			_stream.Position = _stream.Length;

			Marker marker = new Marker((int)_stream.Position, size);

			_stream.Write(buffer, offset, size);

			return marker;
		}

		public byte[] Read(Marker marker)
		{
			byte[] buffer = new byte[marker.Size];

			_stream.Position = marker.Position;

			_stream.Read(buffer, 0, marker.Size);

			return buffer;
		}

		public void Clear()
		{
			_stream.Close();
			File.Delete(_fileName);
		}

		private string _fileName;
		private FileStream _stream;
	}
}
