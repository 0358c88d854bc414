/*
 * Delegate for byte-progress events raised while a zip file is being built.
 */
using System;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  public delegate void BuildingZipByteProgressionEventHandler( Object sender, ByteProgressionEventArgs e );
}
