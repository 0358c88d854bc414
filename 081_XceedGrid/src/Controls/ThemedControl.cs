/*
 * Control base that draws with its GridControl parent's theme, falling back to the system theme
 * from ThemeCache when the parent is missing or of another type; it turns on double buffering.
 */
using System.Windows.Forms;
using Att = System.ComponentModel;

using Xceed.Grid;
using Xceed.Grid.UIStyle;

namespace Xceed.Grid.Controls
{
  [Att.ToolboxItem( false )]
  public class ThemedControl : Control
  {
    internal ThemedControl()
    {
      this.SetStyle( ControlStyles.DoubleBuffer, true );
    }

    internal Xceed.Grid.UIStyle.Theme Theme
    {
      get
      {
        return this.AmbientTheme;
      }
    }

    internal Xceed.Grid.UIStyle.Theme AmbientTheme
    {
      get
      {
        if( ( this.Parent != null ) && ( this.Parent is GridControl ) )
          return ( ( GridControl )this.Parent ).Theme;
        return this.DefaultTheme;
      }
    }

    internal Xceed.Grid.UIStyle.Theme DefaultTheme
    {
      get
      {
        return ThemeCache.System;
      }
    }
  }
}
