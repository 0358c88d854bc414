/*
 * Turns any collection change into a Reset notification and keeps the real change on
 * OriginalEventArgs for handlers that check for this type.
 */
using System;
using System.Collections.Specialized;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class NotifyRangeCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
  {
    internal NotifyRangeCollectionChangedEventArgs( NotifyCollectionChangedEventArgs args ) : base( NotifyCollectionChangedAction.Reset )
    {
      if( args == null )
        throw new ArgumentNullException( "args" );

      this.OriginalEventArgs = args;
    }

    internal NotifyCollectionChangedEventArgs OriginalEventArgs { get; }
  }
}
