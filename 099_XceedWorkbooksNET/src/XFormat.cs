/*
 * Maps one cell format record, an "xf" element with optional "alignment" and "protection"
 * children, to and from an in-memory object. Reading goes through the XElement constructor: each
 * attribute becomes a string property, with missing attributes stored as empty strings, and two
 * static helpers build the Alignment and Protection values. CreateXElementFromXFormat does the
 * reverse, writing only non-empty attributes and only child elements that differ from the Style
 * defaults. Equals and GetHashCode use all thirteen properties, so two records with the same
 * values compare equal.
 */
using System.Xml.Linq;

namespace Xceed.Workbooks.NET
{
  internal class XFormat
  {

    //Constructors
    internal XFormat()
      : this( "0", "0", "0", "0", "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Style.DefaultAlignment, Style.DefaultProtection )
    {
    }

    /// <summary>
    /// A missing attribute becomes string.Empty rather than null. The writer skips empty values, so
    /// an attribute that was absent when read stays absent when written. cellXFormat itself is
    /// dereferenced, so it must not be null.
    /// </summary>
    internal XFormat( XElement cellXFormat )
      : this(
        cellXFormat.Attribute( "numFmtId" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "fontId" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "fillId" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "borderId" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "xfId" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyNumberFormat" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyFont" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyFill" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyBorder" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyAlignment" )?.Value ?? string.Empty,
        cellXFormat.Attribute( "applyProtection" )?.Value ?? string.Empty,
        XFormat.GetAlignmentFromXElement( cellXFormat.Element( Workbook.ns + "alignment" ) ),
        XFormat.GetProtectionFromXElement( cellXFormat.Element( Workbook.ns + "protection" ) ) )
    {
    }

    /// <summary>
    /// Both other constructors pass only non-null strings here. Equals and GetHashCode call methods
    /// on each string without null checks, so this holds only until a setter assigns null.
    /// </summary>
    XFormat(
      string numFmtId, string fontId, string fillId, string borderId, string xfId,
      string applyNumberFormat, string applyFont, string applyFill, string applyBorder, string applyAlignment, string applyProtection,
      Alignment alignment,
      Protection protection )
    {
      this.NumFmtId = numFmtId;
      this.FontId = fontId;
      this.FillId = fillId;
      this.BorderId = borderId;
      this.XfId = xfId;

      this.ApplyNumberFormat = applyNumberFormat;
      this.ApplyFont = applyFont;
      this.ApplyFill = applyFill;
      this.ApplyBorder = applyBorder;
      this.ApplyAlignment = applyAlignment;
      this.ApplyProtection = applyProtection;

      this.Alignment = alignment;
      this.Protection = protection;
    }

    //Properties
    internal Alignment Alignment { get; set; }
    internal string ApplyAlignment { get; set; }
    internal string ApplyBorder { get; set; }
    internal string ApplyFill { get; set; }
    internal string ApplyFont { get; set; }
    internal string ApplyNumberFormat { get; set; }
    internal string ApplyProtection { get; set; }
    internal string BorderId { get; set; }
    internal string FillId { get; set; }
    internal string FontId { get; set; }
    internal string NumFmtId { get; set; }
    internal Protection Protection { get; set; }
    internal string XfId { get; set; }

    // Methods
    public override bool Equals( object obj )
    {
      // Any object that is not an XFormat, including null, is unequal.
      var objXFormat = obj as XFormat;
      if( objXFormat == null )
        return false;

      // The strings are compared ordinally and case-sensitively, so "1" and "true" count as
      // different flags. Alignment and Protection are compared through their own Equals.
      return ( this.Alignment.Equals( objXFormat.Alignment ) )
        && ( this.ApplyAlignment.Equals( objXFormat.ApplyAlignment ) )
        && ( this.ApplyBorder.Equals( objXFormat.ApplyBorder ) )
        && ( this.ApplyFill.Equals( objXFormat.ApplyFill ) )
        && ( this.ApplyFont.Equals( objXFormat.ApplyFont ) )
        && ( this.ApplyNumberFormat.Equals( objXFormat.ApplyNumberFormat ) )
        && ( this.ApplyProtection.Equals( objXFormat.ApplyProtection ) )
        && ( this.BorderId.Equals( objXFormat.BorderId ) )
        && ( this.FillId.Equals( objXFormat.FillId ) )
        && ( this.FontId.Equals( objXFormat.FontId ) )
        && ( this.NumFmtId.Equals( objXFormat.NumFmtId ) )
        && ( this.Protection.Equals( objXFormat.Protection ) )
        && ( this.XfId.Equals( objXFormat.XfId ) );
    }

    public override int GetHashCode()
    {
      // XORs the hashes of the same thirteen values that Equals compares, so records that are
      // equal always hash alike.
      return ( this.Alignment.GetHashCode() )
        ^ ( this.ApplyAlignment.GetHashCode() )
        ^ ( this.ApplyBorder.GetHashCode() )
        ^ ( this.ApplyFill.GetHashCode() )
        ^ ( this.ApplyFont.GetHashCode() )
        ^ ( this.ApplyNumberFormat.GetHashCode() )
        ^ ( this.ApplyProtection.GetHashCode() )
        ^ ( this.BorderId.GetHashCode() )
        ^ ( this.FillId.GetHashCode() )
        ^ ( this.FontId.GetHashCode() )
        ^ ( this.NumFmtId.GetHashCode() )
        ^ ( this.Protection.GetHashCode() )
        ^ ( this.XfId.GetHashCode() );
    }

    internal static XElement CreateXElementFromXFormat( XFormat xFormat )
    {
      // A null input gives a null element instead of an empty "xf".
      if( xFormat == null )
        return null;

      var newXFormatXElement = new XElement( Workbook.ns + "xf" );

      // The parameterless constructor stores "0" for the five ids, and those are written out as
      // "0". Ids read as empty from a file are left off.
      if( !string.IsNullOrEmpty( xFormat.NumFmtId ) )
        newXFormatXElement.SetAttributeValue( "numFmtId", xFormat.NumFmtId );

      if( !string.IsNullOrEmpty( xFormat.FontId ) )
        newXFormatXElement.SetAttributeValue( "fontId", xFormat.FontId );

      if( !string.IsNullOrEmpty( xFormat.FillId ) )
        newXFormatXElement.SetAttributeValue( "fillId", xFormat.FillId );

      if( !string.IsNullOrEmpty( xFormat.BorderId ) )
        newXFormatXElement.SetAttributeValue( "borderId", xFormat.BorderId );

      if( !string.IsNullOrEmpty( xFormat.XfId ) )
        newXFormatXElement.SetAttributeValue( "xfId", xFormat.XfId );

      // Unlike the other apply flags, applyNumberFormat is written only when it is exactly "1". A
      // "0" or any other value read from a file is dropped.
      if( xFormat.ApplyNumberFormat == "1" )
        newXFormatXElement.SetAttributeValue( "applyNumberFormat", xFormat.ApplyNumberFormat );

      if( !string.IsNullOrEmpty( xFormat.ApplyFont ) )
        newXFormatXElement.SetAttributeValue( "applyFont", xFormat.ApplyFont );

      if( !string.IsNullOrEmpty( xFormat.ApplyFill ) )
        newXFormatXElement.SetAttributeValue( "applyFill", xFormat.ApplyFill );

      if( !string.IsNullOrEmpty( xFormat.ApplyBorder ) )
        newXFormatXElement.SetAttributeValue( "applyBorder", xFormat.ApplyBorder );

      if( !string.IsNullOrEmpty( xFormat.ApplyAlignment ) )
        newXFormatXElement.SetAttributeValue( "applyAlignment", xFormat.ApplyAlignment );

      if( !string.IsNullOrEmpty( xFormat.ApplyProtection ) )
        newXFormatXElement.SetAttributeValue( "applyProtection", xFormat.ApplyProtection );

      // The alignment child is written only when it differs from the default. Inside it, each
      // attribute is written only when its value differs from the default or is set.
      if( xFormat.Alignment.Equals( Style.DefaultAlignment ) == false )
      {
        var alignmentXElement = new XElement( Workbook.ns + "alignment" );

        if( xFormat.Alignment.Horizontal != Style.DefaultAlignment.Horizontal )
          alignmentXElement.SetAttributeValue( "horizontal", Alignment.GetHorizontalAlignmentFromEnum( xFormat.Alignment.Horizontal ) );

        if( xFormat.Alignment.Vertical != Style.DefaultAlignment.Vertical )
          alignmentXElement.SetAttributeValue( "vertical", Alignment.GetVerticalAlignmentFromEnum( xFormat.Alignment.Vertical ) );

        if( xFormat.Alignment.TextDirection != Style.DefaultAlignment.TextDirection )
          alignmentXElement.SetAttributeValue( "readingOrder", (int)xFormat.Alignment.TextDirection );

        if( xFormat.Alignment.IsTextWrapped )
          alignmentXElement.SetAttributeValue( "wrapText", "1" );

        // Negative angles are stored as 90 minus the angle. For example, -45 is written as 90 -
        // (-45) = 135. GetAlignmentFromXElement reverses this mapping.
        if( xFormat.Alignment.RotationAngle != 0 )
          alignmentXElement.SetAttributeValue( "textRotation", xFormat.Alignment.RotationAngle < 0
            ? 90 - xFormat.Alignment.RotationAngle
            : xFormat.Alignment.RotationAngle );

        if( xFormat.Alignment.IndentLevel > 0 )
          alignmentXElement.SetAttributeValue( "indent", xFormat.Alignment.IndentLevel );

        if( xFormat.Alignment.IsShrinkToFit )
          alignmentXElement.SetAttributeValue( "shrinkToFit", 1 );

        newXFormatXElement.Add( alignmentXElement );
        // SetAttributeValue replaces any applyAlignment value set above with "1", because an
        // alignment child is now present.
        newXFormatXElement.SetAttributeValue( "applyAlignment", "1" );
      }

      // Locked is written only when false and hidden only when true. Any other difference from the
      // default still produces an empty protection element and applyProtection="1".
      if( xFormat.Protection.Equals( Style.DefaultProtection ) == false )
      {
        var protectionXElement = new XElement( Workbook.ns + "protection" );

        if( !xFormat.Protection.Locked )
          protectionXElement.SetAttributeValue( "locked", "0" );

        if( xFormat.Protection.HiddenFormula )
          protectionXElement.SetAttributeValue( "hidden", "1" );

        newXFormatXElement.Add( protectionXElement );

        newXFormatXElement.SetAttributeValue( "applyProtection", "1" );
      }

      return newXFormatXElement;
    }

    /// <summary>
    /// Starts from a new Alignment and overrides only the attributes that are present and
    /// non-empty. A null element gives that unchanged instance. int.Parse throws FormatException on
    /// a non-numeric readingOrder, indent or textRotation.
    /// </summary>
    static Alignment GetAlignmentFromXElement( XElement alignmentXElement )
    {
      var alignment = new Alignment();

      if( alignmentXElement != null )
      {
        var horizontalValue = alignmentXElement.Attribute( "horizontal" )?.Value;
        if( !string.IsNullOrEmpty( horizontalValue ) )
          alignment.Horizontal = Xceed.Workbooks.NET.Alignment.GetHorizontalAlignmentFromString( horizontalValue );

        var verticalValue = alignmentXElement.Attribute( "vertical" )?.Value;
        if( !string.IsNullOrEmpty( verticalValue ) )
          alignment.Vertical = Xceed.Workbooks.NET.Alignment.GetVerticalAlignmentFromString( verticalValue );

        var readingOrder = alignmentXElement.Attribute( "readingOrder" )?.Value;
        // The integer is cast to TextDirectionAlignment without a range check, so any number is
        // accepted.
        if( !string.IsNullOrEmpty( readingOrder ) )
          alignment.TextDirection = (TextDirectionAlignment)int.Parse( readingOrder );

        var shinkToFit = alignmentXElement.Attribute( "shrinkToFit" )?.Value;
        // Only "1" gives true. Any other non-empty value, such as "true", gives false.
        if( !string.IsNullOrEmpty( shinkToFit ) )
          alignment.IsShrinkToFit = shinkToFit == "1";

        var wrapText = alignmentXElement.Attribute( "wrapText" )?.Value;
        // Same rule as shrinkToFit: only "1" turns wrapping on.
        if( !string.IsNullOrEmpty( wrapText ) )
          alignment.IsTextWrapped = wrapText == "1";

        var indentation = alignmentXElement.Attribute( "indent" )?.Value;
        if( !string.IsNullOrEmpty( indentation ) )
          alignment.IndentLevel = int.Parse( indentation );

        var rotation = alignmentXElement.Attribute( "textRotation" )?.Value;
        if( !string.IsNullOrEmpty( rotation ) )
        {
          var rotationAngle = int.Parse( rotation );

          // Values above 90 mean a downward rotation and become negative. For example, 135 gives
          // 90 - 135 = -45, and 180 gives -90.
          if( rotationAngle > 90 )
            rotationAngle = 90 - rotationAngle;

          alignment.RotationAngle = rotationAngle;
        }
      }

      return alignment;
    }

    /// <summary>
    /// Starts from a new Protection and changes only the flags that are present. A null element
    /// leaves both flags at their defaults.
    /// </summary>
    static Protection GetProtectionFromXElement( XElement protectionXElement )
    {
      var protection = new Protection();

      if( protectionXElement != null )
      {
        var locked = protectionXElement.Attribute( "locked" )?.Value;
        if( !string.IsNullOrEmpty( locked ) )
          protection.Locked = locked != "0";

        var formula = protectionXElement.Attribute( "hidden" )?.Value;
        if( !string.IsNullOrEmpty( formula ) )
          protection.HiddenFormula = formula == "1";
      }

      return protection;
    }
  }
}
