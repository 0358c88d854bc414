/*
 * Holds text formatting settings and checks two of them as they are set. The name must resolve to
 * an installed family, and the size must lie in range and is stored to the nearest half point.
 * Clone writes the stored values straight into the fields, while UpdateFromFont goes through the
 * public setters, so its name check can throw. Equals and GetHashCode both cover all ten settings,
 * so equal fonts hash alike.
 */
using System.Drawing;
using System.IO;

namespace Xceed.Workbooks.NET
{
  public class Font
  {
    internal const string DefaultFontName = "Calibri";

    private double m_size = 11;
    private string m_name = DefaultFontName;
    public bool Bold { get; set; }
    public Color? Color { get; set; }

    public bool Italic
    {
      get; set;
    }

    public string Name
    {
      get { return m_name; }
      set {
        // GDI+ substitutes a fallback family for a name it cannot find, so a resolved name that
        // differs from the request signals a missing font; the comparison is case-sensitive.
        if( new System.Drawing.Font( value, 12f ).Name != value )
          throw new InvalidDataException( "Font " + value.ToString() + " is not installed." );

        m_name = value;
      }
    }

    public double Size
    {
      get
      {
        return m_size;
      }
      set
      {
        // The range is checked before rounding, so 409 is accepted and 0.9 is rejected. Example:
        // 10.3 doubles to 20.6, rounds to 21 and is stored as 10.5; 10.25 gives 20.5, which rounds
        // away from zero to 21, also 10.5.
        if( value < 1 || value > 409 )
          throw new InvalidDataException( "Font size must be between 1 and 409 points." );
        m_size = System.Math.Round( value * 2, System.MidpointRounding.AwayFromZero ) / 2;  // Round to multiple of 0.5
      }
    }

    public bool Strikethrough { get; set; }
    public bool Subscript { get; set; }
    public bool Superscript { get; set; }
    public bool Underline { get; set; }
    public UnderlineType UnderlineType { get; set; }

    internal Font Clone()
    {
      Font newFont = new Font();

      newFont.Bold = Bold;
      newFont.Color = Color;
      newFont.Italic = Italic;
      // Writes the fields directly, skipping the installed-font check and the rounding, since the
      // source values already passed them.
      newFont.m_name = Name;
      newFont.m_size = Size;
      newFont.Strikethrough = Strikethrough;
      newFont.Subscript = Subscript;
      newFont.Superscript = Superscript;
      newFont.Underline = Underline;
      newFont.UnderlineType = UnderlineType;

      return newFont;
    }

    internal void UpdateFromFont(Font baseFont)
    {
      if (baseFont == null)
        return;

      this.Bold = baseFont.Bold;
      this.Color = baseFont.Color;
      this.Italic = baseFont.Italic;
      // Goes through the setter, so a base font whose name is not installed here throws, with
      // Bold, Color and Italic already overwritten and the rest left as they were.
      this.Name = baseFont.Name;
      this.Size = baseFont.Size;
      this.Strikethrough = baseFont.Strikethrough;
      this.Subscript = baseFont.Subscript;
      this.Superscript = baseFont.Superscript;
      this.Underline = baseFont.Underline;
      this.UnderlineType = baseFont.UnderlineType;
    }

    public override bool Equals( object obj )
    {
      // An exact type match is required, so an instance of a subclass never equals a plain Font.
      if (obj == null || this.GetType() != obj.GetType())
        return false;

      Font font = (Font)obj;
      return Bold.Equals(font.Bold)
        && Color.Equals( font.Color )
        && Italic.Equals(font.Italic)
        && Name.Equals(font.Name)
        && Size.Equals(font.Size)
        && Strikethrough.Equals(font.Strikethrough)
        && Subscript.Equals(font.Subscript)
        && Superscript.Equals(font.Superscript)
        && Underline.Equals(font.Underline)
        && UnderlineType.Equals(font.UnderlineType );
    }

    public override int GetHashCode()
    {
      return Bold.GetHashCode()
        ^ Color.GetHashCode()
        ^ Italic.GetHashCode()
        ^ Name.GetHashCode()
        ^ Size.GetHashCode()
        ^ Strikethrough.GetHashCode()
        ^ Subscript.GetHashCode()
        ^ Superscript.GetHashCode()
        ^ Underline.GetHashCode()
        ^ UnderlineType.GetHashCode();
    }
  }
}
