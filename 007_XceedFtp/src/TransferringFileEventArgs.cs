using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// The EventArg passed to any EventHandler attached to the Client's TransferringFile event.
	/// </summary>
	public class TransferringFileEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the local filename.
		/// </summary>
		public string LocalFilename
		{
			get
			{
				return m_localFilename;
			}
		}

		/// <summary>
		/// Gets the remote filename.
		/// </summary>
		public string RemoteFilename
		{
			get
			{
				return m_remoteFilename;
			}
		}

		/// <summary>
		/// Both names are required, and a null for either throws before anything is stored.
		/// </summary>
		internal TransferringFileEventArgs( string localFilename, string remoteFilename )
			: base()
		{
			if( localFilename == null )
				throw new ArgumentNullException( "localFilename" );

			if( remoteFilename == null )
				throw new ArgumentNullException( "remoteFilename" );

			m_localFilename = localFilename;
			m_remoteFilename = remoteFilename;
		}


		// The local filename.
		private string m_localFilename = String.Empty;

		// The remote filename.
		private string m_remoteFilename = String.Empty;
	}
}
