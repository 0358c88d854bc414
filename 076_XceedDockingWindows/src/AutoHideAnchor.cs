/*
 * A borderless panel that records, at construction, which auto-hide position it stands for; that
 * position cannot change afterwards.
 */
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
  internal class AutoHideAnchor : Panel
  {
    public AutoHideAnchor( AutoHidePosition position )
    {
      this.BorderStyle = BorderStyle.None;

      m_position = position;
    }


    // Public Properties
    public AutoHidePosition AutoHidePosition
    {
      get
      {
        return m_position;
      }
    }

    // Private Fields
    private AutoHidePosition m_position;
  };
}
