using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// Provides data for the <see cref="F:Xceed.Ftp.FtpClient.CommandSent"/> event.
	/// </summary>

	public class CommandSentEventArgs : EventArgs
	{
		#region Private Members

		private string m_command = string.Empty;

		#endregion Private Members

		#region Constructors

		/// <summary>
		/// The command is stored as given, so null is passed through to the Command property.
		/// </summary>
		internal CommandSentEventArgs( string command )
		{
			m_command = command;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the FTP command that has been sent.
		/// </summary>

		public string Command
		{
			get
			{
				return m_command;
			}
		}

		#endregion
	}
}
