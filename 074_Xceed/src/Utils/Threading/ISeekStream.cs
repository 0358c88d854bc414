/*
 * Moves a stream's position relative to a SeekOrigin and sets the stream's length.
 */
using System.IO;

namespace Xceed.Utils.Threading
{
  internal interface ISeekStream
  {
    long Seek( long offset, SeekOrigin seekOrigin );
    void SetSize( long newSize );
  }
}
