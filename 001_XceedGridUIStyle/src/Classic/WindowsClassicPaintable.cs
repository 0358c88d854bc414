/*
 * Supplies the system control and control-text colors as defaults for classic elements, which the
 * short ThemeElement Paint overloads pass on.
 */
using System.Drawing;
namespace Xceed.UI.Classic
{
  internal abstract class WindowsClassicPaintable : ThemeElement
  {
    #region Public Properties

    public override Color DefaultBackColor
    {
      get
      {
        return System.Drawing.SystemColors.Control;
      }
    }

    public override Color DefaultForeColor
    {
      get
      {
        return System.Drawing.SystemColors.ControlText;
      }
    }
    #endregion //Public Properties
  }
}
