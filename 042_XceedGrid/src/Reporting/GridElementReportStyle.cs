/*
 * Holds the printable appearance settings of one report element as a sparse property bag: each
 * setting is an entry in a lazily created LightHashtable, keyed by a private static object. A
 * missing entry means "not defined", and the getter then supplies a default. Assigning the
 * sentinel value for that default (Color.Empty, a null Font, or Default alignment) removes the
 * entry instead of storing it. Every property follows the same steps: a getter, an IsXDefined
 * test, a ResetX that removes the entry, a ShouldSerialize gate, and a Changed event raised only
 * when the stored entry really changes. Color and Font also have Xml-prefixed twins for
 * XmlSerializer. The ICustomTypeDescriptor members wrap each reflected property in an
 * EndUserPropertyDescriptor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.Collections;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
	public class GridElementReportStyle : ICloneable, ICustomTypeDescriptor
	{
		public GridElementReportStyle()
		{

		}

		/// <summary>
		/// Clones the source's dictionary with LightHashtable.Clone, so adding or removing entries
		/// on the copy does not affect the source. A source that never touched Properties yields a
		/// copy with no table either.
		/// </summary>
		protected GridElementReportStyle( GridElementReportStyle gridElementReportStyle )
		{
			m_properties = ( gridElementReportStyle.m_properties == null ) ? null : ( LightHashtable )gridElementReportStyle.m_properties.Clone();
		}

		#region BackColor Property

		/// <summary>
		/// Keys are distinct object instances compared by identity, so no two properties in this
		/// class, or in subclasses that declare their own keys, can share an entry.
		/// </summary>
		private static readonly object BackColorPropertyKey = new object();

		[Description( "The background color of this report element." )]
		[Category( "Appearance" )]
		[XmlIgnore]
		[EndUserDisplayName( "Background Color" )]
		public Color BackColor
		{
			get
			{
				// An undefined color reads as Color.Empty, which the setter also treats as
				// "reset", so the value read from an undefined style can be assigned back without
				// defining it.
				if( this.Properties.Contains( GridElementReportStyle.BackColorPropertyKey ) )
					return ( Color )this.Properties[ GridElementReportStyle.BackColorPropertyKey ];

				return Color.Empty;
			}
			set
			{
				// Color.Empty acts as the "undefined" sentinel: assigning it removes the entry,
				// and raises BackColorChanged only if an entry existed.
				if( value.IsEmpty )
				{
					this.ResetBackColor();
					return;
				}

				// Skips storing and the event when the same color is already stored. For example,
				// assigning Red twice raises BackColorChanged once.
				if( this.Properties.Contains( GridElementReportStyle.BackColorPropertyKey )
					&& ( ( Color )this.Properties[ GridElementReportStyle.BackColorPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.BackColorPropertyKey ] = value;

				this.OnBackColorChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsBackColorDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.BackColorPropertyKey ) );
			}
		}

		public void ResetBackColor()
		{
			if( this.Properties.Contains( GridElementReportStyle.BackColorPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.BackColorPropertyKey );
				// The event fires only when an entry was actually removed, so resetting an
				// undefined color is silent.
				this.OnBackColorChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeBackColor()
		{
			return this.IsBackColorDefined;
		}

		[Description( "Raised when the value of the BackColor property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler BackColorChanged;

		protected virtual void OnBackColorChanged( EventArgs e )
		{
			if( this.BackColorChanged != null )
				this.BackColorChanged( this, e );
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[XmlElement( "BackColor" )]
		public XmlColor XmlBackColor
		{
			get
			{
				// Always builds an XmlColor, even for Color.Empty. Whether it is written at all is
				// decided by ShouldSerializeXmlBackColor.
				return ( new XmlColor( this.BackColor ) );
			}
			set
			{
				// Routes through BackColor, so an empty color read from XML resets the property
				// instead of storing Empty.
				this.BackColor = value.ToColor();
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlBackColor()
		{
			return this.ShouldSerializeBackColor();
		}

		#endregion BackColor Property

		#region ClipPartialLine Property

		private static readonly object ClipPartialLinePropertyKey = new object();

		[Description( "Indicates if partial lines should be clipped." )]
		[Category( "Appearance" )]
		[EndUserBrowsable( false )]
		public bool ClipPartialLine
		{
            get
            {
                // Defaults to true when undefined. Only a stored false turns clipping off.
                return !this.Properties.Contains(GridElementReportStyle.ClipPartialLinePropertyKey) ||
                        (bool)this.Properties[GridElementReportStyle.ClipPartialLinePropertyKey];
            }
			set
			{
                // Compares against the stored entry, not the default. On an undefined style, a
                // first assignment of true stores it, marks the property defined and raises the
                // event, even though the value read stays true.
                if (this.Properties.Contains(GridElementReportStyle.ClipPartialLinePropertyKey) &&
                    ((bool)this.Properties[GridElementReportStyle.ClipPartialLinePropertyKey] == value))
                {
                    return;
                }

                this.Properties[GridElementReportStyle.ClipPartialLinePropertyKey] = value;

				this.OnClipPartialLineChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsClipPartialLineDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.ClipPartialLinePropertyKey ) );
			}
		}

		public void ResetClipPartialLine()
		{
			if( this.Properties.Contains( GridElementReportStyle.ClipPartialLinePropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.ClipPartialLinePropertyKey );
				this.OnClipPartialLineChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeClipPartialLine()
		{
			return this.IsClipPartialLineDefined;
		}

		[Description( "Raised when the value of the ClipPartialLine property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler ClipPartialLineChanged;

		protected virtual void OnClipPartialLineChanged( EventArgs e )
		{
			if( this.ClipPartialLineChanged != null )
				this.ClipPartialLineChanged( this, e );
		}

		#endregion ClipPartialLine Property

		#region Font Property

		private static readonly object FontPropertyKey = new object();

		[Description( "The font used for this report element." )]
		[Category( "Appearance" )]
		[XmlIgnore]
		[Localizable( true )]
		public Font Font
		{
			get
			{
				// An undefined font reads as null, meaning no font of this style's own.
				if( this.Properties.Contains( GridElementReportStyle.FontPropertyKey ) )
					return ( Font )this.Properties[ GridElementReportStyle.FontPropertyKey ];

				return null;
			}
			set
			{
				// Null acts as the reset sentinel, the same way Color.Empty does for the colors.
				if( value == null )
				{
					this.ResetFont();
					return;
				}

				// Compares the stored Font with the new one using ==, and stores and raises
				// FontChanged only when they differ.
				if( this.Properties.Contains( GridElementReportStyle.FontPropertyKey )
					&& ( ( Font )Properties[ GridElementReportStyle.FontPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.FontPropertyKey ] = value;

				this.OnFontChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsFontDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.FontPropertyKey ) );
			}
		}

		public void ResetFont()
		{
			if( this.Properties.Contains( GridElementReportStyle.FontPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.FontPropertyKey );
				this.OnFontChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeFont()
		{
			return this.IsFontDefined;
		}

		[Description( "Raised when the value of the Font property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler FontChanged;

		protected virtual void OnFontChanged( EventArgs e )
		{
			if( this.FontChanged != null )
				this.FontChanged( this, e );
		}

		/// <summary>
		/// IsNullable lets a null font be written as an explicit nil element.
		/// ShouldSerializeXmlFont, however, suppresses the element entirely when no font is
		/// defined.
		/// </summary>
		[XmlElement( "Font", IsNullable = true )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public XmlFont XmlFont
		{
			get
			{
				// Reads Font twice. Both reads return the same stored entry, since nothing changes
				// it between them.
				if( this.Font != null )
					return ( new XmlFont( this.Font ) );

				return null;
			}
			set
			{
				// A null XmlFont becomes a null Font, which the Font setter turns into a reset.
				this.Font = ( value == null ) ? null : value.ToFont();
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlFont()
		{
			return this.ShouldSerializeFont();
		}

		#endregion Font Property

		#region ForeColor Property

		private static readonly object ForeColorPropertyKey = new object();

		[Description( "The foreground color of this report element." )]
		[Category( "Appearance" )]
		[XmlIgnore]
		[EndUserDisplayName( "Font Color" )]
		public Color ForeColor
		{
			get
			{
				// Undefined reads as Color.Empty, the same as BackColor.
				if( this.Properties.Contains( GridElementReportStyle.ForeColorPropertyKey ) )
					return ( Color )this.Properties[ GridElementReportStyle.ForeColorPropertyKey ];

				return Color.Empty;
			}
			set
			{
				// Empty resets rather than stores, so assigning Color.Empty never leaves a
				// defined-but-empty entry behind.
				if( value.IsEmpty )
				{
					this.ResetForeColor();
					return;
				}

				if( this.Properties.Contains( GridElementReportStyle.ForeColorPropertyKey )
					&& ( ( Color )this.Properties[ GridElementReportStyle.ForeColorPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.ForeColorPropertyKey ] = value;

				this.OnForeColorChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsForeColorDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.ForeColorPropertyKey ) );
			}
		}

		public void ResetForeColor()
		{
			if( this.Properties.Contains( GridElementReportStyle.ForeColorPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.ForeColorPropertyKey );
				this.OnForeColorChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeForeColor()
		{
			return this.IsForeColorDefined;
		}

		[Description( "Raised when the value of the ForeColor property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler ForeColorChanged;

		protected virtual void OnForeColorChanged( EventArgs e )
		{
			if( this.ForeColorChanged != null )
				this.ForeColorChanged( this, e );
		}

		[XmlElement( "ForeColor" )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public XmlColor XmlForeColor
		{
			get
			{
				// Always produces an XmlColor, even when empty. ShouldSerializeXmlForeColor
				// decides whether it is emitted.
				return ( new XmlColor( this.ForeColor ) );
			}
			set
			{
				this.ForeColor = value.ToColor();
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlForeColor()
		{
			return this.ShouldSerializeForeColor();
		}

		#endregion ForeColor Property

		#region HorizontalAlignment Property

		private static readonly object HorizontalAlignmentPropertyKey = new object();

		[Description( "The horizontal alignment of this report element's content when the report is printed." )]
		[Category( "Appearance" )]
		[EndUserDisplayName( "Horizontal Alignment" )]
		[Localizable( true )]
		public Xceed.Grid.HorizontalAlignment HorizontalAlignment
		{
			get
			{
				if( this.Properties.Contains( GridElementReportStyle.HorizontalAlignmentPropertyKey ) )
					return ( Xceed.Grid.HorizontalAlignment )this.Properties[ GridElementReportStyle.HorizontalAlignmentPropertyKey ];

				// Default is both the value reported when undefined and the value whose assignment
				// removes the entry.
				return HorizontalAlignment.Default;
			}
			set
			{
				// Assigning Default clears any stored alignment. For example, setting Right then
				// Default leaves the property undefined and raises two change events.
				if( value == Xceed.Grid.HorizontalAlignment.Default )
				{
					this.ResetHorizontalAlignment();
					return;
				}

				if( this.Properties.Contains( GridElementReportStyle.HorizontalAlignmentPropertyKey )
					&& ( ( Xceed.Grid.HorizontalAlignment )this.Properties[ GridElementReportStyle.HorizontalAlignmentPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.HorizontalAlignmentPropertyKey ] = value;

				this.OnHorizontalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsHorizontalAlignmentDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.HorizontalAlignmentPropertyKey ) );
			}
		}

		public void ResetHorizontalAlignment()
		{
			if( this.Properties.Contains( GridElementReportStyle.HorizontalAlignmentPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.HorizontalAlignmentPropertyKey );
				this.OnHorizontalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeHorizontalAlignment()
		{
			return this.IsHorizontalAlignmentDefined;
		}

		[Description( "Raised when the value of the HorizontalAlignment property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler HorizontalAlignmentChanged;

		protected virtual void OnHorizontalAlignmentChanged( EventArgs e )
		{
			if( this.HorizontalAlignmentChanged != null )
				this.HorizontalAlignmentChanged( this, e );
		}

		#endregion HorizontalAlignment Property

		#region Trimming Property

		private static readonly object TrimmingPropertyKey = new object();

		[Description( "How text in this report element is trimmed if it exceeds the available space." )]
		[Category( "Appearance" )]
		[EndUserDisplayName( "Text Trimming Style" )]
		public System.Drawing.StringTrimming Trimming
		{
			get
			{
				if( this.Properties.Contains( GridElementReportStyle.TrimmingPropertyKey ) )
					return ( System.Drawing.StringTrimming )this.Properties[ GridElementReportStyle.TrimmingPropertyKey ];

				// Undefined trimming reads as EllipsisWord. Unlike the alignments, there is no
				// sentinel here: assigning EllipsisWord stores it and marks the property defined.
				return System.Drawing.StringTrimming.EllipsisWord;
			}
			set
			{
				// Compares with the stored entry only, so the first explicit assignment always
				// raises TrimmingChanged, even when it equals the default.
				if( this.Properties.Contains( GridElementReportStyle.TrimmingPropertyKey )
					&& ( ( System.Drawing.StringTrimming )this.Properties[ GridElementReportStyle.TrimmingPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.TrimmingPropertyKey ] = value;

				this.OnTrimmingChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsTrimmingDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.TrimmingPropertyKey ) );
			}
		}

		public void ResetTrimming()
		{
			if( this.Properties.Contains( GridElementReportStyle.TrimmingPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.TrimmingPropertyKey );
				this.OnTrimmingChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeTrimming()
		{
			return this.IsTrimmingDefined;
		}

		[Description( "Raised when the value of the Trimming property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler TrimmingChanged;

		protected virtual void OnTrimmingChanged( EventArgs e )
		{
			if( this.TrimmingChanged != null )
				this.TrimmingChanged( this, e );
		}

		#endregion Trimming Property

		#region VerticalAlignment Property

		private static readonly object VerticalAlignmentPropertyKey = new object();

		[Description( "The vertical alignment of this report element's content when the report is printed." )]
		[Category( "Appearance" )]
		[EndUserDisplayName( "Vertical Alignment" )]
		[Localizable( true )]
		public Xceed.Grid.VerticalAlignment VerticalAlignment
		{
			get
			{
				if( this.Properties.Contains( GridElementReportStyle.VerticalAlignmentPropertyKey ) )
					return ( Xceed.Grid.VerticalAlignment )this.Properties[ GridElementReportStyle.VerticalAlignmentPropertyKey ];

				// Undefined reads as Default, and assigning Default removes the entry, mirroring
				// HorizontalAlignment.
				return VerticalAlignment.Default;
			}
			set
			{
				if( value == Xceed.Grid.VerticalAlignment.Default )
				{
					this.ResetVerticalAlignment();
					return;
				}

				if( this.Properties.Contains( GridElementReportStyle.VerticalAlignmentPropertyKey )
					&& ( ( Xceed.Grid.VerticalAlignment )this.Properties[ GridElementReportStyle.VerticalAlignmentPropertyKey ] ) == value )
					return;

				this.Properties[ GridElementReportStyle.VerticalAlignmentPropertyKey ] = value;

				this.OnVerticalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsVerticalAlignmentDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.VerticalAlignmentPropertyKey ) );
			}
		}

		public void ResetVerticalAlignment()
		{
			if( this.Properties.Contains( GridElementReportStyle.VerticalAlignmentPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.VerticalAlignmentPropertyKey );
				this.OnVerticalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeVerticalAlignment()
		{
			return this.IsVerticalAlignmentDefined;
		}

		[Description( "Raised when the value of the VerticalAlignment property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler VerticalAlignmentChanged;

		protected virtual void OnVerticalAlignmentChanged( EventArgs e )
		{
			if( this.VerticalAlignmentChanged != null )
				this.VerticalAlignmentChanged( this, e );
		}

		#endregion VerticalAlignment Property

		#region Visible Property

		private static readonly object VisiblePropertyKey = new object();

		[Description( "Indicates whether the report element will be printed." )]
		[Category( "Appearance" )]
		[EndUserGlobalBrowsable( false )]
		public bool Visible
		{
			get
			{
				if( this.Properties.Contains( GridElementReportStyle.VisiblePropertyKey ) )
					return ( bool )this.Properties[ GridElementReportStyle.VisiblePropertyKey ];

				// When no entry is stored, the fallback comes from the virtual DefaultVisible, so
				// a subclass can change the default without touching the stored settings.
				return this.DefaultVisible;
			}
			set
			{
				// A stored value is compared, not the effective one. Assigning the default value
				// on an undefined style still stores it and raises VisibleChanged.
				if( this.Properties.Contains( GridElementReportStyle.VisiblePropertyKey ) 
					&& ( ( bool )this.Properties[ GridElementReportStyle.VisiblePropertyKey ] == value ) )
					return;

				this.Properties[ GridElementReportStyle.VisiblePropertyKey ] = value;

				this.OnVisibleChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsVisibleDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.VisiblePropertyKey ) );
			}
		}

		public void ResetVisible()
		{
			if( this.Properties.Contains( GridElementReportStyle.VisiblePropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.VisiblePropertyKey );
				this.OnVisibleChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeVisible()
		{
			return this.IsVisibleDefined;
		}

		/// <summary>
		/// Default for Visible when the property is undefined. It returns true here and can be
		/// overridden by subclasses.
		/// </summary>
		protected virtual bool DefaultVisible
		{
			get
			{
				return true;
			}
		}

		[Description( "Raised when the value of the Visible property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler VisibleChanged;

		protected virtual void OnVisibleChanged( EventArgs e )
		{
			if( this.VisibleChanged != null )
				this.VisibleChanged( this, e );
		}

		#endregion Visible Property

		#region WordWrap Property

		private static readonly object WordWrapPropertyKey = new object();

		[Description( "Indicates whether the text of the report element should be wrapped when the report is printed." )]
		[Category( "Appearance" )]
		[EndUserDisplayName( "Word Wrap" )]
		public bool WordWrap
		{
			get
			{
                // Wrapping defaults to true when undefined. Only a stored false disables it.
                return !this.Properties.Contains(GridElementReportStyle.WordWrapPropertyKey) ||
                       (bool)this.Properties[GridElementReportStyle.WordWrapPropertyKey];
			}
			set
			{
                // As with ClipPartialLine, a first assignment of true on an undefined style stores
                // the entry and raises WordWrapChanged even though the read value does not change.
                if (this.Properties.Contains(GridElementReportStyle.WordWrapPropertyKey) &&
                    ((bool)this.Properties[GridElementReportStyle.WordWrapPropertyKey] == value))
                {
                    return;
                }

                this.Properties[GridElementReportStyle.WordWrapPropertyKey] = value;

				this.OnWordWrapChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsWordWrapDefined
		{
			get
			{
				return ( this.Properties.Contains( GridElementReportStyle.WordWrapPropertyKey ) );
			}
		}

		public void ResetWordWrap()
		{
			if( this.Properties.Contains( GridElementReportStyle.WordWrapPropertyKey ) )
			{
				this.Properties.Remove( GridElementReportStyle.WordWrapPropertyKey );
				this.OnWordWrapChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeWordWrap()
		{
			return this.IsWordWrapDefined;
		}

		[Description( "Raised when the value of the WordWrap property is changed" )]
		[Category( "Property Changed" )]
		public event EventHandler WordWrapChanged;

		protected virtual void OnWordWrapChanged( EventArgs e )
		{
			if( this.WordWrapChanged != null )
				this.WordWrapChanged( this, e );
		}

		#endregion WordWrap Property

		/// <summary>
		/// Drops every setting at once by discarding the table. Unlike the individual Reset
		/// methods, it raises no Changed events. The next access through Properties creates an
		/// empty table.
		/// </summary>
		public void Reset()
		{
			m_properties = null;
		}

		/// <summary>
		/// Virtual so subclasses can return a copy of their own type. It uses the copy constructor,
		/// which clones the property table.
		/// </summary>
		public virtual object Clone()
		{
			return new GridElementReportStyle( this );
		}

		#region Protected Members

		/// <summary>
		/// Creates the table on first access, so even read-only calls such as IsBackColorDefined
		/// allocate it. All reads and writes of settings go through here, and never through
		/// m_properties directly, except in the copy constructor and Reset.
		/// </summary>
		protected IDictionary Properties
		{
			get
			{
				if( m_properties == null )
					m_properties = new LightHashtable();

				return m_properties;
			}
		}

		#endregion Protected Members

		#region ICustomTypeDescriptor Members

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			// Passing true as noCustomTypeDesc makes TypeDescriptor use reflection instead of
			// calling back into this ICustomTypeDescriptor implementation, which would recurse.
			return TypeDescriptor.GetConverter( this, true );
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes )
		{
			return TypeDescriptor.GetEvents( this, attributes, true );
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents( this, true );
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName( this, true );
		}

		object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
		{
			// Every property descriptor belongs to this object itself, including the wrapped
			// end-user descriptors.
			return this;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes( this, true );
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
		{
			// Reflected with noCustomTypeDesc set to true to avoid recursing into this method,
			// then each descriptor is wrapped in an EndUserPropertyDescriptor. The wrapped
			// collection is what property grids and other TypeDescriptor consumers see.
			PropertyDescriptorCollection standardProperties = TypeDescriptor.GetProperties( this, attributes, true );

			PropertyDescriptorCollection endUserProperties = new PropertyDescriptorCollection( null );

			foreach( PropertyDescriptor standardProperty in standardProperties )
			{
				endUserProperties.Add( new EndUserPropertyDescriptor( standardProperty ) );
			}

			return endUserProperties;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			// Same wrapping as the filtered overload, applied to the unfiltered list of reflected
			// properties.
			PropertyDescriptorCollection standardProperties = TypeDescriptor.GetProperties( this, true );

			PropertyDescriptorCollection endUserProperties = new PropertyDescriptorCollection( null );

			foreach( PropertyDescriptor standardProperty in standardProperties )
			{
				endUserProperties.Add( new EndUserPropertyDescriptor( standardProperty ) );
			}

			return endUserProperties;
		}

		object ICustomTypeDescriptor.GetEditor( Type editorBaseType )
		{
			return TypeDescriptor.GetEditor( this, editorBaseType, true );
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty( this, true );
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent( this, true );
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName( this, true );
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Sparse store of all defined settings, null until first use. Presence of a key is what
		/// the Is*Defined properties and the ShouldSerialize methods report.
		/// </summary>
		private LightHashtable m_properties;

		#endregion Private Members
	}
}
