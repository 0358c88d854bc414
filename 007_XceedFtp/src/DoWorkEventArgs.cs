/*
 * Carries the argument into a DoWork handler and the handler's result back out; the Cancel flag
 * inherited from CancelEventArgs marks the run cancelled, and the worker then ignores Result.
 */
using System.ComponentModel;

namespace Xceed.Ftp
{
  internal class DoWorkEventArgs : CancelEventArgs
  {
    private object m_argument;
    private object m_result;

    public DoWorkEventArgs( object argument )
    {
      this.Argument = argument;
    }

    public object Argument
    {
      get
      {
        return this.m_argument;
      }
      set
      {
        this.m_argument = value;
      }
    }

    public object Result
    {
      get
      {
        return this.m_result;
      }
      set
      {
        this.m_result = value;
      }
    }
  }
}
