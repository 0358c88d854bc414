/*
 * Holds the printing appearance of one grid element in a report as a sparse set of optional
 * values. Each of the nine styled properties is stored in a lazily created LightHashtable only
 * once it is assigned, and a missing entry makes the getter return a fixed default. Every one of
 * them follows the same pattern: a getter, a setter that ignores unchanged values, IsXDefined,
 * ResetX, ShouldSerializeX and an XChanged event raised on each real change. Colors and the font
 * reach XML through XmlColor and XmlFont wrapper properties. Acting as its own type descriptor,
 * the class hands property grids each property wrapped in an EndUserPropertyDescriptor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Security.Permissions;
using System.Xml.Serialization;
using Xceed.Grid;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.Collections;
using Xceed.Utils.Drawing.Toolkit;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
	public class GridElementReportStyle : ICloneable, ICustomTypeDescriptor
	{
		public GridElementReportStyle()
		{
		}

		/// <summary>
		/// Copies only the stored values by cloning the table; event handlers are not carried over,
		/// so the copy starts with no subscribers. A source with no table yields a copy with none.
		/// </summary>
		protected GridElementReportStyle( GridElementReportStyle gridElementReportStyle )
		{
			m_properties = ( gridElementReportStyle.m_properties != null ) ? ( LightHashtable )gridElementReportStyle.m_properties.Clone() : null;
		}

		/// <summary>
		/// Drops every stored value in one step without raising any XChanged event, so listeners
		/// are not told that properties fell back to their defaults.
		/// </summary>
		public void Reset()
		{
			m_properties = null;
		}

		#region Background Color

		/// <summary>
		/// Unset reads as Color.Empty, so callers cannot tell "not set" from the getter alone;
		/// IsBackColorDefined answers that.
		/// </summary>
		[EndUserDisplayName( "Background Color" )]
		[Category( "Appearance" )]
		[Description( "The background color of this report element." )]
		[XmlIgnore]
		public Color BackColor
		{
			get
			{
				if( this.Properties.Contains( BackColorPropertyKey ) )
					return ( Color )this.Properties[ BackColorPropertyKey ];

				return Color.Empty;
			}
			set
			{
				// Color.Empty is the "unset" marker: assigning it removes the entry instead of
				// storing Empty, so IsBackColorDefined turns false and BackColorChanged fires only
				// if a value had been stored.
				if( value.IsEmpty )
				{
					this.ResetBackColor();
					return;
				}

				// Assigning the color already stored is a no-op, so BackColorChanged fires only on
				// an actual change.
				if( this.Properties.Contains( BackColorPropertyKey ) && ( ( Color )this.Properties[ BackColorPropertyKey ] == value ) )
					return;

				this.Properties[ BackColorPropertyKey ] = value;
				this.OnBackColorChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsBackColorDefined
		{
			get
			{
				return this.Properties.Contains( BackColorPropertyKey );
			}
		}

		/// <summary>
		/// Raises BackColorChanged only when an entry was actually removed; resetting an unset
		/// color does nothing.
		/// </summary>
		public void ResetBackColor()
		{
			if( this.Properties.Contains( BackColorPropertyKey ) )
			{
				this.Properties.Remove( BackColorPropertyKey );
				this.OnBackColorChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Private, yet still found by the ShouldSerialize naming pattern; only explicitly set
		/// colors are written.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return this.IsBackColorDefined;
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the BackColor property is changed" )]
		public event EventHandler BackColorChanged;

		/// <summary>
		/// Virtual so derived styles can react to the change; the null check skips raising when
		/// nobody subscribed.
		/// </summary>
		protected virtual void OnBackColorChanged( EventArgs e )
		{
			if( this.BackColorChanged != null )
				this.BackColorChanged( this, e );
		}

		#endregion

		#region XmlBackColor Property

		/// <summary>
		/// XML-facing twin of BackColor, which is XmlIgnore'd. Reads wrap the current color in an
		/// XmlColor, and writes go through the BackColor setter, so a deserialized empty color
		/// resets instead of being stored.
		/// </summary>
		[XmlElement( "BackColor" )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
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

		/// <summary>
		/// Public so XML serialization can consult it; it defers to the BackColor rule, so the
		/// element is written only when a color was set.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlBackColor()
		{
			return this.ShouldSerializeBackColor();
		}
		
		#endregion

		#region ClipPartialLine Property

		/// <summary>
		/// Has no sentinel value: the setter always stores, so even assigning the default true
		/// makes the property defined. Only ResetClipPartialLine removes it.
		/// </summary>
		[EndUserBrowsable( false )]
		[Category( "Appearance" )]
		[Description( "Indicates if partial lines should be clipped." )]
		public bool ClipPartialLine
		{
			get
			{
				// The stored value wins; with nothing stored the default is true.
				if( this.Properties.Contains( ClipPartialLinePropertyKey ) )
					return ( bool )this.Properties[ ClipPartialLinePropertyKey ];

				return true;
			}
			set
			{
				if( this.Properties.Contains( ClipPartialLinePropertyKey ) && ( ( bool )this.Properties[ ClipPartialLinePropertyKey ] == value ) )
					return;

				this.Properties[ ClipPartialLinePropertyKey ] = value;
				this.OnClipPartialLineChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsClipPartialLineDefined
		{
			get
			{
				return this.Properties.Contains( ClipPartialLinePropertyKey );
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
		public event EventHandler ClipPartialLineChanged;

		protected virtual void OnClipPartialLineChanged( EventArgs e )
		{
			if( this.ClipPartialLineChanged != null )
				this.ClipPartialLineChanged( this, e );
		}

		#endregion

		#region Font Property

		/// <summary>
		/// Unset reads as null. No default font is substituted here, so consumers must handle null.
		/// </summary>
		[Localizable( true )]
		[Category( "Appearance" )]
		[Description( "The font used for this report element." )]
		[XmlIgnore]
		public Font Font
		{
			get
			{
				if( this.Properties.Contains( FontPropertyKey ) )
					return ( Font )this.Properties[ FontPropertyKey ];

				return null;
			}
			set
			{
				// Null is the "unset" marker: assigning null removes the stored font rather than
				// storing null.
				if( value == null )
				{
					this.ResetFont();
					return;
				}

				if( this.Properties.Contains( FontPropertyKey ) && ( ( Font )this.Properties[ FontPropertyKey ] == value ) )
					return;

				// The Font instance is stored as given, not copied, so the style and the caller
				// refer to the same object.
				this.Properties[ FontPropertyKey ] = value;
				this.OnFontChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsFontDefined
		{
			get
			{
				return this.Properties.Contains( FontPropertyKey );
			}
		}

		public void ResetFont()
		{
			if( this.Properties.Contains( FontPropertyKey ) )
			{
				this.Properties.Remove( FontPropertyKey );
				this.OnFontChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeFont()
		{
			return this.IsFontDefined;
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the Font property is changed" )]
		public event EventHandler FontChanged;

		protected virtual void OnFontChanged( EventArgs e )
		{
			if( this.FontChanged != null )
				this.FontChanged( this, e );
		}
		
		#endregion

		#region XmlFont Property

		/// <summary>
		/// XML-facing twin of Font. IsNullable lets an unset font be written as an explicit nil
		/// element, and reading nil back goes through the Font setter, which resets the font.
		/// </summary>
		[XmlElement( "Font", IsNullable = true )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public XmlFont XmlFont
		{
			get
			{
				if( this.Font != null )
					return new XmlFont( this.Font );

				return null;
			}
			set
			{
				// Null maps to a null Font, so the setter's reset path handles a nil element.
				this.Font = ( value == null ) ? null : value.ToFont();
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlFont()
		{
			return this.ShouldSerializeFont();
		}
		
		#endregion

		#region ForeColor Property

		/// <summary>
		/// Shown to end users as "Font Color"; like BackColor, it uses Color.Empty as the unset
		/// value, and assigning Empty resets it.
		/// </summary>
		[EndUserDisplayName( "Font Color" )]
		[Category( "Appearance" )]
		[Description( "The foreground color of this report element." )]
		[XmlIgnore]
		public Color ForeColor
		{
			get
			{
				if( this.Properties.Contains( ForeColorPropertyKey ) )
					return ( Color )this.Properties[ ForeColorPropertyKey ];

				return Color.Empty;
			}
			set
			{
				if( value.IsEmpty )
				{
					this.ResetForeColor();
					return;
				}

				if( this.Properties.Contains( ForeColorPropertyKey ) && ( ( Color )this.Properties[ ForeColorPropertyKey ] == value ) )
					return;

				this.Properties[ ForeColorPropertyKey ] = value;
				this.OnForeColorChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsForeColorDefined
		{
			get
			{
				return this.Properties.Contains( ForeColorPropertyKey );
			}
		}

		public void ResetForeColor()
		{
			if( this.Properties.Contains( ForeColorPropertyKey ) )
			{
				this.Properties.Remove( ForeColorPropertyKey );
				this.OnForeColorChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeForeColor()
		{
			return this.IsForeColorDefined;
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ForeColor property is changed" )]
		public event EventHandler ForeColorChanged;

		protected virtual void OnForeColorChanged( EventArgs e )
		{
			if( this.ForeColorChanged != null )
				this.ForeColorChanged( this, e );
		}
		
		#endregion

		#region XmlForeColor Property

		/// <summary>
		/// XML-facing twin of ForeColor, serialized under the element name "ForeColor"; writes
		/// route through the ForeColor setter and its Empty handling.
		/// </summary>
		[XmlElement( "ForeColor" )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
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

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeXmlForeColor()
		{
			return ShouldSerializeForeColor();
		}
		
		#endregion

		#region HorizontalAlignment Property

		/// <summary>
		/// Unset reads as HorizontalAlignment.Default. Because it is not XmlIgnore'd and has a
		/// public ShouldSerialize method, the enum is serialized directly.
		/// </summary>
		[EndUserDisplayName( "Horizontal Alignment" )]
		[Category( "Appearance" )]
		[Description( "The horizontal alignment of this report element's content when the report is printed." )]
		[Localizable( true )]
		public HorizontalAlignment HorizontalAlignment
		{
			get
			{
				if( this.Properties.Contains( HorizontalAlignmentPropertyKey ) )
					return ( HorizontalAlignment )this.Properties[ HorizontalAlignmentPropertyKey ];

				return HorizontalAlignment.Default;
			}
			set
			{
				// The cast value -1 acts as the reset request: assigning (HorizontalAlignment)(-1)
				// removes the stored value, so later reads return Default rather than -1.
				if( value == (HorizontalAlignment)(-1) )
				{
					this.ResetHorizontalAlignment();
					return;
				}

				// Only a value that differs from the stored one is written, and only then does
				// HorizontalAlignmentChanged fire.
				if( this.Properties.Contains( HorizontalAlignmentPropertyKey ) && ( ( HorizontalAlignment ) this.Properties[ HorizontalAlignmentPropertyKey ] == value ) )
					return;

				this.Properties[ HorizontalAlignmentPropertyKey ] = value;
				this.OnHorizontalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsHorizontalAlignmentDefined
		{
			get
			{
				return this.Properties.Contains( HorizontalAlignmentPropertyKey );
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
		public event EventHandler HorizontalAlignmentChanged;

		protected virtual void OnHorizontalAlignmentChanged( EventArgs e )
		{
			if( this.HorizontalAlignmentChanged != null )
				this.HorizontalAlignmentChanged( this, e );
		}

		#endregion

		#region Trimming Property

		/// <summary>
		/// Unset reads as StringTrimming.EllipsisWord. The setter has no reset sentinel, so every
		/// assignment, including EllipsisWord itself, marks the property defined; only
		/// ResetTrimming clears it.
		/// </summary>
		[Category( "Appearance" )]
		[EndUserDisplayName( "Text Trimming Style" )]
		[Description( "How text in this report element is trimmed if it exceeds the available space." )]
		public StringTrimming Trimming
		{
			get
			{
				if( this.Properties.Contains( TrimmingPropertyKey ) )
					return ( StringTrimming )this.Properties[ TrimmingPropertyKey ];

				return StringTrimming.EllipsisWord;
			}
			set
			{
				if( this.Properties.Contains( TrimmingPropertyKey ) && ( ( StringTrimming )this.Properties[ TrimmingPropertyKey ] == value ) )
					return;

				this.Properties[ TrimmingPropertyKey ] = value;
				this.OnTrimmingChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsTrimmingDefined
		{
			get
			{
				return this.Properties.Contains( TrimmingPropertyKey );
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
		public event EventHandler TrimmingChanged;

		protected virtual void OnTrimmingChanged( EventArgs e )
		{
			if( this.TrimmingChanged != null )
				this.TrimmingChanged( this, e );
		}

		#endregion

		#region VerticalAlignment Property

		/// <summary>
		/// Works the same way as HorizontalAlignment: unset reads as VerticalAlignment.Default, and
		/// the value -1 cast to the enum requests a reset.
		/// </summary>
		[EndUserDisplayName( "Vertical Alignment" )]
		[Category( "Appearance" )]
		[Description( "The vertical alignment of this report element's content when the report is printed." )]
		[Localizable( true )]
		public VerticalAlignment VerticalAlignment
		{
			get
			{
				if( this.Properties.Contains( VerticalAlignmentPropertyKey ) )
					return ( VerticalAlignment )this.Properties[ VerticalAlignmentPropertyKey ];

				return VerticalAlignment.Default;
			}
			set
			{
				// Assigning (VerticalAlignment)(-1) removes any stored value instead of storing
				// -1.
				if( value == (VerticalAlignment)(-1) )
				{
					this.ResetVerticalAlignment();
					return;
				}

				if( this.Properties.Contains( VerticalAlignmentPropertyKey ) && ( ( VerticalAlignment ) this.Properties[ VerticalAlignmentPropertyKey ] == value ) )
					return;

				this.Properties[ VerticalAlignmentPropertyKey ] = value;
				this.OnVerticalAlignmentChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsVerticalAlignmentDefined
		{
			get
			{
				return this.Properties.Contains( VerticalAlignmentPropertyKey );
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
		public event EventHandler VerticalAlignmentChanged;

		protected virtual void OnVerticalAlignmentChanged( EventArgs e )
		{
			if( this.VerticalAlignmentChanged != null )
				this.VerticalAlignmentChanged( this, e );
		}

		#endregion

		#region Visible Property

		/// <summary>
		/// Unset reads through the virtual DefaultVisible, so a derived style can change the
		/// fallback without storing a value. Every assignment stores, including one equal to that
		/// default.
		/// </summary>
		[EndUserGlobalBrowsable( false )]
		[Category( "Appearance" )]
		[Description( "Indicates whether the report element will be printed." )]
		public bool Visible
		{
			get
			{
				if( this.Properties.Contains( VisiblePropertyKey ) )
					return ( bool )this.Properties[ VisiblePropertyKey ];

				// Evaluated on each read, so an overridden DefaultVisible takes effect for any
				// style that never set Visible.
				return this.DefaultVisible;
			}
			set
			{
				if( this.Properties.Contains( VisiblePropertyKey ) && ( ( bool )this.Properties[ VisiblePropertyKey ] == value ) )
					return;

				this.Properties[ VisiblePropertyKey ] = value;
				this.OnVisibleChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsVisibleDefined
		{
			get
			{
				return this.Properties.Contains( VisiblePropertyKey );
			}
		}

		public void ResetVisible()
		{
			if( this.Properties.Contains( VisiblePropertyKey ) )
			{
				this.Properties.Remove( VisiblePropertyKey );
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
		/// Fallback for Visible when nothing is stored; derived styles override it to make elements
		/// hidden by default.
		/// </summary>
		protected virtual bool DefaultVisible
		{
			get
			{
				return true;
			}
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the Visible property is changed" )]
		public event EventHandler VisibleChanged;

		protected virtual void OnVisibleChanged( EventArgs e )
		{
			if( this.VisibleChanged != null )
				this.VisibleChanged( this, e );
		}

		#endregion

		#region WordWrap Property

		/// <summary>
		/// Unset reads as true. As with the other bool properties, any assignment marks it defined,
		/// and only ResetWordWrap returns it to the default.
		/// </summary>
		[EndUserDisplayName( "Word Wrap" )]
		[Category( "Appearance" )]
		[Description( "Indicates whether the text of the report element should be wrapped when the report is printed." )]
		public bool WordWrap
		{
			get
			{
				if( this.Properties.Contains( WordWrapPropertyKey ) )
					return ( bool )this.Properties[ WordWrapPropertyKey ];

				return true;
			}
			set
			{
				if( this.Properties.Contains( WordWrapPropertyKey ) && ( ( bool )this.Properties[ WordWrapPropertyKey ] == value ) )
					return;

				this.Properties[ WordWrapPropertyKey ] = value;
				this.OnWordWrapChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public bool IsWordWrapDefined
		{
			get
			{
				return this.Properties.Contains( WordWrapPropertyKey );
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
		public event EventHandler WordWrapChanged;

		protected virtual void OnWordWrapChanged( EventArgs e )
		{
			if( this.WordWrapChanged != null )
				this.WordWrapChanged( this, e );
		}

		#endregion

		/// <summary>
		/// Uses the copy constructor, so the result has the same stored values and no event
		/// subscribers. A derived style that does not override Clone gets back a plain
		/// GridElementReportStyle.
		/// </summary>
		public virtual object Clone()
		{
			return new GridElementReportStyle( this );
		}

		/// <summary>
		/// Creates the table on first access, so even a read allocates it; after Reset nulls the
		/// field, the next access starts from an empty table. Every property key goes through here,
		/// never through m_properties directly.
		/// </summary>
		protected IDictionary Properties
		{
			get
			{
				if( this.m_properties == null )
					this.m_properties = new LightHashtable();

				return this.m_properties;
			}
		}

		#region ICustomTypeDescriptor Members

		/// <summary>
		/// The ICustomTypeDescriptor members pass true for noCustomTypeDesc. Without it,
		/// TypeDescriptor would call back into this same implementation and recurse without end.
		/// </summary>
		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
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

		/// <summary>
		/// The wrapped descriptors act on this style object itself, so it is its own owner.
		/// </summary>
		object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
		{
			return this;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes( this, true );
		}

		/// <summary>
		/// Reflection gives the real properties filtered by the attributes; each one is then
		/// wrapped in an EndUserPropertyDescriptor before the grid sees it, so the grid only
		/// handles the wrappers.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, attributes, true );
			PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection( null );

			foreach( PropertyDescriptor p in properties )
			{
				newProperties.Add( new EndUserPropertyDescriptor( p ) );
			}

			return newProperties;
		}

		/// <summary>
		/// The unfiltered version of the wrapping above. Both overloads must wrap the same way, or
		/// grids that call different overloads would show different property sets.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, true );
			PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection( null );

			foreach( PropertyDescriptor p in properties )
			{
				newProperties.Add( new EndUserPropertyDescriptor( p ) );
			}

			return newProperties;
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

		/// <summary>
		/// Each key is a distinct object compared by identity, so keys cannot collide with one
		/// another. Being static, the same keys are shared by all instances and their clones.
		/// </summary>
		private static readonly object BackColorPropertyKey = new object();
		private static readonly object ClipPartialLinePropertyKey = new object();
		private static readonly object FontPropertyKey = new object();
		private static readonly object ForeColorPropertyKey = new object();
		private static readonly object HorizontalAlignmentPropertyKey = new object();
		private static readonly object TrimmingPropertyKey = new object();
		private static readonly object VerticalAlignmentPropertyKey = new object();
		private static readonly object VisiblePropertyKey = new object();
		private static readonly object WordWrapPropertyKey = new object();

		/// <summary>
		/// Null until a property is first read or set, and null again after Reset; access it
		/// through Properties.
		/// </summary>
		private LightHashtable m_properties;
	}
}
