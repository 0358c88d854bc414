/*
 * Combines several exceptions into one, keeping a read-only copy of them and exposing the first as
 * the ordinary inner exception. The array constructors pass the list to a private constructor that
 * checks and copies it. Flatten turns nested aggregates into a single-level aggregate, and
 * ToString lists each held exception with its inner-exception chain.
 */
namespace Xceed.Utils.Exceptions
{
  public partial class AggregateException : System.Exception
  {
    protected const string DefaultMessage = "One or more exceptions have been aggregated. Check the InnerExceptions property.";
    private System.Collections.ObjectModel.ReadOnlyCollection<System.Exception> m_innerExceptions;

    public AggregateException( System.Collections.Generic.IEnumerable<System.Exception> innerExceptions )
      : this( DefaultMessage, innerExceptions )
    {
    }

    public AggregateException( params System.Exception[] innerExceptions )
  : this( DefaultMessage, innerExceptions )
    {
    }

    public AggregateException( string message, params System.Exception[] innerExceptions )
      : this( message, ( System.Collections.Generic.IList<System.Exception> )innerExceptions )
    {
    }

    /// <summary>
    /// The base call runs before the null check in the body, so its argument guards against null
    /// itself; an empty list gives a null InnerException and an empty InnerExceptions.
    /// </summary>
    private AggregateException( string message, System.Collections.Generic.IList<System.Exception> innerExceptions )
      : base( message, ( ( innerExceptions != null ) && ( innerExceptions.Count > 0 ) ) ? innerExceptions[ 0 ] : null )
    {
      if( innerExceptions == null )
        throw new System.ArgumentNullException( "innerExceptions" );

      // Make a copy of the list so that external modifications won't affect this instance.
      System.Exception[] tempArray = new System.Exception[ innerExceptions.Count ];
      // Any null entry makes construction fail, so every stored entry is non-null.
      for( int i = 0; i < tempArray.Length; i++ )
      {
        tempArray[ i ] = innerExceptions[ i ];
        if( tempArray[ i ] == null )
          throw new System.ArgumentException( "Inner exception in list is null" );
      }
      m_innerExceptions = new System.Collections.ObjectModel.ReadOnlyCollection<System.Exception>( tempArray );
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<System.Exception> InnerExceptions
    {
      get
      {
        return m_innerExceptions;
      }
    }

    /// <summary>
    /// Uses a growing list with a read index as a breadth-first queue, so nested aggregates are
    /// expanded after their siblings: A{x, B{y}, z} yields x, z, y. Only non-aggregate exceptions
    /// reach the result, and the outer Message is kept.
    /// </summary>
    public AggregateException Flatten()
    {
      System.Collections.Generic.List<System.Exception> finalList = new System.Collections.Generic.List<System.Exception>();
      System.Collections.Generic.List<AggregateException> exceptionsToProcess = new System.Collections.Generic.List<AggregateException>();
      exceptionsToProcess.Add( this );

      int currentIndex = 0;

      while( exceptionsToProcess.Count > currentIndex )
      {
        System.Collections.Generic.IList<System.Exception> currentWorkList = exceptionsToProcess[ currentIndex++ ].InnerExceptions;

        for( int i = 0; i < currentWorkList.Count; i++ )
        {
          System.Exception currentException = currentWorkList[ i ];

          if( currentException != null )
          {
            AggregateException currentAsAggregated = currentException as AggregateException;

            if( currentAsAggregated != null )
              exceptionsToProcess.Add( currentAsAggregated );
            else
              finalList.Add( currentException );
          }
        }
      }

      // The cast selects the private constructor, which copies finalList and rejects nulls.
      return new AggregateException( this.Message, ( System.Collections.Generic.IList<System.Exception> )finalList );
    }

    public override string ToString()
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();

      // Only the held exceptions are printed, not this aggregate's own message or stack trace.
      for( int i = 0, max = m_innerExceptions.Count; i < max; i++ )
      {
        System.Exception nextEx = m_innerExceptions[ i ];
        builder.AppendFormat( System.Globalization.CultureInfo.InvariantCulture, "-->#{3}: {0}: {1}\n{2}\r\n", nextEx.GetType().Name, nextEx.Message, nextEx.StackTrace, i );

        nextEx = nextEx.InnerException;

        while( nextEx != null )
        {
          // Inner-chain lines repeat the index of the entry they belong to, so entry 1 and its
          // inner exception both print as #1.
          builder.AppendFormat( System.Globalization.CultureInfo.InvariantCulture, "-->#{3}: Inner exception: {0}: {1}\n{2}\r\n", nextEx.GetType().Name, nextEx.Message, nextEx.StackTrace, i );
          nextEx = nextEx.InnerException;
        }
      }

      return builder.ToString();
    }
  }
}
