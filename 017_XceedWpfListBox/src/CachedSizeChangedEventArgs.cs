using System;
using System.Windows;

namespace Xceed.Wpf.ListBox
{
  internal class CachedSizeChangedEventArgs : EventArgs
  {
    public CachedSizeChangedEventArgs( Size oldSize, Size newSize )
    {
      this.OldSize = oldSize;
      this.NewSize = newSize;
    }

    public Size OldSize
    {
      get;
      private set;
    }

    public Size NewSize
    {
      get;
      private set;
    }

    /// <summary>
    /// Reports whether a size change needs a new layout; only growth on the axis that the mode
    /// stacks along counts, and Floating checks both axes.
    /// </summary>
    public Boolean ShouldInvalidateLayout( ContainerLayoutMode positioningContainerLayoutMode )
    {
      if( ( positioningContainerLayoutMode == ContainerLayoutMode.Horizontal ) || ( positioningContainerLayoutMode == ContainerLayoutMode.Floating ) )
      {
        //horizontal or floating : scroll occurs when the height change for rows that are larger than them
        if( this.NewSize.Height > this.OldSize.Height )
        {
          return true;
        }
      }

      if( ( positioningContainerLayoutMode == ContainerLayoutMode.Vertical ) || ( positioningContainerLayoutMode == ContainerLayoutMode.Floating ) )
      {
        //vertical or floating : scroll occurs when the width change for columns that are larger than them
        if( this.NewSize.Width > this.OldSize.Width )
        {
          return true;
        }
      }

      return false;
    }
  }
}
