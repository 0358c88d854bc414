using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// Provides data for the <see cref="F:Xceed.Ftp.FtpClient.CertificateRequired"/> event.
	/// </summary>

	public class CertificateRequiredEventArgs : EventArgs
	{
		#region Private Members

		private Certificate m_certificate = null;

		#endregion Private Members

		#region Constructors

		/// <summary>
		/// The certificate may be null; a handler can supply one by setting the property.
		/// </summary>
		internal CertificateRequiredEventArgs( Certificate certificate )
		{
			m_certificate = certificate;
		}

		#endregion Constructors
		#region Public Properties

		/// <summary>
		/// Gets or sets a <see cref="T:Xceed.Ftp.Certificate"/> that represents the Secure Sockets Layer (SSL) certificate with which to send the security information. 
		/// </summary>

		public Certificate Certificate
		{
			get
			{
				return m_certificate;
			}
			set
			{
				m_certificate = value;
			}
		}

		#endregion Public Properties
	}
}
