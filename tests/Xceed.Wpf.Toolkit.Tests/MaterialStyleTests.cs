using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Xceed.Wpf.Toolkit.Tests
{
  /// <summary>
  /// The Material controls compute MaterialAccentBrush and MaterialForeground from MaterialAccent; their
  /// default styles (Themes/Generic.xaml, read as XML: WPF does not load under Mono) must use them and
  /// give the ink ripple a brush (InkEffectBrush has no default).
  /// </summary>
  public class MaterialStyleTests
  {
    [Fact]
    public void MaterialStylesBindTheComputedBrushes()
    {
      XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
      // Generic.xaml sits next to the test binary; styles are keyed by TargetType, so two styles
      // for one type would make ToDictionary throw.
      var styles = XDocument.Load( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Generic.xaml" ) ).Root.Elements( wpf + "Style" ).ToDictionary( style => ( string )style.Attribute( "TargetType" ) );
      // Each line is a control name, then Property=Source pairs that must each appear as a setter
      // binding to the control's own property.
      string[] expected =
      {
        "MaterialButton Background=MaterialAccentBrush Foreground=MaterialForeground InkEffectBrush=MaterialForeground",
        "MaterialDropDown Background=MaterialAccentBrush Foreground=MaterialForeground InkEffectBrush=MaterialForeground",
        "MaterialComboBox InkEffectBrush=MaterialAccentBrush",
        "MaterialListBox InkEffectBrush=MaterialAccentBrush",
        "MaterialTabControl InkEffectBrush=MaterialAccentBrush",
        "MaterialHamburger Background=MaterialAccentBrush Foreground=MaterialForeground",
        "MaterialHamburgerMenu Background=MaterialAccentBrush Foreground=MaterialForeground",
        "MaterialToast Background=MaterialAccentBrush Foreground=MaterialForeground",
        "MaterialToolTip Background=MaterialAccentBrush Foreground=MaterialForeground",
        "MaterialSlider Background=MaterialAccentBrush Foreground=MaterialForeground",
        "MaterialCheckBox Background=MaterialAccentBrush",
        "MaterialRadioButton Background=MaterialAccentBrush",
        "MaterialProgressBar Foreground=MaterialAccentBrush",
        "MaterialProgressBarCircular Foreground=MaterialAccentBrush",
        "MaterialSwitch ThumbCheckedBackground=MaterialAccentBrush",
        "MaterialTextField WatermarkFocusBrush=MaterialAccentBrush",
      };

      foreach( string[] line in expected.Select( line => line.Split( ' ' ) ) )
        foreach( string[] setter in line.Skip( 1 ).Select( pair => pair.Split( '=' ) ) )
          Assert.True( styles[ "{x:Type local:" + line[ 0 ] + "}" ].Descendants( wpf + "Setter" ).Any( s => ( string )s.Attribute( "Property" ) == setter[ 0 ]
            && ( string )s.Attribute( "Value" ) == "{Binding " + setter[ 1 ] + ", RelativeSource={RelativeSource Self}}" ), line[ 0 ] + " " + setter[ 0 ] );
    }
  }
}
