/*
 * An immutable bundle holds what ColumnFilterControlWindow needs: the grid context, which is
 * required and throws when null, and the filter context, which may be null. It also holds the size
 * limits applied until the window loads and the screen rectangle the window is fitted into. An
 * empty Placement leaves the window's position unchanged.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class ColumnFilterControlWindowConfiguration
  {
    internal ColumnFilterControlWindowConfiguration(
      DataGridContext dataGridContext,
      ColumnFilterContext filterContext,
      Size startMinSize,
      Size startMaxSize,
      Rect placement )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      this.DataGridContext = dataGridContext;
      this.FilterContext = filterContext;
      this.StartMinSize = startMinSize;
      this.StartMaxSize = startMaxSize;
      this.Placement = placement;
    }

    internal DataGridContext DataGridContext
    {
      get;
    }

    internal ColumnFilterContext FilterContext
    {
      get;
    }

    internal Size StartMinSize
    {
      get;
    }

    internal Size StartMaxSize
    {
      get;
    }

    internal Rect Placement
    {
      get;
    }
  }
}
