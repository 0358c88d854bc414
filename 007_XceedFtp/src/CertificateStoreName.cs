using System;

namespace Xceed.Ftp
{
	/// <summary>
	/// This class does nothing. 
	/// </summary>

	[Obsolete( @"The CertificateStore class is obsolete. Use the X509Store class from the .NET Framework instead.", true )]
	public sealed class CertificateStoreName
	{
		/// <summary>
		/// A private constructor keeps the class from being created, as it holds only static names.
		/// </summary>
		private CertificateStoreName()
		{
		}

		/// <summary>
		/// This field does nothing.
		/// </summary>

		public static string CAStore
		{
			// Each name is returned as a fixed string and is used by nothing in this class.
			get
			{
				return "CA";
			}
		}

		/// <summary>
		/// This field does nothing.
		/// </summary>

		public static string MyStore
		{
			get
			{
				return "My";
			}
		}

		/// <summary>
		/// This field does nothing.
		/// </summary>

		public static string RootStore
		{
			get
			{
				return "Root";
			}
		}

		/// <summary>
		/// This field does nothing.
		/// </summary>

		public static string TrustStore
		{
			get
			{
				return "Trust";
			}
		}
	}
}
