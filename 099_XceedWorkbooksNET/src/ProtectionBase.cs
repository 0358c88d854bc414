/*
 * Password protection data shared by workbook and worksheet protection: hash, salt, spin count and
 * algorithm name, which defaults to SHA-512.
 */
using System;

namespace Xceed.Workbooks.NET
{
  public class ProtectionBase
  {
    private string m_algorithmName = DefaultAlgorithmName;

    internal const string DefaultAlgorithmName = "SHA-512";
    internal string AlgorithmName
    {
      get { return m_algorithmName; }
      set
      {
        // Null or empty is accepted and stored as given, and any other name than SHA-512 throws.
        if( (!string.IsNullOrEmpty( value ) ) && ( value != DefaultAlgorithmName ) )
          throw new InvalidOperationException( "Worksheets currently support only the SHA-512 protection algorithm." );

        m_algorithmName = value;
      }
    }

    internal string Hash { get; set; }
    internal string Salt { get; set; }
    internal int SpinCount { get; set; }
  }
}
