/*
 * Connection-protocol exception for a refused channel open that keeps the channel type and the
 * server's failure payload. The first constructor fills its message from the payload: {0} is the
 * channel type, {1} is RecipientChannel shown as Local #, {2} is ReasonCode and {3} is
 * Description. The other constructors take a caller's format instead, and every constructor ends
 * in Initialize.
 */
using System;

using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class SSHOpenChannelFailedException : SSHConnectionProtocolException
  {
    private const string DefaultMessageFormat = "Channel open type {0} failed. Local #{1}. Reason {2}: {3}";

    protected ChannelOpenFailurePayload ChannelOpenFailurePayloadInternal;
    protected string ChannelTypeInternal;

    public SSHOpenChannelFailedException( string channelType, ChannelOpenFailurePayload channelOpenFailurePayload ) :
      base( DefaultMessageFormat, channelType, channelOpenFailurePayload.RecipientChannel, channelOpenFailurePayload.ReasonCode, channelOpenFailurePayload.Description )
    {
      Initialize( channelType, channelOpenFailurePayload );
    }

    public SSHOpenChannelFailedException( string channelType, ChannelOpenFailurePayload channelOpenFailurePayload, string format, params object[] args )
      : base( format, args )
    {
      Initialize( channelType, channelOpenFailurePayload );
    }

    public SSHOpenChannelFailedException( string channelType, ChannelOpenFailurePayload channelOpenFailurePayload, Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
      Initialize( channelType, channelOpenFailurePayload );
    }

    /// <summary>
    /// Throws ArgumentNullException for a null payload, so a constructed exception always exposes a
    /// non-null ChannelOpenFailurePayload.
    /// </summary>
    private void Initialize( string channelType, ChannelOpenFailurePayload channelOpenFailurePayload )
    {
      if( channelOpenFailurePayload == null )
        throw new ArgumentNullException( "channelOpenFailurePayload" );

      ChannelTypeInternal = channelType;
      ChannelOpenFailurePayloadInternal = channelOpenFailurePayload;
    }

    public ChannelOpenFailurePayload ChannelOpenFailurePayload
    {
      get { return ChannelOpenFailurePayloadInternal; }
    }

    public string ChannelType
    {
      get { return ChannelTypeInternal; }
    }
  }
}
