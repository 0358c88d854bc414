/*
 * Builds a PDF file from a graph of objects. Document gives each registered object the next serial
 * id and shares fonts, images, graphics states, patterns and templates among the drawing surfaces
 * that request them. Its Generate method writes every registered object, then the cross-reference
 * table and the trailer, to an output stream. Arena records, for one drawing surface, which shared
 * resources that surface uses and which procedure sets they need, always asking its document for
 * the shared object first. AnnotCollection is a growable array of annotations, and Catalog and
 * AxialShading write their own dictionaries when the document writes them. Objects must be added
 * before Generate runs, because Generate walks the content list once and then empties the
 * document.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Xceed.Drawing;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.IO;
using Xceed.Pdf.Utils.Collections;
using Xceed.Pdf.Atoms;

namespace Xceed.Pdf
{
  internal class Action : Object
  {
    internal Action()
    {
    }
  }

  internal class Annot : Object
  {
    internal Annot()
    {
    }
  }

  /// <summary>
  /// Growable array of annotations whose used length is Size and whose capacity is the length of
  /// Buffer. When Owner is set, single-item Add, Insert and the indexer setter also register the
  /// annotation with the owner page's document, which gives it an object id.
  /// </summary>
  internal class AnnotCollection
  {
    internal AnnotCollection() :
      this(10)
    {
    }

    internal AnnotCollection(int capacity)
    {
      _owner = null;
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Annot[capacity];
      _size = 0;
    }

    internal Page Owner
    {
      get {
        return _owner;
      }
      set {
        _owner = value;
      }
    }

    internal Annot[] Buffer
    {
      get {
        return _buffer;
      }
    }

    internal int Size
    {
      get {
        return _size;
      }
    }

    internal int GrowCapacity
    {
      get {
        return _growCapacity;
      }
      set {
        _growCapacity = value;
      }
    }

    /// <summary>
    /// The getter reads straight from the buffer, so an index between Size and capacity returns
    /// null rather than failing. The setter registers the new value with the owner's document
    /// before storing it.
    /// </summary>
    internal Annot this[int index]
    {
      get {
        return _buffer[index];
      }
      set {
        if (_owner != null) {
          _owner.Document.Add(value);
        }
        _buffer[index] = value;
      }
    }

    /// <summary>
    /// The new capacity comes from GrowCapacity when it is non-zero, e.g. 10 plus a step of 5 gives
    /// 15. Math.Max stops a capacity of 0 from staying 0 when it doubles.
    /// </summary>
    private void Grow()
    {
      if (_growCapacity == 0) {
        // With no grow step set the capacity doubles, e.g. 10 becomes 20.
        _capacity = Math.Max(_capacity << 1, 1);
      }
      else {
        _capacity += _growCapacity;
      }
      // Only the first _size slots are copied, and the rest of the new array stays null.
      Annot[] temp = new Annot[_capacity];

      for (int i = 0; i < _size; i++) {
        temp[i] = _buffer[i];
      }
      _buffer = temp;
    }

    /// <summary>
    /// Moves the items from index up to the end by shift places, walking from the last item
    /// backwards so that none is overwritten before it moves, and nulls each vacated slot. The
    /// caller must already have grown the buffer to at least _size + shift. Example: size 3, index
    /// 1, shift 1 copies slot 2 to 3, then slot 1 to 2, leaving slot 1 empty and size 4.
    /// </summary>
    private void ShiftRight(int index, int shift)
    {
      int i = 0;
      while (_size - i > index) {
        i++;
        _buffer[_size + shift - i] = _buffer[_size - i];
        _buffer[_size - i] = null;
      }
      _size += shift;
    }

    /// <summary>
    /// Copies the items from index onward down to index - shift, skipping any source or target
    /// outside the used range, then sets the size to the start of the gap plus the number of items
    /// moved. Example: size 4 and Remove(1) calls this with index 2 and shift 1, so slot 2 goes to
    /// 1 and slot 3 goes to 2, moved is 2, and the size becomes 2 - 1 + 2 = 3.
    /// </summary>
    private void ShiftLeft(int index, int shift)
    {
      int s = index - shift;
      int t = index;
      int moved = 0;

      for (int i = s; i < _size; i++) {
        if ((s >= 0) && (s < _size)) {
          if ((t >= 0) && (t < _size)) {
            _buffer[s] = _buffer[t];
            moved++;
          }
        }
        s++;
        t++;
      }
      _size = index - shift + moved;
      // A negative result, which comes from a shift larger than index, is clamped so the size
      // never drops below zero.
      if (_size < 0) {
        _size = 0;
      }
    }

    /// <summary>
    /// Returns the slot the value landed in, which is the old Size.
    /// </summary>
    internal int Add(Annot value)
    {
      if (_owner != null) {
        _owner.Document.Add(value);
      }
      if (_size >= _capacity) {
        Grow();
      }
      _buffer[_size] = value;
      _size++;
      return (_size - 1);
    }

    internal void Add(Annot[] buffer)
    {
      Add(buffer, 0, buffer.Length);
    }

    internal void Add(Annot[] buffer, int size)
    {
      Add(buffer, 0, size);
    }

    /// <summary>
    /// The end of the copy is clamped to the buffer's length, so an oversized count copies only
    /// what exists. Example: with a length of 5, an offset of 2 and a size of 10, items 2 to 4 are
    /// appended. Range adds do not pass the items to the owner's document.
    /// </summary>
    internal void Add(Annot[] buffer, int offset, int size)
    {
      int i = offset;
      int j = buffer.Length;

      if (j > offset + size) {
        j = offset + size;
      }
      // Grows repeatedly because a single grow step may not make room for the whole range.
      while (_size + j - i > _capacity) {
        Grow();
      }
      for (; i < j; i++) {
        _buffer[_size] = buffer[i];
        _size++;
      }
    }

    internal void Insert(Annot value, int index)
    {
      // An index at or past the end turns the insert into an append, which registers the value
      // itself, so the registration below is skipped.
      if (index >= _size) {
        Add(value);
        return;
      }
      if (_owner != null) {
        _owner.Document.Add(value);
      }
      if (_size >= _capacity) {
        Grow();
      }
      ShiftRight(index, 1);
      _buffer[index] = value;
    }

    internal void Insert(Annot[] buffer, int index)
    {
      Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert(Annot[] buffer, int size, int index)
    {
      Insert(buffer, 0, size, index);
    }

    /// <summary>
    /// Uses the same end clamping as the range Add, opens a gap of j - i slots at index, and then
    /// fills it in order.
    /// </summary>
    internal void Insert(Annot[] buffer, int offset, int size, int index)
    {
      if (index >= _size) {
        Add(buffer, offset, size);
        return;
      }

      int i = offset;
      int j = buffer.Length;

      if (j > offset + size) {
        j = offset + size;
      }
      while (_size + j - i > _capacity) {
        Grow();
      }
      ShiftRight(index, j - i);

      for (; i < j; i++) {
        _buffer[index] = buffer[i];
        index++;
      }
    }

    internal void Remove(int index)
    {
      ShiftLeft(index + 1, 1);
    }

    /// <summary>
    /// Shifting the tail left from index + count by count places drops count items starting at
    /// index.
    /// </summary>
    internal void Remove(int index, int count)
    {
      ShiftLeft(index + count, count);
    }

    internal void Clear()
    {
      for (int i = 0; i < _size; i++) {
        _buffer[i] = null;
      }
      _size = 0;
    }

    private Page _owner;
    private Annot[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;
  }

  /// <summary>
  /// Resource bookkeeping for one drawing surface. The Font, Image, ExtGState and Pattern methods
  /// obtain the shared object from the document and then record it once, by reference, in this
  /// surface's own list. They also widen the procedure-set flags that the surface's content needs.
  /// </summary>
  public class Arena : Object
  {
    internal Arena()
    {
      _width = 0;
      _height = 0;
      _procset = StreamProcset.None;
      _fonts = new FontCollection();
      _images = new ImageCollection();
      _egStates = new ExtGStateCollection();
      _patterns = new PatternCollection();
      _templates = new TemplateCollection();
      _states = new Xceed.Pdf.Utils.Collections.Stack();
      _state = new GraphicsState();
      _stream = new Stream();
      _graphics = null;
    }

    internal float Width
    {
      get {
        return _width;
      }
    }

    public float Height
    {
      get {
        return _height;
      }
    }

    internal StreamProcset Procset
    {
      get {
        return _procset;
      }
    }

    internal GraphicsState State
    {
      get {
        return _state;
      }
    }

    internal Stream Stream
    {
      get {
        return _stream;
      }
    }

    public Graphics Graphics
    {
      get {
        return _graphics;
      }
    }

    /// <summary>
    /// Pushes the current state and makes the given one current, so each RestoreState undoes one
    /// SaveState.
    /// </summary>
    internal void SaveState(GraphicsState state)
    {
      _states.Push(_state);
      _state = state;
    }

    internal GraphicsState RestoreState()
    {
      // An unbalanced restore on an empty stack keeps the current state instead of failing.
      if (_states.Size > 0) {
        _state = (GraphicsState)_states.Pop();
      }
      return _state;
    }

    /// <summary>
    /// Returns the document's shared font, or null when the document returns none. The first time a
    /// font is seen on this surface, it is listed and the Text procedure set is switched on.
    /// </summary>
    internal Font Font(Xceed.Drawing.Font internalFont, bool embed)
    {
      Font font = _document.Font(internalFont, embed);

      if (font != null) {
        int i = 0;
        int size = _fonts.Size;
        bool b = false;

        for (; (i < size) && (b == false); i++) {
          if (font == _fonts[i]) {
            b = true;
          }
        }
        if (b == false) {
          _procset |= StreamProcset.Text;
          _fonts.Add(font);
        }
      }
      return font;
    }

    internal Font Font(LocalFont localFont, bool embed)
    {
      Font font = _document.Font(localFont, embed);

      if (font != null) {
        int i = 0;
        int size = _fonts.Size;
        bool b = false;

        for (; (i < size) && (b == false); i++) {
          if (font == _fonts[i]) {
            b = true;
          }
        }
        if (b == false) {
          _procset |= StreamProcset.Text;
          _fonts.Add(font);
        }
      }
      return font;
    }

    internal Image Image(Xceed.Drawing.Image internalImage, ImageCompressor compressor, bool cached)
    {
      // The procedure set is chosen from the compressor type before the document is asked, so it
      // is widened even if no image comes back. The two Flate grey and black-and-white compressors
      // need ImageB and any other compressor needs ImageC.
      if (compressor is Xceed.Pdf.Utils.FlateBWImageCompressor ||
          compressor is Xceed.Pdf.Utils.FlateGreyImageCompressor) {
        _procset |= StreamProcset.ImageB;
      }
      else {
        _procset |= StreamProcset.ImageC;
      }

      Image image = _document.Image(internalImage, compressor, cached);

      if (image != null) {
        int i = 0;
        int size = _images.Size;
        bool b = false;

        for (; (i < size) && (b == false); i++) {
          if (image == _images[i]) {
            b = true;
          }
        }
        if (b == false) {
          _images.Add(image);

          // there is only one mask image per image
          Image maskImage = image.Mask;

          // The mask is listed right after its image, and only when that image is first listed, so
          // repeated use of an image does not list its mask twice.
          if (maskImage != null) {
            _images.Add(maskImage);
          }
        }
      }
      return image;
    }

    internal ExtGState ExtGState(GraphicsState state)
    {
      ExtGState extGState = _document.ExtGState(state);

      if (extGState != null) {
        int i = 0;
        int size = _egStates.Size;
        bool b = false;

        for (; (i < size) && (b == false); i++) {
          if (extGState == _egStates[i]) {
            b = true;
          }
        }
        if (b == false) {
          _egStates.Add(extGState);
        }
      }
      return extGState;
    }

    internal Pattern Pattern(Brush brush)
    {
      Pattern pattern = _document.Pattern(brush);

      if (pattern != null) {
        int i = 0;
        int size = _patterns.Size;
        bool b = false;

        for (; (i < size) && (b == false); i++) {
          if (pattern == _patterns[i]) {
            b = true;
          }
        }
        if (b == false) {
          _patterns.Add(pattern);
        }
      }
      return pattern;
    }


    /// <summary>
    /// Unlike the other methods, this one does not forward to the document. It only keeps a
    /// de-duplicated list of the templates this surface uses, and it ignores null.
    /// </summary>
    internal void RegisterTemplate(Template template)
    {
      if (template == null) {
        return;
      }

      int i = 0;
      int size = _templates.Size;
      bool b = false;

      for (; (i < size) && (b == false); i++) {
        if (template == _templates[i]) {
          b = true;
        }
      }
      if (b == false) {
        _templates.Add(template);
      }
    }

    protected float _width;
    protected float _height;
    protected StreamProcset _procset;
    protected FontCollection _fonts;
    protected ImageCollection _images;
    protected ExtGStateCollection _egStates;
    protected PatternCollection _patterns;
    protected TemplateCollection _templates;
    protected Xceed.Pdf.Utils.Collections.Stack _states;
    protected GraphicsState _state;
    protected Stream _stream;
    protected Graphics _graphics;
  }

  /// <summary>
  /// Axial shading whose colour function becomes a separate indirect object. Init must run before
  /// WriteBody so that the function has a document id for the Function reference.
  /// </summary>
  internal class AxialShading : Shading
  {
    internal AxialShading()
    {
      _coords = new RectangleF(0.0f, 0.0f, 1.0f, 0.0f);
      _function = null;
    }

    /// <summary>
    /// Without a function there is nothing to prepare. Otherwise the function is initialised
    /// against the same document and then added to it, which gives it the id that WriteBody
    /// references.
    /// </summary>
    internal override void Init()
    {
      if (_function == null) {
        return;
      }
      _function.Document = _document;
      _function.Init();
      _document.Add(_function);
    }

    internal RectangleF Coords
    {
      get {
        return _coords;
      }
      set {
        _coords = value;
      }
    }

    internal Function Function
    {
      get {
        return _function;
      }
      set {
        _function = value;
      }
    }

    protected override void WriteBody(IOutputStream stream)
    {
      Xceed.Pdf.Atoms.Dictionary d = new Xceed.Pdf.Atoms.Dictionary();

      // The shading is written as a dictionary of type 2 in DeviceRGB, with the antialias flag
      // from the base class and the coordinates from Coords, which default to (0, 0, 1, 0).
      d.WrapBound = 1;

      Xceed.Pdf.Atoms.Dictionary.EntryCollection c = d.Content;

      // shading type: linear
      c.Add(new Name("ShadingType"), new Integer(2));

      // colour space: device rgb
      c.Add(new Name("ColorSpace"), new Name("DeviceRGB"));

      // antialias
      c.Add(new Name("AntiAlias"), new Xceed.Pdf.Atoms.Boolean(_antiAlias));

      // coords: start and end points
      c.Add(new Name("Coords"), new Xceed.Pdf.Atoms.Rectangle(_coords));

      // function
      if (_function != null) {
        c.Add(new Name("Function"), new Reference(_function));
      }

      // extend: start and end colors are extended
      Xceed.Pdf.Atoms.Array a = new Xceed.Pdf.Atoms.Array();

      // Both flags are true so that colour continues past the start and end points instead of
      // stopping there.
      a.Content.Add(new Xceed.Pdf.Atoms.Boolean(true));
      a.Content.Add(new Xceed.Pdf.Atoms.Boolean(true));
      c.Add(new Name("Extend"), a);

      d.Write(stream);
    }

    private RectangleF _coords;
    private Function _function;
  }

  public class Catalog : Object
  {
    internal Catalog() :
      this(CatalogPageMode.UseNone)
    {
    }

    internal Catalog(CatalogPageMode pageMode)
    {
      _pages = null;
      _outlines = null;
      _pageMode = pageMode;
      _vp = null;
      _metadata = null;
      _lang = null;
    }

    internal Pages Pages
    {
      get {
        return _pages;
      }
      set {
        _pages = value;
      }
    }

    internal Outline Outlines
    {
      get {
        return _outlines;
      }
      set {
        _outlines = value;
      }
    }

    internal CatalogPageMode PageMode
    {
      get {
        return _pageMode;
      }
      set {
        _pageMode = value;
      }
    }

    internal ViewerPreferences ViewerPreferences
    {
      get {
        return _vp;
      }
      set {
        _vp = value;
      }
    }

    internal Metadata Metadata
    {
      get {
        return _metadata;
      }
      set {
        _metadata = value;
      }
    }

    public string Lang
    {
      get {
        return _lang;
      }
      set {
        _lang = value;
      }
    }

    /// <summary>
    /// Writes Type, Pages and Lang every time, and writes Outlines, ViewerPreferences and Metadata
    /// only when they are set. A PageMode value outside the four handled cases writes no PageMode
    /// entry.
    /// </summary>
    protected override void WriteBody(IOutputStream stream)
    {
      Xceed.Pdf.Atoms.Dictionary d = new Xceed.Pdf.Atoms.Dictionary();

      d.WrapBound = 1;

      Xceed.Pdf.Atoms.Dictionary.EntryCollection c = d.Content;

      // object type
      c.Add(new Name("Type"), new Name("Catalog"));

      // pages
      c.Add(new Name("Pages"), new Reference(_pages));

      // language
      c.Add(new Name("Lang"), new Xceed.Pdf.Atoms.String(_lang));

      // outline (optional)
      if (_outlines != null) {
        c.Add(new Name("Outlines"), new Reference(_outlines));
      }

      // page mode
      switch (_pageMode) {
      case CatalogPageMode.UseNone:
        c.Add(new Name("PageMode"), new Name("UseNone"));
        break;
      case CatalogPageMode.UseOutlines:
        c.Add(new Name("PageMode"), new Name("UseOutlines"));
        break;
      case CatalogPageMode.UseThumbs:
        c.Add(new Name("PageMode"), new Name("UseThumbs"));
        break;
      case CatalogPageMode.FullScreen:
        c.Add(new Name("PageMode"), new Name("FullScreen"));
        break;
      }

      // viewer prefenreces
      if (_vp != null) {
        c.Add(new Name("ViewerPreferences"), new Reference(_vp));
      }

      // metadata
      if (_metadata != null) {
        c.Add(new Name("Metadata"), new Reference(_metadata));
      }

      d.Write(stream);
    }

    private Pages _pages;
    private Outline _outlines;
    private CatalogPageMode _pageMode;
    private ViewerPreferences _vp;
    private Metadata _metadata;
    private string _lang;
  }

  /// <summary>
  /// Owns every object in one PDF file. Add numbers objects in the order they arrive, the link
  /// collections map source fonts, images, states and brushes to the PDF objects already made for
  /// them, and Generate serialises everything once.
  /// </summary>
  public class Document
  {
    public Document()
    {
      // license verification
      Licenser.VerifyLicense();

      // The basic font names are stored in lowercase.
      _options = DocumentOption.None;
      _basicFonts = new StringArray(25);

      // populate basic fonts
      BasicFonts.Add("arial");
      BasicFonts.Add("arial black");
      BasicFonts.Add("arial narrow");
      BasicFonts.Add("book antiqua");
      BasicFonts.Add("bookman old style");
      BasicFonts.Add("century gothic");
      BasicFonts.Add("century schoolbook");
      BasicFonts.Add("comic sans ms");
      BasicFonts.Add("courier");
      BasicFonts.Add("courier new");
      BasicFonts.Add("garamond");
      BasicFonts.Add("georgia");
      BasicFonts.Add("impact");
      BasicFonts.Add("letter gothic mt");
      BasicFonts.Add("microsoft sans serif");
      BasicFonts.Add("monospace");
      BasicFonts.Add("monotype corsiva");
      BasicFonts.Add("serif");
      BasicFonts.Add("tahoma");
      BasicFonts.Add("times new roman");
      BasicFonts.Add("times new roman mt extra bold");
      BasicFonts.Add("verdana");

      _localFonts = new Xceed.Pdf.Utils.LocalFontCollection();
      _serialId = 0;
      _content = new ObjectCollection();
      _fonts = new FontCollection();
      _fontLinks = new FontLinkCollection();
      _images = new ImageCollection();
      _imageLinks = new ImageLinkCollection();
      _egStates = new ExtGStateCollection();
      _egStateLinks = new ExtGStateLinkCollection();
      _patterns = new PatternCollection();
      _patternLinks = new PatternLinkCollection();
      _templates = new TemplateCollection();

      _ascii85Encoder = new Xceed.Pdf.Utils.ASCII85Encoder();
      _flateEncoder = new Xceed.Pdf.Utils.FlateEncoder();
      _encryptor = new Xceed.Pdf.Utils.Encryptor();

      // Encrypt is created here but only added to the content list in Generate when the Encrypt
      // option is set, so it gets the id after the last added object.
      _catalog = new Catalog();
      _info = new Info();
      _encrypt = new Encrypt();
      _pages = new Pages();
      _outlines = new Outline();
      _vp = new ViewerPreferences();
      _metadata = new Metadata();

      // registrate basic objects
      Add(_catalog);
      Add(_info);
      Add(_pages);
      Add(_outlines);
      Add(_vp);
      Add(_metadata);

      // setup internal links
      _catalog.Pages = _pages;
      _catalog.Outlines = _outlines;
      _catalog.ViewerPreferences = _vp;
      _catalog.Metadata = _metadata;
      _tempBuffer = null;
      _advancedMode = false;
    }

    public DocumentOption Options
    {
      get {
        return _options;
      }
      set {
        _options = value;
      }
    }

    public Catalog Catalog
    {
      get {
        return _catalog;
      }
    }

    public Info Info
    {
      get {
        return _info;
      }
    }

    internal Encrypt Encrypt
    {
      get {
        return _encrypt;
      }
    }

    public Pages Pages
    {
      get {
        return _pages;
      }
    }

    internal Outline Outlines
    {
      get {
        return _outlines;
      }
    }

    internal ViewerPreferences ViewerPreferences
    {
      get {
        return _vp;
      }
    }

    internal Metadata Metadata
    {
      get {
        return _metadata;
      }
    }

    internal FileBuffer TempBuffer
    {
      get {
        return _tempBuffer;
      }
      set {
        _tempBuffer = value;
      }
    }

    /// <summary>
    /// Chooses the header version that Generate writes: 1.4 when true and 1.3 otherwise.
    /// </summary>
    internal bool AdvancedMode
    {
      get {
        return _advancedMode;
      }
      set {
        _advancedMode = value;
      }
    }

    /// <summary>
    /// Returns the font already linked to this source font, if there is one. Otherwise it builds a
    /// TTFont numbered after the fonts so far and reads its internal name. If another source font
    /// already produced a font with that name, the new TTFont is dropped and the existing font is
    /// linked and returned. Returns null for a null font.
    /// </summary>
    internal Font Font(Xceed.Drawing.Font internalFont, bool embed)
    {
      if (internalFont != null) {
        // search links
        FontLink fontLink = null;
        int i = 0;
        int size = _fontLinks.Size;

        for (; i < size; i++) {
          fontLink = _fontLinks[i];

          // A font found through this first lookup is returned as it stands, so the embed argument
          // is not applied to it here.
          if (fontLink.Equals(internalFont)) {
            return fontLink.Font;
          }
        }

        // new font
        Font font = new TTFont(_fonts.Size + 1);

        font.InternalFont = internalFont;
        font.Document = this;
        font.Init();

        // search internal names
        i = 0;
        size = _fontLinks.Size;

        string internalName = font.InternalName;

        for (; i < size; i++) {
          fontLink = _fontLinks[i];

          if (fontLink.Equals(internalName)) {
            // referenced font, link to referenced one
            font = fontLink.Font;
            fontLink = new FontLink(internalFont, font);
            _fontLinks.Add(fontLink);

            // Embedding is only ever switched on here, never off, so one request with embed set to
            // true is enough for Generate to embed the shared font.
            if (embed) {
              font.Embeded = true;
            }
            return font;
          }
        }
        _fonts.Add(font);
        fontLink = new FontLink(internalFont, font);
        _fontLinks.Add(fontLink);

        if (embed) {
          font.Embeded = true;
        }
        return font;
      }
      return null;
    }

    internal Font Font(LocalFont localFont, bool embed)
    {
      if (localFont != null) {
        // search links
        FontLink fontLink = null;
        int i = 0;
        int size = _fontLinks.Size;

        for (; i < size; i++) {
          fontLink = _fontLinks[i];

          if (fontLink.Equals(localFont)) {
            return fontLink.Font;
          }
        }

        // new font
        Font font = new TTFont(_fonts.Size + 1);

        font.LocalFont = localFont;
        font.Document = this;
        font.Init();

        // search internal names
        i = 0;
        size = _fontLinks.Size;

        string internalName = font.InternalName;

        for (; i < size; i++) {
          fontLink = _fontLinks[i];

          if (fontLink.Equals(internalName)) {
            // referenced font, link to referenced one
            font = fontLink.Font;
            fontLink = new FontLink(localFont, font);
            _fontLinks.Add(fontLink);

            if (embed) {
              font.Embeded = true;
            }
            return font;
          }
        }
        _fonts.Add(font);
        fontLink = new FontLink(localFont, font);
        _fontLinks.Add(fontLink);

        if (embed) {
          font.Embeded = true;
        }
        return font;
      }
      return null;
    }

    /// <summary>
    /// Returns null when either the image or the compressor is null. The id is one more than the
    /// number of images so far, e.g. the third image gets 3.
    /// </summary>
    internal Image Image(Xceed.Drawing.Image internalImage, ImageCompressor compressor, bool cached)
    {
      Image image = null;

      if (internalImage != null && compressor != null) {
        int id = _images.Size + 1;

        // With caching, an image made earlier from the same image and compressor pair is returned.
        // Without caching, every call makes, numbers and adds a new Image.
        if (cached) {
          // search links
          int i = 0;
          int size = _imageLinks.Size;
          bool found = false;

          while (found == false && i < size) {
            ImageLink imageLink = _imageLinks[i];

            if (imageLink.Equals(internalImage, compressor)) {
              found = true;
              image = imageLink.Image;
            }
            else {
              i++;
            }
          }

          if (found == false) {
            image = new Image(id);

            image.Document = this;
            image.InternalImage = internalImage;
            image.Compressor = compressor;
            image.Init();

            // new link
            ImageLink link = new ImageLink(internalImage, image);

            _imageLinks.Add(link);
            _images.Add(image);
            Add(image);
          }
        }
        else {
          image = new Image(id);

          image.Document = this;
          image.InternalImage = internalImage;
          image.Compressor = compressor;
          image.Init();

          _images.Add(image);
          Add(image);
        }
      }
      return image;
    }

    /// <summary>
    /// States are looked up through their links. A new ExtGState copies only the stroke and
    /// non-stroke opacity from the given state, and it is added to the content list so that it gets
    /// an object id.
    /// </summary>
    internal ExtGState ExtGState(GraphicsState state)
    {
      ExtGState extGState = null;

      if (state != null) {
        int id = _egStates.Size + 1;
        int i = 0;
        int size = _egStateLinks.Size;
        bool found = false;

        // search links
        while (found == false && i < size) {
          ExtGStateLink link = _egStateLinks[i];

          if (link.Equals(state)) {
            found = true;
            extGState = link.ExtGState;
          }
          else {
            i++;
          }
        }

        // if not found, new ExtGState
        if (found == false) {
          extGState = new ExtGState(id);

          extGState.StrokeOpacity = state.StrokeOpacity;
          extGState.NonstrokeOpacity = state.NonstrokeOpacity;

          // new link
          ExtGStateLink newLink = new ExtGStateLink(extGState);

          _egStateLinks.Add(newLink);

          _egStates.Add(extGState);
          Add(extGState);
        }
      }
      return extGState;
    }

    /// <summary>
    /// Returns the pattern linked to an equal brush. A new link is made only when the lookup has
    /// produced a pattern.
    /// </summary>
    internal Pattern Pattern(Brush brush)
    {
      Pattern pattern = null;

      if (brush != null) {
        int i = 0;
        int size = _patternLinks.Size;
        bool found = false;

        // search links
        while (found == false && i < size) {
          PatternLink link = _patternLinks[i];

          if (link.Equals(brush)) {
            found = true;
            pattern = link.Pattern;
          }
          else {
            i++;
          }
        }

        // new link
        if (found == false && pattern != null) {
          PatternLink newLink = new PatternLink(brush, pattern);

          _patternLinks.Add(newLink);
          _patterns.Add(pattern);
          Add(pattern);
        }
      }
      return pattern;
    }

    /// <summary>
    /// Gives the template the next template index, sets its document and adds it to the content
    /// list, only when that same instance is not already listed.
    /// </summary>
    internal void RegisterTemplate(Template template)
    {
      if (template == null) {
        return;
      }

      int id = _templates.Size + 1;
      int i = 0;
      int size = _templates.Size;
      bool found = false;

      // search templates
      while (found == false && i < size) {
        if (template == _templates[i]) {
          found = true;
        }
        else {
          i++;
        }
      }

      if (found == false) {
        template.Index = id;
        _templates.Add(template);
        template.Document = this;
        Add(template);
      }
    }

    internal Xceed.Pdf.Utils.Collections.StringArray BasicFonts
    {
      get {
        return _basicFonts;
      }
    }

    internal Xceed.Pdf.Utils.LocalFontCollection LocalFonts
    {
      get {
        return _localFonts;
      }
    }

    internal ASCII85Encoder ASCII85Encoder
    {
      get {
        return _ascii85Encoder;
      }
    }

    internal FlateEncoder FlateEncoder
    {
      get {
        return _flateEncoder;
      }
    }

    internal Encryptor Encryptor
    {
      get {
        return _encryptor;
      }
    }

    /// <summary>
    /// Null is ignored. Each object gets the next serial id starting at 1 and is appended to the
    /// content list, so its position in the list is always its id minus one, which is the order in
    /// which Generate builds the cross-reference table. AddNotify runs last, after the id and
    /// document are set.
    /// </summary>
    internal void Add(Object obj)
    {
      if (obj != null) {
        _serialId++;

        obj.Id = _serialId;
        obj.Document = this;
        _content.Add(obj);
        obj.AddNotify();
      }
    }

    /// <summary>
    /// The comparison is an exact, case-sensitive string match, so a name such as Arial in capitals
    /// does not match the lowercase entries stored in the constructor.
    /// </summary>
    internal bool CheckBasicFont(string fontName)
    {
      bool b = false;
      int i = 0;
      int size = _basicFonts.Size;

      while (b == false && i < size) {
        if (fontName.Equals(_basicFonts[i])) {
          b = true;
        }
        else {
          i++;
        }
      }
      return b;
    }

    private void Generate(IOutputStream output)
    {
      int i = 0;
      int size = _fonts.Size;

      // Fonts marked for embedding are embedded before any object is written.
      for (; i < size; i++) {
        Font font = _fonts[i];

        if (font.Embeded == true) {
          font.Embed();
        }
      }

      Xceed.Pdf.Utils.Collections.Array table = new Xceed.Pdf.Utils.Collections.Array();

      // header
      if (_advancedMode) {
        output.Write("%PDF-1.4");
      }
      else {
        output.Write("%PDF-1.3");
      }
      output.Write((byte)10);
      output.Write("%");
      // This second header line is a comment holding four bytes above 127, which marks the file as
      // containing binary data.
      output.Write((byte)226);
      output.Write((byte)227);
      output.Write((byte)207);
      output.Write((byte)211);
      output.Write((byte)10);

      // new offset
      long treeOffset = output.Size;
      // Entry 0 is the free-list head, with offset 0 and generation 65535, so entry n lines up
      // with object n.
      XRef xref = new XRef(0L, 65535);

      table.Add(xref);

      // crypt
      bool encryptFlag = false;

      // The encryption dictionary must be added and its keys made before the loop, because every
      // later object, the dictionary included, is written through the encryptor.
      if ((_options & DocumentOption.Encrypt) == DocumentOption.Encrypt) {
        encryptFlag = true;
        Add(_encrypt);
        _encrypt.CreateKeys(_encryptor);
        output.Encryptor = _encryptor;
      }

      // contents, gathering xrefs
      Stream streamObject = null;

      i = 0;
      size = _content.Size;

      for (; i < size; i++) {
        Object obj = _content[i];

        if (encryptFlag == true) {
          // The key is refreshed for each object's id and generation before that object is
          // written.
          _encryptor.UpdateKey(obj.Id, obj.GenerationId);
        }

        xref = new XRef(treeOffset, obj.GenerationId);

        table.Add(xref);

        // A template writes its content through its Stream, so the filters are applied to that
        // stream. The variable is reset after each use so that a later object that is not a stream
        // is not filtered again.
        if (obj is Stream) {
          streamObject = (Stream)obj;
        }
        if (obj is Template) {
          streamObject = ((Template)obj).Stream;
        }

        // we have a stream object; apply filters before write
        if (streamObject != null) {
          // flate
          if ((_options & DocumentOption.Compress) == DocumentOption.Compress) {
            streamObject.Filters |= StreamFilter.FlateDecode;
          }

          // ASCII85
          if ((_options & DocumentOption.Encode) == DocumentOption.Encode) {
            streamObject.Filters |= StreamFilter.ASCII85Decode;
          }
          streamObject.ApplyFilters();
          streamObject = null;
        }

        // write
        obj.Write(output);

        // get new size
        treeOffset = output.Size;
      }

      // The table holds one entry per object plus entry 0, e.g. 6 objects give a size of 7, which
      // is also the /Size in the trailer.
      size = table.Size;

      // xref
      output.Write("xref");
      output.Write((byte)10);
      output.Write("0 ");
      output.Write(size);
      output.Write((byte)10);

      i = 0;

      for (; i < size; i++) {
        xref = (XRef)table[i];
        output.Write(xref.ResourceName());
        output.Write((byte)10);
      }

      // write trailer
      output.Write("trailer");
      output.Write((byte)10);
      output.Write("<<");
      output.Write((byte)10);
      output.Write("/Size ");
      output.Write(size);
      output.Write((byte)10);

      // document catalog
      output.Write("/Root ");
      new Reference(_catalog).Write(output);
      output.Write((byte)10);

      // document info
      output.Write("/Info ");
      new Reference(_info).Write(output);
      output.Write((byte)10);

      // encrypt
      if (encryptFlag == true) {
        output.Write("/Encrypt ");
        new Reference(_encrypt).Write(output);
        output.Write((byte)10);
        // The keys are made with an empty first file identifier, which the trailer must state.
        output.Write("/ID [ <> <> ]");
        output.Write((byte)10);
      }
      output.Write(">>");
      output.Write((byte)10);
      output.Write("startxref");
      output.Write((byte)10);
      // After the loop treeOffset is the output size once the last object is written, which is the
      // byte offset at which the xref keyword begins.
      output.Write(treeOffset);
      output.Write((byte)10);
      output.Write("%%EOF");

      // From here on the document's objects, links and core parts are released, so a second
      // Generate has none of them left to write.
      _content.Clear();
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
    /// Renders into a new in-memory OutputStream and returns it.
    /// </summary>
    internal OutputStream Generate()
    {
      OutputStream stream = new OutputStream();

      Generate(stream);
      return stream;
    }

    /// <summary>
    /// FileMode.Create replaces any existing file with the same name.
    /// </summary>
    public void Generate(string fileName)
    {
      FileStream stream = new FileStream(fileName, FileMode.Create);

      Generate(stream);
      stream.Close();
    }

    public void Generate(System.IO.Stream stream)
    {
      if (stream == null) {
        return;
      }

      bool seekable = false;

      try {
        // Reading Length throws on a stream that cannot report its length, which leaves seekable
        // false and sends control to the catch block.
        long test = stream.Length;

        seekable = true;
        OutputStream2 ostream = new OutputStream2(stream);

        Generate(ostream);
      }
      catch {
        // A failure once generation has started is passed on: the document is partly written
        // and partly consumed, so it cannot be generated again.
        if (seekable) {
          throw;
        }

        // The document is rendered into memory first and then copied to the stream. Only Length
        // bytes are copied, because GetBuffer can return an array longer than the data.
        MemoryStream str = new MemoryStream();
        OutputStream2 ostream = new OutputStream2(str);

        Generate(ostream);
        stream.Write(str.GetBuffer(), 0, (int)str.Length);
        str.Close();
      }
    }

    private DocumentOption _options;

    private Catalog _catalog;
    private Info _info;
    private Encrypt _encrypt;
    private Pages _pages;
    private Outline _outlines;
    private ViewerPreferences _vp;
    private Metadata _metadata;
    private Xceed.Pdf.Utils.Collections.StringArray _basicFonts;
    private Xceed.Pdf.Utils.LocalFontCollection _localFonts;

    /// <summary>
    /// The last id handed out by Add, starting from 0, so the first object gets 1.
    /// </summary>
    private int _serialId;
    private ObjectCollection _content;
    private FontCollection _fonts;
    private FontLinkCollection _fontLinks;
    private ImageCollection _images;
    private ImageLinkCollection _imageLinks;
    private ExtGStateCollection _egStates;
    private ExtGStateLinkCollection _egStateLinks;
    private PatternCollection _patterns;
    private PatternLinkCollection _patternLinks;
    private TemplateCollection _templates;

    private ASCII85Encoder _ascii85Encoder;
    private FlateEncoder _flateEncoder;
    private Encryptor _encryptor;

    private FileBuffer _tempBuffer;
    private bool _advancedMode;
  }
}
