/*
 * Sends the ABOR command, optionally preceded by two Telnet byte pairs, then calls the channel's
 * AbortFtpCommands. The command serves as its own reply arbiter, choosing which pending reply it
 * claims.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xceed.Ftp;

namespace Xceed.Ftp.Engine
{
	internal class AbortFtpCommand : FtpCommand, FtpCommandChannel.IReceiveReplyArbiter
	{
		public AbortFtpCommand( bool sendTelnetInterruptSignal )
		{
			m_sendTelnetInterruptSignal = sendTelnetInterruptSignal;
		}

		/// <summary>
		/// Copy constructor used by GetCopy; it carries the interrupt flag over to the copy.
		/// </summary>
		protected AbortFtpCommand( AbortFtpCommand template )
			: base( template )
		{
			m_sendTelnetInterruptSignal = template.SendTelnetInterruptSignal;
		}

		public bool SendTelnetInterruptSignal
		{
			get
			{
				return m_sendTelnetInterruptSignal;
			}
			set
			{
				m_sendTelnetInterruptSignal = value;
			}
		}

		/// <summary>
		/// Empty, so aborting this command does nothing.
		/// </summary>
		public override void Abort()
		{
		}

		public override BaseFtpCommand GetCopy()
		{
			return new AbortFtpCommand( this );
		}

		public override string ToString()
		{
			return "ABOR";
		}

		protected override void SendCommand( FtpCommandChannel commandChannel )
		{
			if( commandChannel == null )
				throw new ArgumentNullException( "commandChannel" );

			if( m_sendTelnetInterruptSignal )
			{
				commandChannel.SendBytes( new byte[] { 0xFF, 0xF4 } );

				// Send the DATA MARK part of the Telnet command.
				commandChannel.SendBytes( new byte[] { 0xFF, 0xF2 } );
			}

			// Send the actual ABORT command.
			base.SendCommand( commandChannel );

			// Runs only after ABOR has gone out through base.SendCommand.
			commandChannel.AbortFtpCommands();
		}

		protected override Engine.FtpCommandChannel.IReceiveReplyArbiter GetReceiveReplyArbiter()
		{
			return this;
		}

		#region FtpCommandChannel.IReceiveReplyArbitrer Members

		/// <summary>
		/// Once the reply count reaches clientCount, this claims the last one. Until then, only
		/// client 0 claims reply 0 and every other client gets -1. For example, with clientCount 2
		/// and one reply, client 0 gets 0 and client 1 gets -1; with two replies, each gets 1.
		/// </summary>
		int FtpCommandChannel.IReceiveReplyArbiter.ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel )
		{
			int returnValue = -1;

			if( replies.Count >= clientCount )
			{
				returnValue = clientCount - 1;
			}
			else if( clientIndex == 0 )
			{
				returnValue = 0;
			}

			return returnValue;
		}

		#endregion

		private bool m_sendTelnetInterruptSignal;
	}
}
