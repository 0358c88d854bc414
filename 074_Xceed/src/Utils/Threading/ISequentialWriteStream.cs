/*
 * Disposable stream that writes a byte range and returns an int.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal interface ISequentialWriteStream : IDisposable
  {
    int Write( byte[] buffer, int offset, int count );
  }
}
