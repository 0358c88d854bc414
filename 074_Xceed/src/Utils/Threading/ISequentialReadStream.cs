/*
 * Disposable stream that reads into a byte range and returns an int.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal interface ISequentialReadStream :  IDisposable
  {
    int Read( byte[] buffer, int offset, int count );
  }
}
