using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.ListBox.Extended.ListBoxHelper;
using Xceed.Wpf.ListBox.PositioningFunction;

namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// Lays items out along a path whose positioning, scaling and z-index functions come from
  /// PathConfiguration and are refreshed whenever any of them changes.
  /// </summary>
  public sealed class PathPanel : PanelBase
  {
    #region PathConfiguration Property

    public PathConfiguration PathConfiguration
    {
      get
      {
        return (PathConfiguration)this.GetValue( PathConfigurationProperty );
      }
      set
      {
        this.SetValue( PathConfigurationProperty, value );
      }
    }

    public static readonly DependencyProperty PathConfigurationProperty =
       DependencyProperty.Register( "PathConfiguration",
       typeof( PathConfiguration ), typeof( PathPanel ),
       new PropertyMetadata( null, new PropertyChangedCallback( OnPathConfigurationChanged ) ) );

    /// <summary>
    /// While the panel is initializing, the handler does nothing and EndInitCore does the
    /// subscribing; after initialization, setting null throws.
    /// </summary>
    private static void OnPathConfigurationChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      PathPanel pathPanel = sender as PathPanel;

      if( pathPanel.IsInitializing )
        return;

      var newPathConfiguration = e.NewValue as PathConfiguration;
      if( newPathConfiguration == null )
        throw new ArgumentNullException( "PathConfiguration cannot be null." );

      var oldPathConfiguration = e.OldValue as PathConfiguration;

      // If there was an old value, make sure we stop listening to it.
      if( oldPathConfiguration != null )
      {
        // Unsubscribing the old configuration stops it from pushing its functions into this panel
        // after it has been replaced.
        oldPathConfiguration.PositioningFunctionChanged -= pathPanel.PathConfigurationPositionFunctionChanged;
        oldPathConfiguration.ScalingFunctionChanged -= pathPanel.PathConfigurationScalingFunctionChanged;
        oldPathConfiguration.ZIndexFunctionChanged -= pathPanel.PathConfigurationZIndexFunctionChanged;
      }

      // Listen to the new PathConfiguration for Positioning and Scaling changes.
      newPathConfiguration.PositioningFunctionChanged += pathPanel.PathConfigurationPositionFunctionChanged;
      newPathConfiguration.ScalingFunctionChanged += pathPanel.PathConfigurationScalingFunctionChanged;
      newPathConfiguration.ZIndexFunctionChanged += pathPanel.PathConfigurationZIndexFunctionChanged;

      // The new configuration's functions are copied at once, since its change events only fire on
      // later changes.
      pathPanel.UpdateFunctionsFromPathConfiguration();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// These three handlers copy a single function from the configuration that raised the event, so
    /// the sender must be a PathConfiguration.
    /// </summary>
    private void PathConfigurationPositionFunctionChanged( object sender, EventArgs e )
    {
      var path = ( PathConfiguration )sender;
      PositioningFunction = path.PositioningFunction;
    }

    private void PathConfigurationScalingFunctionChanged( object sender, EventArgs e )
    {
      var path = ( PathConfiguration )sender;
      this.ScalingFunction = path.ScalingFunction;
    }

    private void PathConfigurationZIndexFunctionChanged( object sender, EventArgs e )
    {
      var path = ( PathConfiguration )sender;
      ZIndexFunction = path.ZIndexFunction;
    }

    private void UpdateFunctionsFromPathConfiguration()
    {
      PositioningFunction = this.PathConfiguration.PositioningFunction;
      ScalingFunction = this.PathConfiguration.ScalingFunction;
      ZIndexFunction = this.PathConfiguration.ZIndexFunction;
    }

    #endregion

    #region iPanel Functions

    private IScalingFunction ScalingFunction { get; set; }
    private IZIndexFunction ZIndexFunction { get; set; }

    /// <summary>
    /// A positive StartOffset on the path has the last item wrapped around to the starting point.
    /// </summary>
    internal override bool BringLastItemToStartingPoint
    {
      get
      {
        return ( this.PathConfiguration.StartOffset > 0 );
      }
    }

    internal override Boolean AllowStickyHeaders
    {
      get
      {
        return false;
      }
    }

    internal override bool IsContainerOutOfViewportSupported
    {
      get { return false; }
    }

    internal override ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      return ContainerLayoutMode.Floating;
    }

    internal override IScalingFunction GetScalingFunction()
    {
      return this.ScalingFunction;
    }

    internal override IZIndexFunction GetZIndexFunction()
    {
      return this.ZIndexFunction;
    }

    /// <summary>
    /// Both scroll directions use a loading transition because elements are translated along the
    /// path and should not slide toward the scroll direction.
    /// </summary>
    internal override TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      // Since we are translating the animated element, we do not need/want to have the element move 
      // "towards" the scrolling direction;
      // therefore we can simply return a loading transition.
      return new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal override TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      // Since we are translating the animated element, we do not need/want to have the element move 
      // "towards" the scrolling direction;
      // therefore we can simply return a loading transition.
      return new LoadingTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    /// <summary>
    /// The offset is moved up and left by half the scaled cached size so the item is centered on
    /// its path point. Example: width 100 at scale 0.5 moves X back by 25. The base call must come
    /// after, since it reads the adjusted offset.
    /// </summary>
    internal override void AdjustContainerTargetPosition( ListBoxContainer container )
    {
      // We need to apply the "center" adjustment BEFORE the actual starting position is recovered;
      // therefore we have to replace the call to the base function that takes place AFTER this code.
      var storedPosition = container.AbsoluteOffset;
      var storedSize = container.Configuration.CachedSize;
      var storedScale = container.AbsoluteScaleFactor;

      container.AbsoluteOffset = new Point( storedPosition.X - ( ( storedSize.Width / 2 ) * storedScale ),
                                            storedPosition.Y - ( ( storedSize.Height / 2 ) * storedScale ) );

      base.AdjustContainerTargetPosition( container );
    }

    /// <summary>
    /// A null configuration is rejected before subscribing because the handlers and
    /// UpdateFunctionsFromPathConfiguration dereference it.
    /// </summary>
    internal override void EndInitCore()
    {
      if( this.PathConfiguration == null )
        throw new ListBoxException( "PathConfiguration cannot be null on the PathView." );

      base.EndInitCore();

      this.PathConfiguration.PositioningFunctionChanged += this.PathConfigurationPositionFunctionChanged;
      this.PathConfiguration.ScalingFunctionChanged += this.PathConfigurationScalingFunctionChanged;
      this.PathConfiguration.ZIndexFunctionChanged += this.PathConfigurationZIndexFunctionChanged;

      this.UpdateFunctionsFromPathConfiguration();
    }

    #endregion
  }
}
