using System.Collections.Generic;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>How an object floats in the text around it (SignatureLine, SignatureLineOptions).</summary>
  public interface ILayoutWrappingObject
  {
    WrapStyle WrapStyle { get; set; }
    WrapText WrapTextPosition { get; set; }
    WrappingHorizontalAlignment HorizontalAlignment { get; set; }
    WrappingVerticalAlignment VerticalAlignment { get; set; }
    double HorizontalOffset { get; set; }
    double VerticalOffset { get; set; }
    WrappingHorizontalOffsetAlignmentFrom HorizontalOffsetAlignmentFrom { get; set; }
    WrappingVerticalOffsetAlignmentFrom VerticalOffsetAlignmentFrom { get; set; }
    double DistanceFromTextLeft { get; set; }
    double DistanceFromTextRight { get; set; }
    double DistanceFromTextTop { get; set; }
    double DistanceFromTextBottom { get; set; }
    List<Point> WrapPolygon { get; set; }
  }

  /// <summary>
  /// Holds the wrapping settings of an object and writes each one to the object's XML as it is set,
  /// through the Update methods a subclass gives for its kind of shape.
  /// </summary>
  internal class PictureWrappingObjectHelper : ILayoutWrappingObject
  {
    /// <summary>
    /// The element is changed in place by the Update methods and GetXml returns this same element,
    /// so it is shared with the object that owns it.
    /// </summary>
    private readonly XElement m_xml;
    private WrapStyle m_wrapStyle = WrapStyle.None;
    private WrapText m_wrapTextPosition;
    private WrappingHorizontalAlignment m_horizontalAlignment;
    private WrappingVerticalAlignment m_verticalAlignment;
    private double m_horizontalOffset;
    private double m_verticalOffset;
    private WrappingHorizontalOffsetAlignmentFrom m_horizontalOffsetAlignmentFrom;
    private WrappingVerticalOffsetAlignmentFrom m_verticalOffsetAlignmentFrom;
    private double m_distanceFromTextLeft, m_distanceFromTextRight, m_distanceFromTextTop, m_distanceFromTextBottom;
    private List<Point> m_wrapPolygon;

    /// <summary>
    /// xml is not checked for null here.
    /// </summary>
    internal PictureWrappingObjectHelper( XElement xml )
    {
      m_xml = xml;
    }

    internal XElement GetXml()
    {
      return m_xml;
    }

    public WrapStyle WrapStyle
    {
      get { return m_wrapStyle; }
      // A new wrap style refreshes the wrapping, both alignments and the distances. Each setter
      // stores its value before calling Update, so the Update method reads the new value.
      set { m_wrapStyle = value; this.UpdateTextWrapping(); this.UpdateHorizontalAlignment(); this.UpdateVerticalAlignment(); this.UpdateDistanceFromText(); }
    }
    public WrapText WrapTextPosition { get { return m_wrapTextPosition; } set { m_wrapTextPosition = value; this.UpdateTextWrapping(); } }
    public WrappingHorizontalAlignment HorizontalAlignment { get { return m_horizontalAlignment; } set { m_horizontalAlignment = value; this.UpdateHorizontalAlignment(); } }
    public WrappingVerticalAlignment VerticalAlignment { get { return m_verticalAlignment; } set { m_verticalAlignment = value; this.UpdateVerticalAlignment(); } }
    public double HorizontalOffset { get { return m_horizontalOffset; } set { m_horizontalOffset = value; this.UpdateHorizontalAlignment(); } }
    public double VerticalOffset { get { return m_verticalOffset; } set { m_verticalOffset = value; this.UpdateVerticalAlignment(); } }
    public WrappingHorizontalOffsetAlignmentFrom HorizontalOffsetAlignmentFrom { get { return m_horizontalOffsetAlignmentFrom; } set { m_horizontalOffsetAlignmentFrom = value; this.UpdateHorizontalAlignment(); } }
    public WrappingVerticalOffsetAlignmentFrom VerticalOffsetAlignmentFrom { get { return m_verticalOffsetAlignmentFrom; } set { m_verticalOffsetAlignmentFrom = value; this.UpdateVerticalAlignment(); } }
    public double DistanceFromTextLeft { get { return m_distanceFromTextLeft; } set { m_distanceFromTextLeft = value; this.UpdateDistanceFromText(); } }
    public double DistanceFromTextRight { get { return m_distanceFromTextRight; } set { m_distanceFromTextRight = value; this.UpdateDistanceFromText(); } }
    public double DistanceFromTextTop { get { return m_distanceFromTextTop; } set { m_distanceFromTextTop = value; this.UpdateDistanceFromText(); } }
    public double DistanceFromTextBottom { get { return m_distanceFromTextBottom; } set { m_distanceFromTextBottom = value; this.UpdateDistanceFromText(); } }
    /// <summary>
    /// The list is kept by reference. Later changes to it reach the XML only when the property is
    /// set again.
    /// </summary>
    public List<Point> WrapPolygon { get { return m_wrapPolygon; } set { m_wrapPolygon = value; this.UpdateTextWrapping(); } }

    /// <summary>"left", "center", "right", "inside" or "outside", from the alignment's name.</summary>
    internal string GetHorizontalAlignment()
    {
      // Matching goes by enum name prefix, so renaming a member changes what is written. A name
      // matching none of the prefixes gives "absolute".
      var name = this.HorizontalAlignment.ToString();
      if( name.StartsWith( "Left" ) ) return "left";
      if( name.StartsWith( "Centered" ) ) return "center";
      if( name.StartsWith( "Right" ) ) return "right";
      if( name.StartsWith( "Inside" ) ) return "inside";
      if( name.StartsWith( "Outside" ) ) return "outside";
      return "absolute";
    }

    /// <summary>"top", "center", "bottom", "inside" or "outside", from the alignment's name.</summary>
    internal string GetVerticalAlignment()
    {
      // The same prefix rule applies here: "Top", "Centered", "Bottom", "Inside" or "Outside",
      // otherwise "absolute".
      var name = this.VerticalAlignment.ToString();
      if( name.StartsWith( "Top" ) ) return "top";
      if( name.StartsWith( "Centered" ) ) return "center";
      if( name.StartsWith( "Bottom" ) ) return "bottom";
      if( name.StartsWith( "Inside" ) ) return "inside";
      if( name.StartsWith( "Outside" ) ) return "outside";
      return "absolute";
    }

    /// <summary>
    /// Positions are measured from the margin unless a subclass overrides these.
    /// </summary>
    internal virtual string GetHorizontalRelativeFrom() { return "margin"; }
    internal virtual string GetVerticalRelativeFrom() { return "margin"; }
    /// <summary>
    /// The base Update methods do nothing, so on this class the setters only store their values.
    /// </summary>
    internal virtual void UpdateDistanceFromText() { }
    internal virtual void UpdateHorizontalAlignment() { }
    internal virtual void UpdateVerticalAlignment() { }
    internal virtual void UpdateTextWrapping() { }
  }
}
