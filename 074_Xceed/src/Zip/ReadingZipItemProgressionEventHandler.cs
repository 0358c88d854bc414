/*
 * Delegate for item-progress events raised while a zip file is being read.
 */
using System;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	public delegate void ReadingZipItemProgressionEventHandler( Object sender, ItemProgressionEventArgs e );
}
