namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Represents a method that gets called on the event of a remote item matching the criteria.
  /// </summary>
  internal delegate void RemoteFileMatchedEventHandler( object sender, RemoteFileMatchedEventArgs e );
}
