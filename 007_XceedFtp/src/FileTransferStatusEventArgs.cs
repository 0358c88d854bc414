using System;

namespace Xceed.Ftp
{
  /// <summary>
  /// Provides data for the <see cref="F:Xceed.Ftp.FtpClient.BytesTransferred"/> event.
  /// </summary>
  public class FileTransferStatusEventArgs : EventArgs
  {
    #region Private Members

    /// <summary>
    /// Below this bound, multiplying by 100 stays within a long; the top 2^56 minus 1 times 100 is
    /// about 7.2e18, just under the long maximum.
    /// </summary>
    private const long BytesCeiling = ( ( long )1 << 56 ) -1;
    /// <summary>
    /// Below this bound, multiplying by 100 stays within an int; 2^24 minus 1 times 100 is about
    /// 1.7e9.
    /// </summary>
    private const int FilesCeiling = ( ( int )1 << 24 ) -1;

    private long m_bytesTransferred = 0;
    private long m_bytesSkipped = 0;
    private long m_bytesTotal = 0;
    private bool m_bytesCompleted = false;

    private long m_allBytesTransferred = 0;
    private long m_allBytesSkipped = 0;
    private long m_allBytesTotal = 0;

    private int m_filesTransferred = 0;
    private int m_filesSkipped = 0;
    private int m_filesTotal = 0;
    private short m_filesPercent = 0;

    private string m_localFilename = string.Empty;
    private string m_remoteFilename = string.Empty;

    /// <summary>
    /// A value of -1 marks a cached percent as stale; each setter resets it so the getter
    /// recomputes on next read.
    /// </summary>
    private short m_bytesPercent = -1;
    private short m_allBytesPercent = -1;

    private DateTime m_bytesStart = DateTime.MinValue;
    private DateTime m_allBytesStart = DateTime.MinValue;

    #endregion Private Members

    #region Constructors

    internal FileTransferStatusEventArgs
    ()
    {
    }

    #endregion Constructors

    #region Public (Normal) Members

    #region LocalFilename Method Group

    /// <summary>
    /// Gets the full path and file name on the local host.
    /// </summary>

    public string LocalFilename
    {
      get
      {
        return m_localFilename;
      }
    }

    internal void SetLocalFilename( String filename )
    {
      // Stream transfers report no local file name, so a name with this ending is replaced by an
      // empty string.
      if( filename.EndsWith( "_stream_file_" ) || filename.EndsWith( "_stream_file_" ) )
      {
        m_localFilename = String.Empty;
        return;
      }
      
      m_localFilename = filename;
    }

    #endregion LocalFilename Method Group

    #region RemoteFilename Method Group

    /// <summary>
    /// Gets the full path and file name on the remote host.
    /// </summary>

    public string RemoteFilename
    {
      get
      {
        return m_remoteFilename;
      }
    }

    internal void SetRemoteFilename( String filename )
    {
      m_remoteFilename = filename;
    }

    #endregion RemoteFilename Method Group

    #region Bytes Method Group

    #region BytesTransferred Method Group

    /// <summary>
    /// Gets the current transfer byte count.
    /// </summary>

    public long BytesTransferred
    {
      get
      {
        return m_bytesTransferred;
      }
    }

    /// <summary>
    /// A new byte count resets the skipped count and both cached percents.
    /// </summary>
    internal void SetBytesTransferred( long bytesTransferred )
    {
      m_bytesTransferred = bytesTransferred;
      m_bytesSkipped = 0;
      m_bytesPercent = -1;
      m_allBytesPercent = -1;
    }

    #endregion BytesTransferred Method Group

    #region BytesSkipped Method Group

    /// <summary>
    /// Gets the current skip byte count.
    /// </summary>

    public long BytesSkipped
    {
      get
      {
        return m_bytesSkipped;
      }
    }

    internal void SetBytesSkipped( long bytesSkipped )
    {
      m_bytesSkipped = bytesSkipped;
      m_bytesPercent = -1;
      m_allBytesPercent = -1;
    }

    #endregion BytesSkipped Method Group

    /// <summary>
    /// Folds the current file's counts into the totals and clears every per-file value, so it must
    /// run once per file after its last update.
    /// </summary>
    internal void ApplyBytes()
    {
      m_allBytesTransferred += m_bytesTransferred;
      m_allBytesSkipped += m_bytesSkipped;

      m_bytesTransferred = 0;
      m_bytesSkipped = 0;

      m_bytesPercent = -1;
      m_allBytesPercent  = -1;

      m_bytesTotal = 0;
      m_bytesStart = DateTime.MinValue;
      m_bytesCompleted = false;
    }

    #region BytesTotal Method Group

    /// <summary>
    /// Gets the file size as obtained from the FtpClient.GetFileSize.
    /// </summary>

    public long BytesTotal
    {
      get
      {
        return m_bytesTotal;
      }
    }

    internal void SetBytesTotal( long bytesTotal ) 
    {
      m_bytesTotal = bytesTotal;
      m_bytesSkipped = 0;
      m_bytesPercent = -1;
    }

    #endregion BytesTotal Method Group

    #region BytesPercent Method Group

    /// <summary>
    /// Gets the percent of the transfer that is complete.
    /// </summary>
    /// <remarks>The property's value is 0 if total size is zero or negative, 100 when the transfer is complete, 99 when the transfer bytes exceed the total bytes, and a value between 0 and 99 inclusive when the transfer is zero or negatve of the total bytes.</remarks>

    public short BytesPercent
    {
	    get
	    {
        // With 50 of 200 bytes known the result is 50 * 100 / 200 = 25.
        if( m_bytesPercent == -1 )
        {
          long knownBytes = this.BytesTransferred + this.BytesSkipped;

          // Completion is checked before the byte count, so a finished file reads 100 and an
          // unfinished one never reads more than 99.
          if( this.BytesTotal <= 0 )
            m_bytesPercent = 0;
          else if( m_bytesCompleted == true )
            m_bytesPercent = 100;
          else if( knownBytes >= this.BytesTotal )
            m_bytesPercent = 99;
          else if( knownBytes < BytesCeiling )
            m_bytesPercent = (short)( ( knownBytes * 100 ) / this.BytesTotal );
          else
            m_bytesPercent = (short)( ( ( knownBytes >> 7 ) * 100 ) / ( this.BytesTotal >> 7 ) );
        }

        return m_bytesPercent;
	    }
    }

    #endregion BytesPercent Method Group

    #region BytesPerSecond Method Group

    /// <summary>
    /// Gets the throughput of the current transfer in bytes per second.
    /// </summary>
    /// <remarks>The value is 0 if the elapsed time since the eransfer start is zero or negative.</remarks>

    public long BytesPerSecond
    {
      get
      {
        // Until SetStart runs, the rate is 0.
        if( m_bytesStart == DateTime.MinValue )
          return 0;

        TimeSpan span = DateTime.Now - m_bytesStart;
        if( span.TotalSeconds <= 0 )
          return 0;

        return (long)( this.BytesTransferred / span.TotalSeconds );
      }
    }

    /// <summary>
    /// The overall start is set only on the first call, so later files keep the first file's start
    /// time.
    /// </summary>
    internal void SetStart()
    {
      m_bytesStart = DateTime.Now;

      if( m_allBytesStart == DateTime.MinValue )
        m_allBytesStart = m_bytesStart;
    }

    #endregion BytesPerSecond Method Group

    #region AllBytesTransferred Method Group

    /// <summary>
    /// Gets the current transfer byte count.
    /// </summary>

    public long AllBytesTransferred
    {
      get
      {
        // Adds the current file's count to the folded totals, so the value is correct before
        // ApplyBytes runs.
        return m_allBytesTransferred + m_bytesTransferred;
      }
    }

    #endregion AllBytesTransferred Method Group

    #region AllBytesSkipped Method Group

    /// <summary>
    /// Gets the current skip byte count.
    /// </summary>

    public long AllBytesSkipped
    {
      get
      {
        return m_allBytesSkipped + m_bytesSkipped;
      }
    }

    #endregion AllBytesSkipped Method Group

    #region AllBytesTotal Method Group

    /// <summary>
    /// Gets the file size as obtained from the FtpClient.GetFileSize.
    /// </summary>

    public long AllBytesTotal
    {
      get
      {
        return m_allBytesTotal;
      }
    }

    /// <summary>
    /// Adds to the running total rather than replacing it, so each file's size must be added once.
    /// </summary>
    internal void AddAllBytesTotal( long bytes ) 
    {
      m_allBytesTotal += bytes;
      m_allBytesPercent = -1;
    }

    #endregion AllBytesTotal Method Group

    #region AllBytesPercent Method Group

    /// <summary>
    /// Gets the percent of the transfer that is complete.
    /// </summary>
    /// <remarks>The property's value is 0 if total size is zero or negative, 100 when the transfer is complete, 99 when the transfer bytes exceed the total bytes, and a value between 0 and 99 inclusive when the transfer is zero or negatve of the total bytes.</remarks>

    public short AllBytesPercent
    {
	    get
	    {
        if( m_allBytesPercent == -1 )
        {
          long knownBytes = this.AllBytesTransferred + this.AllBytesSkipped;

          // A total of zero or less gives 0 and avoids a division by zero.
          if( this.AllBytesTotal <= 0 )
            m_allBytesPercent = 0;
          else if( knownBytes >= this.AllBytesTotal )
            if( m_bytesCompleted )
              m_allBytesPercent = 100;
            else
              m_allBytesPercent = 99;
          else if( knownBytes < BytesCeiling )
            m_allBytesPercent = (short)( ( knownBytes * 100 ) / this.AllBytesTotal );
          else
            m_allBytesPercent = (short)( ( ( knownBytes >> 7 ) / 100 ) * ( this.AllBytesTotal >> 7 ) );
        }

        return m_allBytesPercent;
	    }
    }

    #endregion AllBytesPercent Method Group

    #region AllBytesPerSecond Method Group

    /// <summary>
    /// Gets the throughput of the current transfer in bytes per second.
    /// </summary>
    /// <remarks>The value is 0 if the elapsed time since the eransfer start is zero or negative.</remarks>

    public long AllBytesPerSecond
    {
      get
      {
        if( m_allBytesStart == DateTime.MinValue )
          return 0;

        TimeSpan span = DateTime.Now - m_allBytesStart;
        if( span.TotalSeconds <= 0 )
          return 0;

        return (long)( this.AllBytesTransferred / span.TotalSeconds );
      }
    }

    #endregion AllBytesPerSecond Method Group

    #endregion Bytes Method Group

    #region Files Method Group

    #region FilesTransferred Method Group

    /// <summary>
    /// Gets the number of files transferred.
    /// </summary>

    public int FilesTransferred
    {
      get
      {
        return m_filesTransferred;
      }
    }

    /// <summary>
    /// Marks the current file's bytes as complete, which lets BytesPercent return 100.
    /// </summary>
    internal void IncrementFilesTransferred()
    {
      m_filesTransferred++;
      m_filesPercent = -1;
      m_bytesCompleted = true;
      m_bytesPercent = -1;
      m_allBytesPercent = -1;
    }

    #endregion FilesTransferred Method Group

    #region FilesSkipped Method Group

    /// <summary>
    /// Gets the number of files skipped during transfer.
    /// </summary>

    public int FilesSkipped
    {
      get
      {
        return m_filesSkipped;
      }
    }

    internal void IncrementFilesSkipped()
    {
      m_filesSkipped++;
      m_filesPercent = -1;
      m_bytesCompleted = true;
      m_bytesPercent = -1;
      m_allBytesPercent = -1;
    }

    #endregion FilesSkipped Method Group

    #region FilesTotal Method Group

    /// <summary>
    /// Gets the number of files to be transferred.
    /// </summary>

    public int FilesTotal
    {
      get
      {
        return m_filesTotal;
      }
    }

    internal void IncrementFilesTotal()
    {
      m_filesTotal++;
      m_filesPercent = -1;
    }

    #endregion FilesTotal Method Group

    #region FilesPercent Method Group

    /// <summary>
    /// Gets the estimated percent of a mult-file transfer that is complete.
    /// </summary>
    /// <remarks>The property's value is 0 if files is zero or negative, 100 when the transfer is complete, otherwise it is equal to the current file index divided by files times 100.</remarks>

    public short FilesPercent
    {
      get
      {
        if( m_filesPercent == -1 )
        {
          int knownFiles = this.FilesTransferred + this.FilesSkipped;

          // Skipped files count as known, so 3 done and 1 skipped out of 8 gives 4 * 100 / 8 = 50.
          if( this.FilesTotal <= 0 )
            m_filesPercent = 0;
          else if( knownFiles >= this.FilesTotal )
            m_filesPercent = 100;
          else if( knownFiles < FilesCeiling )
            m_filesPercent = (short)( ( knownFiles * 100 ) / this.FilesTotal );
          else
            m_filesPercent = (short)( ( ( knownFiles >> 7 ) / 100 ) * ( this.FilesTotal >> 7 ) );
        }

        return m_filesPercent;
      }
    }

    #endregion FilesPercent Method Group

    #endregion Files Method Group

    #endregion Public (Normal) Members
  }
}
