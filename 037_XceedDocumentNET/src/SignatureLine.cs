using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Packaging;
using System.IO;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Represents a document signature line element.
  /// </summary>
  public class SignatureLine : DocumentElement, ILayoutWrappingObject
  {
    /// <summary>
    /// True if the <see cref="SignatureLine"/> has the allow comments flag set; Otherwise false.
    /// </summary>
    public bool AllowComments
    {
      get
      {
        // Every property of this class re-queries the first o:signatureline descendant on each
        // access. Nothing is cached, so edits made directly to Xml are seen at once.
        var itemToProcess = Xml.Descendants( XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
        {
          // The attribute has no namespace, unlike the signer and instruction attributes, which
          // use the "o" namespace.
          string value = itemToProcess.GetAttribute( "allowcomments");
          if( !string.IsNullOrEmpty( value ) )
            return bool.Parse( value );
        }

        // When the element or the attribute is missing or empty, the getter reports true. This
        // matches the default of SignatureLineOptions.AllowComments.
        return true;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        // If there is no signatureline element, the setter does nothing. The value is then lost,
        // and the getter still returns its default.
        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( "allowcomments", value.ToString() );
      }
    }

    /// <summary>
    /// The <see cref="SignatureLine"/> unique Id.
    /// </summary>
    public Guid Id
    {
      get
      {
        var itemToProcess = Xml.Descendants( XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null )
        {
          string value = itemToProcess.GetAttribute( "id" );
          // The value is stored wrapped in braces. Guid.Parse accepts the braced form, so the
          // getter reads back what the setter wrote.
          if( !string.IsNullOrEmpty( value ) )
            return Guid.Parse( value );
        }

        // Guid.Empty stands for a missing element or a missing or empty id attribute.
        return Guid.Empty;
      }
      internal set
      {
        var itemToProcess = Xml.Descendants( XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null )
          itemToProcess.SetAttributeValue( "id", "{" + value.ToString() + "}" );
      }
    }

    /// <summary>
    /// The signature line instructions.
    /// </summary>
    public string Instructions
    {
      get
      {
        var itemToProcess = Xml.Descendants(XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null )
          return itemToProcess.GetAttribute( XName.Get( "signinginstructions", Document.o.NamespaceName));

        // A missing signatureline element gives an empty string. A missing attribute is left to
        // GetAttribute.
        return string.Empty;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( XName.Get( "signinginstructions", Document.o.NamespaceName), value );
      }
    }

    /// <summary>
    /// True if the <see cref="SignatureLine"/> has a signed XmlSignaturePart otherwise false.
    /// </summary>
    public bool IsSigned
    {
      get
      {
        // Signing state is not stored on this element; the owning Document works it out for this
        // line.
        return Document.IsSignatureLineSigned( this );
      }
    }

    /// <summary>
    /// True if the <see cref="SignatureLine"/> has a valid signed XmlSignaturePart otherwise false.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return Document.IsSignatureLineValid( this );
      }
    }

    /// <summary>
    /// True if the <see cref="SignatureLine"/> has the show date flag set; Otherwise false.
    /// </summary>
    public bool ShowDate
    {
      get
      {
        var itemToProcess = Xml.Descendants( XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
        {
          string value = itemToProcess.GetAttribute( "showsigndate");
          if( !string.IsNullOrEmpty( value ) )
            return bool.Parse( value );
        }

        // Same default as AllowComments: a missing or empty showsigndate attribute reads as true.
        return true;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( "showsigndate", value.ToString() );
      }
    }

    /// <summary>
    /// The signature line suggested signer.
    /// </summary>
    public string Signer
    {
      get
      {
        var itemToProcess = Xml.Descendants(XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null )
          return itemToProcess.GetAttribute( XName.Get( "suggestedsigner", Document.o.NamespaceName));

        return string.Empty;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( XName.Get( "suggestedsigner", Document.o.NamespaceName), value );
      }
    }

    /// <summary>
    /// The signature line suggested signer email.
    /// </summary>
    public string SignerEmail
    {
      get
      {
        var itemToProcess = Xml.Descendants(XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null )
          return itemToProcess.GetAttribute( XName.Get( "suggestedsigneremail", Document.o.NamespaceName));

        return string.Empty;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( XName.Get( "suggestedsigneremail", Document.o.NamespaceName), value );
      }
    }

    /// <summary>
    /// The signature line suggested signer title.
    /// </summary>
    public string SignerTitle
    {
      get
      {
        var itemToProcess = Xml.Descendants(XName.Get("signatureline", Document.o.NamespaceName)).FirstOrDefault();

        // The title is kept in the "suggestedsigner2" attribute, not an attribute named after the
        // title.
        if( itemToProcess != null )
          return itemToProcess.GetAttribute( XName.Get( "suggestedsigner2", Document.o.NamespaceName));

        return string.Empty;
      }
      set
      {
        var itemToProcess = Xml.Descendants( XName.Get( "signatureline", Document.o.NamespaceName)).FirstOrDefault();

        if( itemToProcess != null)
          itemToProcess.SetAttributeValue( XName.Get( "suggestedsigner2", Document.o.NamespaceName), value );
      }
    }

    /// <summary>
    /// String representation of the <see cref="SignatureLine"/> Id.
    /// </summary>
    internal string IdString
    {
      get
      {
        // Builds on Id, so a line without an id yields the empty Guid wrapped in braces. That
        // value will not match any real SetupID.
        return "{" + this.Id.ToString() + "}";
      }
    }

    /// <summary>
    /// Remove the <see cref="SignatureLine"/> from the document.
    /// </summary>
    public void Remove()
    {
      // Only parts with the XML-signature content type are opened. The loop stops at the first
      // part whose SetupID matches this line, so at most one signature part is deleted per call.
      foreach( PackagePart part in this.Document._package.GetParts() )
      {
        if( part.ContentType == @"application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml" )
        {
          XDocument partDoc;

          using (StreamReader sr = new StreamReader(part.GetStream()))
            partDoc = XDocument.Load(sr);

          // Only the "Object" child whose Id is "idOfficeObject" is searched for the SetupID.
          // Signature parts without that object are skipped.
          var xmlElement = partDoc.Root.Elements(XName.Get("Object", Document.d.NamespaceName)).Where( obj => obj.GetAttribute( "Id") == "idOfficeObject").FirstOrDefault();

          if( xmlElement != null )
          {
            var signatureInfo = xmlElement.Descendants( XName.Get("SetupID", Document.doffice.NamespaceName)).FirstOrDefault();

            // SetupID is compared as text with IdString, which wraps the Guid in braces. The
            // stored value must use the same brace form for the match to succeed.
            if( signatureInfo != null && signatureInfo.Value == this.IdString )
            {
              var packageUri = part.Uri;

              // Deleting the part changes the package's part collection. The break right after
              // this keeps the enumeration of GetParts from going on over the changed collection.
              this.Document._package.DeletePart( packageUri );
              // The relationship pointing at the deleted part is removed using the part's URI
              // string. Without this, the package would keep a relationship to a part that no
              // longer exists.
              HelperFunctions.DeleteSignatureRelationship( this.Document, packageUri.OriginalString );

              break;
            }
          }
        }
      }

      // The element is detached from the document whether or not a matching signature part was
      // found. An unsigned line is therefore removed the same way.
      this.Xml.Remove();
    }

    #region Internal Methods

    internal SignatureLine( Document document, XElement xml) : base(document, xml)
    {
      // The license check runs before the wrapping helper is built, so an unlicensed call fails
      // before any state is created.
      Licenser.VerifyLicense();
      // The helper works on the same XElement as this line, so wrap and position changes edit this
      // line's XML directly.
      m_wrappingObjectHelper = new SignatureLineWrappingObjectHelper(this.Xml);
    }

    #endregion //Internal Methods

    #region WrappingObjectManager

    private ILayoutWrappingObject m_wrappingObjectHelper;

    /// <summary>
    /// Determines how the <see cref="SignatureLine">Picture</see> is rendered.
    /// </summary>
    [Obsolete("PictureWrappingStyle is obsolete. Use WrapStyle instead.")]
    public PictureWrappingStyle WrappingStyle
    {
      get
      {
        // The old enum is mapped to the new one by member name. A WrapStyle value with no
        // same-named PictureWrappingStyle member falls back to that enum's default value.
        IEnumerable<PictureWrappingStyle> pictureWrapStyles = Enum.GetValues( typeof( PictureWrappingStyle ) ).Cast<PictureWrappingStyle>();
        return pictureWrapStyles.FirstOrDefault( x => x.ToString().Equals( m_wrappingObjectHelper.WrapStyle.ToString() ) );
      }
      set
      {
        IEnumerable<WrapStyle> wrapStyles = Enum.GetValues( typeof( WrapStyle ) ).Cast<WrapStyle>();
        // The reverse mapping is also by name. A value with no matching WrapStyle member becomes
        // WrapStyle's default.
        m_wrappingObjectHelper.WrapStyle = wrapStyles.FirstOrDefault( x => x.ToString().Equals( value.ToString() ) );
      }
    }

    /// <summary>
    /// Which side of <see cref="SignatureLine">SignatureLine</see> that text must be wrapped around.
    /// </summary>
    [Obsolete("WrapText is obsolete. Use WrapTextPosition instead.")]
    public PictureWrapText WrapText
    {
      get
      {
        IEnumerable<PictureWrapText> wrapTexts = Enum.GetValues( typeof( PictureWrapText ) ).Cast<PictureWrapText>();
        // Same name-based mapping between WrapText and PictureWrapText, with the same fallback to
        // the default value.
        return wrapTexts.FirstOrDefault( x => x.ToString().Equals( m_wrappingObjectHelper.WrapTextPosition.ToString() ) );
      }
      set
      {
        IEnumerable<WrapText> wrapTextPositions = Enum.GetValues( typeof( WrapText ) ).Cast<WrapText>();
        m_wrappingObjectHelper.WrapTextPosition = wrapTextPositions.FirstOrDefault( x => x.ToString().Equals( value.ToString() ) );
      }
    }

    /// <summary>
    /// Determines how the <see cref="SignatureLine">Picture</see> is rendered.
    /// </summary>
    public WrapStyle WrapStyle
    {
      get
      {
        return m_wrappingObjectHelper.WrapStyle;
      }
      set
      {
        m_wrappingObjectHelper.WrapStyle = value;
      }
    }

    /// <summary>
    /// Which side of <see cref="SignatureLine">SignatureLine</see> that text must be wrapped around.
    /// </summary>
    public WrapText WrapTextPosition
    {
      get
      {
        return m_wrappingObjectHelper.WrapTextPosition;
      }
      set
      {
        m_wrappingObjectHelper.WrapTextPosition = value;
      }
    }

    /// <summary>
    /// Specifies an absolute horizontal position, via alignment.
    /// </summary>
    /// <remarks>
    /// If HorizontalAlignment is None, HorizontalOffset and HorizontalOffsetAlignmentFrom will be used to position the 
    /// <see cref="SignatureLine">SignatureLine</see>.
    /// </remarks>
    public WrappingHorizontalAlignment HorizontalAlignment
    {
      get
      {
        return m_wrappingObjectHelper.HorizontalAlignment;
      }
      set
      {
        m_wrappingObjectHelper.HorizontalAlignment = value;
      }
    }

    /// <summary>
    /// Specifies an absolute horizontal position, via offset.
    /// </summary>
    /// <remarks>
    /// If HorizontalAlignment is not None, HorizontalOffset and HorizontalOffsetAlignementFrom are ignored.
    /// </remarks>
    public double HorizontalOffset
    {
      get
      {
        return m_wrappingObjectHelper.HorizontalOffset;
      }
      set
      {
        m_wrappingObjectHelper.HorizontalOffset = value;
      }
    }

    /// <summary>
    /// Element with which Horizontal Offset has to be aligned from, horizontally, for the <see cref="SignatureLine">PictureWrappingObjectHelper</see>.
    /// </summary>
    public WrappingHorizontalOffsetAlignmentFrom HorizontalOffsetAlignmentFrom
    {
      get
      {
        return m_wrappingObjectHelper.HorizontalOffsetAlignmentFrom;
      }
      set
      {
        m_wrappingObjectHelper.HorizontalOffsetAlignmentFrom = value;
      }
    }

    /// <summary>
    /// Specifies an absolute vertical position of the <see cref="SignatureLine">SignatureLine</see>, via alignment.
    /// </summary>
    /// <remarks>
    /// If VerticalAlignment is None, VerticalOffset and VerticalOffsetAlignementFrom will be used to position the <see cref="SignatureLine">SignatureLine</see>.
    /// </remarks>
    public WrappingVerticalAlignment VerticalAlignment
    {
      get
      {
        return m_wrappingObjectHelper.VerticalAlignment;
      }
      set
      {
        m_wrappingObjectHelper.VerticalAlignment = value;
      }
    }

    /// <summary>
    /// Specifies an absolute vertical position of the <see cref="SignatureLine">SignatureLine</see> via offset.
    /// </summary>
    /// <remarks>
    /// If VerticalAlignment is not None, VerticalOffset and VerticalOffsetAlignementFrom will be ignored.
    /// </remarks>
    public double VerticalOffset
    {
      get
      {
        return m_wrappingObjectHelper.VerticalOffset;
      }
      set
      {
        m_wrappingObjectHelper.VerticalOffset = value;
      }
    }

    /// <summary>
    /// Element a Vertical Offset to be aligned from, vertically, for the <see cref="SignatureLine">SignatureLine</see>.
    /// </summary>
    public WrappingVerticalOffsetAlignmentFrom VerticalOffsetAlignmentFrom
    {
      get
      {
        return m_wrappingObjectHelper.VerticalOffsetAlignmentFrom;
      }
      set
      {
        m_wrappingObjectHelper.VerticalOffsetAlignmentFrom = value;
      }
    }

    /// <summary>
    /// Specifies the minimum distance on the left side of the <see cref="SignatureLine">SignatureLine</see> between the picture and text.
    /// </summary>
    public double DistanceFromTextLeft
    {
      get
      {
        return m_wrappingObjectHelper.DistanceFromTextLeft;
      }
      set
      {
        m_wrappingObjectHelper.DistanceFromTextLeft = value;
      }
    }

    /// <summary>
    /// Specifies the minimum distance on the right side of the <see cref="SignatureLine"/> between the picture and text.
    /// </summary>
    public double DistanceFromTextRight
    {
      get
      {
        return m_wrappingObjectHelper.DistanceFromTextRight;
      }
      set
      {
        m_wrappingObjectHelper.DistanceFromTextRight = value;
      }
    }

    /// <summary>
    /// Specifies the minimum distance on the above side of the <see cref="SignatureLine">SignatureLine</see> between the picture and text.
    /// </summary>
    public double DistanceFromTextTop
    {
      get
      {
        return m_wrappingObjectHelper.DistanceFromTextTop;
      }
      set
      {
        m_wrappingObjectHelper.DistanceFromTextTop = value;
      }
    }

    /// <summary>
    /// Specifies the minimum distance on the bottom side of the <see cref="SignatureLine">SignatureLine</see> between the picture and the text. 
    /// </summary>
    public double DistanceFromTextBottom
    {
      get
      {
        return m_wrappingObjectHelper.DistanceFromTextBottom;
      }
      set
      {
        m_wrappingObjectHelper.DistanceFromTextBottom = value;
      }
    }

    /// <summary>
    /// Describes a polygonal region around which text is wrapped.
    /// </summary>
    /// <remarks>
    /// At least four points must be given. The first and last point must be the same.
    /// </remarks> 
    public List<Point> WrapPolygon
    {
      get
      {
        return m_wrappingObjectHelper.WrapPolygon;
      }
      set
      {
        // The list is stored as given. The four-point, closed-shape rule in the remarks is not
        // checked here.
        m_wrappingObjectHelper.WrapPolygon = value;
      }
    }

    #endregion //WrappingObjectManager
  }
}
