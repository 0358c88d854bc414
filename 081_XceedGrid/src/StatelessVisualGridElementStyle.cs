/*
 * Holds optional background image, image alignment, image style and gradient map values for a grid
 * style in the keyed Properties store inherited from the base class. A missing key means "not
 * defined", and the getter then falls back to an overridable default. Each setter treats a
 * sentinel (null or -1) as a reset and ignores a value that is already stored. On a real change it
 * raises a per-property event and then the base OnStyleChanged. Apply pushes only defined values
 * onto visual elements, master grids or grid controls, and the two static merge helpers copy one
 * style's values onto another.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid
{
   /// <summary>
   /// Represents a stateless set of graphical characteristics (style) that can be applied to a grid or grid element.
   /// </summary>
   [System.ComponentModel.Designer( "Xceed.Grid.Design.StatelessVisualGridElementStyleDesigner,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
   public class StatelessVisualGridElementStyle : GridElementStyle
   {
      #region Public constructors

      public StatelessVisualGridElementStyle()
      {
      }

      /// <summary>
      /// Copy constructor. The base copy is done first, then the gradient map is handled
      /// separately, because this class's defined-ness test for it compares against the default
      /// instead of checking for the key.
      /// </summary>
      protected StatelessVisualGridElementStyle( StatelessVisualGridElementStyle statelessVisualGridElementStyle )
         : base( statelessVisualGridElementStyle )
      {
         if( statelessVisualGridElementStyle.ShouldSerializeGradientMap() )
         {
            // Stores the result of Clone rather than the source's own map instance, so the two
            // styles do not hold the same map object.
            this.SetGradientMapCore( ( GradientMap )( statelessVisualGridElementStyle.GetGradientMapCore().Clone() ) );
         }
         else
         {
            // The source's map is absent or equal to its default, so any entry is removed.
            // IsGradientMapDefined is then false on the copy, and GetGradientMapCore yields a
            // default map.
            this.Properties.Remove( GradientMapPropertyKey );
         }
      }
      #endregion 


      //**************************
      // methods
      //**************************
      #region Internal methods

      internal static void FullyMergeVisualStyles( StatelessVisualGridElementStyle source, StatelessVisualGridElementStyle target )
      {
         // Copies only the values the source has defined, so the target keeps its own settings for
         // everything else. The gradient map is passed by reference, so afterwards source and
         // target hold the same GradientMap instance.
         if( source.IsBackColorDefined )
            target.BackColor = source.BackColor;

         if( source.IsBackgroundImageDefined )
            target.BackgroundImage = source.BackgroundImage;

         if( source.IsBackgroundImageAlignmentDefined )
            target.BackgroundImageAlignment = source.BackgroundImageAlignment;

         if( source.IsBackgroundImageStyleDefined )
            target.BackgroundImageStyle = source.BackgroundImageStyle;

         // IsGradientMapDefined is false when the stored map equals the default, so a
         // default-equal map stored by the lazy GradientMap getter is not copied.
         if( source.IsGradientMapDefined )
            target.SetGradientMapCore( source.GetGradientMapCore() );

         if( source.IsForeColorDefined )
            target.ForeColor = source.ForeColor;

         if( source.IsFontDefined )
            target.Font = source.Font;

         if( source.IsHorizontalAlignmentDefined )
            target.HorizontalAlignment = source.HorizontalAlignment;

         if( source.IsVerticalAlignmentDefined )
            target.VerticalAlignment = source.VerticalAlignment;

         if( source.IsWordWrapDefined )
            target.WordWrap = source.WordWrap;

         if( source.IsClipPartialLineDefined )
            target.ClipPartialLine = source.ClipPartialLine;

         if( source.IsTrimmingDefined )
            target.Trimming = source.Trimming;

         if( source.IsOverrideUIStyleDefined )
            target.OverrideUIStyle = source.OverrideUIStyle;
      }

      /// <summary>
      /// Unlike FullyMergeVisualStyles, the four background values and the gradient map are copied
      /// whether or not the source defines them, through the source's getters. Example: with no
      /// image defined on the source, its getter returns DefaultBackgroundImage, which is null
      /// here. The target's setter then treats null as a reset and clears the target's image. The
      /// remaining values are copied only when defined.
      /// </summary>
      internal static void MergeVisualStyles( StatelessVisualGridElementStyle source, StatelessVisualGridElementStyle target )
      {
         target.BackColor = source.BackColor;
         target.BackgroundImage = source.BackgroundImage;
         // An undefined source alignment comes back as its default, MiddleCenter in this class.
         // That value is not the -1 sentinel, so it is stored on the target, and the target then
         // reports the alignment as defined.
         target.BackgroundImageAlignment = source.BackgroundImageAlignment;
         target.BackgroundImageStyle = source.BackgroundImageStyle;
         // If the source has no map, GetGradientMapCore returns a fresh default.
         // SetGradientMapCore resets the target when that map equals the target's default, instead
         // of storing it.
         target.SetGradientMapCore( source.GetGradientMapCore() );

         if( source.IsForeColorDefined )
            target.ForeColor = source.ForeColor;

         if( source.IsFontDefined )
            target.Font = source.Font;

         if( source.IsHorizontalAlignmentDefined )
            target.HorizontalAlignment = source.HorizontalAlignment;

         if( source.IsVerticalAlignmentDefined )
            target.VerticalAlignment = source.VerticalAlignment;

         if( source.IsWordWrapDefined )
            target.WordWrap = source.WordWrap;

         if( source.IsClipPartialLineDefined )
            target.ClipPartialLine = source.ClipPartialLine;

         if( source.IsTrimmingDefined )
            target.Trimming = source.Trimming;

         if( source.IsOverrideUIStyleDefined )
            target.OverrideUIStyle = source.OverrideUIStyle;
      }
      #endregion 


      //**************************
      // properties
      //**************************
      #region BackgroundImage Public Properties

      static private readonly object BackgroundImagePropertyKey = new object();

      /// <summary>
      /// Kept in Properties under a private key. A null image is never stored, so the key's
      /// presence means a non-null image was set.
      /// </summary>
      [Localizable( true )]
      [ApplyToDesigner( true )]
      [System.Xml.Serialization.XmlIgnore]
      [Category( "Appearance" )]
      [AmbientValue( null )]
      [Description( "The background image that will be used by the grid element when the style is applied." )]
      public System.Drawing.Image BackgroundImage
      {
         get
         {
            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImagePropertyKey ) )
               return ( System.Drawing.Image )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImagePropertyKey ] );
            else
               return this.DefaultBackgroundImage;
         }
         set
         {
            // Null is the reset sentinel, matching the AmbientValue attribute above. It removes
            // the entry rather than storing null.
            if( value == null )
            {
               this.ResetBackgroundImage();
               return;
            }

            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImagePropertyKey ) == true )
            {
               // Image does not overload ==, so this is a reference comparison. Only the same
               // instance is skipped, and an equal but distinct image still raises the change
               // events.
               if( ( System.Drawing.Image )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImagePropertyKey ] ) == value )
                  return;
            }
            
            this.Properties[ StatelessVisualGridElementStyle.BackgroundImagePropertyKey ] = value;
            this.OnBackgroundImageChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Returned by the getter whenever no image is stored; subclasses may override it.
      /// </summary>
      protected virtual System.Drawing.Image DefaultBackgroundImage
      {
         get{ return null; }
      }

      /// <summary>
      /// True only while an image is stored under the key, whatever the default is.
      /// </summary>
      [Browsable( false )]
      [System.Xml.Serialization.XmlIgnore]
      public bool IsBackgroundImageDefined
      {
         get
         {
            return this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImagePropertyKey );
         }
      }

      /// <summary>
      /// Raises the change events only when an entry was actually removed, so resetting an
      /// undefined image is silent.
      /// </summary>
      public void ResetBackgroundImage()
      {
         if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImagePropertyKey ) )
         {
            this.Properties.Remove( StatelessVisualGridElementStyle.BackgroundImagePropertyKey );
            this.OnBackgroundImageChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Follows the designer ShouldSerialize naming convention: only an explicitly set image is
      /// written.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeBackgroundImage()
      {
         return this.IsBackgroundImageDefined;
      }

      /// <summary>
      /// XML surrogate for BackgroundImage, which is marked XmlIgnore. It wraps the image in an
      /// XmlImage and yields null when there is none.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
      [System.Xml.Serialization.XmlElement( "BackgroundImage", IsNullable = true )]
      public XmlImage XmlBackgroundImage
      {
         get
         {
            if( this.BackgroundImage != null )
               return new XmlImage( this.BackgroundImage );

            return null;
         }
         set
         {
            // A null XML value passes null to BackgroundImage, which resets the image.
            this.BackgroundImage = ( value == null ) ? null : value.ToImage();
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeXmlBackgroundImage()
      {
         return this.ShouldSerializeBackgroundImage();
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the BackgroundImage property is changed" )]
      public event EventHandler BackgroundImageChanged;
      /// <summary>
      /// The specific event is raised before the general style-changed notification, so its
      /// handlers run first.
      /// </summary>
      protected virtual void OnBackgroundImageChanged( EventArgs e )
      {
         if( this.BackgroundImageChanged != null )
            this.BackgroundImageChanged( this, e );

         this.OnStyleChanged( e );
      }
      #endregion 

      #region BackgroundImageAlignment Public Properties

      static readonly private object BackgroundImageAlignmentPropertyKey = new object();

      /// <summary>
      /// Uses (ContentAlignment)(-1) as the "not set" sentinel, matching AmbientValue; every other
      /// value is stored as given.
      /// </summary>
      [Localizable( true )]
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [AmbientValue( ( ContentAlignment )( -1 ) )]
      [Description( "The alignment of the grid element's background image that will be used when the style is applied." )]
      public ContentAlignment BackgroundImageAlignment
      {
         get
         {
            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ) )
               return ( ContentAlignment )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ] );
            else
               return this.DefaultBackgroundImageAlignment;
         }
         set
         {
            // The sentinel resets the alignment, so the getter falls back to
            // DefaultBackgroundImageAlignment.
            if( value == ( ContentAlignment )( -1 ) )
            {
               this.ResetBackgroundImageAlignment();
               return;
            }

            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ) == true )
            {
               // Enum values compare by value, so assigning the value already stored is a no-op
               // and raises no event.
               if( ( ContentAlignment )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ] ) == value )
                  return;
            }

            this.Properties[ StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ] = value;
            this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// MiddleCenter is reported while nothing is stored; subclasses may override it.
      /// </summary>
      protected virtual ContentAlignment DefaultBackgroundImageAlignment
      {
         get{ return ContentAlignment.MiddleCenter; }
      }

      [Browsable( false )]
      [System.Xml.Serialization.XmlIgnore]
      public bool IsBackgroundImageAlignmentDefined
      {
         get
         {
            return this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey );
         }
      }

      /// <summary>
      /// Removes the entry and raises the events only when a value was stored.
      /// </summary>
      public void ResetBackgroundImageAlignment()
      {
         if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey ) )
         {
            this.Properties.Remove( StatelessVisualGridElementStyle.BackgroundImageAlignmentPropertyKey );
            this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
         }
      }
      
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeBackgroundImageAlignment()
      {
         return this.IsBackgroundImageAlignmentDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the BackgroundImageAlignment property is changed" )]
      public event EventHandler BackgroundImageAlignmentChanged;
      protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
      {
         if( this.BackgroundImageAlignmentChanged != null )
            this.BackgroundImageAlignmentChanged( this, e );

         this.OnStyleChanged( e );
      }
      #endregion 

      #region BackgroundImageStyle Public Properties

      static readonly private object BackgroundImageStylePropertyKey = new object();

      /// <summary>
      /// Follows the same pattern as BackgroundImageAlignment, with (ImageStyle)(-1) as the reset
      /// sentinel.
      /// </summary>
      [Localizable( true )]
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [AmbientValue( ( ImageStyle )( -1 ) )]
      [Description( "The style of the grid element's background image that will be used when the style is applied." )]
      public ImageStyle BackgroundImageStyle
      {
         get
         {
            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ) )
               return ( ImageStyle )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ] );
            else
               return this.DefaultBackgroundImageStyle;
         }
         set
         {
            if( value == ( ImageStyle )( -1 ) )
            {
               this.ResetBackgroundImageStyle();
               return;
            }

            if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ) == true )
            {
               // Storing the value already held is skipped, so no event fires.
               if( ( ImageStyle )( this.Properties[ StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ] ) == value )
                  return;
            }

            this.Properties[ StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ] = value;
            this.OnBackgroundImageStyleChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// ImageStyle.Align is reported while nothing is stored; subclasses may override it.
      /// </summary>
      protected virtual ImageStyle DefaultBackgroundImageStyle
      {
         get{ return ImageStyle.Align; }
      }

      [Browsable( false )]
      [System.Xml.Serialization.XmlIgnore]
      public bool IsBackgroundImageStyleDefined
      {
         get
         {
            return this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey );
         }
      }

      /// <summary>
      /// Raises the events only when an entry existed and was removed.
      /// </summary>
      public void ResetBackgroundImageStyle()
      {
         if( this.Properties.Contains( StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey ) )
         {
            this.Properties.Remove( StatelessVisualGridElementStyle.BackgroundImageStylePropertyKey );
            this.OnBackgroundImageStyleChanged( EventArgs.Empty );
         }
      }
      
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeBackgroundImageStyle()
      {
         return this.IsBackgroundImageStyleDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the BackgroundImageStyle property is changed" )]
      public event EventHandler BackgroundImageStyleChanged;
      protected virtual void OnBackgroundImageStyleChanged( System.EventArgs e )
      {
         if( this.BackgroundImageStyleChanged != null )
            this.BackgroundImageStyleChanged( this, e );

         this.OnStyleChanged( e );
      }
      #endregion 

      #region GradientMap Public Properties

      static readonly private object GradientMapPropertyKey = new object();

      /// <summary>
      /// Unlike the other properties, reading this one stores the default map, so later reads
      /// return the same instance. For that reason the key's presence does not mean "defined";
      /// equality with the default does.
      /// </summary>
      [Localizable( true )]
      [ApplyToDesigner( true )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
      [System.Xml.Serialization.XmlIgnore]
      [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Content )]
      [Category( "Appearance" )]
      [Description( "Represents the GradientMap of the visual grid element." )]
      public GradientMap GradientMap
      {
         get
         {
            // The license check runs on every public get and set; the internal Core accessors skip
            // it.
            Licenser.VerifyLicense( FeatureID.GradientMap );

            if( this.Properties.Contains( StatelessVisualGridElementStyle.GradientMapPropertyKey ) )
               return ( GradientMap )( this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] );

            // The default is stored without raising GradientMapChanged. IsGradientMapDefined stays
            // false while the stored map still equals the default.
            GradientMap defaultValue = this.DefaultGradientMap;
            this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] = defaultValue;

            return defaultValue;
         }
         set
         {
            Licenser.VerifyLicense( FeatureID.GradientMap );

            this.SetGradientMapCore( value );
         }
      }

      /// <summary>
      /// Reads without storing anything. When no map is stored, it returns a new DefaultGradientMap
      /// on each call. Merges, Apply, Equals and GetHashCode use it so they do not add an entry.
      /// </summary>
      internal GradientMap GetGradientMapCore()
      {
         if( this.Properties.Contains( StatelessVisualGridElementStyle.GradientMapPropertyKey ) )
            return ( GradientMap )( this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] );

         return this.DefaultGradientMap;
      }

      /// <summary>
      /// Shared by the public setter, the copy constructor, the merges and Apply.
      /// </summary>
      internal void SetGradientMapCore( GradientMap gradientMap )
      {
         // The parameter name "value" is reported because the public GradientMap setter is the
         // usual caller.
         if( gradientMap == null )
            throw new ArgumentNullException( "value", "GradientMap cannot be null." );

         if( this.Properties.Contains( StatelessVisualGridElementStyle.GradientMapPropertyKey ) == true )
         {
            // The same instance is ignored by reference; an equal but distinct map goes on to the
            // default check.
            if( ( GradientMap )( this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] ) == gradientMap )
               return;
         }

         // A map equal to the default is not stored. ResetGradientMap removes the entry only if
         // the stored map differs from the default. If the stored map already equals the default,
         // nothing is removed and no event is raised.
         if( gradientMap.Equals( this.DefaultGradientMap ) )
         {
            this.ResetGradientMap();
         }
         else
         {
            this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] = gradientMap;
            this.OnGradientMapChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Returns a new instance on every read, so every comparison with it relies on Equals rather
      /// than reference identity.
      /// </summary>
      protected virtual GradientMap DefaultGradientMap
      {
         get
         {
            return new GradientMap();
         }
      }

      /// <summary>
      /// Delegates to ShouldSerializeGradientMap rather than testing the key, because the lazy
      /// getter may have stored a default-equal map.
      /// </summary>
      [Browsable( false )]
      [System.Xml.Serialization.XmlIgnore]
      public bool IsGradientMapDefined
      {
         get
         {
            return this.ShouldSerializeGradientMap();
         }
      }

      /// <summary>
      /// When the stored map differs from the default, the entry is removed and the events are
      /// raised. Otherwise the call does nothing.
      /// </summary>
      public void ResetGradientMap()
      {
         if( this.ShouldSerializeGradientMap() )
         {
            this.Properties.Remove( StatelessVisualGridElementStyle.GradientMapPropertyKey );
            this.OnGradientMapChanged( EventArgs.Empty );
         }
      }
      
      /// <summary>
      /// True only when a map is stored and it is not Equal to a freshly built default.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeGradientMap()
      {
         if( this.Properties.Contains( StatelessVisualGridElementStyle.GradientMapPropertyKey )
            && !( this.Properties[ StatelessVisualGridElementStyle.GradientMapPropertyKey ] ).Equals( this.DefaultGradientMap ) )
            return true;

         return false;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the GradientMap property is changed" )]
      public event EventHandler GradientMapChanged;
      /// <summary>
      /// The specific event is raised first, then OnStyleChanged.
      /// </summary>
      protected virtual void OnGradientMapChanged( EventArgs e )
      {
         if( this.GradientMapChanged != null )
            this.GradientMapChanged( this, e );

         this.OnStyleChanged( e );
      }

      /// <summary>
      /// XML surrogate for GradientMap. Its getter goes through the public property, so reading it
      /// runs the license check and may store the default map.
      /// </summary>
      [Browsable( false )]
      [System.Xml.Serialization.XmlElement( "GradientMap" )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
      public Xceed.Grid.XmlGradientMap XmlGradientMap
      {
         get
         {
            return new XmlGradientMap( this.GradientMap );
         }
         set
         {
            // Goes through the public setter, so the license check and the default-equal reset
            // rule both apply to deserialized maps.
            this.GradientMap = value.ToGradientMap();
         }
      }

      /// <summary>
      /// The XML form is written only when the map differs from its default.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeXmlGradientMap()
      {
         return this.ShouldSerializeGradientMap();
      }
      #endregion 


      //**************************
      // methods
      //**************************
      #region Public methods

      public override void Apply( GridElement element )
      {
         // The base class applies its own values first, and then the background and gradient
         // values are added here.
         base.Apply( element );

         // The VisualGridElement and MasterGrid casts are tested independently, so an element of
         // both types receives the values through each branch.
         VisualGridElement visualElement = element as VisualGridElement;
         if( visualElement != null )
         {
            #region Before setting the BackgroundImageAlignment/BackgroundImageStyle, ensures that the BackgroundImage is not null.

            // Only defined values are pushed, so undefined ones leave the element's current
            // settings unchanged.
            if( this.IsBackgroundImageDefined )
               visualElement.BackgroundImage = this.BackgroundImage;

            #endregion

			if( this.IsBackgroundImageAlignmentDefined )
				visualElement.BackgroundImageAlignment = this.BackgroundImageAlignment;

			if( this.IsBackgroundImageStyleDefined )
				visualElement.BackgroundImageStyle = this.BackgroundImageStyle;
			
			// Passes this style's own map instance, so the element and the style end up holding
			// the same GradientMap.
			if( this.IsGradientMapDefined )
               visualElement.SetGradientMapCore( this.GetGradientMapCore() );
         }

         // Same sequence as above, applied to a MasterGrid: image first, then alignment, style and
         // gradient map.
         MasterGrid grid = element as MasterGrid;
         if( grid != null )
         {
            #region Before setting the BackgroundImageAlignment/BackgroundImageStyle, ensures that the BackgroundImage is not null.

            if( this.IsBackgroundImageDefined )
               grid.BackgroundImage = this.BackgroundImage;

            #endregion

            if( this.IsBackgroundImageAlignmentDefined )
               grid.BackgroundImageAlignment = this.BackgroundImageAlignment;

            if( this.IsBackgroundImageStyleDefined )
               grid.BackgroundImageStyle = this.BackgroundImageStyle;

            if( this.IsGradientMapDefined )
               grid.SetGradientMapCore( this.GetGradientMapCore() );
         }
      }

      /// <summary>
      /// Applies the same four values, in the same order, to a GridControl after the base class has
      /// applied its own.
      /// </summary>
      public override void Apply( GridControl grid )
      {
         base.Apply( grid );

         #region Before setting the BackgroundImageAlignment/BackgroundImageStyle, ensures that the BackgroundImage is not null.

         // The cast routes the assignment to the Windows Forms Control.BackgroundImage member
         // rather than any member GridControl declares with that name.
         if( this.IsBackgroundImageDefined )
            ( ( System.Windows.Forms.Control )grid ).BackgroundImage = this.BackgroundImage;

         #endregion

         if( this.IsBackgroundImageAlignmentDefined )
            grid.BackgroundImageAlignment = this.BackgroundImageAlignment;

         if( this.IsBackgroundImageStyleDefined )
            grid.BackgroundImageStyle = this.BackgroundImageStyle;

         if( this.IsGradientMapDefined )
            grid.SetGradientMapCore( this.GetGradientMapCore() );
      }

      /// <summary>
      /// Delegates to the copy constructor, which clones a non-default gradient map.
      /// </summary>
      public override object Clone()
      {
         return new StatelessVisualGridElementStyle( this );
      }

      /// <summary>
      /// Compares effective values through the getters, so an undefined property equals one
      /// explicitly set to its default. Images compare by reference and gradient maps by Equals.
      /// The base comparison runs last.
      /// </summary>
      public override bool Equals( object obj )
      {
         StatelessVisualGridElementStyle visualObj = obj as StatelessVisualGridElementStyle;

         if( visualObj == null )
            return false;

         // GetGradientMapCore is used here so that comparing does not store a default map on
         // either style, as the public getter would.
         if( ( visualObj.BackgroundImage != this.BackgroundImage )
            || ( visualObj.BackgroundImageAlignment != this.BackgroundImageAlignment )
            || ( visualObj.BackgroundImageStyle != this.BackgroundImageStyle )
            || ( !( visualObj.GetGradientMapCore().Equals( this.GetGradientMapCore() ) ) ) )
            return false;

         return base.Equals( obj );
      }

      /// <summary>
      /// Combines effective values with XOR, matching what Equals compares. Equal styles therefore
      /// hash alike, provided GradientMap's hash agrees with its Equals.
      /// </summary>
      public override int GetHashCode()
      {
         int hashCode = base.GetHashCode();

         // A null image is skipped, because calling GetHashCode on it would throw.
         if( this.BackgroundImage != null )
            hashCode ^= this.BackgroundImage.GetHashCode();

         hashCode ^= this.BackgroundImageAlignment.GetHashCode();
         hashCode ^= this.BackgroundImageStyle.GetHashCode();
         hashCode ^= this.GetGradientMapCore().GetHashCode();

         return hashCode;
      }

      #endregion
   }
}
