using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Themes.Metro
{
  /// <summary>
  /// The Metro styles of every control, as one dictionary a theme built on this one merges after its own brushes
  /// (the DataGrid's Metro theme lists it): the keyed styles of ExplicitStyles.
  /// </summary>
  public class AllControlsResourceDictionary : MetroStylesBase
  {
    public AllControlsResourceDictionary( ColorModeEnum colorMode )
      : base( new List<Type>() { typeof( ExplicitStyles ) } )
    {
    }
  }
}
