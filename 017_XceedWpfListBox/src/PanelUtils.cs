using System;
using Xceed.Wpf.Data;

namespace Xceed.Wpf.ListBox
{
  internal static class PanelUtils
  {
    /// <summary>
    /// Returns zero when the first path is null or empty, otherwise a value of zero or below for
    /// the depth at which the paths first differ. Example: depths 3 and 3 matching fully give (3 -
    /// 1) - 3 = -1.
    /// </summary>
    public static int CompareDataPaths( DataPath firstDataPath, DataPath secondDataPath )
    {
      // Handle the nulls and empties
      if( ( firstDataPath == null ) || ( firstDataPath.Depth == 0 ) )
        return 0;

      // A missing second path yields the negated depth of the first, e.g. -3 for a first path of
      // depth 3.
      if( ( secondDataPath == null ) || ( secondDataPath.Depth == 0 ) )
        return -firstDataPath.Depth;

      // Cache the counts
      int firstDataPathDepth = firstDataPath.Depth;
      // One is subtracted so that a fully matching path ends at depth minus one.
      int secondDataPathDepth = secondDataPath.Depth - 1;
      // Note : secondary level is depth - 1 to avoid having GroupDataItem evaluated.

      int index;

      // Driven by the first : No need to see what lays beyond.
      for( index = 0; ( index != firstDataPathDepth ) && ( index != secondDataPath.Depth ); index++ )
      {
        // Items considered different are stopping any comparison.
        if( !firstDataPath[ index ].Equals( secondDataPath[ index ] ) )
          return ( index - firstDataPathDepth );
      }

      // Reached only when every level of the first path matched the second.
      return ( secondDataPathDepth - index );
    }

    /// <summary>
    /// A path whose last child is a GroupDataItem gets the group header configuration; every other
    /// path gets the item configuration.
    /// </summary>
    public static ListBoxContainerConfigurationBase GetContainerConfigurationFromDataPath( DataPath dataPath, ListBoxContainerConfigurationBase itemConfiguration, ListBoxContainerConfigurationBase groupHeaderConfiguration )
    {
      // A null path is rejected up front because LastChild is read right after.
      if( dataPath == null )
        throw new ArgumentNullException( "dataPath shouldn't be null here.", "dataPath" );

      // Is the datapath a "header" dataPath ?
      if( dataPath.LastChild is GroupDataItem )
        return groupHeaderConfiguration;

      // Should always return the Item Configuration, since a dataPath always represents some kind of item.
      return itemConfiguration;
    }
  }
}
