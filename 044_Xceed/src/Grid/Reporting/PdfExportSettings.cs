/*
 * Holds PDF export options: an encryption password and a compression flag. The two mark "set"
 * differently. The password counts as defined whenever it is non-empty, so assigning an empty
 * string is the same as resetting it. UseCompression keeps a separate flag that any assignment
 * turns on, even an assignment of false. Null passwords are rejected, so the length check always
 * has a string to test.
 */
using System;

// PdfExportSettings controls how the report should be exported
// to a PDF file or to a fragment of binary PDF data.

namespace Xceed.Grid.Reporting
{
  public class PdfExportSettings : ExportSettings
  {
    #region Constructors

    public PdfExportSettings() { }

    #endregion

    #region EncryptionPassword Property, IsEncryptionPasswordDefined and ResetEncryptionPassword Method

    public string EncryptionPassword
    {
      get
      {
        return m_encryptionPassword;
      }

      set
      {
        if( value == null )
          throw new ArgumentNullException( "EncryptionPassword" );

        m_encryptionPassword = value;
      }
    }

    public bool IsEncryptionPasswordDefined
    {
      get
      {
        return ( m_encryptionPassword.Length > 0 );
      }
    }

    public void ResetEncryptionPassword()
    {
      m_encryptionPassword = string.Empty;
    }

    #endregion

    #region UseCompression Property, IsUseCompressionDefine and ResetUseCompression

    public bool UseCompression
    {
      get
      {
        return m_useCompression;
      }

      set
      {
        m_useCompression = value;
        m_isUseCompressionDefined = true;
      }
    }

    public bool IsUseCompressionDefined
    {
      get
      {
        return m_isUseCompressionDefined;
      }
    }

    public void ResetUseCompression()
    {
      // Restores the false default and clears the defined flag, so the settings read as untouched
      // again.
      m_useCompression = false;
      m_isUseCompressionDefined = false;
    }

    #endregion

    private bool m_useCompression = false;
    private bool m_isUseCompressionDefined = false;
    private string m_encryptionPassword = string.Empty;
  }
}
