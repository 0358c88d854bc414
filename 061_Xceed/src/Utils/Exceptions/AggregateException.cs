/*
 * Bundles several exceptions into one, keeping them in a read-only collection with the first also
 * set as the standard InnerException. The public constructors funnel into the private one, which
 * copies the list and rejects a null list or entry; Flatten unwraps nested aggregates, and
 * ToString lists each inner exception with its own chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Xceed.Utils.Exceptions
{
  public class AggregateException : Exception
  {
    #region Constructors

    protected const string DefaultMessage =
        "One or more exceptions have been aggregated. Check the InnerExceptions property.";

    /// <summary>
    /// Copies the sequence into a List so the private constructor can count and index it; a null
    /// sequence is passed on as null and rejected there.
    /// </summary>
    public AggregateException( IEnumerable<Exception> innerExceptions )
      : this( DefaultMessage, ( innerExceptions == null ) ? null : new List<Exception>( innerExceptions ) )
    {
    }

    public AggregateException( params Exception[] innerExceptions )
      : this( DefaultMessage, ( IList<Exception> )innerExceptions )
    {
    }

    public AggregateException( string message, params Exception[] innerExceptions )
      : this( message, ( IList<Exception> )innerExceptions )
    {
    }

    /// <summary>
    /// The base call runs before the null check, so it guards itself: an empty list leaves
    /// InnerException null, and a null list still reaches the ArgumentNullException below.
    /// </summary>
    private AggregateException( string message, IList<Exception> innerExceptions )
      : base( message, ( innerExceptions != null ) && ( innerExceptions.Count > 0 ) ? innerExceptions[0] : null )
    {
      if( innerExceptions == null )
        throw new ArgumentNullException( "innerExceptions" );

      Exception[] arr = new Exception[innerExceptions.Count];
      for( int i = 0; i < arr.Length; ++i )
      {
        arr[i] = innerExceptions[i];

        if( arr[i] == null )
          throw new ArgumentException( "Inner exception in list is null" );
      }

      this.m_innerExceptions = new ReadOnlyCollection<Exception>( arr );
    }

    #endregion

    #region Public Properties

    public ReadOnlyCollection<Exception> InnerExceptions
    {
      get
      {
        return this.m_innerExceptions;
      }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Expands aggregates breadth-first, keeping direct non-aggregates in the order met; A holding
    /// [B, x] with B holding [y] yields a new aggregate with [x, y] and A's message.
    /// </summary>
    public AggregateException Flatten()
    {
      List<Exception> exceptions = new List<Exception>();

      List<AggregateException> exceptionsToProcess = new List<AggregateException>();

      exceptionsToProcess.Add( this );
      int index = 0;

      while( exceptionsToProcess.Count > index )
      {
        IList<Exception> currentList = exceptionsToProcess[index++].InnerExceptions;

        for( int i = 0; i < currentList.Count; ++i )
        {
          Exception current = currentList[i];

          if( current == null )
            continue;

          AggregateException currentAsAggregate = current as AggregateException;

          if( currentAsAggregate != null )
            exceptionsToProcess.Add( currentAsAggregate );
          else
            exceptions.Add( current );
        }
      }

      return new AggregateException( this.Message, exceptions );
    }

    /// <summary>
    /// Writes only the inner exceptions, not this aggregate's own message or stack trace; each one
    /// and every exception in its InnerException chain get the same "--&gt;#n" index, so a nested
    /// aggregate shows only the chain of its first inner exception.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();

      int aggregateCount = this.m_innerExceptions.Count;

      for( int aggregateCounter = 0; aggregateCounter < aggregateCount; ++aggregateCounter )
      {
        Exception aggregate = this.m_innerExceptions[aggregateCounter];

        sb.AppendFormat( CultureInfo.InvariantCulture, "-->#{3}: {0}: {1}\n{2}\r\n",
          aggregate.GetType().Name, aggregate.Message, aggregate.StackTrace, aggregateCounter );

        aggregate = aggregate.InnerException;
        while( aggregate != null )
        {
          sb.AppendFormat( CultureInfo.InvariantCulture, "-->#{3}: Inner exception: {0}: {1}\n{2}\r\n",
              aggregate.GetType().Name, aggregate.Message, aggregate.StackTrace, aggregateCounter );

          aggregate = aggregate.InnerException;
        }
      }

      return sb.ToString();
    }
    #endregion

    #region Private Members

    private ReadOnlyCollection<Exception> m_innerExceptions;

    #endregion
  }
}
