/*
 * Holds the report-printing appearance settings for a cell viewer manager's image and text:
 * alignment, area, padding, size, auto-size mode, style, aspect-ratio preservation and text
 * padding. Each value is stored sparsely in a lazily created hashtable under its own static key.
 * When a key is absent, the getter returns a fixed default and the value counts as undefined. Each
 * property follows the same pattern. The setter stores the value and raises its own change event,
 * the IsXDefined getter reports whether a key is present, the ResetX method removes the key, and
 * the ShouldSerializeX method lets the designer persist only defined values.
 */
namespace Xceed.Grid.Reporting
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using Xceed.Grid.Reporting.Design;
	using Xceed.Grid.Viewers;
	using Xceed.UI;
	using Xceed.Utils.Collections;
	using ImageStyle = Xceed.Grid.ImageStyle;

	/// <summary>
	/// Only values that were explicitly assigned take space in the table. All other values come
	/// from the defaults hard-coded in each getter.
	/// </summary>
	public class CellViewerManagerReportStyle
	{
		#region Properties

		[
		Category( "Appearance" ),
		Description( "The alignment of the image in the ImageArea when the CellViewerManager is printed in a report." )
		]
		public ViewerImageAlignment ImageAlignment
		{
			get
			{
				// Defined-ness is tracked by the presence of the key, not by comparing the value
				// with the default. An explicitly stored CellAmbient therefore still counts as
				// defined.
				if( this.Properties.Contains( ImageAlignmentPropertyKey ) )
					return ( ViewerImageAlignment )this.Properties[ ImageAlignmentPropertyKey ];

				// This default applies whenever the key is absent, either because the value was
				// never set or because it was removed by ResetImageAlignment or Reset.
				return Xceed.Grid.Viewers.ViewerImageAlignment.CellAmbient;
			}

			set
			{
				// The equality check runs only when the key already exists. On a fresh instance,
				// assigning CellAmbient (the same as the default) still stores it, raises
				// ImageAlignmentChanged and makes IsImageAlignmentDefined true.
				if( this.Properties.Contains( ImageAlignmentPropertyKey ) )
				{
					if( ( ViewerImageAlignment )this.Properties[ ImageAlignmentPropertyKey ] == value )
						return;
				}
				// The indexer both adds a new entry and overwrites an existing one, so first
				// assignment and later changes share this path.
				this.Properties[ ImageAlignmentPropertyKey ] = value;
				// The event fires after the table is updated, so handlers that read ImageAlignment
				// see the new value.
				this.OnImageAlignmentChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImageAlignmentDefined
		{
			get
			{
				// Reading this on an instance whose table was never touched still creates the
				// empty table through the Properties getter.
				return this.Properties.Contains( ImageAlignmentPropertyKey );
			}
		}

		public void ResetImageAlignment()
		{
			// Resetting an undefined value does nothing and raises no event. The event is raised
			// only when a stored entry is actually removed.
			if( this.Properties.Contains( ImageAlignmentPropertyKey ) )
			{
				this.Properties.Remove( ImageAlignmentPropertyKey );
				this.OnImageAlignmentChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImageAlignment()
		{
			// The designer's serialization looks up ShouldSerializeImageAlignment and
			// ResetImageAlignment by name. Values stored by the setter are written out even when
			// they equal the default.
			return this.IsImageAlignmentDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImageAlignment property is changed" )
		]
		public event EventHandler ImageAlignmentChanged;

		protected virtual void OnImageAlignmentChanged( EventArgs e )
		{
			// With no subscribers the event field is null, so the call is guarded. The same null
			// check is used by every OnXChanged method in this class.
			if( this.ImageAlignmentChanged != null )
				this.ImageAlignmentChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "The area where the CellViewerManager's image is displayed when it is printed in a report." )
		]
		public ImageArea ImageArea
		{
			get
			{
				if( this.Properties.Contains( ImageAreaPropertyKey ) )
					return ( ImageArea )this.Properties[ ImageAreaPropertyKey ];

				// Unlike ImageAlignment, which is compared as an enum, this value and the rest
				// follow the same stored-or-default rule with their own default.
				return ImageArea.None;
			}

			set
			{
				if( this.Properties.Contains( ImageAreaPropertyKey ) )
				{
					if( ( ImageArea )this.Properties[ ImageAreaPropertyKey ] == value )
						return;
				}
				this.Properties[ ImageAreaPropertyKey ] = value;
				this.OnImageAreaChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImageAreaDefined
		{
			get
			{
				return this.Properties.Contains( ImageAreaPropertyKey );
			}
		}

		public void ResetImageArea()
		{
			if( this.Properties.Contains( ImageAreaPropertyKey ) )
			{
				this.Properties.Remove( ImageAreaPropertyKey );
				this.OnImageAreaChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImageArea()
		{
			return this.IsImageAreaDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImageArea property is changed" )
		]
		public event EventHandler ImageAreaChanged;

		protected virtual void OnImageAreaChanged( EventArgs e )
		{
			if( this.ImageAreaChanged != null )
				this.ImageAreaChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "The padding surrounding the CellViewerManager's image, in hundredths of an inch, when it is printed in a report." )
		]
		public Margins ImagePadding
		{
			get
			{
				if( this.Properties.Contains( ImagePaddingPropertyKey ) )
					return ( Margins )this.Properties[ ImagePaddingPropertyKey ];

				// The empty Margins value is the unset result for image padding, and TextPadding
				// uses the same default. Comparison in the setter relies on the == operator
				// defined by the Margins type.
				return Margins.Empty;
			}

			set
			{
				if( this.Properties.Contains( ImagePaddingPropertyKey ) )
				{
					if( ( Margins )this.Properties[ ImagePaddingPropertyKey ] == value )
						return;
				}
				this.Properties[ ImagePaddingPropertyKey ] = value;
				this.OnImagePaddingChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImagePaddingDefined
		{
			get
			{
				return this.Properties.Contains( ImagePaddingPropertyKey );
			}
		}

		public void ResetImagePadding()
		{
			if( this.Properties.Contains( ImagePaddingPropertyKey ) )
			{
				this.Properties.Remove( ImagePaddingPropertyKey );
				this.OnImagePaddingChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImagePadding()
		{
			return this.IsImagePaddingDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImagePadding property is changed" )
		]
		public event EventHandler ImagePaddingChanged;

		protected virtual void OnImagePaddingChanged( EventArgs e )
		{
			if( this.ImagePaddingChanged != null )
				this.ImagePaddingChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "The size of the CellViewerManager's image when it is printed in a report." )
		]
		public Size ImageSize
		{
			get
			{
				if( this.Properties.Contains( ImageSizePropertyKey ) )
					return ( Size )this.Properties[ ImageSizePropertyKey ];

				// An empty Size is returned when no explicit image size was stored. Size equality
				// in the setter compares both width and height.
				return Size.Empty;
			}

			set
			{
				if( this.Properties.Contains( ImageSizePropertyKey ) )
				{
					if( ( Size )this.Properties[ ImageSizePropertyKey ] == value )
						return;
				}
				this.Properties[ ImageSizePropertyKey ] = value;
				this.OnImageSizeChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImageSizeDefined
		{
			get
			{
				return this.Properties.Contains( ImageSizePropertyKey );
			}
		}

		public void ResetImageSize()
		{
			if( this.Properties.Contains( ImageSizePropertyKey ) )
			{
				this.Properties.Remove( ImageSizePropertyKey );
				this.OnImageSizeChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImageSize()
		{
			return this.IsImageSizeDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImageSize property is changed" )
		]
		public event EventHandler ImageSizeChanged;

		protected virtual void OnImageSizeChanged( EventArgs e )
		{
			if( this.ImageSizeChanged != null )
				this.ImageSizeChanged( this, e );
		}

		[
		Category( "Appearance"),
		Description( "Represents how the CellViewerManager's image size will be handled in a report." )
		]
		public ImageAutoSize ImageAutoSize
		{
			get
			{
				if( this.Properties.Contains( ImageAutoSizePropertyKey ) )
					return ( ImageAutoSize )this.Properties[ ImageAutoSizePropertyKey ];

				// Without a stored value the image auto-size mode is ImageScreenSize, not a "none"
				// value.
				return Xceed.Grid.Reporting.ImageAutoSize.ImageScreenSize;
			}

			set
			{
				if( this.Properties.Contains( ImageAutoSizePropertyKey ) )
				{
					if( ( ImageAutoSize )this.Properties[ ImageAutoSizePropertyKey ] == value )
						return;
				}
				this.Properties[ ImageAutoSizePropertyKey ] = value;
				this.OnImageAutoSizeChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImageAutoSizeDefined
		{
			get
			{
				return this.Properties.Contains( ImageAutoSizePropertyKey );
			}
		}

		public void ResetImageAutoSize()
		{
			if( this.Properties.Contains( ImageAutoSizePropertyKey ) )
			{
				this.Properties.Remove( ImageAutoSizePropertyKey );
				this.OnImageAutoSizeChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImageAutoSize()
		{
			return this.IsImageAutoSizeDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImageAutoSize property is changed" )
		]
		public event EventHandler ImageAutoSizeChanged;

		protected virtual void OnImageAutoSizeChanged( EventArgs e )
		{
			if( this.ImageAutoSizeChanged != null )
				this.ImageAutoSizeChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "Indicates the style with which the image is displayed when the CellViewerManager is printed in a report." )
		]
		public ImageStyle ImageStyle
		{
			get
			{
				if( this.Properties.Contains( ImageStylePropertyKey ) )
					return ( ImageStyle )this.Properties[ ImageStylePropertyKey ];

				// The ImageStyle alias at the top of the file resolves this type to the grid's
				// ImageStyle enum. Its unset value is Align.
				return Xceed.Grid.ImageStyle.Align;
			}

			set
			{
				if( this.Properties.Contains( ImageStylePropertyKey ) )
				{
					if( ( ImageStyle )this.Properties[ ImageStylePropertyKey ] == value )
						return;
				}
				this.Properties[ ImageStylePropertyKey ] = value;
				this.OnImageStyleChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsImageStyleDefined
		{
			get
			{
				return this.Properties.Contains( ImageStylePropertyKey );
			}
		}

		public void ResetImageStyle()
		{
			if( this.Properties.Contains( ImageStylePropertyKey ) )
			{
				this.Properties.Remove( ImageStylePropertyKey );
				this.OnImageStyleChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeImageStyle()
		{
			return this.IsImageStyleDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the ImageStyle property is changed" )
		]
		public event EventHandler ImageStyleChanged;

		protected virtual void OnImageStyleChanged( EventArgs e )
		{
			if( this.ImageStyleChanged != null )
				this.ImageStyleChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "Indicates if the image should preserve its aspect ratio when the CellViewerManager is printed in a report." )
		]
		public bool PreserveImageAspectRatio
		{
			get
			{
				if( this.Properties.Contains( PreserveImageAspectRatioPropertyKey ) )
					return ( bool )this.Properties[ PreserveImageAspectRatioPropertyKey ];

				// This default is true, so aspect ratio is preserved unless false is stored
				// explicitly.
				return true;
			}

			set
			{
				if( this.Properties.Contains( PreserveImageAspectRatioPropertyKey ) )
				{
					// Example: on a fresh instance, setting false stores false and raises the
					// event. Setting false again hits this check and returns silently. Setting
					// true then stores true and raises the event again.
					if( ( bool )this.Properties[ PreserveImageAspectRatioPropertyKey ] == value )
						return;
				}
				this.Properties[ PreserveImageAspectRatioPropertyKey ] = value;
				this.OnPreserveImageAspectRatioChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsPreserveImageAspectRatioDefined
		{
			get
			{
				return this.Properties.Contains( PreserveImageAspectRatioPropertyKey );
			}
		}

		public void ResetPreserveImageAspectRatio()
		{
			if( this.Properties.Contains( PreserveImageAspectRatioPropertyKey ) )
			{
				this.Properties.Remove( PreserveImageAspectRatioPropertyKey );
				this.OnPreserveImageAspectRatioChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializePreserveImageAspectRatio()
		{
			return this.IsPreserveImageAspectRatioDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the PreserveImageAspectRatio property is changed" )
		]
		public event EventHandler PreserveImageAspectRatioChanged;

		protected virtual void OnPreserveImageAspectRatioChanged( EventArgs e )
		{
			if( this.PreserveImageAspectRatioChanged != null )
				this.PreserveImageAspectRatioChanged( this, e );
		}

		[
		Category( "Appearance" ),
		Description( "The padding surrounding the CellViewerManager's text, in hundredths of an inch, when it is printed in a report.")
		]
		public Margins TextPadding
		{
			get
			{
				if( this.Properties.Contains( TextPaddingPropertyKey ) )
					return ( Margins )this.Properties[ TextPaddingPropertyKey ];

				// Text padding is independent of ImagePadding, since each uses its own key, but it
				// has the same Margins.Empty default.
				return Margins.Empty;
			}

			set
			{
				if( this.Properties.Contains( TextPaddingPropertyKey ) )
				{
					if( ( Margins )this.Properties[ TextPaddingPropertyKey ] == value )
						return;
				}
				this.Properties[ TextPaddingPropertyKey ] = value;
				this.OnTextPaddingChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false )
		]
		public bool IsTextPaddingDefined
		{
			get
			{
				return this.Properties.Contains( TextPaddingPropertyKey );
			}
		}

		public void ResetTextPadding()
		{
			if( this.Properties.Contains( TextPaddingPropertyKey ) )
			{
				this.Properties.Remove( TextPaddingPropertyKey );
				this.OnTextPaddingChanged( EventArgs.Empty );
			}
		}

		[
		Browsable( false ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeTextPadding()
		{
			return this.IsTextPaddingDefined;
		}

		[
		Category( "Property Changed" ),
		Description( "Raised when the value of the TextPadding property is changed" )
		]
		public event EventHandler TextPaddingChanged;

		protected virtual void OnTextPaddingChanged( EventArgs e )
		{
			if( this.TextPaddingChanged != null )
				this.TextPaddingChanged( this, e );
		}
		#endregion Properties

		/// <summary>
		/// Clears every property at once by dropping the whole table. Afterwards every getter
		/// returns its default and every IsXDefined is false, but none of the eight change events
		/// are raised, unlike the per-property Reset methods.
		/// </summary>
		public void Reset()
		{
			// Setting the field to null, rather than clearing the table, means the next access
			// through Properties allocates a new LightHashtable.
			m_properties = null;
		}

		#region Protected Properties

		/// <summary>
		/// All reads and writes go through this getter, so the table is created on first use,
		/// including from Contains checks. Code inside this class should not touch m_properties
		/// directly unless it handles null.
		/// </summary>
		protected IDictionary Properties
		{
			get
			{
				// The table stays null until first use, so instances that never read or set a
				// value avoid the allocation.
				if( m_properties == null )
					m_properties = new LightHashtable();

				return m_properties;
			}

		}
		#endregion Protected Properties

		#region Private Members

		/// <summary>
		/// Each key is a distinct object instance matched by reference. The keys are shared by all
		/// instances and cannot collide with each other or with keys from other classes.
		/// </summary>
		private static readonly object ImageAlignmentPropertyKey = new object();
		private static readonly object ImageAreaPropertyKey = new object();
		private static readonly object ImagePaddingPropertyKey = new object();
		private static readonly object ImageSizePropertyKey = new object();
		private static readonly object ImageAutoSizePropertyKey = new object();
		private static readonly object ImageStylePropertyKey = new object();
		private static readonly object PreserveImageAspectRatioPropertyKey = new object();
		private static readonly object TextPaddingPropertyKey = new object();
		/// <summary>
		/// This field is null both before first use and after Reset. It is typed as LightHashtable
		/// but exposed to the rest of the class as IDictionary.
		/// </summary>
		private LightHashtable m_properties;
		#endregion Private Members
	}
}
