using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// This EventArgs instance can be passed to an EventHandler attached to the
	/// ReplyReceived event of the Client class.
	/// </summary>
	public class ReplyReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the FtpReply object that can be used to read the Reply Code and/or the Reply String for the
		/// event that occured.
		/// </summary>
		public Xceed.Ftp.FtpReply Reply
		{
			get
			{
				return m_reply;
			}
		}

		/// <summary>
		/// The reply is stored as given with no null check.
		/// </summary>
		internal ReplyReceivedEventArgs( Xceed.Ftp.FtpReply reply )
		{
			m_reply = reply;
		}


		// The FtpReply instance wrapping the reply.
		private Xceed.Ftp.FtpReply m_reply;
	}
}
