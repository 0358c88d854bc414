/*
 * Declares three internal event-handler delegates, one each for ChangingFolderEventArgs,
 * ProgressionEventArgs and RemoteFileMatchedEventArgs, all taking a sender followed by an
 * event-args object.
 */
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using Xceed.Ftp;
using Xceed.FileSystem;
using Xceed.Security;
using Xceed.Utils;


namespace Xceed.Ftp.Engine
{
  internal delegate void ChangingFolderEventHandler( object sender, ChangingFolderEventArgs e );
  internal delegate void ProgressionEventHandler( object sender, ProgressionEventArgs e );
  internal delegate void RemoteFileMatchedEventHandler( object sender, RemoteFileMatchedEventArgs e );
}
