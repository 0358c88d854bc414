/*
 * Holds the four visual settings of an exported cell style, taken either from a GridElement or
 * from explicit colors, font and alignment. Equality and hashing use only those four values, so
 * two styles that differ only in ID still count as equal. The ID starts empty and can be assigned
 * later only from inside the assembly through SetID.
 */
using System;
using System.Drawing;

namespace Xceed.Grid.Exporting
{
  public class ExcelStyle
  {
    private Color m_foreColor;
    private Color m_backColor;
    private Font m_font;
    private ContentAlignment m_contentAlignment;
    private string m_ID;

    /// <summary>
    /// Copies the element's current values without the empty-color and null-font checks that the
    /// other constructor applies.
    /// </summary>
    public ExcelStyle(GridElement gridElement)
    {
      if (gridElement == null)
        throw new ArgumentNullException("gridElement");

      m_backColor = gridElement.BackColor;
      m_foreColor = gridElement.ForeColor;
      m_font = gridElement.Font;
      m_contentAlignment = gridElement.Alignment;
      m_ID = string.Empty;
    }

    public ExcelStyle(Color backColor, Color foreColor, Font font, ContentAlignment contentAlignment)
    {
      if (backColor.IsEmpty)
        throw new ArgumentException("backColor cannot be Empty.", "backColor");
      if (foreColor.IsEmpty)
        throw new ArgumentException("foreColor cannot be Empty.", "foreColor");
      if (font == null)
        throw new ArgumentNullException("font");

      m_backColor = backColor;
      m_foreColor = foreColor;
      m_font = font;
      m_contentAlignment = contentAlignment;
      m_ID = string.Empty;
    }

    public Color ForeColor
    {
      get
      {
        return m_foreColor;
      }
    }

    public Color BackColor
    {
      get
      {
        return m_backColor;
      }
    }

    public Font Font
    {
      get
      {
        return m_font;
      }
    }

    public ContentAlignment ContentAlignment
    {
      get
      {
        return m_contentAlignment;
      }
    }

    public string ID
    {
      get
      {
        return m_ID;
      }
    }

    public override int GetHashCode()
    {
      // XOR of the four field hashes; styles that Equals treats as equal share all four fields, so
      // they also share this hash.
      return m_backColor.GetHashCode() ^ m_foreColor.GetHashCode() ^ m_font.GetHashCode() ^
        m_contentAlignment.GetHashCode();
    }

    public override bool Equals(Object obj)
    {
      ExcelStyle style = obj as ExcelStyle;
      if( style == null )
        return false;

      // Colors compare by value and name, so Color.Red differs from Color.FromArgb(255, 0, 0);
      // Font has no == overload, so != compares references and two separate but identical fonts
      // make styles unequal.
      if( style.BackColor != m_backColor ||
          style.ForeColor != m_foreColor ||
          style.Font      != m_font ||
          style.ContentAlignment != m_contentAlignment)
        return false;

      return true;
    }

    internal void SetID(string ID)
    {
      m_ID = ID;
    }
  }
}
