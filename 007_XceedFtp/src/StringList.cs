using System;
using System.IO;
using System.Text;
using Xceed.Utils.Collections;

namespace Xceed.Ftp
{
	/// <summary>
	/// This class wraps a strongly typed collection of string and follows the rest of the Framework recommendations for collections.
	/// </summary>
	public class StringList : ListBase
	{
		public override bool IsFixedSize
		{
			get
			{
				return m_fixedSize;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return m_readOnly;
			}
		}

		/// <summary>
		/// Finds (using the Equals method) the specified string value within this list. 
		/// </summary>
		/// <param name="value">The string to search for. Cannot contain any line feed ('\n') or carriage return ('\r') characters.</param>
		/// <returns>true if 'value' is found within this collection, false otherwise.</returns>
		public bool Contains( string value )
		{
			if( value != null && value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 )
			{
				throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
			}

			return ListContains( value );
		}

		/// <summary>
		/// Finds (using the Equals method) the specified string value within this list.
		/// </summary>
		/// <param name="value">The string to search for. Cannot contain any line feed ('\n') or carriage return ('\r') characters.</param>
		/// <returns>The 0-based index where the specified string value was found. If the value is not found, -1 is returned.</returns>
		public int IndexOf( string value )
		{
			if( value != null && value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 )
			{
				throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
			}

			return ListIndexOf( value );
		}

		/// <summary>
		/// Gets or sets a string element within this StringList at the specified position.
		/// </summary>
		/// <param name="index">The 0-based index of the string to get or set.</param>
		/// <returns>The string at the specified position.</returns>
		/// <remarks>
		/// Set value: The string to set at the specified position. Cannot contain any line feed ('\n') or carriage return ('\r') characters.
		/// </remarks>
		public string this[ int index ]
		{
			get
			{
				return (string)ListGetItem( index );
			}
			set
			{
				if( value != null && value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 )
				{
					throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
				}

				ListSetItem( index, value );
			}
		}

		/// <summary>
		/// Removes the string element at the specified position in this StringList.
		/// </summary>
		/// <param name="index">The 0-based index of the string to remove.</param>
		public void RemoveAt( int index )
		{
			ListRemoveAt( index );
		}

		/// <summary>
		/// Inserts a string element at the specified index. The following elements will be shifted to accomodate the insertion.
		/// </summary>
		/// <param name="index">The 0-based index where the string should be inserted.</param>
		/// <param name="value">The string to insert. Cannot contain any line feed ('\n') or carriage return ('\r') characters.</param>
		public void Insert( int index, string value )
		{
			if( value != null && value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 )
			{
				throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
			}

			ListInsert( index, value );
		}

		/// <summary>
		/// Removes the first occurence of a specific string (using the Equals method) in this StringList. If the value is not found, nothing is done.
		/// </summary>
		/// <param name="value">The string to remove. Cannot contain any line feed ('\n') or carriage return ('\r') characters.</param>
		public void Remove( string value )
		{
			if( value != null && value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 )
			{
				throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
			}

			ListRemove( value );
		}

		/// <summary>
		/// Resets the content of this StringList and sets its count to 0 (zero), or in the case of IsFixedList == true, set all entries to an empty string (String.Empty).
		/// </summary>
		public void Clear()
		{
			// A fixed-size list keeps its count and blanks every entry instead, which still fails
			// if the list is read-only.
			if( IsFixedSize )
			{
				for( int i = 0; i < this.Count; i++ )
				{
					this[ i ] = String.Empty;
				}

				return;
			}

			ListClear();
		}

		/// <summary>
		/// The default list is neither fixed-size nor read-only.
		/// </summary>
		internal StringList()
			: base()
		{
		}

		internal StringList( bool fixedSize, bool readOnly )
			: base()
		{
			m_fixedSize = fixedSize;
			m_readOnly = readOnly;
		}

		/// <summary>
		/// Flags are set after Add, so the initial content can be loaded even when the list is
		/// created read-only.
		/// </summary>
		internal StringList( string value, bool fixedSize, bool readOnly )
			: base()
		{
			this.Add( value );
			m_fixedSize = fixedSize;
			m_readOnly = readOnly;
		}

		internal StringList( string value )
			: this( value, true, true )
		{
		}

		internal StringList( string[] values, bool fixedSize, bool readOnly )
			: base()
		{
			this.AddRange( values );
			m_fixedSize = fixedSize;
			m_readOnly = readOnly;
		}

		internal StringList( string[] values )
			: this( values, true, true )
		{
		}

		internal StringList( StringList template )
			: base( template )
		{
		}

		/// <summary>
		/// Adds the value as one entry without splitting; HttpReply uses it to keep empty lines,
		/// which Add would drop.
		/// </summary>
		internal int AddOne( string value )
		{
			return ListAdd( value );
		}

		/// <summary>
		/// Splits the value on CR, LF or CRLF and adds each line; returns the index of the first
		/// one, or -1 if the value is empty. A null value throws in StringReader.
		/// </summary>
		public int Add( string value )
		{
			int result = -1;

			using( StringReader reader = new StringReader( value ) )
			{
				string line = null;

				while( ( line = reader.ReadLine() ) != null )
				{
					int index = ListAdd( line );

					if( result == -1 )
						result = index;
				}
			}

			return result;
		}

		public void AddRange( string[] values )
		{
			foreach( string value in values )
			{
				this.Add( value );
			}
		}

		/// <summary>
		/// Gets the content of this StringList as a string where lines are terminated by "\x0D\x0A".
		/// </summary>
		public override string ToString()
		{
			int allocLength = 0;
			object[] strings = this.Array;

			// estimate how much space we need to allocate
			for( int i = 0; i < this.Count; i++ )
			{
				allocLength += ( (string)strings[ i ] ).Length + 2;
			}

			StringBuilder builder = new StringBuilder( allocLength );

			for( int i = 0; i < this.Count; i++ )
			{
				builder.Append( (string)strings[ i ] );
				builder.Append( '\r' );
				builder.Append( '\n' );
			}

			return builder.ToString();
		}

		internal void Freeze()
		{
			m_fixedSize = true;
			m_readOnly = true;
		}

		/// <summary>
		/// Every insertion path in the base list checks here, so non-string objects are refused
		/// whichever way they arrive.
		/// </summary>
		protected override void OnValidate( object value )
		{
			base.OnValidate( value );

			if( !( value is string ) )
			{
				throw new ArgumentException( "Only string types can be added to a StringList.", "value" );
			}
		}

		private bool m_fixedSize;
		private bool m_readOnly;
	}
}
