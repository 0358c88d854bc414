/*
 * Event data asking whether a character counts as input for a cell's editor control; CharCode is
 * fixed, while IsInputChar starts at the value passed in and a handler can overwrite it.
 */
using System;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorInputCharEventArgs : CellEditorEventArgs
  {
    public QueryEditorInputCharEventArgs( Control control, Cell cell, char charCode, Boolean isInputChar )
      : base( control, cell )
    {
      m_charCode = charCode;
      m_isInputChar = isInputChar;
    }

    public char CharCode
    {
      get
      {
        return m_charCode;
      }
    }

    public Boolean IsInputChar
    {
      get
      {
        return m_isInputChar;
      }
      set
      {
        m_isInputChar = value;
      }
    }

    private char m_charCode;
    private Boolean m_isInputChar;
  }
}
