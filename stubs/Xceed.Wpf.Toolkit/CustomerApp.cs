// Replacement for the customer's recipe-editor assemblies that two kept converters and one editor
// use (ConfigSuite string table, the SmartRecipeConfig control) and for the no-op calls its
// obfuscator left in two Toolkit files. Called members only.
using System.Windows;
using System.Windows.Controls;

namespace ConfigSuite.Internationalization
{
  public static class StringTable
  {
    public static string BooleanType_True { get { return "True"; } }
    public static string BooleanType_False { get { return "False"; } }
    public static string Disabled { get { return "Disabled"; } }
    public static string CacheWindows_OnDemand { get { return "On demand"; } }
    public static string CacheWindows_PreCached { get { return "Pre-cached"; } }
  }
}

namespace Xceed.Wpf.Toolkit.Controls
{
  /// <summary>The recipe configuration editor (its markup stays out): holds the edited value.</summary>
  public class SmartRecipeConfig : UserControl
  {
    public static readonly DependencyProperty SmartConfigProperty = DependencyProperty.Register( "SmartConfig", typeof( object ), typeof( SmartRecipeConfig ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

    public object SmartConfig
    {
      get { return this.GetValue( SmartConfigProperty ); }
      set { this.SetValue( SmartConfigProperty, value ); }
    }
  }
}

namespace edv63PizAdS5kCHAYqPj
{
  internal static class AZLPd8izqeHU5GYHgaBv
  {
    internal static void lhLizcmNMK6()
    {
    }

    internal static void awtxtt9Xgua()
    {
    }
  }
}

namespace w3RMmuxapNVMmI9Bs744
{
  internal static class gUDiY4xa2Mlk1fT9k9CK
  {
    internal static void FZQxBs920vP()
    {
    }
  }
}
