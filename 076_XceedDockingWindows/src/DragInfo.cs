/*
 * Carries a snapshot of one drag: the dockable window, its target dock position, the mouse point
 * and an optional client host type. Values are set only by the constructors and read through
 * get-only properties, so an instance does not change after construction.
 */
using System.Drawing;

namespace Xceed.DockingWindows
{
  internal class DragInfo
  {
    public System.Type ClientHostType
    { 
      get
      {
        return m_clientHostType;
      }
    }

    public DockPosition DockPosition
    {
      get
      {
        return m_dockPosition;
      }
    }

    public Point MousePosition
    {
      get
      {
        return m_mousePos;
      }
    }

    public IDockable DockableWindow
    {
      get
      {
        return m_dockableWindow;
      }
    }

    #region private fields
    private System.Type m_clientHostType = null;
    private DockPosition m_dockPosition = DockPosition.Group;
    private Point m_mousePos = System.Drawing.Point.Empty;
    private IDockable m_dockableWindow = null;
    #endregion 

    /// <summary>
    /// Leaves every field at its default: Group position, empty point, null window and null host
    /// type.
    /// </summary>
    public DragInfo()
    {
    }

    public DragInfo(IDockable dockableWindow, DockPosition dockPosition, Point mousePos, System.Type clientHostType)
    {
      this.m_dockPosition = dockPosition;
      this.m_mousePos = mousePos;
      this.m_dockableWindow = dockableWindow;
      this.m_clientHostType = clientHostType;
    }

    /// <summary>
    /// Same as the four-argument form but leaves ClientHostType null.
    /// </summary>
    public DragInfo(IDockable dockableWindow, DockPosition dockPosition, Point mousePos)
    {
      this.m_dockPosition = dockPosition;
      this.m_mousePos = mousePos;
      this.m_dockableWindow = dockableWindow;
    }
  }
}
