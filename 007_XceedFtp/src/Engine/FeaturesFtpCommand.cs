/*
 * Sends FEAT and keeps the inner lines of the multi-line reply as the feature list. The static
 * ExtractFeatureInfo searches such a list for a feature name and returns the text that follows it.
 * The template constructor copies no lines, so a copy starts with an empty list.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class FeaturesFtpCommand : FtpCommand
  {
    public FeaturesFtpCommand()
    {
    }

    protected FeaturesFtpCommand( FeaturesFtpCommand template )
      : base( template )
    {
    }

    public StringList Lines
    {
      get
      {
        return m_lines;
      }
    }

    private StringList m_lines = new StringList();

    public override BaseFtpCommand GetCopy()
    {
      return new FeaturesFtpCommand( this );
    }

    public override string ToString()
    {
      return "FEAT";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      //Ignore the first and last lines that identify the beginning and end of the feature.
      if( reply.Lines.Count > 1 )
      {
        // For a 4-line reply, only indices 1 and 2 are kept. A reply of one or two lines adds
        // nothing.
        for( int i = 1; i < ( reply.Lines.Count - 1 ); i++ )
        {
          m_lines.Add( reply.Lines[ i ] );
        }
      }
    }

    internal static string ExtractFeatureInfo( StringList features, string featureName )
    {
      if( featureName == null || featureName.Length == 0 )
        return null;

      string info = null;

      foreach( string feature in features )
      {
        if( feature != null )
        {
          string trimmedFeature = feature.TrimStart( ' ' );

          int index = trimmedFeature.IndexOf( ' ' );
          // The name is the first space-delimited word after leading spaces. The match ignores
          // case and stops at the first hit.
          string name = ( index != -1 ) ? trimmedFeature.Substring( 0, index ) : trimmedFeature;

          if( string.Equals( name, featureName, StringComparison.InvariantCultureIgnoreCase ) )
          {
            // If there is no space, index is -1, so Substring(0) returns the whole trimmed line.
            // For example, " UTF8" yields "UTF8" rather than an empty string.
            info = trimmedFeature.Substring( index + 1 );
            break;
          }
        }
      }

      return info;
    }
  }
}
