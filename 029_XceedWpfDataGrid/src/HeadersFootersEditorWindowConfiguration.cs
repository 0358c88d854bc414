/*
 * Carries the settings for opening a HeadersFootersEditorWindow: the DataGridContext, which is
 * required and rejected when null, and the starting minimum and maximum sizes.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class HeadersFootersEditorWindowConfiguration
  {
    internal HeadersFootersEditorWindowConfiguration(
    DataGridContext dataGridContext,
    Size startMinSize,
    Size startMaxSize )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      this.DataGridContext = dataGridContext;
      this.StartMinSize = startMinSize;
      this.StartMaxSize = startMaxSize;
    }

    internal DataGridContext DataGridContext
    {
      get;
    }

    /// <summary>
    /// Size is a struct, so these properties hold copies fixed at construction and are read only by
    /// the window constructor.
    /// </summary>
    internal Size StartMinSize
    {
      get;
    }

    internal Size StartMaxSize
    {
      get;
    }
  }
}
