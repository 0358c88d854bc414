using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// TYPE A [N|T|C] or TYPE I; on success the channel's data format takes the representation, so
  /// the next data streams translate line endings (ASCII) or not (binary).
  /// </summary>
  internal class TypeFtpCommand : FtpCommand
  {
    public TypeFtpCommand( RepresentationType representationType )
      : this( representationType, RepresentationTypeOption.Default )
    {
    }

    public TypeFtpCommand( RepresentationType representationType, RepresentationTypeOption option )
    {
      // Enum.IsDefined rejects integers cast to the enum outside its declared values, so ToString
      // never meets an unknown type or option.
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Invalid enumeration value.", "representationType" );

      if( !Enum.IsDefined( typeof( RepresentationTypeOption ), option ) )
        throw new ArgumentException( "Invalid enumeration value.", "option" );

      m_representationType = representationType;
      m_option = option;
    }

    protected TypeFtpCommand( TypeFtpCommand template )
      : base( template )
    {
      m_representationType = template.m_representationType;
      m_option = template.m_option;
    }

    public RepresentationType RepresentationType
    {
      get
      {
        return m_representationType;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new TypeFtpCommand( this );
    }

    public override string ToString()
    {
      // Binary takes no format option; the stored option is ignored for it.
      if( m_representationType == RepresentationType.Binary )
        return "TYPE I";

      switch( m_option )
      {
        case RepresentationTypeOption.NonPrint:
          return "TYPE A N";

        case RepresentationTypeOption.TelnetFormatEffectors:
          return "TYPE A T";

        case RepresentationTypeOption.CarriageControl:
          return "TYPE A C";

        // RepresentationTypeOption.Default sends TYPE A with no option letter.
        default:
          return "TYPE A";
      }
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      // Set only after a success reply, so a refused TYPE leaves the channel's format, and the
      // line-ending translation of the next data streams, as it was.
      commandChannel.DataFormat.RepresentationType = m_representationType;
      commandChannel.DataFormat.RepresentationTypeOption = m_option;
    }

    private RepresentationType m_representationType;
    private RepresentationTypeOption m_option;
  }
}
