/*
 * Maps an item offset, or a long enumerator index, to an item offset for a given panel, and
 * reports whether forced-offset sync should be disabled.
 */
namespace Xceed.Wpf.ListBox
{
  internal interface IForcedOffsetBehaviorProvider
  {
    double GetItemOffsetForForcedContext( PanelBase panel, double itemOffset );
    double GetItemOffsetFromDataSourceEnumeratorIndex( PanelBase panel, long index );
    bool ShouldDisableForcedOffsetSync( PanelBase panel );
  }
}
