// Writes the plain (flat colour) Windows XP skin resource set built into Xceed.UI:
//   mcs -r:System.Drawing MakeWindowsXPResources.cs && mono MakeWindowsXPResources.exe ../../../024_XceedUI/src/WindowsXP/WindowsXP.resources
// No skin art is in the repository: every part is a "SolidSkin" or "GradientSkin" entry that
// ImageSkinBuilder turns into a skin (keys <Part>, <Part>.BorderColor/.FillColor/.Borders or
// <Part>.Color1/.Color2/.GradientStyle). The blank "CheckBoxDisabled.Image" only marks the set as
// a UIStyle set for WindowsXPTheme's loader.
using System;
using System.Drawing;
using System.Resources;

static class MakeWindowsXPResources
{
  /// <summary>
  /// Shared by the helpers and set only by the using in Main, so they must be called inside it.
  /// </summary>
  static IResourceWriter w;

  static void Solid( string key, Color border, Color fill, string borders )
  {
    // The part key holds the skin kind, and the suffixed keys hold its parameters.
    // ImageSkinBuilder finds them by these exact names, so renaming a suffix drops that setting.
    w.AddResource( key, "SolidSkin" );
    w.AddResource( key + ".BorderColor", border );
    w.AddResource( key + ".FillColor", fill );
    w.AddResource( key + ".Borders", borders );
  }

  static void Gradient( string key, Color c1, Color c2 )
  {
    w.AddResource( key, "GradientSkin" );
    w.AddResource( key + ".Color1", c1 );
    w.AddResource( key + ".Color2", c2 );
    w.AddResource( key + ".GradientStyle", "Vertical" );
  }

  // Idle, Over (hot), Down (pressed), Disabled of one part.
  static void States( string key, Color border, Color idle, Color over, Color down, Color disabledBorder, Color disabled, string borders )
  {
    Solid( key, border, idle, borders );
    // States names its variants by suffix: "Button" writes Button, ButtonOver, ButtonDown and
    // ButtonDisabled, each with four keys, which makes 16 resources.
    Solid( key + "Over", border, over, borders );
    Solid( key + "Down", border, down, borders );
    Solid( key + "Disabled", disabledBorder, disabled, borders );
  }

  /// <summary>
  /// Always fully opaque (alpha 255). Each component must be 0 to 255, or Color.FromArgb throws.
  /// </summary>
  static Color C( int r, int g, int b ) { return Color.FromArgb( r, g, b ); }

  static void Main( string[] args )
  {
    // args[0] is the output path and is required; without it this throws before anything is
    // written. Disposing the writer is what writes the file.
    using( w = new ResourceWriter( args[ 0 ] ) )
    {
      Color disabledBorder = C( 201, 199, 186 ), disabledFill = C( 245, 244, 234 );

      States( "Button", C( 0, 60, 116 ), C( 244, 243, 238 ), C( 255, 240, 207 ), C( 226, 225, 218 ), disabledBorder, disabledFill, "All" );
      States( "ComboBoxButton", C( 180, 200, 246 ), C( 193, 211, 251 ), C( 210, 222, 254 ), C( 152, 180, 246 ), disabledBorder, disabledFill, "All" );
      // The scroll buttons use their own lighter disabled colours instead of the shared
      // disabledBorder and disabledFill.
      foreach( string part in new string[] { "ScrollUpButton", "ScrollDownButton", "ScrollLeftButton", "ScrollRightButton" } )
        States( part, C( 180, 200, 246 ), C( 193, 211, 251 ), C( 210, 222, 254 ), C( 152, 180, 246 ), C( 232, 232, 226 ), C( 244, 243, 238 ), "All" );
      foreach( string part in new string[] { "ScrollThumb", "ScrollThumbVertical" } )
        States( part, C( 164, 187, 240 ), C( 198, 214, 252 ), C( 218, 230, 254 ), C( 168, 190, 245 ), C( 232, 232, 226 ), C( 244, 243, 238 ), "All" );
      foreach( string part in new string[] { "ScrollShaft", "ScrollShaftVertical" } )
        States( part, C( 243, 241, 236 ), C( 243, 241, 236 ), C( 236, 234, 226 ), C( 194, 192, 180 ), C( 250, 250, 248 ), C( 250, 250, 248 ), "None" );
      // Grippers get the plain value "None" with no parameter keys, still under all four state
      // names.
      foreach( string part in new string[] { "ScrollGripper", "ScrollGripperVertical" } )
        foreach( string state in new string[] { "", "Over", "Down", "Disabled" } )
          w.AddResource( part + state, "None" );

      foreach( string part in new string[] { "CheckBox", "RadioButton" } )
      {
        States( part, C( 28, 81, 128 ), C( 255, 255, 255 ), C( 255, 240, 207 ), C( 176, 176, 167 ), C( 202, 200, 187 ), disabledFill, "All" );
        // Checked variants are written for both parts; the Mixed states below are written only for
        // CheckBox.
        States( part + "Checked", C( 28, 81, 128 ), C( 33, 161, 33 ), C( 80, 190, 80 ), C( 20, 120, 20 ), C( 202, 200, 187 ), C( 190, 200, 190 ), "All" );
        if( part == "CheckBox" )
          States( part + "Mixed", C( 28, 81, 128 ), C( 120, 170, 120 ), C( 150, 200, 150 ), C( 90, 130, 90 ), C( 202, 200, 187 ), C( 215, 220, 215 ), "All" );
      }

      Solid( "ComboBoxBorder", C( 127, 157, 185 ), C( 255, 255, 255 ), "All" );
      Solid( "ComboBoxBorderDisabled", disabledBorder, disabledFill, "All" );
      Solid( "TextBoxBorder", C( 127, 157, 185 ), C( 255, 255, 255 ), "All" );
      Solid( "ListBoxBorder", C( 127, 157, 185 ), C( 255, 255, 255 ), "All" );
      Solid( "GroupBox", C( 208, 208, 191 ), C( 236, 233, 216 ), "All" );
      Solid( "Panel", C( 208, 208, 191 ), C( 236, 233, 216 ), "All" );
      // The border equals the fill and no border is drawn, so the size box is a flat patch.
      Solid( "ScrollBarSizeBox", C( 236, 233, 216 ), C( 236, 233, 216 ), "None" );
      Solid( "TreeCollapse", C( 148, 148, 148 ), C( 255, 255, 255 ), "All" );
      Solid( "TreeExpand", C( 148, 148, 148 ), C( 230, 230, 230 ), "All" );

      Gradient( "ExplorerTaskPaneBackground", C( 123, 162, 231 ), C( 99, 117, 214 ) );
      Gradient( "RebarBackground", C( 255, 255, 255 ), C( 236, 233, 216 ) );
      Gradient( "NormalGroupHeaderBackground", C( 255, 255, 255 ), C( 198, 211, 247 ) );
      Gradient( "SpecialGroupHeaderBackground", C( 0, 73, 181 ), C( 40, 91, 197 ) );
      Gradient( "ShortcutBarHeaderBackground", C( 255, 255, 255 ), C( 214, 223, 247 ) );
      Gradient( "ShortcutBarHeaderItem", C( 255, 255, 255 ), C( 214, 223, 247 ) );
      Gradient( "ShortcutBarHeaderItemOver", C( 255, 255, 255 ), C( 255, 200, 60 ) );
      Gradient( "ShortcutBarHeaderItemDown", C( 214, 223, 247 ), C( 255, 255, 255 ) );

      foreach( string part in new string[] { "NormalGroup", "SpecialGroup" } )
      {
        Solid( part + "Collapse", C( 148, 148, 148 ), C( 255, 255, 255 ), "All" );
        Solid( part + "CollapseOver", C( 148, 148, 148 ), C( 255, 240, 207 ), "All" );
        Solid( part + "Expand", C( 148, 148, 148 ), C( 230, 230, 230 ), "All" );
        Solid( part + "ExpandOver", C( 148, 148, 148 ), C( 255, 240, 207 ), "All" );
      }

      w.AddResource( "CheckBoxDisabled.Image", new Bitmap( 13, 13 ) );
    }
  }
}
