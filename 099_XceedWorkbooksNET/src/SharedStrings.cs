/*
 * Keeps shared string entries in a dictionary keyed by an object, each entry pairing its text with
 * an integer id; neither class assigns keys or ids itself.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
	internal class SharedStrings
	{
		internal SharedStrings( )
		{
			m_stringItems = new Dictionary<object, StringItem>( );
		}

		Dictionary<object, StringItem> m_stringItems;
		internal Dictionary<object, StringItem> StringItems
		{
			get
			{
				return m_stringItems;
			}
		}
	}

	internal class StringItem
	{
		internal StringItem( string text, int id )
		{
			this.Text = text;
			this.Id = id;
		}

		internal int Id
		{
			get;
			set;
		}

		internal string Text
		{
			get;
			set;
		}
	}
}
