/*
 * Holds a sparse set of appearance values: font, colors, clipping, wrapping, alignments, trimming
 * and a UI-style override. These can be copied onto a grid element or the grid control. Each value
 * lives in a lazily created hashtable under its own static key. A missing key means the value is
 * undefined, and the getter falls back to an overridable Default property. Setters store the
 * value, raise that property's changed event and then StyleChanged, while the Reset methods remove
 * the key. Apply first resets the target's style and then copies only the defined values; Clone
 * duplicates the table through the copy constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using Xceed.Utils.Collections;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid
{
   /// <summary>
   /// Each property comes with Is...Defined, Reset... and ShouldSerialize... members, so designers
   /// and serializers only persist values that were explicitly set. The IComponent members only
   /// keep a site and do no disposal work.
   /// </summary>
   [DefaultProperty( "BackColor" )]
   [DefaultEvent( "BackColorChanged" )]
   [ToolboxItem( false )]
   [DesignTimeVisible( false )]
   public class GridElementStyle : ICloneable, IComponent
   {
      #region Members

      /// <summary>
      /// Identity-only keys into the property table. A fresh object per property means no two keys
      /// can ever compare equal.
      /// </summary>
      private static readonly object FontPropertyKey = new object();
      private static readonly object ForeColorPropertyKey = new object();
      private static readonly object BackColorPropertyKey = new object();
      private static readonly object ClipPartialLinePropertyKey = new object();
      private static readonly object WordWrapPropertyKey = new object();
      private static readonly object HorizontalAlignmentPropertyKey = new object();
      private static readonly object VerticalAlignmentPropertyKey = new object();
      private static readonly object TrimmingPropertyKey = new object();
      private static readonly object OverrideUIStylePropertyKey = new object();

      /// <summary>
      /// Per-property handlers. Each On...Changed method invokes its own field and then calls
      /// OnStyleChanged, so a StyleChanged subscriber is told about every property change.
      /// </summary>
      private EventHandler m_fontChanged;
      private EventHandler m_foreColorChanged;
      private EventHandler m_backColorChanged;
      private EventHandler m_clipPartialLineChanged;
      private EventHandler m_wordWrapChanged;
      private EventHandler m_horizontalAlignmentChanged;
      private EventHandler m_verticalAlignmentChanged;
      private EventHandler m_trimmingChanged;
      private EventHandler m_overrideUIStyleChanged;
      private EventHandler m_styleChanged;
      /// <summary>
      /// Backing store for IComponent.Site.
      /// </summary>
      private ISite m_site;

      /// <summary>
      /// Null until the Properties getter first runs, and again after Reset. It holds only
      /// explicitly assigned values.
      /// </summary>
      private LightHashtable m_properties;

      #endregion

      #region Constructors

      /// <summary>
      /// Starts without a table, so every property reads its default until set.
      /// </summary>
      public GridElementStyle()
      {
      }

      /// <summary>
      /// The source must not be null. Its table is copied through LightHashtable.Clone, or left
      /// null when the source never created one. Event handlers and the site are not carried over
      /// to the new instance.
      /// </summary>
      protected GridElementStyle( GridElementStyle gridElementStyle )
      {
         m_properties = ( gridElementStyle.m_properties != null ) ? 
            (LightHashtable)gridElementStyle.m_properties.Clone() 
            : null;
      }

      #endregion

      #region Font: Font Property

      /// <summary>
      /// Get returns the stored font, or DefaultFont when none is stored. Assigning null goes
      /// through ResetFont instead of storing null, so null is never held in the table. Reassigning
      /// the font already stored returns early and raises no event.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Localizable( true )]
      [XmlIgnore]
      [AmbientValue( null )]
      [Description( "The grid element's font." )]
      public Font Font
      {
         get
         {
            if( this.Properties.Contains( FontPropertyKey ) )
            {
               return (Font)Properties[ FontPropertyKey ];
            }

            return this.DefaultFont;
         }
         set
         {

            if( value == null )
            {
               this.ResetFont();
            }
            else
            {
               if( this.Properties.Contains( FontPropertyKey ) && ( (Font)this.Properties[ FontPropertyKey ] == value ) )
               {
                  return;
               }

               // The value is stored before the event fires, so handlers already read the new font
               // through the getter.
               this.Properties[ FontPropertyKey ] = value;
               this.OnFontChanged( EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Fallback when no font is stored. It is null here, so Font and XmlFont return null on a
      /// plain instance unless a subclass overrides this.
      /// </summary>
      protected virtual Font DefaultFont
      {
         get
         {
            return null;
         }
      }

      /// <summary>
      /// True only when a font was explicitly set, even if that font equals DefaultFont.
      /// </summary>
      [Browsable( false )]
      [XmlIgnore]
      public bool IsFontDefined
      {
         get
         {
            return Properties.Contains( FontPropertyKey );
         }
      }

      /// <summary>
      /// Raises FontChanged, and through it StyleChanged, only when a stored font was actually
      /// removed. Calling it while the font is undefined does nothing.
      /// </summary>
      public void ResetFont()
      {
         if( this.Properties.Contains( FontPropertyKey ) )
         {
            // The key is removed before the event, so handlers see the default through the getter.
            this.Properties.Remove( FontPropertyKey );
            this.OnFontChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Only an explicitly set font is persisted; a value coming from DefaultFont is never written
      /// out.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeFont()
      {
         return this.IsFontDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the Font property is changed" )]
      public event EventHandler FontChanged
      {
         add
         {
            m_fontChanged += value;
         }
         remove
         {
            m_fontChanged -= value;
         }
      }

      /// <summary>
      /// Raises the property event before StyleChanged. An override must call the base method or
      /// StyleChanged stops firing for font changes.
      /// </summary>
      protected virtual void OnFontChanged( EventArgs e )
      {
         if( m_fontChanged != null )
         {
            m_fontChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region XmlFont Property

      /// <summary>
      /// XML surrogate for Font, which is marked XmlIgnore. The getter wraps the effective font,
      /// default included, and returns null when there is none. The setter converts back through
      /// ToFont, and a null surrogate resets the font.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [XmlElement( "Font", IsNullable = true )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public XmlFont XmlFont
      {
         get
         {
            if( this.Font != null )
            {
               return new XmlFont( this.Font );
            }

            return null;
         }
         set
         {
            this.Font = ( value == null ) ? null : value.ToFont();
         }
      }

      /// <summary>
      /// Ties output of the surrogate to whether Font itself is defined, so defaults are left out.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeXmlFont()
      {
         return this.ShouldSerializeFont();
      }

      #endregion

      #region ForeColor: Color Property

      /// <summary>
      /// Color.Empty is the reset value: assigning it removes the stored color rather than storing
      /// it. The getter then falls back to DefaultForeColor.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [XmlIgnore]
      [Description( "The foreground color of the grid element." )]
      public Color ForeColor
      {
         get
         {
            if( this.Properties.Contains( ForeColorPropertyKey ) )
            {
               return (Color)this.Properties[ ForeColorPropertyKey ];
            }

            return this.DefaultForeColor;
         }
         set
         {
            if( value.IsEmpty )
            {
               this.ResetForeColor();
            }
            else
            {
               // Color equality compares the whole structure, not just ARGB. For example,
               // Color.Red and Color.FromArgb(255, 0, 0) differ, so switching between them still
               // stores the value and raises the event.
               if( this.Properties.Contains( ForeColorPropertyKey ) && ( (Color)this.Properties[ ForeColorPropertyKey ] == value ) )
               {
                  return;
               }

               this.Properties[ ForeColorPropertyKey ] = value;
               this.OnForeColorChanged( EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Returns Color.Empty, so an undefined ForeColor reads as empty unless a subclass overrides
      /// this.
      /// </summary>
      protected virtual Color DefaultForeColor
      {
         get
         {
            return Color.Empty;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsForeColorDefined
      {
         get
         {
            return this.Properties.Contains( ForeColorPropertyKey );
         }
      }

      /// <summary>
      /// Raises ForeColorChanged only when a stored color was removed.
      /// </summary>
      public void ResetForeColor()
      {
         if( this.Properties.Contains( ForeColorPropertyKey ) )
         {
            this.Properties.Remove( ForeColorPropertyKey );
            this.OnForeColorChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeForeColor()
      {
         return this.IsForeColorDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ForeColor property is changed" )]
      public event EventHandler ForeColorChanged
      {
         add
         {
            m_foreColorChanged += value;
         }
         remove
         {
            m_foreColorChanged -= value;
         }
      }

      protected virtual void OnForeColorChanged( EventArgs e )
      {
         if( m_foreColorChanged != null )
         {
            m_foreColorChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region XmlForeColor Property

      /// <summary>
      /// Always wraps the effective color, even when undefined. Assigning an XmlColor whose color
      /// is empty goes through the ForeColor setter and so resets the property.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [XmlElement( "ForeColor" )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public XmlColor XmlForeColor
      {
         get
         {
            return new XmlColor( this.ForeColor );
         }
         set
         {
            this.ForeColor = value.ToColor();
         }
      }

      /// <summary>
      /// XML output of the surrogate follows whether ForeColor is defined, so the default color is
      /// not written.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeXmlForeColor()
      {
         return this.ShouldSerializeForeColor();
      }

      #endregion

      #region BackColor: Color Property

      /// <summary>
      /// Same storage rules as ForeColor: Color.Empty resets, an equal stored value is ignored, and
      /// anything else is stored and raises BackColorChanged.
      /// </summary>
      [Category( "Appearance" )]
      [ApplyToDesigner( true )]
      [XmlIgnore]
      [Description( "The background color of the grid element." )]
      public Color BackColor
      {
         get
         {
            if( this.Properties.Contains( BackColorPropertyKey ) )
            {
               return (Color)this.Properties[ BackColorPropertyKey ];
            }

            return this.DefaultBackColor;
         }
         set
         {
            if( value.IsEmpty )
            {
               this.ResetBackColor();
            }
            else
            {
               if( this.Properties.Contains( BackColorPropertyKey ) && ( (Color)this.Properties[ BackColorPropertyKey ] == value ) )
               {
                  return;
               }

               this.Properties[ BackColorPropertyKey ] = value;
               this.OnBackColorChanged( EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Returns Color.Empty, so an undefined BackColor reads as empty unless overridden.
      /// </summary>
      protected virtual Color DefaultBackColor
      {
         get
         {
            return Color.Empty;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsBackColorDefined
      {
         get
         {
            return Properties.Contains( BackColorPropertyKey );
         }
      }

      public void ResetBackColor()
      {
         if( this.Properties.Contains( BackColorPropertyKey ) )
         {
            this.Properties.Remove( BackColorPropertyKey );
            this.OnBackColorChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeBackColor()
      {
         return this.IsBackColorDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the BackColor property is changed" )]
      public event EventHandler BackColorChanged
      {
         add
         {
            m_backColorChanged += value;
         }
         remove
         {
            m_backColorChanged -= value;
         }
      }

      /// <summary>
      /// Unlike the other On...Changed methods, this passes EventArgs.Empty to OnStyleChanged
      /// instead of forwarding e.
      /// </summary>
      protected virtual void OnBackColorChanged( EventArgs e )
      {
         if( m_backColorChanged != null )
         {
            m_backColorChanged( this, e );
         }

         this.OnStyleChanged( EventArgs.Empty );
      }

      #endregion

      #region XmlBackColor Property

      /// <summary>
      /// Works like XmlForeColor: an empty color read back from XML resets BackColor instead of
      /// storing it.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [XmlElement( "BackColor" )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public XmlColor XmlBackColor
      {
         get
         {
            return new XmlColor( this.BackColor );
         }
         set
         {
            this.BackColor = value.ToColor();
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeXmlBackColor()
      {
         return this.ShouldSerializeBackColor();
      }

      #endregion

      #region ClipPartialLine: bool Property

      /// <summary>
      /// Booleans have no reset value. Assigning true while undefined still stores true and raises
      /// the event, so the property becomes defined and serializable even though it equals the
      /// default. Only ResetClipPartialLine returns it to undefined.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Description( "Indicates if partial lines should be clipped." )]
      public bool ClipPartialLine
      {
         get
         {
            if( this.Properties.Contains( ClipPartialLinePropertyKey ) )
            {
               return (bool)this.Properties[ ClipPartialLinePropertyKey ];
            }

            return this.DefaultClipPartialLine;
         }
         set
         {
            if( this.Properties.Contains( ClipPartialLinePropertyKey ) && ( (bool)this.Properties[ ClipPartialLinePropertyKey ] == value ) )
            {
               return;
            }

            this.Properties[ ClipPartialLinePropertyKey ] = value;
            this.OnClipPartialLineChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// An undefined ClipPartialLine reads as true.
      /// </summary>
      protected virtual bool DefaultClipPartialLine
      {
         get
         {
            return true;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsClipPartialLineDefined
      {
         get
         {
            return Properties.Contains( ClipPartialLinePropertyKey );
         }
      }

      public void ResetClipPartialLine()
      {
         if( this.Properties.Contains( ClipPartialLinePropertyKey ) )
         {
            this.Properties.Remove( ClipPartialLinePropertyKey );
            this.OnClipPartialLineChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeClipPartialLine()
      {
         return this.IsClipPartialLineDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the ClipPartialLine property is changed" )]
      public event EventHandler ClipPartialLineChanged
      {
         add
         {
            m_clipPartialLineChanged += value;
         }
         remove
         {
            m_clipPartialLineChanged -= value;
         }
      }

      protected virtual void OnClipPartialLineChanged( EventArgs e )
      {
         if( m_clipPartialLineChanged != null )
         {
            m_clipPartialLineChanged( this, e );
         }
         this.OnStyleChanged( e );
      }

      #endregion

      #region WordWrap: bool Property

      /// <summary>
      /// Follows the same rules as ClipPartialLine; when undefined it reads DefaultWordWrap, which
      /// is true here.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Description( "Indicates if the text of the grid element should be wrapped." )]
      public bool WordWrap
      {
         get
         {
            if( this.Properties.Contains( WordWrapPropertyKey ) )
            {
               return (bool)this.Properties[ WordWrapPropertyKey ];
            }

            return this.DefaultWordWrap;
         }
         set
         {
            if( this.Properties.Contains( WordWrapPropertyKey ) && ( (bool)this.Properties[ WordWrapPropertyKey ] == value ) )
            {
               return;
            }

            this.Properties[ WordWrapPropertyKey ] = value;
            this.OnWordWrapChanged( EventArgs.Empty );
         }
      }

      protected virtual bool DefaultWordWrap
      {
         get
         {
            return true;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsWordWrapDefined
      {
         get
         {
            return Properties.Contains( WordWrapPropertyKey );
         }
      }

      public void ResetWordWrap()
      {
         if( this.Properties.Contains( WordWrapPropertyKey ) )
         {
            this.Properties.Remove( WordWrapPropertyKey );
            this.OnWordWrapChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeWordWrap()
      {
         return this.IsWordWrapDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the WordWrap property is changed" )]
      public event EventHandler WordWrapChanged
      {
         add
         {
            m_wordWrapChanged += value;
         }
         remove
         {
            m_wordWrapChanged -= value;
         }
      }

      protected virtual void OnWordWrapChanged( EventArgs e )
      {
         if( m_wordWrapChanged != null )
         {
            m_wordWrapChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region HorizontalAlignment: HorizontalAlignment Property

      /// <summary>
      /// HorizontalAlignment.Default acts as the reset value and is never stored. Any other member
      /// is stored, and raises HorizontalAlignmentChanged when it differs from the stored one.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Localizable( true )]
      [AmbientValue( HorizontalAlignment.Default )]
      [Description( "The horizontal alignment of the grid element's content." )]
      public HorizontalAlignment HorizontalAlignment
      {
         get
         {
            if( this.Properties.Contains( HorizontalAlignmentPropertyKey ) )
            {
               return (HorizontalAlignment)this.Properties[ HorizontalAlignmentPropertyKey ];
            }

            return this.DefaultHorizontalAlignment;
         }
         set
         {
            if( value == HorizontalAlignment.Default )
            {
               this.ResetHorizontalAlignment();
            }
            else
            {
               if( this.Properties.Contains( HorizontalAlignmentPropertyKey ) && ( (HorizontalAlignment)this.Properties[ HorizontalAlignmentPropertyKey ] == value ) )
               {
                  return;
               }

               this.Properties[ HorizontalAlignmentPropertyKey ] = value;
               this.OnHorizontalAlignmentChanged( EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Returns Default, so an undefined alignment reads as HorizontalAlignment.Default.
      /// </summary>
      protected virtual HorizontalAlignment DefaultHorizontalAlignment
      {
         get
         {
            return HorizontalAlignment.Default;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsHorizontalAlignmentDefined
      {
         get
         {
            return Properties.Contains( HorizontalAlignmentPropertyKey );
         }
      }

      public void ResetHorizontalAlignment()
      {
         if( this.Properties.Contains( HorizontalAlignmentPropertyKey ) )
         {
            this.Properties.Remove( HorizontalAlignmentPropertyKey );
            this.OnHorizontalAlignmentChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeHorizontalAlignment()
      {
         return this.IsHorizontalAlignmentDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the HorizontalAlignment property is changed" )]
      public event EventHandler HorizontalAlignmentChanged
      {
         add
         {
            m_horizontalAlignmentChanged += value;
         }
         remove
         {
            m_horizontalAlignmentChanged -= value;
         }
      }

      protected virtual void OnHorizontalAlignmentChanged( EventArgs e )
      {
         if( m_horizontalAlignmentChanged != null )
         {
            m_horizontalAlignmentChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region VerticalAlignment: VerticalAlignment Property

      /// <summary>
      /// VerticalAlignment.Default resets the property in the same way. Any other member is stored,
      /// and the event is raised only when the value changes.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Localizable( true )]
      [AmbientValue( VerticalAlignment.Default )]
      [Description( "The vertical alignment of the grid element's content when it is printed in a report." )]
      public VerticalAlignment VerticalAlignment
      {
         get
         {
            if( this.Properties.Contains( VerticalAlignmentPropertyKey ) )
            {
               return (VerticalAlignment)this.Properties[ VerticalAlignmentPropertyKey ];
            }

            return this.DefaultVerticalAlignment;
         }
         set
         {
            if( value == VerticalAlignment.Default )
            {
               this.ResetVerticalAlignment();
            }
            else
            {
               if( this.Properties.Contains( VerticalAlignmentPropertyKey ) && ( (VerticalAlignment)this.Properties[ VerticalAlignmentPropertyKey ] == value ) )
               {
                  return;
               }

               this.Properties[ VerticalAlignmentPropertyKey ] = value;
               this.OnVerticalAlignmentChanged( EventArgs.Empty );
            }
         }
      }

      protected virtual VerticalAlignment DefaultVerticalAlignment
      {
         get
         {
            return VerticalAlignment.Default;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsVerticalAlignmentDefined
      {
         get
         {
            return Properties.Contains( VerticalAlignmentPropertyKey );
         }
      }

      public void ResetVerticalAlignment()
      {
         if( this.Properties.Contains( VerticalAlignmentPropertyKey ) )
         {
            this.Properties.Remove( VerticalAlignmentPropertyKey );
            this.OnVerticalAlignmentChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeVerticalAlignment()
      {
         return this.IsVerticalAlignmentDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the VerticalAlignment property is changed" )]
      public event EventHandler VerticalAlignmentChanged
      {
         add
         {
            m_verticalAlignmentChanged += value;
         }
         remove
         {
            m_verticalAlignmentChanged -= value;
         }
      }

      protected virtual void OnVerticalAlignmentChanged( EventArgs e )
      {
         if( m_verticalAlignmentChanged != null )
         {
            m_verticalAlignmentChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region Trimming: StringTrimming Property

      /// <summary>
      /// Like the boolean properties, this has no reset value. Undefined reads as
      /// StringTrimming.EllipsisWord, but assigning EllipsisWord explicitly still makes the
      /// property defined.
      /// </summary>
      [ApplyToDesigner( true )]
      [Category( "Appearance" )]
      [Description( "Indicates how text displayed in cells will be trimmed when it exceeds the edges of the layout rectangle. " )]
      public StringTrimming Trimming
      {
         get
         {
            if( this.Properties.Contains( TrimmingPropertyKey ) )
            {
               return (StringTrimming)this.Properties[ TrimmingPropertyKey ];
            }

            return this.DefaultTrimming;
         }
         set
         {
            if( this.Properties.Contains( TrimmingPropertyKey ) && ( (StringTrimming)this.Properties[ TrimmingPropertyKey ] == value ) )
            {
               return;
            }

            this.Properties[ TrimmingPropertyKey ] = value;
            this.OnTrimmingChanged( EventArgs.Empty );
         }
      }

      protected virtual StringTrimming DefaultTrimming
      {
         get
         {
            return StringTrimming.EllipsisWord;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsTrimmingDefined
      {
         get
         {
            return Properties.Contains( TrimmingPropertyKey );
         }
      }

      public void ResetTrimming()
      {
         if( this.Properties.Contains( TrimmingPropertyKey ) )
         {
            this.Properties.Remove( TrimmingPropertyKey );
            this.OnTrimmingChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeTrimming()
      {
         return this.IsTrimmingDefined;
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the Trimming property is changed" )]
      public event EventHandler TrimmingChanged
      {
         add
         {
            m_trimmingChanged += value;
         }
         remove
         {
            m_trimmingChanged -= value;
         }
      }

      protected virtual void OnTrimmingChanged( EventArgs e )
      {
         if( m_trimmingChanged != null )
         {
            m_trimmingChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      #region OverrideUIStyle: bool Property

      /// <summary>
      /// Undefined reads as false. Assigning false explicitly still stores it, so
      /// IsOverrideUIStyleDefined becomes true and Apply will copy false onto the target.
      /// </summary>
      [Category( "Behavior" )]
      [Description( "Indicates whether the UIStyle of the GridControl will be overridden." )]
      public bool OverrideUIStyle
      {
         get
         {
            if( this.Properties.Contains( OverrideUIStylePropertyKey ) )
            {
               return (bool)this.Properties[ OverrideUIStylePropertyKey ];
            }

            return this.DefaultOverrideUIStyle;
         }
         set
         {
            if( this.Properties.Contains( OverrideUIStylePropertyKey ) && ( (bool)this.Properties[ OverrideUIStylePropertyKey ] == value ) )
            {
               return;
            }

            this.Properties[ OverrideUIStylePropertyKey ] = value;
            this.OnOverrideUIStyleChanged( EventArgs.Empty );
         }
      }

      protected virtual bool DefaultOverrideUIStyle
      {
         get
         {
            return false;
         }
      }

      [Browsable( false )]
      [XmlIgnore]
      public bool IsOverrideUIStyleDefined
      {
         get
         {
            return Properties.Contains( OverrideUIStylePropertyKey );
         }
      }

      public void ResetOverrideUIStyle()
      {
         if( this.Properties.Contains( OverrideUIStylePropertyKey ) )
         {
            this.Properties.Remove( OverrideUIStylePropertyKey );
            this.OnOverrideUIStyleChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public bool ShouldSerializeOverrideUIStyle()
      {
         // Reads the table directly; the result is the same as IsOverrideUIStyleDefined.
         return this.Properties.Contains( OverrideUIStylePropertyKey );
      }

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the OverrideUIStyle property is changed" )]
      public event EventHandler OverrideUIStyleChanged
      {
         add
         {
            m_overrideUIStyleChanged += value;
         }
         remove
         {
            m_overrideUIStyleChanged -= value;
         }
      }

      protected virtual void OnOverrideUIStyleChanged( EventArgs e )
      {
         if( m_overrideUIStyleChanged != null )
         {
            m_overrideUIStyleChanged( this, e );
         }

         this.OnStyleChanged( e );
      }

      #endregion

      /// <summary>
      /// Aggregate event raised after each per-property event and by Reset, so one subscription
      /// observes every change.
      /// </summary>
      [Category( "Property Changed" )]
      [Description( "Raised when the value of any visual property has been changed." )]
      public event EventHandler StyleChanged
      {
         add
         {
            m_styleChanged += value;
         }
         remove
         {
            m_styleChanged -= value;
         }
      }

      /// <summary>
      /// Last step of every change notification. It does not fire when a setter or reset finds
      /// nothing to change.
      /// </summary>
      protected virtual void OnStyleChanged( EventArgs e )
      {
         if( m_styleChanged != null )
         {
            m_styleChanged( this, e );
         }
      }

      #region IComponent Members

      /// <summary>
      /// Handlers are discarded, so subscribers to Disposed are never called.
      /// </summary>
      event EventHandler IComponent.Disposed
      {
         add
         {
         }
         remove
         {
         }
      }

      /// <summary>
      /// Holds whatever site a designer assigns; nothing else in this class reads it.
      /// </summary>
      ISite IComponent.Site
      {
         get
         {
            return m_site;
         }
         set
         {
            m_site = value;
         }
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Does nothing and does not raise Disposed.
      /// </summary>
      void IDisposable.Dispose()
      {
      }

      #endregion

      /// <summary>
      /// Drops the whole table at once, so every property becomes undefined. Only StyleChanged is
      /// raised, not the per-property events, and it fires even when nothing was defined. The next
      /// access to Properties creates a new empty table.
      /// </summary>
      public void Reset()
      {
         m_properties = null;

         this.OnStyleChanged( EventArgs.Empty );
      }

      /// <summary>
      /// Throws ArgumentNullException for a null element. Undefined properties keep whatever
      /// ResetStyle gave the target. For example, a style with only BackColor set leaves the row's
      /// font and alignments at their reset state.
      /// </summary>
      public virtual void Apply( GridElement element )
      {
         if( element == null )
            throw new ArgumentNullException( "element" );

         // Resetting first makes Apply replace earlier style values rather than merge with them.
         element.ResetStyle();

         CellRow cr = element as CellRow;

         // A CellRow's cells are cleared too, so cell-level values set earlier do not remain after
         // the row receives the new style.
         if( cr != null )
         {
            foreach( Cell c in cr.Cells )
            {
               c.ResetStyle();
            }
         }

         // Each Is...Defined guard keeps defaults off the target. Copying Font unguarded would
         // push DefaultFont, which may be null.
         if( this.IsFontDefined )
            element.Font = this.Font;

         if( this.IsForeColorDefined )
            element.ForeColor = this.ForeColor;

         if( this.IsBackColorDefined )
            element.BackColor = this.BackColor;

         if( this.IsClipPartialLineDefined )
            element.ClipPartialLine = this.ClipPartialLine;

         if( this.IsWordWrapDefined )
            element.WordWrap = this.WordWrap;

         if( this.IsHorizontalAlignmentDefined )
            element.HorizontalAlignment = this.HorizontalAlignment;

         if( this.IsVerticalAlignmentDefined )
            element.VerticalAlignment = this.VerticalAlignment;

         if( this.IsTrimmingDefined )
            element.Trimming = this.Trimming;

         if( this.IsOverrideUIStyleDefined )
            element.OverrideUIStyle = this.OverrideUIStyle;
      }

      /// <summary>
      /// Same sequence as the element overload: throw on null, reset, then copy only the defined
      /// values. There is no per-cell pass.
      /// </summary>
      public virtual void Apply( GridControl grid )
      {
         if( grid == null )
            throw new ArgumentNullException( "grid" );

         grid.ResetStyle();

         if( this.IsFontDefined )
            grid.Font = this.Font;

         if( this.IsForeColorDefined )
            grid.ForeColor = this.ForeColor;

         if( this.IsBackColorDefined )
            grid.BackColor = this.BackColor;

         if( this.IsClipPartialLineDefined )
            grid.ClipPartialLine = this.ClipPartialLine;

         if( this.IsWordWrapDefined )
            grid.WordWrap = this.WordWrap;

         if( this.IsHorizontalAlignmentDefined )
            grid.HorizontalAlignment = this.HorizontalAlignment;

         if( this.IsVerticalAlignmentDefined )
            grid.VerticalAlignment = this.VerticalAlignment;

         if( this.IsTrimmingDefined )
            grid.Trimming = this.Trimming;

         if( this.IsOverrideUIStyleDefined )
           grid.OverrideUIStyle = this.OverrideUIStyle;
      }

      #region ICloneable Members

      /// <summary>
      /// Builds a base GridElementStyle through the copy constructor, so a subclass gets its own
      /// type back only if it overrides this.
      /// </summary>
      public virtual object Clone()
      {
         return new GridElementStyle( this );
      }

      #endregion

      /// <summary>
      /// Because the table is created on first access, any getter, Is...Defined check or
      /// ShouldSerialize call can allocate it. It is protected so subclasses read and write the
      /// same store.
      /// </summary>
      protected System.Collections.IDictionary Properties
      {
         get
         {
            if( m_properties == null )
            {
               // We do not want to synchronize the properties, because we would be 
               // using a SyncronizedHashtable with the GridElement.QueryStyle method 
               // of the GridElement objects that call this method a lot. Not only would 
               // this cause a big overhead, there is no need for it.
               m_properties = new LightHashtable();
            }

            return m_properties;
         }
      }

      /// <summary>
      /// Compares effective values through the getters, so an undefined property matches a defined
      /// one that holds the default value. Null or a non-GridElementStyle argument returns false,
      /// and so does any differing value. When all values match, the result comes from the base
      /// object comparison.
      /// </summary>
      public override bool Equals( object obj )
      {
         GridElementStyle gridElementStyle = obj as GridElementStyle;

         if( gridElementStyle == null )
         {
            return false;
         }

         if( ( ( gridElementStyle.BackColor != this.BackColor )
            || ( gridElementStyle.ForeColor != this.ForeColor )
            || ( gridElementStyle.Font != this.Font )
            || ( gridElementStyle.HorizontalAlignment != this.HorizontalAlignment )
            || ( gridElementStyle.VerticalAlignment != this.VerticalAlignment )
            || ( gridElementStyle.ClipPartialLine != this.ClipPartialLine )
            || ( gridElementStyle.Trimming != this.Trimming )
            || ( gridElementStyle.WordWrap != this.WordWrap )
             || ( gridElementStyle.OverrideUIStyle != this.OverrideUIStyle ) ) )
         {
            return false;
         }

         return base.Equals( obj );
      }

      public override int GetHashCode()
      {
         // XOR does not depend on order, so swapping the BackColor and ForeColor values yields the
         // same hash.
         int hashCode = BackColor.GetHashCode()
            ^ ForeColor.GetHashCode();

         // Font is the only reference value and can be null when neither stored nor defaulted, so
         // it is skipped then. Every value is read through its getter, so defaults contribute too.
         if( this.Font != null )
         {
            hashCode ^= this.Font.GetHashCode();
         }

         hashCode ^= this.HorizontalAlignment.GetHashCode()
            ^ this.VerticalAlignment.GetHashCode()
                ^ Trimming.GetHashCode()
                ^ WordWrap.GetHashCode()
            ^ ClipPartialLine.GetHashCode()
            ^ OverrideUIStyle.GetHashCode();

         return hashCode;
      }
   }
}
