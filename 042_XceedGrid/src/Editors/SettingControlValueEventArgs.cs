/*
 * Carries a value and an optional format provider to be put into an editor control, both
 * read-only, plus a Handled flag that starts false and can be set.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Utils;
using Xceed.Utils.Data;
using Xceed.Utils.Drawing;
using Xceed.Utils.Win32;


namespace Xceed.Grid.Editors
{
  public class SettingControlValueEventArgs : EventArgs
  {
    public Boolean Handled
    {
      get
      {
        return m_handled;
      }
      set
      {
        m_handled = value;
      }
    }

    public object Value
    {
      get
      {
        return m_value;
      }
    }

    public IFormatProvider CustomFormatProvider
    {
      get
      {
        return m_customFormatProvider;
      }
    }

    // Constructor(s)
    internal SettingControlValueEventArgs( object value, IFormatProvider customFormatProvider )
    {
      // The constructor is internal, so only this assembly creates these arguments; neither
      // argument is checked for null.
      m_value = value;
      m_customFormatProvider = customFormatProvider;
    }

    private Boolean m_handled;
    private object m_value;
    private IFormatProvider m_customFormatProvider;
  }
}
