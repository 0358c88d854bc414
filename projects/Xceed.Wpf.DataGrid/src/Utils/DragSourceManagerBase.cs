using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Xceed.Utils.Wpf.DragDrop
{
  // Drives the drag of an element inside a container: DragStart, DragMove, Drop and DragCancel (from the
  // container's mouse events) call the overridable OnDragStart, OnDragMove, OnDrop and OnDragEnd with a position
  // getter; while dragging, the drop target under the mouse (an IDropTarget ancestor) is asked CanDropElement and,
  // on drop, Drop.
  public abstract class DragSourceManagerBase
  {
    protected DragSourceManagerBase( UIElement draggedElement, AdornerLayer adornerLayer, UIElement container, bool showDraggedElementGhost )
    {
      if( draggedElement == null )
        throw new ArgumentNullException( "draggedElement" );

      this.DraggedElement = draggedElement;
      this.AdornerLayer = adornerLayer;
      this.Container = container;
      this.ShowDraggedElementGhost = showDraggedElementGhost;
    }

    public UIElement DraggedElement { get; private set; }
    public AdornerLayer AdornerLayer { get; private set; }
    public UIElement Container { get; private set; }
    public bool ShowDraggedElementGhost { get; private set; }
    public bool IsDragging { get; private set; }

    // The drop target under the mouse during the last move, and whether it accepts the element.
    public IDropTarget CurrentDropTarget { get; private set; }
    public bool CanDrop { get; private set; }

    public void DragStart( MouseEventArgs e )
    {
      this.IsDragging = true;
      // IsDragging is set first, so overrides of OnDragStart already see it as true.
      this.OnDragStart( e.GetPosition );
    }

    public void DragMove( MouseEventArgs e, bool updateDropTarget )
    {
      if( !this.IsDragging )
        return;

      // When updateDropTarget is false, CurrentDropTarget and CanDrop keep the values from the
      // last update.
      if( updateDropTarget )
        this.UpdateDropTarget( e.GetPosition );

      this.OnDragMove( e.GetPosition );
    }

    public void Drop( MouseEventArgs e )
    {
      if( !this.IsDragging )
        return;

      // The target is hit-tested again at the release point, even if moves skipped their updates.
      this.UpdateDropTarget( e.GetPosition );
      this.OnDrop( e.GetPosition );
      // End comes after OnDrop because it clears CurrentDropTarget and CanDrop, which OnDrop
      // reads.
      this.End( e.GetPosition, true );
    }

    public void DragCancel( MouseEventArgs e )
    {
      // A cancel while not dragging does nothing. A cancel while dragging ends the drag without
      // calling Drop on any target.
      if( this.IsDragging )
        this.End( e.GetPosition, false );
    }

    protected virtual void OnDragStart( Func<IInputElement, Point> getPosition )
    {
    }

    protected virtual void OnDragMove( Func<IInputElement, Point> getPosition )
    {
    }

    protected virtual void OnDrop( Func<IInputElement, Point> getPosition )
    {
      var target = this.CurrentDropTarget;
      if( target != null && this.CanDrop )
        target.Drop( this.DraggedElement, this.GetRelativePoint( target, getPosition ) );
    }

    protected virtual void OnDragEnd( Func<IInputElement, Point> getPosition, bool drop )
    {
    }

    private void End( Func<IInputElement, Point> getPosition, bool drop )
    {
      this.IsDragging = false;
      // OnDragEnd runs before the target is cleared, so overrides can still read CurrentDropTarget
      // and CanDrop.
      this.OnDragEnd( getPosition, drop );
      this.CurrentDropTarget = null;
      this.CanDrop = false;
    }

    private void UpdateDropTarget( Func<IInputElement, Point> getPosition )
    {
      IDropTarget target = null;

      if( this.Container != null )
      {
        var hit = this.Container.InputHitTest( getPosition( this.Container ) ) as DependencyObject;
        // The walk goes up from the hit element and stops at the first IDropTarget. The dragged
        // element is skipped, so it is never its own target.
        for( var current = hit; current != null && target == null; current = System.Windows.Media.VisualTreeHelper.GetParent( current ) )
        {
          if( current != this.DraggedElement )
            target = current as IDropTarget;
        }
      }

      this.CurrentDropTarget = target;
      // Without a target, CanDrop is false and CanDropElement is not asked.
      this.CanDrop = ( target != null ) && target.CanDropElement( this.DraggedElement, this.GetRelativePoint( target, getPosition ) );
    }

    // The drop targets under a point, innermost first.
    public IEnumerable<IDropTarget> GetDropTargetsAtPoint( RelativePoint point )
    {
      // With no container there is nothing to hit-test, and no targets are returned.
      if( this.Container == null )
        yield break;

      var hit = this.Container.InputHitTest( point.GetPoint( this.Container ) ) as DependencyObject;
      for( var current = hit; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent( current ) )
      {
        var target = current as IDropTarget;
        if( target != null && current != this.DraggedElement )
          yield return target;
      }
    }

    private RelativePoint GetRelativePoint( IDropTarget target, Func<IInputElement, Point> getPosition )
    {
      var element = target as UIElement;
      // A target that is not a UIElement gets a null element and the point (0,0). GetPoint then
      // returns that point unchanged.
      return new RelativePoint( element, ( element != null ) ? getPosition( element ) : default( Point ) );
    }
  }

  public interface IDropTarget
  {
    bool CanDropElement( UIElement draggedElement, RelativePoint mousePosition );
    void Drop( UIElement draggedElement, RelativePoint mousePosition );
  }

  // A point in the coordinates of an element; GetPoint gives it relative to another.
  public struct RelativePoint
  {
    public RelativePoint( UIElement element, Point point )
    {
      this.Element = element;
      this.Point = point;
    }

    public UIElement Element { get; private set; }
    public Point Point { get; private set; }

    public Point GetPoint( UIElement relativeTo )
    {
      // With no element on either side, or the same element, the point is returned without
      // translation.
      if( relativeTo == null || this.Element == null || relativeTo == this.Element )
        return this.Point;

      return this.Element.TranslatePoint( this.Point, relativeTo );
    }
  }
}
