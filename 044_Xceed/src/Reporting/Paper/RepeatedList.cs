/*
 * Presents a chain of repeated sequences as one flat list that cycles: each RepeatedSequence
 * contributes its items List.Count times NumRepetitions, or without end when NumRepetitions is
 * negative, and sequences follow in the order they were added. Subclasses decide how sequences are
 * created and how a value enters one; IList.Add feeds the current sequence, which is the one added
 * most recently. Index lookup and enumeration both wrap past the last sequence back to the first,
 * and the enumerator can save a position and resume from it later.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  internal abstract class RepeatedList : IList, IPositionedEnumerable
  {
    #region MEMBERS

    protected ArrayList Sequences;
    protected RepeatedSequence CurrentSequenceInternal;

    #endregion MEMBERS

    #region ABSTRACT METHODS

    protected abstract int AddToSequence( object avalue, RepeatedSequence sequence );

    protected abstract void InsertToSequence( int index, object value, RepeatedSequence sequence );

    protected abstract RepeatedSequence CreateSequence();

    #endregion ABSTRACT METHODS

    #region CONSTRUCTORS

    public RepeatedList()
      : this( true )
    {
    }

    public RepeatedList( bool createDefaultEmptySequence )
      : base()
    {
      Sequences = new ArrayList( 1 );
      // The default sequence repeats without end (-1), so once it holds an element it reports
      // Int32.MaxValue and captures every non-negative index and every enumeration step, leaving
      // later sequences unreachable.
      if( createDefaultEmptySequence )
        AddNewSequence();
    }

    public void ClearAll()
    {
      Sequences.Clear();
    }

    #endregion

    #region PROPERTIES

    public int NumRepetitions
    {
      get
      {
        // Reads and writes the current sequence, so it needs one to exist; a list built with false
        // has none until a sequence is added.
        return CurrentSequenceInternal.NumRepetitions;
      }
      set
      {
        CurrentSequenceInternal.NumRepetitions = value; ;
      }
    }

    public void AddNewSequence()
    {
      AddNewSequence( -1 );
    }

    /// <summary>
    /// The new sequence becomes current, so later IList.Add calls fill it; with 2 repetitions, a
    /// list holding a and b contributes a, b, a, b.
    /// </summary>
    public void AddNewSequence( int numRepetitons )
    {
      RepeatedSequence sequence = CreateSequence();
      sequence.NumRepetitions = numRepetitons;
      Add( sequence );
    }

    #endregion

    /// <summary>
    /// Equal when both hold the same number of sequences and each pair matches under
    /// RepeatedSequence.Equals, which compares repetition counts and elements in order.
    /// </summary>
    public override bool Equals( object o )
    {
      bool returnValue = false;
      RepeatedList other = ( RepeatedList )o;

      returnValue = ( Sequences.Count == other.Sequences.Count );
      if( returnValue )
      {
        int numSequences = Sequences.Count;
        for( int i = 0; i < numSequences; i++ )
        {
          if( !Sequences[ i ].Equals( other.Sequences[ i ] ) )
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

    #region INTERFACES

    #region IList Members
    // Summary:
    //   Gets a value indicating whether the collection is read-only.
    //
    // Returns:
    //   true if the collection is read-only; otherwise, false.
    bool IList.IsReadOnly
    {
      get { return true; }
    }

    object IList.this[ int index ]
    {
      get
      {
        RepeatedSequence sequence;
        // The out index is reused to carry the position inside the chosen sequence's List.
        if( GetIndexInSequence( index, out sequence, out index ) )
          return sequence.List[ index ];
        throw new ArgumentOutOfRangeException();
      }
      set
      {
        RepeatedSequence sequence;
        if( GetIndexInSequence( index, out sequence, out index ) )
        {
          sequence.List[ index ] = value;
        }
        else
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Subtracts each sequence's repeated Count until the index falls inside one, then reduces it
    /// modulo that sequence's List.Count. If a whole pass over the sequences finds nothing, the
    /// pass repeats with the remainder, so lookups wrap around. Example: [a,b] twice (Count 4) then
    /// [c] once (Count 1), index 6: 6 to 2 after the first, 2 to 1 after the second, then 1 lands
    /// in the first sequence and gives b.
    /// </summary>
    protected bool GetIndexInSequence( int linearIndex, out RepeatedSequence sequence, out int indexInSequence )
    {
      sequence = null;
      indexInSequence = -1;
      int index = linearIndex;
      int seqCount;
      do
      {
        linearIndex = index;
        foreach( RepeatedSequence tmpSequence in Sequences )
        {
          seqCount = tmpSequence.Count;
          if( index < seqCount )
          {
            seqCount = tmpSequence.List.Count;
            index %= seqCount;
            sequence = tmpSequence;
            indexInSequence = index;
            return true;
          }
          else
            index -= seqCount;
        }
      }
      while( linearIndex != index );
      return false;
    }

    void IList.RemoveAt( int index )
    {
    }

    void IList.Insert( int index, object value )
    {
    }

    void IList.Remove( object value )
    {
    }

    bool IList.Contains( object value )
    {
      return false;
    }

    void IList.Clear()
    {
      Sequences.Clear();
      // Leaves one fresh endless sequence that is also current, so Add keeps working afterwards.
      AddNewSequence();
    }

    int IList.IndexOf( object value )
    {
      return 0;
    }

    int IList.Add( object value )
    {
      // Uses the current sequence as it is; the protected AddToSequence(value) overload creates
      // one first when none exists.
      return AddToSequence( value, CurrentSequenceInternal );
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }
    #endregion

    #region ICollection Members

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    int ICollection.Count
    {
      get
      {
        int returnValue = 0;
        int valueCount;
        foreach( RepeatedSequence seq in Sequences )
        {
          valueCount = seq.Count;
          // Only an endless sequence reports Int32.MaxValue; it ends the sum and the total is
          // MaxValue. Counts 4 and endless give MaxValue, counts 4 and 1 give 5.
          if( valueCount >= Int32.MaxValue )
          {
            returnValue = valueCount;
            break;
          }
          else
            returnValue += valueCount;
        }
        return returnValue;
      }
    }

    void ICollection.CopyTo( Array array, int index )
    {
    }

    object ICollection.SyncRoot
    {
      get { return null; }
    }

    #endregion ICollection Members

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
      // Enumerates the live Sequences list, not a copy.
      return new PositionedEnumerator( Sequences );
    }

    #endregion IEnumerable Members

    #region IPositionedEnumerable Members

    public IPositionedEnumerator GetEnumerator( IListPosition position )
    {
      if( position == null )
        return new PositionedEnumerator( Sequences );
      return new PositionedEnumerator( position );
    }

    #endregion IPositionedEnumerable Members

    #region SEQUENCES

    protected void Add( RepeatedSequence sequence )
    {
      Sequences.Add( sequence );
      CurrentSequenceInternal = sequence;
    }

    protected int AddToSequence( object value )
    {
      RepeatedSequence sequence = ObtainCurrentSequence();
      return AddToSequence( value, sequence );
    }

    protected void InsertToSequence( int index, object value )
    {
      RepeatedSequence sequence = ObtainCurrentSequence();
      InsertToSequence( index, value, sequence );
    }

    public RepeatedSequence ActiveSequence
    {
      get
      {
        return CurrentSequenceInternal;
      }
    }

    public RepeatedSequence ObtainCurrentSequence()
    {
      // Creates a default endless sequence on demand when none has been made current yet.
      if( CurrentSequenceInternal == null )
        AddNewSequence();
      return CurrentSequenceInternal;
    }

    public RepeatedSequence CurrentSequence
    {
      get
      {
        return CurrentSequenceInternal;
      }
    }

    #endregion SEQUENCES

    public class PositionedEnumerator : IPositionedEnumerator
    {
      #region CONSTRUCTORS

      public PositionedEnumerator( IList sequences )
      {
        // Shares the caller's list, so sequences added later are seen by this enumerator.
        Sequences = sequences;
        Reset();
      }

      #endregion

      #region PUBLIC METHODS

      // Summary:
      //   Advances the enumerator to the next element of the collection.
      //
      // Returns:
      //   true if the enumerator was successfully advanced to the next element; false if
      //   no sequence holds any element.
      public bool MoveNext()
      {
        bool returnValue = true;
        bool restart = false;
        // The sequence the search starts from, the last one before any move; reaching it again
        // with nothing to yield ends the call with false.
        int firstSequence = ( m_sequenceIndex < 0 ) ? Sequences.Count - 1 : m_sequenceIndex;
        do
        {
          // Keeps yielding from the current sequence while it has elements; only when it is
          // exhausted, or nothing has started, does the walk move to another sequence.
          if( ( m_enumerator != null ) && ( returnValue = m_enumerator.MoveNext() ) )
            continue;

          int sequenceCount = Sequences.Count;
          // Stepping past the last sequence wraps to the first, so enumeration cycles instead of
          // ending after the last sequence.
          if( ++m_sequenceIndex >= sequenceCount )
          {
            m_sequenceIndex = 0;
            if( sequenceCount <= 0 )
              return false;
          }

          RepeatedSequence sequence = ( RepeatedSequence )Sequences[ m_sequenceIndex ];
          // A fresh inner enumerator restarts the sequence, including its repetition count, each
          // time the walk reaches it.
          m_enumerator = sequence.GetEnumerator( null );
          m_enumerator.Reset();
          if( !( returnValue = m_enumerator.MoveNext() ) )
          {
            if( m_sequenceIndex != firstSequence )
              restart = true;
            else
            {
              restart = false;
              // If every sequence is empty, MoveNext returns false after trying each of them once.
              returnValue = false;
            }
          }
        }
        while( restart );
        return returnValue;
      }

      // Summary:
      //   Sets the enumerator to its initial position, which is before the first element
      //   in the collection.
      public void Reset()
      {
        // -1 means no sequence has been entered, so the first MoveNext starts at sequence 0.
        m_sequenceIndex = -1;
        m_enumerator = null;
      }

      public Object Current
      {
        get
        {
          // Before the first MoveNext the inner enumerator is null, so reading Current then fails.
          return m_enumerator.Current;
        }
      }

      public IListPosition GetCurrentPosition()
      {
        // The saved position snapshots the inner enumerator too, so advancing afterwards does not
        // move it.
        return new Position( Sequences, m_sequenceIndex, m_enumerator );
      }

      #endregion PUBLIC METHODS

      protected IList Sequences;
      protected int m_sequenceIndex;
      protected IPositionedEnumerator m_enumerator;

      #region POSITIONED ENUMERATOR SUBCLASSES

      protected class Position : IListPosition
      {
        public IList Sequences;
        public int SequenceIndex;
        public IListPosition PositionedSequenceEnumerator;

        public Position( IList sequences, int sequenceIndex, IPositionedEnumerator enumerator )
        {
          Sequences = sequences;
          SequenceIndex = sequenceIndex;
          // RepeatedSequence's position copies index and repetition, so this holds values, not a
          // live link to the enumerator.
          PositionedSequenceEnumerator = ( enumerator != null ) ? enumerator.GetCurrentPosition() : null;
        }
      }

      #endregion POSITIONED ENUMERATOR SUBCLASSES

      #region CONSTRUCTORS

      public PositionedEnumerator( IListPosition position )
      {
        PositionedEnumerator.Position posObj = position as PositionedEnumerator.Position;
        // Only positions made by this enumerator class are accepted; anything else, null included,
        // throws InvalidCastException.
        if( posObj == null )
          throw new InvalidCastException();
        Sequences = posObj.Sequences;
        m_sequenceIndex = posObj.SequenceIndex;
        if( posObj.PositionedSequenceEnumerator != null )
          m_enumerator = new RepeatedSequence.PositionedEnumerator( posObj.PositionedSequenceEnumerator );
        else
          m_enumerator = null;
      }

      #endregion CONSTRUCTORS
    }

    #endregion INTERFACES
  }
}
