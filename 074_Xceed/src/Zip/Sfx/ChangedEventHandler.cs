/*
 * Delegate for a plain change notification with EventArgs.
 */
using System;

namespace Xceed.Zip.Sfx
{
  internal delegate void ChangedEventHandler( object sender, EventArgs e );
}
