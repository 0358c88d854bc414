/*
 * Report style for visual grid elements that adds three background-image properties: the image,
 * its alignment and its image style. Each value lives in the inherited Properties bag under its
 * own static key, so an unset property has no entry and its getter returns a default. Every setter
 * follows the same steps: a sentinel value resets the property, an unchanged value returns early,
 * and any other value is stored and raises that property's Changed event. Reset removes the entry
 * and raises the event only when something was stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
  public class VisualGridElementReportStyle : GridElementReportStyle
  {
    public VisualGridElementReportStyle()
      : base()
    {
    }

    protected VisualGridElementReportStyle( VisualGridElementReportStyle visualGridElementReportStyle )
      : base( visualGridElementReportStyle )
    {
    }

    /// <summary>
    /// Uses the protected copy constructor so a clone keeps this derived type.
    /// </summary>
    public override object Clone()
    {
      return new VisualGridElementReportStyle( this );
    }

    [Description( "The background image of the report element when the report is printed." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [XmlIgnore()]
    [EndUserDisplayName( "Background Image" )]
    public Image BackgroundImage
    {
      get
      {
        // An absent entry means no image; null is never stored, since setting null removes the
        // entry.
        if( this.Properties.Contains( BackgroundImagePropertyKey ) )
        {
          return ( Image )this.Properties[ BackgroundImagePropertyKey ];
        }

        return null;
      }
      set
      {
        // Null works as the reset request, so setting null raises BackgroundImageChanged only when
        // an image was stored.
        if( value == null )
        {
          this.ResetBackgroundImage();
          return;
        }

        // If the current value is same as the set value, exit now.
        if( this.Properties.Contains( BackgroundImagePropertyKey )
          && ( ( Image )this.Properties[ BackgroundImagePropertyKey ] == value ) )
          return;

        // The comparison above is by reference, since Image does not overload ==; a different
        // Image object with the same picture is stored and raises the event.
        this.Properties[ BackgroundImagePropertyKey ] = value;

        // Raise the onChanged event.
        this.OnBackgroundImageChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBackgroundImageDefined
    {
      get
      {
        // True only while a value is stored.
        return this.Properties.Contains( BackgroundImagePropertyKey );
      }
    }

    public void ResetBackgroundImage()
    {
      // Removing and raising the event are skipped when nothing is stored, so repeated resets stay
      // silent.
      if( this.Properties.Contains( BackgroundImagePropertyKey ) )
      {
        this.Properties.Remove( BackgroundImagePropertyKey );
        this.OnBackgroundImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Also consulted by ShouldSerializeXmlBackgroundImage below.
    /// </summary>
    private bool ShouldSerializeBackgroundImage()
    {
      return this.IsBackgroundImageDefined;
    }

    /// <summary>
    /// A fresh object, so this key cannot collide with any other entry in Properties.
    /// </summary>
    private static readonly object BackgroundImagePropertyKey = new object();

    [Description( "Raised when the value of the BackgroundImage property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageChanged;
    /// <summary>
    /// Raised after the new value is stored or removed, so handlers read the updated property.
    /// </summary>
    protected virtual void OnBackgroundImageChanged( EventArgs e )
    {
      if( this.BackgroundImageChanged != null )
      {
        this.BackgroundImageChanged( this, e );
      }
    }

    /// <summary>
    /// BackgroundImage is marked XmlIgnore, so XML carries the image through this wrapper instead.
    /// </summary>
    [XmlElement( "BackgroundImage", IsNullable = true )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlImage XmlBackgroundImage
    {
      get
      {
        if( this.BackgroundImage != null )
        {
          // A new XmlImage is built on each read.
          return new XmlImage( this.BackgroundImage );
        }

        return null;
      }
      set
      {
        // Null clears the image through the BackgroundImage setter, which raises the change event
        // when an image was stored.
        this.BackgroundImage = ( value == null ) ? null : value.ToImage();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlBackgroundImage()
    {
      // The image is written to XML only when one is stored.
      return this.ShouldSerializeBackgroundImage();
    }

    [Description( "The alignment of the report element's background image when the report is printed." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [EndUserDisplayName( "Background Image Alignment" )]
    public ContentAlignment BackgroundImageAlignment
    {
      get
      {
        if( this.Properties.Contains( BackgroundImageAlignmentPropertyKey ) )
        {
          return ( ContentAlignment )this.Properties[ BackgroundImageAlignmentPropertyKey ];
        }

        // TopLeft is reported when nothing is stored, and nothing is serialized in that case.
        return ContentAlignment.TopLeft;
      }
      set
      {
        // (ContentAlignment)(-1) is not a member of the enum; the setter uses it as the reset
        // request instead of storing it.
        if( value == (ContentAlignment)(-1) )
        {
          this.ResetBackgroundImageAlignment();
          return;
        }

        // If the current value is same as the set value, exit now.
        if( this.Properties.Contains( BackgroundImageAlignmentPropertyKey )
          && ( ( ContentAlignment )this.Properties[ BackgroundImageAlignmentPropertyKey ] == value ) )
          return;

        // Storing TopLeft explicitly still creates an entry, so IsBackgroundImageAlignmentDefined
        // turns true even though the getter's result is unchanged.
        this.Properties[ BackgroundImageAlignmentPropertyKey ] = value;

        // Raise the onChanged event.
        this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBackgroundImageAlignmentDefined
    {
      get
      {
        return this.Properties.Contains( BackgroundImageAlignmentPropertyKey );
      }
    }

    public void ResetBackgroundImageAlignment()
    {
      if( this.Properties.Contains( BackgroundImageAlignmentPropertyKey ) )
      {
        this.Properties.Remove( BackgroundImageAlignmentPropertyKey );
        this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBackgroundImageAlignment()
    {
      return this.IsBackgroundImageAlignmentDefined;
    }

    private static readonly object BackgroundImageAlignmentPropertyKey = new object();

    [Description( "Raised when the value of the BackgroundImageAlignment property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageAlignmentChanged;
    protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
    {
      if( this.BackgroundImageAlignmentChanged != null )
      {
        this.BackgroundImageAlignmentChanged( this, e );
      }
    }

    [Description( "The style of the report element's background image." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [EndUserDisplayName( "Background Image Style" )]
    public ImageStyle BackgroundImageStyle
    {
      get
      {
        if( this.Properties.Contains( BackgroundImageStylePropertyKey ) )
        {
          return ( ImageStyle )this.Properties[ BackgroundImageStylePropertyKey ];
        }

        // Align is reported when no style is stored.
        return ImageStyle.Align;
      }
      set
      {
        // The same -1 cast serves as the reset request for ImageStyle.
        if( value == (ImageStyle)(-1) )
        {
          this.ResetBackgroundImageStyle();
          return;
        }

        // If the current value is same as the set value, exit now.
        if( this.Properties.Contains( BackgroundImageStylePropertyKey )
          && ( ( ImageStyle )this.Properties[ BackgroundImageStylePropertyKey ] == value ) )
          return;

        // As with alignment, storing Align explicitly marks the property as defined and
        // serializable.
        this.Properties[ BackgroundImageStylePropertyKey ] = value;

        // Raise the onChanged event.
        this.OnBackgroundImageStyleChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBackgroundImageStyleDefined
    {
      get
      {
        return this.Properties.Contains( BackgroundImageStylePropertyKey );
      }
    }

    public void ResetBackgroundImageStyle()
    {
      if( this.Properties.Contains( BackgroundImageStylePropertyKey ) )
      {
        this.Properties.Remove( BackgroundImageStylePropertyKey );
        // Raised only when an entry was actually removed.
        this.OnBackgroundImageStyleChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBackgroundImageStyle()
    {
      return this.IsBackgroundImageStyleDefined;
    }

    private static readonly object BackgroundImageStylePropertyKey = new object();

    [Description( "Raised when the value of the BackgroundImageStyle property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageStyleChanged;
    /// <summary>
    /// Handlers run synchronously on the thread that changed the property.
    /// </summary>
    protected virtual void OnBackgroundImageStyleChanged( EventArgs e )
    {
      if( this.BackgroundImageStyleChanged != null )
      {
        this.BackgroundImageStyleChanged( this, e );
      }
    }

  }
}
