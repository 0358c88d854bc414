// Stand-in: the list box control, its containers, their configurations, views, data path and group types are in no
// folder. A plain stand-in with the members 017 calls: the list box reads its items from ItemsSource, makes one
// container per item from its item configuration and shows them in the panel that 017's ItemsPresenter loads;
// containers carry the laid-out (absolute) and shown (current) layout values that the transitions animate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Data;
using Xceed.Wpf.ListBox.PositioningFunction;

namespace Xceed.Wpf.ListBox
{
  public class ListBox : Control
  {
    public static readonly DependencyProperty ItemsSourceProperty =
      DependencyProperty.Register( "ItemsSource", typeof( IEnumerable ), typeof( ListBox ), new PropertyMetadata( null, OnItemsSourceChanged ) );

    public static readonly DependencyProperty ItemsPanelProperty =
      DependencyProperty.Register( "ItemsPanel", typeof( ItemsPanelTemplate ), typeof( ListBox ), new PropertyMetadata( null ) );

    private readonly ListBoxContainerConfigurationBase m_itemConfiguration = new ListBoxContainerConfigurationBase( typeof( ListBoxItem ) );
    private readonly ListBoxContainerConfigurationBase m_groupHeaderConfiguration = new ListBoxContainerConfigurationBase( typeof( ListBoxGroupHeader ) );

    private const string ItemsPresenterPartName = "PART_ItemsPresenter";

    public ListBox()
    {
      this.AnimationSettings = new AnimationSettings();
      this.GroupDescriptions = new ObservableCollection<GroupDescription>();
      this.DataSourceEnumeratorWrapper = new DataSourceEnumeratorWrapper( this );
      this.Template = CreateTemplate();
    }

    /// <summary>
    /// Grid → ScrollViewer (scrolled by the ItemsPresenter's IScrollInfo, which hands on to the
    /// panel) → 017's ItemsPresenter.
    /// </summary>
    private static ControlTemplate CreateTemplate()
    {
      FrameworkElementFactory presenter = new FrameworkElementFactory( typeof( ItemsPresenter ), ItemsPresenterPartName );
      FrameworkElementFactory scrollViewer = new FrameworkElementFactory( typeof( ScrollViewer ) );
      scrollViewer.SetValue( ScrollViewer.CanContentScrollProperty, true );
      scrollViewer.AppendChild( presenter );
      FrameworkElementFactory root = new FrameworkElementFactory( typeof( Grid ) );
      root.AppendChild( scrollViewer );
      return new ControlTemplate( typeof( ListBox ) ) { VisualTree = root };
    }

    /// <summary>The presenter loads the items panel (the ItemsPanel, or its default StackPanel).</summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      ItemsPresenter presenter = this.GetTemplateChild( ItemsPresenterPartName ) as ItemsPresenter;
      if( presenter != null )
        presenter.InitializeAndLoadItemsPanelTemplate();
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Xceed.Wpf.ListBox.UIAutomation.ListBoxAutomationPeer( this );
    }

    public IEnumerable ItemsSource
    {
      get { return ( IEnumerable )this.GetValue( ItemsSourceProperty ); }
      set { this.SetValue( ItemsSourceProperty, value ); }
    }

    public ItemsPanelTemplate ItemsPanel
    {
      get { return ( ItemsPanelTemplate )this.GetValue( ItemsPanelProperty ); }
      set { this.SetValue( ItemsPanelProperty, value ); }
    }

    public View View { get; set; }

    public AnimationSettings AnimationSettings { get; set; }

    public ObservableCollection<GroupDescription> GroupDescriptions { get; private set; }

    /// <summary>The panel the list box's ItemsPresenter loaded.</summary>
    internal PanelBase Panel
    {
      get
      {
        PanelBase panel = null;
        FindPanel( this, ref panel );
        return panel;
      }
    }

    internal DataSourceEnumeratorWrapper DataSourceEnumeratorWrapper { get; private set; }

    internal ListBoxContainerConfigurationBase GetContainerFactory( ConfigurationType configurationType )
    {
      return ( configurationType == ConfigurationType.GroupHeader ) ? m_groupHeaderConfiguration : m_itemConfiguration;
    }

    /// <summary>A new source, or an item added to or removed from it, lays the panel out again (with its transition).</summary>
    private static void OnItemsSourceChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ListBox listBox = ( ListBox )sender;
      if( e.OldValue is System.Collections.Specialized.INotifyCollectionChanged )
        ( ( System.Collections.Specialized.INotifyCollectionChanged )e.OldValue ).CollectionChanged -= listBox.OnItemsChanged;
      if( e.NewValue is System.Collections.Specialized.INotifyCollectionChanged )
        ( ( System.Collections.Specialized.INotifyCollectionChanged )e.NewValue ).CollectionChanged += listBox.OnItemsChanged;
      listBox.OnItemsChanged( listBox, EventArgs.Empty );
    }

    private void OnItemsChanged( object sender, EventArgs e )
    {
      PanelBase panel = this.Panel;
      if( panel != null )
        panel.Refresh();
    }

    private static void FindPanel( DependencyObject element, ref PanelBase panel )
    {
      for( int i = 0, count = VisualTreeHelper.GetChildrenCount( element ); i < count && panel == null; i++ )
      {
        DependencyObject child = VisualTreeHelper.GetChild( element, i );
        panel = child as PanelBase;
        if( panel == null )
          FindPanel( child, ref panel );
      }
    }
  }

  /// <summary>Stand-in: the list box's items, read from its ItemsSource.</summary>
  internal class DataSourceEnumeratorWrapper
  {
    private readonly ListBox m_listBox;

    internal DataSourceEnumeratorWrapper( ListBox listBox )
    {
      m_listBox = listBox;
    }

    internal IList<object> Items
    {
      get
      {
        List<object> items = new List<object>();
        if( m_listBox.ItemsSource != null )
          foreach( object item in m_listBox.ItemsSource )
            items.Add( item );
        return items;
      }
    }

    internal long ItemCount
    {
      get { return this.Items.Count; }
    }
  }

  /// <summary>Durations (milliseconds) of the list box's transitions.</summary>
  public class AnimationSettings
  {
    public AnimationSettings()
    {
      this.AddingItemDuration = 300;
      this.RemovingItemDuration = 300;
      this.ScrollingDuration = 300;
      this.LoadingDuration = 300;
    }

    public int AddingItemDuration { get; set; }

    public int RemovingItemDuration { get; set; }

    public int ScrollingDuration { get; set; }

    public int LoadingDuration { get; set; }
  }

  /// <summary>
  /// A container of the list box: holds the layout the panel gave it (Absolute*) and the one it
  /// is shown with (current offset, size, opacity, rotation, scale), which the animations move
  /// from one to the other.
  /// </summary>
  public abstract class ListBoxContainer : ContentControl
  {
    private readonly List<IAnimation> m_animations = new List<IAnimation>();
    private int m_sizeUpdateDeferring;

    protected ListBoxContainer()
    {
      this.Rotation = new RotateTransform();
      this.Scale = new ScaleTransform();
      this.AbsoluteOpacity = 1;
      this.AbsoluteScaleFactor = 1;
      this.AbsoluteMaximumHeight = double.PositiveInfinity;
      this.AbsoluteMaximumWidth = double.PositiveInfinity;
    }

    internal ListBoxContainerConfigurationBase Configuration { get; set; }

    internal Point AbsoluteOffset { get; set; }

    internal double AbsoluteElementHeight { get; set; }

    internal double AbsoluteElementWidth { get; set; }

    internal double AbsoluteMaximumHeight { get; set; }

    internal double AbsoluteMaximumWidth { get; set; }

    internal double AbsoluteOpacity { get; set; }

    internal double AbsoluteRotationAngle { get; set; }

    internal double AbsoluteScaleFactor { get; set; }

    internal Point CurrentOffset { get; set; }

    internal double ActualElementHeight { get; set; }

    internal double ActualElementWidth { get; set; }

    internal RotateTransform Rotation { get; private set; }

    internal ScaleTransform Scale { get; private set; }

    internal IList<IAnimation> Animations
    {
      get { return m_animations; }
    }

    internal void AddAnimation( IAnimation animation )
    {
      m_animations.Add( animation );
    }

    /// <summary>Removes the animations of the type that the transition started.</summary>
    internal void RemoveAnimation( Type animationType, TransitionAnimation parentTransition )
    {
      m_animations.RemoveAll( animation => animation.GetType() == animationType && animation.ParentTransition == parentTransition );
    }

    internal void BeginSizeUpdateDeferring()
    {
      m_sizeUpdateDeferring++;
    }

    internal void EndSizeUpdateDeferring()
    {
      if( m_sizeUpdateDeferring > 0 )
        m_sizeUpdateDeferring--;
      if( m_sizeUpdateDeferring == 0 )
        this.UpdateSize();
    }

    internal void UpdateLayoutTransform()
    {
      TransformGroup group = new TransformGroup();
      group.Children.Add( this.Scale );
      group.Children.Add( this.Rotation );
      this.RenderTransform = group;
    }

    internal void UpdateSize()
    {
      if( m_sizeUpdateDeferring > 0 )
        return;
      this.Width = this.ActualElementWidth;
      this.Height = this.ActualElementHeight;
    }

    /// <summary>Places the container at its shown offset.</summary>
    internal new void Arrange( Rect finalRect )
    {
      base.Arrange( new Rect( new Point( finalRect.X + this.CurrentOffset.X, finalRect.Y + this.CurrentOffset.Y ), finalRect.Size ) );
    }
  }

  public class ListBoxItem : ListBoxContainer
  {
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Xceed.Wpf.ListBox.UIAutomation.ListBoxItemAutomationPeer( this );
    }
  }

  public class ListBoxGroupHeader : ListBoxContainer
  {
  }

  /// <summary>
  /// Configuration of one kind of container (items or group headers): the container type it
  /// creates and the size the containers are prepared with.
  /// </summary>
  public class ListBoxContainerConfigurationBase
  {
    private readonly Type m_containerType;
    private readonly Size m_cachedSize = new Size( 100, 24 );

    internal ListBoxContainerConfigurationBase( Type containerType )
    {
      m_containerType = containerType;
    }

    // 017's CachedSizeChangedManager, ItemContainerStyleChangedManager and ContentTemplateChangedManager listen to
    // these; the stand-in's configurations keep one size and hold no container style or content template of their
    // own, so they are not raised.
    internal event EventHandler<CachedSizeChangedEventArgs> CachedSizeChanged;

    internal event EventHandler ContainerStyleChanged;

    internal event EventHandler ContentTemplateChanged;

    internal Size CachedSize
    {
      get { return m_cachedSize; }
    }

    internal Size PrepareSize
    {
      get { return m_cachedSize; }
    }

    internal ListBoxContainer CreateContainer( object item )
    {
      ListBoxContainer container = ( ListBoxContainer )Activator.CreateInstance( m_containerType );
      container.Configuration = this;
      container.Content = item;
      container.AbsoluteElementWidth = container.ActualElementWidth = m_cachedSize.Width;
      container.AbsoluteElementHeight = container.ActualElementHeight = m_cachedSize.Height;
      return container;
    }
  }

  /// <summary>The configurations of a list box's containers; tells when they are invalidated.</summary>
  public class ContainerConfigurationsBase
  {
    internal event EventHandler<ConfigurationChangedEventArgs> ContainerConfigurationsInvalidated;

    internal void Invalidate( ConfigurationType configurationType )
    {
      if( this.ContainerConfigurationsInvalidated != null )
        this.ContainerConfigurationsInvalidated( this, new ConfigurationChangedEventArgs( configurationType ) );
    }
  }

  public class ConfigurationChangedEventArgs : EventArgs
  {
    public ConfigurationChangedEventArgs( ConfigurationType configurationType )
    {
      this.ConfigurationType = configurationType;
    }

    public ConfigurationType ConfigurationType { get; private set; }
  }

  /// <summary>A list box view: the positioning function and layout mode its panel uses.</summary>
  public abstract class View : DependencyObject
  {
    internal PositioningFunctionBase PositioningFunction { get; set; }

    internal ContainerLayoutMode PositioningContainerLayoutMode { get; set; }

    internal PanelBase OwnerPanel { get; set; }

    internal virtual double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
    {
      return configuration.PrepareSize.Height;
    }
  }

  /// <summary>The data context of a group header.</summary>
  public class GroupDataContext
  {
    public GroupDataContext( DataPath dataPath )
    {
      this.DataPath = dataPath;
    }

    public DataPath DataPath { get; private set; }
  }

  /// <summary>An item of a data path that stands for a group.</summary>
  public class GroupDataItem
  {
    public GroupDataItem( object name )
    {
      this.Name = name;
    }

    public object Name { get; private set; }

    public override bool Equals( object obj )
    {
      GroupDataItem other = obj as GroupDataItem;
      return other != null && object.Equals( other.Name, this.Name );
    }

    public override int GetHashCode()
    {
      return ( this.Name == null ) ? 0 : this.Name.GetHashCode();
    }
  }

  public class ListBoxException : Exception
  {
    public ListBoxException( string message )
      : base( message )
    {
    }
  }

  public class ListBoxInternalException : Exception
  {
    public ListBoxInternalException( string message )
      : base( message )
    {
    }
  }
}

namespace Xceed.Wpf.ListBox.PositioningFunction
{
  /// <summary>The path a PathPanel lays its items on: its functions and where the first item starts.</summary>
  public class PathConfiguration
  {
    private PositioningFunctionBase m_positioningFunction;
    private IScalingFunction m_scalingFunction;
    private IZIndexFunction m_zIndexFunction;

    public event EventHandler PositioningFunctionChanged;

    public event EventHandler ScalingFunctionChanged;

    public event EventHandler ZIndexFunctionChanged;

    public double StartOffset { get; set; }

    internal PositioningFunctionBase PositioningFunction
    {
      get { return m_positioningFunction; }
      set { m_positioningFunction = value; Raise( this.PositioningFunctionChanged ); }
    }

    internal IScalingFunction ScalingFunction
    {
      get { return m_scalingFunction; }
      set { m_scalingFunction = value; Raise( this.ScalingFunctionChanged ); }
    }

    internal IZIndexFunction ZIndexFunction
    {
      get { return m_zIndexFunction; }
      set { m_zIndexFunction = value; Raise( this.ZIndexFunctionChanged ); }
    }

    private void Raise( EventHandler handler )
    {
      if( handler != null )
        handler( this, EventArgs.Empty );
    }
  }
}

namespace Xceed.Wpf.Data
{
  /// <summary>The path of an item in the list box's (grouped) data: groups, then the item.</summary>
  public class DataPath
  {
    private readonly object[] m_items;

    public DataPath( object[] items )
    {
      m_items = items;
    }

    public int Depth
    {
      get { return m_items.Length; }
    }

    public object this[ int index ]
    {
      get { return m_items[ index ]; }
    }

    public object LastChild
    {
      get { return ( m_items.Length == 0 ) ? null : m_items[ m_items.Length - 1 ]; }
    }

    public override bool Equals( object obj )
    {
      DataPath other = obj as DataPath;
      if( other == null || other.Depth != this.Depth )
        return false;
      for( int i = 0; i < m_items.Length; i++ )
        if( !object.Equals( m_items[ i ], other.m_items[ i ] ) )
          return false;
      return true;
    }

    public override int GetHashCode()
    {
      int hash = 17;
      foreach( object item in m_items )
        hash = hash * 31 + ( ( item == null ) ? 0 : item.GetHashCode() );
      return hash;
    }
  }
}

namespace Xceed.Wpf.DragDrop
{
  /// <summary>The drag in progress: the dragged element and where it started.</summary>
  public class DragDropContext
  {
    public DragDropContext( UIElement draggedElement, Point startPosition )
    {
      this.DraggedElement = draggedElement;
      this.StartPosition = startPosition;
    }

    public UIElement DraggedElement { get; private set; }

    public Point StartPosition { get; private set; }
  }
}

// 017's panels import this namespace of the core (its helpers); nothing they call is left in it.
namespace Xceed.Wpf.ListBox.Extended.ListBoxHelper
{
}
