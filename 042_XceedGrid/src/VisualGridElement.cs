/*
 * Abstract base for grid elements that are drawn on screen. Its appearance settings (drop
 * permission, background image with its alignment and style, gradient map, hot style) live in the
 * base class's keyed property store and fall back to overridable Default* properties while no
 * value is stored. Each setter stores the value, usually invalidates the element's bounds on the
 * owning grid, and raises a change event through the keyed handler store. The grid drives input
 * and paint through the protected internal On* and Paint* methods, and coordinate conversions
 * offset points by the client position that the grid's paint manager reports. Static helpers build
 * StringFormat objects from alignment and wrap settings and turn cell values into display text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Security.Permissions;
using Xceed.Utils.Drawing;
using Xceed.UI;
using Xceed.Grid.Reporting;
using Xceed.Utils;

namespace Xceed.Grid
{
    /// <summary>
    /// DefaultEvent makes the Windows Forms designer generate a Click handler when the element is
    /// double-clicked in design view.
    /// </summary>
    [DefaultEvent( "Click" )]
    public abstract class VisualGridElement : GridElement
    {
        /// <summary>
        /// Reverses GetStringFormat: it reads a StringFormat back into the grid's alignment, wrap,
        /// clip and trimming values. Word wrap is on unless NoWrap is set, and clipping is on when
        /// LineLimit is set. For example, Alignment Far with LineAlignment Center and no flags
        /// gives Right, Center, wordWrap true and clipPartialLine false.
        /// </summary>
        private static void ExtractStringFormat(StringFormat stringFormat, out HorizontalAlignment horizontalAlignment,
            out VerticalAlignment verticalAlignment, out bool wordWrap, out bool clipPartialLine, out StringTrimming trimming)
        {
            // get hold of StringFormatFlags
            StringFormatFlags sff = stringFormat.FormatFlags;

            // get word wrap/clip but
            wordWrap = ( ( sff & StringFormatFlags.NoWrap ) == 0 );
            // LineLimit makes GDI+ lay out only whole lines in the layout rectangle, so a last
            // line that would be only partly visible is dropped. That is the meaning of
            // clipPartialLine throughout this class.
            clipPartialLine = ( ( sff & StringFormatFlags.LineLimit ) != 0 );

            // get trimming
            trimming = stringFormat.Trimming;

            // initialize
            horizontalAlignment = HorizontalAlignment.Left;
            // These are assigned up front because the compiler requires every out parameter to be
            // definitely assigned, and neither switch below has a default branch.
            verticalAlignment = VerticalAlignment.Top;

            // get horizontal alignment
            switch( stringFormat.Alignment )
            {
                case StringAlignment.Near:
                    horizontalAlignment = HorizontalAlignment.Left;
                    break;

                case StringAlignment.Center:
                    horizontalAlignment = HorizontalAlignment.Center;
                    break;

                case StringAlignment.Far:
                    horizontalAlignment = HorizontalAlignment.Right;
                    break;
            }

            // get vertical alignment
            switch( stringFormat.LineAlignment )
            {
                case StringAlignment.Near:
                    verticalAlignment = VerticalAlignment.Top;
                    break;

                case StringAlignment.Center:
                    verticalAlignment = VerticalAlignment.Center;
                    break;

                case StringAlignment.Far:
                    verticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        /// <summary>
        /// Maps the nine ContentAlignment values onto the StringFormat pair: Alignment is
        /// horizontal (Near, Center, Far) and LineAlignment is vertical. It then adds the wrap and
        /// clip flags. For example, MiddleRight with wordWrap false and clipPartialLine true yields
        /// Alignment Far, LineAlignment Center and flags NoWrap or LineLimit. A new StringFormat is
        /// returned on every call, and the caller owns and must dispose it.
        /// </summary>
        internal static StringFormat GetStringFormat( ContentAlignment alignment, bool wordWrap, bool clipPartialLine, StringTrimming trimming )
        {
            // get horizontal and vertical alignment
            StringAlignment horizontalAlignment = StringAlignment.Near, verticalAlignment = StringAlignment.Near;

            // A value outside the nine listed cases, such as a combination of bits, matches
            // nothing and leaves both alignments at Near, which draws at the top left.
            switch( alignment )
            {
                case ContentAlignment.BottomCenter:
                    horizontalAlignment = StringAlignment.Center;
                    verticalAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomLeft:
                    horizontalAlignment = StringAlignment.Near;
                    verticalAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomRight:
                    horizontalAlignment = StringAlignment.Far;
                    verticalAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleCenter:
                    horizontalAlignment = StringAlignment.Center;
                    verticalAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleLeft:
                    horizontalAlignment = StringAlignment.Near;
                    verticalAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleRight:
                    horizontalAlignment = StringAlignment.Far;
                    verticalAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.TopCenter:
                    horizontalAlignment = StringAlignment.Center;
                    verticalAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.TopLeft:
                    horizontalAlignment = StringAlignment.Near;
                    verticalAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.TopRight:
                    horizontalAlignment = StringAlignment.Far;
                    verticalAlignment = StringAlignment.Near;
                    break;
            }

            // create the string format
            StringFormat stringFormat = null;

            // If any step throws after the StringFormat exists, the catch disposes it so its
            // native GDI+ object is released, then rethrows. On success, ownership passes to the
            // caller.
            try
            {
                // Zero flags means the GDI+ defaults: text wraps and partial last lines are drawn.
                StringFormatFlags stringFormatFlags = 0;

                // A false wordWrap keeps the text on a single line by setting NoWrap.
                if( !wordWrap )
                    stringFormatFlags |= StringFormatFlags.NoWrap;

                if( clipPartialLine )
                    stringFormatFlags |= StringFormatFlags.LineLimit;

                stringFormat = new StringFormat( stringFormatFlags );

                stringFormat.LineAlignment = verticalAlignment;
                stringFormat.Alignment = horizontalAlignment;
                stringFormat.Trimming = trimming;

                return stringFormat;
            }
            catch
            {
                if( stringFormat != null )
                    stringFormat.Dispose();

                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Turns a cell value into display text. A null value, DBNull, or a value equal to
        /// formatInfo.NullValue all yield formatInfo.NullText. Otherwise a non-empty specifier is
        /// spliced into a composite format "{0:spec}", using the given provider or else the current
        /// culture. For example, 3.5 with specifier "N2" and no provider becomes
        /// string.Format(CurrentCulture, "{0:N2}", 3.5). formatSpecifier is read through Length, so
        /// it is expected to be non-null, with empty meaning no specifier.
        /// </summary>
        internal static string FormatValue( object value, CellTextFormatInfo formatInfo )
        {
            string valueAsString;
            // The null test comes first so that value.Equals is never called on a null reference.
            // The DBNull test covers database nulls even when NullValue is set to something else.
            if( ( value == null )
                || ( value == DBNull.Value )
                || ( value.Equals( formatInfo.NullValue ) ) )
            {
                valueAsString = formatInfo.NullText;
            }
            else
            {
                IFormatProvider formatProvider = formatInfo.FormatProvider;
                string formatSpecifier = formatInfo.FormatSpecifier;

                // With a provider but no specifier, the value still goes through string.Format
                // with "{0}" rather than ToString, so a provider that supplies an ICustomFormatter
                // still gets to format it.
                if( formatProvider != null )
                {
                    if( formatSpecifier.Length > 0 )
                        valueAsString = string.Format( formatProvider, "{0:" + formatSpecifier + "}", value );
                    else
                        valueAsString = string.Format( formatProvider, "{0}", value );
                }
                else if( formatSpecifier.Length > 0 )
                {
                    valueAsString = string.Format( System.Globalization.CultureInfo.CurrentCulture,
                        "{0:" + formatSpecifier + "}", value );
                }
                else
                {
                    // With neither a provider nor a specifier, the value's own ToString decides
                    // the text.
                    valueAsString = value.ToString();
                }
            }

            return valueAsString;
        }

        /// <summary>
        /// The constructors are protected because the class is abstract; only derived element types
        /// create instances.
        /// </summary>
        protected VisualGridElement()
        {
        }


        /// <summary>
        /// The template goes to the base constructor. The GradientMap and HotVisualStyle getters
        /// later consult it through Template and IsTemplatePropertyDefined to seed their own
        /// values.
        /// </summary>
        protected VisualGridElement( VisualGridElement template )
          : base( template )
        {
        }


        /// <summary>
        /// Same storage pattern as the other appearance properties. The getter returns the stored
        /// value or DefaultAllowDrop. The setter returns early only when an identical value is
        /// already stored explicitly; otherwise it stores the value and raises AllowDropChanged.
        /// Explicitly assigning the default value still counts as defined, so the value is then
        /// serialized.
        /// </summary>
        [Description( "Indicates whether the grid element can accept data that the user drags onto it." )]
        [Category( "Behavior" )]
        public bool AllowDrop
        {
            get
            {
                // A missing key comes back as the shared PropertyNotSetObject sentinel rather than
                // null, so the reference comparison below separates "unset" from any stored value.
                object allowDropValue = this.GetPropertyValue( VisualGridElement.AllowDropPropertyKey );

                if( allowDropValue != GridElementBase.PropertyNotSetObject )
                    return (bool)allowDropValue;

                return this.DefaultAllowDrop;
            }

            set
            {
                //do not verify if value is the same as default value
                if( this.IsPropertyDefined( VisualGridElement.AllowDropPropertyKey ) && value.Equals( this.GetPropertyValue( VisualGridElement.AllowDropPropertyKey ) ) )
                    return;

                // Only the change event follows. There is no Invalidate call, unlike the image
                // properties, because the paint code in this class never reads AllowDrop.
                this.SetPropertyValue( VisualGridElement.AllowDropPropertyKey, value );
                this.OnAllowDropChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// Fallback used while nothing is stored. Derived element types override it to change the
        /// default without storing a value.
        /// </summary>
        protected virtual bool DefaultAllowDrop
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// The event fires only when a stored value was actually removed, so resetting an unset
        /// property is silent.
        /// </summary>
        public void ResetAllowDrop()
        {
            if( this.IsPropertyDefined( VisualGridElement.AllowDropPropertyKey ) )
            {
                this.RemovePropertyValue( VisualGridElement.AllowDropPropertyKey );
                this.OnAllowDropChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// The Windows Forms designer finds ShouldSerialize methods by name through reflection, so
        /// it uses this one even though it is private. The value is persisted only while one is
        /// stored.
        /// </summary>
        private bool ShouldSerializeAllowDrop()
        {
            return this.IsPropertyDefined( VisualGridElement.AllowDropPropertyKey );
        }


        /// <summary>
        /// Handlers are kept in the base class's keyed handler store under
        /// AllowDropChangedEventKey. OnAllowDropChanged raises them through RaiseEvent using the
        /// same key.
        /// </summary>
        [Description( "Raised when the value of the AllowDrop property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler AllowDropChanged
        {
            add
            {
                this.AddHandler( VisualGridElement.AllowDropChangedEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.AllowDropChangedEventKey, value );
            }
        }


        /// <summary>
        /// Overrides should call this base method, or subscribers to AllowDropChanged are not
        /// notified.
        /// </summary>
        protected virtual void OnAllowDropChanged( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.AllowDropChangedEventKey, e );
        }


        /// <summary>
        /// AmbientValue(null) tells the designer that null means "not set here". The getter returns
        /// the stored image or DefaultBackgroundImage.
        /// </summary>
        [Description( "The background image of the grid element." )]
        [Category( "Appearance" )]
        [AmbientValue( null )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public Image BackgroundImage
        {
            get
            {
                object backgroundImageValue = this.GetPropertyValue( VisualGridElement.BackgroundImagePropertyKey );

                if( backgroundImageValue != GridElementBase.PropertyNotSetObject )
                    return (Image)backgroundImageValue;

                return this.DefaultBackgroundImage;
            }

            // Change detection compares references. Assigning a different Image object, even one
            // with identical pixels, is stored, repainted and announced.
            set
            {
                // null is not allowed: the BackgroundImage will be reset
                if( value == null )
                {
                    // Null is turned into a reset, so the store never holds a null image and the
                    // getter falls back to DefaultBackgroundImage.
                    this.ResetBackgroundImage();
                    return;
                }

                // check if value actually changes
                if( this.IsPropertyDefined( VisualGridElement.BackgroundImagePropertyKey ) && this.GetPropertyValue( VisualGridElement.BackgroundImagePropertyKey ) == value )
                    return;

                // set new value, invalidate, notify
                this.SetPropertyValue( VisualGridElement.BackgroundImagePropertyKey, value );
                // The repaint is requested before the event, so handlers run with the new image
                // already stored and the invalidation already queued.
                this.Invalidate();
                this.OnBackgroundImageChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// A null default means no image, and PaintVisualStyle skips the image step when the image
        /// is null.
        /// </summary>
        protected virtual Image DefaultBackgroundImage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the stored image, repaints and notifies, but only if an image was stored;
        /// otherwise nothing happens.
        /// </summary>
        public void ResetBackgroundImage()
        {
            if( this.IsPropertyDefined( VisualGridElement.BackgroundImagePropertyKey ) )
            {
                this.RemovePropertyValue( VisualGridElement.BackgroundImagePropertyKey );
                this.Invalidate();
                this.OnBackgroundImageChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// Serialize the image only when one is explicitly stored on this element.
        /// </summary>
        private bool ShouldSerializeBackgroundImage()
        {
            return this.IsPropertyDefined( VisualGridElement.BackgroundImagePropertyKey );
        }


        /// <summary>
        /// Raised by OnBackgroundImageChanged after every set or reset that changes the stored
        /// state.
        /// </summary>
        [Description( "Raised when the value of the BackgroundImage property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler BackgroundImageChanged
        {
            add
            {
                this.AddHandler( VisualGridElement.BackgroundImageChangedEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.BackgroundImageChangedEventKey, value );
            }
        }


        /// <summary>
        /// Overrides should call the base method so that BackgroundImageChanged subscribers still
        /// run.
        /// </summary>
        protected virtual void OnBackgroundImageChanged( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.BackgroundImageChangedEventKey, e );
        }


        /// <summary>
        /// Casting -1 to ContentAlignment gives a value that is not one of its named members. It
        /// acts as the "no value" marker, both for the designer's AmbientValue and for the setter,
        /// which treats it as a reset.
        /// </summary>
        [Description( "The alignment of the grid element's background image." )]
        [Category( "Appearance" )]
        [AmbientValue( (ContentAlignment)( -1 ) )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public ContentAlignment BackgroundImageAlignment
        {
            get
            {
                object backgroundImageAlignmentValue = this.GetPropertyValue( VisualGridElement.BackgroundImageAlignmentPropertyKey );

                if( backgroundImageAlignmentValue != GridElementBase.PropertyNotSetObject )
                    return (ContentAlignment)backgroundImageAlignmentValue;

                return this.DefaultBackgroundImageAlignment;
            }

            set
            {
                //null is not allowed, reseting BackgroundImageAlignment
                if( value == (ContentAlignment)( -1 ) )
                {
                    // Receiving the -1 marker resets to the default instead of storing it, so the
                    // getter never returns the marker from the store.
                    this.ResetBackgroundImageAlignment();
                    return;
                }

                //do not verify if the value has changed
                if( this.IsPropertyDefined( VisualGridElement.BackgroundImageAlignmentPropertyKey ) && value.Equals( this.GetPropertyValue( VisualGridElement.BackgroundImageAlignmentPropertyKey ) ) )
                    return;

                //setting new value, invalidate and notify
                this.SetPropertyValue( VisualGridElement.BackgroundImageAlignmentPropertyKey, value );
                // The element is repainted because PaintVisualStyle passes this alignment to the
                // image drawing call.
                this.Invalidate();
                this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// MiddleCenter centers the background image in the display rectangle while nothing is
        /// stored.
        /// </summary>
        protected virtual ContentAlignment DefaultBackgroundImageAlignment
        {
            get
            {
                return ContentAlignment.MiddleCenter;
            }
        }


        /// <summary>
        /// As with the other resets, the repaint and the event happen only when a value was stored.
        /// </summary>
        public void ResetBackgroundImageAlignment()
        {
            if( this.IsPropertyDefined( VisualGridElement.BackgroundImageAlignmentPropertyKey ) )
            {
                this.RemovePropertyValue( VisualGridElement.BackgroundImageAlignmentPropertyKey );
                this.Invalidate();
                this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
            }
        }


        private bool ShouldSerializeBackgroundImageAlignment()
        {
            return this.IsPropertyDefined( VisualGridElement.BackgroundImageAlignmentPropertyKey );
        }


        [Description( "Raised when the value of the BackgroundImageAlignment property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler BackgroundImageAlignmentChanged
        {
            add
            {
                this.AddHandler( VisualGridElement.BackgroundImageAlignmentChangedEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.BackgroundImageAlignmentChangedEventKey, value );
            }
        }


        protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.BackgroundImageAlignmentChangedEventKey, e );
        }


        /// <summary>
        /// Same pattern as BackgroundImageAlignment, with (ImageStyle)(-1) as both the designer's
        /// ambient marker and the setter's reset request.
        /// </summary>
        [Description( "The style of the grid element's background image." )]
        [Category( "Appearance" )]
        [AmbientValue( (ImageStyle)( -1 ) )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public ImageStyle BackgroundImageStyle
        {
            get
            {
                object backgroundImageStyleValue = this.GetPropertyValue( VisualGridElement.BackgroundImageStylePropertyKey );

                if( backgroundImageStyleValue != GridElementBase.PropertyNotSetObject )
                    return (ImageStyle)backgroundImageStyleValue;

                return this.DefaultBackgroundImageStyle;
            }

            set
            {
                // The -1 marker is never stored; it routes to ResetBackgroundImageStyle.
                if( value == (ImageStyle)( -1 ) )
                {
                    this.ResetBackgroundImageStyle();
                    return;
                }

                //do not verify if the value has changed
                if( this.IsPropertyDefined( VisualGridElement.BackgroundImageStylePropertyKey ) && value.Equals( this.GetPropertyValue( VisualGridElement.BackgroundImageStylePropertyKey ) ) )
                    return;

                // The new style is stored, the element's area is repainted, and
                // BackgroundImageStyleChanged is raised, in that order.
                this.SetPropertyValue( VisualGridElement.BackgroundImageStylePropertyKey, value );
                this.Invalidate();
                this.OnBackgroundImageStyleChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// PaintVisualStyle casts this enum to the drawing library's ImageStyle by numeric value,
        /// so both enums must keep matching member values for the default Align, and every other
        /// member, to draw as intended.
        /// </summary>
        protected virtual ImageStyle DefaultBackgroundImageStyle
        {
            get
            {
                return ImageStyle.Align;
            }
        }


        /// <summary>
        /// Removes the stored style and repaints only if one was stored.
        /// </summary>
        public void ResetBackgroundImageStyle()
        {
            if( this.IsPropertyDefined( VisualGridElement.BackgroundImageStylePropertyKey ) )
            {
                this.RemovePropertyValue( VisualGridElement.BackgroundImageStylePropertyKey );
                this.Invalidate();
                this.OnBackgroundImageStyleChanged( EventArgs.Empty );
            }
        }

        private bool ShouldSerializeBackgroundImageStyle()
        {
            return this.IsPropertyDefined( VisualGridElement.BackgroundImageStylePropertyKey );
        }


        [Description( "Raised when the value of the BackgroundImageStyle property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler BackgroundImageStyleChanged
        {
            add
            {
                this.AddHandler( VisualGridElement.BackgroundImageStyleChangedEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.BackgroundImageStyleChangedEventKey, value );
            }
        }


        protected virtual void OnBackgroundImageStyleChanged( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.BackgroundImageStyleChangedEventKey, e );
        }


        /// <summary>
        /// XmlIgnore keeps XmlSerializer away from this property; XML goes through XmlGradientMap
        /// instead. Every get and set runs a license check. A get with no stored map builds one
        /// from the template or from DefaultGradientMap and stores it. Reading therefore makes the
        /// property defined, and callers can change the returned map in place and keep their
        /// changes.
        /// </summary>
        [XmlIgnore]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "Represents the GradientMap of the visual grid element." )]
        [Category( "Appearance" )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public GradientMap GradientMap
        {
            get
            {
                // Verify Licensing
                GridControl control = this.GridControl;
                // The check goes through the owning grid when the element is attached, and through
                // the static Licenser otherwise.
                if( control != null )
                {
                    control.VerifyLicense( FeatureID.GradientMap );
                }
                else
                {
                    Licenser.VerifyLicense( FeatureID.GradientMap );
                }

                // Unlike GetPropertyValue, an absent entry here is signalled by null, which is
                // what the test below relies on.
                object gradientMapValue = this.GetEntryValue( VisualGridElement.GradientMapPropertyKey );

                if( gradientMapValue != null )
                    return (GradientMap)gradientMapValue;

                // When the template defines a map, its value passes through Clone() before being
                // stored on this element. Otherwise a fresh default map is used.
                if( this.IsTemplatePropertyDefined( VisualGridElement.GradientMapPropertyKey ) )
                {
                    gradientMapValue = ( (VisualGridElement)this.Template ).GetGradientMapCore().Clone() as GradientMap;
                }
                else
                {
                    gradientMapValue = this.DefaultGradientMap;
                }

                // Storing the fallback means later reads return this same instance. No change
                // event is raised for this lazy fill.
                this.SetPropertyValue( VisualGridElement.GradientMapPropertyKey, gradientMapValue );

                return (GradientMap)gradientMapValue;
            }

            // The setter runs the same license check as the getter before SetGradientMapCore
            // applies the rules for null, unchanged and default values.
            set
            {
                // Verify Licensing
                GridControl control = this.GridControl;
                if( control != null )
                {
                    control.VerifyLicense( FeatureID.GradientMap );
                }
                else
                {
                    Licenser.VerifyLicense( FeatureID.GradientMap );
                }

                this.SetGradientMapCore( value );
            }
        }

        /// <summary>
        /// Plain read without a license check and without storing anything; it is used for
        /// painting, AmbientBackColor and building display styles. While nothing is stored, each
        /// call returns a new map from DefaultGradientMap.
        /// </summary>
        internal GradientMap GetGradientMapCore()
        {
            object gradientMapValue = this.GetPropertyValue( VisualGridElement.GradientMapPropertyKey );

            if( gradientMapValue != GridElementBase.PropertyNotSetObject )
                return (GradientMap)gradientMapValue;

            return this.DefaultGradientMap;
        }

        /// <summary>
        /// Shared setter logic. Null throws, naming "value" to match the public setter. Storing the
        /// same instance again does nothing. A map equal to the default, with no template value
        /// defined, becomes a reset rather than a stored copy. Any other map is stored and
        /// GradientMapChanged is raised, without invalidating the element.
        /// </summary>
        internal void SetGradientMapCore( GradientMap gradientMap )
        {
            // null is not allowed for GradientMap
            if( gradientMap == null )
                throw new ArgumentNullException( "value", "GradientMap cannot be null." );

            //check if value actually changed
            if( this.IsPropertyDefined( VisualGridElement.GradientMapPropertyKey ) && (GradientMap)this.GetPropertyValue( VisualGridElement.GradientMapPropertyKey ) == gradientMap )
                return;

            //no template and equal with the DefaultGradientMap
            if( !this.IsTemplatePropertyDefined( VisualGridElement.GradientMapPropertyKey ) && gradientMap.Equals( this.DefaultGradientMap ) )
            {
                // ResetGradientMap removes the value only when ShouldSerializeGradientMap is true,
                // that is when a stored map differs from the default. The early return skips the
                // store and the event.
                this.ResetGradientMap();
                return;
            }

            // The incoming map is stored by reference, so later changes made through it show on
            // this element.
            this.SetPropertyValue( VisualGridElement.GradientMapPropertyKey, gradientMap );
            this.OnGradientMapChanged( EventArgs.Empty );
        }


        /// <summary>
        /// A new GradientMap on every call. Comparisons with the default therefore use Equals,
        /// never reference identity.
        /// </summary>
        protected virtual GradientMap DefaultGradientMap
        {
            get
            {
                return new GradientMap();
            }
        }


        /// <summary>
        /// Removes and announces only a stored map that differs from the default. A stored map
        /// equal to the default is left in place.
        /// </summary>
        public void ResetGradientMap()
        {
            if( this.ShouldSerializeGradientMap() )
            {
                this.RemovePropertyValue( VisualGridElement.GradientMapPropertyKey );
                this.OnGradientMapChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// Public but hidden from editors and browsers. It is true only when a map is stored and is
        /// not Equals to a fresh default, so a lazily stored default map is not persisted.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeGradientMap()
        {
            if( this.IsPropertyDefined( VisualGridElement.GradientMapPropertyKey )
                && !this.GetPropertyValue( VisualGridElement.GradientMapPropertyKey ).Equals( this.DefaultGradientMap ) )
                return true;

            return false;
        }


        /// <summary>
        /// A field-like event, unlike the other change events, which use the keyed handler store;
        /// its handlers live in the compiler-generated delegate field.
        /// </summary>
        [Description( "Raised when the value of the GradientMap property is changed" )]
        [Category( "Property Changed" )]
        public event EventHandler GradientMapChanged;


        /// <summary>
        /// With no subscribers the field is null and nothing is raised.
        /// </summary>
        protected virtual void OnGradientMapChanged( EventArgs e )
        {
            if( this.GradientMapChanged != null )
                this.GradientMapChanged( this, e );
        }


        /// <summary>
        /// XmlSerializer-facing form of the gradient map, written under the element name
        /// "GradientMap". The getter wraps the public GradientMap, so it also runs the license
        /// check and the lazy fill. The setter converts back and assigns through the public setter,
        /// so a map equal to the default ends up as a reset.
        /// </summary>
        [XmlElement( "GradientMap" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public XmlGradientMap XmlGradientMap
        {
            get
            {
                return new XmlGradientMap( this.GradientMap );
            }
            set
            {
                this.GradientMap = value.ToGradientMap();
            }
        }


        /// <summary>
        /// XmlSerializer's ShouldSerialize convention; it makes XML output follow the same rule as
        /// designer serialization.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeXmlGradientMap()
        {
            return ShouldSerializeGradientMap();
        }


        /// <summary>
        /// Rectangle.Empty while the element is not in a grid; otherwise the grid's paint manager
        /// computes the bounds. ClientRectangle and DisplayRectangle below follow the same shape.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Rectangle Bounds
        {
            get
            {
                GridControl grid = this.GridControl;
                if( grid == null )
                    return Rectangle.Empty;

                return grid.PaintManager.GetVisualElementBounds( this );
            }
        }


        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Rectangle ClientRectangle
        {
            get
            {
                GridControl grid = this.GridControl;
                if( grid == null )
                    return Rectangle.Empty;

                return grid.PaintManager.GetVisualElementClientRectangle( this );
            }
        }


        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Rectangle DisplayRectangle
        {
            get
            {
                GridControl grid = this.GridControl;
                if( grid == null )
                    return Rectangle.Empty;

                return grid.PaintManager.GetVisualElementDisplayRectangle( this );
            }
        }


        /// <summary>
        /// The new keyword hides the base property with the derived type. The cast relies on
        /// base.ReportStyle holding an object created by CreateReportStyle, which this class
        /// overrides to return a VisualGridElementReportStyle. A subclass returning another type
        /// there would make this cast throw.
        /// </summary>
        [Description( "The report style of the grid element." )]
        [Category( "Appearance" )]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public new Xceed.Grid.Reporting.VisualGridElementReportStyle ReportStyle
        {
            get
            {
                return (VisualGridElementReportStyle)base.ReportStyle;
            }
        }


        /// <summary>
        /// Factory that decides the concrete report style type that ReportStyle casts to.
        /// </summary>
        internal override GridElementReportStyle CreateReportStyle()
        {
            return new VisualGridElementReportStyle();
        }


        /// <summary>
        /// Same lazy-fill pattern as GradientMap, without licensing. A read with nothing stored
        /// seeds the style from the template, or from DefaultHotVisualStyle, and stores it. The
        /// setter rejects null and resets when given a value equal to the default with no template
        /// value. Otherwise it stores the value, repaints and raises HotVisualStyleChanged.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "Represents the style of a VisualGridElement in a hot state." )]
        [Category( "Appearance" )]
        [ApplyToDesigner( false )]
        public StatelessVisualGridElementStyle HotVisualStyle
        {
            get
            {
                // A null result means no entry is stored, so the fallback below runs.
                object hotVisualStyleValue = this.GetEntryValue( VisualGridElement.HotVisualStylePropertyKey );

                if( hotVisualStyleValue != null )
                    return (StatelessVisualGridElementStyle)hotVisualStyleValue;


                if( this.IsTemplatePropertyDefined( VisualGridElement.HotVisualStylePropertyKey ) )
                {
                    // Passing through Clone() gives this element the object returned by the
                    // template's Clone rather than the template's own stored style.
                    hotVisualStyleValue = ( (VisualGridElement)this.Template ).GetHotVisualStyleCore().Clone() as StatelessVisualGridElementStyle;
                }
                else
                {
                    hotVisualStyleValue = this.DefaultHotVisualStyle;
                }

                // Storing the fallback lets callers change the returned style in place. The lazy
                // fill itself raises no event and causes no repaint.
                this.SetPropertyValue( VisualGridElement.HotVisualStylePropertyKey, hotVisualStyleValue );

                return (StatelessVisualGridElementStyle)hotVisualStyleValue;
            }

            set
            {
                // Null is rejected outright here, unlike BackgroundImage, where null means reset.
                if( value == null )
                    throw new ArgumentNullException( "value", "HotVisualStyle cannot be null." );

                //no template and equal with the DefaultHotVisualStyle
                if( !this.IsTemplatePropertyDefined( VisualGridElement.HotVisualStylePropertyKey ) && value.Equals( this.DefaultHotVisualStyle ) )
                {
                    // A default-equal value with no template value is treated as a reset. Nothing
                    // is stored, so ShouldSerializeHotVisualStyle stays false.
                    this.ResetHotVisualStyle();
                    return;
                }

                //check if value actually changed
                if( this.IsPropertyDefined( VisualGridElement.HotVisualStylePropertyKey ) && value.Equals( this.GetPropertyValue( VisualGridElement.HotVisualStylePropertyKey ) ) )
                    return;

                // Repainting matters because GetDisplayVisualStyle reads this style for the Hot
                // state.
                this.SetPropertyValue( VisualGridElement.HotVisualStylePropertyKey, value );
                this.Invalidate();
                this.OnHotVisualStyleChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// Non-storing read used by GetDisplayVisualStyle for the Hot state and for template
        /// copies. While nothing is stored it returns a fresh default each time.
        /// </summary>
        internal StatelessVisualGridElementStyle GetHotVisualStyleCore()
        {
            object hotVisualStyleValue = this.GetPropertyValue( VisualGridElement.HotVisualStylePropertyKey );
            if( hotVisualStyleValue != GridElementBase.PropertyNotSetObject )
                return (StatelessVisualGridElementStyle)hotVisualStyleValue;

            return this.DefaultHotVisualStyle;
        }


        /// <summary>
        /// A new style on every call, so comparisons use Equals.
        /// </summary>
        protected virtual StatelessVisualGridElementStyle DefaultHotVisualStyle
        {
            get
            {
                return new StatelessVisualGridElementStyle();
            }
        }


        /// <summary>
        /// Removes, repaints and notifies only when a stored style differs from the default.
        /// </summary>
        public void ResetHotVisualStyle()
        {
            if( this.ShouldSerializeHotVisualStyle() )
            {
                this.RemovePropertyValue( VisualGridElement.HotVisualStylePropertyKey );
                this.Invalidate();
                this.OnHotVisualStyleChanged( EventArgs.Empty );
            }
        }


        /// <summary>
        /// The HotVisualStyle getter is reached only after IsPropertyDefined has returned true, so
        /// here it just returns the stored entry and never triggers the lazy fill.
        /// </summary>
        private bool ShouldSerializeHotVisualStyle()
        {
            if( this.IsPropertyDefined( VisualGridElement.HotVisualStylePropertyKey ) && !this.HotVisualStyle.Equals( this.DefaultHotVisualStyle ) )
                return true;

            return false;
        }


        [Description( "Raised when the value of the HotVisualStyle property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler HotVisualStyleChanged
        {
            add
            {
                this.AddHandler( VisualGridElement.HotVisualStyleChangedEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.HotVisualStyleChangedEventKey, value );
            }
        }


        /// <summary>
        /// Overrides should call the base method to keep HotVisualStyleChanged subscribers running.
        /// </summary>
        protected virtual void OnHotVisualStyleChanged( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.HotVisualStyleChangedEventKey, e );
        }


        /// <summary>
        /// The drag and drop events below each keep their handlers under their own key. The
        /// matching protected internal On* methods, called with the grid's event arguments, raise
        /// them.
        /// </summary>
        [Description( "Raised when a drag-and-drop operation is completed." )]
        [Category( "Drag Drop" )]
        public event DragEventHandler DragDrop
        {
            add
            {
                this.AddHandler( VisualGridElement.DragDropEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.DragDropEventKey, value );
            }
        }


        [Description( "Raised when an object is dragged into the grid element's bounds." )]
        [Category( "Drag Drop" )]
        public event DragEventHandler DragEnter
        {
            add
            {
                this.AddHandler( VisualGridElement.DragEnterEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.DragEnterEventKey, value );
            }
        }


        [Description( "Raised when an object is dragged out of the grid element's bounds." )]
        [Category( "Drag Drop" )]
        public event EventHandler DragLeave
        {
            add
            {
                this.AddHandler( VisualGridElement.DragLeaveEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.DragLeaveEventKey, value );
            }
        }


        [Description( "Raised when an object is dragged over the grid element's bounds." )]
        [Category( "Drag Drop" )]
        public event DragEventHandler DragOver
        {
            add
            {
                this.AddHandler( VisualGridElement.DragOverEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.DragOverEventKey, value );
            }
        }


        [Description( "Raised during a drag operation." )]
        [Category( "Drag Drop" )]
        public event GiveFeedbackEventHandler GiveFeedback
        {
            add
            {
                this.AddHandler( VisualGridElement.GiveFeedbackEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.GiveFeedbackEventKey, value );
            }
        }


        [Description( "Allows the drag operations to be cancelled." )]
        [Category( "Drag Drop" )]
        public event QueryContinueDragEventHandler QueryContinueDrag
        {
            add
            {
                this.AddHandler( VisualGridElement.QueryContinueDragEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.QueryContinueDragEventKey, value );
            }
        }


        /// <summary>
        /// Mouse events follow the same keyed pattern. OnMouseEnter and OnMouseLeave also update
        /// the hover flag before raising their events.
        /// </summary>
        [Description( "Raised when the mouse pointer is over the grid element and a  mouse button is pressed." )]
        [Category( "Mouse" )]
        public event MouseEventHandler MouseDown
        {
            add
            {
                this.AddHandler( VisualGridElement.MouseDownEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.MouseDownEventKey, value );
            }
        }


        [Description( "Raised when the mouse pointer is over the grid element and a mouse button is released." )]
        [Category( "Mouse" )]
        public event MouseEventHandler MouseUp
        {
            add
            {
                this.AddHandler( VisualGridElement.MouseUpEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.MouseUpEventKey, value );
            }
        }


        [Description( "Raised when the mouse pointer is moved over the grid element." )]
        [Category( "Mouse" )]
        public event MouseEventHandler MouseMove
        {
            add
            {
                this.AddHandler( VisualGridElement.MouseMoveEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.MouseMoveEventKey, value );
            }
        }


        [Description( "Raised when the mouse pointer enters the grid element." )]
        [Category( "Mouse" )]
        public event EventHandler MouseEnter
        {
            add
            {
                this.AddHandler( VisualGridElement.MouseEnterEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.MouseEnterEventKey, value );
            }
        }


        [Description( "Raised when the mouse pointer leaves the grid element." )]
        [Category( "Mouse" )]
        public event EventHandler MouseLeave
        {
            add
            {
                this.AddHandler( VisualGridElement.MouseLeaveEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.MouseLeaveEventKey, value );
            }
        }


        /// <summary>
        /// Click is the DefaultEvent declared on the class.
        /// </summary>
        [Description( "Raised when the grid element is clicked." )]
        [Category( "Action" )]
        public event EventHandler Click
        {
            add
            {
                this.AddHandler( VisualGridElement.ClickEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.ClickEventKey, value );
            }
        }


        [Description( "Raised when the grid element is double clicked." )]
        [Category( "Action" )]
        public event EventHandler DoubleClick
        {
            add
            {
                this.AddHandler( VisualGridElement.DoubleClickEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.DoubleClickEventKey, value );
            }
        }


        /// <summary>
        /// Key events are raised through OnKeyDown, OnKeyPress and OnKeyUp with the WinForms
        /// argument types unchanged.
        /// </summary>
        [Description( "Raised when a key is pressed while the grid element has focus." )]
        [Category( "Key" )]
        public event KeyEventHandler KeyDown
        {
            add
            {
                this.AddHandler( VisualGridElement.KeyDownEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.KeyDownEventKey, value );
            }
        }


        /// <summary>
        /// KeyPress carries the typed character in KeyPressEventArgs, while KeyDown and KeyUp carry
        /// the Keys value.
        /// </summary>
        [Description( "Raised when a key is pressed while the grid element has focus." )]
        [Category( "Key" )]
        public event KeyPressEventHandler KeyPress
        {
            add
            {
                this.AddHandler( VisualGridElement.KeyPressEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.KeyPressEventKey, value );
            }
        }


        [Description( "Raised when a key is released while the grid element has focus." )]
        [Category( "Key" )]
        public event KeyEventHandler KeyUp
        {
            add
            {
                this.AddHandler( VisualGridElement.KeyUpEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.KeyUpEventKey, value );
            }
        }


        /// <summary>
        /// The presence of the key in the store is the flag itself; the stored true is never read.
        /// </summary>
        protected internal bool IsMouseOver
        {
            get
            {
                return this.IsPropertyDefined( VisualGridElement.IsMouseOverPropertyKey );
            }
        }


        /// <summary>
        /// Adds or removes the hover key and returns early when the state is unchanged. Repeated
        /// enter or leave calls therefore do not trigger extra repaints.
        /// </summary>
        internal void SetIsMouseOver( bool isMouseOver )
        {
            if( isMouseOver )
            {
                if( this.IsPropertyDefined( VisualGridElement.IsMouseOverPropertyKey ) )
                    return;

                this.SetPropertyValue( VisualGridElement.IsMouseOverPropertyKey, true );
            }
            else
            {
                if( !this.IsPropertyDefined( VisualGridElement.IsMouseOverPropertyKey ) )
                    return;

                this.RemovePropertyValue( VisualGridElement.IsMouseOverPropertyKey );
            }

            // Repainting on each transition lets hot-state drawing, for which GetHotUIState
            // returns IsMouseOver, appear and disappear.
            this.Invalidate();
        }


        /// <summary>
        /// Raised through OnPaint with the same GridPaintEventArgs that the paint methods receive.
        /// </summary>
        [Description( "Raised after the grid element's background and foreground have been painted." )]
        [Category( "Appearance" )]
        public event GridPaintEventHandler Paint
        {
            add
            {
                this.AddHandler( VisualGridElement.PaintEventKey, value );
            }

            remove
            {
                this.RemoveHandler( VisualGridElement.PaintEventKey, value );
            }
        }


        /// <summary>
        /// Asks the grid to repaint only this element's bounds. Nothing happens when the element is
        /// detached, when the paint manager is marked dirty (checked before Bounds is computed), or
        /// when the bounds are empty.
        /// </summary>
        public void Invalidate()
        {
            GridControl grid = this.GridControl;
            if( grid == null )
                return;

            if( grid.PaintManager.IsDirty )
                return;

            Rectangle boundingRectangle = this.Bounds;
            if( boundingRectangle.IsEmpty )
                return;

            // The bounds computed by the paint manager are in the grid control's coordinates, so
            // they go straight to the control's Invalidate.
            grid.Invalidate( boundingRectangle );
        }


        /// <summary>
        /// Resets the five appearance settings defined here, each of which repaints or notifies
        /// only if it changes, and then lets the base reset its own style settings. AllowDrop is
        /// not touched.
        /// </summary>
        public override void ResetStyle()
        {
            this.ResetBackgroundImage();
            this.ResetBackgroundImageAlignment();
            this.ResetBackgroundImageStyle();
            this.ResetGradientMap();

            this.ResetHotVisualStyle();

            base.ResetStyle();
        }


        /// <summary>
        /// The grid holds a single CurrentCapture element. The getter is false when the element is
        /// detached.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool Capture
        {
            get
            {
                GridControl grid = this.GridControl;

                return ( ( grid != null ) && ( grid.CurrentCapture == this ) );
            }

            set
            {
                GridControl grid = this.GridControl;
                if( grid == null )
                    throw new InvalidOperationException( "An attempt was made to set the mouse capture on a grid element that does not belong to a grid." );

                // Setting true while this element already holds capture, or false while it does
                // not, returns without touching the grid. Setting false therefore never releases
                // capture held by another element.
                if( ( value && ( grid.CurrentCapture == this ) )
                    || ( !value && ( grid.CurrentCapture != this ) ) )
                    return;

                grid.CurrentCapture = value ? this : null;
            }
        }


        /// <summary>
        /// Throws when the element is detached; otherwise the grid runs the drag operation and
        /// returns the effect that resulted.
        /// </summary>
        public DragDropEffects DoDragDrop( Object data, DragDropEffects allowedEffects )
        {
            GridControl grid = this.GridControl;
            if( grid == null )
                throw new InvalidOperationException( "An attempt was made to initiate the drag & drop operation on a grid element that does not belong to a grid." );

            return grid.DoGridElementDragDrop( this, data, allowedEffects );
        }


        /// <summary>
        /// Converts screen to grid client coordinates, then subtracts ClientPosition. For example,
        /// with ClientPosition (100, 40) and a screen point that maps to (130, 55) in the grid, the
        /// result is (30, 15).
        /// </summary>
        public Point PointToClient( Point point )
        {
            GridControl grid = this.GridControl;
            if( grid == null )
                throw new InvalidOperationException( "An attempt was made to convert screen coordinates for an element that does not belong to a grid." );

            return this.GridPointToClient( grid.PointToClient( point ) );
        }


        /// <summary>
        /// Reverse of PointToClient: adds ClientPosition, then converts grid coordinates to screen.
        /// Only the Control base type is needed for PointToScreen.
        /// </summary>
        public Point PointToScreen( Point point )
        {
            Control grid = this.GridControl;
            if( grid == null )
                throw new InvalidOperationException( "An attempt was made to convert screen coordinates for an element that does not belong to a grid." );

            return grid.PointToScreen( this.ClientPointToGrid( point ) );
        }


        /// <summary>
        /// Only the location is converted; the size is unchanged because both coordinate systems
        /// use the same unscaled pixels.
        /// </summary>
        public Rectangle RectangleToClient( Rectangle rectangle )
        {
            return new Rectangle( this.PointToClient( rectangle.Location ), rectangle.Size );
        }


        public Rectangle RectangleToScreen( Rectangle rectangle )
        {
            return new Rectangle( this.PointToScreen( rectangle.Location ), rectangle.Size );
        }


        /// <summary>
        /// Offsets a point by ClientPosition. When the element is detached, ClientPosition is
        /// Point.Empty and the point comes back unchanged.
        /// </summary>
        public Point GridPointToClient( Point point )
        {
            Point clientPosition = this.ClientPosition;
            return new Point( point.X - clientPosition.X, point.Y - clientPosition.Y );
        }


        /// <summary>
        /// Inverse of GridPointToClient: adds ClientPosition, so (30, 15) with position (100, 40)
        /// gives (130, 55).
        /// </summary>
        public Point ClientPointToGrid( Point point )
        {
            Point clientPosition = this.ClientPosition;
            return new Point( clientPosition.X + point.X, clientPosition.Y + point.Y );
        }


        public Rectangle GridRectangleToClient( Rectangle rectangle )
        {
            return new Rectangle( this.GridPointToClient( rectangle.Location ), rectangle.Size );
        }


        public Rectangle ClientRectangleToGrid( Rectangle rectangle )
        {
            return new Rectangle( this.ClientPointToGrid( rectangle.Location ), rectangle.Size );
        }


        /// <summary>
        /// Two sides get the grid line pen width truncated to whole pixels (a 1.5 pen gives 1), and
        /// the other two are 0. A detached element has Borders.Empty. PaintBorders reads this value
        /// to place the grid lines.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual Borders Borders
        {
            get
            {
                GridControl grid = this.GridControl;
                if( grid != null )
                {
                    // The cast truncates a fractional width, and a pen narrower than 1 gives 0,
                    // which suppresses those lines in PaintBorders.
                    int w = (int)grid.GridLinePen.Width;
                    return new Borders( 0, 0, w, w );
                }
                return Borders.Empty;
            }
        }


        /// <summary>
        /// When an image or at least one gradient stop is present, Transparent is returned, and
        /// PaintVisualStyle skips the solid fill for Transparent. GetGradientMapCore is used so
        /// that this check neither triggers a license check nor stores a map.
        /// </summary>
        protected override Color AmbientBackColor
        {
            get
            {
                // Don't use AmbientBackColor if this element uses image or gradient to paint background
                if( this.BackgroundImage != null || this.GetGradientMapCore().GradientStops.Count > 0 )
                    return Color.Transparent;

                return base.AmbientBackColor;
            }
        }


        /// <summary>
        /// Kept for compatibility: it returns BackColor, and GetDisplayBackColor calls it, so
        /// overriding either keeps older callers working.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Obsolete( "The GetBackColorToPaint method is obsolete and has been replaced by GetDisplayVisualStyle.", false )]
        public virtual Color GetBackColorToPaint()
        {
            return this.BackColor;
        }


        /// <summary>
        /// Chains to GetBackColorToPaint, so an override of that method also changes the result
        /// here.
        /// </summary>
        [Obsolete( "The GetDisplayBackColor method is obsolete and has been replaced by GetDisplayVisualStyle.", false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual Color GetDisplayBackColor()
        {
            return this.GetBackColorToPaint();
        }


        /// <summary>
        /// Copies the element's resolved appearance into a new style. Default alignments are
        /// replaced with the element's concrete defaults, and the gradient map is read without
        /// licensing or storing.
        /// </summary>
        private StatelessVisualGridElementStyle GetIdleDisplayVisualStyle()
        {
            StatelessVisualGridElementStyle displayStyle = new StatelessVisualGridElementStyle();

            displayStyle.BackColor = this.BackColor;
            displayStyle.ForeColor = this.ForeColor;
            displayStyle.Font = this.Font;

            displayStyle.WordWrap = this.WordWrap;
            displayStyle.ClipPartialLine = this.ClipPartialLine;
            displayStyle.Trimming = this.Trimming;

            HorizontalAlignment hAlign = this.HorizontalAlignment;
            VerticalAlignment vAlign = this.VerticalAlignment;

            // Default is a placeholder, not a drawable alignment, so it is resolved here before
            // the style is handed to painting.
            if( hAlign == Grid.HorizontalAlignment.Default )
                hAlign = this.GetDefaultHorizontalAlignment();

            if( vAlign == VerticalAlignment.Default )
                vAlign = this.GetDefaultVerticalAlignment();

            displayStyle.HorizontalAlignment = hAlign;
            displayStyle.VerticalAlignment = vAlign;

            displayStyle.BackgroundImage = this.BackgroundImage;
            displayStyle.BackgroundImageAlignment = this.BackgroundImageAlignment;
            displayStyle.BackgroundImageStyle = this.BackgroundImageStyle;
            displayStyle.SetGradientMapCore( this.GetGradientMapCore() );

            displayStyle.OverrideUIStyle = this.OverrideUIStyle;

            return displayStyle;
        }


        /// <summary>
        /// For Selection, InactiveSelection and Error, this takes the parent grid's state style,
        /// using its colors when they are defined and the grid's matching color properties
        /// otherwise. For Hot, it takes the element's own hot style. If no style was obtained
        /// (another state, or no parent grid), the idle style is returned instead. Otherwise only
        /// properties the state style defines are copied onto a blank style, and the rest keep the
        /// blank style's defaults rather than the element's own values.
        /// </summary>
        public virtual StatelessVisualGridElementStyle GetDisplayVisualStyle( VisualGridElementState visualGridElementState )
        {
            StatelessVisualGridElementStyle displayStyle = new StatelessVisualGridElementStyle();

            StatelessVisualGridElementStyle detailElementStyle = null;

            switch( visualGridElementState )
            {
                case VisualGridElementState.Selection:
                    DetailGrid detailGrid = this.ParentGrid;
                    if( detailGrid != null )
                    {
                        // Concepts:
                        //   The default SelectionVisualStyle comes from the DetailGrid, so any DefinedProperties set there will take precedence over the same properties of the VisualGridElement
                        //   SelectionVisualStyle and InactiveSelectionVisualStyle are only set at the DetailGrid and RowTemplate levels

                        detailElementStyle = detailGrid.GetSelectionVisualStyleCore();

                        // For example, if the selection style defines only BackColor, BackColor
                        // comes from that style and ForeColor falls back to
                        // detailGrid.SelectionForeColor.
                        displayStyle.BackColor = ( detailElementStyle.IsBackColorDefined ) ? detailElementStyle.BackColor : detailGrid.SelectionBackColor;
                        displayStyle.ForeColor = ( detailElementStyle.IsForeColorDefined ) ? detailElementStyle.ForeColor : detailGrid.SelectionForeColor;
                    }
                    break;

                case VisualGridElementState.InactiveSelection:
                    detailGrid = this.ParentGrid;
                    if( detailGrid != null )
                    {
                        detailElementStyle = detailGrid.GetInactiveSelectionVisualStyleCore();

                        displayStyle.BackColor = ( detailElementStyle.IsBackColorDefined ) ? detailElementStyle.BackColor : detailGrid.InactiveSelectionBackColor;
                        displayStyle.ForeColor = ( detailElementStyle.IsForeColorDefined ) ? detailElementStyle.ForeColor : detailGrid.InactiveSelectionForeColor;
                    }
                    break;

                case VisualGridElementState.Error:
                    detailGrid = this.ParentGrid;
                    if( detailGrid != null )
                    {
                        detailElementStyle = detailGrid.GetErrorVisualStyleCore();

                        displayStyle.BackColor = ( detailElementStyle.IsBackColorDefined ) ? detailElementStyle.BackColor : detailGrid.ErrorBackColor;
                        displayStyle.ForeColor = ( detailElementStyle.IsForeColorDefined ) ? detailElementStyle.ForeColor : detailGrid.ErrorForeColor;
                    }
                    break;

                // Hot colors are copied without any IsDefined check, so an undefined hot color
                // passes through as whatever the style's getter returns.
                case VisualGridElementState.Hot:
                    detailElementStyle = this.GetHotVisualStyleCore();

                    displayStyle.BackColor = detailElementStyle.BackColor;
                    displayStyle.ForeColor = detailElementStyle.ForeColor;
                    break;
            }


            // Reached for every state not handled by the cases above, or when there is no parent
            // grid, so those states paint with the element's own settings.
            if( detailElementStyle == null )
            {
                return this.GetIdleDisplayVisualStyle();
            }

            if( detailElementStyle.IsFontDefined )
                displayStyle.Font = detailElementStyle.Font;

            if( detailElementStyle.IsHorizontalAlignmentDefined )
                displayStyle.HorizontalAlignment = detailElementStyle.HorizontalAlignment;

            if( detailElementStyle.IsVerticalAlignmentDefined )
                displayStyle.VerticalAlignment = detailElementStyle.VerticalAlignment;

            if( detailElementStyle.IsWordWrapDefined )
                displayStyle.WordWrap = detailElementStyle.WordWrap;

            if( detailElementStyle.IsClipPartialLineDefined )
                displayStyle.ClipPartialLine = detailElementStyle.ClipPartialLine;

            if( detailElementStyle.IsTrimmingDefined )
                displayStyle.Trimming = detailElementStyle.Trimming;

            // Alignment and style travel with the image and are copied only when the state style
            // defines an image, so they are never combined with another image.
            if( detailElementStyle.IsBackgroundImageDefined )
            {
                displayStyle.BackgroundImage = detailElementStyle.BackgroundImage;
                displayStyle.BackgroundImageAlignment = detailElementStyle.BackgroundImageAlignment;
                displayStyle.BackgroundImageStyle = detailElementStyle.BackgroundImageStyle;
            }

            if( detailElementStyle.IsGradientMapDefined )
                displayStyle.SetGradientMapCore( detailElementStyle.GetGradientMapCore() );

            // Override UIStyle
            if( detailElementStyle.IsOverrideUIStyleDefined )
                displayStyle.OverrideUIStyle = detailElementStyle.OverrideUIStyle;

            return displayStyle;
        }


        [EditorBrowsable( EditorBrowsableState.Never )]
        [Obsolete( "The GetForeColorToPaint method is obsolete and has been replaced by GetDisplayVisualStyle.", false )]
        public virtual Color GetForeColorToPaint()
        {
            return this.ForeColor;
        }


        [Obsolete( "The GetDisplayForeColor method is obsolete and has been replaced by GetDisplayVisualStyle.", false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual Color GetDisplayForeColor()
        {
            return this.GetForeColorToPaint();
        }


        /// <summary>
        /// Builds a new StringFormat from the element's ContentAlignment, wrap, clip and trimming
        /// settings through the static GetStringFormat. The caller must dispose it.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual StringFormat GetStringFormatToPaint()
        {
            return VisualGridElement.GetStringFormat( this.Alignment, this.WordWrap, this.ClipPartialLine, this.Trimming );
        }


        [Obsolete( "The GetDisplayStringFormat method is obsolete and has been replaced by GetDisplayVisualStyle.", false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual StringFormat GetDisplayStringFormat()
        {
            return this.GetStringFormatToPaint();
        }


        /// <summary>
        /// Hook applied by the instance GetStringFormat after the format is built. It may adjust
        /// the format and return it, or return another object. If it returns a different object,
        /// the original is not disposed there; if it throws, the original is disposed.
        /// </summary>
        protected virtual StringFormat CalculateStringFormat( StringFormat stringFormat )
        {
            return stringFormat;
        }


        /// <summary>
        /// Draws grid lines around e.DisplayRectangle, pushed outward by Borders. For example, with
        /// a rectangle at X=10, Y=20, 50 wide and 18 high and borders top 0, left 0, right 1,
        /// bottom 1, the edges come out as left 10, right 60, top 20 and bottom 38. That draws a
        /// bottom line at y=38 that is e.BottomBorderWidth long and a right line at x=60 that is 19
        /// long.
        /// </summary>
        protected internal virtual void PaintBorders( GridPaintEventArgs e )
        {
            // The grid from the event arguments takes precedence, and the element's own grid is
            // the fallback. With neither, nothing is drawn.
            GridControl grid = e.GridControl;

            if( grid == null )
            {
                grid = this.GridControl;
                if( grid == null )
                    return;
            }

            PaintManager pm = grid.PaintManager;

            //use e.DisplayRectangle and not DisplayRectangle
            // e.DisplayRectangle calculated with the e.ClientRectangle and not ClipBounds
            // to make sure that we do not paint on the column in the case where an element is out of its column
            // totally tricky!
            Rectangle rect = e.DisplayRectangle;
            Borders borders = this.Borders;

            int borderLeft = rect.Left - borders.Left;
            // Right and Bottom are exclusive edges, so the -1 puts the line on the last pixel of
            // the box once it is widened by the border.
            int borderRight = rect.Right + borders.Right - 1;
            int borderTop = rect.Top - borders.Top;
            int borderBottom = rect.Bottom + borders.Bottom - 1;


            if( borders.Top > 0 )
            {
                // Each line call receives the start point, the length and, as its last argument,
                // the client position plus the rectangle origin plus the start offset along the
                // line's axis.
                pm.DrawHorizontalGridLine( e.Graphics,
                    borderLeft, borderTop,
                    borderRight - borderLeft + 1,
                    e.ClientPosition.X + rect.X + borderLeft );
            }

            // The bottom line length comes from the event arguments rather than the rectangle
            // width, and a value of 0 suppresses the bottom line even when the border is non-zero.
            int bottomBorderWidth = e.BottomBorderWidth;

            if( ( borders.Bottom > 0 ) && ( bottomBorderWidth > 0 ) )
            {
                pm.DrawHorizontalGridLine( e.Graphics,
                    borderLeft, borderBottom,
                    bottomBorderWidth,
                    e.ClientPosition.X + rect.X + borderLeft );
            }


            if( borders.Left > 0 )
            {
                pm.DrawVerticalGridLine( e.Graphics,
                    borderLeft, borderTop,
                    borderBottom - borderTop + 1,
                    e.ClientPosition.Y + rect.Y + borderTop );
            }

            if( ( borders.Right > 0 ) )
            {
                pm.DrawVerticalGridLine( e.Graphics,
                    borderRight, borderTop,
                    borderBottom - borderTop + 1,
                    e.ClientPosition.Y + rect.Y + borderTop );
            }
        }


        /// <summary>
        /// Background painting uses the display style carried by the event arguments; derived
        /// elements override it to add to or replace this.
        /// </summary>
        protected internal virtual void PaintBackground( GridPaintEventArgs e )
        {
            this.PaintVisualStyle( e );
        }


        /// <summary>
        /// Intentionally empty: the base element draws no foreground, so derived elements supply
        /// text or content.
        /// </summary>
        protected internal virtual void PaintForeground( GridPaintEventArgs e )
        {
        }


        /// <summary>
        /// Shares the background routine. Whether the hot look shows depends entirely on which
        /// style the caller put in e.DisplayVisualStyle.
        /// </summary>
        protected internal virtual void PaintHotState( GridPaintEventArgs e )
        {
            this.PaintVisualStyle( e );
        }


        /// <summary>
        /// Paints in three layers, each over the previous: a solid fill unless the color is
        /// Transparent or Empty, the gradient if it has any stops, then the background image if
        /// present.
        /// </summary>
        internal void PaintVisualStyle( GridPaintEventArgs e )
        {
            StatelessVisualGridElementStyle style = e.DisplayVisualStyle;

            Color backColor = style.BackColor;

            Graphics graphics = e.Graphics;

            if( ( backColor != Color.Transparent ) && ( backColor != Color.Empty ) )
            {
                using( Brush brush = new SolidBrush( backColor ) )
                    graphics.FillRectangle( brush, e.DisplayRectangle );
            }

            GradientMap gradientMap = style.GetGradientMapCore();
            if( gradientMap.GradientStops.Count > 0 )
            {
                GradientStyle gradientStyle;

                // Only Horizontal maps to a horizontal gradient; every other GradientMode value is
                // drawn vertically.
                if( gradientMap.GradientMode == GradientMode.Horizontal )
                    gradientStyle = GradientStyle.Horizontal;
                else
                    gradientStyle = GradientStyle.Vertical;

                double[] gradientStopOffsets;
                Color[] gradientStopColors;
                // GetOffsetColorPairs fills two parallel arrays, so entry i of the offsets belongs
                // to entry i of the colors.
                gradientMap.GetOffsetColorPairs( out gradientStopOffsets, out gradientStopColors );

                Xceed.Utils.Drawing.DrawTool.DrawGradientMap( graphics, e.DisplayRectangle, gradientStyle, gradientStopOffsets, gradientStopColors );
            }

            Image image = style.BackgroundImage;
            if( image != null )
            {
                // The grid's ImageStyle is cast to the drawing library's enum by numeric value,
                // and the last two arguments are passed as the constants true and 1.0.
                Xceed.Utils.Drawing.DrawTool.DrawImage( graphics, e.DisplayRectangle, image, style.BackgroundImageAlignment, (Xceed.Utils.Drawing.ImageStyle)style.BackgroundImageStyle, true, 1.0 );
            }
        }


        /// <summary>
        /// Mutable holder for a row, its error behaviors, fore and back colors and a color type.
        /// Reset puts one instance back to a clean state so it can be reused.
        /// </summary>
        internal class ColorToPaint
        {
            public ColorToPaint()
            {
            }

            /// <summary>
            /// Colors return to Color.Empty and the type to None, the same state as a newly
            /// constructed instance apart from the supplied row and behaviors.
            /// </summary>
            public void Reset( Row row, ErrorBehaviors errorBehaviors )
            {
                this.Row = row;
                this.ErrorBehaviors = errorBehaviors;
                this.ElementColorType = ColorType.None;
                this.ForeColor = Color.Empty;
                this.BackColor = Color.Empty;
            }

            public ErrorBehaviors ErrorBehaviors;
            public Color ForeColor = Color.Empty;
            public Color BackColor = Color.Empty;
            public Row Row;
            public ColorType ElementColorType;

            /// <summary>
            /// None is pinned to 0 so that default(ColorType) equals None; the other members follow
            /// as 1 to 4.
            /// </summary>
            internal enum ColorType
            {
                None = 0,
                Custom,
                InactiveSelection,
                Selection,
                Error
            }
        }


        /// <summary>
        /// Each On* method raises the handlers stored under its key. Overrides should call the base
        /// method or subscribers are skipped.
        /// </summary>
        protected internal virtual void OnDragDrop( DragEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.DragDropEventKey, e );
        }


        protected internal virtual void OnDragEnter( DragEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.DragEnterEventKey, e );
        }


        protected internal virtual void OnDragLeave( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.DragLeaveEventKey, e );
        }


        protected internal virtual void OnDragOver( DragEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.DragOverEventKey, e );
        }


        protected internal virtual void OnGiveFeedback( GiveFeedbackEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.GiveFeedbackEventKey, e );
        }


        protected internal virtual void OnQueryContinueDrag( QueryContinueDragEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.QueryContinueDragEventKey, e );
        }


        protected internal virtual void OnMouseDown( MouseEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.MouseDownEventKey, e );
        }


        protected internal virtual void OnMouseUp( MouseEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.MouseUpEventKey, e );
        }


        protected internal virtual void OnMouseMove( MouseEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.MouseMoveEventKey, e );
        }


        /// <summary>
        /// The hover flag is set, and a repaint requested, before handlers run, so handlers already
        /// see IsMouseOver as true.
        /// </summary>
        protected internal virtual void OnMouseEnter( EventArgs e )
        {
            this.SetIsMouseOver( true );
            this.RaiseEvent( VisualGridElement.MouseEnterEventKey, e );
        }


        /// <summary>
        /// The flag is cleared before MouseLeave handlers run, so they see IsMouseOver as false.
        /// </summary>
        protected internal virtual void OnMouseLeave( EventArgs e )
        {
            this.SetIsMouseOver( false );
            this.RaiseEvent( VisualGridElement.MouseLeaveEventKey, e );
        }


        protected internal virtual void OnClick( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.ClickEventKey, e );
        }


        protected internal virtual void OnDoubleClick( EventArgs e )
        {
            this.RaiseEvent( VisualGridElement.DoubleClickEventKey, e );
        }


        protected internal virtual void OnKeyDown( KeyEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.KeyDownEventKey, e );
        }


        protected internal virtual void OnKeyPress( KeyPressEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.KeyPressEventKey, e );
        }


        protected internal virtual void OnKeyUp( KeyEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.KeyUpEventKey, e );
        }


        /// <summary>
        /// Raises Paint. The event's description says it comes after background and foreground
        /// painting.
        /// </summary>
        protected internal virtual void OnPaint( GridPaintEventArgs e )
        {
            this.RaiseEvent( VisualGridElement.PaintEventKey, e );
        }


        /// <summary>
        /// Returns false for every key; derived elements override it to report the keys they treat
        /// as input.
        /// </summary>
        protected internal virtual bool IsInputKey( Keys keyData )
        {
            return false;
        }


        /// <summary>
        /// Returns false for every character; derived elements override it to report the characters
        /// they treat as input.
        /// </summary>
        protected internal virtual bool IsInputChar( char charCode )
        {
            return false;
        }


        /// <summary>
        /// Offset of the element's client area in grid coordinates. It is Point.Empty when
        /// detached, which turns the Grid/Client conversions into identity.
        /// </summary>
        internal Point ClientPosition
        {
            get
            {
                GridControl grid = this.GridControl;
                if( grid == null )
                    return Point.Empty;

                return grid.PaintManager.GetVisualElementClientPosition( this );
            }
        }


        /// <summary>
        /// The InheritanceDemand is a code access security check: only assemblies signed with the
        /// given strong-name key may override this member. The base result is IsMouseOver.
        /// </summary>
        [StrongNameIdentityPermission( SecurityAction.InheritanceDemand,
          PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
        internal virtual bool GetHotUIState()
        {
            return this.IsMouseOver;
        }


        /// <summary>
        /// Instance form of GetStringFormat. Default alignments are first resolved through the
        /// element's defaults, then Left/Center/Right and Top/Center/Bottom map to Near/Center/Far.
        /// The flags are added and the result passes through CalculateStringFormat. For example,
        /// Right, Bottom with wordWrap true gives Alignment Far, LineAlignment Far and no flags.
        /// </summary>
        internal StringFormat GetStringFormat( HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment,
            bool wordWrap, bool clipPartialLine, StringTrimming trimming )
        {
            if( horizontalAlignment == HorizontalAlignment.Default )
                horizontalAlignment = this.GetDefaultHorizontalAlignment();

            if( verticalAlignment == VerticalAlignment.Default )
                verticalAlignment = this.GetDefaultVerticalAlignment();

            // get horizontal and vertical alignment
            StringAlignment horizontalStringAlignment = StringAlignment.Near, verticalStringAlignment = StringAlignment.Near;

            // If a resolved alignment is still Default or any other unlisted value, it keeps the
            // initial Near.
            switch( horizontalAlignment )
            {
                case HorizontalAlignment.Left:
                    horizontalStringAlignment = StringAlignment.Near;
                    break;

                case HorizontalAlignment.Center:
                    horizontalStringAlignment = StringAlignment.Center;
                    break;

                case HorizontalAlignment.Right:
                    horizontalStringAlignment = StringAlignment.Far;
                    break;
            }

            switch( verticalAlignment )
            {
                case VerticalAlignment.Top:
                    verticalStringAlignment = StringAlignment.Near;
                    break;

                case VerticalAlignment.Center:
                    verticalStringAlignment = StringAlignment.Center;
                    break;

                case VerticalAlignment.Bottom:
                    verticalStringAlignment = StringAlignment.Far;
                    break;
            }

            // create the string format
            StringFormat stringFormat = null;

            try
            {
                StringFormatFlags stringFormatFlags = 0;

                if( !wordWrap )
                    stringFormatFlags |= StringFormatFlags.NoWrap;

                if( clipPartialLine )
                    stringFormatFlags |= StringFormatFlags.LineLimit;

                stringFormat = new StringFormat( stringFormatFlags );

                stringFormat.LineAlignment = verticalStringAlignment;
                stringFormat.Alignment = horizontalStringAlignment;
                stringFormat.Trimming = trimming;

                // The hook's result is returned as is, and if the hook throws, the catch disposes
                // the format built above.
                stringFormat = this.CalculateStringFormat( stringFormat );

                return stringFormat;
            }
            catch
            {
                if( stringFormat != null )
                    stringFormat.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Each key is a distinct object compared by identity, and each is static, so all instances
        /// share one key per property or event. Every property key and event key is unique, which
        /// keeps stored values and handlers apart in the base stores.
        /// </summary>
        private static readonly object AllowDropPropertyKey = new object();
        private static readonly object AllowDropChangedEventKey = new object();

        private static readonly object BackgroundImagePropertyKey = new object();
        private static readonly object BackgroundImageChangedEventKey = new object();

        private static readonly object BackgroundImageAlignmentPropertyKey = new object();
        private static readonly object BackgroundImageAlignmentChangedEventKey = new object();

        private static readonly object BackgroundImageStylePropertyKey = new object();
        private static readonly object BackgroundImageStyleChangedEventKey = new object();

        /// <summary>
        /// GradientMap has a property key but no event key, because GradientMapChanged is a
        /// field-like event.
        /// </summary>
        private static readonly object GradientMapPropertyKey = new object();
        private static readonly object HotVisualStylePropertyKey = new object();
        private static readonly object HotVisualStyleChangedEventKey = new object();

        private static readonly object DragDropEventKey = new object();
        private static readonly object DragEnterEventKey = new object();
        private static readonly object DragLeaveEventKey = new object();
        private static readonly object DragOverEventKey = new object();
        private static readonly object GiveFeedbackEventKey = new object();
        private static readonly object QueryContinueDragEventKey = new object();

        private static readonly object MouseDownEventKey = new object();
        private static readonly object MouseUpEventKey = new object();
        private static readonly object MouseMoveEventKey = new object();
        private static readonly object MouseEnterEventKey = new object();
        private static readonly object MouseLeaveEventKey = new object();
        private static readonly object ClickEventKey = new object();
        private static readonly object DoubleClickEventKey = new object();

        private static readonly object KeyDownEventKey = new object();
        private static readonly object KeyPressEventKey = new object();
        private static readonly object KeyUpEventKey = new object();

        /// <summary>
        /// Only the presence of this key matters; SetIsMouseOver adds or removes it to track the
        /// hover state.
        /// </summary>
        private static readonly object IsMouseOverPropertyKey = new object();

        private static readonly object PaintEventKey = new object();
    }
}
