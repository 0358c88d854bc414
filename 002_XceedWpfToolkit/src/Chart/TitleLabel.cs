/*
 * A BaseTitleLabel subtype that adds no members or behavior of its own.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;

  #region public class TitleLabel : BaseTitleLabel
  public class TitleLabel : BaseTitleLabel
  {
  }
  #endregion
}
