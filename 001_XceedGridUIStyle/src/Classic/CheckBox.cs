using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
	/// <summary>
	/// Base for the classic theme's check box painters. Each nested subclass overrides only the
	/// defaults that differ for one look and state, and all painting goes through PaintStatic, so
	/// subclasses that are left empty paint exactly like their parent.
	/// </summary>
	internal abstract class CheckBox : IPaintable
	{
		/// <summary>
		/// Shared by every instance and loaded on first use by CheckBitmap. It is never disposed
		/// here, so callers must not dispose the bitmap they get from CheckBitmap.
		/// </summary>
		internal static Bitmap m_checkMap;

		#region Static Methods

		internal static void DrawCheckBitmap(Bitmap checkBitmap, Color foreColor, Graphics graphics, Rectangle checkBoxRectangle, double opacity)
		{
			Bitmap bitmap;
			// The stock bitmap is used as is only for ControlText. Any other color, including
			// checkColor values like WindowText that may look the same, goes through
			// CreateBitmapMask, which builds a new Bitmap on every call.
			if( foreColor == SystemColors.ControlText )
			{
				bitmap = checkBitmap;
			}
			else
			{
				bitmap = CreateBitmapMask( foreColor, checkBitmap );
			}

			// The one-pixel offset moves the mark inside the box's top-left edge. Its size is the
			// bitmap's own, so it is not scaled to fit the box.
			try
			{
				DrawBitmap( bitmap, checkBoxRectangle.Left + 1, checkBoxRectangle.Top + 1, graphics, opacity );
			}
			finally
			{
				if( bitmap != checkBitmap )
					bitmap.Dispose();
			}
		}

		/// <summary>
		/// Returns a copy of originalBitmap in which every pixel with any alpha is replaced by
		/// maskColor at full maskColor alpha. Fully transparent pixels keep their original values,
		/// so the check shape stays but any anti-aliased edge becomes solid. The caller owns the
		/// returned bitmap.
		/// </summary>
		internal static Bitmap CreateBitmapMask( Color maskColor, Bitmap originalBitmap )
		{
			if( originalBitmap == null )
				throw new ArgumentNullException( "originalBitmap" );

			Bitmap maskBitmap = ( Bitmap )originalBitmap.Clone();

			// GetPixel and SetPixel cost one call per pixel, which is only acceptable because the
			// check bitmap is small.
			for( int x = 0; x < originalBitmap.Size.Width; x++ )
			{
				for( int y = 0; y < originalBitmap.Size.Height; y++ )
				{
					if( originalBitmap.GetPixel( x, y ).A > 0 )
						maskBitmap.SetPixel( x, y, maskColor );
				}
			}
			return maskBitmap;
		}

		internal static void DrawBitmap( Image image, int x, int y, Graphics graphics, double opacity )
		{
			if( image == null )
				throw new ArgumentNullException( "image" );

			// The exact comparison means only an opacity of exactly 1 takes the plain DrawImage
			// path. Any other value, even one above 1 or below 0, goes through the color matrix.
			if( opacity == 1 )
			{
				graphics.DrawImage( image, new Rectangle( x, y, image.Size.Width, image.Size.Height ) );
				return;
			}

			// Only the alpha row is scaled. For example, with opacity 0.5 a pixel with alpha 200
			// is drawn with alpha 100, and its RGB values are left unchanged.
			ColorMatrix colorMatrix = new ColorMatrix( new float[][]{   new float[]{1f, 0f, 0f, 0f, 0f},
																		new float[]{0f, 1f, 0f, 0f, 0f},
																		new float[]{0f, 0f, 1f, 0f, 0f},
																		new float[]{0f, 0f, 0f, ( float )opacity, 0f},
																		new float[]{0f, 0f, 0f, 0f, 1f}} );

			using( ImageAttributes imageAttributes = new ImageAttributes() )
			{
				imageAttributes.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

				Rectangle rectangle = new Rectangle( x, y, image.Size.Width, image.Size.Height );

				try
				{
					graphics.DrawImage( image, rectangle, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, imageAttributes );
				}
				catch( System.OutOfMemoryException )
				{
					graphics.DrawImage( image, rectangle, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel );
				}
			}
		}

		/// <summary>
		/// Paints the non-scrolled content of the CheckBox on a Graphics context.
		/// </summary>
		/// <param name="graphics">The Graphics context in which to paint.</param>
		/// <param name="rectangle">The Rectangle in which to paint.</param>
		/// <param name="checkBitmap">
		/// The initial bitmap representing the CheckBox.
		/// </param>
		/// <param name="checkState">The current state of the CheckBox.</param>
		/// <param name="flatStyle">
		/// The type of 3D border appearance to use on the CheckBox.
		/// </param>
		/// <param name="foreColor">
		/// The default foreground color.
		/// </param>
		/// <param name="backColor">
		/// The default background color to scroll with the paint.
		/// </param>
		/// <param name="boxBackColor">
		/// The default background color to use in the tiny CheckBox rectangle.
		/// </param>
		/// <param name="checkColor">
		/// The default color to use when replacing the check mark.
		/// </param>
		/// <param name="backGroundImage">
		/// The image used as the background of the CheckBox.
		/// </param>
		/// <param name="backGroundImageAlignment">
		/// The alignment of the background image.
		/// </param>
		/// <param name="backGroundImageStyle">
		/// The style of the background image.
		/// </param>
		/// <param name="opacity">The opacity to use in the paint.</param>
		public static void PaintStatic
		(
			Graphics graphics,
			Rectangle rectangle,
			Bitmap checkBitmap,
			CheckState checkState,
			FlatStyle flatStyle,
			Color foreColor,
			Color backColor,
			Color boxBackColor,
			Color checkColor,
			Image backGroundImage,
			System.Drawing.ContentAlignment backGroundImageAlignment,
			ImageStyle backGroundImageStyle,
			double opacity
		)
		{
			// The order matters. The cell background goes first, then the optional background
			// image over it, then the box and mark, so later steps cover earlier ones.
			DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
			if( backGroundImage != null )
			{
				// The cast assumes the two ImageStyle enums have matching values.
				DrawTool.DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
			}
			// Empty is only a starting value. Every branch of the switch, including default, sets
			// the box before it is used below.
			Rectangle box = Rectangle.Empty;
			switch( flatStyle )
			{
				case FlatStyle.Flat:
					// In the flat and popup looks, a 10x10 box is filled with the border color.
					// The box is then shrunk to 9x9 and moved by (1,1), so the later fill leaves a
					// one-pixel border only on the top and left. The right and bottom edges of the
					// fill line up with the outer box.
					box = new Rectangle( rectangle.X, rectangle.Y, 10, 10 );
					DrawTool.DrawSolidColorBox( graphics, box, Color.Black, opacity );
					box.Width -= 1;
					box.Height -= 1;
					box.Offset( 1, 1 );
					break;
				case FlatStyle.Popup:
					box = new Rectangle( rectangle.X, rectangle.Y, 10, 10 );
					DrawTool.DrawSolidColorBox( graphics, box, SystemColors.ControlDark, opacity );
					box.Width -= 1;
					box.Height -= 1;
					box.Offset( 1, 1 );
					break;
				default:
					// Standard, System and any other FlatStyle value fall through to this 13x13 3D
					// border. Inflate(-2,-2) turns it into an inner 9x9 area offset by (2,2),
					// inside the two-pixel bevel.
					box = new Rectangle( rectangle.X, rectangle.Y, 13, 13 );
					DrawTool.DrawThreeDimensionalBorder( graphics, box, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );
					box.Inflate( -2, -2 );
					break;
			}
			// The box is always placed at the top-left of the rectangle, with no centering or
			// alignment.
			DrawTool.DrawSolidColor( graphics, box, boxBackColor, opacity );
			// Checked and Indeterminate both draw the same bitmap. A mixed state is told apart
			// only by the check color and box color that its subclass supplies.
			if( checkState == CheckState.Checked || checkState == CheckState.Indeterminate )
			{
				// foreColor is accepted by PaintStatic but never used. The mark's color comes from
				// checkColor alone.
				CheckBox.DrawCheckBitmap( checkBitmap, checkColor, graphics, box, opacity );
			}
		}

		public static void PaintStatic
		(
			Graphics graphics,
			Rectangle rectangle,
			Bitmap checkBitmap,
			CheckState checkState,
			FlatStyle flatStyle,
			Color foreColor,
			Color backColor,
			Color boxBackColor,
			Color checkColor,
			double opacity
		)
		{
			// The alignment and style arguments have no effect here because the background image
			// is null, which skips the image step.
			PaintStatic( graphics, rectangle, checkBitmap, checkState, flatStyle, foreColor, backColor, boxBackColor, checkColor, null, default( System.Drawing.ContentAlignment ), ImageStyle.Stretch, opacity );
		}
		#endregion Static Methods

		#region Default Painting Properties
		/// <summary>
		/// Lazy load with no locking. Two threads that get here at the same time may each create a
		/// bitmap, and the last one assigned is kept.
		/// </summary>
		public virtual Bitmap CheckBitmap
		{
			get
			{
				if( m_checkMap == null )
				{
					// The resource is looked up by name relative to the namespace of ClassicTheme,
					// so renaming or moving either one breaks the load.
					m_checkMap = new Bitmap( typeof( ClassicTheme ), "CheckMark.png" );
				}
				return m_checkMap;
			}
		}
		public virtual Color DefaultBackColor
		{
			get
			{
				return SystemColors.Window;
			}
		}
		public virtual Color DefaultForeColor
		{
			get
			{
				return SystemColors.WindowText;
			}
		}

		public virtual Color DefaultCheckColor
		{
			get
			{
				return SystemColors.WindowText;
			}
		}
		public virtual Color DefaultBoxBackColor
		{
			get
			{
				return SystemColors.Window;
			}
		}
		public virtual FlatStyle DefaultFlatStyle
		{
			get
			{
				return FlatStyle.Standard;
			}
		}
		public virtual CheckState DefaultCheckState
		{
			get
			{
				return CheckState.Unchecked;
			}
		}
		#endregion DefaultPaintingProperties

		/// <summary>
		/// The parameterless overloads paint with the subclass's default colors at full opacity.
		/// </summary>
		public virtual void Paint( Graphics graphics, Rectangle rectangle )
		{
			Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, 1 );
		}

		public virtual void Paint( Graphics graphics, Rectangle rectangle, double opacity )
		{
			Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, opacity );
		}

		/// <summary>
		/// The check state, flat style, box color and check color always come from the virtual
		/// defaults. Only the cell colors, background image and opacity can be passed in.
		/// </summary>
		public virtual void Paint
		(
			Graphics graphics,
			Rectangle rectangle,
			Color foreColor,
			Color backColor,
			Image backGroundImage,
			System.Drawing.ContentAlignment backGroundImageAlignment,
			ImageStyle backGroundImageStyle, bool enabled,
			double opacity
		)
		{
			CheckBox.PaintStatic
			(
				graphics,
				rectangle,
				CheckBitmap,
				DefaultCheckState,
				DefaultFlatStyle,
				foreColor,
				backColor,
				DefaultBoxBackColor,
				DefaultCheckColor,
				backGroundImage,
				backGroundImageAlignment,
				backGroundImageStyle,
				opacity
			);
		}

		public virtual void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
		{
			CheckBox.PaintStatic
			(
					graphics,
					rectangle,
					CheckBitmap,
					DefaultCheckState,
					DefaultFlatStyle,
					foreColor,
					backColor,
					DefaultBoxBackColor,
					DefaultCheckColor,
					opacity
			);
		}

		#region Idles

		/// <summary>
		/// Summary description for CheckBoxIdle.
		/// </summary>
		internal class CheckBoxIdle : CheckBox
		{
		}

		/// <summary>
		/// Summary description for CheckBoxOver.
		/// </summary>
		internal class CheckBoxOver : CheckBox
		{
		}

		/// <summary>
		/// Summary description for CheckBoxDown.
		/// </summary>
		internal class CheckBoxDown : CheckBox.CheckBoxIdle
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxDisabled.
		/// </summary>
		internal class CheckBoxDisabled : CheckBox.CheckBoxDown
		{
		}
		#endregion Idles

		#region Checkeds
		/// <summary>
		/// Summary description for CheckBoxChecked.
		/// </summary>
		internal class CheckBoxChecked : CheckBox
		{
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Checked;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxCheckedDisabled.
		/// </summary>
		internal class CheckBoxCheckedDisabled : CheckBox.CheckBoxChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxCheckedDown.
		/// </summary>
		internal class CheckBoxCheckedDown : CheckBox.CheckBoxChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxCheckedOver.
		/// </summary>
		internal class CheckBoxCheckedOver : CheckBox.CheckBoxChecked
		{
		}
		#endregion Checkeds

		#region Mixeds
		/// <summary>
		/// Summary description for CheckBoxMixed.
		/// </summary>
		internal class CheckBoxMixed : CheckBox
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.ControlLightLight;
				}
			}
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Indeterminate;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxMixedDown.
		/// </summary>
		internal class CheckBoxMixedDown : CheckBox.CheckBoxMixed
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxMixedOver.
		/// </summary>
		internal class CheckBoxMixedOver : CheckBox.CheckBoxMixed
		{
		}
		#endregion Mixeds

		#region Flats
		/// <summary>
		/// Summary description for CheckBoxFlatIdle.
		/// </summary>
		internal class CheckBoxFlatIdle : CheckBox
		{
			public override FlatStyle DefaultFlatStyle
			{
				get
				{
					return FlatStyle.Flat;
				}
			}
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.ControlLightLight;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatOver.
		/// </summary>
		internal class CheckBoxFlatOver : CheckBox.CheckBoxFlatIdle
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.ControlLight;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatDown.
		/// </summary>
		internal class CheckBoxFlatDown : CheckBox.CheckBoxFlatIdle
		{
		}

		/// <summary>
		/// Summary description for CheckBoxFlatDisabled.
		/// </summary>
		internal class CheckBoxFlatDisabled : CheckBox.CheckBoxFlatDown
		{
		}
		#endregion Flats

		#region CheckedFlats
		/// <summary>
		/// Summary description for CheckBoxFlatChecked.
		/// </summary>
		internal class CheckBoxFlatChecked : CheckBox.CheckBoxFlatIdle
		{
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Checked;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatCheckedDisabled.
		/// </summary>
		internal class CheckBoxFlatCheckedDisabled : CheckBox.CheckBoxFlatChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatCheckedDown.
		/// </summary>
		internal class CheckBoxFlatCheckedDown : CheckBox.CheckBoxFlatChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatCheckedOver.
		/// </summary>
		internal class CheckBoxFlatCheckedOver : CheckBox.CheckBoxFlatChecked
		{
		}
		#endregion CheckedFlats

		#region MixedFlats
		/// <summary>
		/// Summary description for CheckBoxFlatMixed.
		/// </summary>
		internal class CheckBoxFlatMixed : CheckBox.CheckBoxFlatIdle
		{
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Indeterminate;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatMixedDown.
		/// </summary>
		internal class CheckBoxFlatMixedDown : CheckBox.CheckBoxFlatMixed
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxFlatMixedOver.
		/// </summary>
		internal class CheckBoxFlatMixedOver : CheckBox.CheckBoxFlatMixed
		{
		}
		#endregion MixedFlats

		#region Popups

		/// <summary>
		/// Summary description for CheckBoxPopupIdle.
		/// </summary>
		internal class CheckBoxPopupIdle : CheckBox
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return Color.White;
				}
			}
			public override FlatStyle DefaultFlatStyle
			{
				get
				{
					return FlatStyle.Popup;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupOver.
		/// </summary>
		internal class CheckBoxPopupOver : CheckBox.CheckBoxPopupIdle
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.ControlLight;
				}
			}

			/// <summary>
			/// These overrides only forward to the base class, so this class paints the same way as
			/// its parent apart from its own DefaultBoxBackColor.
			/// </summary>
			public override void Paint
			(
				System.Drawing.Graphics graphics,
				System.Drawing.Rectangle rectangle,
				System.Drawing.Color foreColor,
				System.Drawing.Color backColor,
				System.Drawing.Image backGroundImage,
				System.Drawing.ContentAlignment backGroundImageAlignment,
				ImageStyle backGroundImageStyle, bool enabled,
				double opacity
			)
			{
				base.Paint( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, enabled, opacity );
			}

			public override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, double opacity)
			{
				base.Paint( graphics, rectangle, foreColor, backColor, opacity );
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupDown.
		/// </summary>
		internal class CheckBoxPopupDown : CheckBox.CheckBoxPopupIdle
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupDisabled.
		/// </summary>
		internal class CheckBoxPopupDisabled : CheckBox.CheckBoxPopupDown
		{
		}
		#endregion Popups

		#region CheckedPopups
		/// <summary>
		/// Summary description for CheckBoxPopupChecked.
		/// </summary>
		internal class CheckBoxPopupChecked : CheckBox.CheckBoxPopupIdle
		{
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Checked;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupCheckedDisabled.
		/// </summary>
		internal class CheckBoxPopupCheckedDisabled : CheckBox.CheckBoxPopupChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupCheckedDown.
		/// </summary>
		internal class CheckBoxPopupCheckedDown : CheckBox.CheckBoxPopupChecked
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupCheckedOver.
		/// </summary>
		internal class CheckBoxPopupCheckedOver : CheckBox.CheckBoxPopupChecked
		{
		}
		#endregion CheckedPopups

		#region MixedPopups
		/// <summary>
		/// Summary description for CheckBoxPopupMixed.
		/// </summary>
		internal class CheckBoxPopupMixed : CheckBox.CheckBoxPopupIdle
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.ControlLightLight;
				}
			}
			public override Color DefaultCheckColor
			{
				get
				{
					return SystemColors.ControlDark;
				}
			}
			public override CheckState DefaultCheckState
			{
				get
				{
					return CheckState.Indeterminate;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupMixedDown.
		/// </summary>
		internal class CheckBoxPopupMixedDown : CheckBox.CheckBoxPopupMixed
		{
			public override Color DefaultBoxBackColor
			{
				get
				{
					return SystemColors.Control;
				}
			}
		}

		/// <summary>
		/// Summary description for CheckBoxPopupMixedOver.
		/// </summary>
		internal class CheckBoxPopupMixedOver : CheckBox.CheckBoxPopupMixed
		{
		}
		#endregion MixedPopups
	}
}
