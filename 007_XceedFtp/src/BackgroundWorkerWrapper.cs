/*
 * Runs a DoWork handler on a new dedicated thread and reports the outcome through
 * RunWorkerCompleted, which is raised on that same thread. RunWorkerAsync stores the argument and
 * clears the cancel flag under m_lock, then starts a thread named after ThreadName. That thread
 * copies the argument, marks itself busy and raises DoWork. In a finally block it raises
 * RunWorkerCompleted with the result, any exception and the cancel flag, then clears busy and the
 * thread reference. CancelWorkerAsync sets the cancel flag and aborts the thread.
 */
using System;
using System.Threading;

namespace Xceed.Ftp
{
  internal class BackgroundWorkerWrapper : IDisposable
  {
    private delegate void ThreadStartDelegate();

    public BackgroundWorkerWrapper()
    {
      this.ThreadName = string.Empty;
    }

    public event EventHandler<DoWorkEventArgs> DoWork;
    public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;

    /// <summary>
    /// Busy turns true only once the new thread has entered DoWorkThreadStart, so right after
    /// RunWorkerAsync returns this can still read false.
    /// </summary>
    public bool IsBusy
    {
      get
      {
        lock( m_lock )
        {
          return m_isBusy;
        }
      }
    }

    public string ThreadName
    {
      get;
      set;
    }

    public Xceed.Ftp.Engine.BaseFtpCommand Command
    {
      get;
      set;
    }

    public void CancelWorkerAsync()
    {
      lock( m_lock )
      {
        try
        {
          m_cancelled = true;
          // Any exception from the abort call, including when m_thread is already null, is
          // swallowed by the empty catch, leaving only the cancel flag set.
          m_thread.Abort();
        }
        catch( Exception )
        {
        }
      }
    }

    public void RunWorkerAsync()
    {
      this.RunWorkerAsync( null );
    }

    public void RunWorkerAsync( object parameters )
    {
      lock( m_lock )
      {
        m_arguments = parameters;
        m_cancelled = false;

        // Each call starts its own thread; m_thread refers only to the most recent one, which is
        // the one CancelWorkerAsync aborts.
        m_thread = new Thread( new ThreadStart( this.DoWorkThreadStart ) );
        m_thread.Name = this.ThreadName;
        m_thread.Start();
      }
    }

    public override string ToString()
    {
      return this.ThreadName;
    }

    private void OnDoWork( DoWorkEventArgs eventArgs )
    {
      EventHandler<DoWorkEventArgs> doWork = DoWork;

      if( doWork != null )
      {
        doWork( this, eventArgs );
      }
    }

    private void OnRunWorkerCompleted( RunWorkerCompletedEventArgs eventArgs )
    {
      EventHandler<RunWorkerCompletedEventArgs> runWorkerCompleted = RunWorkerCompleted;

      if( runWorkerCompleted != null )
      {
        runWorkerCompleted( this, eventArgs );
      }
    }

    private void DoWorkThreadStart()
    {
      object arguments = null;
      DoWorkEventArgs doWorkEventArgs = null;
      object result = null;
      Exception error = null;

      try
      {
        lock( m_lock )
        {
          arguments = m_arguments;
          m_isBusy = true;
        }

        doWorkEventArgs = new DoWorkEventArgs( arguments );

        this.OnDoWork( doWorkEventArgs );

        // When the handler sets Cancel, Result is discarded and completion reports the run as
        // cancelled.
        if( doWorkEventArgs.Cancel )
          m_cancelled = true;
        else
          result = doWorkEventArgs.Result;
      }
      catch( Exception ex )
      {
        error = ex;
      }
      finally
      {
        // Completion is raised before busy is cleared, so handlers that read IsBusy still see
        // true.
        this.OnRunWorkerCompleted( new RunWorkerCompletedEventArgs( result, error, m_cancelled ) );

        lock( m_lock )
        {
          m_isBusy = false;
          m_thread = null;
        }
      }
    }

    public void Dispose()
    {
      lock( m_lock )
      {
        if( !m_disposed )
        {
          m_thread = null;
          m_disposed = true;
        }
      }
    }

    private bool m_disposed = false;
    private bool m_isBusy = false;
    private object m_arguments;
    private object m_lock = new object();
    private Thread m_thread;
    private bool m_cancelled = false;
  }
}
