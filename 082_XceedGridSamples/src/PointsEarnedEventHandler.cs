/*
 * Signature for handlers of earned points, given PointsEarnedEventArgs.
 */
namespace Xceed.Grid.Samples
{
  public delegate void PointsEarnedEventHandler( object sender, PointsEarnedEventArgs e );
}
