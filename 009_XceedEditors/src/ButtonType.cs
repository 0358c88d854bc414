/*
 * Holds a fixed pair made of a background image kind and a button image kind, and compares
 * instances by value, with equality and hashing both built from those two fields. Two instances
 * made from the same pair are therefore interchangeable, for example as dictionary keys.
 * Design-time editing uses a UI editor and a type converter named by string from another assembly.
 */
using System;

using Xceed.Editors;

namespace Xceed.Editors
{
  [ System.ComponentModel.Editor( "Xceed.Editors.Design.ButtonTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) ) ]
  [System.ComponentModel.TypeConverter( "Xceed.Editors.Design.ButtonTypeConverter,Xceed.Editors.Design" )]
  public class ButtonType
  {
    public ButtonType( ButtonBackgroundImageType backgroundImageType, ButtonImageType buttonImageType )
    {
      m_backgroundType = backgroundImageType;
      m_buttonImageType = buttonImageType;
    }

    [System.ComponentModel.DefaultValue( ButtonBackgroundImageType.Standard )]
    [System.ComponentModel.NotifyParentProperty( true )]
    public ButtonBackgroundImageType BackgroundImageType
    {
      get
      {
        return m_backgroundType;
      }
    }

    [System.ComponentModel.DefaultValue( ButtonImageType.User)]
    [System.ComponentModel.NotifyParentProperty( true )]
    public ButtonImageType ImageType
    {
      get
      {
        return m_buttonImageType;
      }
    }

    /// <summary>
    /// Any argument that is not a ButtonType, null included, is unequal. Otherwise both kinds must
    /// match.
    /// </summary>
    public override bool Equals( object obj )
    {
      ButtonType bt = obj as ButtonType;
      if( bt == null )
        return false;
      if( m_backgroundType == bt.m_backgroundType && m_buttonImageType == bt.m_buttonImageType )
        return true;

      return false;
    }

    public override int GetHashCode()
    {
      // The background kind goes into the upper 16 bits and the image kind is XORed in. For
      // underlying values 1 and 2 this gives (1 << 16) ^ 2 = 65538. Shift binds tighter than XOR,
      // so no parentheses are needed.
      return (int)m_backgroundType << 16 ^ (int)m_buttonImageType;
    }

    private ButtonBackgroundImageType m_backgroundType = ButtonBackgroundImageType.Standard;
    private ButtonImageType m_buttonImageType;
  }
}
