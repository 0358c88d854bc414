/*
 * Gives a KeyStatePanel Keys.Scroll as its VirtualKey and "SCRL" as its DefaultText. The four
 * constructors pass text and image index to the base unchanged.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.StatusBar
{
  [Description( "Represents a SmartItem designed to be used as a panel that displays the state of the ScrollLock key for the SmartStatusBar SmartControl." )]
  public class ScrollStatePanel : KeyStatePanel
  {
    public ScrollStatePanel()
    {
    }

    public ScrollStatePanel( string text )
      : base( text )
    {
    }

    public ScrollStatePanel( int imageIndex )
      : base( imageIndex )
    {
    }

    public ScrollStatePanel( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    /// <summary>
    /// Keys.Scroll is the Windows Forms value for the ScrollLock key, which matches the Description
    /// on the class.
    /// </summary>
    protected override Keys VirtualKey
    {
      get
      {
        return Keys.Scroll;
      }
    }

    protected override string DefaultText
    {
      get
      {
        return "SCRL";
      }
    }
  }
}
