/*
 * Internal delegate for handlers taking a sender and ChangingFolderEventArgs.
 */
namespace Xceed.Ftp.Engine
{
  internal delegate void ChangingFolderEventHandler( object sender, ChangingFolderEventArgs e );
}
