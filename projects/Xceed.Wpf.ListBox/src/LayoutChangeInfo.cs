namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// How a container's layout changed between two layout passes (old value less new value, for
  /// each of position, size, maximum size, opacity, rotation and scale), and whether it was
  /// added, removed or changed. A transition animates each change back to zero.
  /// </summary>
  internal class LayoutChangeInfo
  {
    internal double XChange { get; set; }

    internal double YChange { get; set; }

    internal double WidthChange { get; set; }

    internal double HeightChange { get; set; }

    internal double MaximumWidthChange { get; set; }

    internal double MaximumHeightChange { get; set; }

    internal double OpacityChange { get; set; }

    internal double ScaleChange { get; set; }

    internal double AngleChange { get; set; }

    internal ChangeType ChangeType { get; set; }

    internal bool HasPositionChange
    {
      get { return ( this.XChange != 0 ) || ( this.YChange != 0 ); }
    }

    internal bool HasSizeChange
    {
      get { return ( this.WidthChange != 0 ) || ( this.HeightChange != 0 ) || ( this.MaximumWidthChange != 0 ) || ( this.MaximumHeightChange != 0 ); }
    }

    /// <summary>No value changed (the change type is not looked at).</summary>
    internal bool IsEmpty
    {
      get
      {
        return !this.HasPositionChange && !this.HasSizeChange
          && ( this.OpacityChange == 0 ) && ( this.ScaleChange == 0 ) && ( this.AngleChange == 0 );
      }
    }

    internal static LayoutChangeInfo CreateDefaultLayoutChangeInfo()
    {
      return new LayoutChangeInfo() { ChangeType = ChangeType.ElementChanged };
    }
  }

  /// <summary>A stop of a z-index function: at Offset (0 to 1 along the path), the factor of the greatest z-index.</summary>
  internal class ZIndexStop
  {
    internal ZIndexStop( double offset, double zIndexFactor )
    {
      this.Offset = offset;
      this.ZIndexFactor = zIndexFactor;
    }

    internal double Offset { get; set; }

    internal double ZIndexFactor { get; set; }
  }

  /// <summary>Raised when a transition completes, with the state it was initialized with.</summary>
  internal class TransitionAnimationEventArgs : System.EventArgs
  {
    internal TransitionAnimationEventArgs( object state )
    {
      this.State = state;
    }

    internal object State { get; private set; }
  }
}
