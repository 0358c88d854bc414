using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// Provides data for the <see cref="F:Xceed.Ftp.FtpClient.CertificateReceived"/> event.
	/// </summary>

	public class CertificateReceivedEventArgs : EventArgs
	{
		#region Private Members

		/// <summary>
		/// Action starts as Accept or Reject from the status and is never left at Ignore by the
		/// constructor.
		/// </summary>
		private Certificate m_certificate = null;
		private VerificationFlags m_flags = VerificationFlags.None;
		private VerificationStatus m_status = VerificationStatus.ValidCertificate;
		private VerificationAction m_action = VerificationAction.Reject;

		#endregion Private Members

		#region Constructors

		/// <summary>
		/// The certificate must not be null; flags and status are stored as given.
		/// </summary>
		internal CertificateReceivedEventArgs( Certificate certificate, VerificationFlags flags, VerificationStatus status )
		{
			if( certificate == null )
				throw new ArgumentNullException( "certificate" );

			m_certificate = certificate;
			m_flags = flags;
			m_status = status;

			// The default action depends on the precomputed verification status.
			// If the certificate is valid, then the default action is to accept it. 
			// Otherwise, the default action is to reject the certificate. 
			if( ( m_status & VerificationStatus.ValidCertificate ) != 0 )
				m_action = VerificationAction.Accept;
			else
				m_action = VerificationAction.Reject;
		}

		#endregion Constructors

		#region Public Properties
		/// <summary>
		/// Gets a <see cref="T:Xceed.Ftp.Certificate"/> that represents the server certificate for which the event data applies.
		/// </summary>

		public Certificate ServerCertificate
		{
			get
			{
				return m_certificate;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="T:Xceed.Ftp.VerificationFlags"/> value that represent the verification flags for the certificate.
		/// </summary>

		public VerificationFlags Flags
		{
			// Warning: Do not check for enum bounds here unless you
			// want to break the user's ability to reject a cert. 
			get
			{
				return m_flags;
			}
			// No range check here, so any combination of flags can be set.
			set
			{
				m_flags = value;
			}
		}

		/// <summary>
		/// Gets a <see cref="T:Xceed.Ftp.VerificationStatus"/> value that represents the verification status of the certificate.
		/// </summary>

		public VerificationStatus Status
		{
			get
			{
				return m_status;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="T:Xceed.Ftp.VerificationAction"/> value that represents the verification action to take for the certificate. 
		/// </summary>
		/// <exception cref="System.ArgumentException">The value used to set the Action property is not a defined VerificationAction.</exception>

		public VerificationAction Action
		{
			get
			{
				return m_action;
			}
			// Unlike Flags, Action accepts only defined values and throws on anything else.
			set
			{
				if( !Enum.IsDefined( typeof( VerificationAction ), value ) )
					throw new ArgumentException( "The verification action is invalid.", "Action" );

				m_action = value;
			}
		}
		#endregion Public Properties
	}
}
