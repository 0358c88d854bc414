/*
 * Carries transfer progress: a total fixed at construction, where zero means unknown; a
 * transferred count that only grows through IncrementTransferred; and a completion flag, after
 * which further increments throw. Percent turns the two counts into a whole percentage.
 */
using System;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp.Engine
{
  internal class ProgressionEventArgs : EventArgs
  {
    #region Constructors

    internal ProgressionEventArgs( Int64 total )
    {
      if( total < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "total", total, "The total value cannot be negative. If you don't know it, use zero." );

      m_total = total;
    }

    #endregion Constructors

    #region Public Members

    public Int64 Transferred
    {
      get
      {
        return m_transferred;
      }
    }

    public Int64 Total
    {
      get
      {
        return m_total;
      }
    }

    /// <summary>
    /// Integer division truncates, so 999 of 1000 gives 99. Below the threshold, transferred * 100
    /// cannot overflow; above it both counts are divided by 128 first, and total &gt;&gt; 7 is then
    /// non-zero because total exceeds transferred.
    /// </summary>
    public Int32 Percent
    {
      get
      {
        // Returning here for an unknown total keeps the divisions below off zero.
        if( m_total == 0 )
          return 0;

        if( m_transferred >= m_total )
          return 100;

        // For large files, we want to avoid an Int64 overflow
        // when calculating the percentage, so we use a lower range first.
        if( m_transferred < TransferredThreashold )
          return (int)( m_transferred * 100 / m_total );
        else
          return (int)( ( m_transferred >> 7 ) * 100 / ( m_total >> 7 ) );
      }
    }

    public bool Completed
    {
      get
      {
        return m_completed;
      }
    }

    #endregion Public Members

    #region Internal Members

    internal void SetCompleted()
    {
      m_completed = true;
    }

    /// <summary>
    /// Negative steps are rejected and counting stops after SetCompleted, so Transferred never
    /// decreases.
    /// </summary>
    internal void IncrementTransferred( Int64 value )
    {
      if( value < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "value", value, "You cannot decrement the transferred count." );

      if( m_completed )
        throw new FtpInternalException( "Cannot increment transferred count once flagged as last progression." );

      m_transferred += value;
    }

    #endregion Internal Members

    #region Private Members

    private Int64 m_transferred;
    private Int64 m_total;
    private bool m_completed;
    /// <summary>
    /// Int64.MaxValue / 128 lies below Int64.MaxValue / 100, so any smaller count times 100 fits in
    /// Int64.
    /// </summary>
    private const Int64 TransferredThreashold = Int64.MaxValue >> 7;

    #endregion Private Members
  }
}
