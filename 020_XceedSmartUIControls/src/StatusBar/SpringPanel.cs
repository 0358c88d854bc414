/*
 * A Panel subtype with no behavior of its own; StatusBarLayout detects it with an is-test and
 * gives each one an equal share of the spare width.
 */
using System.ComponentModel;

namespace Xceed.SmartUI.Controls.StatusBar
{
  [Description( "Represents a SmartItem designed to be used as a spring panel for the SmartStatusBar SmartControl." )]
  public class SpringPanel : Panel
  {
    public SpringPanel()
    {
    }

    public SpringPanel( string text )
      : base( text )
    {
    }

    public SpringPanel( int imageIndex )
      : base( imageIndex )
    {
    }

    public SpringPanel( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }
  }
}
