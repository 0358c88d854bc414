/*
 * Defines the WindowsXP-look theme elements for buttons, check boxes, column headers, sort glyphs
 * and combo box borders. Each visual state is a nested subclass. Its constructor loads an image
 * skin from the given ResourceSet under a fixed key and stores it in Skin. Painting is inherited
 * from WindowsXPPaintable, which hands the whole rectangle to that skin. Several column header
 * variants reuse the idle header image by chaining to its constructor, and one of them flips it
 * vertically. The sort glyphs use no skin at all: they draw a small triangle outline from line
 * segments, shaded with colors derived from the back color.
 */
using System.Drawing;
using System.Resources;
using Xceed.Utils.Drawing;
using Xceed.UI.Skins;

namespace Xceed.UI.WindowsXP
{
  /// <summary>
  /// Groups the four push-button states. The parent is abstract with a protected constructor, so
  /// instances come from derived state classes, and each of those assigns Skin in its constructor.
  /// </summary>
  internal abstract class Button : WindowsXPPaintable
  {
    #region Constructors

    protected Button()
    {
    }

    #endregion

    #region Nested type: ButtonIdle

    internal class ButtonIdle : Button
    {
      public ButtonIdle( ResourceSet resourceManager )
      {
        // The key names the image in the resource set, and sibling states differ only in this key.
        // Adding a state therefore means a new subclass plus a matching resource.
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "Button" );
      }
    }

    #endregion

    #region Nested type: ButtonDown

    internal class ButtonDown : Button
    {
      public ButtonDown( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ButtonDown" );
      }
    }

    #endregion

    #region Nested type: ButtonDisabled

    internal class ButtonDisabled : Button
    {
      public ButtonDisabled( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ButtonDisabled" );
      }
    }

    #endregion

    #region Nested type: ButtonOver

    internal class ButtonOver : Button, IPaintable
    {
      public ButtonOver( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ButtonOver" );
      }
    }

    #endregion
  }

  /// <summary>
  /// Covers each combination of three check states (unchecked, checked, mixed) with four
  /// interaction states (idle, over, down, disabled), twelve nested classes in all. Each one is
  /// bound to its own resource key.
  /// </summary>
  internal abstract class CheckBox : WindowsXPPaintable
  {
    #region Constructors

    protected CheckBox()
    {
    }

    #endregion

    #region Nested type: CheckBoxIdle

    internal class CheckBoxIdle : CheckBox
    {
      public CheckBoxIdle( ResourceSet resourceManager )
      {
        // The unchecked idle state uses the bare key. The other states append Checked or Mixed,
        // then Over, Down or Disabled, to it.
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBox" );
      }
    }

    #endregion

    #region Nested type: CheckBoxOver

    internal class CheckBoxOver : CheckBox
    {
      public CheckBoxOver( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxOver" );
      }
    }

    #endregion

    #region Nested type: CheckBoxDown

    internal class CheckBoxDown : CheckBox
    {
      public CheckBoxDown( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxDown" );
      }
    }

    #endregion

    #region Nested type: CheckBoxDisabled

    internal class CheckBoxDisabled : CheckBox
    {
      public CheckBoxDisabled( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxDisabled" );
      }
    }

    #endregion

    #region Nested type: CheckBoxCheckedDisabled

    internal class CheckBoxCheckedDisabled : CheckBox
    {
      public CheckBoxCheckedDisabled( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxCheckedDisabled" );
      }
    }

    #endregion

    #region Nested type: CheckBoxChecked

    internal class CheckBoxChecked : CheckBox
    {
      public CheckBoxChecked( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxChecked" );
      }
    }

    #endregion

    #region Nested type: CheckBoxCheckedDown

    internal class CheckBoxCheckedDown : CheckBox
    {
      public CheckBoxCheckedDown( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxCheckedDown" );
      }
    }

    #endregion

    #region Nested type: CheckBoxCheckedOver

    internal class CheckBoxCheckedOver : CheckBox
    {
      public CheckBoxCheckedOver( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxCheckedOver" );
      }
    }

    #endregion

    #region Nested type: CheckBoxMixed

    internal class CheckBoxMixed : CheckBox
    {
      public CheckBoxMixed( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxMixed" );
      }
    }

    #endregion

    #region Nested type: CheckBoxMixedDown

    internal class CheckBoxMixedDown : CheckBox
    {
      public CheckBoxMixedDown( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxMixedDown" );
      }
    }

    #endregion

    #region Nested type: CheckBoxMixedOver

    internal class CheckBoxMixedOver : CheckBox
    {
      public CheckBoxMixedOver( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxMixedOver" );
      }
    }

    #endregion

    #region Nested type: CheckBoxMixedDisabled

    internal class CheckBoxMixedDisabled : CheckBox
    {
      public CheckBoxMixedDisabled( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "CheckBoxMixedDisabled" );
      }
    }

    #endregion
  }

  /// <summary>
  /// Header borders: idle, over and down load their own images. Disabled, First, Last, Alone and
  /// LastAlone derive from ColumnHeaderBorderIdle, so they paint the idle image, and only LastAlone
  /// changes it.
  /// </summary>
  internal abstract class ColumnHeaderBorder : WindowsXPPaintable
  {
    #region Constructors

    protected ColumnHeaderBorder()
    {
    }

    #endregion

    #region Nested type: ColumnHeaderBorderIdle

    internal class ColumnHeaderBorderIdle : ColumnHeaderBorder
    {
      public ColumnHeaderBorderIdle( ResourceSet resourceManager )
      {
        // The header keys are the ShortcutBarHeaderItem images, with Over and Down suffixes for
        // the hot and pressed looks.
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItem" );
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderDisabled

    /// <summary>
    /// Passes the resource set to the idle constructor, which loads the skin. Nothing else changes,
    /// so a disabled header paints exactly like an idle one.
    /// </summary>
    internal class ColumnHeaderBorderDisabled : ColumnHeaderBorder.ColumnHeaderBorderIdle
    {
      public ColumnHeaderBorderDisabled( ResourceSet resourceManager )
        : base( resourceManager )
      {
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderOver

    internal class ColumnHeaderBorderOver : ColumnHeaderBorder
    {
      public ColumnHeaderBorderOver( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItemOver" );
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderDown

    internal class ColumnHeaderBorderDown : ColumnHeaderBorder
    {
      public ColumnHeaderBorderDown( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItemDown" );
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderFirst

    /// <summary>
    /// First, Last and Alone add no behavior of their own; each is a separate type over the idle
    /// image.
    /// </summary>
    internal class ColumnHeaderBorderFirst : ColumnHeaderBorder.ColumnHeaderBorderIdle
    {
      public ColumnHeaderBorderFirst( ResourceSet resourceManager )
        : base( resourceManager )
      {
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderLast

    internal class ColumnHeaderBorderLast : ColumnHeaderBorder.ColumnHeaderBorderIdle
    {
      public ColumnHeaderBorderLast( ResourceSet resourceManager )
        : base( resourceManager )
      {
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderAlone

    internal class ColumnHeaderBorderAlone : ColumnHeaderBorder.ColumnHeaderBorderIdle
    {
      public ColumnHeaderBorderAlone( ResourceSet resourceManager )
        : base( resourceManager )
      {
      }
    }

    #endregion

    #region Nested type: ColumnHeaderBorderLastAlone

    internal class ColumnHeaderBorderLastAlone : ColumnHeaderBorder.ColumnHeaderBorderIdle
    {
      public ColumnHeaderBorderLastAlone( ResourceSet resourceManager )
        : base( resourceManager )
      {
        // This runs after the base constructor has loaded the idle skin, so Skin is already set
        // here. RotateNoneFlipY mirrors it top to bottom without rotating.
        this.Skin.RotateFlip( System.Drawing.RotateFlipType.RotateNoneFlipY );
      }
    }

    #endregion
  }

  internal abstract class ColumnHeaderBorderBackground : WindowsXPPaintable
  {
    #region Constructors

    protected ColumnHeaderBorderBackground()
    {
    }

    #endregion

    #region Nested type: ColumnHeaderBorderBackgroundIdle

    /// <summary>
    /// Loads the header background image. This nested class derives from ColumnHeaderBorder, so
    /// Skin and painting come through that chain from WindowsXPPaintable.
    /// </summary>
    internal class ColumnHeaderBorderBackgroundIdle : ColumnHeaderBorder
    {
      public ColumnHeaderBorderBackgroundIdle( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderBackground" );
      }
    }

    #endregion
  }

  /// <summary>
  /// Draws the sort-direction triangle with lines instead of a skin, so it implements IPaintable
  /// directly rather than deriving from WindowsXPPaintable.
  /// </summary>
  internal abstract class ColumnHeaderSortingGlyph : IPaintable
  {
    private const int glyphHeight = 7;
    private const int glyphWidth = 8;

    #region Constructors

    protected ColumnHeaderSortingGlyph()
    {
    }

    #endregion

    /// <summary>
    /// These defaults are used by the overloads that take no colors. The Down subclasses override
    /// both, so they draw on black.
    /// </summary>
    public virtual System.Drawing.Color DefaultBackColor
    {
      get
      {
        return SystemColors.Control;
      }
    }

    public virtual System.Drawing.Color DefaultForeColor
    {
      get
      {
        return SystemColors.ControlText;
      }
    }

    /// <summary>
    /// Each shorter overload funnels into the five-argument Paint with the default colors, here at
    /// full opacity of 1. A subclass therefore overrides only that one method and its defaults.
    /// </summary>
    public virtual void Paint( Graphics graphics, Rectangle rectangle )
    {
      this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, 1 );
    }

    public virtual void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, opacity );
    }

    public virtual void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
    {
      // The base draws the ascending glyph; each nested subclass overrides this to call its own
      // PaintStatic.
      ColumnHeaderSortingGlyphIdleAscending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
    }

    public virtual void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, Xceed.UI.ImageStyle backGroundImageStyle, bool enabled, double opacity )
    {
    }

    #region Nested type: ColumnHeaderSortingGlyphIdleAscending

    /// <summary>
    /// Paint and PaintStatic draw the same thing; the static form lets the base class draw this
    /// glyph without an instance.
    /// </summary>
    internal class ColumnHeaderSortingGlyphIdleAscending : ColumnHeaderSortingGlyph
    {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        ColumnHeaderSortingGlyphIdleAscending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
      }

      /// <summary>
      /// Only backColor shapes the output. The shades are ControlPaint.LightLight and
      /// ControlPaint.Dark of it, given backColor's alpha again, and foreColor is not read.
      /// </summary>
      public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        using( Pen textPen = new Pen( Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.LightLight( backColor ) ) ) )
        {
          // Apex at the top center, base along the bottom edge. For rectangle (10, 20, 8, 7) the
          // points are top (14, 20), left (10, 27) and right (18, 27).
          Point top = new Point( rectangle.Left + ( rectangle.Width / 2 ), rectangle.Top );
          Point left = new Point( rectangle.Left, rectangle.Bottom );
          Point right = new Point( rectangle.Right, rectangle.Bottom );

          // Draws top to right to left in the light shade, covering the right side and the base.
          DrawTool.DrawSolidColorLines( graphics, new Point[] 
            { 
              top,
              right,
              left 
            }, Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.LightLight( backColor ) ), opacity );

          // Then draws the left side, top to left, in the dark shade, so that edge differs from
          // the other two.
          DrawTool.DrawSolidColorLines( graphics, top, left, Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.Dark( backColor ) ), opacity );
        }
      }
    }

    #endregion

    #region Nested type: ColumnHeaderSortingGlyphIdleDescending

    internal class ColumnHeaderSortingGlyphIdleDescending : ColumnHeaderSortingGlyph
    {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        ColumnHeaderSortingGlyphIdleDescending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
      }

      /// <summary>
      /// Mirror of the ascending glyph: the point named top is the apex at the bottom center, and
      /// the base runs along the top edge. For rectangle (10, 20, 8, 7) that gives (14, 27), (10,
      /// 20) and (18, 20).
      /// </summary>
      public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        using( Pen textPen = new Pen( Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.LightLight( backColor ) ) ) )
        {
          Point top = new Point( rectangle.Left + ( rectangle.Width / 2 ), rectangle.Bottom );
          Point left = new Point( rectangle.Left, rectangle.Top );
          Point right = new Point( rectangle.Right, rectangle.Top );

          // Draws apex to left to right in the dark shade, covering the left side and the base
          // along the top.
          DrawTool.DrawSolidColorLines( graphics, new Point[] 
            { 
              top,
              left,
              right
            }, Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.Dark( backColor ) ), opacity );

          // Adds the right side, apex to right, in the light shade.
          DrawTool.DrawSolidColorLines( graphics, top, right, Color.FromArgb( backColor.A, System.Windows.Forms.ControlPaint.LightLight( backColor ) ), opacity );
        }
      }
    }

    #endregion

    #region Nested type: ColumnHeaderSortingGlyphDownAscending

    /// <summary>
    /// Pressed ascending glyph with the same drawing. The color-less Paint overloads now pass Black
    /// as back color, so both shades derive from black instead of the control color.
    /// </summary>
    internal class ColumnHeaderSortingGlyphDownAscending : ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleAscending
    {
      public override Color DefaultForeColor
      {
        get
        {
          return Color.White;
        }
      }

      public override Color DefaultBackColor
      {
        get
        {
          return Color.Black;
        }
      }
    }

    #endregion

    #region Nested type: ColumnHeaderSortingGlyphDownDescending

    /// <summary>
    /// Pressed descending counterpart, with the same White and Black defaults.
    /// </summary>
    internal class ColumnHeaderSortingGlyphDownDescending : ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleDescending
    {
      public override Color DefaultForeColor
      {
        get
        {
          return Color.White;
        }
      }

      public override Color DefaultBackColor
      {
        get
        {
          return Color.Black;
        }
      }
    }

    #endregion
  }

  /// <summary>
  /// Combo box border in two states, idle and disabled, each loading its own ComboBoxBorder image
  /// from the resource set.
  /// </summary>
  internal abstract class ComboBoxBorder : WindowsXPPaintable
  {
    #region Constructors

    protected ComboBoxBorder()
    {
    }

    #endregion

    #region Nested type: ComboBoxBorderIdle

    internal class ComboBoxBorderIdle : ComboBoxBorder
    {
      public ComboBoxBorderIdle( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ComboBoxBorder" );
      }
    }

    #endregion

    #region Nested type: ComboBoxBorderDisabled

    internal class ComboBoxBorderDisabled : ComboBoxBorder
    {
      public ComboBoxBorderDisabled( ResourceSet resourceManager )
      {
        this.Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ComboBoxBorderDisabled" );
      }
    }

    #endregion
  }
}
