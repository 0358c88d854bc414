using System;
using Xceed.SSH.Core;

namespace Xceed.SSH.SFtp
{
  /// <summary>An SFTP exchange that can't go on (channel state, malformed packet).</summary>
  [Serializable]
  public class SFtpIOException : SSHException
  {
    public SFtpIOException( string message )
      : base( message )
    {
    }

    public SFtpIOException( string format, params object[] args )
      : base( format, args )
    {
    }

    /// <summary>
    /// [Serializable] exceptions need this constructor to be deserialized.
    /// </summary>
    protected SFtpIOException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      : base( info, context )
    {
    }
  }

  /// <summary>The server answered a request with an error status.</summary>
  [Serializable]
  public class SFtpStatusResponseException : SFtpIOException
  {
    /// <summary>
    /// The message is built from statusResponse before the body runs, so it must not be null.
    /// </summary>
    public SFtpStatusResponseException( StatusResponsePayload statusResponse, string operation, string path )
      : base( "The SFTP server refused {0} '{1}': {2} ({3}).", operation, path, statusResponse.Code, statusResponse.Message )
    {
      this.StatusResponse = statusResponse;
    }

    protected SFtpStatusResponseException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
      : base( info, context )
    {
    }

    public StatusResponsePayload StatusResponse { get; private set; }
  }
}
