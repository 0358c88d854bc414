// Stand-in: the list box core (its panel base, layout and scroll managers, data enumerator) is in no folder. A plain
// stand-in with the members 017's panels and views call and override: the panel lays out one container per item of
// its list box, scrolls by item (IScrollInfo) and hands the virtuals to the panels; no virtualization, grouping,
// sticky headers or recycling.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Data;
using Xceed.Wpf.ListBox.PositioningFunction;

namespace Xceed.Wpf.ListBox
{
  public abstract class PanelBase : Panel, IScrollInfo
  {
    private EnumeratorHelper m_enumeratorHelper;

    protected PanelBase()
    {
      this.LayoutManager = new LayoutManager( this );
      this.ScrollManager = new ScrollManager();
      this.ScrollManager.ActualScrollIndexChanged += ( s, e ) => this.OnScrollManagerActualScrollIndexChanged( s, e );
      this.ForceInvalidateScrollInfo = true;
    }

    #region Owner, managers, functions

    internal ListBox ParentListBox
    {
      get
      {
        DependencyObject parent = VisualTreeHelper.GetParent( this );
        while( parent != null && !( parent is ListBox ) )
          parent = VisualTreeHelper.GetParent( parent );
        return parent as ListBox;
      }
    }

    internal LayoutManager LayoutManager { get; private set; }

    internal ScrollManager ScrollManager { get; private set; }

    internal EnumeratorHelper EnumeratorHelper
    {
      get
      {
        if( m_enumeratorHelper == null )
          m_enumeratorHelper = new EnumeratorHelper( this );
        return m_enumeratorHelper;
      }
    }

    internal PositioningFunctionBase PositioningFunction { get; set; }

    internal bool IsInitializing { get; private set; }

    internal bool ArrangeOverrideInhibited { get; set; }

    internal bool ForceInvalidateScrollInfo { get; set; }

    #endregion

    #region Initialization

    public override void BeginInit()
    {
      this.IsInitializing = true;
      base.BeginInit();
    }

    public override void EndInit()
    {
      base.EndInit();
      this.IsInitializing = false;
      this.EndInitCore();
    }

    internal virtual void EndInitCore()
    {
    }

    #endregion

    #region Internal virtuals the panels override

    internal virtual double ItemOffset
    {
      get { return this.VerticalOffset; }
    }

    internal virtual double ItemsInViewport
    {
      get { return this.ViewportHeight; }
    }

    internal virtual bool AllowStickyHeaders
    {
      get { return true; }
    }

    internal virtual bool BringLastItemToStartingPoint
    {
      get { return false; }
    }

    internal virtual bool IsContainerOutOfViewportSupported
    {
      get { return true; }
    }

    internal virtual void ForceItemOffset( double offset )
    {
      this.ForceVerticalOffset( offset );
    }

    internal virtual void SetHorizontalOffsetCore( double offset )
    {
      this.HorizontalOffset = Math.Max( 0, Math.Min( offset, this.ExtentWidth - this.ViewportWidth ) );
      this.InvalidateScrollInfo();
    }

    internal virtual void SetVerticalOffsetCore( double offset )
    {
      this.VerticalOffset = Math.Max( 0, Math.Min( offset, this.ExtentHeight - this.ViewportHeight ) );
      this.InvalidateScrollInfo();
    }

    internal virtual void ProcessMouseWheel( MouseWheelEventArgs e )
    {
      if( e.Delta < 0 )
        this.MouseWheelDown();
      else
        this.MouseWheelUp();
    }

    internal virtual void OnScrollManagerActualScrollIndexChanged( object sender, EventArgs e )
    {
      this.SetVerticalOffsetCore( this.ScrollManager.ActualScrollIndex );
    }

    internal virtual double GetAverageContainerSize()
    {
      return ( this.ItemsInViewport > 0 ) ? this.ViewportSizeInPixels.Height / this.ItemsInViewport : 0;
    }

    internal virtual double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
    {
      return configuration.PrepareSize.Height;
    }

    internal virtual double GetConfigurationDistanceUsedForScrollInfo( ListBoxContainerConfigurationBase configuration )
    {
      return this.GetConfigurationDistanceUsedForExtent( configuration );
    }

    internal virtual double GetItemOffsetForForcedContext( double itemOffset )
    {
      return itemOffset;
    }

    internal virtual double GetItemOffsetFromDataSourceEnumeratorIndex( long index )
    {
      return index;
    }

    internal virtual ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      return ContainerLayoutMode.Vertical;
    }

    internal virtual ContainerLayoutMode GetPositioningContainerLayoutMode( ConfigurationType configurationType )
    {
      return this.GetPositioningContainerLayoutMode();
    }

    internal virtual Orientation GetScrollingOrientation()
    {
      return Orientation.Vertical;
    }

    internal virtual IScalingFunction GetScalingFunction()
    {
      return null;
    }

    internal virtual IZIndexFunction GetZIndexFunction()
    {
      return null;
    }

    internal virtual bool ShouldDisableForcedOffsetSync()
    {
      return false;
    }

    /// <summary>Moves the container from its laid-out position to where it is shown.</summary>
    internal virtual void AdjustContainerTargetPosition( ListBoxContainer container )
    {
      container.CurrentOffset = container.AbsoluteOffset;
      container.Rotation.Angle = container.AbsoluteRotationAngle;
      container.Scale.ScaleX = container.AbsoluteScaleFactor;
      container.Scale.ScaleY = container.AbsoluteScaleFactor;
      container.UpdateLayoutTransform();
    }

    internal virtual AddingItemTransitionAnimation CreateAddingItemTransitionAnimation()
    {
      return new AddingItemTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual RemovingItemTransitionAnimation CreateRemovingItemTransitionAnimation()
    {
      return new RemovingItemTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      return new ScrollingUpTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    internal virtual TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      return new ScrollingDownTransitionAnimation( this.ParentListBox.AnimationSettings );
    }

    #endregion

    #region Scrolling helpers

    internal Size ViewportSizeInPixels
    {
      get { return this.RenderSize; }
    }

    internal void ForceHorizontalOffset( double offset )
    {
      this.HorizontalOffset = offset;
      this.InvalidateScrollInfo();
    }

    internal void ForceVerticalOffset( double offset )
    {
      this.VerticalOffset = offset;
      this.InvalidateScrollInfo();
    }

    internal void InvalidateScrollInfo()
    {
      if( this.ScrollOwner != null )
        this.ScrollOwner.InvalidateScrollInfo();
    }

    internal void Refresh()
    {
      this.LayoutManager.UpdateViewportContent( this.RenderSize );
      this.InvalidateMeasure();
    }

    /// <summary>The item offset of an item index, within [0, extent - viewport].</summary>
    internal double GetScaledAndClampedItemOffsetFromIndex( long index )
    {
      double offset = this.GetItemOffsetFromDataSourceEnumeratorIndex( index );
      double max = ( this.GetScrollingOrientation() == Orientation.Vertical ) ? this.ExtentHeight - this.ViewportHeight : this.ExtentWidth - this.ViewportWidth;
      return Math.Max( 0, Math.Min( offset, max ) );
    }

    internal double GetScaledAndClampedItemOffsetFromCurrentIndex()
    {
      return this.GetScaledAndClampedItemOffsetFromIndex( this.EnumeratorHelper.CurrentIndex );
    }

    /// <summary>Whether the current path lies in another group than the previous one (its group items differ).</summary>
    internal bool IsDataPathAGroupBreak( DataPath previousDataPath, DataPath currentDataPath )
    {
      if( currentDataPath == null || currentDataPath.Depth < 2 )
        return false;
      if( previousDataPath == null || previousDataPath.Depth != currentDataPath.Depth )
        return true;
      for( int i = 0; i < currentDataPath.Depth - 1; i++ )
        if( !object.Equals( previousDataPath[ i ], currentDataPath[ i ] ) )
          return true;
      return false;
    }

    #endregion

    #region Layout

    protected override Size MeasureOverride( Size availableSize )
    {
      // A list box's view lends the panel its positioning.
      View view = ( this.ParentListBox == null ) ? null : this.ParentListBox.View;
      if( view != null )
      {
        view.OwnerPanel = this;
        this.PositioningFunction = view.PositioningFunction;
      }

      this.LayoutManager.UpdateViewportContent( availableSize );
      Size desired = new Size();
      foreach( UIElement child in this.Children )
      {
        child.Measure( availableSize );
        desired.Width = Math.Max( desired.Width, child.DesiredSize.Width );
        desired.Height += child.DesiredSize.Height;
      }

      this.ExtentHeight = this.EnumeratorHelper.ItemCount;
      this.ExtentWidth = 1;
      this.ViewportWidth = 1;
      this.ViewportHeight = Math.Max( 1, this.Children.Count );
      this.InvalidateScrollInfo();

      return new Size( double.IsInfinity( availableSize.Width ) ? desired.Width : availableSize.Width,
                       double.IsInfinity( availableSize.Height ) ? desired.Height : availableSize.Height );
    }

    /// <summary>Each container at its shown offset, in its configuration's size; a list box's oriented view arranges instead.</summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      ListBox listBox = this.ParentListBox;
      IOrientedViewManager view = ( listBox == null ) ? null : listBox.View as IOrientedViewManager;
      if( view != null )
      {
        view.ArrangeElement( this, finalSize );
        return finalSize;
      }

      foreach( ListBoxContainer container in this.Children )
        container.Arrange( new Rect( container.Configuration.CachedSize ) );

      return finalSize;
    }

    protected override void OnMouseWheel( MouseWheelEventArgs e )
    {
      base.OnMouseWheel( e );
      this.ProcessMouseWheel( e );
      e.Handled = true;
    }

    #endregion

    #region IScrollInfo

    public bool CanHorizontallyScroll { get; set; }

    public bool CanVerticallyScroll { get; set; }

    public double ExtentHeight { get; internal set; }

    public double ExtentWidth { get; internal set; }

    public double HorizontalOffset { get; internal set; }

    public double VerticalOffset { get; internal set; }

    public double ViewportHeight { get; internal set; }

    public double ViewportWidth { get; internal set; }

    public ScrollViewer ScrollOwner { get; set; }

    public void LineDown() { this.SetVerticalOffset( this.VerticalOffset + 1 ); }

    public void LineUp() { this.SetVerticalOffset( this.VerticalOffset - 1 ); }

    public void LineLeft() { this.SetHorizontalOffset( this.HorizontalOffset - 1 ); }

    public void LineRight() { this.SetHorizontalOffset( this.HorizontalOffset + 1 ); }

    public void PageDown() { this.SetVerticalOffset( this.VerticalOffset + this.ViewportHeight ); }

    public void PageUp() { this.SetVerticalOffset( this.VerticalOffset - this.ViewportHeight ); }

    public void PageLeft() { this.SetHorizontalOffset( this.HorizontalOffset - this.ViewportWidth ); }

    public void PageRight() { this.SetHorizontalOffset( this.HorizontalOffset + this.ViewportWidth ); }

    public void MouseWheelDown() { this.LineDown(); }

    public void MouseWheelUp() { this.LineUp(); }

    public void MouseWheelLeft() { this.LineLeft(); }

    public void MouseWheelRight() { this.LineRight(); }

    public Rect MakeVisible( Visual visual, Rect rectangle )
    {
      return rectangle;
    }

    public void SetHorizontalOffset( double offset )
    {
      this.SetHorizontalOffsetCore( offset );
    }

    public void SetVerticalOffset( double offset )
    {
      this.SetVerticalOffsetCore( offset );
    }

    #endregion
  }

  /// <summary>
  /// Stand-in layout manager: makes one container per item (from the list box's item
  /// configuration), places those from the current index on with the panel's positioning, scaling
  /// and z-index functions until the viewport is filled, and runs the panel's adding or removing
  /// transition when the item count changed.
  /// </summary>
  internal class LayoutManager
  {
    private readonly PanelBase m_panel;
    private TransitionAnimation m_runningTransition;

    internal LayoutManager( PanelBase panel )
    {
      m_panel = panel;
    }

    internal bool IsLayoutInhibited { get; set; }

    internal ListBoxContainer StickyHeader { get; set; }

    internal void UpdateViewportContent( Size viewportSize )
    {
      ListBox listBox = m_panel.ParentListBox;
      PositioningFunctionBase positioning = m_panel.PositioningFunction;
      if( listBox == null || positioning == null || this.IsLayoutInhibited || m_runningTransition != null )
        return;

      ListBoxContainerConfigurationBase configuration = listBox.GetContainerFactory( ConfigurationType.Item );
      IList<object> items = listBox.DataSourceEnumeratorWrapper.Items;
      List<ListBoxContainer> oldContainers = new List<ListBoxContainer>();
      foreach( ListBoxContainer container in m_panel.Children )
        oldContainers.Add( container );

      TransitionAnimation transition = null;
      if( oldContainers.Count > 0 && items.Count != oldContainers.Count )
      {
        transition = ( items.Count > oldContainers.Count ) ? ( TransitionAnimation )m_panel.CreateAddingItemTransitionAnimation() : m_panel.CreateRemovingItemTransitionAnimation();
        transition.Initialize( oldContainers, null );
      }

      m_panel.Children.Clear();
      positioning.UpdateEffectiveViewportSizeInPixels( viewportSize );
      positioning.PrepareLayoutPass( 0, configuration.CachedSize, listBox.GetContainerFactory( ConfigurationType.GroupHeader ).CachedSize );
      positioning.ResetPositioningIndexes();

      List<ListBoxContainer> containers = new List<ListBoxContainer>();
      for( long index = m_panel.EnumeratorHelper.CurrentIndex; index < items.Count && !positioning.IsLayoutFilled( true ); index++ )
      {
        ListBoxContainer container = oldContainers.Find( c => object.Equals( c.Content, items[ ( int )index ] ) ) ?? configuration.CreateContainer( items[ ( int )index ] );
        this.PlaceContainer( container, configuration.CachedSize, positioning );
        containers.Add( container );
        m_panel.Children.Add( container );
      }

      if( transition != null )
      {
        m_runningTransition = transition;
        transition.Completed += ( s, e ) => m_runningTransition = null;
        transition.StartTransitionAnimation( containers );
      }
    }

    private void PlaceContainer( ListBoxContainer container, Size size, PositioningFunctionBase positioning )
    {
      Point position;
      double proportion, proportionInViewport, angle;
      int percentage;
      positioning.PlaceContainerForward( size, false, out position, out proportion, out proportionInViewport, out percentage, out angle );

      IScalingFunction scaling = m_panel.GetScalingFunction();
      IZIndexFunction zIndex = m_panel.GetZIndexFunction();
      container.AbsoluteOffset = position;
      container.AbsoluteRotationAngle = angle;
      container.AbsoluteScaleFactor = ( scaling == null ) ? 1 : scaling.GetScalingFactor( percentage, false, false );
      if( zIndex != null )
        Panel.SetZIndex( container, zIndex.GetZIndex( percentage, false, false ) );

      m_panel.AdjustContainerTargetPosition( container );
    }

    internal bool IsContainerOutOfViewport( ListBoxContainer container, bool includePartiallyVisible )
    {
      Rect viewport = new Rect( m_panel.RenderSize );
      Rect bounds = new Rect( container.CurrentOffset, new Size( container.ActualElementWidth, container.ActualElementHeight ) );
      return includePartiallyVisible ? !viewport.IntersectsWith( bounds ) : !viewport.Contains( bounds );
    }
  }

  /// <summary>Stand-in scroll manager: the index the panel is scrolled to, with its change event.</summary>
  internal class ScrollManager
  {
    private long m_actualScrollIndex;

    internal event EventHandler ActualScrollIndexChanged;

    internal long ActualScrollIndex
    {
      get
      {
        return m_actualScrollIndex;
      }
      set
      {
        if( m_actualScrollIndex == value )
          return;
        m_actualScrollIndex = value;
        if( this.ActualScrollIndexChanged != null )
          this.ActualScrollIndexChanged( this, EventArgs.Empty );
      }
    }

    /// <summary>The largest index the scroll animation may reach.</summary>
    internal double MaximumScrollIndex { get; private set; }

    internal void UpdateAnimationSettings( double maximumScrollIndex )
    {
      this.MaximumScrollIndex = maximumScrollIndex;
    }
  }

  /// <summary>Stand-in enumerator over the list box's items: the current index and its data path.</summary>
  internal class EnumeratorHelper
  {
    private readonly PanelBase m_panel;

    internal EnumeratorHelper( PanelBase panel )
    {
      m_panel = panel;
    }

    internal long CurrentIndex { get; private set; }

    internal long ItemCount
    {
      get
      {
        ListBox listBox = m_panel.ParentListBox;
        return ( listBox == null ) ? 0 : listBox.DataSourceEnumeratorWrapper.ItemCount;
      }
    }

    internal DataPath CurrentDataPath
    {
      get
      {
        ListBox listBox = m_panel.ParentListBox;
        if( listBox == null || this.CurrentIndex >= this.ItemCount )
          return null;
        return new DataPath( new object[] { listBox.DataSourceEnumeratorWrapper.Items[ ( int )this.CurrentIndex ] } );
      }
    }

    /// <summary>Moves by the given number of items and asks for a new layout; false when it stopped at an end.</summary>
    internal bool Move( long delta )
    {
      bool moved = this.MoveSilent( delta );
      m_panel.InvalidateMeasure();
      return moved;
    }

    /// <summary>Moves within the items without asking for a layout; false when it stopped at an end.</summary>
    internal bool MoveSilent( long delta )
    {
      long target = Math.Max( 0, Math.Min( this.CurrentIndex + delta, Math.Max( 0, this.ItemCount - 1 ) ) );
      bool moved = ( target == this.CurrentIndex + delta );
      this.CurrentIndex = target;
      return moved;
    }
  }
}
