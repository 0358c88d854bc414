/*
 * Writes trace text to an optional TextWriter and does nothing while no writer is set. Every write
 * is flushed at once. A writer that has been disposed is silently ignored, and any other writer
 * failure is rethrown as FtpException.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Xceed.Ftp.Engine
{
  internal class FtpTracing
  {
    public FtpTracing( TextWriter writer )
    {
      m_writer = writer;
    }

    public void Write( string format, params object[] args )
    {
      if ( m_writer != null )
      {
        try
        {
          // With no arguments the text is written as is, so braces in it are not read as format
          // items.
          if ( args.Length == 0 )
            m_writer.Write( format );
          else
            m_writer.Write( format, args );

          m_writer.Flush();
        }
        catch ( ObjectDisposedException )
        {
        }
        catch ( Exception except )
        {
          throw new FtpException( "An error occurred while writing to the tracing TextWriter.", except );
        }
      }
    }

    public void WriteLine( string format, params object[] args )
    {
      if ( m_writer != null )
      {
        try
        {
          if ( args.Length == 0 )
            m_writer.WriteLine( format );
          else
            m_writer.WriteLine( format, args );

          m_writer.Flush();
        }
        catch ( ObjectDisposedException )
        {
        }
        catch ( Exception except )
        {
          throw new FtpException( "An error occurred while writing to the tracing TextWriter.", except );
        }
      }
    }

    /// <summary>
    /// Because of Conditional("DEBUG"), calls compiled without the DEBUG symbol are removed
    /// entirely, including the evaluation of their arguments.
    /// </summary>
    [Conditional( "DEBUG" )]
    public void DebugWriteLine( string format, params object[] args )
    {
      if ( m_writer != null )
      {
        try
        {
          if ( args.Length == 0 )
            m_writer.WriteLine( format );
          else
          {
            string temp = String.Format( format, args );
            m_writer.WriteLine( temp );
          }

          m_writer.Flush();
        }
        catch ( ObjectDisposedException )
        {
        }
        catch ( Exception except )
        {
          throw new FtpException( "An error occurred while writing to the tracing TextWriter.", except );
        }
      }
    }

    public void WriteLine()
    {
      if ( m_writer != null )
      {
        try
        {
          m_writer.WriteLine();
          m_writer.Flush();
        }
        catch ( ObjectDisposedException )
        {
        }
        catch ( Exception except )
        {
          throw new FtpException( "An error occurred while writing to the tracing TextWriter.", except );
        }
      }
    }

    /// <summary>
    /// Can be replaced, or set to null, at any time to start or stop tracing.
    /// </summary>
    public TextWriter Writer
    {
      get
      {
        return m_writer;
      }
      set
      {
        m_writer = value;
      }
    }

    private TextWriter m_writer;
  }
}
