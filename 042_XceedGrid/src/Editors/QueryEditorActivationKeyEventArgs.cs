/*
 * Event data asking whether a key should activate a cell's editor. The cell and the key data are
 * fixed, while IsActivationKey starts at the value passed in and a handler may overwrite it.
 */
using System;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorActivationKeyEventArgs : EventArgs
  {
    public QueryEditorActivationKeyEventArgs( Cell cell, Keys keyData, Boolean isActivationKey )
    {
      // A null cell is rejected; keyData is stored exactly as given, modifier bits included.
      if( ( cell == null ) )
        throw new ArgumentNullException( "cell" );

      m_cell = cell;
      m_keyData = keyData;
      m_isActivationKey = isActivationKey;
    }

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }

    public Keys KeyData
    {
      get
      {
        return m_keyData;
      }
    }

    public Boolean IsActivationKey
    {
      get
      {
        return m_isActivationKey;
      }
      set
      {
        m_isActivationKey = value;
      }
    }

    private Cell m_cell;
    private Keys m_keyData;
    private Boolean m_isActivationKey;
  }
}
