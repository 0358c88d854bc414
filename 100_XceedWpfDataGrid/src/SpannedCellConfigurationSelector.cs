/*
 * Base selector whose SelectConfiguration returns null for any content and fragments; subclasses
 * can override it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
  public class SpannedCellConfigurationSelector
  {
    public virtual ISpannedCellConfiguration SelectConfiguration( object content, IEnumerable<SpannedCellFragment> fragments )
    {
      return null;
    }
  }
}
