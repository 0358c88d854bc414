/*
 * Internal delegate for handlers taking a sender and ProgressionEventArgs.
 */
namespace Xceed.Ftp.Engine
{
  internal delegate void ProgressionEventHandler( object sender, ProgressionEventArgs e );
}
