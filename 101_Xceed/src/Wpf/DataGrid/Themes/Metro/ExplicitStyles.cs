/*
 * Metro explicit styles for the data grid, whose merged content is only the TableFlowView
 * all-controls dictionary; both constructors pass this same list whatever color mode is given.
 */
using System;
using System.Collections.Generic;
using Xceed.Wpf.Themes.Metro;

namespace Xceed.Wpf.DataGrid.Themes.Metro
{
  class ExplicitStyles : MetroStylesBase
  {
    public ExplicitStyles()
      : base( MergedDataList )
    {
    }

    public ExplicitStyles( ColorModeEnum colorMode )
      : base( MergedDataList )
    {
    }

    internal static readonly List<System.Type> MergedDataList = new List<System.Type>()
    {
      typeof( TableFlowView.AllControlsResourceDictionary )
    };
  }
}
