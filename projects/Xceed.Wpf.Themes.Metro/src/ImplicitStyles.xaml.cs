using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Themes.Metro
{
  /// <summary>
  /// The Metro styles applied by type (StyleUsageMode.Implicit): each is based on its keyed style
  /// of ExplicitStyles, which is merged in first.
  /// </summary>
  public partial class ImplicitStyles : MetroStylesBase
  {
    public ImplicitStyles( ColorModeEnum colorMode )
      : base( new List<Type>() { typeof( ExplicitStyles ) } )
    {
    }

    public override void Initialize()
    {
      this.InitializeComponent();
    }
  }
}
