using System;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	/// <summary>
	/// An encoding for a font.
	/// </summary>
	public class Encoding : Object
	{
		private Encoding.Item[] _content;
		private Int32 _size;
		private Hash _hash;

		private Int32 _firstIndex;
		private Int32 _lastIndex;

		/// <summary>
		/// Constructs an instance of a font encoding.
		/// </summary>
		public Encoding()
		{
			// There are 52 slots, one for each code from 65 to 90 and from 97 to 122.
			_content = new Encoding.Item[52];
			_size = 0;
			_hash = new Hash();
			_firstIndex = 65;
			// The last index starts just below the first, so the first Add returns 65.
			_lastIndex = _firstIndex - 1;
		}

		/// <summary>
		/// Gets a first character code.
		/// </summary>
		public Int32 FirstIndex
		{
			get { return _firstIndex; }
		}
		/// <summary>
		/// Gets a last character code.
		/// </summary>
		public Int32 LastIndex
		{
			get { return _lastIndex; }
		}
		/// <summary>
		/// Gets items of end encoding.
		/// </summary>
		public Encoding.Item[] Content
		{
			get { return _content; }
		}
		/// <summary>
		/// Gets a count of items in encoding.
		/// </summary>
		public Int32 Count
		{
			get { return _size; }
		}

		/// <summary>
		/// Gets a character code for char.
		/// </summary>
		/// <param name="ch">Char.</param>
		public Int32 CharCode(System.Char ch)
		{
			Item item= _hash.Value(ch);
			if (item != null)
				return item.Code;
			return -1;
		}
		/// <summary>
		/// Adds char into encoding.
		/// </summary>
		/// <param name="ch">Char.</param>
		/// <param name="name">Character name in PSFont.</param>
		public Int32 Add(System.Char ch, System.String name)
		{
			_lastIndex++;
			// Codes 91 to 96 are skipped, so the 26th call returns 90 and the 27th returns 97.
			if (_lastIndex == 91)
				_lastIndex += 6;
			Item item = new Item(_lastIndex, name);
			_content[_size] = item;
			_size++;
			_hash.Add(ch, item);

			return _lastIndex;
		}

		/// <summary>
		/// Trues if encoding contains char and flase is not.
		/// </summary>
		/// <param name="ch">Char.</param>
		public Boolean Contains(System.Char ch)
		{
			return _hash.Contains(ch);
		}

		/// <summary>
		/// Trues if encoding is full.
		/// </summary>
		public Boolean Full
		{
			get
			{
				// The encoding is full after 52 adds, when code 122 has been used.
				if (_size >= 52)
					return true;
				return false;
			}
		}
		/// <summary>
		/// Writes atom body.
		/// </summary>
		/// <param name="stream">Output stream.</param>
		protected override void WriteBody(IOutputStream stream)
		{
			Xceed.Pdf.Atoms.Dictionary dict = new Xceed.Pdf.Atoms.Dictionary();
			dict.WrapBound = 1;

			Xceed.Pdf.Atoms.Dictionary.EntryCollection content = dict.Content;
			content.Add(new Name("Type"), new Name("Encoding"));
			content.Add(new Name("BaseEncoding"), new Name("WinAnsiEncoding"));

			if (_size > 0)
			{
				Xceed.Pdf.Atoms.Array array = new Xceed.Pdf.Atoms.Array();
				// A Differences array starts at _firstIndex and numbers the following names one by
				// one.
				array.WrapBound = 16;

				array.Content.Add(new Integer(_firstIndex));

				for (Int32 i = 0; i < _size; i++)
				{
					// The 27th name gets code 97, not 91, so the numbering is restarted here to
					// match the gap left by Add.
					if (i == 26)
					{
						array.Content.Add(new Integer(97));
					}
					Item item = _content[i];
					if (item != null)
					{
						array.Content.Add(new Name(item.Name));
					}
				}

				content.Add(new Name("Differences"), array);
			}

			dict.Write(stream);
		}

		/// <summary>
		/// An item of encoding.
		/// </summary>
		public class Item
		{

			/// <summary>
			/// Constructs an empty instance of encoding item.
			/// </summary>
			public Item() : this(0, "")
			{ }
			/// <summary>
			/// Constructs an instance of encoding item.
			/// </summary>
			/// <param name="code">Character code.</param>
			/// <param name="name">Character name in PS font.</param>
			public Item(Int32 code, System.String name)
			{
				_code = code;
				_name = name;
			}

			/// <summary>
			/// Gets or sets a character code.
			/// </summary>
			public Int32 Code
			{
				get { return _code; }
				set { _code = value; }
			}
			/// <summary>
			/// Gets or sets a character name in PS font.
			/// </summary>
			public System.String Name
			{
				get { return _name; }
				set { _name = value; }
			}

			private Int32 _code;
			private System.String _name;
		}

		/// <summary>
		/// This is a 64-bucket chained table keyed on the low six bits of the character code. For
		/// example, 'A' (65) and 0x81 share bucket 1.
		/// </summary>
		private class Hash
		{

			public Hash()
			{
				_buffer = new DataItem[64];
				_size = 0;
			}

			public Item Value(Int32 key)
			{
				Int32 index = key & 0x3F;
				DataItem item = _buffer[index];
				if (item == null)
					return null;
				// A head with key -1 marks an empty bucket that was made by a previous Add.
				if (item.Key >= 0)
				{
					for (; item != null; item = item.Next)
					{
						if (key == item.Key) 
							return item.Value;
					}
				}
				return null;
			}
			public void Add(Int32 key, Item value)
			{
				Int32 index = key & 0x3F;
				DataItem item = _buffer[index];
				if (item == null)
				{
					item = new DataItem();
					_buffer[index] = item;
				}
				DataItem lastItem = null;
				// The head node is reused for the first key in a bucket, and later keys are
				// chained after it. An existing key has its value replaced instead of being added
				// again.
				if (item.Key >= 0)
				{
					Boolean found = false;
					while (!found && item != null)
					{
						if (key == item.Key)
							found = true;
						else
						{
							lastItem = item;
							item = item.Next;
						}
					}
					if (found)
					{
						item.Value = value;
						return;
					}
					DataItem dataItem = new DataItem(key, value);
					lastItem.Next = dataItem;
					_size++;
				}
				else
				{
					item.Key = key;
					item.Value = value;
				}
			}

			public Boolean Contains(Int32 key)
			{
				Int32 index= key & 0x3F;
				DataItem item = _buffer[index];
				if (item == null)
					return false;
				if (item.Key >= 0)
				{
					for (; item != null; item = item.Next)
					{
						if (key == item.Key)
							return true;
					}
				}
				return false;
			}

			public class DataItem
			{
				private Int32 _key;
				private Item _value;
				private DataItem _next;

				/// <summary>
				/// Key -1 marks a bucket head that holds no entry yet. A real key is a character
				/// code and so is never negative.
				/// </summary>
				public DataItem() : this(-1, null)
				{ }
				public DataItem(Int32 key, Item value)
				{
					_key = key;
					_value = value;
					_next = null;
				}

				public Int32 Key
				{
					get { return _key; }
					set { _key = value; }
				}

				public Item Value
				{
					get { return _value; }
					set { _value = value; }
				}

				public DataItem Next
				{
					get { return _next; }
					set { _next = value; }
				}
			}

			private DataItem[] _buffer;
			private Int32 _size;
		}
	}
}
