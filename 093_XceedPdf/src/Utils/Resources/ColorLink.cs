/*
 * Pairs a name with a drawing color; the parameterless constructor gives an empty name and a
 * transparent color, and Equals matches by name alone.
 */
using System;

namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Summary description for ColorLink.
	/// </summary>
	internal class ColorLink
	{
		internal ColorLink()
			: this( "", Xceed.Drawing.Color.Transparent )
		{
		}

		internal ColorLink( string name, Xceed.Drawing.Color color )
		{
			_name	= name;
			_color	= color;
		}

		internal string	Name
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

		internal Xceed.Drawing.Color	Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		// Do the 2 names match
		internal bool	Equals( string name )
		{
			// string.Equals is ordinal and case-sensitive, so "Red" and "red" differ; a null
			// stored name never matches, not even a null argument.
			if( _name != null && _name.Equals( name ) )
				return true;
			return false;
		}

		private string					_name;
		private Xceed.Drawing.Color		_color;
	}
}
