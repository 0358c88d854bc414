using System;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.Ftp
{
	/// <summary>
	/// This class does nothing. Use the <see cref="X509Store"/> class from the .NET Framework instead.
	/// </summary>

	[Obsolete( @"The CertificateStore class is obsolete. Use the X509Store class from the .NET Framework instead.", true )]
	public class CertificateStore
	{
		#region Private Members

		/// <summary>
		/// Only the private constructor sets this store, and nothing in the class reads it.
		/// </summary>
		private X509Store m_innerStore = null;

		#endregion Private Members

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the CertificateStore class.
		/// </summary>

		public CertificateStore()
		{
		}

		/// <summary>
		/// Rejects a null store so the field is never set to null through this path.
		/// </summary>
		private CertificateStore( X509Store innerStore )
		{
			if( innerStore == null )
				throw new ArgumentNullException( "innerStore" );

			m_innerStore = innerStore;
		}
		#endregion Constructors
	}
}
