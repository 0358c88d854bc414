using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Raised by the multi-file walker for each remote item matched by the mask; setting Skip leaves
  /// it out.
  /// </summary>
  internal class RemoteFileMatchedEventArgs : EventArgs
  {
    public RemoteFileMatchedEventArgs( MatchedFtpItemInfo item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      m_item = item;
    }

    public MatchedFtpItemInfo Item
    {
      get
      {
        return m_item;
      }
    }

    public bool Skip
    {
      get
      {
        return m_skip;
      }
      set
      {
        m_skip = value;
      }
    }

    private MatchedFtpItemInfo m_item;
    private bool m_skip;
  }
}
