/*
 * Turns the wrapping and positioning settings inherited from PictureWrappingObjectHelper into VML
 * markup on the first v:shape descendant of the element returned by GetXml. The output goes to
 * three places: semicolon-separated "name:value" entries in the shape's style attribute, a
 * w10:wrap child element, and a wrapcoords attribute. The four Update overrides each write one
 * aspect of the layout, and they read the keywords that GetHorizontalRelativeFrom and
 * GetVerticalRelativeFrom pick from the alignment enums. AddToStyle and RemoveFromStyle do all the
 * edits to the style string in place, keeping any entries they don't touch. A WrapStyle of None
 * means the shape is inline: the alignment and distance updates write nothing, and
 * UpdateTextWrapping removes the position, z-index and wrapcoords values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  internal class SignatureLineWrappingObjectHelper : PictureWrappingObjectHelper
  {
    /// <summary>
    /// The two z-index values have the same magnitude and opposite signs. UpdateTextWrapping writes
    /// MaxZIndex to put the shape in front of the surrounding text and MinZIndex to put it behind.
    /// </summary>
    private static string MaxZIndex = "251658240";
    private static string MinZIndex = "-251658240";

    /// <summary>
    /// With an alignment chosen, only the alignment keyword and its reference area are written. The
    /// offset plays no part in that branch.
    /// </summary>
    internal override void UpdateHorizontalAlignment()
    {
      // An inline shape (WrapStyle None) takes no positioning entries.
      if( this.WrapStyle == WrapStyle.None )
        return;

      if( this.HorizontalAlignment != WrappingHorizontalAlignment.None )
      {
        AddToStyle( "mso-position-horizontal", this.GetHorizontalAlignment() );
        AddToStyle( "mso-position-horizontal-relative", this.GetHorizontalRelativeFrom() );
      }
      else
      {
        // With no alignment chosen, the position is absolute. The offset becomes margin-left in
        // points, for example 12.5 gives "margin-left:12.5pt". ToString uses the invariant
        // culture, so the decimal separator is always a period.
        AddToStyle( "mso-position-horizontal", "absolute" );
        AddToStyle( "mso-position-horizontal-relative", this.GetHorizontalRelativeFrom() );
        AddToStyle( "margin-left", this.HorizontalOffset.ToString( CultureInfo.InvariantCulture ) + "pt" );
      }
    }

    /// <summary>
    /// Mirrors UpdateHorizontalAlignment on the vertical axis. With VerticalAlignment None, a
    /// VerticalOffset of 30 becomes "margin-top:30pt", measured from the area that
    /// GetVerticalRelativeFrom picks.
    /// </summary>
    internal override void UpdateVerticalAlignment()
    {
      if( this.WrapStyle == WrapStyle.None )
        return;

      if( this.VerticalAlignment != WrappingVerticalAlignment.None )
      {
        AddToStyle( "mso-position-vertical", this.GetVerticalAlignment() );
        AddToStyle( "mso-position-vertical-relative", this.GetVerticalRelativeFrom() );
      }
      else
      {
        AddToStyle( "mso-position-vertical", "absolute" );
        AddToStyle( "mso-position-vertical-relative", this.GetVerticalRelativeFrom() );
        AddToStyle( "margin-top", this.VerticalOffset.ToString( CultureInfo.InvariantCulture ) + "pt" );
      }
    }

    /// <summary>
    /// Picks the mso-position-horizontal-relative keyword from one of two sources. When an
    /// alignment is set, the reference area is taken from the alignment itself:
    /// CenteredRelativeToPage gives "page" and RightRelativeToColumn gives "text". Otherwise it is
    /// taken from HorizontalOffsetAlignmentFrom.
    /// </summary>
    internal override string GetHorizontalRelativeFrom()
    {
      if( this.HorizontalAlignment != WrappingHorizontalAlignment.None )
      {
        switch( this.HorizontalAlignment )
        {
          case WrappingHorizontalAlignment.LeftRelativeToMargin:
          case WrappingHorizontalAlignment.CenteredRelativeToMargin:
          case WrappingHorizontalAlignment.RightRelativeToMargin:
          case WrappingHorizontalAlignment.InsideOfMargin:
          case WrappingHorizontalAlignment.OutsideOfMargin:
            return "margin";
          case WrappingHorizontalAlignment.LeftRelativeToPage:
          case WrappingHorizontalAlignment.CenteredRelativeToPage:
          case WrappingHorizontalAlignment.RightRelativeToPage:
          case WrappingHorizontalAlignment.InsideOfPage:
          case WrappingHorizontalAlignment.OutsideOfPage:
            return "page";
          case WrappingHorizontalAlignment.LeftRelativeToColumn:
          case WrappingHorizontalAlignment.CenteredRelativeToColumn:
          case WrappingHorizontalAlignment.RightRelativeToColumn:
            return "text";
          case WrappingHorizontalAlignment.LeftRelativeToCharacter:
          case WrappingHorizontalAlignment.CenteredRelativeToCharacter:
          case WrappingHorizontalAlignment.RightRelativeToCharacter:
            return "char";
          case WrappingHorizontalAlignment.LeftRelativeToLeftMargin:
          case WrappingHorizontalAlignment.CenteredRelativeToLeftMargin:
          case WrappingHorizontalAlignment.RightRelativeToLeftMargin:
            return "left-margin-area";
          case WrappingHorizontalAlignment.LeftRelativeToRightMargin:
          case WrappingHorizontalAlignment.CenteredRelativeToRightMargin:
          case WrappingHorizontalAlignment.RightRelativeToRightMargin:
            return "right-margin-area";
          case WrappingHorizontalAlignment.LeftRelativeToInsideMargin:
          case WrappingHorizontalAlignment.CenteredRelativeToInsideMargin:
          case WrappingHorizontalAlignment.RightRelativeToInsideMargin:
            return "inner-margin-area";
          case WrappingHorizontalAlignment.LeftRelativeToOutsideMargin:
          case WrappingHorizontalAlignment.CenteredRelativeToOutsideMargin:
          case WrappingHorizontalAlignment.RightRelativeToOutsideMargin:
            return "outer-margin-area";
          // Any alignment not listed falls back to the margin.
          default:
            return "margin";
        }
      }
      else
      {
        // Offset mode: for example, Column maps to "text" and Character maps to "char", the same
        // keywords the alignment branch uses for those areas.
        switch( this.HorizontalOffsetAlignmentFrom )
        {
          case WrappingHorizontalOffsetAlignmentFrom.Margin:
            return "margin";
          case WrappingHorizontalOffsetAlignmentFrom.Page:
            return "page";
          case WrappingHorizontalOffsetAlignmentFrom.Column:
            return "text";
          case WrappingHorizontalOffsetAlignmentFrom.Character:
            return "char";
          case WrappingHorizontalOffsetAlignmentFrom.LeftMargin:
            return "left-margin-area";
          case WrappingHorizontalOffsetAlignmentFrom.RightMargin:
            return "right-margin-area";
          case WrappingHorizontalOffsetAlignmentFrom.InsideMargin:
            return "inner-margin-area";
          case WrappingHorizontalOffsetAlignmentFrom.OutSideMargin:
            return "outer-margin-area";
          default:
            return "margin";
        }
      }
    }

    /// <summary>
    /// Same two-source choice for the vertical axis. Line-based alignments map to "line" and
    /// page-based ones map to "page".
    /// </summary>
    internal override string GetVerticalRelativeFrom()
    {
      if( this.VerticalAlignment != WrappingVerticalAlignment.None )
      {
        switch( this.VerticalAlignment )
        {
          case WrappingVerticalAlignment.TopRelativeToMargin:
          case WrappingVerticalAlignment.CenteredRelativeToMargin:
          case WrappingVerticalAlignment.BottomRelativeToMargin:
          case WrappingVerticalAlignment.InsideRelativeToMargin:
          case WrappingVerticalAlignment.OutsideRelativeToMargin:
            return "margin";
          case WrappingVerticalAlignment.TopRelativeToPage:
          case WrappingVerticalAlignment.CenteredRelativeToPage:
          case WrappingVerticalAlignment.BottomRelativeToPage:
          case WrappingVerticalAlignment.InsideRelativeToPage:
          case WrappingVerticalAlignment.OutsideRelativeToPage:
            return "page";
          case WrappingVerticalAlignment.TopRelativeToLine:
          case WrappingVerticalAlignment.CenteredRelativeToLine:
          case WrappingVerticalAlignment.BottomRelativeToLine:
          case WrappingVerticalAlignment.InsideRelativeToLine:
          case WrappingVerticalAlignment.OutsideRelativeToLine:
            return "line";
          case WrappingVerticalAlignment.TopRelativeToTopMargin:
          case WrappingVerticalAlignment.CenteredRelativeToTopMargin:
          case WrappingVerticalAlignment.BottomRelativeToTopMargin:
          case WrappingVerticalAlignment.InsideRelativeToTopMargin:
          case WrappingVerticalAlignment.OutsideRelativeToTopMargin:
            return "top-margin-area";
          case WrappingVerticalAlignment.TopRelativeToBottomMargin:
          case WrappingVerticalAlignment.CenteredRelativeToBottomMargin:
          case WrappingVerticalAlignment.BottomRelativeToBottomMargin:
          case WrappingVerticalAlignment.InsideRelativeToBottomMargin:
          case WrappingVerticalAlignment.OutsideRelativeToBottomMargin:
            return "bottom-margin-area";
          case WrappingVerticalAlignment.TopRelativeToInsideMargin:
          case WrappingVerticalAlignment.CenteredRelativeToInsideMargin:
          case WrappingVerticalAlignment.BottomRelativeToInsideMargin:
          case WrappingVerticalAlignment.InsideRelativeToInsideMargin:
          case WrappingVerticalAlignment.OutsideRelativeToInsideMargin:
            return "inner-margin-area";
          case WrappingVerticalAlignment.TopRelativeToOutsideMargin:
          case WrappingVerticalAlignment.CenteredRelativeToOutsideMargin:
          case WrappingVerticalAlignment.BottomRelativeToOutsideMargin:
          case WrappingVerticalAlignment.InsideRelativeToOutsideMargin:
          case WrappingVerticalAlignment.OutsideRelativeToOutsideMargin:
            return "outer-margin-area";
          default:
            return "margin";
        }
      }
      else
      {
        switch( this.VerticalOffsetAlignmentFrom )
        {
          case WrappingVerticalOffsetAlignmentFrom.Margin:
            return "margin";
          case WrappingVerticalOffsetAlignmentFrom.Page:
            return "page";
          // A paragraph reference is written as "text", the keyword this helper also uses
          // horizontally for column-relative positioning.
          case WrappingVerticalOffsetAlignmentFrom.Paragraph:
            return "text";
          case WrappingVerticalOffsetAlignmentFrom.Line:
            return "line";
          case WrappingVerticalOffsetAlignmentFrom.TopMargin:
            return "top-margin-area";
          case WrappingVerticalOffsetAlignmentFrom.BottomMargin:
            return "bottom-margin-area";
          case WrappingVerticalOffsetAlignmentFrom.InsideMargin:
            return "inner-margin-area";
          case WrappingVerticalOffsetAlignmentFrom.OutSideMargin:
            return "outer-margin-area";
          default:
            return "margin";
        }
      }
    }

    /// <summary>
    /// Rebuilds the wrap markup from scratch on every call, so repeated calls leave only one
    /// w10:wrap element. If the XML has no v:shape, nothing changes.
    /// </summary>
    internal override void UpdateTextWrapping()
    {
      XElement cleanshape = this.GetXml().Descendants( XName.Get( "shape", Document.v.NamespaceName ) ).FirstOrDefault();

      if( cleanshape != null )
      {
        //remove wrap tag first if exists
        XElement wrapInfo = cleanshape.Element( XName.Get( "wrap", Document.w10.NamespaceName ) );

        // The old wrap element is removed before WrapStyle is checked. Because of this, switching
        // back to None also clears it.
        if( wrapInfo != null )
          wrapInfo.Remove();

        if( this.WrapStyle == WrapStyle.None )
        {
          //remove values if previously updated
          this.RemoveFromStyle( "position" );
          this.RemoveFromStyle( "z-index" );

          // Setting an attribute to null removes it in LINQ to XML, so no empty wrapcoords
          // attribute is left behind.
          cleanshape.SetAttributeValue( "wrapcoords", null );

          //save space in the ut by removing the eliments
          return;
        }

        //wrapping style so change position to absolute from static
        this.AddToStyle( "position", "absolute" );

        //recreate the wrapinfo
        wrapInfo = new XElement( XName.Get( "wrap", Document.w10.NamespaceName ) );

        // Each style sets a z-index and, where needed, a wrap type. Square, tight and through also
        // write the side as the name of the WrapTextPosition enum value.
        switch( this.WrapStyle )
        {
          case Xceed.Document.NET.WrapStyle.WrapSquare:
            //adding the z-index in front to push the picture forward and not behind the text around it
            //if this is not done the picture will not show and text will be displayed over the picture
            this.AddToStyle( "z-index", MaxZIndex );

            wrapInfo.SetAttributeValue( "type", "square" );
            wrapInfo.SetAttributeValue( "side", this.WrapTextPosition.ToString() );
            break;

          case Xceed.Document.NET.WrapStyle.WrapTopAndBottom:
            //adding the z-index in front to push the picture forward and not behind the text around it
            //if this is not done the picture will not show and text will be displayed over the picture
            this.AddToStyle( "z-index", MaxZIndex );

            wrapInfo.SetAttributeValue( "type", "topAndBottom" );
            break;

          // Tight and through wrapping are the styles that need a contour, so only these two write
          // wrapcoords from the polygon.
          case Xceed.Document.NET.WrapStyle.WrapTight:
            //adding the z-index in back to push the picture behind the text around it
            this.AddToStyle( "z-index", MinZIndex );

            wrapInfo.SetAttributeValue( "type", "tight" );

            //create the wrapping coordinate from the poly gone
            cleanshape.SetAttributeValue( "wrapcoords", this.CreateWrapPolygonString() );

            wrapInfo.SetAttributeValue( "side", this.WrapTextPosition.ToString() );
            break;

          case Xceed.Document.NET.WrapStyle.WrapThrough:
            //adding the z-index in back to push the picture behind the text around it
            this.AddToStyle( "z-index", MinZIndex );

            wrapInfo.SetAttributeValue( "type", "through" );

            //create the wrapping coordinate from the poly gone
            cleanshape.SetAttributeValue( "wrapcoords", this.CreateWrapPolygonString() );

            wrapInfo.SetAttributeValue( "side", this.WrapTextPosition.ToString() );
            break;

          case Xceed.Document.NET.WrapStyle.WrapInFrontOfText:
            //adding the z-index in front to push the picture forward and not behind the text around it
            this.AddToStyle( "z-index", MaxZIndex );
            break;

          case Xceed.Document.NET.WrapStyle.WrapBehindText:
            //adding the z-index in back to push the picture behind the text around it
            this.AddToStyle( "z-index", MinZIndex );
            break;

          default:
            // Any WrapStyle value not handled above throws. This happens after position:absolute
            // has already been written to the style.
            throw new NotSupportedException( "Wrapping Style is not supported" );
        }

        // In-front and behind styles float by z-index alone, so no w10:wrap element is added for
        // them.
        if( WrapStyle != Xceed.Document.NET.WrapStyle.WrapBehindText &&
          WrapStyle != Xceed.Document.NET.WrapStyle.WrapInFrontOfText )
          cleanshape.Add( wrapInfo );
      }
    }

    /// <summary>
    /// Writes the wrap distances in points, but only for the sides that can wrap. WrapSquare passes
    /// both checks and writes all four distances. WrapTopAndBottom writes only top and bottom.
    /// WrapTight and WrapThrough write only left and right.
    /// </summary>
    internal override void UpdateDistanceFromText()
    {
      if( this.WrapStyle == WrapStyle.None || this.WrapStyle == WrapStyle.WrapBehindText ||
        this.WrapStyle == WrapStyle.WrapInFrontOfText )
        return;

      //these calculations are based on the examples found in:
      //http://msdn.microsoft.com/en-us/library/bb521559(v=office.12).aspx

      if( this.WrapStyle != WrapStyle.WrapTight && this.WrapStyle != WrapStyle.WrapThrough )
      {
        this.AddToStyle( "mso-wrap-distance-top", this.DistanceFromTextTop.ToString( CultureInfo.InvariantCulture ) + "pt" );
        this.AddToStyle( "mso-wrap-distance-bottom", this.DistanceFromTextBottom.ToString( CultureInfo.InvariantCulture ) + "pt" );
      }

      if( this.WrapStyle != WrapStyle.WrapTopAndBottom )
      {
        this.AddToStyle( "mso-wrap-distance-left", this.DistanceFromTextLeft.ToString( CultureInfo.InvariantCulture ) + "pt" );
        this.AddToStyle( "mso-wrap-distance-right", this.DistanceFromTextRight.ToString( CultureInfo.InvariantCulture ) + "pt" );
      }
    }

    #region Private Methods

    /// <summary>
    /// The style attribute is a list of "name:value" entries separated by semicolons. With style
    /// "width:10pt;height:5pt", a call with "z-index" appends ";z-index:" plus the value. If a
    /// "z-index:..." entry already exists, that entry's text is replaced instead.
    /// </summary>
    private void AddToStyle( string tag, string value )
    {
      //get the shape element
      XElement shape = this.GetXml().Descendants( XName.Get( "shape", Document.v.NamespaceName ) ).FirstOrDefault();

      // A missing shape, or a style that is missing or empty, leaves the XML unchanged, so this
      // method never creates the first entry.
      if( shape != null )
      {
        string styleValue = shape.GetAttribute( "style" );

        //only change the style if it is not empty
        if( !string.IsNullOrEmpty( styleValue ) )
        {
          //check if the tag is aready there
          string foundTag = styleValue.Split( ';' ).FirstOrDefault( tagValue => tagValue.StartsWith( tag + ":" ) );

          if( foundTag == null )//not found
          {
            //add to styple
            styleValue += ";" + tag + ":" + value;
          }
          else
          {
            //tag found so update it
            string oldTagValue = foundTag.Remove( foundTag.IndexOf( ":" ) );
            // oldTagValue holds only the name part before the first colon. For example,
            // "margin-left:3pt" gives "margin-left", which is then joined with the new value.
            string newTagValue = oldTagValue + ":" + value;

            // An entry that already holds the requested value is left as it is, and the attribute
            // is written back unchanged.
            if( foundTag != newTagValue )
              styleValue = styleValue.Replace( foundTag, newTagValue );
          }

          shape.SetAttributeValue( "style", styleValue );
        }
      }
    }

    /// <summary>
    /// Removes one "name:value" entry together with the semicolon that joins it to a neighbour. The
    /// branches depend on where the entry sits. With "a:1;b:2;c:3", removing c deletes ";c:3",
    /// removing a deletes "a:1;", and a lone "a:1" becomes an empty string.
    /// </summary>
    private void RemoveFromStyle( string tag )
    {
      //get the shape element
      XElement shape = this.GetXml().Descendants( XName.Get( "shape", Document.v.NamespaceName ) ).FirstOrDefault();

      if( shape != null )
      {
        string styleValue = shape.GetAttribute( "style" );

        //only do something if the string has something
        if( !string.IsNullOrEmpty( styleValue ) )
        {
          string[] styleValueArray = styleValue.Split( ';' );

          //check if the tag is aready there
          string foundTag = styleValueArray.FirstOrDefault( tagValue => tagValue.StartsWith( tag + ":" ) );

          if( foundTag != null )
          {
            //tag found so remove it

            //first check if the tag was the last one added
            if( styleValueArray.ElementAt( styleValueArray.Length - 1 ) == foundTag &&
              styleValueArray.ElementAt( 0 ) == foundTag )
            {
              styleValue = styleValue.Replace( foundTag, String.Empty );
            }
            else if( styleValueArray.ElementAt( styleValueArray.Length - 1 ) == foundTag )
            {
              styleValue = styleValue.Replace( ";" + foundTag, String.Empty );
            }
            else
            {
              styleValue = styleValue.Replace( foundTag + ";", String.Empty );
            }

            // The attribute is written back only when a matching entry was found.
            shape.SetAttributeValue( "style", styleValue );
          }
        }
      }
    }

    /// <summary>
    /// Flattens WrapPolygon into space-separated coordinate pairs. The default five-point closed
    /// square gives "0 0 0 21600 21600 21600 21600 0 0 0". When WrapPolygon is set, it must hold at
    /// least one point, because the first pair is read by index.
    /// </summary>
    private string CreateWrapPolygonString()
    {
      //we need to replace it with a wrapping polygon
      if( this.WrapPolygon == null )
      {
        List<Xceed.Drawing.Point> points = new List<Drawing.Point>();

        points.Add( new Xceed.Drawing.Point( 0, 0 ) );
        points.Add( new Xceed.Drawing.Point( 0, 21600 ) );
        points.Add( new Xceed.Drawing.Point( 21600, 21600 ) );
        points.Add( new Xceed.Drawing.Point( 21600, 0 ) );
        points.Add( new Xceed.Drawing.Point( 0, 0 ) );

        // The default polygon is stored back into WrapPolygon, so later reads of the property
        // return it instead of null.
        this.WrapPolygon = points;
      }

      //write the wrapping polygone ponts
      string polygonStringValue = this.WrapPolygon[ 0 ].X.ToString() + " " + this.WrapPolygon[ 0 ].Y.ToString();

      // The loop starts at the second point because the first pair was already written without a
      // leading space.
      for( int i = 1; i < this.WrapPolygon.Count; i++ )
        polygonStringValue += " " + this.WrapPolygon[ i ].X.ToString() + " " + this.WrapPolygon[ i ].Y.ToString();

      return polygonStringValue;
    }

    #endregion //Private Methods

    #region Constructors

    /// <summary>
    /// Only passes the element to the base helper; this constructor does no other setup.
    /// </summary>
    internal SignatureLineWrappingObjectHelper( XElement xml ) : base( xml )
    {
    }

    #endregion //Constructors
  }
}
