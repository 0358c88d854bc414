using System;
using Xceed;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	// The first level encoding. It describes mappings of char code to char name of TrueType fonts.

	// Encoding is a named font attribute. They are global fonts properties and could be shared.
	// But encoding must be unique per font because each font has own number of char codes and
	// encoding must extend. Otherwise encoding could be shared.

	internal class Encoding : Object
	{
		// Item of font's encoding.
		internal class Item
		{
			private int _code;

			private string _name;

			internal Item()
				: this(0, "")
			{
			}

			internal Item(int code, string name)
			{
				_code = code;
				_name = name;
			}

			internal int Code
			{
				get
				{
					return _code;
				}
				set
				{
					_code = value;
				}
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
		}

		// Simple and fast hash table with 64 chained buckets.
		// It is enough for encoding because the number of non standard chars is limited by 52.
		private class Hash
		{
			internal class DataItem
			{
				private int _key;

				private Encoding.Item _value;

				private Encoding.Hash.DataItem _next;

				internal DataItem()
					: this(-1, null)
				{
				}

				internal DataItem(int key, Encoding.Item value)
				{
					_key = key;
					_value = value;
					_next = null;
				}

				internal int Key
				{
					get
					{
						return _key;
					}
					set
					{
						_key = value;
					}
				}

				internal Encoding.Item Value
				{
					get
					{
						return _value;
					}
					set
					{
						_value = value;
					}
				}

				internal Encoding.Hash.DataItem Next
				{
					get
					{
						return _next;
					}
					set
					{
						_next = value;
					}
				}
			}

			private Encoding.Hash.DataItem[] _buffer;

			private int _size;

			internal Hash()
			{
				_buffer = new Encoding.Hash.DataItem[64];
				_size = 0;
			}

			internal Encoding.Item Value(int key)
			{
				// The bucket is the low six bits of the key, so keys 1 and 65 share a chain. A
				// negative key is never passed by the char-based callers.
				int bucket = key & 63;
				Encoding.Hash.DataItem head = this._buffer[bucket];
				if (head == null)
				{
					return null;
				}
				// A head with key -1 is an empty placeholder left by Add, so it holds no entry
				// even though the bucket is not null.
				if (head.Key >= 0)
				{
					Encoding.Hash.DataItem item = head;
					while (item != null)
					{
						if (key == item.Key)
						{
							return item.Value;
						}
						item = item.Next;
					}
				}
				return null;
			}

			internal void Add(int key, Encoding.Item value)
			{
				int bucket = key & 63;
				Encoding.Hash.DataItem item = this._buffer[bucket];
				if (item == null)
				{
					item = new Encoding.Hash.DataItem();
					this._buffer[bucket] = item;
				}
				Encoding.Hash.DataItem previous = null;
				if (item.Key >= 0)
				{
					bool found = false;
					// A duplicate key replaces the value in place, so the chain never holds the
					// same key twice.
					while (!found && item != null)
					{
						if (key == item.Key)
						{
							found = true;
						}
						else
						{
							previous = item;
							item = item.Next;
						}
					}
					if (found)
					{
						item.Value = value;
						return;
					}
					Encoding.Hash.DataItem newItem = new Encoding.Hash.DataItem(key, value);
					// previous is never null here: the head's key differs from key, so the loop
					// stepped at least once before falling off the chain.
					previous.Next = newItem;
					// _size counts only chained entries, not heads, and nothing reads it.
					this._size++;
					return;
				}
				item.Key = key;
				item.Value = value;
			}

			internal bool Contains(int key)
			{
				int bucket = key & 63;
				Encoding.Hash.DataItem head = this._buffer[bucket];
				if (head == null)
				{
					return false;
				}
				if (head.Key >= 0)
				{
					Encoding.Hash.DataItem item = head;
					while (item != null)
					{
						if (key == item.Key)
						{
							return true;
						}
						item = item.Next;
					}
				}
				return false;
			}
		}

		// List of items of encoding.
		private Encoding.Item[] _content;

		// Current size. The number of items of encoding.
		private int _size;

		// Hash table with a char code as a key and an item of encoding as a value.
		private Encoding.Hash _hash;

		// Index of the first element of encoded font's widths array. This value is 65 ('A' upcase letter);
		// the chars after the upcase letters continue from 97 ('a' downcase letter).
		private int _firstIndex;

		// Last encoded char code. This property is not included in PDF specification, but we shouldn't
		// write encoding to widths array. It consumes place unnecessarily.
		private int _lastIndex;

		internal Encoding()
		{
			_content = new Encoding.Item[52];
			_size = 0;
			_hash = new Encoding.Hash();
			_firstIndex = 65;
			// Starts one below FirstIndex so the first Add yields 65.
			_lastIndex = _firstIndex - 1;
		}

		// Properties:
		internal int FirstIndex
		{
			get
			{
				return _firstIndex;
			}
		}

		internal int LastIndex
		{
			get
			{
				return this._lastIndex;
			}
		}

		internal Encoding.Item[] Content
		{
			get
			{
				return _content;
			}
		}

		internal int Count
		{
			get
			{
				return _size;
			}
		}

		// Methods:
		internal int CharCode(char ch)
		{
			Encoding.Item item = _hash.Value((int)ch);
			if (item != null)
			{
				return item.Code;
			}
			return -1;
		}

		internal int Add(char ch, string name)
		{
			// Codes run 65..90, then jump to 97..122, skipping the six codes from 91 to 96. For
			// example, the 27th Add moves from 90 to 91, bumps to 97 and returns 97.
			this._lastIndex++;
			if (this._lastIndex == 91)
			{
				this._lastIndex += 6;
			}
			Encoding.Item item = new Encoding.Item(this._lastIndex, name);
			// Callers must check Full first. The 53rd Add would index past the 52-slot array and
			// throw.
			this._content[_size] = item;
			_size++;
			// A char added twice gets a new code and a second slot, and the hash then points at
			// the newer item.
			this._hash.Add((int)ch, item);
			return this._lastIndex;
		}

		internal bool Contains(char ch)
		{
			return _hash.Contains((int)ch);
		}

		// Indicates that encoding is full.
		internal bool Full
		{
			get
			{
				return _size >= 52;
			}
		}

		// Overrides Object.
		protected override void WriteBody(IOutputStream stream)
		{
			// Write encoding body.
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			Dictionary.EntryCollection entries = dictionary.Content;
			// Type.
			entries.Add(new Name("Type"), new Name("Encoding"));
			// Windwos ANSI encoding.
			entries.Add(new Name("BaseEncoding"), new Name("WinAnsiEncoding"));
			// Only if differences exist.
			if (_size > 0)
			{
				// Array of differences since WinAnsi encoding.
				Atoms.Array content = new Atoms.Array();
				content.WrapBound = 16;
				content.Content.Add(new Integer(_firstIndex));
				for (int i = 0; i < _size; i++)
				{
					// The chars after upcase letters.
					if (i == 26)
					{
						content.Content.Add(new Integer(97));
					}
					Encoding.Item item = _content[i];
					if (item != null)
					{
						content.Content.Add(new Name(item.Name));
					}
				}
				entries.Add(new Name("Differences"), content);
			}
			// Write body.
			dictionary.Write(stream);
		}
	}
}
