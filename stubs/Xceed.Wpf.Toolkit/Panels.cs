// Stand-in: the Toolkit core's animated panels and the stack definitions of StackedStackPanel.
// Plain: no animation; children are measured and arranged at once through the overrides.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Panels
{
  public abstract class AnimationPanel : Panel
  {
    /// <summary>The panel whose children are laid out: this one (a SwitchPanel's active layout in the full Toolkit).</summary>
    protected Panel ChildrensParent
    {
      get { return this; }
    }

    protected override Size MeasureOverride( Size availableSize )
    {
      return this.MeasureChildrenOverride( this.InternalChildren, availableSize );
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      return this.ArrangeChildrenOverride( this.InternalChildren, finalSize );
    }

    protected abstract Size MeasureChildrenOverride( UIElementCollection children, Size constraint );

    protected abstract Size ArrangeChildrenOverride( UIElementCollection children, Size finalSize );

    protected virtual void OnSwitchLayoutActivated()
    {
    }

    protected virtual void OnSwitchLayoutDeactivated()
    {
    }

    protected void ArrangeChild( UIElement child, Rect placementRect )
    {
      child.Arrange( placementRect );
    }

    /// <summary>The index of the child that is the visual or holds it, else -1.</summary>
    protected int FindChildFromVisual( Visual visual )
    {
      DependencyObject current = visual;
      while( current != null )
      {
        DependencyObject parent = VisualTreeHelper.GetParent( current );
        if( parent == this )
          return this.InternalChildren.IndexOf( current as UIElement );

        current = parent;
      }

      return -1;
    }
  }

  /// <summary>Hosts panels as layouts and lays its children out with the active one.</summary>
  public class SwitchPanel : Panel
  {
    public AnimationPanel ActiveLayout { get; set; }
  }

  /// <summary>The size of a stack: Auto (fits its content), a value, or the panel's default.</summary>
  public struct StackLength
  {
    private readonly double m_value;
    private readonly int m_kind; // 0 default, 1 auto, 2 value

    public StackLength( double value )
    {
      m_value = value;
      m_kind = 2;
    }

    private StackLength( int kind )
    {
      m_value = 0;
      m_kind = kind;
    }

    public static StackLength Auto
    {
      get { return new StackLength( 1 ); }
    }

    public bool IsAuto
    {
      get { return m_kind == 1; }
    }

    public bool IsDefault
    {
      get { return m_kind == 0; }
    }

    public double Value
    {
      get { return m_value; }
    }
  }

  /// <summary>One stack of a StackedStackPanel and its scroll state.</summary>
  public class StackDefinition : FrameworkContentElement
  {
    internal double _extent;
    internal double _viewport;

    public StackDefinition()
      : this( true )
    {
    }

    internal StackDefinition( bool isUserDefined )
    {
      this.IsUserDefinedStack = isUserDefined;
      this.MaxLength = double.PositiveInfinity;
    }

    public int Index { get; internal set; }

    public StackLength Length { get; set; }

    public double MinLength { get; set; }

    public double MaxLength { get; set; }

    public double ScrollOffset { get; private set; }

    internal double MeasureLength { get; set; }

    internal double Offset { get; set; }

    internal bool IsAutoSizedStack { get; set; }

    internal bool IsParentHorizontal { get; set; }

    internal bool IsUserDefinedStack { get; private set; }

    internal void OnBeforeLayout()
    {
    }

    internal void UpdateMinLength( double minLength )
    {
      this.MinLength = Math.Max( this.MinLength, minLength );
    }

    internal void SetHorizontalOffset( double offset )
    {
      this.ScrollOffset = Math.Max( 0, offset );
    }

    internal void SetVerticalOffset( double offset )
    {
      this.ScrollOffset = Math.Max( 0, offset );
    }

    /// <summary>Keeps the scroll offset within the extent less the viewport.</summary>
    internal void OnScrollChange()
    {
      this.ScrollOffset = Math.Max( 0, Math.Min( this.ScrollOffset, _extent - _viewport ) );
    }
  }

  public class StackDefinitionCollection : Collection<StackDefinition>
  {
    private readonly StackedStackPanel m_owner;

    public StackDefinitionCollection( StackedStackPanel owner )
    {
      m_owner = owner;
    }

    internal int InternalCount
    {
      get { return this.Count; }
    }

    internal StackDefinition[] InternalItems
    {
      get
      {
        StackDefinition[] items = new StackDefinition[ this.Count ];
        this.CopyTo( items, 0 );
        return items;
      }
    }

    internal void AddInternal( StackDefinition item )
    {
      base.InsertItem( this.Count, item );
      item.Index = this.Count - 1;
    }

    internal void RemoveAtInternal( int index )
    {
      base.RemoveItem( index );
    }

    internal void InternalTrimToSize()
    {
    }

    protected override void InsertItem( int index, StackDefinition item )
    {
      base.InsertItem( index, item );
      for( int i = 0; i < this.Count; i++ )
        this[ i ].Index = i;

      if( m_owner != null )
        m_owner.InvalidateMeasure();
    }
  }
}
