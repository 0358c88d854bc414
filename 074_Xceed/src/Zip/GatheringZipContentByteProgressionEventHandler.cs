/*
 * Delegate for byte-progress events raised while zip content is being gathered.
 */
using System;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  public delegate void GatheringZipContentByteProgressionEventHandler( Object sender, ByteProgressionEventArgs e );
}
