using System.Windows;
using Xceed.Wpf.ListBox.PositioningFunction;
using Xunit;

namespace Xceed.Wpf.ListBox.Tests
{
  /// <summary>The rules the list box's panel and transition path rests on that take no WPF control.</summary>
  public class LayoutTests
  {
    // StackPanel (vertical): the layout manager places containers one under the other until the
    // viewport is filled.
    [Fact]
    public void VerticalPositioningStacksContainersUntilTheViewportIsFilled()
    {
      PositioningFunctionBase positioning = new VerticalPositioning();
      var size = new Size( 200, 40 );
      positioning.UpdateEffectiveViewportSizeInPixels( new Size( 200, 100 ) );
      positioning.PrepareLayoutPass( 0, size, size );
      positioning.ResetPositioningIndexes();

      var tops = new System.Collections.Generic.List<double>();
      while( !positioning.IsLayoutFilled( true ) && tops.Count < 10 )
      {
        Point position;
        double proportion, inViewport, angle;
        int percentage;
        positioning.PlaceContainerForward( size, false, out position, out proportion, out inViewport, out percentage, out angle );
        tops.Add( position.Y );
      }

      Assert.Equal( new double[] { 0, 40, 80 }, tops.GetRange( 0, 3 ).ToArray() );
      Assert.InRange( tops.Count, 3, 4 );
    }

    // WrapPanel scrolled up: a group header placed backward takes a row of its own at the left, and the item
    // before it goes to the row above.
    [Fact]
    public void VerticalWrapPositioningPlacesABackwardGroupHeaderOnItsOwnRow()
    {
      PositioningFunctionBase positioning = new VerticalWrapPositioning();
      var itemSize = new Size( 120, 40 );
      positioning.UpdateEffectiveViewportSizeInPixels( new Size( 500, 400 ) );
      positioning.PrepareLayoutPass( 0, itemSize, new Size( 500, 40 ) );

      Point header, item;
      double proportion, inViewport, angle;
      int percentage;
      positioning.PlaceContainerBackward( new Size( 500, 40 ), true, out header, out proportion, out inViewport, out percentage, out angle );
      positioning.PlaceContainerBackward( itemSize, false, out item, out proportion, out inViewport, out percentage, out angle );

      Assert.Equal( 0, header.X );
      Assert.True( item.Y < header.Y );
    }

    // PathPanel's z-index: linear between the stops around the item's place on the path.
    [Fact]
    public void ZIndexIsInterpolatedBetweenTheStops()
    {
      var function = new ZIndexFunction();
      IZIndexFunction zIndex = function;
      Assert.Equal( ZIndexFunction.MaxZIndex, zIndex.GetZIndex( 30, false, false ) );

      function.ZIndexStops.Add( new ZIndexStop( 1, 0 ) );
      function.ZIndexStops.Add( new ZIndexStop( 0, 0 ) );
      function.ZIndexStops.Add( new ZIndexStop( 0.5, 1 ) );

      Assert.Equal( ZIndexFunction.MaxZIndex, zIndex.GetZIndex( 50, false, false ) );
      Assert.InRange( zIndex.GetZIndex( 25, false, false ), 49999, 50000 );
      Assert.InRange( zIndex.GetZIndex( 75, false, false ), 49999, 50000 );
      Assert.Equal( 0, zIndex.GetZIndex( 100, false, false ) );
    }
  }
}
