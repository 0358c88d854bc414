/*
 * Builds a PDF file in memory. A Document owns every PDF object: Add gives each one a sequential
 * object number and appends it to a content list in that order. The Font, Image, ExtGState and
 * Pattern factories turn System.Drawing fonts, images, graphics states and brushes into PDF
 * resources. They reuse an earlier resource when a link list shows the same input was seen before.
 * A Generate overload then writes the header, every registered object, the cross-reference table
 * and the trailer, and afterwards empties all registries and principal objects, so one instance
 * yields one file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Xceed.Pdf;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Defs;
using Xceed.Pdf.Utils.IO;
using Xceed.Pdf.Utils.Collections;
using Xceed.Pdf.Atoms;

namespace Xceed.Pdf
{
	/// <summary>
	/// Provides a PDF document.
	/// </summary>
	public class Document
	{

		/// <summary>
		/// Constructs an instaunce of the PDF document.
		/// </summary>
		public Document()
		{
			// Create options.
			_options = DocumentOption.None;

			// Create standart fonts.
			_basicFonts = new StringArray(25);
			// These 22 names are stored in lower case, and CheckBasicFont compares with exact,
			// case-sensitive equality, so callers must pass lower-case names to get a match.
			_basicFonts.Add("arial");
			_basicFonts.Add("arial black");
			_basicFonts.Add("arial narrow");
			_basicFonts.Add("book antiqua");
			_basicFonts.Add("bookman old style");
			_basicFonts.Add("century gothic");
			_basicFonts.Add("century schoolbook");
			_basicFonts.Add("comic sans ms");
			_basicFonts.Add("courier");
			_basicFonts.Add("courier new");
			_basicFonts.Add("garamond");
			_basicFonts.Add("georgia");
			_basicFonts.Add("impact");
			_basicFonts.Add("letter gothic mt");
			_basicFonts.Add("microsoft sans serif");
			_basicFonts.Add("monospace");
			_basicFonts.Add("monotype corsiva");
			_basicFonts.Add("serif");
			_basicFonts.Add("tahoma");
			_basicFonts.Add("times new roman");
			_basicFonts.Add("times new roman mt extra bold");
			_basicFonts.Add("verdana");

			// Create local fonts collection.
			_localFonts = new LocalFontCollection();

			// Create serial id.
			_serialId = 0;

			// Create content collection.
			_content = new ObjectCollection();

			// Create fonts collection.
			_fonts = new FontCollection();

			// Create font links collection.
			_fontLinks = new FontLinkCollection();

			// Create images collection.
			_images = new ImageCollection();

			// Create image links collection.
			_imageLinks = new ImageLinkCollection();

			// Create extGStates collection.
			_egStates = new ExtGStateCollection();

			// Create graphics state links collection.
			_egStateLinks = new ExtGStateLinkCollection();

			// Create patterns collection.
			_patterns = new PatternCollection();

			// Create pattern links collection.
			_patternLinks = new PatternLinkCollection();

			// Create templates collection.
			_templates = new TemplateCollection();

			// Create ASCII85 encoder.
			_ascii85Encoder = new ASCII85Encoder();

			// Create flate encoder.
			_flateEncoder = new FlateEncoder();

			// Create encryptor.
			_encryptor = new Encryptor();


			// Create catalog principal object.
			_catalog = new Catalog();

			// Create info principal object.
			_info = new Info();

			// Create encrypt principal object.
			_encrypt = new Encrypt();

			// Create pages principal object
			_pages = new Pages();

			// Create oulines principal object.
			_outlines = new Outline();

			// Create viewer preferences principal object.
			_vp = new ViewerPreferences();

			// Create metadata object.
			_metadata = new Metadata();

			// Register principal objects.
			this.Add(_catalog);
			// The catalog, added just above, gets id 1, and these follow as ids 2 to 6 in this
			// order, which is also their write order. Encrypt is not registered here; Generate
			// adds it only when encryption is requested.
			this.Add(_info);
			this.Add(_pages);
			this.Add(_outlines);
			this.Add(_vp);
			this.Add(_metadata);

			// Register subprincipal objects.
			_catalog.Pages = _pages;
			// Together with Pages set just above, these links hang the other principal objects off
			// the catalog, which the trailer names as /Root.
			_catalog.Outlines = _outlines;
			_catalog.ViewerPreferences = _vp;
			_catalog.Metadata = _metadata;

			// Create temp buffer.
			_tempBuffer = null;

			// Set advanced mode.
			_advancedMode = false;
		}


		/// <summary>
		/// Gets or sets a value for tuning the document.
		/// </summary>
		public DocumentOption Options
		{
			// Read only inside Generate, so any flags set before generation apply to every stream.
			// Encrypt, Compress and Encode are tested there as separate bits and can be combined.
			get { return _options; }
			set { _options = value; }
		}


		/// <summary>
		/// Gets a principal document object - catalog.
		/// </summary>
		public Catalog Catalog
		{
			get { return _catalog; }
		}
		/// <summary>
		/// Gets a principal document object - info.
		/// </summary>
		public Info Info
		{
			get { return _info; }
		}
		/// <summary>
		/// Gets a principal document object - encryption.
		/// </summary>
		public Encrypt Encrypt
		{
			get { return _encrypt; }
		}
		/// <summary>
		/// Gets a principal document object - pages.
		/// </summary>
		public Pages Pages
		{
			get { return _pages; }
		}
		/// <summary>
		/// Gets a principal document object - outlines.
		/// </summary>
		public Outline Outlines
		{
			get { return _outlines; }
		}
		/// <summary>
		/// Gets a principal document object - viewer preferences.
		/// </summary>
		public ViewerPreferences ViewerPreferences
		{
			get { return _vp; }
		}
		/// <summary>
		/// Gets a principal document object - metadata.
		/// </summary>
		public Metadata Metadata
		{
			get { return _metadata; }
		}

		
		/// <summary>
		/// Gets or sets a temp buffer, used for draw instruments.
		/// </summary>
		public FileBuffer TempBuffer
		{
			set { _tempBuffer = value; }
			get { return _tempBuffer; }
		}
		
		/// <summary>
		/// Gets or sets a mode of creating a PDF. 
		/// </summary>
		public Boolean AdvancedMode
		{
			// When true, Generate writes a %PDF-1.4 header; otherwise it writes %PDF-1.3.
			get { return _advancedMode; }
			set { _advancedMode = value; }
		}
	
		
		private DocumentOption _options;

		private Catalog _catalog;
		private Info _info;
		private Encrypt _encrypt;
		private Pages _pages;
		private Outline _outlines;
		private ViewerPreferences _vp;
		private Metadata _metadata;

		private StringArray _basicFonts;
		private LocalFontCollection _localFonts;

		/// <summary>
		/// Last object number handed out by Add. Each Add increments it once and appends once to
		/// _content, so it stays equal to _content.Size.
		/// </summary>
		private Int32 _serialId;

		/// <summary>
		/// Objects in id order. Generate relies on position i holding id i + 1, so that xref entry
		/// n describes object n.
		/// </summary>
		private ObjectCollection _content;

		private FontCollection _fonts;
		/// <summary>
		/// Several links may point to one font, for example when two system fonts resolve to the
		/// same internal name.
		/// </summary>
		private FontLinkCollection _fontLinks;

		private ImageCollection _images;
		/// <summary>
		/// Filled only by cached image requests; uncached images appear in _images alone.
		/// </summary>
		private ImageLinkCollection _imageLinks;

		private ExtGStateCollection _egStates;
		private ExtGStateLinkCollection _egStateLinks;

		private PatternCollection _patterns;
		/// <summary>
		/// One link per distinct brush that produced a pattern; brushes that produced none get no
		/// link.
		/// </summary>
		private PatternLinkCollection _patternLinks;

		private TemplateCollection _templates;

		private ASCII85Encoder _ascii85Encoder;
		private FlateEncoder _flateEncoder;
		private Encryptor _encryptor;

		private FileBuffer _tempBuffer;
		
		private Boolean _advancedMode;


		#region Public members

		/// <summary>
		/// Creates a font. 
		/// </summary>
		/// <param name="internalFont">System font.</param>
		/// <param name="embed">If embed equals true then font is embeded.</param>
		public Font Font(System.Drawing.Font internalFont, Boolean embed)
		{
			if (internalFont == null)
				return null;

			FontLink link = null;
			Int32 i;
			Int32 cnt;

			// First pass: a system font that was already linked returns its existing PDF font, and
			// nothing new is created or registered.
			for (i = 0, cnt = _fontLinks.Size; i < cnt; i++)
			{
				link = _fontLinks[i];
				if (link.Equals(internalFont))
				{
					return link.Font;
				}
			}

			// The index is one past the fonts registered so far, for example 3 when two exist. If
			// the font turns out to be a duplicate below, this instance is dropped and the index
			// stays unused.
			Font font = new TTFont(_fonts.Size + 1);
			font.InternalFont = internalFont;
			font.Document = this;
			font.Init();

			// Second pass: a different system font may resolve, through Init, to an InternalName
			// already in use. It is then mapped to that existing font, so one PDF font serves both
			// inputs and only a new link is stored.
			for (i = 0, cnt = _fontLinks.Size; i < cnt; i++)
			{
				link = _fontLinks[i];
				if (link.Equals(font.InternalName))
				{
					font = link.Font;
					link = new FontLink(internalFont, font);
					_fontLinks.Add(link);

					// Embedding is only ever switched on. A later request with embed false leaves
					// an already embedded font embedded.
					if (embed)
						font.Embeded = true;

					return font;
				}
			}
			_fonts.Add(font);

			link = new FontLink(internalFont, font);
			_fontLinks.Add(link);

			if (embed)
				font.Embeded = true;

			return font;
		}
		/// <summary>
		/// Creates a font.
		/// </summary>
		/// <param name="localFont">Local font.</param>
		/// <param name="embed">If embed equals true then font is embeded.</param>
		public Font Font(LocalFont localFont, Boolean embed)
		{
			if (localFont == null)
				return null;

			FontLink link = null;
			Int32 i;
			Int32 cnt;

			// Same two-pass lookup as the system-font overload, keyed by the local font. Both
			// kinds of link share _fontLinks, so a local font and a system font with the same
			// InternalName end up on one PDF font.
			for (i = 0, cnt = _fontLinks.Size; i < cnt; i++)
			{
				link = _fontLinks[i];
				if (link.Equals(localFont))
				{
					return link.Font;
				}
			}

			Font font = new TTFont(_fonts.Size + 1);
			font.LocalFont = localFont;
			font.Document = this;
			font.Init();

			for (i = 0, cnt = _fontLinks.Size; i < cnt; i++)
			{
				link = _fontLinks[i];
				if (link.Equals(font.InternalName))
				{
					font = link.Font;
					link = new FontLink(localFont, font);
					_fontLinks.Add(link);

					if (embed)
						font.Embeded = true;

					return font;
				}
			}
			_fonts.Add(font);

			link = new FontLink(localFont, font);
			_fontLinks.Add(link);

			if (embed)
				font.Embeded = true;

			return font;
		}

		/// <summary>
		/// Creates an image.
		/// </summary>
		/// <param name="internalImage">System image.</param>
		/// <param name="compressor">Ph image compressor.</param>
		/// <param name="cached">If cached equals true then if image was before then return it.</param>
		public Image Image(System.Drawing.Image internalImage,
			ImageCompressor compressor,
			Boolean cached)
		{
			Image image = null;
			if (internalImage == null || compressor == null)
				return image;

			// This counts images only and is separate from the object id that this.Add assigns
			// below. For example, the third image gets 3 whatever its object number is.
			Int32 serialId = _images.Size + 1;

			if (cached)
			{
				Int32 i = 0;
				Int32 cnt = _imageLinks.Size;
				Boolean found = false;

				// Linear search for a link with the same image and compressor. The same image with
				// a different compressor yields a separate PDF image.
				while (!found && i < cnt)
				{
					ImageLink link = _imageLinks[i];
					if (link.Equals(internalImage, compressor))
					{
						found = true;
						image = link.Image;
					}
					else
						i++;
				}

				if (!found)
				{
					// A new image is recorded in three places: the link for later cached lookups,
					// the image list that sets the next serial id, and the document content that
					// gives it an object number.
					image = new Image(serialId);
					image.Document = this;
					image.InternalImage = internalImage;
					image.Compressor = compressor;
					image.Init();
					ImageLink link = new ImageLink(internalImage, image);
					_imageLinks.Add(link);
					_images.Add(image);
					this.Add(image);
				}
			}
			else
			{
				// Uncached images get no link, so a later cached request for the same image will
				// not find them and creates another copy.
				image = new Image(serialId);
				image.Document = this;
				image.InternalImage = internalImage;
				image.Compressor = compressor;
				image.Init();
				_images.Add(image);
				this.Add(image);
			}
			return image;
		}

		/// <summary>
		/// Creates an extended graphics state.
		/// </summary>
		/// <param name="state">Graphics state.</param>
		public ExtGState ExtGState(GraphicsState state)
		{
			ExtGState extGState = null;
			if (state == null)
				return extGState;

			// As with images, this numbers graphics states separately from the object id assigned
			// by this.Add.
			Int32 serialId = _egStates.Size + 1;

			Int32 i = 0;
			Int32 cnt = _egStateLinks.Size;
			Boolean found = false;

			while (!found && i < cnt)
			{
				ExtGStateLink link = _egStateLinks[i];
				if (link.Equals(state))
				{
					found = true;
					extGState = link.ExtGState;
				}
				else
					i++;
			}

			if (!found)
			{
				// Only the two opacities are carried over. The link is built from the new
				// ExtGState alone, so later matches depend on the values copied into it.
				extGState = new ExtGState(serialId);
				extGState.StrokeOpacity = state.StrokeOpacity;
				extGState.NonstrokeOpacity = state.NonstrokeOpacity;
				ExtGStateLink link = new ExtGStateLink(extGState);
				_egStateLinks.Add(link);
				_egStates.Add(extGState);
				this.Add(extGState);
			}
			return extGState;
		}

		/// <summary>
		/// Creates a pattern.
		/// </summary>
		/// <param name="brush">System brush.</param>
		public Pattern Pattern(System.Drawing.Brush brush)
		{
			Pattern pattern = null;
			if (brush == null)
				return pattern;

			Int32 serialId = _patterns.Size + 1;

			Int32 i = 0;
			Int32 cnt = _patternLinks.Size;
			Boolean found = false;

			// Pattern reuse is keyed on the brush through PatternLink.Equals. A hit returns the
			// earlier pattern without rebuilding it.
			while(!found && i < cnt)
			{
				PatternLink link = _patternLinks[i];
				if (link.Equals(brush))
				{
					found = true;
					pattern = link.Pattern;
				}
				else
					i++;
			}
			
			if (!found)
			{
				if (brush is LinearGradientBrush)
				{
					LinearGradientBrush linearBrush = (LinearGradientBrush) brush;
					ShadingPattern shadeingPattern = new ShadingPattern(serialId);
					shadeingPattern.Document = this;
					
					AxialShading axialShading = new AxialShading();
					shadeingPattern.Shading = axialShading;
					// The y axis is flipped: coordinates start at the rectangle's bottom with a
					// negative height. For example, X=10, Y=20, W=100, H=50 gives (10, 70, 100,
					// -50).
					axialShading.Coords = new RectangleF(linearBrush.Rectangle.X, linearBrush.Rectangle.Bottom,
						linearBrush.Rectangle.Width, -linearBrush.Rectangle.Height);

					LinearGradientFunction linearFunction = new LinearGradientFunction();
					axialShading.Function = linearFunction;

					ColorBlend cb = null;
					try
					{
						// If reading the blend throws or yields null, the two LinearColors are
						// used at positions 0 and 1, giving a plain two-colour gradient.
						cb = linearBrush.InterpolationColors;
					}
					catch
					{ }

					if (cb != null)
					{
						linearFunction.Colors = cb.Colors;
						linearFunction.Positions = cb.Positions;
					}
					else
					{
						linearFunction.Colors = linearBrush.LinearColors;
						linearFunction.Positions = new Single[]{0F, 1F};
					}

					shadeingPattern.Init();

					pattern = shadeingPattern;
				}

				if (brush is TextureBrush)
				{
					TextureBrush textureBrush = (TextureBrush) brush;
					if (textureBrush.Image != null)
					{
						// Only a texture brush with an image yields a pattern; the image is tiled
						// and compressed with a Flate RGB compressor.
						TilingPattern tilingPattern = new TilingPattern(serialId);
						tilingPattern.Document = this;
						tilingPattern.InternalImage = textureBrush.Image;
						tilingPattern.Compressor = new FlateRGBImageCompressor();
						tilingPattern.Init();
						pattern = tilingPattern;
					}
				}
				if (brush is HatchBrush)
				{
					HatchBrush hatchBrush = (HatchBrush) brush;
					
					// Hatch styles not listed in the switch keep this default, so they render as a
					// cross hatch.
					BrushStyle brushStyle = BrushStyle.Cross;
					switch (hatchBrush.HatchStyle)
					{
						case HatchStyle.BackwardDiagonal:
						{
							brushStyle = BrushStyle.BackwardDiagonal;
							break;
						}
						case HatchStyle.Cross:
						{
							brushStyle = BrushStyle.Cross;
							break;
						}
						case HatchStyle.DiagonalBrick:
						{
							brushStyle = BrushStyle.DiagonalBrick;
							break;
						}
						case HatchStyle.DiagonalCross:
						{
							brushStyle = BrushStyle.DiagonalCross;
							break;
						}
						case HatchStyle.Divot:
						{
							brushStyle = BrushStyle.Divot;
							break;
						}
						case HatchStyle.ForwardDiagonal:
						{
							brushStyle = BrushStyle.ForwardDiagonal;
							break;
						}
						case HatchStyle.Horizontal:
						{
							brushStyle = BrushStyle.Horizontal;
							break;
						}
						case HatchStyle.HorizontalBrick:
						{
							brushStyle = BrushStyle.HorizontalBrick;
							break;
						}
						case HatchStyle.OutlinedDiamond:
						{
							brushStyle = BrushStyle.OutlinedDiamond;
							break;
						}
						case HatchStyle.Percent05:
						{
							brushStyle = BrushStyle.Percent05;
							break;
						}
						case HatchStyle.Percent10:
						{
							brushStyle = BrushStyle.Percent10;
							break;
						}
						case HatchStyle.Percent20:
						{
							brushStyle = BrushStyle.Percent20;
							break;
						}
						case HatchStyle.Percent25:
						{
							brushStyle = BrushStyle.Percent25;
							break;
						}
						case HatchStyle.Percent30:
						{
							brushStyle = BrushStyle.Percent30;
							break;
						}
						case HatchStyle.Percent40:
						{
							brushStyle = BrushStyle.Percent40;
							break;
						}
						case HatchStyle.Percent50:
						{
							brushStyle = BrushStyle.Percent50;
							break;
						}
						case HatchStyle.Percent60:
						{
							brushStyle = BrushStyle.Percent60;
							break;
						}
						case HatchStyle.Percent70:
						{
							brushStyle = BrushStyle.Percent70;
							break;
						}
						case HatchStyle.Percent75:
						{
							brushStyle = BrushStyle.Percent75;
							break;
						}
						case HatchStyle.Percent80:
						{
							brushStyle = BrushStyle.Percent80;
							break;
						}
						case HatchStyle.Percent90:
						{
							brushStyle = BrushStyle.Percent90;
							break;
						}
						case HatchStyle.Shingle:
						{
							brushStyle = BrushStyle.Shingle;
							break;
						}
						case HatchStyle.SolidDiamond:
						{
							brushStyle = BrushStyle.SolidDiamond;
							break;
						}
						case HatchStyle.Sphere:
						{
							brushStyle = BrushStyle.Sphere;
							break;
						}
						case HatchStyle.Trellis:
						{
							brushStyle = BrushStyle.Trellis;
							break;
						}
						case HatchStyle.Vertical:
						{
							brushStyle = BrushStyle.Vertical;
							break;
						}
						case HatchStyle.Wave:
						{
							brushStyle = BrushStyle.Wave;
							break;
						}
						case HatchStyle.Weave:
						{
							brushStyle = BrushStyle.Weave;
							break;
						}
						case HatchStyle.ZigZag:
						{
							brushStyle = BrushStyle.ZigZag;
							break;
						}
					}

					Int32 width = brushStyle.Width;
					Int32 height = brushStyle.Height;
					// The bitmap is one cell of the hatch, sized by the chosen style. The tiling
					// pattern repeats it to fill an area.
					Bitmap hatchImage = new Bitmap(width, height);
					System.Drawing.Color bkColor = hatchBrush.BackgroundColor;
					System.Drawing.Color frColor = hatchBrush.ForegroundColor;
					// Integer division rounds down: a white background and a black foreground give
					// (127, 127, 127). FromArgb with three components makes the colour opaque.
					Byte mdR = (Byte) ((bkColor.R + frColor.R) / 2);
					Byte mdG = (Byte) ((bkColor.G + frColor.G) / 2);
					Byte mdB = (Byte) ((bkColor.B + frColor.B) / 2);
					System.Drawing.Color mdColor = System.Drawing.Color.FromArgb(mdR, mdG, mdB);
					Int32 x;
					Int32 y;
					Int32 index = 0;
					// Pattern bytes are read row by row, so cell (x, y) uses index y * width + x.
					for (y = 0; y < height; y++)
					{
						for (x = 0; x < width; x++)
						{
							Byte value = brushStyle.Pattern[index];
							// Byte 0 draws the background, 1 the foreground and 2 the midpoint
							// colour. Any other value leaves the pixel at the new bitmap's initial
							// value.
							if (value == 0)
								hatchImage.SetPixel(x, y, bkColor);
							if (value == 1)
								hatchImage.SetPixel(x, y, frColor);
							if (value == 2)
								hatchImage.SetPixel(x, y, mdColor);
							index++;
						}
					}

					TilingPattern tilingPattern = new TilingPattern(serialId);
					tilingPattern.Document = this;
					tilingPattern.InternalImage = hatchImage;
					tilingPattern.Compressor = new FlateRGBImageCompressor();
					tilingPattern.Init();
					pattern = tilingPattern;
				}

				// Other brush kinds, such as a solid brush, or a texture brush without an image,
				// leave pattern null. Nothing is registered, null is returned, and the next call
				// with that brush repeats the checks.
				if (pattern != null)
				{
					PatternLink link = new PatternLink(brush, pattern);
					_patternLinks.Add(link);
					_patterns.Add(pattern);
					this.Add(pattern);
				}
			}
			return pattern;
		}


		/// <summary>
		/// Register a new template.
		/// </summary>
		/// <param name="template">Template.</param>
		public void RegisterTemplate(Template template)
		{
			if (template == null)
				return;

			// Template indexes start at 1 and follow registration order. The index is assigned
			// only to a template not yet registered.
			Int32 index = _templates.Size + 1;
			Int32 i = 0;
			Int32 cnt = _templates.Size;
			Boolean found = false;

			while(!found && i < cnt)
			{
				// Reference equality: registering the same instance twice is a no-op, while an
				// equal but separate instance is registered again.
				if (template == _templates[i])
					found = true;
				else
					i++;
			}

			if (!found)
			{
				template.Index = index;
				_templates.Add(template);
				template.Document = this;
				this.Add(template); 
			}			
		}

		#endregion

		#region Service members
		
		public StringArray BasicFonts
		{
			get { return _basicFonts; }
		}
		public LocalFontCollection LocalFonts
		{
			get { return _localFonts; }
		}

		public ASCII85Encoder ASCII85Encoder
		{
			get { return _ascii85Encoder; }
		}
		public FlateEncoder FlateEncoder
		{
			get { return _flateEncoder; }
		}
		public Encryptor Encryptor
		{
			get { return _encryptor; }
		}

		/// <summary>
		/// Object numbers start at 1 and follow call order. A null argument is ignored and consumes
		/// no number.
		/// </summary>
		public void Add(Object obj)
		{
			if (obj == null)
				return; 
				
			_serialId += 1;
			obj.Id = _serialId;
			obj.Document = this;
			_content.Add(obj);
			// AddNotify runs after the id, document and content position are set, so the object
			// can already use them.
			obj.AddNotify();
		}

		public Boolean CheckBasicFont(System.String fontName)
		{
			Boolean found = false;
			Int32 i = 0;
			Int32 cnt = _basicFonts.Size;
			while (!found && i < cnt)
			{
				// fontName must not be null. Once Generate has run, _basicFonts is empty and every
				// name returns false.
				if (fontName.Equals(_basicFonts[i]))
					found = true;
				else
					i++;
			}
			return found;
		}
		#endregion

		/// <summary>
		/// Order matters: fonts are embedded first, then the header, then objects written in id
		/// order. Each object's start offset is recorded for the xref table, and the table's own
		/// offset ends the file after the trailer.
		/// </summary>
		private void Generate(IOutputStream output)
		{
			// Embed fonts.
			Int32 i;
			Int32 cnt;
			// Only fonts flagged by a Font call with embed true are embedded, and this happens
			// before any object is written.
			for (i= 0, cnt = _fonts.Size; i < cnt; i++)
			{
				Font font = _fonts[i];
				if (font.Embeded)
					font.Embed();
			}

			// Create cross referenc array.
			Xceed.Pdf.Utils.Collections.Array xrefs = new Xceed.Pdf.Utils.Collections.Array();

			// Write signature.
			if (_advancedMode)
				output.Write("%PDF-1.4");
			else
				output.Write("%PDF-1.3");
			// After the version line comes a comment line holding four bytes above 127, so that
			// tools treat the file as binary, as the PDF format recommends.
			output.Write((byte)10);
			output.Write("%");
			output.Write((byte)226);
			output.Write((byte)227);
			output.Write((byte)207);
			output.Write((byte)211);
			output.Write((byte)10);

			// Save current offset.
			Int64 offset = output.Size;

			// Create and adding head pseudoobject.
			XRef head = new XRef(0, 65535);
			// Entry 0 is the head of the free list, with generation 65535, so entry n lines up
			// with object n.
			xrefs.Add(head);

			// Content encrypting. 
			bool encrypt = false;
			if ((_options &  DocumentOption.Encrypt) == DocumentOption.Encrypt)
			{
				encrypt = true;
				// Registered here so it takes the id after all other content and is written last.
				// The loop below includes it because cnt is read after this call.
				this.Add(_encrypt);
				_encrypt.CreateKeys(_encryptor);
				output.Encryptor = _encryptor;
			}

			// Save objects.
			Stream stream = null;
			// Because ids equal position + 1, each xref added in this loop describes the object
			// with that number.
			for (i= 0, cnt = _content.Size; i < cnt; i++)
			{
				Object obj = _content[i];

				// Content encrypting. 
				if (encrypt)
					_encryptor.UpdateKey(obj.Id, obj.GenerationId);

				// Create and adding xref.
				xrefs.Add(new XRef(offset, obj.GenerationId));

				// Get stream.
				if (obj is Stream)
					stream = (Stream) obj;
				// A template is written through its own stream, so the same filters apply to it as
				// to plain streams.
				if (obj is Template)
					stream = ((Template)obj).Stream;

				// Process stream.
				if (stream != null)
				{
					// Flags are OR'ed into the stream's filters, so Compress and Encode together
					// apply both before the object is written.
					if ((_options & DocumentOption.Compress) == DocumentOption.Compress)
						stream.Filters |= StreamFilter.FlateDecode;

					if ((_options & DocumentOption.Encode) == DocumentOption.Encode)
						stream.Filters |= StreamFilter.ASCII85Decode;

					stream.ApplyFilters();
					// Cleared so the next object, which may be neither a stream nor a template, is
					// not filtered with this one.
					stream = null;
				}

				// Serialize.
				obj.Write(output);

				// Get current offset.
				offset = output.Size;
			}

			// Get xref count.
			Int32 xrefCnt = xrefs.Size;
			
			// Write cross reference table.
			output.Write("xref");
			output.Write((byte)10);
			// One subsection starting at object 0 with xrefCnt entries, including the free-list
			// head.
			output.Write("0 ");
			output.Write(xrefCnt);
			output.Write((byte)10);

			for (i = 0; i < xrefCnt; i++)
			{
				XRef xref = (XRef) xrefs[i];
				output.Write(xref.ResourceName());
				output.Write((byte)10);
			}

			// Write trailer.
			output.Write("trailer");
			output.Write((byte)10);

			output.Write("<<");
			output.Write((byte)10);

			// /Size counts the head entry as well, so it is one more than the number of objects.
			output.Write("/Size ");
			output.Write(xrefCnt);
			output.Write((byte)10);

			output.Write("/Root ");
			(new Reference(_catalog)).Write(output);
			output.Write((byte)10);
			
			output.Write("/Info ");
			(new Reference(_info)).Write(output);
			output.Write((byte)10); 

			if (encrypt)
			{
				output.Write("/Encrypt ");
				(new Reference(_encrypt)).Write(output);
				output.Write((byte)10); 
			}

			output.Write(">>");
			output.Write((byte)10);

			output.Write("startxref");
			output.Write((byte)10);
			// After the loop, offset holds the position right after the last object, which is
			// where the xref table begins.
			output.Write(offset);
			output.Write((byte)10);
			output.Write("%%EOF");
			
			// Clean.
			_content.Clear();

			// After this, Catalog, Info, Pages and the other principal accessors return null and
			// every registry is empty, so the instance is spent after one generation.
			_basicFonts.Clear();
			_localFonts.Clear();

			_fonts.Clear();
			_fontLinks.Clear();

			_images.Clear();
			_imageLinks.Clear();

			_egStates.Clear();
			_egStateLinks.Clear();

			_patterns.Clear();
			_patternLinks.Clear();

			_templates.Clear();

			_catalog = null;
			_info = null;
			_encrypt = null;
			_pages = null;
			_outlines = null;
			_vp = null;
			_metadata = null;

			_ascii85Encoder = null;
			_flateEncoder = null;
			_encryptor = null;
		}

		/// <summary>
		/// Generates a PDF file.
		/// </summary>
		public OutputStream Generate()
		{
			OutputStream strm = new OutputStream();
			this.Generate(strm);
			return strm;
		}
		/// <summary>
		/// Generates a PDF file.
		/// </summary>
		public void Generate(System.String fileName)
		{
			// FileMode.Create replaces any existing file with the same name.
			FileStream strm = new FileStream(fileName, FileMode.Create);
			this.Generate(strm);
			strm.Close();
		}
		/// <summary>
		/// Generates a PDF file.
		/// </summary>
		public void Generate(System.IO.Stream stream)
		{
			if (stream == null)
				return;

			bool seekable = false;
			try
			{
				// Reading Length throws for streams that cannot seek. That failure reaches the
				// catch with seekable still false, so the fallback runs before anything is
				// written.
				stream.Length.ToString();
				seekable = true;
				OutputStream2 strm = new OutputStream2(stream);
				this.Generate(strm);
			}
			catch
			{
				// A failure once generation has started is passed on: the document is partly
				// written and partly consumed, so it cannot be generated again.
				if (seekable)
					throw;
				// The whole PDF is built in memory first and then copied to the stream in a single
				// write.
				MemoryStream mem = new MemoryStream();
				OutputStream2 strm = new OutputStream2(mem);
				this.Generate(strm);
				// GetBuffer returns the whole backing array, which can be larger than the data, so
				// the count must come from mem.Length.
				stream.Write(mem.GetBuffer(), 0, (Int32) mem.Length);
				mem.Close();
			}
		}
	}
}
