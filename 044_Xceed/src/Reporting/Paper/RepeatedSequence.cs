using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// One list of items repeated NumRepetitions times, or endlessly when NumRepetitions is negative.
  /// </summary>
  internal class RepeatedSequence : IEnumerable, IPositionedEnumerable
  {
    #region CONSTUCTORS

    public RepeatedSequence( IList list )
    {
      List = list;
      InfiniteRepetition = true;
    }

    public RepeatedSequence( IList list, int repetitions )
    {
      List = list;
      NumRepetitions = repetitions;
    }

    #endregion CONSTRUCTORS

    #region OVERRIDES

    public override bool Equals( object o )
    {
      bool returnValue = false;
      RepeatedSequence other = ( RepeatedSequence )o;

      // Items are compared with Equals element by element, so a null item throws.
      returnValue = ( NumRepetitions == other.NumRepetitions )
       && ( List.Count == other.List.Count );
      if( returnValue )
      {
        int numElements = List.Count;
        for( int i = 0; i < numElements; i++ )
        {
          if( !List[ i ].Equals( other.List[ i ] ) )
          {
            returnValue = false;
            break;
          }
        }
      }
      return returnValue;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    #endregion OVERRIDES

    public IList List;

    // Number of repetitions of list (-1 for infinite repetition)
    public int NumRepetitions;

    #region INTERFACES

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
      return new PositionedEnumerator( this );
    }

    #endregion IEnumerable Members

    #region IPositionedEnumerable Members

    public IPositionedEnumerator GetEnumerator( IListPosition position )
    {
      if( position == null )
        return new PositionedEnumerator( this );
      return new PositionedEnumerator( position );
    }

    #endregion IPositionedEnumerable Members

    public class PositionedEnumerator : IPositionedEnumerator
    {
      #region CONSTRUCTORS

      // Summary:
      //   Initializes a new instance of the PositionedEnumerator class.
      //
      // Parameters:
      // sequence:
      //   The RepeatedSequence to enumerate.
      public PositionedEnumerator( RepeatedSequence sequence )
      {
        // The Position shared by this enumerator holds all its state, so a position can restore
        // it.
        m_data = new PositionedEnumerator.Position( sequence );
        Reset();
      }

      #endregion CONSTRUCTORS

      #region PUBLIC METHODS

      // Summary:
      //   Advances the enumerator to the next element of the collection.
      //
      // Returns:
      //   true if the enumerator was successfully advanced to the next element; false if
      //   the enumerator has passed the end of the collection.
      public bool MoveNext()
      {
        bool returnValue = true;
        int sequenceCount = m_data.Sequence.List.Count;
        // Passing the end uses up one repetition. With 2 repetitions, the first wrap leaves 1 and
        // restarts, and the second wrap reaches 0 and ends.
        if( ++( m_data.Index ) >= sequenceCount )
        {
          // A negative Repetition means infinite and always restarts; an empty list still returns
          // false.
          if( m_data.Repetition >= 0 )
            returnValue = --m_data.Repetition > 0;
          else
            returnValue = true;
          if( returnValue )
          {
            m_data.Index = 0;
            if( sequenceCount <= 0 )
              returnValue = false;
          }
        }
        return returnValue;
      }

      // Summary:
      //   Sets the enumerator to its initial position, which is before the first element
      //   in the collection.
      public void Reset()
      {
        // Repetition starts from NumRepetitions, so a value of 0 or 1 gives a single pass.
        m_data.Repetition = m_data.Sequence.NumRepetitions;
        m_data.Index = -1;
      }

      public Object Current
      {
        get
        {
          int sequenceCount = m_data.Sequence.List.Count;
          // Reading before MoveNext, at index -1, is not caught here and fails in the list
          // indexer.
          if( m_data.Index < sequenceCount )
            return m_data.Sequence.List[ m_data.Index ];
          return null;
        }
      }

      public IListPosition GetCurrentPosition()
      {
        // The position is a copy, so a later MoveNext does not change the saved state.
        return new PositionedEnumerator.Position( m_data );
      }

      #endregion PUBLIC METHODS

      #region POSITIONED ENUMERATOR SUBCLASSES

      protected class Position : IListPosition
      {
        public RepeatedSequence Sequence;
        public int Index;
        public int Repetition;

        public Position( RepeatedSequence sequence )
        {
          Sequence = sequence;
          Index = 0;
          Repetition = 0;
        }

        public Position( PositionedEnumerator.Position position )
        {
          Sequence = position.Sequence;
          Index = position.Index;
          Repetition = position.Repetition;
        }
      }

      #endregion POSITIONED ENUMERATOR SUBCLASSES

      protected PositionedEnumerator.Position m_data;

      #region CONSTRUCTORS

      public PositionedEnumerator( IListPosition position )
      {
        PositionedEnumerator.Position posObj = position as PositionedEnumerator.Position;
        if( posObj == null )
          throw new InvalidCastException();
        // Works on a copy of the given position, so advancing this enumerator leaves that object
        // as it was saved.
        m_data = new PositionedEnumerator.Position( posObj );
      }

      #endregion CONSTRUCTORS
    }

    #endregion INTERFACES

    // Number of list items in the sequence
    public int Count
    {
      get
      {
        int count = List.Count;
        if( count > 0 )
        {
          // Infinite repetition reports Int32.MaxValue. A finite count multiplies the list length
          // by NumRepetitions without an overflow check.
          if( InfiniteRepetition )
            count = Int32.MaxValue;
          else
            count *= NumRepetitions;
        }
        return count;
      }
    }

    public bool InfiniteRepetition
    {
      get
      {
        return NumRepetitions < 0;
      }
      set
      {
        // The setter ignores its value: assigning false still makes the repetition infinite.
        NumRepetitions = -1;
      }
    }
  }
}
