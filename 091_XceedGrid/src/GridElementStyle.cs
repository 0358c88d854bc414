/*
 * Holds optional appearance settings for grid elements and the grid control: font, colors,
 * clipping, wrapping, alignments, trimming and the UI-style override. They live in a lazily
 * created keyed table, with one private key object per setting. Every setting follows one pattern:
 * the getter returns the stored value or a virtual default, the setter stores a value and raises
 * that setting's change event, and Reset removes the entry. Each of the specific change handlers
 * then raises StyleChanged. Apply first resets a GridElement (and the cells of a CellRow) or a
 * GridControl, then copies onto it only the settings present in the table. The font and colors
 * reach XML through companion Xml* wrapper properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using Xceed.Utils.Collections;
using Xceed.Utils.XmlSerialization;
using Xceed.Editors;

namespace Xceed.Grid
{
	/// <summary>
	/// A setting counts as "defined" only while its key is in the table. That flag, not the
	/// effective value, is what drives serialization, the Is*Defined properties and Apply.
	/// </summary>
	[ DesignTimeVisible( false ), ToolboxItem( false ), DefaultProperty( "BackColor" ), DefaultEvent( "BackColorChanged" ) ]
	public class GridElementStyle : System.ICloneable, System.ComponentModel.IComponent, System.IDisposable
	{

		/// <summary>
		/// Each key is a distinct object instance that is only ever compared by reference. Two keys
		/// can never collide in the table, whatever the other values stored.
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

		public GridElementStyle() : base()
		{
		}

		/// <summary>
		/// Copy constructor used by Clone. The new style starts from the source's table as returned
		/// by its Clone call, so it has the same set of defined settings.
		/// </summary>
		protected GridElementStyle( GridElementStyle gridElementStyle )
		{
			// A source that never touched its Properties table has no table at all, so the copy
			// keeps null and creates its own table on first access.
			if( gridElementStyle.m_properties == null )
				this.m_properties = null;
			else
				this.m_properties = ( LightHashtable )gridElementStyle.m_properties.Clone();
		}

		[AmbientValue( null ), Localizable( true ), ApplyToDesigner( true ), XmlIgnore]
		[Category( "Appearance" ), Description( "The grid element's font." )]
		public System.Drawing.Font Font
		{
			get
			{
				// When the font is undefined, the getter falls back to DefaultFont, which is null
				// in this class. Callers must expect a null Font unless a derived class overrides
				// the default.
				if( this.Properties.Contains( GridElementStyle.FontPropertyKey ) )
					return ( System.Drawing.Font )this.Properties[ GridElementStyle.FontPropertyKey ];

				return this.DefaultFont;
			}

			set
			{
				// Assigning null never stores null. It removes the entry and raises FontChanged
				// only if a font had been stored, so setting null on an undefined font raises
				// nothing.
				if( value == null )
				{
					this.ResetFont();
					return;
				}

				// Raises no event when the stored font is the same object. The comparison is only
				// made when a font is already stored, so the first assignment always raises
				// FontChanged.
				if( this.Properties.Contains( GridElementStyle.FontPropertyKey )
					&& ( ( System.Drawing.Font )this.Properties[ GridElementStyle.FontPropertyKey ] == value ) )
					return;

				// Storing the font marks it defined, which makes ShouldSerializeFont return true
				// and lets Apply copy it.
				this.Properties[ GridElementStyle.FontPropertyKey ] = value;
				this.OnFontChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Derived styles override this to supply the value the getter returns when no font is
		/// stored. It does not mark the font as defined.
		/// </summary>
		protected virtual System.Drawing.Font DefaultFont
		{
			get
			{
				return null;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsFontDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.FontPropertyKey );
			}
		}

		/// <summary>
		/// Follows the ComponentModel Reset&lt;Property&gt; naming pattern. The change event fires
		/// only when an entry was actually removed, so repeated resets are silent.
		/// </summary>
		public void ResetFont()
		{
			if( this.Properties.Contains( GridElementStyle.FontPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.FontPropertyKey );
				this.OnFontChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// ComponentModel ShouldSerialize&lt;Property&gt; method. It serializes only an explicitly
		/// stored font, never the fallback from DefaultFont.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeFont()
		{
			return this.IsFontDefined;
		}

		[Description( "Raised when the value of the Font property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler FontChanged;

		/// <summary>
		/// Every change handler first raises its own event and then StyleChanged. A listener on
		/// StyleChanged therefore sees every setting change, always after the specific event's
		/// listeners have run.
		/// </summary>
		protected virtual void OnFontChanged( System.EventArgs e )
		{
			if( this.FontChanged != null )
				this.FontChanged( this, e );

			this.OnStyleChanged( e );
		}

		/// <summary>
		/// XML serialization path for the font, since the Font property itself is XmlIgnore. It
		/// wraps the effective font, including a derived class's default, but the
		/// ShouldSerializeXmlFont gate limits output to a stored font.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[XmlElement( "Font", IsNullable = true ), Browsable( false )]
		public XmlFont XmlFont
		{
			get
			{
				// The null check covers an undefined font combined with a null DefaultFont.
				// Without it an XmlFont would be built from null.
				if( this.Font != null )
					return new XmlFont( this.Font );

				return null;
			}

			// A null XML element maps to Font = null, which resets the font rather than storing
			// null.
			set
			{
				this.Font = ( value == null ? null : value.ToFont() );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeXmlFont()
		{
			return this.ShouldSerializeFont();
		}

		[ApplyToDesigner( true ), XmlIgnore]
		[Category( "Appearance" ), Description( "The foreground color of the grid element." )]
		public System.Drawing.Color ForeColor
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.ForeColorPropertyKey ) )
					return ( System.Drawing.Color )this.Properties[ GridElementStyle.ForeColorPropertyKey ];

				return this.DefaultForeColor;
			}

			set
			{
				// An empty color works as the "unset" marker: assigning Color.Empty removes the
				// stored color, so a stored ForeColor is never empty.
				if( value.IsEmpty )
				{
					this.ResetForeColor();
					return;
				}

				if( this.Properties.Contains( GridElementStyle.ForeColorPropertyKey )
					&& ( ( System.Drawing.Color )this.Properties[ GridElementStyle.ForeColorPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.ForeColorPropertyKey ] = value;
				this.OnForeColorChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// With no stored color and no override, ForeColor reads as Color.Empty.
		/// </summary>
		protected virtual System.Drawing.Color DefaultForeColor
		{
			get
			{
				return System.Drawing.Color.Empty;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsForeColorDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.ForeColorPropertyKey );
			}
		}

		public void ResetForeColor()
		{
			if( this.Properties.Contains( GridElementStyle.ForeColorPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.ForeColorPropertyKey );
				this.OnForeColorChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeForeColor()
		{
			return this.IsForeColorDefined;
		}

		[Description( "Raised when the value of the ForeColor property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler ForeColorChanged;

		protected virtual void OnForeColorChanged( System.EventArgs e )
		{
			if( this.ForeColorChanged != null )
				this.ForeColorChanged( this, e );

			this.OnStyleChanged( e );
		}

		/// <summary>
		/// XML path for ForeColor. The getter always wraps the effective color, which can be
		/// Color.Empty when nothing is defined; ShouldSerializeXmlForeColor keeps that case out of
		/// the output.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ), EditorBrowsable( EditorBrowsableState.Never )]
		[XmlElement( "ForeColor" ), Browsable( false )]
		public XmlColor XmlForeColor
		{
			get
			{
				return new XmlColor( this.ForeColor );
			}

			set
			{
				// Goes through the ForeColor setter, so a deserialized color gets the same
				// empty-means-reset handling and change events as a direct assignment.
				this.ForeColor = value.ToColor();
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeXmlForeColor()
		{
			return this.ShouldSerializeForeColor();
		}

		[ApplyToDesigner( true ), XmlIgnore]
		[Category( "Appearance" ), Description( "The background color of the grid element." )]
		public System.Drawing.Color BackColor
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.BackColorPropertyKey ) )
					return ( System.Drawing.Color )this.Properties[ GridElementStyle.BackColorPropertyKey ];

				return this.DefaultBackColor;
			}

			set
			{
				// Same rule as ForeColor: Color.Empty clears the stored BackColor instead of being
				// stored.
				if( value.IsEmpty )
				{
					this.ResetBackColor();
					return;
				}

				if( this.Properties.Contains( GridElementStyle.BackColorPropertyKey )
					&& ( ( System.Drawing.Color )this.Properties[ GridElementStyle.BackColorPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.BackColorPropertyKey ] = value;
				this.OnBackColorChanged( System.EventArgs.Empty );
			}
		}

		protected virtual System.Drawing.Color DefaultBackColor
		{
			get
			{
				return System.Drawing.Color.Empty;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsBackColorDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.BackColorPropertyKey );
			}
		}

		public void ResetBackColor()
		{
			if( this.Properties.Contains( GridElementStyle.BackColorPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.BackColorPropertyKey );
				this.OnBackColorChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeBackColor()
		{
			return this.IsBackColorDefined;
		}

		[Description( "Raised when the value of the BackColor property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler BackColorChanged;

		protected virtual void OnBackColorChanged( System.EventArgs e )
		{
			if( this.BackColorChanged != null )
				this.BackColorChanged( this, e );
			// Raises StyleChanged with EventArgs.Empty rather than forwarding e.
			this.OnStyleChanged( System.EventArgs.Empty );
		}

		[EditorBrowsable( EditorBrowsableState.Never ), XmlElement( "BackColor" ), Browsable( false )]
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

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeXmlBackColor()
		{
			return this.ShouldSerializeBackColor();
		}

		/// <summary>
		/// Boolean and trimming settings have no "unset" value, so only the Reset method can make
		/// them undefined again.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" ), Description( "Indicates if partial lines should be clipped." )]
		public bool ClipPartialLine
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.ClipPartialLinePropertyKey ) )
					return ( bool )this.Properties[ GridElementStyle.ClipPartialLinePropertyKey ];

				return this.DefaultClipPartialLine;
			}

			set
			{
				// The no-change shortcut only applies when a value is already stored. Take a new
				// style whose ClipPartialLine reads true from its default: assigning true still
				// stores true, makes IsClipPartialLineDefined true and raises
				// ClipPartialLineChanged, even though the visible value did not change.
				if( this.Properties.Contains( GridElementStyle.ClipPartialLinePropertyKey )
					&& ( ( bool )this.Properties[ GridElementStyle.ClipPartialLinePropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.ClipPartialLinePropertyKey ] = value;
				this.OnClipPartialLineChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Base fallback is true. After ResetClipPartialLine the getter returns true again unless a
		/// derived class overrides this.
		/// </summary>
		protected virtual bool DefaultClipPartialLine
		{
			get
			{
				return true;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsClipPartialLineDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.ClipPartialLinePropertyKey );
			}
		}

		public void ResetClipPartialLine()
		{
			if( this.Properties.Contains( GridElementStyle.ClipPartialLinePropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.ClipPartialLinePropertyKey );
				this.OnClipPartialLineChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeClipPartialLine()
		{
			return this.IsClipPartialLineDefined;
		}

		[Description( "Raised when the value of the ClipPartialLine property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler ClipPartialLineChanged;

		protected virtual void OnClipPartialLineChanged( System.EventArgs e )
		{
			if( this.ClipPartialLineChanged != null )
				this.ClipPartialLineChanged( this, e );

			this.OnStyleChanged( e );
		}

		[ApplyToDesigner( true )]
		[Category( "Appearance" ), Description( "Indicates if the text of the grid element should be wrapped." )]
		public bool WordWrap
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.WordWrapPropertyKey ) )
					return ( bool )this.Properties[ GridElementStyle.WordWrapPropertyKey ];

				return this.DefaultWordWrap;
			}

			// Same storing rule as ClipPartialLine. Assigning the default value true to an
			// undefined WordWrap defines it, so Apply will then push true onto elements.
			set
			{
				if( this.Properties.Contains( GridElementStyle.WordWrapPropertyKey )
					&& ( ( bool )this.Properties[ GridElementStyle.WordWrapPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.WordWrapPropertyKey ] = value;
				this.OnWordWrapChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Base fallback is true, so text wraps by default unless a stored value or an override
		/// says otherwise.
		/// </summary>
		protected virtual bool DefaultWordWrap
		{
			get
			{
				return true;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsWordWrapDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.WordWrapPropertyKey );
			}
		}

		public void ResetWordWrap()
		{
			if( this.Properties.Contains( GridElementStyle.WordWrapPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.WordWrapPropertyKey );
				this.OnWordWrapChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeWordWrap()
		{
			return this.IsWordWrapDefined;
		}

		[Description( "Raised when the value of the WordWrap property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler WordWrapChanged;

		protected virtual void OnWordWrapChanged( System.EventArgs e )
		{
			if( this.WordWrapChanged != null )
				this.WordWrapChanged( this, e );

			this.OnStyleChanged( e );
		}

		[ApplyToDesigner( true )]
		[AmbientValue( Xceed.Grid.HorizontalAlignment.Default ), Localizable( true )]
		[Category( "Appearance" ), Description( "The horizontal alignment of the grid element's content." )]
		public Xceed.Grid.HorizontalAlignment HorizontalAlignment
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.HorizontalAlignmentPropertyKey ) )
					return ( Xceed.Grid.HorizontalAlignment )this.Properties[ GridElementStyle.HorizontalAlignmentPropertyKey ];
				return this.DefaultHorizontalAlignment;
			}

			set
			{
				// HorizontalAlignment.Default works as the "unset" marker. Assigning it resets the
				// setting, so a stored value is never Default.
				if( value == Xceed.Grid.HorizontalAlignment.Default )
				{
					this.ResetHorizontalAlignment();
					return;
				}

				if( this.Properties.Contains( GridElementStyle.HorizontalAlignmentPropertyKey )
					&& ( ( Xceed.Grid.HorizontalAlignment )this.Properties[ GridElementStyle.HorizontalAlignmentPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.HorizontalAlignmentPropertyKey ] = value;
				this.OnHorizontalAlignmentChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Because Default cannot be stored, an undefined alignment reads as Default here, and
		/// Default is also what a reset brings back.
		/// </summary>
		protected virtual Xceed.Grid.HorizontalAlignment DefaultHorizontalAlignment
		{
			get
			{
				return Xceed.Grid.HorizontalAlignment.Default;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsHorizontalAlignmentDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.HorizontalAlignmentPropertyKey );
			}
		}

		public void ResetHorizontalAlignment()
		{
			if( this.Properties.Contains( GridElementStyle.HorizontalAlignmentPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.HorizontalAlignmentPropertyKey );
				this.OnHorizontalAlignmentChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeHorizontalAlignment()
		{
			return this.IsHorizontalAlignmentDefined;
		}

		[Description( "Raised when the value of the HorizontalAlignment property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler HorizontalAlignmentChanged;

		protected virtual void OnHorizontalAlignmentChanged( System.EventArgs e )
		{
			if( this.HorizontalAlignmentChanged != null )
				this.HorizontalAlignmentChanged( this, e );

			this.OnStyleChanged( e );
		}

		[AmbientValue( Xceed.Grid.VerticalAlignment.Default ), Localizable( true )]
		[ApplyToDesigner( true )]
		[Category( "Appearance" ), Description( "The vertical alignment of the grid element's content when it is printed in a report." )]
		public Xceed.Grid.VerticalAlignment VerticalAlignment
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.VerticalAlignmentPropertyKey ) )
					return ( Xceed.Grid.VerticalAlignment )this.Properties[ GridElementStyle.VerticalAlignmentPropertyKey ];

				return this.DefaultVerticalAlignment;
			}

			set
			{
				// As with HorizontalAlignment, Default clears the stored value instead of being
				// stored.
				if( value == Xceed.Grid.VerticalAlignment.Default )
				{
					this.ResetVerticalAlignment();
					return;
				}

				if( this.Properties.Contains( GridElementStyle.VerticalAlignmentPropertyKey )
					&& ( ( Xceed.Grid.VerticalAlignment )this.Properties[ GridElementStyle.VerticalAlignmentPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.VerticalAlignmentPropertyKey ] = value;
				this.OnVerticalAlignmentChanged( System.EventArgs.Empty );
			}
		}

		protected virtual Xceed.Grid.VerticalAlignment DefaultVerticalAlignment
		{
			get
			{
				return Xceed.Grid.VerticalAlignment.Default;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsVerticalAlignmentDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.VerticalAlignmentPropertyKey );
			}
		}

		public void ResetVerticalAlignment()
		{
			if( this.Properties.Contains( GridElementStyle.VerticalAlignmentPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.VerticalAlignmentPropertyKey );
				this.OnVerticalAlignmentChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeVerticalAlignment()
		{
			return this.IsVerticalAlignmentDefined;
		}

		[Description( "Raised when the value of the VerticalAlignment property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler VerticalAlignmentChanged;

		protected virtual void OnVerticalAlignmentChanged( System.EventArgs e )
		{
			if( this.VerticalAlignmentChanged != null )
				this.VerticalAlignmentChanged( this, e );

			this.OnStyleChanged( e );
		}

		[ApplyToDesigner( true )]
		[Category( "Appearance" ), Description( "Indicates how text displayed in cells will be trimmed when it exceeds the edges of the layout rectangle. " )]
		public System.Drawing.StringTrimming Trimming
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.TrimmingPropertyKey ) )
					return ( System.Drawing.StringTrimming )this.Properties[ GridElementStyle.TrimmingPropertyKey ];

				return this.DefaultTrimming;
			}

			set
			{
				// Trimming has no reset marker. Any enum value, including the EllipsisWord
				// default, is stored and makes the setting defined.
				if( this.Properties.Contains( GridElementStyle.TrimmingPropertyKey )
					&& ( ( System.Drawing.StringTrimming )this.Properties[ GridElementStyle.TrimmingPropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.TrimmingPropertyKey ] = value;
				this.OnTrimmingChanged( System.EventArgs.Empty );
			}
		}

		/// <summary>
		/// Base fallback is EllipsisWord, returned while no trimming is stored.
		/// </summary>
		protected virtual System.Drawing.StringTrimming DefaultTrimming
		{
			get
			{
				return System.Drawing.StringTrimming.EllipsisWord;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsTrimmingDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.TrimmingPropertyKey );
			}
		}

		public void ResetTrimming()
		{
			if( this.Properties.Contains( GridElementStyle.TrimmingPropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.TrimmingPropertyKey );
				this.OnTrimmingChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeTrimming()
		{
			return this.IsTrimmingDefined;
		}

		[Description( "Raised when the value of the Trimming property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler TrimmingChanged;

		protected virtual void OnTrimmingChanged( System.EventArgs e )
		{
			if( this.TrimmingChanged != null )
				this.TrimmingChanged( this, e );

			this.OnStyleChanged( e );
		}

		/// <summary>
		/// Unlike the other settings, this one has no ApplyToDesigner, AmbientValue or XmlIgnore
		/// attributes, but it uses the same store, reset and event pattern.
		/// </summary>
		[Category( "Behavior" )]
		[Description( "Indicates whether the UIStyle of the GridControl will be overridden." )]
		public bool OverrideUIStyle
		{
			get
			{
				if( this.Properties.Contains( GridElementStyle.OverrideUIStylePropertyKey ) )
					return ( bool )this.Properties[ GridElementStyle.OverrideUIStylePropertyKey ];

				return this.DefaultOverrideUIStyle;
			}

			set
			{
				if( this.Properties.Contains( GridElementStyle.OverrideUIStylePropertyKey )
					&& ( ( bool )this.Properties[ GridElementStyle.OverrideUIStylePropertyKey ] == value ) )
					return;

				this.Properties[ GridElementStyle.OverrideUIStylePropertyKey ] = value;
				this.OnOverrideUIStyleChanged( System.EventArgs.Empty );
			}
		}

		protected virtual bool DefaultOverrideUIStyle
		{
			get
			{
				return false;
			}
		}

		[Browsable( false ), XmlIgnore]
		public bool IsOverrideUIStyleDefined
		{
			get
			{
				return this.Properties.Contains( GridElementStyle.OverrideUIStylePropertyKey );
			}
		}

		public void ResetOverrideUIStyle()
		{
			if( this.Properties.Contains( GridElementStyle.OverrideUIStylePropertyKey ) )
			{
				this.Properties.Remove( GridElementStyle.OverrideUIStylePropertyKey );
				this.OnOverrideUIStyleChanged( System.EventArgs.Empty );
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
		public bool ShouldSerializeOverrideUIStyle()
		{
			// Checks the table directly instead of going through IsOverrideUIStyleDefined; the
			// result is the same.
			return this.Properties.Contains( GridElementStyle.OverrideUIStylePropertyKey );
		}

		[Description( "Raised when the value of the OverrideUIStyle property is changed" ), Category( "Property Changed" )]
		public event System.EventHandler OverrideUIStyleChanged;

		protected virtual void OnOverrideUIStyleChanged( System.EventArgs e )
		{
			if( this.OverrideUIStyleChanged != null )
				this.OverrideUIStyleChanged( this, e );

			this.OnStyleChanged( e );
		}

		/// <summary>
		/// Aggregate event raised after any single setting changes, and once by Reset for the whole
		/// table.
		/// </summary>
		[Description( "Raised when the value of any visual property has been changed." )]
		[Category( "Property Changed" )]
		public event System.EventHandler StyleChanged;

		protected virtual void OnStyleChanged( System.EventArgs e )
		{
			if( this.StyleChanged != null )
				this.StyleChanged( this, e );
		}

		#region IComponent Members
		event EventHandler IComponent.Disposed
		{
			add{}
			remove{}
		}

		/// <summary>
		/// Explicit IComponent implementation. The site is only held in m_site and is not used
		/// anywhere else in this class.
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
		void IDisposable.Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Dropping the whole table undefines every setting at once, and the next access to
		/// Properties creates an empty one. StyleChanged is raised exactly once, and none of the
		/// per-setting events fire, even when settings were defined.
		/// </summary>
		public void Reset()
		{
			this.m_properties = null;
			this.OnStyleChanged( System.EventArgs.Empty );
		}

		/// <summary>
		/// Makes the element match this style: it clears the element's own style first, then copies
		/// only the defined settings, so undefined ones stay at the element's reset state rather
		/// than taking this style's defaults.
		/// </summary>
		public virtual void Apply( GridElement element )
		{
			if( element == null )
				throw new System.ArgumentNullException( "element" );

			// The reset must come before the copying. Otherwise values left over from an earlier
			// style would survive for every setting this style leaves undefined.
			element.ResetStyle();

			// Cells of a CellRow carry their own styles, so they are reset as well. They receive
			// no values from this style; only the row itself does.
			CellRow cellRow = element as Xceed.Grid.CellRow;
			if( cellRow != null )
			{
				foreach( Xceed.Grid.Cell cell in cellRow.Cells )
				{
					cell.ResetStyle();
				}
			}

			// Each copy depends on the Is*Defined flag rather than on comparing against a default.
			// An explicitly stored value equal to the default, such as WordWrap = true, is still
			// pushed onto the element.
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
		/// Grid-level counterpart of the element overload, with the same
		/// reset-then-copy-defined-settings order. There are no child cells to reset here.
		/// </summary>
		public virtual void Apply( GridControl grid )
		{
			if( grid == null )
				throw new System.ArgumentNullException( "grid" );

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

		/// <summary>
		/// Virtual so that derived styles can return their own type. Without an override, the copy
		/// is a plain GridElementStyle made through the protected copy constructor.
		/// </summary>
		public virtual object Clone()
		{
			return new GridElementStyle( this );
		}

		/// <summary>
		/// Lazily created backing table. Reading it creates an empty table, so even getters and
		/// Is*Defined checks allocate it on first use.
		/// </summary>
		protected System.Collections.IDictionary Properties
		{
			get
			{
				if( this.m_properties == null )
					this.m_properties = new LightHashtable();

				return this.m_properties;
			}
		}

		/// <summary>
		/// Compares effective values through the getters, so a stored value and an equal default
		/// count as the same. For example, WordWrap explicitly set to true matches an undefined
		/// WordWrap whose default is true.
		/// </summary>
		public override bool Equals( object obj )
		{
			GridElementStyle style = obj as GridElementStyle;
			if( style == null )
				return false;

			// Compare only enough properties to be sure if the object is different.
			if( style.BackColor != this.BackColor )
				return false;

			if( style.ForeColor != this.ForeColor )
				return false;

			if( style.Font != this.Font )
				return false;

			if( style.HorizontalAlignment != this.HorizontalAlignment )
				return false;

			if( style.VerticalAlignment != this.VerticalAlignment )
				return false;

			if( style.ClipPartialLine != this.ClipPartialLine )
				return false;

			if( style.Trimming != this.Trimming )
				return false;

			if( style.WordWrap != this.WordWrap )
				return false;

			if( style.OverrideUIStyle != this.OverrideUIStyle )
				return false;

			return base.Equals( obj );
		}

		/// <summary>
		/// Combines the effective values with XOR. Each bool hashes to 1 or 0, so WordWrap true and
		/// ClipPartialLine true give 1 ^ 1 = 0 and cancel each other out.
		/// </summary>
		public override int GetHashCode()
		{
			int code = this.BackColor.GetHashCode() ^ this.ForeColor.GetHashCode();

			// Font is skipped when null, because an undefined font with the base default has no
			// hash to combine.
			if( this.Font != null )
				code ^= this.Font.GetHashCode();

			code ^= this.HorizontalAlignment.GetHashCode();
			code ^= this.VerticalAlignment.GetHashCode();
			code ^= this.Trimming.GetHashCode();
			code ^= this.WordWrap.GetHashCode();
			code ^= this.ClipPartialLine.GetHashCode();
			code ^= this.OverrideUIStyle.GetHashCode();

			return code;
		}


		#region MEMBERS

		/// <summary>
		/// Set only through the explicit IComponent.Site accessor.
		/// </summary>
		private System.ComponentModel.ISite m_site;
		/// <summary>
		/// Null until Properties is first read, and set back to null by Reset. It is copied from
		/// the source's Clone in the copy constructor.
		/// </summary>
		private LightHashtable m_properties;

		#endregion
	}
}
