/*
 * Builds the FTP ALLO command, which carries a file size and an optional record size. A record
 * size of -1 means "none" and drops the R clause. Both values are checked at construction, copied
 * by GetCopy through the protected copy constructor, and formatted with the invariant culture in
 * ToString.
 */
using System;
using System.Globalization;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class AllocateFtpCommand : FtpCommand
  {
    private long m_maxFileSize;
    /// <summary>
    /// -1 means no record size was given; the constructors accept -1 or any non-negative value.
    /// </summary>
    private long m_maxRecordSize = -1;

    #region Constructors

    public AllocateFtpCommand( long maxFileSize, long maxRecordSize )
    {
      if( maxFileSize < 0 )
        throw new ArgumentException( "The maximum file size cannot be negative.", "maxFileSize" );
      if( maxRecordSize < -1 )
        throw new ArgumentException( "The maximum record size cannot be less than -1.", "maxRecordSize" );

      m_maxFileSize = maxFileSize;
      m_maxRecordSize = maxRecordSize;
    }

    /// <summary>
    /// Omits the record size by passing the -1 value.
    /// </summary>
    public AllocateFtpCommand( long maxFileSize )
      : this( maxFileSize, -1 )
    {
    }

    protected AllocateFtpCommand( AllocateFtpCommand template )
      : base( template )
    {
      m_maxFileSize = template.m_maxFileSize;
      m_maxRecordSize = template.m_maxRecordSize;
    }

    #endregion

    #region Properties

    public long MaxFileSize
    {
      get
      {
        return m_maxFileSize;
      }
    }

    public long MaxRecordSize
    {
      get
      {
        return m_maxRecordSize;
      }
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new AllocateFtpCommand( this );
    }

    public override string ToString()
    {
      // Invariant culture keeps the number's text independent of the current thread culture.
      var nCommand = "ALLO " + m_maxFileSize.ToString( CultureInfo.InvariantCulture );

      // Example: size 4096 with record size 128 yields "ALLO 4096 R 128", while size 4096 with -1
      // yields only "ALLO 4096".
      if( m_maxRecordSize != -1 )
      {
        nCommand += " R " + m_maxRecordSize.ToString( CultureInfo.InvariantCulture );
      }

      return nCommand;
    }
  }
}
