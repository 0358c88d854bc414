using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.Ftp
{
	/// <summary>
	/// Represents a public key certificate.
	/// </summary>

	public class Certificate : X509Certificate2
	{
		#region Constructors associated with X509Certificate

		/// <summary>
		/// Initializes a new instance of the Certificate class using the specified X509 object.
		/// </summary>
		/// <param name="certificate">A certificate (X509 object).</param>
		/// <exception cref="System.ArgumentNullException">certificate is null.</exception>

		public Certificate( X509Certificate certificate )
			: base( certificate )
		{
		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using a certificate file name and the password required access the certificate data. 
		/// </summary>
		/// <param name="filename">A string that represents a certificate file name.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <exception cref="System.ArgumentNullException">filename is null.</exception>
		/// <exception cref="System.ArgumentException">filename is empty.</exception>
		/// <exception cref="System.IO.FileNotFoundException">The file specified in filename was not found.</exception>

		public Certificate( string filename, SecureString password )
			: base( filename, password )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using a certificate file name and the password required to access the certificate data. 
		/// </summary>
		/// <param name="filename">A string that represents a certificate file name.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <exception cref="System.ArgumentNullException">filename is null.</exception>
		/// <exception cref="System.ArgumentException">filename is empty.</exception>
		/// <exception cref="System.IO.FileNotFoundException">The file specified in filename was not found.</exception>
		/// <remarks>An X509 file name must be a valid X509 (.cer or .pfx) file.</remarks>

		public Certificate( string filename, string password )
			: base( filename, password )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using a certificate file name, the password required to access the certificate data, and a value that defines how and where to import the certificate.
		/// </summary>
		/// <param name="filename">A string that represents a certificate file name.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <param name="flags">A bitwise combination of the enumeration values that control where and how to import the certificate.</param>
		/// <exception cref="System.ArgumentNullException">filename is null.</exception>
		/// <exception cref="System.ArgumentException">filename is empty.</exception>
		/// <exception cref="System.IO.FileNotFoundException">The file specified in filename was not found.</exception>
		/// <remarks>An X509 file name must be a valid X509 (.cer or .pfx) file.</remarks>

		public Certificate( string filename, SecureString password, X509KeyStorageFlags flags )
			: base( filename, password, flags )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using a certificate file name, the password required to access the certificate data, and a value that defines how and where to import the certificate.
		/// </summary>
		/// <param name="filename">A string that represents a certificate file name.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <param name="flags">A bitwise combination of the enumeration values that control where and how to import the certificate.</param>
		/// <exception cref="System.ArgumentNullException">filename is null.</exception>
		/// <exception cref="System.ArgumentException">filename is empty.</exception>
		/// <exception cref="System.IO.FileNotFoundException">The file specified in filename was not found.</exception>
		/// <remarks>An X509 file name must be a valid X509 (.cer or .pfx) file.</remarks>

		public Certificate( string filename, string password, X509KeyStorageFlags flags )
			: base( filename, password, flags )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using an array of unsigned bytes and the password required to access the certificate data.
		/// </summary>
		/// <param name="rawData">An array of unsigned bytes that represents a certificate file.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <exception cref="System.ArgumentNullException">rawData is a null reference.</exception>
		/// <remarks>The raw data must be a valid X509 certificate (.cer or .pfx) file.</remarks>

		public Certificate( byte[] rawData, SecureString password )
			: base( rawData, password )
		{
		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using an array of unsigned bytes and the password required to access the certificate data.
		/// </summary>
		/// <param name="rawData">An array of unsigned bytes that represents a certificate file.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <exception cref="System.ArgumentNullException">rawData is a null reference.</exception>
		/// <remarks>The raw data must be a valid X509 certificate (.cer or .pfx) file.</remarks>

		public Certificate( byte[] rawData, string password )
			: base( rawData, password )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using an array of unsigned bytes, the password required to access the certificate data, and a value that defines how and where to import the certificate.
		/// </summary>
		/// <param name="rawData">An array of unsigned bytes that represents a certificate file.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <param name="flags">A bitwise combination of the enumeration values that control where and how to import the certificate.</param>
		/// <exception cref="System.ArgumentNullException">rawData is a null reference.</exception>
		/// <remarks>The raw data must be a valid X509 certificate (.cer or .pfx) file.</remarks>

		public Certificate( byte[] rawData, SecureString password, X509KeyStorageFlags flags )
			: base( rawData, password, flags )
		{

		}

		/// <summary>
		/// Initializes a new instance of the Certificate class using an array of unsigned bytes, the password required to access the certificate data, and a value that defines how and where to import the certificate.
		/// </summary>
		/// <param name="rawData">An array of unsigned bytes that represents a certificate file.</param>
		/// <param name="password">The password required to access the certificate.</param>
		/// <param name="flags">A bitwise combination of the enumeration values that control where and how to import the certificate.</param>
		/// <exception cref="System.ArgumentNullException">rawData is a null reference.</exception>
		/// <remarks>The raw data must be a valid X509 certificate (.cer or .pfx) file.</remarks>

		public Certificate( byte[] rawData, string password, X509KeyStorageFlags flags )
			: base( rawData, password, flags )
		{

		}
		#endregion
	}
}
