/*
 * Delegate for byte-progress events raised while a zip file is being copied.
 */
using System;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  public delegate void CopyingZipByteProgressionEventHandler( Object sender, ByteProgressionEventArgs e );
}
