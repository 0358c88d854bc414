using System.Collections.Generic;
using System.Collections.Specialized;
using Xceed.Utils;
using Xceed.Utils.Wpf;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  public class UtilsTests
  {
    // A page lock count, as VirtualPage keeps it.
    private sealed class CountingState : DeferredDisposableState
    {
      internal CountingState( Counter counter ) { m_counter = counter; }
      protected override object SyncRoot { get { return m_counter; } }
      protected override bool IsDeferred { get { return m_counter.Count > 0; } }
      protected override void Increment() { m_counter.Count++; }
      protected override void Decrement() { m_counter.Count--; }
      protected override void OnDeferStarted() { m_counter.Started++; }
      protected override void OnDeferEnded( bool disposing ) { m_counter.Ended++; }
      private readonly Counter m_counter;
    }

    private sealed class Counter
    {
      internal int Count, Started, Ended;
    }

    [Fact]
    public void NestedDefersStartAndEndOnce()
    {
      var counter = new Counter();
      var outer = new DeferredDisposable( new CountingState( counter ) );
      var inner = new DeferredDisposable( new CountingState( counter ) );

      inner.Dispose();
      // The second Dispose of the same instance changes nothing: the count stays at 1.
      inner.Dispose();
      Assert.Equal( 1, counter.Count );
      Assert.Equal( 0, counter.Ended );

      // The last release brings the count to zero and ends the defer, which started and ends once
      // for both.
      outer.Dispose();
      Assert.Equal( 0, counter.Count );
      Assert.Equal( 1, counter.Started );
      Assert.Equal( 1, counter.Ended );
    }

    [Fact]
    public void DiffFindsAddedRemovedAndMovedItems()
    {
      var added = new List<string>();
      var removed = new List<string>();
      var moved = new List<string>();

      // "a" and "c" are in both sequences but in another order, so they are reported as moved; "b"
      // and "d" come in their old order.
      new[] { "a", "b", "c", "d" }.Diff( new[] { "c", "a", "e" }, added, removed, moved );

      Assert.Equal( new[] { "e" }, added );
      Assert.Equal( new[] { "b", "d" }, removed );
      Assert.Equal( new[] { "a", "c" }, moved );
    }

    [Fact]
    public void NeighbouringReplacementsMergeAndOthersReset()
    {
      var first = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, "n0", "o0", 4 );
      var next = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, "n1", "o1", 5 );
      var far = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, "n9", "o9", 9 );

      // Merging into null gives the new change itself.
      Assert.Same( first, ( ( NotifyCollectionChangedEventArgs )null ).MergeWith( first ) );

      // Replacements at 4 and 5 are neighbours, so they merge into one starting at 4.
      var merged = first.MergeWith( next );
      Assert.Equal( NotifyCollectionChangedAction.Replace, merged.Action );
      Assert.Equal( 4, merged.NewStartingIndex );
      Assert.Equal( new object[] { "n0", "n1" }, merged.NewItems );
      // Index 9 does not follow 4..5, so the merge falls back to a Reset.
      Assert.Equal( NotifyCollectionChangedAction.Reset, merged.MergeWith( far ).Action );
    }

    [Fact]
    public void ResetFlagHoldsWhileSet()
    {
      var flag = AutoResetFlagFactory.Create( true );
      using( flag.Set() )
      {
        Assert.True( flag.IsSet );
        // Set while already set throws; disposing the first Set clears the flag.
        Assert.Throws<System.InvalidOperationException>( () => flag.Set() );
      }

      Assert.False( flag.IsSet );
    }
  }
}
