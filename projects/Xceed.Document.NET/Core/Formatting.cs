using System.Globalization;
using System.IO.Packaging;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>Run formatting, written as a w:rPr.</summary>
  public class Formatting
  {
    public bool? Bold { get; set; }
    public bool? Italic { get; set; }
    /// <summary>Font size in points.</summary>
    public double? Size { get; set; }
    public Color? FontColor { get; set; }
    public Font FontFamily { get; set; }

    /// <summary>
    /// The element is built anew on each read. Only set properties are written, in the order
    /// rFonts, b, i, color, sz that the rPr schema sequence requires.
    /// </summary>
    internal XElement Xml
    {
      get
      {
        XNamespace w = Document.w;
        var rPr = new XElement( w + "rPr" );
        if( this.FontFamily != null )
          rPr.Add( new XElement( w + "rFonts", new XAttribute( w + "ascii", this.FontFamily.Name ), new XAttribute( w + "hAnsi", this.FontFamily.Name ), new XAttribute( w + "cs", this.FontFamily.Name ) ) );
        if( this.Bold.HasValue )
          rPr.Add( new XElement( w + "b", this.Bold.Value ? null : new XAttribute( w + "val", "0" ) ) );
        if( this.Italic.HasValue )
          rPr.Add( new XElement( w + "i", this.Italic.Value ? null : new XAttribute( w + "val", "0" ) ) );
        if( this.FontColor.HasValue )
          rPr.Add( new XElement( w + "color", new XAttribute( w + "val", this.FontColor.Value.ToHex() ) ) );
        if( this.Size.HasValue )
          rPr.Add( new XElement( w + "sz", new XAttribute( w + "val", ( ( int )System.Math.Round( this.Size.Value * 2 ) ).ToString( CultureInfo.InvariantCulture ) ) ) );
        return rPr;
      }
    }
  }

  /// <summary>A font family, by name.</summary>
  public class Font
  {
    public Font( string name )
    {
      this.Name = name;
    }

    public string Name { get; private set; }
  }

  /// <summary>An image part of the document and the main part's relationship to it.</summary>
  public class Image
  {
    internal Image( PackageRelationship relationship )
    {
      _pr = relationship;
    }

    internal PackageRelationship _pr;

    public string Id { get { return _pr.Id; } }
    public string FileName { get; internal set; }
  }
}
