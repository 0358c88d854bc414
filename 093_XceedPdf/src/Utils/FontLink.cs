/*
 * Keeps lookup links between drawing-side fonts and images and the objects built for them, in
 * three growable array collections with identical add, insert and remove logic, plus plain holders
 * for font metrics, graphics state and a six-value matrix. The link classes answer match
 * questions: fonts match by name and style or by internal name, images by the same drawing-image
 * reference and an equal compressor. Operator buffers content-stream text in its own OutputStream,
 * and writes are accepted only between Open and Close. ImageOperator needs Position and Size set
 * before OutImage, and FlushWrite then copies any buffered output to the real stream.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils {
  /// <summary>
  /// Ties up to three font objects together; any of them may be null, and each Equals overload
  /// looks at only one of them.
  /// </summary>
  internal class FontLink {
    Xceed.Drawing.Font _internalFont;
    LocalFont          _localFont;
    Font               _font;

    #region Constructors

    internal FontLink() : this(null, null, null) {}
    internal FontLink(Xceed.Drawing.Font internalFont, Font font) : this(internalFont, null, font) {}
    internal FontLink(LocalFont localFont, Font font) : this(null, localFont, font) {}
    /// <summary>
    /// Stores the references as given, with no checks, so a link can be built empty and filled in
    /// through the properties later.
    /// </summary>
    internal FontLink(Xceed.Drawing.Font internalFont, LocalFont localFont, Font font) {
      this._internalFont = internalFont;
      this._localFont    = localFont;
      this._font         = font;
    }
    #endregion

    #region Properties

    internal Xceed.Drawing.Font InternalFont {
      get {return this._internalFont;}
      set {this._internalFont = value;}
    }
    internal LocalFont LocalFont {
      get {return this._localFont;}
      set {this._localFont = value;}
    }
    internal Font Font {
      get {return this._font;}
      set {this._font = value;}
    }
    #endregion

    /// <summary>
    /// Matches when the stored drawing font has a non-null name equal to the argument's name
    /// (case-sensitive) and the same style. The object cast makes the null test a plain reference
    /// check that skips any == operator Font may define. A link with no drawing font never matches.
    /// </summary>
    internal bool Equals(Xceed.Drawing.Font internalFont) {
      if(((object)this._internalFont != null) && (this._internalFont.Name != null) && this._internalFont.Name.Equals(internalFont.Name) &&
         (this._internalFont.Style == internalFont.Style))
        return true;

      return false;
    }

    /// <summary>
    /// Same name-and-style rule as the drawing-font overload, applied to the stored local font; a
    /// link without one returns false.
    /// </summary>
    internal bool Equals(LocalFont localFont) {
      if((this._localFont != null) && (this._localFont.Name != null) && this._localFont.Name.Equals(localFont.Name) &&
         (this._localFont.Style == localFont.Style))
        return true;

      return false;
    }

    /// <summary>
    /// Compares against the stored Font's InternalName with string ==, which compares by value in
    /// C#, so two distinct strings with the same characters match.
    /// </summary>
    internal bool Equals(string internalName) {
      if(this._font != null) {
        if(this._font.InternalName == internalName)
          return true;
      }

      return false;
    }
  }
  /// <summary>
  /// Array-backed list of FontLink: _size counts the used slots at the front of _buffer, and
  /// _capacity tracks the buffer length that Grow keeps enlarging.
  /// </summary>
  internal class FontLinkCollection {
    FontLink[] _buffer;
    int        _size;
    int        _capacity;
    /// <summary>
    /// Zero means each Grow doubles the capacity; any other value is added as a fixed step.
    /// </summary>
    int        _growCapacity;

    #region Constructors

    /// <summary>
    /// Starts with room for ten links; nothing is allocated again until an eleventh is added.
    /// </summary>
    internal FontLinkCollection() : this(10) {}
    internal FontLinkCollection(int capacity) {
      this._capacity     = capacity;
      this._growCapacity = 0;
      this._buffer       = new FontLink[capacity];
      this._size         = 0;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Returns the backing array itself, which can be longer than Size; slots from Size onward are
    /// unused.
    /// </summary>
    internal FontLink[] Buffer {
      get {return this._buffer;}
    }
    internal int Size {
      get {return this._size;}
    }
    internal int GrowCapacity {
      get {return this._growCapacity;}
      set {this._growCapacity = value;}
    }
    /// <summary>
    /// Indexes the backing array directly with no check against Size, so it can read or write slots
    /// past the used range.
    /// </summary>
    internal FontLink this[int index] {
      get {return this._buffer[index];}
      set {this._buffer[index] = value;}
    }
    #endregion

    /// <summary>
    /// With _growCapacity 0, a capacity of 10 becomes 20, and Math.Max lets a capacity of 0 become
    /// 1 instead of staying at 0. With _growCapacity 5, 10 becomes 15. Only the first _size entries
    /// are copied into the new array.
    /// </summary>
    private void Grow() {
      if(this._growCapacity == 0)
        this._capacity = this._capacity + Math.Max(this._capacity, 1);
      else
        this._capacity = this._capacity + this._growCapacity;
      FontLink[] buffer = new FontLink[this._capacity];
      for(int i = 0; i < this._size; i++)
        buffer[i] = this._buffer[i];
      this._buffer = buffer;
    }
    /// <summary>
    /// Moves the entries from index up to the end upward by shift, starting with the top one so
    /// nothing is overwritten before it is copied, and nulls each old slot. Example: size 3, index
    /// 1, shift 1 copies slot 2 to 3, then 1 to 2, leaving slot 1 null and size 4. The caller must
    /// first make sure the buffer has room for size + shift entries.
    /// </summary>
    private void ShiftRight(int index, int shift) {
      int i = 0;
      while(this._size - i > index) {
        i++;
        this._buffer[this._size + shift - i] = this._buffer[this._size - i];
        this._buffer[this._size - i] = null;
      }
      this._size = this._size + shift;
    }
    /// <summary>
    /// Moves the entries from index onward down by shift, onto the slot index - shift, and sets the
    /// size from the number copied. Example: size 4, Remove(1) calls ShiftLeft(2, 1), which copies
    /// slot 2 to 1 and slot 3 to 2, counts two copies, and sets size to 2 - 1 + 2 = 3.
    /// </summary>
    private void ShiftLeft(int index, int shift) {
      int del   = index - shift;
      int start = index;
      int val   = del;
      int cpt   = 0;
      int i     = val;
      do {
        // The range check skips any step whose source or target lies outside the used slots. Slots
        // at or past the new size keep whatever reference they held.
        if(i >= 0 && i < this._size && start >= 0 && start < this._size) {
          this._buffer[del] = this._buffer[start];
          cpt++;
        }
        del++;
        start++;
        i++;
      }while(i < this._size);
      this._size = index - shift + cpt;
      if(this._size < 0)
        this._size = 0;
    }
    /// <summary>
    /// Grows only when full, so a collection built with capacity 10 reallocates on its eleventh
    /// Add. Returns the slot index the link was placed in.
    /// </summary>
    internal int Add(FontLink value) {
      if(this._size >= this._capacity)
        Grow();
      this._buffer[this._size] = value;
      this._size++;
      return this._size - 1;
    }
    internal void Add(FontLink[] buffer) {
      Add(buffer, 0, buffer.Length);
    }
    internal void Add(FontLink[] buffer, int size) {
      Add(buffer, 0, size);
    }
    /// <summary>
    /// Copies buffer[offset] up to, but not including, the smaller of buffer.Length and offset +
    /// size, so a size that runs past the array end is clipped. Example: size 8, capacity 10,
    /// adding five links gives 13 &gt; 10, so Grow runs once and the capacity becomes 20.
    /// </summary>
    internal void Add(FontLink[] buffer, int offset, int size) {
      int i   = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      // Loops because a single Grow with a small fixed step may not make enough room for a large
      // batch.
      while(this._size + len - i > this._capacity)
        Grow();
      for(; i < len; i++) {
        this._buffer[this._size] = buffer[i];
        this._size = this._size + 1;
      }
    }
    /// <summary>
    /// An index at or past the end turns into a plain Add. Otherwise the capacity check leaves at
    /// least one free slot for ShiftRight to move the last entry into.
    /// </summary>
    internal void Insert(FontLink value, int index) {
      if(index >= this._size) {
        Add(value);
        return;
      }
      if(this._size >= this._capacity)
        Grow();
      ShiftRight(index, 1);
      this._buffer[index] = value;
    }
    internal void Insert(FontLink[] buffer, int index) {
      Insert(buffer, 0, buffer.Length, index);
    }
    internal void Insert(FontLink[] buffer, int size, int index) {
      Insert(buffer, 0, size, index);
    }
    /// <summary>
    /// Works out the same clipped range as Add, grows until everything fits, opens a gap of that
    /// many slots at index with ShiftRight (which also raises the size), then fills the gap in
    /// order.
    /// </summary>
    internal void Insert(FontLink[] buffer, int offset, int size, int index) {
      if(index >= this._size) {
        Add(buffer, offset, size);
        return;
      }
      int i   = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      while(this._size + len - i > this._capacity)
        Grow();
      ShiftRight(index, len - i);
      for(; i < len; i++) {
        this._buffer[index] = buffer[i];
        index++;
      }
    }
    /// <summary>
    /// Moves everything after index down one slot, overwriting the removed link.
    /// </summary>
    internal void Remove(int index) {
      ShiftLeft(index + 1, 1);
    }
    /// <summary>
    /// Removes count links starting at index. Example: size 5, Remove(1, 2) calls ShiftLeft(3, 2),
    /// which copies slots 3 and 4 onto 1 and 2, giving size 3.
    /// </summary>
    internal void Remove(int index, int count) {
      ShiftLeft(index + count, count);
    }
    /// <summary>
    /// Nulls only the used slots and keeps the current buffer and capacity, so the collection can
    /// be refilled without reallocating.
    /// </summary>
    internal void Clear() {
      for(int i = 0; i < this._size; i++)
        this._buffer[i] = null;
      this._size = 0;
    }
  }
  /// <summary>
  /// Holds three font measurements that all start at zero; Ascent and Height are public, while
  /// Descent can be read or set only inside the assembly.
  /// </summary>
  public class FontMetrics {
    float _ascent;
    float _descent;
    float _height;

    #region Constructors

    internal FontMetrics() {
      this._ascent  = 0.0f;
      this._descent = 0.0f;
      this._height  = 0.0f;
    }
    #endregion

    #region Properties

    public float Ascent {
      get {return this._ascent;}
      set {this._ascent = value;}
    }
    internal float Descent {
      get {return this._descent;}
      set {this._descent = value;}
    }
    public float Height {
      get {return this._height;}
      set {this._height = value;}
    }
    #endregion

  }
  /// <summary>
  /// Holds a snapshot of drawing settings. A new instance has no font, brush or pen, zero spacing,
  /// zero opacities and the nonzero fill rule flag off.
  /// </summary>
  public class GraphicsState {
    Xceed.Drawing.Font  _font;
    Xceed.Drawing.Brush _brush;
    Xceed.Drawing.Pen   _pen;
    float               _charSpacing;
    float               _wordSpacing;
    float               _strokeOpacity;
    float               _nonstrokeOpacity;
    bool                _alternateFill;

    #region Constructors

    internal GraphicsState() {
      this._font              = null;
      this._brush             = null;
      this._pen               = null;
      this._charSpacing       = 0.0f;
      this._wordSpacing       = 0.0f;
      this._strokeOpacity     = 0.0f;
      this._nonstrokeOpacity  = 0.0f;
      this._alternateFill     = false;
    }
    #endregion

    #region Properties

    internal Xceed.Drawing.Font Font {
      get {return this._font;}
      set {this._font = value;}
    }
    internal Xceed.Drawing.Brush Brush {
      get {return this._brush;}
      set {this._brush = value;}
    }
    internal Xceed.Drawing.Pen Pen {
      get {return this._pen;}
      set {this._pen = value;}
    }
    internal float CharSpacing {
      get {return this._charSpacing;}
      set {this._charSpacing = value;}
    }
    internal float WordSpacing {
      get {return this._wordSpacing;}
      set {this._wordSpacing = value;}
    }
    internal float StrokeOpacity {
      get {return this._strokeOpacity;}
      set {this._strokeOpacity = value;}
    }
    internal float NonstrokeOpacity {
      get {return this._nonstrokeOpacity;}
      set {this._nonstrokeOpacity = value;}
    }
    internal bool AlternateFill {
      get {return this._alternateFill;}
      set {this._alternateFill = value;}
    }
    #endregion

  }
  /// <summary>
  /// Base compressor whose Compress writes nothing and whose Equals never matches, so image links
  /// with this base type never compare equal; a subclass has to override both to take part.
  /// </summary>
  public class ImageCompressor {
    #region Constructors

    internal ImageCompressor() {}
    #endregion

    internal virtual void Compress(Xceed.Drawing.Image image, IOutputStream stream) {}

    internal virtual bool Equals(ImageCompressor compressor) {
      return false;
    }

  }
  /// <summary>
  /// Pairs a drawing image with the Image object built for it, so that the same source image and
  /// compressor can be looked up again.
  /// </summary>
  internal class ImageLink {
    Xceed.Drawing.Image _internalImage;
    Image  _image;

    #region Constructors

    internal ImageLink() : this(null, null) {}
    internal ImageLink(Xceed.Drawing.Image internalImage, Image image) {
      this._internalImage = internalImage;
      this._image         = image;
    }
    #endregion

    #region Properties

    internal Xceed.Drawing.Image InternalImage {
      get {return this._internalImage;}
      set {this._internalImage = value;}
    }
    internal Image Image {
      get {return this._image;}
      set {this._image = value;}
    }
    #endregion

    /// <summary>
    /// Matches only when the argument is the very same drawing image object, by reference and not
    /// by content, and the given compressor reports itself equal to the compressor of the stored
    /// Image. Null arguments or a missing stored Image give false.
    /// </summary>
    internal bool Equals(Xceed.Drawing.Image internalImage, ImageCompressor compressor) {
      if(((object)internalImage != null) && ((object)this._internalImage == (object)internalImage) &&
        (compressor != null) && (this._image != null) && compressor.Equals(this._image.Compressor))
        return true;

      return false;
    }

  }
  /// <summary>
  /// Array-backed list of ImageLink that uses the same capacity, growth and shifting rules as
  /// FontLinkCollection.
  /// </summary>
  internal class ImageLinkCollection {
    ImageLink[] _buffer;
    int         _size;
    int         _capacity;
    int         _growCapacity;

    #region Constructors

    internal ImageLinkCollection() : this(10) {}
    internal ImageLinkCollection(int capacity) {
      this._capacity     = capacity;
      this._growCapacity = 0;
      this._buffer       = new ImageLink[capacity];
      this._size         = 0;
    }
    #endregion

    #region Properties

    internal ImageLink[] Buffer {
      get {return this._buffer;}
    }
    internal int Size {
      get {return this._size;}
    }
    internal int GrowCapacity {
      get {return this._growCapacity;}
      set {this._growCapacity = value;}
    }
    internal ImageLink this[int index] {
      get {return this._buffer[index];}
      set {this._buffer[index] = value;}
    }
    #endregion

    /// <summary>
    /// Doubles the capacity when no growth step is set, going from 0 to 1, or adds the fixed step,
    /// then copies the used entries into the new array.
    /// </summary>
    private void Grow() {
      if(this._growCapacity == 0)
        this._capacity = this._capacity + Math.Max(this._capacity, 1);
      else
        this._capacity = this._capacity + this._growCapacity;
      ImageLink[] buffer = new ImageLink[this._capacity];
      for(int i = 0; i < this._size; i++)
        buffer[i] = this._buffer[i];
      this._buffer = buffer;
    }
    /// <summary>
    /// Moves the tail from index upward by shift, working from the top down and nulling vacated
    /// slots; the caller must have made room for size + shift entries.
    /// </summary>
    private void ShiftRight(int index, int shift) {
      int i = 0;
      while(this._size - i > index) {
        i++;
        this._buffer[this._size + shift - i] = this._buffer[this._size - i];
        this._buffer[this._size - i] = null;
      }
      this._size = this._size + shift;
    }
    /// <summary>
    /// Copies the tail from index down onto index - shift, then sets the size to index - shift plus
    /// the number of entries copied, never going below zero.
    /// </summary>
    private void ShiftLeft(int index, int shift) {
      int del   = index - shift;
      int start = index;
      int val   = del;
      int cpt   = 0;
      int i     = val;
      do {
        if(i >= 0 && i < this._size && start >= 0 && start < this._size) {
          this._buffer[del] = this._buffer[start];
          cpt++;
        }
        del++;
        start++;
        i++;
      }while(i < this._size);
      this._size = index - shift + cpt;
      if(this._size < 0)
        this._size = 0;
    }
    internal int Add(ImageLink value) {
      if(this._size >= this._capacity)
        Grow();
      this._buffer[this._size] = value;
      this._size++;
      return this._size - 1;
    }
    internal void Add(ImageLink[] buffer) {
      Add(buffer, 0, buffer.Length);
    }
    internal void Add(ImageLink[] buffer, int size) {
      Add(buffer, 0, size);
    }
    /// <summary>
    /// Appends buffer[offset] up to min(buffer.Length, offset + size), growing as many times as
    /// needed first.
    /// </summary>
    internal void Add(ImageLink[] buffer, int offset, int size) {
      int i   = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      while(this._size + len - i > this._capacity)
        Grow();
      for(; i < len; i++) {
        this._buffer[this._size] = buffer[i];
        this._size = this._size + 1;
      }
    }
    internal void Insert(ImageLink value, int index) {
      if(index >= this._size) {
        Add(value);
        return;
      }
      if(this._size >= this._capacity)
        Grow();
      ShiftRight(index, 1);
      this._buffer[index] = value;
    }
    internal void Insert(ImageLink[] buffer, int index) {
      Insert(buffer, 0, buffer.Length, index);
    }
    internal void Insert(ImageLink[] buffer, int size, int index) {
      Insert(buffer, 0, size, index);
    }
    /// <summary>
    /// Past the end this becomes an append. Otherwise it grows to fit, opens a gap at index for the
    /// clipped range, and copies it in.
    /// </summary>
    internal void Insert(ImageLink[] buffer, int offset, int size, int index) {
      if(index >= this._size) {
        Add(buffer, offset, size);
        return;
      }
      int i   = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      while(this._size + len - i > this._capacity)
        Grow();
      ShiftRight(index, len - i);
      for(; i < len; i++) {
        this._buffer[index] = buffer[i];
        index++;
      }
    }
    internal void Remove(int index) {
      ShiftLeft(index + 1, 1);
    }
    internal void Remove(int index, int count) {
      ShiftLeft(index + count, count);
    }
    internal void Clear() {
      for(int i = 0; i < this._size; i++)
        this._buffer[i] = null;
      this._size = 0;
    }
  }
  /// <summary>
  /// Writes a PDF image placement into the operator's buffer: a cm operator that scales the unit
  /// square to width by height at (x, y), followed by Do for the named image.
  /// </summary>
  internal class ImageOperator : Operator {
    float _xPos;
    float _yPos;
    float _width;
    float _height;

    #region Constructors

    internal ImageOperator() {
      this._xPos   = 0;
      this._yPos   = 0;
      this._width  = 0;
      this._height = 0;
    }
    #endregion

    /// <summary>
    /// Only stores the values; nothing is written until OutImage.
    /// </summary>
    internal void Position(float x, float y) {
      this._xPos  = x;
      this._yPos  = y;
    }
    internal void Size(float width, float height) {
      this._width  = width;
      this._height = height;
    }
    /// <summary>
    /// Does nothing unless Open has been called and an image is given. Example: with Size(100, 50)
    /// and Position(10, 20), it writes "100 0 0 50 10 20 cm /name Do" and a line feed, where name
    /// comes from ResourceName. Clearing _empty lets the next FlushWrite pass the text on.
    /// </summary>
    internal void OutImage(Image image) {
      if(this._active && image != null) {
        this._stream.Write(this._width);
        this._stream.Write(" ");
        this._stream.Write("0 0 ");
        this._stream.Write(this._height);
        this._stream.Write(" ");
        this._stream.Write(this._xPos);
        this._stream.Write(" ");
        this._stream.Write(this._yPos);
        this._stream.Write(" ");
        this._stream.Write("cm ");
        this._stream.Write("/");
        this._stream.Write(image.ResourceName());
        this._stream.Write(" Do");
        this._stream.Write((byte)Xceed.Pdf.Atoms.StreamHelper.LF);
        this._empty = false;
      }
    }

  }

  /// <summary>
  /// Array-backed list of LocalFont that uses the same growth, shifting and range rules as the two
  /// link collections.
  /// </summary>
  internal class LocalFontCollection {
    LocalFont[] _buffer;
    int         _size;
    int         _capacity;
    int         _growCapacity;

    #region Constructors

    internal LocalFontCollection() : this(10) {}
    internal LocalFontCollection(int capacity) {
      this._capacity     = capacity;
      this._growCapacity = 0;
      this._buffer       = new LocalFont[capacity];
      this._size         = 0;
    }
    #endregion

    #region Properties

    internal LocalFont[] Buffer {
      get {return this._buffer;}
    }
    internal int Size {
      get {return this._size;}
    }
    internal int GrowCapacity {
      get {return this._growCapacity;}
      set {this._growCapacity = value;}
    }
    internal LocalFont this[int index] {
      get {return this._buffer[index];}
      set {this._buffer[index] = value;}
    }
    #endregion

    /// <summary>
    /// Grows by doubling, with 0 going to 1, when no step is set, or by the fixed step otherwise;
    /// the used entries are copied across.
    /// </summary>
    private void Grow() {
      if(this._growCapacity == 0)
        this._capacity = this._capacity + Math.Max(this._capacity, 1);
      else
        this._capacity = this._capacity + this._growCapacity;
      LocalFont[] buffer = new LocalFont[this._capacity];
      for(int i = 0; i < this._size; i++)
        buffer[i] = this._buffer[i];
      this._buffer = buffer;
    }
    /// <summary>
    /// Opens a gap of shift slots at index, starting from the top entry and nulling the slots it
    /// leaves; the buffer must already hold size + shift entries.
    /// </summary>
    private void ShiftRight(int index, int shift) {
      int i = 0;
      while(this._size - i > index) {
        i++;
        this._buffer[this._size + shift - i] = this._buffer[this._size - i];
        this._buffer[this._size - i] = null;
      }
      this._size = this._size + shift;
    }
    /// <summary>
    /// Closes the gap that ends at index by copying later entries down shift slots; the new size is
    /// index - shift plus the number of entries copied.
    /// </summary>
    private void ShiftLeft(int index, int shift) {
      int del   = index - shift;
      int start = index;
      int val   = del;
      int cpt   = 0;
      int i     = val;
      do {
        if(i >= 0 && i < this._size && start >= 0 && start < this._size) {
          this._buffer[del] = this._buffer[start];
          cpt++;
        }
        del++;
        start++;
        i++;
      }while(i < this._size);
      this._size = index - shift + cpt;
      if(this._size < 0)
        this._size = 0;
    }
    internal int Add(LocalFont value) {
      if(this._size >= this._capacity)
        Grow();
      this._buffer[this._size] = value;
      this._size++;
      return this._size - 1;
    }
    internal void Add(LocalFont[] buffer) {
      Add(buffer, 0, buffer.Length);
    }
    internal void Add(LocalFont[] buffer, int size) {
      Add(buffer, 0, size);
    }
    internal void Add(LocalFont[] buffer, int offset, int size) {
      int i   = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      while(this._size + len - i > this._capacity)
        Grow();
      for(; i < len; i++) {
        this._buffer[this._size] = buffer[i];
        this._size = this._size + 1;
      }
    }
    internal void Insert(LocalFont value, int index) {
      if(index >= this._size) {
        Add(value);
        return;
      }
      if(this._size >= this._capacity)
        Grow();
      ShiftRight(index, 1);
      this._buffer[index] = value;
    }
    internal void Insert(LocalFont[] buffer, int index) {
      Insert(buffer, 0, buffer.Length, index);
    }
    internal void Insert(LocalFont[] buffer, int size, int index) {
      Insert(buffer, 0, size, index);
    }
    /// <summary>
    /// Appends when index is at or past the end. Otherwise it clips the source range to the array,
    /// grows until it fits, shifts the tail, then copies the range in at index.
    /// </summary>
    internal void Insert(LocalFont[] buffer, int offset, int size, int index) {
      if(index >= this._size) {
        Add(buffer, offset, size);
        return;
      }
      int i = offset;
      int len = buffer.Length;
      if(len > offset + size) {
        len = offset + size;
      }
      while(this._size + len - i > this._capacity)
        Grow();
      ShiftRight(index, len - i);
      for(; i < len; i++) {
        this._buffer[index] = buffer[i];
        index++;
      }
    }
    internal void Remove(int index) {
      ShiftLeft(index + 1, 1);
    }
    internal void Remove(int index, int count) {
      ShiftLeft(index + count, count);
    }
    internal void Clear() {
      for(int i = 0; i < this._size; i++)
        this._buffer[i] = null;
      this._size = 0;
    }
  }
  /// <summary>
  /// Holds six matrix values. The default constructor sets all of them to zero, which is not the
  /// identity matrix.
  /// </summary>
  internal class Matrix {
    float _xScale;
    float _rotate;
    float _skew;
    float _yScale;
    float _xPos;
    float _yPos;

    #region Constructors

    internal Matrix() : this(0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f) {}
    internal Matrix(float xScale, float rotate, float skew, float yScale, float xPos, float yPos) {
      this._xScale = xScale;
      this._rotate = rotate;
      this._skew   = skew;
      this._yScale = yScale;
      this._xPos   = xPos;
      this._yPos   = yPos;
    }
    #endregion

    #region Properties

    internal float XScale {
      get {return this._xScale;}
      set {this._xScale = value;}
    }
    internal float Rotate {
      get {return this._rotate;}
      set {this._rotate = value;}
    }
    internal float Skew {
      get {return this._skew;}
      set {this._skew = value;}
    }
    internal float YScale {
      get {return this._yScale;}
      set {this._yScale = value;}
    }
    internal float XPos {
      get {return this._xPos;}
      set {this._xPos = value;}
    }
    internal float YPos {
      get {return this._yPos;}
      set {this._yPos = value;}
    }

    /// <summary>
    /// Replaces all six values at once, in the same order the constructor takes them.
    /// </summary>
    internal void Values(float xScale, float rotate, float skew, float yScale, float xPos, float yPos) {
      this._xScale = xScale;
      this._rotate = rotate;
      this._skew   = skew;
      this._yScale = yScale;
      this._xPos   = xPos;
      this._yPos   = yPos;
    }
    #endregion

  }
  /// <summary>
  /// Base for content-stream writers: output goes into a private OutputStream first, _active
  /// decides whether a subclass writes at all, and _empty records whether anything was written
  /// since the last flush.
  /// </summary>
  internal class Operator {
    protected OutputStream _stream;
    protected bool         _active;
    protected bool         _empty;

    #region Constructors

    internal Operator() {
      this._stream = new  OutputStream();
      this._active = false;
      this._empty  = true;
    }
    #endregion

    internal virtual void Open() {
      this._active = true;
    }
    internal virtual void Close() {
      this._active = false;
    }
    internal bool Active {
      get {return this._active;}
    }
    internal bool Empty {
      get {return this._empty;}
    }
    /// <summary>
    /// Copies the buffer to the target only if something was written, then clears the buffer either
    /// way, so each call passes on a given piece of output at most once.
    /// </summary>
    internal void FlushWrite(IOutputStream stream) {
      if(!this._empty) {
        stream.WriteUnchecked(this._stream);
        this._empty = true;
      }
      this._stream.Clear();
    }

  }
}
