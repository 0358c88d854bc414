/*
 * Event data asking whether a typed character should activate a cell's editor. The cell and the
 * character are fixed, while IsActivationChar starts at the value passed in and a handler may
 * overwrite it.
 */
using System;


namespace Xceed.Grid.Editors
{
  public class QueryEditorActivationCharEventArgs : EventArgs
  {
    public QueryEditorActivationCharEventArgs( Cell cell, char charCode, Boolean isActivationChar )
    {
      if( ( cell == null ) )
        throw new ArgumentNullException( "cell" );

      m_cell = cell;
      m_charCode = charCode;
      m_isActivationChar = isActivationChar;
    }

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }

    public char CharCode
    {
      get
      {
        return m_charCode;
      }
    }

    public Boolean IsActivationChar
    {
      get
      {
        return m_isActivationChar;
      }
      set
      {
        m_isActivationChar = value;
      }
    }

    private Cell m_cell;
    private char m_charCode;
    private Boolean m_isActivationChar;
  }
}
