/*
 * Runs a list of child FTP commands one after another on a single command channel and returns the
 * reply of the last one that ran. Execute walks the list with m_commandIndex, which is advanced
 * before each child runs. Subclasses can therefore use the protected hooks and helpers
 * (OnCommandStarting, OnCommandCompleted, InsertCommand, FindCommand, RemoveNextCommand) to
 * reshape the commands still ahead. A data channel produced by a DataFtpCommand is kept in
 * m_dataChannel and handed to the next FtpDataConsumerCommand. Each child's IdleUpdated event is
 * forwarded to UpdateIdle, and the wait in EndExecute goes through WaitOneIdle.
 */
using System;
using System.Collections;
using System.Threading;

namespace Xceed.Ftp.Engine
{
  internal class FtpCommandSequence : BaseFtpCommand
  {
    private bool m_disposed;

    // Structure to hold the child FTP commands.
    private ArrayList m_commands = new ArrayList();

    /// <summary>
    /// Index of the next command to run. While a child executes it already points past that child,
    /// so it marks where inserted commands go and where the search for later commands starts.
    /// </summary>
    private int m_commandIndex;
    private object m_lock = new object();
    /// <summary>
    /// Data channel taken from the last completed DataFtpCommand and not yet handed to a consumer;
    /// read and written only under m_lock.
    /// </summary>
    private FtpDataChannel m_dataChannel;

    /// <summary>
    /// Null entries are dropped, and if nothing remains an ArgumentException is thrown, so a
    /// sequence built here starts with at least one command.
    /// </summary>
    public FtpCommandSequence(params BaseFtpCommand[] commands)
    {
      if (commands == null)
        throw new ArgumentNullException("commands");

      foreach (BaseFtpCommand command in commands)
      {
        if (command != null)
          this.m_commands.Add(command);
      }

      if (this.m_commands.Count == 0)
        throw new ArgumentException("You must provide at least one valid command.", "commands");
    }

    /// <summary>
    /// Leaves the list empty; Execute throws FtpInternalException unless commands are added through
    /// AddCommand first.
    /// </summary>
    public FtpCommandSequence()
    {
    }

    /// <summary>
    /// Builds the copy for GetCopy: each child is copied through its own GetCopy, so the new
    /// sequence shares no child command objects with the template.
    /// </summary>
    protected FtpCommandSequence(FtpCommandSequence template)
    {
      foreach (BaseFtpCommand command in template.m_commands)
      {
        if (command != null)
          this.m_commands.Add(command.GetCopy());
      }
    }

    /// <summary>
    /// Runs the children synchronously in list order. Example: with three children, the loop runs
    /// them at m_commandIndex 0, 1 and 2 and returns the reply of the third, unless a hook or an
    /// abort stops the loop earlier.
    /// </summary>
    public override FtpReply Execute(FtpCommandChannel commandChannel)
    {
      this.Attach(commandChannel);

      FtpReply reply = null;

      try
      {
        // syntax validation
        if (this.m_commands == null || this.m_commands.Count == 0)
          throw new FtpInternalException("No commands to execute in sequence.");

        // Execute
        this.m_commandIndex = 0;
        while (this.m_commandIndex < this.m_commands.Count)
        {
          // Check if command execution has been aborted (by the main thread)
          if (this.Aborted == true)
            break;

          // Get the command to execute
          BaseFtpCommand command = this.m_commands[this.m_commandIndex] as BaseFtpCommand;
          // Advanced before the child runs so hooks see the index of the following command;
          // LastCommand is therefore true while the final child executes.
          this.m_commandIndex++;

          // Hook the idle time event.
          command.IdleUpdated += new EventHandler(this.CommandIdleUpdated);

          // If OnCommandStarting returns false, the child is skipped but still disposed in the
          // finally block below.
          try
          {
            // Command starting
            if ( this.OnCommandStarting( command ) == true )
            {
              // When OnCommandCompleted returns false, the loop stops and this reply is returned.
              // When the exception overload returns false, the error is swallowed and the loop
              // goes on, keeping the previous child's reply.
              try
              {
                // Execute command
                reply = command.Execute(this.CommandChannel);

                // Command successfully finished.
                if ( this.OnCommandCompleted( command, reply ) == false )
                  break;
              }
              catch ( Exception except )
              {
                // Command exception
                if ( this.OnCommandCompleted( command, except ) == true )
                  throw;
              }
            }
          }
          finally
          {
            // Dispose command.
            if ( this.DisposeChildCommandsRightAfterExecution == true )
            {
              // OnDisposing unhooks the IdleUpdated handler before the child is disposed.
              this.OnDisposing( command );
              command.Dispose();
            }
          }

          // Check if command execution has been aborted (by the main thread)
          if (this.Aborted == true)
            throw new FtpAbortException();
        }//end of while

        return reply;
      }
      catch
      {
        // The channel is detached here only when an exception leaves Execute.
        this.Detach();
        throw;
      }
    }

    /// <summary>
    /// Completes an asynchronous run. The result must be this command's own AsyncResult, and the
    /// wait goes through WaitOne, and so WaitOneIdle, with this.Timeout. An abort, a timeout or a
    /// child error is thrown as an exception, and the channel is detached in every case.
    /// </summary>
    public override FtpReply EndExecute(IAsyncResult asyncResult)
    {
      if (asyncResult == null)
        throw new ArgumentNullException("asyncResult");

      // Make sure it's one of our objects.
      FtpCommandAsyncResult commandAsyncResult = asyncResult as FtpCommandAsyncResult;

      if (commandAsyncResult == null)
        throw new ArgumentException("An invalid IAsyncResult object was provided.");

      if (commandAsyncResult != this.AsyncResult)
        throw new ArgumentException("A different IAsyncResult object was provided.");

      try
      {
        // Wait until the the idle time between commands reaches the timeout.
        if (this.WaitOne(commandAsyncResult.AsyncWaitHandle, this.Timeout) == false)
        {
          // The command received an abort at the last second.
          if (this.Aborted == true)
            commandAsyncResult.Complete(new FtpAbortException(), null);

          commandAsyncResult.Complete(new FtpTimeoutException("The FTP command execution timed-out."), null);
        }

        // See if the command was aborted.
        if (this.Aborted == true)
          throw new FtpAbortException(commandAsyncResult.Error);

        // Any other error is wrapped in an FtpException that carries the original as
        // InnerException.
        if (commandAsyncResult.Error != null)
          throw new FtpException("An error occurred during the execution of a command sequence. See the InnerException property for details.", commandAsyncResult.Error);

        //all done.
        return commandAsyncResult.FinalReply;
      }
      finally
      {
        base.Detach();
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new FtpCommandSequence(this);
    }

    /// <summary>
    /// True once m_commandIndex has moved past the last entry, which during Execute means the child
    /// now running is the final one.
    /// </summary>
    protected bool LastCommand
    {
      get
      {
        return this.m_commandIndex >= this.m_commands.Count;
      }
    }

    protected void AddCommand(BaseFtpCommand command)
    {
      if (command == null)
        throw new ArgumentNullException("command");

      this.m_commands.Add(command);
    }

    /// <summary>
    /// Inserts at m_commandIndex, so the new command runs right after the one currently executing,
    /// ahead of the remaining ones.
    /// </summary>
    protected void InsertCommand(BaseFtpCommand command)
    {
      if (command == null)
        throw new ArgumentNullException("command");

      this.m_commands.Insert(this.m_commandIndex, command);
    }

    /// <summary>
    /// Searches only the commands not yet run, from m_commandIndex on, for an exact type match;
    /// subclasses of commandType do not match. Returns null when none is found, and treats an empty
    /// remainder as an internal error.
    /// </summary>
    protected BaseFtpCommand FindCommand(Type commandType)
    {
      if (commandType == null)
        throw new ArgumentNullException("commandType");

      if (this.m_commandIndex >= this.m_commands.Count)
        throw new FtpInternalException("Unexpected empty list of FTP commands.");

      for (int index = this.m_commandIndex; index < this.m_commands.Count; index++)
      {
        BaseFtpCommand command = this.m_commands[index] as BaseFtpCommand;

        if ((command != null) && (command.GetType() == commandType))
          return command;
      }

      return null;
    }

    /// <summary>
    /// Removes and returns the next command to run. When commandType is not null, that command must
    /// be exactly of that type, or FtpInternalException is thrown.
    /// </summary>
    protected BaseFtpCommand RemoveNextCommand(Type commandType)
    {
      if (this.m_commandIndex >= this.m_commands.Count)
        throw new FtpInternalException("Unexpected empty list of FTP commands.");

      BaseFtpCommand command = this.m_commands[this.m_commandIndex] as BaseFtpCommand;
      this.m_commands.RemoveAt(this.m_commandIndex);

      if (commandType != null)
      {
        if ((command == null) || (command.GetType() != commandType))
          throw new FtpInternalException("Unexpected FTP command in chain.");
      }

      return command;
    }

    // This method can be used to add new FTP commands dynamically or modify the command 
    // being executed. When overriding it, only add new commands.
    // DO NOT UPDATE OUR COMMAND INDEX.
    protected virtual bool OnCommandStarting(BaseFtpCommand command)
    {
      // Populate a command that consumes a data channel with that data channel.
      FtpDataConsumerCommand dataConsumerCommand = command as FtpDataConsumerCommand;

      // Each data channel goes to one consumer only: it is cleared once handed over. A second
      // consumer without a new DataFtpCommand before it gets FtpInvalidStateException.
      if (dataConsumerCommand != null)
      {
        lock (this.m_lock)
        {
          if (m_dataChannel == null)
            throw new FtpInvalidStateException("No data channel was created prior to executing a command that requires a data channel.");

          dataConsumerCommand.SetDataChannel(m_dataChannel);
          m_dataChannel = null;
        }
      }

      return true;
    }

    /// <summary>
    /// Records the data channel of a finished DataFtpCommand for the next consumer; returning true
    /// lets Execute continue, and overrides that return false end it early.
    /// </summary>
    protected virtual bool OnCommandCompleted(BaseFtpCommand command, FtpReply reply)
    {
      // Take out the data channel from a command that produces one.
      DataFtpCommand dataProviderCommand = command as DataFtpCommand;

      if (dataProviderCommand != null)
      {
        lock (this.m_lock)
        {
          m_dataChannel = dataProviderCommand.DataChannel;

          if (m_dataChannel == null)
            throw new FtpInternalException("A DataFtpCommand failed to provide an FtpDataChannel.");
        }
      }

      return true;
    }

    /// <summary>
    /// Returning true makes Execute rethrow the child's exception; returning false swallows it and
    /// continues with the next child.
    /// </summary>
    protected virtual bool OnCommandCompleted(BaseFtpCommand command, Exception except)
    {
      return true;
    }

    protected virtual void OnDisposing(BaseFtpCommand command)
    {
      command.IdleUpdated -= new EventHandler(this.CommandIdleUpdated);
    }

    protected void CommandIdleUpdated(object sender, EventArgs e)
    {
      this.UpdateIdle();
    }

    protected override bool WaitOne(WaitHandle waitHandle, TimeSpan timeout)
    {
      return this.WaitOneIdle(waitHandle, timeout);
    }

    protected override void Dispose(bool disposing)
    {
      if (!this.m_disposed)
      {
        try
        {
          if (disposing == true)
          {
            // If children were disposed as they ran, only those from m_commandIndex on remain to
            // dispose; otherwise every child is disposed, starting from 0.
            if (!this.DisposeChildCommandsRightAfterExecution)
              this.m_commandIndex = 0;

            // Dispose all commands
            for (int index = this.m_commandIndex; index < this.m_commands.Count; index++)
            {
              BaseFtpCommand command = this.m_commands[index] as BaseFtpCommand;

              if (command != null)
              {
                this.OnDisposing(command);
                command.Dispose();
              }
            }
          }

          // The list is dropped even when disposing is false, and base.Dispose runs in the finally
          // block even if a child's Dispose throws.
          this.m_commands = null;
          this.m_disposed = true;
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
    }
    /// <summary>
    /// An override returning false keeps finished children alive until the sequence itself is
    /// disposed.
    /// </summary>
    protected virtual bool DisposeChildCommandsRightAfterExecution
    {
      get { return true; }
    }
  }
}
