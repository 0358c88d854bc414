/*
 * Holds one rich-text run (a string plus its Font) and converts it to and from run XML. Read fills
 * the font and text from an r element's children, and WriteFormattedText emits an r element with
 * an rPr property block and a t element. WritePlainText emits only the t element. Setting Text or
 * Font raises PropertyChanged only once a previous value exists, so the first assignment during
 * construction stays silent. Equals and GetHashCode combine the text and the font.
 */
using System;
using System.Linq;
using Xceed.Drawing;
using System.ComponentModel;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class FormattedText
  {
    /// <summary>
    /// Leaves the text null, so the first Text assignment, for example from Read, raises no event.
    /// </summary>
    internal FormattedText()
    {
      this.Font = new Font();
    }

    public FormattedText(string text, Font font = null)
    {
      this.Text = text;

      // Stores a clone rather than the caller's instance, so the run keeps its own font object.
      this.Font = ( font == null ) ? new Font() : font.Clone( false );
    }

    private string m_text;
    private Font m_font;

    public Font Font
    {
      get
      {
        return m_font;
      }
      set
      {
        // PropertyChanged is raised before the new font is stored, so handlers still see the old
        // font through this object.
        if( m_font != value )
        {
          if( ( m_font != null ) && ( PropertyChanged != null ) )
            PropertyChanged( this, new PropertyChangedEventArgs( "Font" ) );

          // Assigning null installs a fresh default Font, so m_font is never null after the setter
          // runs.
          if( value == null )
            value = new Font();

          m_font = value;
        }
      }
    }
    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        // A length equal to Cell.MaxCharacterCount is accepted; only longer strings throw.
        if( value.Length <= Cell.MaxCharacterCount )
        {
          if( ( m_text != null ) && ( PropertyChanged != null ) )
            PropertyChanged( this, new PropertyChangedEventArgs( "Text" ) );

          m_text = value;
        }
        else
        {
          throw new Exception( "FormattedText length must be under " + Cell.MaxCharacterCount.ToString() + " characters." );
        }
      }
    }
    public override bool Equals( object obj )
    {
      FormattedText formattedText = obj as FormattedText;

      if( formattedText == null )
        return false;

      // The fonts must be both null or both set before the texts are compared. For example, two
      // runs with the text "a" and null fonts compare equal.
      if( ( ( m_font == null ) && ( formattedText.m_font != null ) ) || ( ( m_font != null ) && ( formattedText.m_font == null ) ) )
        return false;

      if( m_text == formattedText.m_text )
      {
        if( ( m_font == null ) || ( formattedText.m_font == null ) )
          return true;

        return m_font.Equals( formattedText.m_font );
      }

      return false;
    }

    public override int GetHashCode()
    {
      return ( m_text != null ? m_text.GetHashCode() : 0 ) ^ ( m_font != null ? m_font.GetHashCode() : 0 );
    }

    #region Internal Methods
    /// <summary>
    /// Consumes nodes until the closing r element. It only turns font flags on or sets values and
    /// never clears them, so it expects a fresh Font. The switch also sees end elements, which only
    /// repeats settings already applied.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        switch( xmlReader.LocalName )
        {
          case "rFont":
            this.Font.Name = xmlReader.GetAttribute( "val" );
            break;
          case "b":
            this.Font.Bold = true;
            break;
          case "u":
            // Any underline value other than "double" keeps the font's existing UnderlineType.
            string underlineType = xmlReader.GetAttribute( "val" );
            this.Font.Underline = true;

            if( underlineType == "double" )
              this.Font.UnderlineType = UnderlineType.Double;
            break;
          case "i":
            this.Font.Italic = true;
            break;
          case "strike":
            this.Font.Strikethrough = true;
            break;
          case "color":
            string colorHex = null;

            // An rgb attribute wins; the indexed table is used only when rgb is absent or empty.
            string val = xmlReader.GetAttribute( "rgb" );
            if( val != null )
              colorHex = val;

            if( String.IsNullOrEmpty( colorHex ) )
            {
              val = xmlReader.GetAttribute( "indexed" );
              // "81" is the index that WriteFormattedText emits when no table entry matches, so it
              // is read back as no colour.
              if( ( val != null ) && ( val != "81" ) )
                colorHex = ColorHelper.rgbIndexedColorValue[ Convert.ToInt32( val ) ];
            }

            if( String.IsNullOrEmpty( colorHex ) == false )
              this.Font.Color = ColorHelper.ToColor( colorHex );
            break;
          case "sz":
            this.Font.Size = XmlConvert.ToDouble( xmlReader.GetAttribute( "val" ) );
            break;
          case "t":
            // This call moves the reader past the closing t element. If the next node is the
            // closing r element, the check below ends the loop on it.
            this.Text = xmlReader.ReadElementContentAsString();
            break;
          case "vertAlign":
            // Any vertAlign value other than "superscript" is treated as subscript.
            if( xmlReader.GetAttribute( "val" ) == "superscript" )
              this.Font.Superscript = true;
            else
              this.Font.Subscript = true;
            break;
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "r" ) )
          break;
      }
    }

    /// <summary>
    /// Writes the property elements in a fixed order. The color, sz and charset elements are always
    /// written, and charset is always "1".
    /// </summary>
    internal void WriteFormattedText( XmlWriter xmlWriter, bool isIndexedColorOnly = true )
    {
      xmlWriter.WriteStartElement( "r" );

      xmlWriter.WriteStartElement( "rPr" );
      xmlWriter.WriteStartElement( "rFont" );
      xmlWriter.WriteAttributeString( "val", this.Font.Name );
      xmlWriter.WriteEndElement();

      if( this.Font.Bold )
        xmlWriter.WriteElementString( "b", "" );

      if( this.Font.Italic )
        xmlWriter.WriteElementString( "i", "" );

      if( this.Font.Strikethrough )
        xmlWriter.WriteElementString( "strike", "" );

      if( this.Font.Subscript || this.Font.Superscript )
      {
        xmlWriter.WriteStartElement( "vertAlign" );
        xmlWriter.WriteAttributeString( "val", this.Font.Superscript ? "superscript" : "subscript" );
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteStartElement( "color" );
      // In indexed mode, the hex form of the colour is looked up in the indexed table. A colour
      // that has no exact match, or a missing colour, becomes index "81".
      if( isIndexedColorOnly )
      {
        if( this.Font.Color != null )
        {
          string colorHex = ColorHelper.ToHtmlColor( this.Font.Color.Value );
          if( ColorHelper.rgbIndexedColorValue.Contains( colorHex ) )
            xmlWriter.WriteAttributeString( "indexed", ColorHelper.rgbIndexedColorValue.IndexOf( colorHex ).ToString() );
          else
            xmlWriter.WriteAttributeString( "indexed", "81" );
        }
        else
          xmlWriter.WriteAttributeString( "indexed", "81" );
      }
      else
        xmlWriter.WriteAttributeString( "rgb", ( this.Font.Color != null ) ? ColorHelper.ToHex( this.Font.Color.Value, true ) : "FF000000");

      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "sz" );
      xmlWriter.WriteAttributeString( "val", this.Font.Size.ToString() );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteStartElement( "charset" );
      xmlWriter.WriteAttributeString( "val", "1" );
      xmlWriter.WriteEndElement();

      if( this.Font.Underline == true )
      {
        xmlWriter.WriteStartElement( "u" );
        if( this.Font.UnderlineType == Xceed.Workbooks.NET.UnderlineType.Double )
          xmlWriter.WriteAttributeString( "val", "double" );

        xmlWriter.WriteEndElement();
      }
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "t" );
      // xml:space="preserve" keeps leading and trailing spaces of the text when it is read back.
      xmlWriter.WriteAttributeString( "xml", "space", null, "preserve" );
      xmlWriter.WriteString( this.Text );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Emits only the text without any rPr, so all font settings are left out of the output.
    /// </summary>
    internal void WritePlainText( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "t" );
      xmlWriter.WriteAttributeString( "xml", "space", null, "preserve" );
      xmlWriter.WriteString( this.Text );
      xmlWriter.WriteEndElement();
    }

    internal bool IsDefaultStyle()
    {
      // object.Equals returns true when both are null, and otherwise defers to Font.Equals.
      return object.Equals( this.Font, Style.DefaultFont );
    }

    /// <summary>
    /// Assigns the fields directly, which bypasses the setters, so no PropertyChanged is raised and
    /// no length check runs. Subscribers to PropertyChanged are not carried over to the copy.
    /// </summary>
    internal FormattedText Clone()
    {
      return new FormattedText
      {
        m_font = this.m_font.Clone( false ),
        m_text = this.m_text
      };
    }
    #endregion

    #region Events
    // Used when font or text of the FormattedText object is changed
    internal event PropertyChangedEventHandler PropertyChanged;
    #endregion
  }
}
