/*
 ########################################################################################################################################
 ################################################################################ Name Scanner ##########################################
*/

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Matches a fixed name one character per Process call, using the active, accepted and position
	/// state inherited from Scanner.
	/// </summary>
	internal class NameScanner : Scanner
	{
		#region Constructors

		internal NameScanner() : this( (string) null, ' ' )
		{
		}

		/// <summary>
		/// The char goes into the inherited _ch field.
		/// </summary>
		internal NameScanner( string name, char ch )
		{
			_name = name;
			_ch = ch;
		}

		#endregion

		#region Properties

		internal string Name
		{
			get
			{ return _name; }

			set
			{ _name = value; }
		}

		#endregion

		#region Internal Methods Members
		
		/// <summary>
		/// A mismatch stops scanning without acceptance. A match continues, or accepts on the
		/// name's last character. Example: name "amp" fed 'a', 'm', 'p' stays active twice, then
		/// accepts and goes inactive, so no further index is read.
		/// </summary>
		internal override void Process( char ch )
		{
			if( _active )
			{
				_active = false;
				_accepted = false;

				char target = _name[ _position ];

				_position++;

				if( ch == target )
				{
					if( _position == _name.Length )
					{
						_accepted = true;
					}
					else
					{
						_active = true;
					}
				}
			}
		}

		#endregion

		#region Private Fields

		private string _name;

		#endregion
	}
}
