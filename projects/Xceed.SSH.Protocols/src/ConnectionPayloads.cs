using System;
using System.IO;
using System.Text;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// A channel message whose fields after the recipient channel SSHFieldsPayload sizes.
  /// </summary>
  public abstract class ChannelFieldsPayload : ChannelPayload
  {
    /// <summary>
    /// The size is found by writing the whole payload into a scratch stream and counting the bytes,
    /// so every size query costs a full serialization, including any PrepareFields call.
    /// </summary>
    protected override int DoGetCurrentSize()
    {
      return this.DoWrite( new MemoryStream() );
    }
  }

  public class GlobalRequestPayload : SSHFieldsPayload
  {
    public string RequestName = string.Empty;
    public bool WantReply;
    public byte[] RequestFields = new byte[ 0 ];

    public override byte ID
    {
      get { return 80; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.RequestName = ReadString( stream, ref count );
      this.WantReply = SSHBool.Read( stream, ref count );
      // Everything after the want-reply flag is kept raw as the request's own fields, so the
      // stream given must end exactly where this payload ends.
      MemoryStream rest = new MemoryStream();
      stream.CopyTo( rest );
      this.RequestFields = rest.ToArray();
    }

    protected override int DoWrite( Stream stream )
    {
      // The raw fields follow the name and flag unchanged, so a request that was read writes back
      // the same bytes.
      return WriteString( this.RequestName, stream ) + SSHBool.Write( this.WantReply, stream ) + SSHByte.Write( this.RequestFields, 0, this.RequestFields.Length, stream );
    }
  }

  public class RequestFailurePayload : SSHFieldsPayload
  {
    public override byte ID
    {
      get { return 82; }
    }
  }

  /// <summary>
  /// SSH_MSG_CHANNEL_OPEN (RFC 4254 section 5.1).
  /// </summary>
  public class ChannelOpenPayload : SSHFieldsPayload
  {
    public string ChannelType = string.Empty;
    public int SenderChannel;
    public int InitialWindowSize;
    public int MaximumPacketSize;

    public override byte ID
    {
      get { return 90; }
    }

    protected override int DoWrite( Stream stream )
    {
      // The three counts go out as uint32 in this order: sender channel, initial window, maximum
      // packet size.
      return SSHString.Write( this.ChannelType, Encoding.ASCII, stream ) + SSHUInt32.Write( this.SenderChannel, stream )
        + SSHUInt32.Write( this.InitialWindowSize, stream ) + SSHUInt32.Write( this.MaximumPacketSize, stream );
    }
  }

  public class ChannelOpenConfirmationPayload : ChannelFieldsPayload
  {
    public int SenderChannel;
    public int InitialWindowSize;
    public int MaximumPacketSize;

    public override byte ID
    {
      get { return 91; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      // The base reads the recipient channel first, which keeps the wire order; the fields after
      // it must follow in the same order on write.
      base.DoRead( stream, ref count );
      this.SenderChannel = SSHUInt32.Read( stream, ref count );
      this.InitialWindowSize = SSHUInt32.Read( stream, ref count );
      this.MaximumPacketSize = SSHUInt32.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return base.DoWrite( stream ) + SSHUInt32.Write( this.SenderChannel, stream ) + SSHUInt32.Write( this.InitialWindowSize, stream ) + SSHUInt32.Write( this.MaximumPacketSize, stream );
    }
  }

  public class ChannelOpenFailurePayload : ChannelFieldsPayload
  {
    public int ReasonCode;
    public string Description = string.Empty;
    public string LanguageTag = string.Empty;

    public override byte ID
    {
      get { return 92; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      base.DoRead( stream, ref count );
      this.ReasonCode = SSHUInt32.Read( stream, ref count );
      // The description is UTF-8 text, while the language tag is read as ASCII.
      this.Description = SSHString.Read( stream, Encoding.UTF8, ref count );
      this.LanguageTag = SSHString.Read( stream, Encoding.ASCII, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return base.DoWrite( stream ) + SSHUInt32.Write( this.ReasonCode, stream ) + SSHString.Write( this.Description, Encoding.UTF8, stream ) + SSHString.Write( this.LanguageTag, Encoding.ASCII, stream );
    }
  }

  public class ChannelWindowAdjustPayload : ChannelFieldsPayload
  {
    public int BytesToAdd;

    public override byte ID
    {
      get { return 93; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      base.DoRead( stream, ref count );
      // The wire value is unsigned, so anything above int.MaxValue is held here as a negative int;
      // the receiver casts it back to uint before using it.
      this.BytesToAdd = SSHUInt32.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return base.DoWrite( stream ) + SSHUInt32.Write( this.BytesToAdd, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_CHANNEL_REQUEST (RFC 4254 section 5.4): the type, want-reply, then the fields of
  /// the type as written.
  /// </summary>
  public class ChannelRequestPayload : ChannelFieldsPayload
  {
    public string RequestType = string.Empty;
    public bool WantReply;
    public byte[] RequestFields = new byte[ 0 ];

    public override byte ID
    {
      get { return 98; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      base.DoRead( stream, ref count );
      this.RequestType = SSHString.Read( stream, Encoding.ASCII, ref count );
      this.WantReply = SSHBool.Read( stream, ref count );
      MemoryStream rest = new MemoryStream();
      stream.CopyTo( rest );
      this.RequestFields = rest.ToArray();
    }

    protected override int DoWrite( Stream stream )
    {
      // Subclasses rebuild RequestFields from their own properties on every write, size queries
      // included, so changing those properties after construction is picked up.
      this.PrepareFields();
      return base.DoWrite( stream ) + SSHString.Write( this.RequestType, Encoding.ASCII, stream ) + SSHBool.Write( this.WantReply, stream )
        + SSHByte.Write( this.RequestFields, 0, this.RequestFields.Length, stream );
    }

    protected virtual void PrepareFields()
    {
    }
  }

  /// <summary>
  /// The "env" request (RFC 4254 section 6.4).
  /// </summary>
  public class ChannelRequestEnvironmentVariablePayload : ChannelRequestPayload
  {
    public string VariableName = string.Empty;
    public string VariableValue = string.Empty;

    public ChannelRequestEnvironmentVariablePayload()
    {
      // The type is fixed here; reading a request into this object would replace it with whatever
      // the server sent.
      this.RequestType = "env";
    }

    protected override void PrepareFields()
    {
      // The "env" fields are the name and then the value, each as a length-prefixed UTF-8 string.
      MemoryStream fields = new MemoryStream();
      SSHString.Write( this.VariableName, Encoding.UTF8, fields );
      SSHString.Write( this.VariableValue, Encoding.UTF8, fields );
      this.RequestFields = fields.ToArray();
    }
  }

  public class ChannelSuccessPayload : ChannelPayload
  {
    public override byte ID
    {
      get { return 99; }
    }
  }
}
