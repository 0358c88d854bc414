/*
 * Implicit Metro styles for the data grid that merge in ExplicitStyles; the color-mode constructor
 * passes the same list as the parameterless one.
 */
using System.Collections.Generic;
using Xceed.Wpf.Themes.Metro;

namespace Xceed.Wpf.DataGrid.Themes.Metro
{
  internal partial class ImplicitStyles : MetroStylesBase
  {
    public ImplicitStyles() : base( _mergedDataList )
    {
    }

    public ImplicitStyles( ColorModeEnum colorMode )
      : base( _mergedDataList )
    {
    }

    /// <summary>
    /// Loads the XAML-generated part of this partial class when the base type calls Initialize.
    /// </summary>
    public override void Initialize()
    {
      this.InitializeComponent();
    }

    internal static readonly List<System.Type> _mergedDataList = new List<System.Type>()
    {
      typeof( ExplicitStyles )
    };
  }
}
