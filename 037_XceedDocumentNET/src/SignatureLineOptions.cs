using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Represents a <see cref="SignatureLine"/> options settings.
  /// </summary>
  public class SignatureLineOptions : ILayoutWrappingObject
  {
    /// <summary>
    /// True by default, matching the value SignatureLine.AllowComments reports when the attribute
    /// is missing.
    /// </summary>
    private bool _allowComments = true;
    /// <summary>
    /// True to allow comments; Otherwise false.
    /// </summary>
    public bool AllowComments
    {
      get
      {
        return _allowComments;
      }
      set
      {
        _allowComments = value;
      }
    }

    /// <summary>
    /// <see cref="SignatureLine"/> instructions.
    /// </summary>
    public string Instructions { get; set; }

    /// <summary>
    /// True by default, matching SignatureLine.ShowDate's value when showsigndate is missing.
    /// </summary>
    private bool _showDate = true;
    /// <summary>
    /// Show date.
    /// </summary>
    public bool ShowDate
    {
      get
      {
        return _showDate;
      }
      set
      {
        _showDate = value;
      }
    }

    /// <summary>
    /// <see cref="SignatureLine"/> suggested signer.
    /// </summary>
    public string Signer { get; set; }

    /// <summary>
    /// <see cref="SignatureLine"/> suggested signer email.
    /// </summary>
    public string SignerEmail { get; set; }

    /// <summary>
    /// <see cref="SignatureLine"/> suggested signer title.
    /// </summary>
    public string SignerTitle { get; set; }

    #region WrappingObjectManager

    /// <summary>
    /// Determines how the <see cref="SignatureLineOptions">SignatureLineOptions</see> is rendered.
    /// </summary>
    [Obsolete("PictureWrappingStyle is obsolete. Use WrapStyle instead.")]
    public PictureWrappingStyle WrappingStyle { get; set; }

    /// <summary>
    /// Which side of <see cref="SignatureLineOptions">SignatureLineOptions</see> that text must be wrapped around.
    /// </summary>
    [Obsolete("WrapText is obsolete. Use WrapTextPosition instead.")]
    public PictureWrapText WrapText { get; set; }

    /// <summary>
    /// Determines how the <see cref="SignatureLineOptions">Picture</see> is rendered.
    /// </summary>
    public WrapStyle WrapStyle { get; set; }

    /// <summary>
    /// Which side of <see cref="SignatureLineOptions">SignatureLineOptions</see> that text must be wrapped around.
    /// </summary>
    public WrapText WrapTextPosition { get; set; }

    /// <summary>
    /// Describes a polygonal region around which text is wrapped.
    /// </summary>
    /// <remarks>
    /// At least four points must be given. The first and last point must be the same.
    /// </remarks> 
    public List<Point> WrapPolygon { get; set; }

    /// <summary>
    /// Specifies an absolute horizontal position, via alignment.
    /// </summary>
    /// <remarks>
    /// If HorizontalAlignment is None, HorizontalOffset and HorizontalOffsetAlignmentFrom will be used to position the 
    /// <see cref="SignatureLineOptions">SignatureLineOptions</see>.
    /// </remarks>
    public WrappingHorizontalAlignment HorizontalAlignment { get; set; }

    /// <summary>
    /// Specifies an absolute horizontal position, via offset.
    /// </summary>
    /// <remarks>
    /// If HorizontalAlignment is not None, HorizontalOffset and HorizontalOffsetAlignementFrom are ignored.
    /// </remarks>
    public double HorizontalOffset { get; set; }

    /// <summary>
    /// Element with which Horizontal Offset has to be aligned from, horizontally, for the <see cref="SignatureLineOptions">SignatureLineOptions</see>.
    /// </summary>
    public WrappingHorizontalOffsetAlignmentFrom HorizontalOffsetAlignmentFrom { get; set; }

    /// <summary>
    /// Specifies an absolute vertical position of the <see cref="SignatureLineOptions">SignatureLineOptions</see>, via alignment.
    /// </summary>
    /// <remarks>
    /// If VerticalAlignment is None, VerticalOffset and VerticalOffsetAlignementFrom will be used to position the <see cref="SignatureLineOptions">SignatureLineOptions</see>.
    /// </remarks>
    public WrappingVerticalAlignment VerticalAlignment { get; set; }

    /// <summary>
    /// Specifies an absolute vertical position of the <see cref="SignatureLineOptions">SignatureLineOptions</see> via offset.
    /// </summary>
    /// <remarks>
    /// If VerticalAlignment is not None, VerticalOffset and VerticalOffsetAlignementFrom will be ignored.
    /// </remarks>
    public double VerticalOffset { get; set; }

    /// <summary>
    /// Element a Vertical Offset to be aligned from, vertically, for the <see cref="SignatureLineOptions">SignatureLineOptions</see>.
    /// </summary>
    public WrappingVerticalOffsetAlignmentFrom VerticalOffsetAlignmentFrom { get; set; }

    /// <summary>
    /// Specifies the minimum distance on the left side of the <see cref="SignatureLineOptions">SignatureLineOptions</see> between the picture and text.
    /// </summary>
    public double DistanceFromTextLeft { get; set; }

    /// <summary>
    /// Specifies the minimum distance on the right side of the <see cref="SignatureLine"/> between the picture and text.
    /// </summary>
    public double DistanceFromTextRight { get; set; }

    /// <summary>
    /// Specifies the minimum distance on the above side of the <see cref="SignatureLineOptions">SignatureLineOptions</see> between the picture and text.
    /// </summary>
    public double DistanceFromTextTop { get; set; }

    /// <summary>
    /// Specifies the minimum distance on the bottom side of the <see cref="SignatureLineOptions">SignatureLineOptions</see> between the picture and the text. 
    /// </summary>
    public double DistanceFromTextBottom { get; set; }

    #endregion //WrappingObjectManager

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SignatureLineOptions"/> class.
    /// </summary>
    public SignatureLineOptions()
    {
      // The license is checked at construction, so options cannot be created without a valid
      // license.
      Licenser.VerifyLicense();
    }

    #endregion //Constructors

  }
}
