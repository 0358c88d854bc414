/*
 * Encodes a bitmap with one bit per pixel, rows padded to whole bytes and a 1 bit for black, using
 * the CCITT two-dimensional coding in which each row is described against the row above it.
 * Deflate stores the input and a fresh OutputStream in fields, then walks each row with Next to
 * find color changes. At each step it chooses pass, vertical or horizontal mode and emits codes
 * through Write2DBits and Write1DBits. The first row is compared against an all-white reference.
 * After the last row, WriteEOFB ends the data and the stream holding the bytes is returned; the
 * private helpers rely on the fields Deflate sets.
 */
namespace Xceed.Pdf.Utils.Compression.CCITT
{
  internal class Engine
  {
    /// <summary>
    /// Input bitmap for the current Deflate call, read by Next and Deflate.
    /// </summary>
    private System.Byte[] _buffer;
    private Xceed.Pdf.Utils.Compression.CCITT.OutputStream _stream;

    internal Engine()
    {
      _buffer = null;
      _stream = null;
    }

    /// <summary>
    /// Returns the bit position, relative to the row starting at byte offset, of the first pixel at
    /// or after bitOffset whose color differs from the pixel at bitOffset, capped at maxOffset;
    /// the start byte is clamped to the last byte of the buffer and the scan ends at its end.
    /// </summary>
    private int Next( int offset, int bitOffset, int maxOffset)
    {
      int byteIndex = offset + (bitOffset >> 3);
      int endIndex = offset + ((maxOffset + 7) >> 3);
      int length = _buffer.Length;
      if (byteIndex >= length)
      {
        byteIndex = length - 1;
      }
      if (endIndex > length)
      {
        endIndex = length;
      }
      int bits = 0;
      bool found = false;
      int startBit = bitOffset & 7;
      // A white start pixel means the next change is the first 1 bit. A black start is handled
      // below by inverting the bytes, so the search is again for a 1 bit.
      if ((_buffer[byteIndex] & (128 >> startBit)) == 0)
      {
        // Masking with 255 >> startBit drops pixels to the left of the starting bit, e.g. bit 3 keeps
        // mask 0x1F.
        bits = (_buffer[byteIndex] & (255 >> startBit));
        if (bits != 0)
        {
          found = true;
        }
        else
        {
          byteIndex++;
        }
        while (!found && byteIndex < endIndex)
        {
          bits = (_buffer[byteIndex] & 255);
          if (bits != 0)
          {
            found = true;
          }
          else
          {
            byteIndex++;
          }
        }
      }
      else
      {
        bits = (~_buffer[byteIndex] & (255 >> startBit));
        if (bits != 0)
        {
          found = true;
        }
        else
        {
          byteIndex++;
        }
        while (!found && byteIndex < endIndex)
        {
          bits = (~_buffer[byteIndex] & 255);
          if (bits != 0)
          {
            found = true;
          }
          else
          {
            byteIndex++;
          }
        }
      }

      // The byte distance from the row start gives whole bits, and Defs.BitIndex turns the found
      // byte into a position within it. The cap keeps results inside the row because the scan
      // works in whole bytes; for example, width 10 scans 16 bits.
      bitOffset = ((byteIndex - offset) * 8) + Xceed.Pdf.Utils.Compression.CCITT.Defs.BitIndex[bits];
      if (bitOffset > maxOffset)
      {
        bitOffset = maxOffset;
      }
      return bitOffset;
    }

    /// <summary>
    /// Writes a run length as makeup codes for its multiples of 64 plus a terminating code for the
    /// remainder; for example, 150 uses makeup index 2 and terminating index 22. Runs beyond the
    /// largest makeup entry repeat that entry, lowering the index by the last index each time.
    /// </summary>
    private void Write1DBits( int count, Color color)
    {
      Xceed.Pdf.Utils.Compression.CCITT.Defs.Code code = null;
      Xceed.Pdf.Utils.Compression.CCITT.Defs.Code[] codes = null;
      System.Int32 makeupIndex = count >> 6;
      switch (color)
      {
        case Color.Black:
          codes = Xceed.Pdf.Utils.Compression.CCITT.Defs.MBCodes;
          break;

        case Color.White:
          codes = Xceed.Pdf.Utils.Compression.CCITT.Defs.MWCodes;
          break;
      }
      if (makeupIndex > 0)
      {
        for (System.Int32 lastMakeupIndex = codes.Length - 1; makeupIndex > lastMakeupIndex; makeupIndex -= lastMakeupIndex)
        {
          code = codes[lastMakeupIndex];
          _stream.WriteBits(code.Value, code.Length);
        }
        code = codes[makeupIndex];
        _stream.WriteBits(code.Value, code.Length);
      }
      System.Int32 terminatingIndex = count & 63;
      switch (color)
      {
        case Color.Black:
          codes = Xceed.Pdf.Utils.Compression.CCITT.Defs.TBCodes;
          break;

        case Color.White:
          codes = Xceed.Pdf.Utils.Compression.CCITT.Defs.TWCodes;
          break;
      }
      code = codes[terminatingIndex];
      _stream.WriteBits(code.Value, code.Length);
    }

    private void Write2DBits( Mode mode, int index)
    {
      Xceed.Pdf.Utils.Compression.CCITT.Defs.Code code = null;
      switch (mode)
      {
        case Mode.Pass:
          code = Xceed.Pdf.Utils.Compression.CCITT.Defs.PMCodes[index];
          break;

        case Mode.Horizontal:
          code = Xceed.Pdf.Utils.Compression.CCITT.Defs.HMCodes[index];
          break;

        case Mode.Vertical:
          code = Xceed.Pdf.Utils.Compression.CCITT.Defs.VMCodes[index];
          break;
      }
      _stream.WriteBits(code.Value, code.Length);
    }

    /// <summary>
    /// A 24-bit code ends the data, and FlushBits then writes any partial last byte.
    /// </summary>
    private void WriteEOFB()
    {
      _stream.WriteBits(1048832U, 24);
      _stream.FlushBits();
    }

    internal Xceed.Pdf.Utils.Compression.CCITT.OutputStream Deflate( byte[] buffer, int width, int height)
    {
      _stream = new Xceed.Pdf.Utils.Compression.CCITT.OutputStream();
      _buffer = buffer;
      // Each row starts on a byte boundary, so width 10 takes 2 bytes.
      System.Int32 rowSize = (width + 7) / 8;
      System.Int32 rowOffset = 0;
      System.Int32 referenceOffset = 0;
      System.Boolean firstRow = true;
      for (System.Int32 i = 0; i < height; i++)
      {
        Color color = Color.White;
        System.Int32 a0 = 0;
        System.Int32 a1 = 0;
        System.Int32 a2 = 0;
        System.Int32 b1 = 0;
        System.Int32 b2 = 0;
        // A black first pixel leaves a1 at 0, because the row's first change is then at its start.
        System.Int32 pixel = (_buffer[rowOffset] & 255) >> 7 & 1;
        if (pixel == 0)
        {
          a1 = Next(rowOffset, a0, width);
        }
        // The first row's reference has no changes, so b1 and b2 sit at width.
        if (firstRow)
        {
          b1 = width;
        }
        else
        {
          pixel = (_buffer[referenceOffset] & 255) >> 7 & 1;
          if (pixel == 0)
          {
            b1 = Next(referenceOffset, a0, width);
          }
        }
        while (true)
        {
          if (firstRow)
          {
            b2 = width;
          }
          else
          {
            b2 = Next(referenceOffset, b1, width);
          }
          // Pass mode: the reference change pair b1, b2 lies wholly left of a1, so a0 jumps to b2
          // and coding continues from there.
          if (b2 < a1)
          {
            Write2DBits(Mode.Pass, 0);
            a0 = b2;
          }
          else
          {
            // Vertical mode covers a1 within 3 pixels of b1. Index 3 means a1 equals b1, and a1
            // one pixel right of b1 gives index 2.
            System.Int32 verticalIndex = b1 - a1 + 3;
            if (verticalIndex >= 0 && verticalIndex <= 6)
            {
              Write2DBits(Mode.Vertical, verticalIndex);
              a0 = a1;
            }
            else
            {
              // Otherwise both runs up to the change after a1 are written as plain run lengths
              // behind a horizontal code.
              a2 = Next(rowOffset, a1, width);
              Write2DBits(Mode.Horizontal, 0);
              switch (color)
              {
                case Color.Black:
                  {
                    Write1DBits(a1 - a0, Color.Black);
                    Write1DBits(a2 - a1, Color.White);
                    break;
                  }

                case Color.White:
                  {
                    Write1DBits(a1 - a0, Color.White);
                    Write1DBits(a2 - a1, Color.Black);
                    break;
                  }
              }
              a0 = a2;
            }
          }
          if (a0 >= width)
          {
            break;
          }
          // The color at a0 is read from the bitmap rather than toggled, and it sets the run
          // colors for the next horizontal code.
          pixel = (_buffer[rowOffset + (a0 >> 3)] & 255) >> 7 - (a0 & 7) & 1;
          if (pixel == 0)
          {
            color = Color.White;
          }
          else
          {
            color = Color.Black;
          }
          a1 = Next(rowOffset, a0, width);
          if (firstRow)
          {
            b1 = width;
          }
          else
          {
            b1 = Next(referenceOffset, a0, width);
            // b1 must be a change to the color opposite a0's. If the reference turns to a0's color
            // at b1, the following change is taken instead.
            pixel = (_buffer[referenceOffset + (b1 >> 3)] & 255) >> 7 - (b1 & 7) & 1;
            switch (color)
            {
              case Color.Black:
                {
                  if (pixel == 1)
                  {
                    b1 = Next(referenceOffset, b1, width);
                  }
                  break;
                }

              case Color.White:
                {
                  if (pixel == 0)
                  {
                    b1 = Next(referenceOffset, b1, width);
                  }
                  break;
                }
            }
          }
        }
        // This row becomes the reference for the next one.
        referenceOffset = rowOffset;
        rowOffset += rowSize;
        firstRow = false;
      }
      WriteEOFB();
      return _stream;
    }
  }
}
