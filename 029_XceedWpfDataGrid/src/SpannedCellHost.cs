/*
 * Overlays spanned cells on the grid: each SpannedCell sits on one Canvas child, placed over the
 * visible fragments of the row cells it covers. A channel drives the cells through the
 * ISpannedCellHost members, which keep a proxy-to-cell map and the canvas children in step, while
 * ScheduleUpdate and every measure pass ask the channel to update cells. Proxies report layout
 * changes, which are batched in a set and handled by one dispatcher operation that recomputes each
 * cell's position, size and clip, optionally narrowed by a RequestSpannedCellClip handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Utils.Math;


namespace Xceed.Wpf.DataGrid
{
  internal sealed class SpannedCellHost : FrameworkElement, ISpannedCellHost
  {
    // The canvas is used to arrange the cells.
    private readonly Canvas m_canvas;
    /// <summary>
    /// Set through ISpannedCellHost.Channel; while it is null, UpdateCells does nothing.
    /// </summary>
    private ISpannedCellHostChannel m_channel;
    /// <summary>
    /// Pending asynchronous UpdateCells call, so at most one is queued at a time.
    /// </summary>
    private DispatcherOperation m_updateCellsOperation;
    private DispatcherOperation m_updateCellsLayoutOperation;
    /// <summary>
    /// Maps each proxy handed to the channel to its SpannedCell; a proxy missing here has been
    /// destroyed.
    /// </summary>
    private readonly Dictionary<SpannedCellProxy, SpannedCell> m_mapping = new Dictionary<SpannedCellProxy, SpannedCell>();
    private readonly HashSet<SpannedCellProxy> m_layoutInvalided = new HashSet<SpannedCellProxy>();

    internal SpannedCellHost()
    {
      m_canvas = new Canvas();
      this.AddLogicalChild(m_canvas);
      this.AddVisualChild(m_canvas);
      this.Loaded += this.OnLoaded;
      this.Unloaded += this.OnUnloaded;
    }

    protected override int VisualChildrenCount
    {
      get
      {
        return 1;
      }
    }

    protected override IEnumerator LogicalChildren
    {
      get
      {
        yield return m_canvas;
      }
    }

    internal event EventHandler<RequestSpannedCellClipEventArgs> RequestSpannedCellClip;

    /// <summary>
    /// Returns false when nobody handles the event, so ApplyExternalClipping leaves the area and
    /// clip unchanged.
    /// </summary>
    private bool OnRequestSpannedCellClip(RequestSpannedCellClipEventArgs e)
    {
      EventHandler<RequestSpannedCellClipEventArgs> handler = this.RequestSpannedCellClip;
      if (handler == null)
        return false;
      handler(this, e);
      return true;
    }

    protected override Visual GetVisualChild(int index)
    {
      if (index < 0 || index >= this.VisualChildrenCount)
        throw new ArgumentOutOfRangeException();
      return m_canvas;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      // Cells are brought up to date before measuring so the canvas measures the current set of
      // spanned cells; this also cancels any update still queued.
      this.UpdateCells();

      m_canvas.Measure(availableSize);

      return m_canvas.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      m_canvas.Arrange(new Rect(finalSize));
      return finalSize;
    }

    /// <summary>
    /// Every fragment whose cell, parent and row have a render size and whose row overlaps the
    /// canvas adds its full cell bounds to childrenArea and its part visible in the cell's parent
    /// to reduceClipArea. Both are gathered in the coordinates of the first such row, then moved
    /// into canvas coordinates as the final area and clip.
    /// </summary>
    private void UpdateCellPositionAndSize(SpannedCellProxy proxy)
    {
      Visual reference = null;
      Rect childrenArea = Rect.Empty;
      Rect reduceClipArea = Rect.Empty;

      int count = 0;
      foreach (SpannedCellFragment fragment in proxy.Fragments)
      {
        Cell cell = fragment.Cell;
        if (cell == null)
          continue;
        UIElement cellParent = VisualTreeHelper.GetParent(cell) as UIElement;
        if (cellParent == null)
          continue;
        Size cellParentRenderSize = cellParent.RenderSize;
        if (cellParentRenderSize.IsEmpty)
          continue;
        Row parentRow = cell.ParentRow;
        Size rowSize = parentRow.RenderSize;
        if (rowSize.IsEmpty)
          continue;
        Size renderSize = cell.RenderSize;
        if (renderSize.IsEmpty)
          continue;
        Rect transformBounds = parentRow.TransformToVisual(m_canvas).TransformBounds(new Rect(rowSize));
        // Only the rows that are visible in the canvas are taken into account.
        if (m_canvas.RenderSize.IsEmpty || !transformBounds.IntersectsWith(new Rect(m_canvas.RenderSize)))
          continue;

        if (reference == null)
          reference = parentRow;
        Rect rowInCell = parentRow.TransformToDescendant(cell).TransformBounds(new Rect(rowSize));
        // The cell's width is paired with the row's vertical extent, so the span covers the full
        // row height.
        Rect cellBounds = new Rect(0, rowInCell.Y, renderSize.Width, rowInCell.Height);
        Rect cellBoundsInReference = cell.TransformToVisual(reference).TransformBounds(cellBounds);
        childrenArea.Union(cellBoundsInReference);
        Rect cellBoundsInParent = cell.TransformToAncestor(cellParent).TransformBounds(cellBounds);
        // Clamps the cell to its parent's render area. For example, with a parent 100 wide, a cell
        // at X -20 and 50 wide becomes X 0 and 30 wide, one at X 80 and 50 wide is cut to 20 wide,
        // and a cell entirely outside gets zero size.
        if (cellBoundsInParent.Right <= 0 || cellBoundsInParent.Bottom <= 0 || (cellBoundsInParent.Left >= cellParentRenderSize.Width || cellBoundsInParent.Top >= cellParentRenderSize.Height))
        {
          cellBoundsInParent.Width = 0;
          cellBoundsInParent.Height = 0;
        }
        else
        {
          if (cellBoundsInParent.Left < 0)
          {
            cellBoundsInParent.Width += cellBoundsInParent.Left;
            cellBoundsInParent.X = 0;
          }
          if (cellBoundsInParent.Top < 0)
          {
            cellBoundsInParent.Height += cellBoundsInParent.Top;
            cellBoundsInParent.Y = 0;
          }
          if (cellBoundsInParent.Right > cellParentRenderSize.Width)
          {
            cellBoundsInParent.Width = cellParentRenderSize.Width - cellBoundsInParent.Left;
          }
          if (cellBoundsInParent.Bottom > cellParentRenderSize.Height)
          {
            cellBoundsInParent.Height = cellParentRenderSize.Height - cellBoundsInParent.Top;
          }
        }
        Rect visibleBoundsInReference = cellParent.TransformToVisual(reference).TransformBounds(cellBoundsInParent);
        reduceClipArea.Union(visibleBoundsInReference);
        count += 1;
      }

      SpannedCell target = proxy.Target;
      // A span is shown only when at least one fragment is visible; otherwise it is collapsed.
      if (reference != null && count > 0)
      {
        GeneralTransform visual = reference.TransformToVisual(m_canvas);
        Rect area = visual.TransformBounds(childrenArea);
        Rect clip = visual.TransformBounds(reduceClipArea);

        clip.Intersect(area);

        this.ApplyExternalClipping(target, m_canvas, ref area, ref clip);
        // The external handler may have emptied the rectangles, so the span is hidden whenever no
        // positive area or clip remains.
        if (area.IsEmpty || clip.IsEmpty || area.Width <= 0 || area.Height <= 0 || clip.Width <= 0 || clip.Height <= 0)
        {
          target.ClearValue(UIElement.ClipProperty);
          target.Visibility = Visibility.Collapsed;
          return;
        }
        else if (target.Visibility != Visibility.Visible)
        {
          // Clearing the local value, rather than setting Visible, lets a value from a style or
          // other source apply again.
          target.ClearValue(UIElement.VisibilityProperty);
        }

        if (!DoubleUtil.AreClose(clip.Left, area.Left) || !DoubleUtil.AreClose(clip.Top, area.Top) || !DoubleUtil.AreClose(clip.Width, area.Width) || !DoubleUtil.AreClose(clip.Height, area.Height))
        {
          // The clip geometry is in the cell's own coordinates, so it is shifted by the area's
          // origin. For example, an area at (10, 20) and a clip of (30, 20, 80, 30) give a
          // geometry of (20, 0, 80, 30).
          Rect geometryClip = clip;
          geometryClip.X -= area.X;
          geometryClip.Y -= area.Y;

          RectangleGeometry rectangle = target.Clip as RectangleGeometry;
          // As precaution, override this geometry only if it doesn't exist or it doesn't contain the same values.
          if (rectangle == null || rectangle.Bounds != geometryClip)
          {
            var newClip = new RectangleGeometry(geometryClip);
            if (newClip.CanFreeze)
              newClip.Freeze();

            target.Clip = newClip;
          }
        }
        else
        {
          target.ClearValue(UIElement.ClipProperty);
        }

        // Position and size are written, and the canvas re-arranged, only when a value differs,
        // which avoids extra layout passes.
        if (!DoubleUtil.AreClose(Canvas.GetLeft(target), area.Left) || !DoubleUtil.AreClose(Canvas.GetTop(target), area.Top) || !DoubleUtil.AreClose(target.Width, area.Width) || !DoubleUtil.AreClose(target.Height, area.Height))
        {
          Canvas.SetLeft(target, area.Left);
          Canvas.SetTop(target, area.Top);
          target.Width = area.Width;
          target.Height = area.Height;
          m_canvas.InvalidateArrange();
        }
      }
      else if (target.Visibility != Visibility.Collapsed)
      {
        target.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// The area becomes its intersection with the area the request reports for reference, and the
    /// handler's Clip, taken as relative to that intersection's top-left, is shifted into the same
    /// coordinates and intersected with the clip. An empty intersection or clip empties both
    /// rectangles, which hides the cell.
    /// </summary>
    private void ApplyExternalClipping(SpannedCell spannedCell, Visual reference, ref Rect area, ref Rect clip)
    {
      if (area.IsEmpty || clip.IsEmpty)
        return;

      RequestSpannedCellClipEventArgs request = new RequestSpannedCellClipEventArgs(spannedCell, reference, area);
      if (!this.OnRequestSpannedCellClip(request))
        return;

      Rect intersect = Rect.Intersect(area, request.GetArea(reference));
      Rect viewClip = request.Clip;

      if (intersect.IsEmpty || viewClip.IsEmpty)
      {
        area = Rect.Empty;
        clip = Rect.Empty;
        return;
      }

      area = intersect;
      viewClip.Location = new Point(intersect.X + viewClip.X, intersect.Y + viewClip.Y);
      clip.Intersect(viewClip);
    }

    private void UpdateCells()
    {
      // Taking and nulling the pending operation in one step cancels a queued update made
      // redundant by this call and lets the next ScheduleUpdate queue a new one.
      Interlocked.Exchange(ref m_updateCellsOperation, null)?.Abort();

      if (m_channel == null) return;

      m_channel.UpdateCells();
    }

    private void UpdateCellsLayout()
    {
      if (Interlocked.Exchange(ref m_updateCellsLayoutOperation, null) == null)
        return;

      if (m_layoutInvalided.Count > 0)
      {
        // The set is copied and cleared before the loop so proxies invalidated during the updates
        // start a new batch with its own dispatcher operation instead of altering the set being
        // read; destroyed proxies are skipped.
        List<SpannedCellProxy> proxies = m_layoutInvalided.ToList();
        m_layoutInvalided.Clear();
        foreach (SpannedCellProxy proxy in proxies)
        {
          if (m_mapping.ContainsKey(proxy))
            this.UpdateCellPositionAndSize(proxy);
        }
      }
    }

    private void ScheduleLayoutUpdate(SpannedCellProxy source)
    {
      // Null proxies, proxies no longer mapped and proxies already queued are ignored, so one
      // batch updates each proxy once.
      if (source == null || !m_mapping.ContainsKey(source) || !m_layoutInvalided.Add(source))
        return;

      if (m_updateCellsLayoutOperation == null)
        m_updateCellsLayoutOperation = this.Dispatcher.BeginInvoke(new Action(this.UpdateCellsLayout), DispatcherPriority.Send);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // A host that already has a channel does not register again.
      if (m_channel == null)
        DataGridControl.GetSpannedCellManager(this)?.RegisterHost(this);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      m_channel?.Close();
    }

    #region ISpannedCellHost Members

    ISpannedCellHostChannel ISpannedCellHost.Channel
    {
      get
      {
        return m_channel;
      }
      set
      {
        if (value == m_channel)
          return;

        // A channel can be replaced only after first setting null; swapping one non-null channel
        // for another throws.
        if ((m_channel != null) && (value != null))
          throw new InvalidOperationException();

        m_channel = value;
      }
    }

    ISpannedCell ISpannedCellHost.CreateCell()
    {
      SpannedCell target = new SpannedCell();
      SpannedCellProxy proxy = new SpannedCellProxy(target, this);
      // Keep track of the created SpannedCell.
      m_mapping.Add(proxy, target);
      // Apply the view's default style key.
      var dataGridContext = DataGridControl.GetDataGridContext(this);
      // With no grid context or view, the cell keeps its default style key.
      var view = dataGridContext?.DataGridControl?.View;
      if (view != null)
        target.PrepareDefaultStyleKey(view);

      return proxy;
    }

    void ISpannedCellHost.DestroyCell(ISpannedCell cell)
    {
      SpannedCellProxy proxy = ( SpannedCellProxy )cell;
      // Only the map entry is dropped; RemoveCell reads the map, so calling it after DestroyCell
      // throws KeyNotFoundException, and a cell must leave the canvas first.
      m_mapping.Remove(proxy);
    }

    void ISpannedCellHost.AddCell(ISpannedCell cell)
    {
      SpannedCellProxy proxy = ( SpannedCellProxy )cell;
      // Throws for a cell not created by this host's CreateCell or already destroyed.
      SpannedCell target = m_mapping[proxy];
      m_canvas.Children.Add(target);
    }

    void ISpannedCellHost.RemoveCell(ISpannedCell cell)
    {
      SpannedCellProxy proxy = ( SpannedCellProxy )cell;
      SpannedCell target = m_mapping[proxy];
      m_canvas.Children.Remove(target);
    }

    void ISpannedCellHost.ScheduleUpdate()
    {
      // Only one update is queued at a time; Send priority runs it ahead of other pending
      // dispatcher work.
      if (m_updateCellsOperation != null)
        return;

      m_updateCellsOperation = this.Dispatcher.BeginInvoke(new Action(this.UpdateCells), DispatcherPriority.Send);
    }
    #endregion

    /// <summary>
    /// Handle given to the channel in place of the SpannedCell: it forwards content, configuration
    /// and fragments to the target, exposes the target as Container, and routes InvalidateLayout to
    /// the host's batched layout pass.
    /// </summary>
    private sealed class SpannedCellProxy : ISpannedCell
    {
      private readonly SpannedCellHost m_host;

      internal SpannedCellProxy(SpannedCell target, SpannedCellHost host)
      {
        this.Target = target;
        m_host = host;
      }

      internal SpannedCell Target
      {
        get;
      }

      internal ICollection<SpannedCellFragment> Fragments
      {
        get
        {
          return this.Target.Fragments;
        }
      }

      #region ISpannedCell Members

      object ISpannedCell.Content
      {
        get
        {
          return this.Target.Content;
        }
        set
        {
          this.Target.Content = value;
        }
      }

      UIElement ISpannedCell.Container
      {
        get
        {
          return this.Target;
        }
      }

      ICollection<SpannedCellFragment> ISpannedCell.Fragments
      {
        get
        {
          return this.Fragments;
        }
      }

      ISpannedCellConfiguration ISpannedCell.Configuration
      {
        get
        {
          return this.Target.Configuration;
        }
        set
        {
          this.Target.Configuration = value;
        }
      }

      void ISpannedCell.InvalidateLayout()
      {
        m_host.ScheduleLayoutUpdate(this);
      }

      #endregion
    }
  }
}
