/*
 * Reads a TrueType character-map table and keeps the first Macintosh (platform 1) subtable and the
 * first Windows (platform 3) subtable it finds. Load reads the table's version and its count of
 * encoding records. For each record it jumps to that record's subtable, loads it only if that
 * platform is still empty, and then returns to the next record.
 */
using System;

namespace Xceed.Pdf.Utils.TrueType
{
	/// <exclude/>
	internal class CMap
	{
		private ushort _version;
		private ushort _numEncTabs;
		private CMapFormat0 _mac;
		private CMapFormat4 _win;
		internal CMap()
		{
			_version = 0;
			_numEncTabs = 0;
			_mac = null;
			_win = null;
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
		internal ushort NumEncTabs
		{
			get
			{
				return _numEncTabs;
			}
			set
			{
				_numEncTabs = value;
			}
		}
		internal CMapFormat0 Mac
		{
			get
			{
				return _mac;
			}
			set
			{
				_mac = value;
			}
		}
		internal CMapFormat4 Win
		{
			get
			{
				return _win;
			}
			set
			{
				_win = value;
			}
		}
		internal void Load(InputStream stream)
		{
			int offset = stream.Position;
			_version = stream.ReadUnsignedShort();
			_numEncTabs = stream.ReadUnsignedShort();
			for (int i = 0; i < _numEncTabs; i++)
			{
				ushort platformID = stream.ReadUnsignedShort();
				ushort encodingID = stream.ReadUnsignedShort();
				uint cmapOffset = stream.ReadUnsignedInt();
				int tableOffset = stream.Position;
				// Subtable offsets are relative to the start of the cmap table, which is saved in
				// offset before the header is read.
				stream.Position = offset + (int) cmapOffset;
				switch (platformID)
				{
				case 1:
					if (_mac == null)
					{
						_mac = new CMapFormat0();
						_mac.Load(stream);
					}
					break;
				case 3:
					if (_win == null)
					{
						_win = new CMapFormat4();
						_win.EncodingId = encodingID;
						_win.Load(stream);
					}
					break;
				}
				stream.Position = tableOffset;
			}
		}
	}
}
