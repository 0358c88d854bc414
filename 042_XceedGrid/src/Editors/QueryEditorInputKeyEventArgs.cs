/*
 * Event data asking whether a key counts as input for a cell's editor control; KeyData is fixed,
 * while IsInputKey starts at the value passed in and a handler can overwrite it.
 */
using System;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorInputKeyEventArgs : CellEditorEventArgs
  {
    public QueryEditorInputKeyEventArgs( Control control, Cell cell, Keys keyData, Boolean isInputKey )
      : base( control, cell )
    {
      m_keyData = keyData;
      m_isInputKey = isInputKey;
    }

    public Keys KeyData
    {
      get
      {
        return m_keyData;
      }
    }

    public Boolean IsInputKey
    {
      get
      {
        return m_isInputKey;
      }
      set
      {
        m_isInputKey = value;
      }
    }

    private Keys m_keyData;
    private Boolean m_isInputKey;
  }
}
