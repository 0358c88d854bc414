/*
 * Represents a text watermark stored in a header as a VML shape nested under sdtContent, p, r and
 * pict, and moves its settings between that XML and typed properties. Create reads an existing
 * shape into a new watermark and marks it unmodified. WriteNewWatermark appends a fresh shape,
 * SetValue rewrites an existing shape in place, and RemoveInHeader deletes a shape whose id this
 * watermark recorded. Every property setter raises the modified flag inherited from the base class
 * only when the value really changes. The shape's size is derived from FontSize through two fixed
 * ratios.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xceed.Document.NET;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  public class TextWatermark : Watermark
  {
    #region Public Properties

    /// <summary>
    /// Like the other setters below, this marks the watermark modified only when the new value
    /// differs, so assigning the same value leaves IsModified unchanged.
    /// </summary>
    public string Text {
      get { return m_text; }
      set
      {
        if ( value != m_text )
          m_isModified = true;
        m_text = value;
      }
    }


    /// <summary>
    /// The change check uses Equals rather than !=, so an equal but distinct Font instance does not
    /// count as a change.
    /// </summary>
    public Font Font {
      get { return m_font; }
      set
      {
        if ( !m_font.Equals(value) )
          m_isModified = true;
        m_font = value;
      }
    }


    /// <summary>
    /// The value 1 acts as the default marker: the layout code then uses a fixed shape box instead
    /// of scaling by the ratios.
    /// </summary>
    public int FontSize {
      get { return m_fontSize; }
      set
      {
        if ( value != m_fontSize )
          m_isModified = true;
        m_fontSize = value;
      }
    }


    /// <summary>
    /// Color.Empty is written as a silver fill, and a silver fill is read back as Empty.
    /// </summary>
    public Color Color {
      get { return m_color; }
      set
      {
        if ( value != m_color )
          m_isModified = true;
        m_color = value;
      }
    }


    /// <summary>
    /// Diagonal is written as rotation 315, and it is read back as true for any rotation from 248
    /// to 350.
    /// </summary>
    public bool Diagonal {
      get { return m_diagonal; }
      set
      {
        if ( value != m_diagonal )
          m_isModified = true;
        m_diagonal = value;
      }
    }


    public bool SemiTransparent {
      get { return m_semiTransparent; }
      set
      {
        if ( value != m_semiTransparent )
          m_isModified = true;
        m_semiTransparent = value;
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Returns null when any element on the path is missing or when the shape's first attribute
    /// does not contain "WaterMark". Any value that is not found keeps the field default.
    /// </summary>
    internal static TextWatermark Create( XElement headerXml )
    {
      XElement shape = headerXml
        .Element(Document.w + "sdtContent")?
        .Element(Document.w + "p")?
        .Element(Document.w + "r")?
        .Element(Document.w + "pict")?
        .Element(Document.v + "shape");
      // Shapes written by WriteNewWatermark have their generated id as the first attribute, and
      // that id contains "WaterMark", so they pass this check.
      if ( shape == null || !shape.FirstAttribute.Value.ToString().Contains("WaterMark") )
        return null;
      TextWatermark wm = new TextWatermark();
      wm.m_ids.Add(shape.FirstAttribute.Value.ToString());
      string fillColor = (string)shape.Attribute("fillcolor");
      // Any other value drops its first character before parsing, so "#ff0000" is parsed as
      // "ff0000".
      if ( fillColor != "silver" )
        wm.m_color = Xceed.Drawing.Color.Parse(fillColor.Substring(1));

      string style = (string)shape.Attribute("style");
      string rotation = null;
      // For a style such as "position:absolute;rotation:315;z-index:1", the rule "rotation:315"
      // yields "315".
      if ( style != null )
        foreach ( string rule in style.Split(';') )
          if ( rule.Contains("rotation") )
            rotation = rule.Split(':')[1].Trim();
      if ( rotation != null )
      {
        int rot = Int32.Parse(rotation);
        // Both bounds are exclusive, so 248 through 350 count as diagonal, which includes the 315
        // written by this class.
        if ( rot > 247 && rot < 351 )  //rotation tolerance
          wm.m_diagonal = true;
      }

      XElement textpath = shape.Element(Document.v + "textpath");
      string textStyle = (string)textpath?.Attribute("style");
      string text = (string)textpath?.Attribute("string");
      // A missing or empty string attribute keeps the default text "Draft".
      if ( !string.IsNullOrEmpty(text) )
        wm.m_text = text;

      string fontName = null;
      string fontSize = null;
      if ( textStyle != null )
        foreach ( string rule in textStyle.Split(';') )
        {
          if ( rule.Contains("font-family") )
            fontName = rule.Split(':')[1].Trim().Trim('\'');
          else if ( rule.Contains("font-size") )
            fontSize = rule.Split(':')[1].Trim();
        }
      if ( fontName != null )
        wm.m_font = new Font(fontName);
      // Drops the last two characters, which are the unit, so "40pt" parses as 40.
      if ( fontSize != null )
        wm.m_fontSize = Int32.Parse(fontSize.Substring(0, fontSize.Length - 2));

      string opacity = (string)shape.Element(Document.v + "fill")?.Attribute("opacity");
      // Only an opacity of exactly 1 clears SemiTransparent. A missing fill element, or any other
      // opacity, leaves the default value of true.
      if ( opacity != null && Single.Parse(opacity, CultureInfo.InvariantCulture) == 1f )
        wm.m_semiTransparent = false;

      // The parsed watermark now matches the document, so IsModified stays false until a property
      // changes.
      wm.SetAsExisting();
      return wm;
    }


    /// <summary>
    /// Removes the shape only when its id attribute was recorded by Create or Merge, then prunes
    /// any elements left empty. Returns false when nothing was removed.
    /// </summary>
    internal override bool RemoveInHeader( XElement headerXml )
    {
      XElement shape = headerXml
                .Element(Document.w + "sdtContent")?
                .Element(Document.w + "p")?
                .Element(Document.w + "r")?
                .Element(Document.w + "pict")?
                .Element(Document.v + "shape");
      string shapeId = shape?.Attribute("id")?.Value;
      if ( shape == null || !m_ids.Contains(shapeId))
        return false;
      shape.Remove();
      Document.RemoveEmptyElements(headerXml);
      return true;
    }


    internal void WriteNewWatermark( XElement headerXml )
    {
      // With FontSize 1 the box is a fixed 468 by 280.8 pt. Otherwise FontSize 40, for example,
      // gives 40*3.8 = 152 pt wide and 40*1.1 = 44 pt high.
      float width = 468.0f;
      float height = 93.6f * 3.0f;
      if ( FontSize != 1 )
      {
        width = FontSize * m_widthRatio;
        height = FontSize * m_heightRatio;
      }

      // A new random id is made on each call, formatted without hyphens. It contains "WaterMark"
      // so Create can recognize the shape, but it is not added to m_ids here.
      string id = "PowerPlusWaterMarkObject" + System.Guid.NewGuid().ToString("N");
      // F1 with the invariant culture always writes a decimal point, so 280.8 becomes "280.8pt"
      // under every culture. The fill colour is lowercase #rrggbb hex, or silver for Empty. When
      // SemiTransparent is false, the null child is skipped and no fill element is written.
      XElement sdtContent = new XElement(XName.Get("sdtContent", Document.w.NamespaceName),
                                           new XElement(XName.Get("p", Document.w.NamespaceName),
                                               new XElement(XName.Get("r", Document.w.NamespaceName),
                                                   new XElement(XName.Get("pict", Document.w.NamespaceName),
                                                           new XElement(XName.Get("shape", "urn:schemas-microsoft-com:vml"),
                                                                 new XAttribute("id", id),
                                                                 new XAttribute(XName.Get("spid", "urn:schemas-microsoft-com:office:office"), "_x0000_s1025"),
                                                                 new XAttribute("type", "#_x0000_t136"),
                                                                 new XAttribute("style", "position:absolute;margin-left:0;margin-top:0;width:" + width.ToString("F1", CultureInfo.InvariantCulture) + "pt;height:" + height.ToString("F1", CultureInfo.InvariantCulture) + "pt;" +
                                                                                         (Diagonal ? "rotation:315;" : "") + "z-index:-251657216;mso-position-horizontal:center;" +
                                                                                         "mso-position-horizontal-relative:margin;mso-position-vertical:center;mso-position-vertical-relative:margin"),
                                                                 new XAttribute(XName.Get("allowincell", "urn:schemas-microsoft-com:office:office"), "f"),
                                                                 new XAttribute("fillcolor", (Color == Xceed.Drawing.Color.Empty ) ? "silver" : $"#{Color.R:x2}{Color.G:x2}{Color.B:x2}"),
                                                                 new XAttribute("stroked", "f"),
                                                                 (SemiTransparent) ? new XElement(XName.Get("fill", "urn:schemas-microsoft-com:vml"),
                                                                                                   new XAttribute("opacity", ".5")) : null,
                                                                 new XElement(XName.Get("textpath", "urn:schemas-microsoft-com:vml"),
                                                                                                   new XAttribute("style", "font-family:'" + Font.Name + "';font-size:" + FontSize.ToString() + "pt"),
                                                                                                   new XAttribute("string", Text)),
                                                                 new XElement(XName.Get("wrap", Document.w10.NamespaceName),
                                                                              new XAttribute("anchorx", "margin"),
                                                                              new XAttribute("anchory", "margin")))))));
      headerXml.Add(sdtContent);
    }

    /// <summary>
    /// Updates the existing shape in place, so its id and any attributes not set here are kept.
    /// Returns false when no shape exists at the path.
    /// </summary>
    internal bool SetValue( XElement headerXml )
    {
      XElement shape = headerXml.Element(Document.w + "sdtContent")?
                                .Element(Document.w + "p")?
                                .Element(Document.w + "r")?
                                .Element(Document.w + "pict")?
                                .Element(Document.v + "shape");
      if ( shape == null ) return false;

      float width = 468.0f;
      float height = 93.6f * 3.0f;
      if ( FontSize != 1 )
      {
        width = FontSize * m_widthRatio;
        height = FontSize * m_heightRatio;
      }

      string style = shape.Attribute("style")?.Value;
      // Every width and height declaration that ends in ';' is replaced with the recomputed size.
      // Any existing rotation is stripped so that 315 is added back only when Diagonal is true.
      style = Regex.Replace(style, @"width:[^;]+;", "width:" + width.ToString("F1", CultureInfo.InvariantCulture) + "pt;");
      style = Regex.Replace(style, @"height:[^;]+;", "height:" + height.ToString("F1", CultureInfo.InvariantCulture) + "pt;");
      style = Regex.Replace(style, @"rotation:\d+;", "", RegexOptions.IgnoreCase);
      if ( Diagonal )
      {
        // A style written by WriteNewWatermark ends without ';', so a separator is added before
        // the rotation is appended.
        style += (style.EndsWith(";") ? "" : ";");
        style += "rotation:315;";
      }
      shape.SetAttributeValue("style", style);
      var color = (Color == Xceed.Drawing.Color.Empty) ? "silver" : $"#{Color.R:x2}{Color.G:x2}{Color.B:x2}";
      shape.SetAttributeValue("fillcolor", color);
      XElement fill = shape.Element(Document.v + "fill");
      // When semi-transparent, the opacity is set on the existing fill element, or a new fill is
      // added as the first child. Otherwise any fill element is removed, matching what
      // WriteNewWatermark emits.
      if ( SemiTransparent )
      {
        if ( fill == null )
          shape.AddFirst(new XElement(Document.v + "fill", new XAttribute("opacity", ".5")));
        else
          fill.SetAttributeValue("opacity", ".5");
      }
      else fill?.Remove();

      // Writes the font and text in the same textpath format that Create parses, and adds the
      // element if it is absent.
      XElement textpath = shape.Element(Document.v + "textpath");
      if ( textpath != null )
      {
        textpath.SetAttributeValue("style", $"font-family:'{Font.Name}';font-size:{FontSize}pt");
        textpath.SetAttributeValue("string", Text);
      }
      else shape.Add(new XElement(Document.v + "textpath", new XAttribute("style", $"font-family:'{Font.Name}';font-size:{FontSize}pt"), new XAttribute("string", Text)));
      return true;
    }

    /// <summary>
    /// Sets the size marker 1, which the layout code treats as a request for the fixed box.
    /// </summary>
    public void SetDefaultFontSize()
    {
      FontSize = 1;
    }

    public void SetDefaultFont()
    {
      // The name comparison and the Font setter's Equals check can each mark the watermark
      // modified.
      if ( Font.Name != "Calibri")
        m_isModified = true;
      Font = new Font("Calibri");
    }

    public void SetDefaultColor()
    {
      if ( Color != Xceed.Drawing.Color.Empty)
        m_isModified = true;
      Color = Xceed.Drawing.Color.Empty;
    }


    /// <summary>
    /// Compares only the visible content. Ids, sections and scope are ignored, so identical
    /// watermarks from different headers compare equal.
    /// </summary>
    public override bool Equals( Watermark other )
    {
      if ( other == null || !(other is TextWatermark))
        return false;

      TextWatermark text = other as TextWatermark;

      if ( Text != text.Text ) return false;
      if ( Diagonal != text.Diagonal ) return false;
      if ( SemiTransparent != text.SemiTransparent ) return false;
      if ( FontSize != text.FontSize ) return false;
      if ( !Font.Equals(text.Font) ) return false;
      if ( !Color.Equals(text.Color) ) return false;

      return true;
    }

    /// <summary>
    /// Content, scope and sections are copied. Ids are not copied and SetAsExisting is not called,
    /// so the clone starts out modified and RemoveInHeader matches no shape for it.
    /// </summary>
    public override Watermark Clone()
    {
      TextWatermark target = new TextWatermark();

      target.m_text = m_text;
      target.m_font = m_font;
      target.m_fontSize = m_fontSize;
      target.m_color = m_color;
      target.m_diagonal = m_diagonal;
      target.m_semiTransparent = m_semiTransparent;
      target.m_sectionScope =  m_sectionScope;

      target.Sections.UnionWith(Sections);

      return target;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Multipliers applied to FontSize to size the shape box whenever FontSize is not 1.
    /// </summary>
    private float m_widthRatio = 3.8f;
    private float m_heightRatio = 1.1f;
    private string m_text = "Draft";
    private Font m_font = new Font("Calibri");
    /// <summary>
    /// 1 is the marker for the default size, not a literal point size.
    /// </summary>
    private int m_fontSize = 1;
    private Color m_color = Xceed.Drawing.Color.Empty;
    private bool m_diagonal;
    private bool m_semiTransparent = true;

    #endregion      
  }
}
