using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.UI.Adaptive;
using Xceed.UI.Classic;
using Xceed.UI.WindowsXP;
using Xunit;

namespace Xceed.UI.Tests
{
  internal class ArrowKeysControl : ThemedScrollableControl
  {
    protected override bool IsInputKey( Keys keyData )
    {
      return ( keyData == Keys.Left ) || base.IsInputKey( keyData );
    }
  }

  public class ThemedControlTests
  {
    // A child without a style of its own takes its parent's style and theme, and is told when
    // they change; its own style wins until reset.
    [Fact]
    public void ChildFollowsTheAmbientStyleUntilItSetsItsOwn()
    {
      using( ThemedContainerControl parent = new ThemedContainerControl() )
      {
        PartsControl child = new PartsControl();
        parent.Controls.Add( child );
        int changes = 0;
        child.UIStyleChanged += delegate { changes++; };

        parent.UIStyle = UIStyle.WindowsXP;
        Assert.Equal( UIStyle.WindowsXP, child.UIStyle );
        Assert.Same( parent.Theme, child.Theme );
        Assert.Equal( 1, changes );

        child.UIStyle = UIStyle.WindowsClassic;
        Assert.IsType<ClassicTheme>( child.Theme );
        parent.UIStyle = UIStyle.System;
        Assert.Equal( UIStyle.WindowsClassic, child.UIStyle );
        Assert.Equal( 2, changes );

        child.ResetUIStyle();
        Assert.Equal( UIStyle.System, child.UIStyle );
        Assert.Same( ThemeCache.System, child.Theme );
      }
    }

    // Cloning goes through the control's template constructor, which copies the property bag
    // (UI style) and the properties set on the template.
    [Fact]
    public void CloneControlCopiesStyleAndSetProperties()
    {
      using( PartsControl template = new PartsControl() )
      {
        template.UIStyle = UIStyle.WindowsXP;
        template.BackColor = Color.Teal;
        template.Size = new Size( 77, 33 );

        using( Control clone = ThemedControl.CloneControl( template ) )
        {
          PartsControl copy = Assert.IsType<PartsControl>( clone );
          Assert.NotSame( template, copy );
          Assert.Equal( UIStyle.WindowsXP, copy.UIStyle );
          Assert.Equal( Color.Teal, copy.BackColor );
          Assert.Equal( new Size( 77, 33 ), copy.Size );
        }
      }
    }

    // The adaptive System theme finds no visual styles here and keeps the classic theme; the XP
    // adaptive theme falls back to the built-in XP skins.
    [Fact]
    public void AdaptiveThemesFallBackWithoutVisualStyles()
    {
      UserPreferenceTheme system = new UserPreferenceTheme();
      Theme active = system.ActiveTheme;
      Assert.IsType<ClassicTheme>( active );
      Assert.False( system.IsVisualRendered );

      system.AdjustToSystemColors();
      Assert.Same( active, system.ActiveTheme );

      UserPreferenceXPTheme xp = new UserPreferenceXPTheme();
      Assert.IsType<WindowsXPTheme>( xp.ActiveTheme );
      Assert.Equal( "System.WindowsXP", xp.Name );
    }

    [Fact]
    public void KeyboardHandlingForwardsToTheControl()
    {
      using( ArrowKeysControl control = new ArrowKeysControl() )
      {
        IKeyboardHandling handling = control;
        Assert.True( handling.IsInputKey( Keys.Left ) );
        Assert.False( handling.IsInputKey( Keys.Tab ) );
      }
    }

    [Fact]
    public void ResourceAssemblyStyleNeedsAnAssembly()
    {
      using( ThemedControl control = new ThemedControl() )
      {
        Assert.Throws<InvalidOperationException>( () => control.UIStyle = UIStyle.ResourceAssembly );

        control.ResourceAssembly = typeof( ThemedControl ).Assembly;
        Assert.Equal( UIStyle.ResourceAssembly, control.UIStyle );
        Assert.IsType<WindowsXPTheme>( control.Theme );

        // An assembly without a UIStyle resource set is refused.
        Assert.Throws<InvalidOperationException>( () => control.ResourceAssembly = typeof( ThemedControlTests ).Assembly );
      }
    }
  }
}
