/*
 * Holds a one-byte-per-code character map: Load reads three 16-bit header values, then a 256-byte
 * array that gives a glyph index for each character code from 0 to 255.
 */
using System;

namespace Xceed.Pdf.Utils.TrueType
{
	/// <exclude/>
	internal class CMapFormat0
	{
		private ushort _format;
		private ushort _length;
		private ushort _version;
		private byte[] _glyphIdArray;
		internal CMapFormat0()
		{
			_format = 0;
			_length = 0;
			_version = 0;
			_glyphIdArray = null;
		}
		internal ushort Format
		{
			get
			{
				return _format;
			}
			set
			{
				_format = value;
			}
		}
		internal ushort Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}
		internal ushort Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}
		internal byte[] GlyphIdArray
		{
			get
			{
				return _glyphIdArray;
			}
			set
			{
				_glyphIdArray = value;
			}
		}
		internal void Load(InputStream stream)
		{
			_format = stream.ReadUnsignedShort();
			_length = stream.ReadUnsignedShort();
			_version = stream.ReadUnsignedShort();
			// The array is always 256 bytes, so glyph indices above 255 cannot be expressed.
			_glyphIdArray = stream.ReadBlock(256);
		}
	}
}
