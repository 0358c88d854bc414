using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// The EventArg passed to any EventHandler attached to the Client's MultipleFilesTransferError event.
	/// </summary>
	public class MultipleFileTransferErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Specifies the action to take depending on the error in a multiple files transfer.
		/// </summary>
		public MultipleFileTransferErrorAction Action
		{
			get
			{
				return m_action;
			}
			// Rejects numeric values that have no named member, since a cast can produce any
			// integer.
			set
			{
				if( !Enum.IsDefined( typeof(MultipleFileTransferErrorAction), value ) )
				{
					throw new ArgumentException( "Unknown MutlipleFileTransferErrorAction value.", "Action" );
				}

				m_action = value;
			}
		}

		/// <summary>
		/// Gets the name of the local item involved in the failed transfer.
		/// </summary>
		public string LocalItemName
		{
			get
			{
				return m_localItemName;
			}
		}

		/// <summary>
		/// Gets the name of the remote item involved in the failed transfer.
		/// </summary>
		public string RemoteItemName
		{
			get
			{
				return m_remoteItemName;
			}
		}

		/// <summary>
		/// Gets the type of the remote file system item.
		/// </summary>
		public FtpItemType RemoteItemType
		{
			get
			{
				return m_remoteItemType;
			}
		}

		/// <summary>
		/// Gets the exception that was thrown during the transfer.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return m_exception;
			}
		}


		/// <summary>
		/// All names and the exception are required, and the item type must be a defined enum
		/// value; Action starts at the enum's default value.
		/// </summary>
		internal MultipleFileTransferErrorEventArgs( string localItemName, string remoteItemName, FtpItemType remoteItemType, Exception except )
			: base()
		{
			if( localItemName == null )
				throw new ArgumentNullException( "localItemName" );

			if( remoteItemName == null )
				throw new ArgumentNullException( "remoteItemName" );

			if( except == null )
				throw new ArgumentNullException( "except" );

			if( !Enum.IsDefined( typeof(FtpItemType), remoteItemType ) )
				throw new ArgumentException( "Invalid remote item type.", "remoteItemType" );

			m_localItemName = localItemName;
			m_remoteItemName = remoteItemName;
			m_remoteItemType = remoteItemType;
			m_exception = except;
		}


		// The action to take.
		private MultipleFileTransferErrorAction m_action;

		// The name to the remote item.
		private string m_remoteItemName = String.Empty;

		// The name to the local item.
		private string m_localItemName = String.Empty;

		// The remote item type.
		private FtpItemType m_remoteItemType;

		// The exception.
		private Exception m_exception;
	}
}
