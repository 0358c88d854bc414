using System.Text;

namespace Xceed.Utils.Text
{
	class DefaultUTF8Encoding
	{
		// Encoding that throws exceptions on invalid UTF8 byte sequences.
		public static UTF8Encoding UTF8
		{
			get
			{
				// Unsynchronized check, so concurrent first calls may each create an instance.
				if( m_utf8 == null )
				{
					// false omits the byte-order mark; true makes decoding throw on invalid bytes.
					m_utf8 = new System.Text.UTF8Encoding( false, true );
				}

				return m_utf8;
			}
		}

		private static UTF8Encoding m_utf8;
	}
}
