using System;
using System.ComponentModel;
using System.Drawing;

using Xceed.Utils.Win32;

namespace Xceed.Editors
{
	/// <summary>
	/// The constructors the grid's combo-box editor builds its template through, SetDataBinding,
	/// and the image of the selected item, painted beside the text by ComboBoxTextBoxArea.
	/// </summary>
	public partial class WinComboBox
	{
		#region Constructors

		/// <summary>
		/// Used by the grid: the caller type turns off the licence check for this instance.
		/// </summary>
		public WinComboBox( Type callerType, EnhancedBorderStyle borderStyle )
			: base( callerType, borderStyle )
		{
			// Every other constructor chains to this one, so the combo box is initialized before
			// any binding or property below is applied.
			this.InitializeComboBox();
		}

		public WinComboBox( Type callerType, EnhancedBorderStyle borderStyle, object dataSource, string dataMember, string valueMember )
			: this( callerType, borderStyle )
		{
			// Binding comes before ValueMember. Each longer constructor adds its own properties
			// only after the shorter one it chains to has finished.
			this.SetDataBinding( dataSource, dataMember );
			this.ValueMember = valueMember;
		}

		public WinComboBox( Type callerType, EnhancedBorderStyle borderStyle, object dataSource, string dataMember, string valueMember, string displayFormat )
			: this( callerType, borderStyle, dataSource, dataMember, valueMember )
		{
			this.DisplayFormat = displayFormat;
		}

		public WinComboBox( Type callerType
			, EnhancedBorderStyle borderStyle
			, object dataSource
			, string dataMember
			, string valueMember
			, string imageMember
			, ImagePosition imagePosition
			, Size imageSize
			, string displayFormat )
			: this( callerType, borderStyle, dataSource, dataMember, valueMember, displayFormat )
		{
			this.ImageMember = imageMember;
			this.ImagePosition = imagePosition;
			this.ImageSize = imageSize;
		}

		#endregion

		#region SetDataBinding

		/// <summary>
		/// Sets DataSource and DataMember in one step; the grid's columns are cleared first, as the
		/// DataSource setter does, so that the new schema is rebuilt.
		/// </summary>
		public void SetDataBinding( object dataSource, string dataMember )
		{
			// With no columns there is nothing to reset. Items are cleared only when DataSource is
			// null, so unbound items go together with the columns.
			if( this.DropDownControl.Columns.Count != 0 )
			{
				if( this.DataSource == null )
				{
					this.Items.Clear();
				}

				this.DropDownControl.Columns.Clear();
			}

			this.DropDownControl.SetDataBinding( dataSource, dataMember );
		}

		#endregion

		#region Image properties

		[Category( "Data" )]
		[Description( "The field of the data source from which to draw the image of the selected item." )]
		public string ImageMember
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImageMemberPropertyKey );
				// An unset member reads as an empty string, never null, which is why
				// GetSelectedItemImage tests Length.
				return ( value == null ) ? string.Empty : ( string )value;
			}
			set
			{
				// Null resets the property instead of storing it, so ShouldSerializeImageMember
				// then returns false.
				if( value == null )
				{
					this.ResetImageMember();
					return;
				}

				this.SetImageProperty( WinComboBox.ImageMemberPropertyKey, value );
			}
		}

		public void ResetImageMember()
		{
			this.ResetImageProperty( WinComboBox.ImageMemberPropertyKey );
		}

		public bool ShouldSerializeImageMember()
		{
			return this.IsPropertyDefined( WinComboBox.ImageMemberPropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "The alignment of the image within its area." )]
		public ContentAlignment ImageAlignment
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImageAlignmentPropertyKey );
				// Setting a value equal to this default still stores it, and
				// ShouldSerializeImageAlignment then returns true; only Reset removes it. The same
				// holds for every image property.
				return ( value == null ) ? ContentAlignment.MiddleCenter : ( ContentAlignment )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.ImageAlignmentPropertyKey, value );
			}
		}

		public void ResetImageAlignment()
		{
			this.ResetImageProperty( WinComboBox.ImageAlignmentPropertyKey );
		}

		public bool ShouldSerializeImageAlignment()
		{
			return this.IsPropertyDefined( WinComboBox.ImageAlignmentPropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "How the image is drawn in its area." )]
		public Xceed.UI.ImageStyle ImageStyle
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImageStylePropertyKey );
				return ( value == null ) ? Xceed.UI.ImageStyle.Stretch : ( Xceed.UI.ImageStyle )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.ImageStylePropertyKey, value );
			}
		}

		public void ResetImageStyle()
		{
			this.ResetImageProperty( WinComboBox.ImageStylePropertyKey );
		}

		public bool ShouldSerializeImageStyle()
		{
			return this.IsPropertyDefined( WinComboBox.ImageStylePropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "The space kept around the image." )]
		public Margins ImagePadding
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImagePaddingPropertyKey );
				return ( value == null ) ? Margins.Empty : ( Margins )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.ImagePaddingPropertyKey, value );
			}
		}

		public void ResetImagePadding()
		{
			this.ResetImageProperty( WinComboBox.ImagePaddingPropertyKey );
		}

		public bool ShouldSerializeImagePadding()
		{
			return this.IsPropertyDefined( WinComboBox.ImagePaddingPropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "Where the image is drawn relative to the text; None draws no image." )]
		public ImagePosition ImagePosition
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImagePositionPropertyKey );
				return ( value == null ) ? ImagePosition.None : ( ImagePosition )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.ImagePositionPropertyKey, value );
			}
		}

		public void ResetImagePosition()
		{
			this.ResetImageProperty( WinComboBox.ImagePositionPropertyKey );
		}

		public bool ShouldSerializeImagePosition()
		{
			return this.IsPropertyDefined( WinComboBox.ImagePositionPropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "The size of the image area." )]
		public Size ImageSize
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.ImageSizePropertyKey );
				// When unset, the size is 16 x 16. CalculatePadding reserves this width even when
				// the selected item has no image.
				return ( value == null ) ? new Size( 16, 16 ) : ( Size )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.ImageSizePropertyKey, value );
			}
		}

		public void ResetImageSize()
		{
			this.ResetImageProperty( WinComboBox.ImageSizePropertyKey );
		}

		public bool ShouldSerializeImageSize()
		{
			return this.IsPropertyDefined( WinComboBox.ImageSizePropertyKey );
		}

		[Category( "Appearance" )]
		[Description( "Whether a stretched image keeps its aspect ratio." )]
		public bool PreserveImageAspectRatio
		{
			get
			{
				object value = this.GetPropertyValue( WinComboBox.PreserveImageAspectRatioPropertyKey );
				return ( value == null ) ? true : ( bool )value;
			}
			set
			{
				this.SetImageProperty( WinComboBox.PreserveImageAspectRatioPropertyKey, value );
			}
		}

		public void ResetPreserveImageAspectRatio()
		{
			this.ResetImageProperty( WinComboBox.PreserveImageAspectRatioPropertyKey );
		}

		public bool ShouldSerializePreserveImageAspectRatio()
		{
			return this.IsPropertyDefined( WinComboBox.PreserveImageAspectRatioPropertyKey );
		}

		#endregion

		#region Image area

		/// <summary>
		/// The text keeps clear of the image: its area (ImageSize wide plus the horizontal
		/// ImagePadding) is added to the text padding on the image's side.
		/// </summary>
		protected override Margins CalculatePadding()
		{
			// Example: base left padding 2, ImageSize 16 x 16 and ImagePadding left 1, right 1
			// give imageWidth 18, so the text starts 20 pixels in. Every position other than None
			// and Right reserves the space on the left. Top and bottom padding and
			// ImageSize.Height play no part.
			Margins padding = base.CalculatePadding();
			ImagePosition imagePosition = this.ImagePosition;

			if( imagePosition == ImagePosition.None )
				return padding;

			Margins imagePadding = this.ImagePadding;
			int imageWidth = this.ImageSize.Width + imagePadding.Left + imagePadding.Right;

			if( imagePosition == ImagePosition.Right )
				return new Margins( padding.Left, padding.Right + imageWidth, padding.Top, padding.Bottom );

			return new Margins( padding.Left + imageWidth, padding.Right, padding.Top, padding.Bottom );
		}

		/// <summary>
		/// The image of the selected item: the value of its ImageMember column (an Image, or the
		/// bytes of one), or null.
		/// </summary>
		internal Image GetSelectedItemImage()
		{
			string imageMember = this.ImageMember;

			if( imageMember.Length == 0 )
				return null;

			ComboBoxItem item = this.SelectedItem;

			if( item == null )
				return null;

			// The column value may be an Image or a byte array; any other value gives null.
			object value = item[ imageMember ];
			Image image = value as Image;

			if( image != null )
				return image;

			byte[] bytes = value as byte[];

			if( ( bytes == null ) || ( bytes.Length == 0 ) )
				return null;

			try
			{
				// The bytes go into a new Bitmap because an image from Image.FromStream needs its
				// stream kept open, and this stream closes on leaving the using block. Unlike a
				// stored Image, byte data yields a new Bitmap on every call.
				using( System.IO.MemoryStream stream = new System.IO.MemoryStream( bytes ) )
					return new Bitmap( Image.FromStream( stream ) );
			}
			catch( ArgumentException )
			{
				// Image.FromStream throws ArgumentException for bytes that are not a valid image,
				// so such a value paints no image.
				return null;
			}
		}

		/// <summary>
		/// The image painted beside the text: the selected item's image, which QueryImage
		/// handlers may replace (also with null).
		/// </summary>
		internal Image GetImageToPaint()
		{
			// Handlers receive the item's image and may swap it or set it to null. Whatever they
			// leave in e.Image is painted.
			QueryImageEventArgs e = new QueryImageEventArgs( this.GetSelectedItemImage() );
			this.OnQueryImage( e );
			return e.Image;
		}

		[Category( "Appearance" )]
		[Description( "Raised when the image of the selected item is about to be painted." )]
		public event QueryImageEventHandler QueryImage
		{
			add
			{
				this.Events.AddHandler( WinComboBox.QueryImageEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.QueryImageEventKey, value );
			}
		}

		protected internal virtual void OnQueryImage( QueryImageEventArgs e )
		{
			this.RaiseEvent( WinComboBox.QueryImageEventKey, e );
		}

		/// <summary>
		/// The image is drawn in the text area's non-client band, which is repainted with the frame.
		/// </summary>
		internal void InvalidateImage()
		{
			// Without a handle there is no window to invalidate yet.
			if( ( m_textBoxArea == null ) || !m_textBoxArea.IsHandleCreated )
				return;

			User32.RECT rc = new User32.RECT();

			// The Frame flag brings the non-client area into the repaint. Invalidate alone would
			// repaint only the client area and leave the old image showing.
			ResizableFloatingWindow.RedrawWindow(
				m_textBoxArea.Handle,
				ref rc,
				IntPtr.Zero,
				( uint )( RedrawWindowFlags.Invalidate | RedrawWindowFlags.Frame ) );
		}

		private void SetImageProperty( object key, object value )
		{
			// A value equal to the stored one skips layout and repaint. A first set always stores,
			// even when the value equals the default.
			if( this.IsPropertyDefined( key ) && object.Equals( this.GetPropertyValue( key ), value ) )
				return;

			this.Properties[ key ] = value;
			// Padding depends on these properties, so docked components are moved before the image
			// is repainted.
			this.UpdateDockedComponentsPosition();
			this.InvalidateImage();
		}

		private void ResetImageProperty( object key )
		{
			// Resetting a property that was never set does nothing.
			if( !this.IsPropertyDefined( key ) )
				return;

			this.RemovePropertyValue( key );
			this.UpdateDockedComponentsPosition();
			this.InvalidateImage();
		}

		/// <summary>
		/// Each key is a distinct object and is matched by identity in Properties and Events.
		/// </summary>
		private static readonly object ImageMemberPropertyKey = new object();
		private static readonly object ImageAlignmentPropertyKey = new object();
		private static readonly object ImageStylePropertyKey = new object();
		private static readonly object ImagePaddingPropertyKey = new object();
		private static readonly object ImagePositionPropertyKey = new object();
		private static readonly object ImageSizePropertyKey = new object();
		private static readonly object PreserveImageAspectRatioPropertyKey = new object();
		private static readonly object QueryImageEventKey = new object();

		#endregion
	}
}
