/*
 * Resolves the machine's OEM text encoding once, from the registry's OEMCP value, and caches it in
 * static fields for later reads.
 */
using System.Text;
using Microsoft.Win32;

namespace Xceed.Utils.Strings
{
  internal class Encoding
  {
    public static System.Text.Encoding OEMEncoding
    {
      get
      {
        if ( !m_codePageSet )
        {
          // Defaults to the US OEM code page
          int codePage = 437;

          // A missing key or a non-numeric value throws here, and the catch leaves code page 437.
          try
          {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(
              @"SYSTEM\CurrentControlSet\Control\Nls\CodePage" );

            codePage = int.Parse( ( string )rk.GetValue( "OEMCP" ) );
          }
          catch
          {
          }

          try
          {
            m_oemEncoding = System.Text.Encoding.GetEncoding( codePage );
          }
          catch
          {
            // If the code page has no encoding on this platform, this falls back to the system
            // default.
            m_oemEncoding = System.Text.Encoding.Default;
          }

          m_codePageSet = true;
        }

        return m_oemEncoding;
      }
    }

    private static System.Text.Encoding m_oemEncoding = System.Text.Encoding.Default;
    private static bool m_codePageSet = false;
  }
}
