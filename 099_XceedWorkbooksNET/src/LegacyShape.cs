/*
 * Serializes one note or comment as a VML shape element. The constructor used sets either NotePart
 * or CommentPart, and Write reads whichever is set. Notes supply size, fill colour, auto-fit and
 * text alignment, while comments get a fixed 100 by 60 point box, the default fill and
 * left-aligned text. Each Write creates a new LegacyClientData and writes it last inside the
 * shape.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Xceed.Workbooks.NET
{
  internal class LegacyShape
  {
    internal LegacyShape( string noteName, Note note )
    {
      this.Id = noteName;
      this.NotePart = note;
    }

    internal LegacyShape( string noteName, Comment commentPart )
    {
      this.Id = noteName;
      this.CommentPart = commentPart;
    }

    private string Id
    {
      get;
      set;
    }

    private LegacyClientData ClientData
    {
      get;
      set;
    }

    internal Note NotePart
    {
      get;
      private set;
    }

    internal Comment CommentPart
    {
      get;
      private set;
    }

    internal void Write( XmlWriter xmlWriter )
    {
      Annotation annotation;

      if( this.NotePart != null )
        annotation = this.NotePart;
      else
        annotation = this.CommentPart;

      xmlWriter.WriteStartElement( "shape", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "id", this.Id );
      xmlWriter.WriteAttributeString( "type", "#_x0000_t202" );
      // Width and height are the note size converted from EMU to points. The invariant culture
      // keeps "." as the decimal separator in any locale, and visibility follows IsShown.
      xmlWriter.WriteAttributeString(
        "style",
        "position:absolute;margin-left:57pt;margin-top:.6pt;width:" +
        ( this.NotePart != null ? ( HelperFunctions.ConvertToMeasure( this.NotePart.Size.GetEmuX(), Units.Point ) ) : 100 ).ToString( CultureInfo.InvariantCulture ) +
        "pt;height:" +
        ( this.NotePart != null ? HelperFunctions.ConvertToMeasure( this.NotePart.Size.GetEmuY(), Units.Point ) : 60 ).ToString( CultureInfo.InvariantCulture ) +
        "pt;" +
        ( this.NotePart != null ? this.NotePart.IsAutoFit == true ? "mso-wrap-style:square;" : "" : "" ) +
        "z-index:1;visibility:" +
        ( annotation.IsShown ? "visible" : "hidden" )
      );
      // The colour name plus "[index]" is written only when the background's HTML colour is in the
      // indexed colour table. Any other colour, no colour or a comment gets the default value;
      // LegacyDrawing.Read parses this bracket form back.
      xmlWriter.WriteAttributeString( "fillcolor",
          this.NotePart != null ? this.NotePart.BackgroundColor.HasValue ? ( ColorHelper.rgbIndexedColorValue.Contains( ColorHelper.ToHtmlColor( this.NotePart.BackgroundColor.Value ) ) ? ColorHelper.GetColorName( this.NotePart.BackgroundColor.Value.ToArgb() ) + "[" + ColorHelper.ToIndexColor( this.NotePart.BackgroundColor.Value ).ToString() + "]" : "infoBackground [80]" ) : "infoBackground [80]" : "infoBackground [80]"
      );
      xmlWriter.WriteAttributeString( "insetmode", Workbook.o.NamespaceName, "auto" );
      xmlWriter.WriteStartElement( "path", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "connecttype", Workbook.o.NamespaceName, "none" );
      xmlWriter.WriteEndElement(); //end path tag

      // Auto-fit notes get the fit-to-text textbox style, which LegacyDrawing.Read checks for.
      // They keep right, center or justify alignment, and any other value is written as left.
      if( this.NotePart != null && this.NotePart.IsAutoFit )
      {
        xmlWriter.WriteStartElement( "textbox", Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "style", "mso-fit-shape-to-text:t" );
        xmlWriter.WriteStartElement( "div" );
        if( this.NotePart.TextAlignment.Horizontal == HorizontalAlignment.Right
          || this.NotePart.TextAlignment.Horizontal == HorizontalAlignment.Center
          || this.NotePart.TextAlignment.Horizontal == HorizontalAlignment.Justify )
        {
          xmlWriter.WriteAttributeString( "style", "text-align:" + ( this.NotePart.TextAlignment.Horizontal ).ToString().ToLower() );
        }
        else
        {
          xmlWriter.WriteAttributeString( "style", "'text-align:left'" );
        }
        xmlWriter.WriteEndElement(); //div tag ends
        xmlWriter.WriteEndElement(); //textbox tag ends
      }
      else
      {
        xmlWriter.WriteStartElement( "textbox", Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "style", "mso-direction-alt:auto" );
        xmlWriter.WriteStartElement( "div" );
        xmlWriter.WriteAttributeString( "style", "text-align:'text-align:left'" );
        xmlWriter.WriteEndElement(); //div tag ends
        xmlWriter.WriteEndElement(); //textbox tag ends
      }
      // The client data is rebuilt on every write from the annotation's current state.
      this.ClientData = this.NotePart != null ? new LegacyClientData( this.NotePart ) : new LegacyClientData( this.CommentPart );
      this.ClientData.Write( xmlWriter );

      xmlWriter.WriteEndElement(); //shape ends
    }
  }
}
