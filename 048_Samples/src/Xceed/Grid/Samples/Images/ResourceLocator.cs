namespace Xceed.Grid.Samples.Images
{
  /// <summary>
  /// Anchors the embedded icons: new Bitmap( typeof( ResourceLocator ), "Drive.ico" ) reads the
  /// resource Xceed.Grid.Samples.Images.Drive.ico.
  /// </summary>
  internal class ResourceLocator
  {
  }
}
