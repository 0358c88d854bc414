using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// A watermark based on an image.
  /// </summary>
  public class PictureWatermark : Watermark
  {
    private string m_imagePath = string.Empty;
    private Stream m_stream = null;
    internal ScaleOption m_scaleOption;

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureWatermark"/> class.
    /// </summary>
    internal PictureWatermark()
    {
      // Instances built from document markup start unmodified.
      this.m_isModified = false;
    }

    internal static PictureWatermark Create(XElement watermarks)
    {
      PictureWatermark pic = new PictureWatermark();
      // If any element is missing along the drawing, anchor, graphic, graphicData, pic, blipFill,
      // blip chain, Create returns null.
      XElement blip = watermarks.Element(Document.w + "drawing")?.Element(Document.wp + "anchor")?.Element(Document.a + "graphic")?.Element(Document.a + "graphicData")?.Element(Document.pic + "pic")?.Element(Document.pic + "blipFill")?.Element(Document.a + "blip");

      if (blip == null)
      {
        return null;
      }
      // ImageRef is null when the blip has no r:embed attribute, and that value is still recorded
      // in m_ids.
      pic.ImageRef = blip.Attribute(Document.r + "embed")?.Value;
      pic.m_ids.Add(pic.ImageRef);
      pic.SetAsExisting();
      return pic;
    }

    /// <summary>
    /// Scale option for the image
    /// </summary>
    public enum ScaleOption
    {
      /// <summary>
      /// Automatic scaling
      /// </summary>
      Auto,
      /// <summary>
      /// 500% scaling
      /// </summary>
      Scale500percent,
      /// <summary>
      /// 200% scaling
      /// </summary>
      Scale200percent,
      /// <summary>
      /// 150% scaling
      /// </summary>
      Scale150percent,
      /// <summary>
      /// 100% scaling
      /// </summary>
      Scale100percent,
      /// <summary>
      /// 50% scaling
      /// </summary>
      Scale50percent,
    }

    /// <summary>
    /// Get/Set the scaling property for the image.
    /// </summary>
    public ScaleOption Scale
    {
      get { return this.m_scaleOption; }
      set { if (value != this.m_scaleOption)
        { 
          // The modified flag is only raised here and is not reset when the value later returns to
          // its earlier setting.
          this.m_isModified = true;
        }
        this.m_scaleOption = value; }
    }

    /// <summary>
    /// Get/set the image path as a string.
    /// </summary>
    public string ImagePath
    {
      get
      {
        return m_imagePath;
      }
      set
      {
        // ImagePath and Stream exclude each other: setting either to a non-null value clears the
        // other, while assigning null leaves the other as it is.
        if (value != null)
        {
          this.m_stream = null;
        }
        this.m_imagePath = value;
      }
    }

    /// <summary>
    /// Get/set the image presented as a Stream.
    /// </summary>
    public Stream Stream
    {
      get
      {
        return this.m_stream;
      }
      set
      {
        if (value != null)
        {
          // The path is cleared to an empty string, not to null.
          this.m_imagePath = string.Empty;
        }
        this.m_stream = value;
      }
    }

    internal string ImageRef { get; set; }

    internal Image Image { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureWatermark"/> class.
    /// </summary>
    /// <param name="imagePath">The image path.</param>
    public PictureWatermark(string imagePath)
    {
      this.ImagePath = imagePath;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureWatermark"/> class.
    /// </summary>
    /// <param name="stream">The image as a stream.</param>
    public PictureWatermark(Stream stream)
    {
      this.Stream = stream;
    }

    /// <summary>
    /// Sets the scale with a <seealso cref="ScaleOption"/>.
    /// </summary>
    /// <param name="scale">The scale selected from the enum. Auto, Scale50percent, Scale100percent, Scale150percent, Scale200percent or Scale500percent.</param>
    public void SetScale(ScaleOption scale)
    {
      if (scale != this.Scale)
      {
        this.m_isModified = true;
      }
      this.Scale = scale;
    }

    /// <summary>
    /// Gets the scale. 
    /// </summary>
    /// <returns>The scale as a <seealso cref="ScaleOption"/>.</returns>
    public ScaleOption GetScale()
    {
      return this.Scale;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    public override bool Equals(Watermark obj)
    {
      if ((obj == null) || !(obj is PictureWatermark))
      {
        return false;
      }

      PictureWatermark pic = obj as PictureWatermark;

      // Equality looks only at Scale and the Image file name, so ImagePath and Stream are not
      // compared. Two watermarks without an Image and with equal Scale are equal.
      if (this.Scale != pic.Scale)
      {
        return false;
      }
      if ((this.Image == null && pic.Image != null) || (this.Image != null && pic.Image == null))
      {
        return false;
      }
      if ((this.Image == null && pic.Image == null))
      {
        return true;
      }
      if (!(this.Image.FileName == pic.Image.FileName))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Creates a copy of the watermark that can be changed without affecting the original.
    /// </summary>
    public override Watermark Clone()
    {
      PictureWatermark pw = new PictureWatermark(this.ImagePath)
      {
        Scale = this.Scale,
        ImageRef = this.ImageRef,
        m_sectionScope = this.m_sectionScope,
        ImagePath = this.ImagePath,
        Stream = this.Stream,
        Image = this.Image,
      };
      // The clone starts with the same sections as the original.
      pw.Sections.UnionWith(this.Sections);
      return pw;
    }

    /// <summary>
    /// Only the run at the header's first sdt, sdtContent, p, r path is searched, and true
    /// is returned after removing the first drawing whose embedded image id belongs to this
    /// watermark.
    /// </summary>
    internal override bool RemoveInHeader(XElement header)
    {
      XElement run = header.Element(Document.w + "sdt")?.Element(Document.w + "sdtContent")?.Element(Document.w + "p")?.Element(Document.w + "r");

      if (run == null)
      {
        return false;
      }
      // ToList takes a snapshot, so removing a drawing does not disturb the enumeration of the
      // run's children.
      foreach (XElement e in run.Elements(Document.w + "drawing").ToList())
      {
        var reference = e.Element(Document.wp + "anchor")?.Element(Document.a + "graphic")?.Element(Document.a + "graphicData")?.Element(Document.pic + "pic")?.Element(Document.pic + "blipFill")?.Element(Document.a + "blip")?.Attribute(Document.r + "embed")?.Value;

        if (m_ids.Contains(reference))
        {
          e.Remove();
          Document.RemoveEmptyElements(header);
          return true;
        }
      }
      return false;
    }
  }
}
