/*
 * Builds the data grid's TableFlowView Metro dictionary from XAML, merging one brush set with the
 * shared Metro all-controls dictionary, picked by color mode.
 */
using System.Collections.Generic;
using Xceed.Wpf.Themes.Metro;

namespace Xceed.Wpf.DataGrid.Themes.Metro.TableFlowView
{
  internal partial class AllControlsResourceDictionary : MetroStylesBase
  {
    public AllControlsResourceDictionary()
      : base( LightMergedDataList )
    {
    }

    /// <summary>
    /// Only ColorModeEnum.Light selects the light brushes; every other value falls to
    /// DarkMergedDataList, while the parameterless constructor always uses the light list.
    /// </summary>
    public AllControlsResourceDictionary( ColorModeEnum colorMode )
      : base( colorMode == ColorModeEnum.Light ? LightMergedDataList : DarkMergedDataList )
    {
    }

    public override void Initialize()
    {
      this.InitializeComponent();
    }
    internal static readonly List<System.Type> LightMergedDataList = new List<System.Type>()
    {
      typeof( Xceed.Wpf.DataGrid.Themes.Metro.Light.Brushes )
      , typeof( Xceed.Wpf.Themes.Metro.AllControlsResourceDictionary )
    };

    internal static readonly List<System.Type> DarkMergedDataList = new List<System.Type>()
    {
      typeof( Xceed.Wpf.DataGrid.Themes.Metro.Dark.Brushes )
      , typeof( Xceed.Wpf.Themes.Metro.AllControlsResourceDictionary )
    };
  }
}
