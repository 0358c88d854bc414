using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// Writes the trace lines to the external writer set by the application, each line prefixed
  /// with a timestamp when a format is set; with no writer, nothing is written.
  /// </summary>
  public class DefaultSSHTraceWriter : ISSHTraceWriter
  {
    private readonly object m_lock = new object();
    private TextWriter m_writer;

    public DefaultSSHTraceWriter( TextWriter writer )
    {
      m_writer = writer;
    }

    public TextWriter ExternalTextWriter
    {
      get { return m_writer; }
      set { m_writer = value; }
    }

    public string TimestampFormat { get; set; }

    public IFormatProvider TimestampFormatProvider { get; set; }

    public bool TimestampUTC { get; set; }

    public void WriteLine( string format, params object[] args )
    {
      // Read once into a local so a writer swapped by another thread mid-call isn't mixed with
      // this one.
      TextWriter writer = m_writer;

      if( writer == null )
        return;

      // Without args the format is written as is, so braces in plain text don't throw.
      string line = ( ( args == null ) || ( args.Length == 0 ) ) ? format : string.Format( CultureInfo.InvariantCulture, format, args );
      Exception exception;
      // A bad timestamp format gives no prefix instead of an error; the exception is dropped.
      string timestamp = this.TestTimestamp( DateTime.Now, out exception );

      // One lock for prefix, line and flush keeps lines from two threads from interleaving.
      lock( m_lock )
      {
        // A writer the application disposed silences the trace instead of failing the caller.
        try
        {
          if( !string.IsNullOrEmpty( timestamp ) )
            writer.Write( timestamp + " " );

          writer.WriteLine( line );
          writer.Flush();
        }
        catch( ObjectDisposedException )
        {
        }
      }
    }

    public void Assert( bool condition, string message )
    {
      if( !condition )
        this.WriteLine( "ASSERTION FAILED: {0}", message );
    }

    public string TestTimestamp( DateTime dateTime, out Exception exception )
    {
      exception = null;

      if( string.IsNullOrEmpty( this.TimestampFormat ) )
        return string.Empty;

      try
      {
        if( this.TimestampUTC )
          dateTime = dateTime.ToUniversalTime();

        // Without a provider the timestamp uses the invariant culture.
        return dateTime.ToString( this.TimestampFormat, this.TimestampFormatProvider ?? CultureInfo.InvariantCulture );
      }
      catch( Exception ex )
      {
        exception = ex;
        return string.Empty;
      }
    }
  }
}
