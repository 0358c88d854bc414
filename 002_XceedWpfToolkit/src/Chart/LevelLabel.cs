/*
 * A BaseTitleLabel that also stores an integer Level, with layout and text handling inherited.
 * Setting Level triggers no layout. Level is a plain field-backed property, not a dependency
 * property, so it cannot be a binding target or set by a style.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;

  #region public class LevelLabel : BaseTitleLabel
  public class LevelLabel : BaseTitleLabel
  {
    #region Members

    private int m_iLevel;

    #endregion

    #region Public Properties

    #region public int Level {get; set;}
    public int Level
    {
      get
      {
        return m_iLevel;
      }
      set
      {
        if( value != m_iLevel )
        {
          m_iLevel = value;
        }
      }
    }
    #endregion

    #endregion
  }
  #endregion
}
