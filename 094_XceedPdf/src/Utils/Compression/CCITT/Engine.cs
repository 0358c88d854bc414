namespace Xceed.Pdf.Utils.Compression.CCITT
{
  /// <summary>
  /// Encodes a packed 1-bit-per-pixel bitmap, rows of (width + 7) / 8 bytes with the most
  /// significant bit leftmost, using two-dimensional coding where each row is coded against the row
  /// above it.
  /// </summary>
  internal class Engine
  {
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
      int num = offset + (bitOffset >> 3);
      int num2 = offset + ((maxOffset + 7) >> 3);
      int length = _buffer.Length;
      if (num >= length)
      {
        num = length - 1;
      }
      if (num2 > length)
      {
        num2 = length;
      }
      int num3 = 0;
      bool flag = false;
      int num4 = bitOffset & 7;
      // A clear bit selects a search for the next set bit; otherwise the byte is inverted so the
      // same search finds the next clear bit.
      if ((_buffer[num] & (128 >> num4)) == 0)
      {
        // Masking with 255 >> num4 drops pixels to the left of the starting bit, e.g. bit 3 keeps
        // mask 0x1F.
        num3 = (_buffer[num] & (255 >> num4));
        if (num3 != 0)
        {
          flag = true;
        }
        else
        {
          num++;
        }
        while (!flag && num < num2)
        {
          num3 = (_buffer[num] & 255);
          if (num3 != 0)
          {
            flag = true;
          }
          else
          {
            num++;
          }
        }
      }
      else
      {
        num3 = (~_buffer[num] & (255 >> num4));
        if (num3 != 0)
        {
          flag = true;
        }
        else
        {
          num++;
        }
        while (!flag && num < num2)
        {
          num3 = (~_buffer[num] & 255);
          if (num3 != 0)
          {
            flag = true;
          }
          else
          {
            num++;
          }
        }
      }

      // BitIndex maps the first byte holding a change to the position of its first set bit, so the
      // result is whole bytes skipped times 8 plus that position.
      bitOffset = ((num - offset) * 8) + Xceed.Pdf.Utils.Compression.CCITT.Defs.BitIndex[num3];
      if (bitOffset > maxOffset)
      {
        bitOffset = maxOffset;
      }
      return bitOffset;
    }

    /// <summary>
    /// Writes one run length as makeup codes for multiples of 64 followed by one terminating code
    /// for the remainder, e.g. 200 gives makeup index 3 and terminating index 8.
    /// </summary>
    private void Write1DBits( int count, Color color)
    {
      Xceed.Pdf.Utils.Compression.CCITT.Defs.Code code = null;
      Xceed.Pdf.Utils.Compression.CCITT.Defs.Code[] array = null;
      System.Int32 num = count >> 6;
      switch (color)
      {
        case Color.Black:
          array = Xceed.Pdf.Utils.Compression.CCITT.Defs.MBCodes;
          break;

        case Color.White:
          array = Xceed.Pdf.Utils.Compression.CCITT.Defs.MWCodes;
          break;
      }
      if (num > 0)
      {
        // Runs longer than the largest makeup entry are split into repeated copies of the last
        // entry.
        for (System.Int32 num2 = array.Length - 1; num > num2; num -= num2)
        {
          code = array[num2];
          _stream.WriteBits(code.Value, code.Length);
        }
        code = array[num];
        _stream.WriteBits(code.Value, code.Length);
      }
      System.Int32 num3 = count & 63;
      switch (color)
      {
        case Color.Black:
          array = Xceed.Pdf.Utils.Compression.CCITT.Defs.TBCodes;
          break;

        case Color.White:
          array = Xceed.Pdf.Utils.Compression.CCITT.Defs.TWCodes;
          break;
      }
      code = array[num3];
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
    /// Ends the block with a fixed 24-bit marker and pads the final partial byte.
    /// </summary>
    private void WriteEOFB()
    {
      _stream.WriteBits(1048832U, 24);
      _stream.FlushBits();
    }

    /// <summary>
    /// The buffer must hold height rows of (width + 7) / 8 bytes each; the returned stream owns the
    /// encoded bytes in Buffer up to Size.
    /// </summary>
    internal Xceed.Pdf.Utils.Compression.CCITT.OutputStream Deflate( byte[] buffer, int width, int height)
    {
      _stream = new Xceed.Pdf.Utils.Compression.CCITT.OutputStream();
      _buffer = buffer;
      System.Int32 num = (width + 7) / 8;
      System.Int32 num2 = 0;
      System.Int32 num3 = 0;
      // The first row has no row above it, so the reference changes are treated as lying at the
      // right edge.
      System.Boolean flag = true;
      for (System.Int32 i = 0; i < height; i++)
      {
        Color color = Color.White;
        System.Int32 num4 = 0;
        System.Int32 num5 = 0;
        System.Int32 num6 = 0;
        System.Int32 num7 = 0;
        System.Int32 num8 = 0;
        // A row that starts black gets its first change found by Next; a row starting white keeps
        // it at 0, since each row is coded as if preceded by a white pixel.
        System.Int32 num9 = (_buffer[num2] & 255) >> 7 & 1;
        if (num9 == 0)
        {
          num5 = Next(num2, num4, width);
        }
        if (flag)
        {
          num7 = width;
        }
        else
        {
          num9 = (_buffer[num3] & 255) >> 7 & 1;
          if (num9 == 0)
          {
            num7 = Next(num3, num4, width);
          }
        }
        while (true)
        {
          if (flag)
          {
            num8 = width;
          }
          else
          {
            num8 = Next(num3, num7, width);
          }
          // The reference run ends before the current change, so a pass code is written and coding
          // resumes under that reference end.
          if (num8 < num5)
          {
            Write2DBits(Mode.Pass, 0);
            num4 = num8;
          }
          else
          {
            // Offsets 0 to 6 index the vertical codes for a reference change at most three pixels
            // to either side of the current change.
            System.Int32 num10 = num7 - num5 + 3;
            if (num10 >= 0 && num10 <= 6)
            {
              Write2DBits(Mode.Vertical, num10);
              num4 = num5;
            }
            else
            {
              // Otherwise both runs up to the change after num5 are written as plain run lengths
              // behind a horizontal code.
              num6 = Next(num2, num5, width);
              Write2DBits(Mode.Horizontal, 0);
              switch (color)
              {
                case Color.Black:
                  {
                    Write1DBits(num5 - num4, Color.Black);
                    Write1DBits(num6 - num5, Color.White);
                    break;
                  }

                case Color.White:
                  {
                    Write1DBits(num5 - num4, Color.White);
                    Write1DBits(num6 - num5, Color.Black);
                    break;
                  }
              }
              num4 = num6;
            }
          }
          // A row is done once the coding position reaches the width.
          if (num4 >= width)
          {
            break;
          }
          num9 = (_buffer[num2 + (num4 >> 3)] & 255) >> 7 - (num4 & 7) & 1;
          if (num9 == 0)
          {
            color = Color.White;
          }
          else
          {
            color = Color.Black;
          }
          num5 = Next(num2, num4, width);
          if (flag)
          {
            num7 = width;
          }
          else
          {
            num7 = Next(num3, num4, width);
            // The reference change must be one whose new color is opposite the current color, so a
            // change of the wrong direction is skipped.
            num9 = (_buffer[num3 + (num7 >> 3)] & 255) >> 7 - (num7 & 7) & 1;
            switch (color)
            {
              case Color.Black:
                {
                  if (num9 == 1)
                  {
                    num7 = Next(num3, num7, width);
                  }
                  break;
                }

              case Color.White:
                {
                  if (num9 == 0)
                  {
                    num7 = Next(num3, num7, width);
                  }
                  break;
                }
            }
          }
        }
        // The row just coded becomes the reference for the next row.
        num3 = num2;
        num2 += num;
        flag = false;
      }
      WriteEOFB();
      return _stream;
    }
  }
}
