/*
 * Carries the text being validated and whether a full validation was requested, both fixed at
 * construction, plus a Valid flag that starts at the constructor's value and can be changed
 * afterwards.
 */
using System;

namespace Xceed.Editors
{

  public class ValidatingTextEventArgs : System.EventArgs
  {

    public ValidatingTextEventArgs( string editText, bool fullValidation, bool valid )
    {
      m_editText = editText;
      m_fullValidation = fullValidation;
      m_valid = valid;
    }

    #region EditText Read-Only Property

    public string EditText
    {
      get
      {
        return m_editText;
      }
    }

    private string m_editText;

    #endregion

    #region FullValidation Read-Only Property

    public bool FullValidation
    {
      get
      {
        return m_fullValidation;
      }
    }

    private bool m_fullValidation;

    #endregion

    #region Valid Read-Write Property

    /// <summary>
    /// Valid is the only settable member, so whoever receives these arguments can change the
    /// validity outcome while EditText and FullValidation stay as built.
    /// </summary>
    public bool Valid
    {
      get
      {
        return m_valid;
      }
      set
      {
        m_valid = value;
      }
    }

    private bool m_valid;

    #endregion

  }	// ValidatingTextEventArgs
}	// Xceed.Editors
