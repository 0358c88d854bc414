/*
 * A list of container descriptions that can also be searched by data path, and that carries a
 * forced sticky description and an injected group header count.
 */
using System.Collections.Generic;
using Xceed.Wpf.Data;

namespace Xceed.Wpf.ListBox
{
  internal class ContainerDescriptionList : List<ContainerDescription>
  {
    public ContainerDescriptionList()
      : base()
    {
    }

    public ContainerDescription ForcedStickyContainerDescription
    {
      get;
      set;
    }

    public int InjectedGroupHeaderCount
    {
      get;
      set;
    }

    /// <summary>
    /// Linear scan returning the first description whose path equals dataPath, skipping null
    /// entries and pathless descriptions; a null or unmatched path gives null.
    /// </summary>
    public ContainerDescription this[ DataPath dataPath ]
    {
      get
      {
        if( dataPath == null )
          return null;

        for( int i = 0, count = this.Count; i < count; i++ )
        {
          var description = this[ i ];

          if( description == null )
            continue;

          var currentPath = description.DataPath;

          if( ( currentPath != null ) && ( currentPath.Equals( dataPath ) ) )
            return description;
        }

        return null;
      }
    }

    /// <summary>
    /// Same scan as the indexer, returning the position or -1.
    /// </summary>
    public int IndexOf( DataPath dataPath )
    {
      if( dataPath == null )
        return -1;

      for( int i = 0, count = this.Count; i < count; i++ )
      {
        var description = this[ i ];

        if( description == null )
          continue;

        var currentPath = description.DataPath;

        if( ( currentPath != null ) && ( currentPath.Equals( dataPath ) ) )
          return i;
      }

      return -1;
    }
  }
}
