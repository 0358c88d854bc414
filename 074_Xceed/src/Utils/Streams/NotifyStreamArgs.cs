using System;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Arguments of the ClosingStream notification: the user data given to the NotifyStream.
  /// </summary>
  internal class NotifyStreamArgs : EventArgs
  {
    public NotifyStreamArgs( object userData )
    {
      m_userData = userData;
    }

    public object UserData
    {
      get { return m_userData; }
    }

    private object m_userData;
  }
}
