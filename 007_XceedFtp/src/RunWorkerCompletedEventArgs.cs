/*
 * Carries the outcome of one worker run to RunWorkerCompleted handlers: the result, the exception
 * that ended the run or null, and the cancelled flag. The constructor sets all three; the setters
 * let a handler overwrite them.
 */
using System;

namespace Xceed.Ftp
{
  internal class RunWorkerCompletedEventArgs : System.EventArgs
  {
    private bool m_cancelled;
    private Exception m_error;
    private object m_result;

    public RunWorkerCompletedEventArgs( object result, Exception error, bool cancelled )
    {
      m_cancelled = cancelled;
      m_result = result;
      m_error = error;
    }

    public bool Cancelled
    {
      get
      {
        return m_cancelled;
      }
      set
      {
        m_cancelled = value;
      }
    }

    public Exception Error
    {
      get
      {
        return m_error;
      }
      set
      {
        m_error = value;
      }
    }

    public object Result
    {
      get
      {
        return m_result;
      }
      set
      {
        m_result = value;
      }
    }
  }
}
