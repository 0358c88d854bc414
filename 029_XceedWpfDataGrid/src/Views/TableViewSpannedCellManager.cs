/*
 * Tracks the cell fragments that a table view reports, gives each a (realized row, visible column)
 * position, and groups adjacent compatible fragments into merged spanned cells that one registered
 * host draws. Fragments and the host talk to the manager through channels. A change marks fragment
 * or cell records dirty and asks the host to schedule an update, and the host later calls back
 * into UpdateCells. An update moves dirty fragments in a 2-D spatial index, breaks the cells they
 * belonged to, re-merges them through row-first or column-first strategies, then creates, reuses,
 * reconfigures or destroys the host's visual cells. The fragment dictionary, cell list, dirty sets
 * and spatial index are shared by every step, and Dispose detaches the event handlers and tears
 * all of them down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid.Views
{
  /// <summary>
  /// Also acts as the host's channel, so the host drives the deferred update through UpdateCells
  /// and detaches itself through Close.
  /// </summary>
  internal class TableViewSpannedCellManager : SpannedCellManager, ISpannedCellHostChannel
  {
    /// <summary>
    /// One record per registered fragment; Dictionary.Add throws ArgumentException if the same
    /// fragment is registered twice while still present.
    /// </summary>
    private readonly Dictionary<ISpannedCellFragment, FragmentInfo> m_fragments =
        new Dictionary<ISpannedCellFragment, FragmentInfo>();
    /// <summary>
    /// Merged cells; a cell that falls below two fragments is marked dirty and is removed by the
    /// next UpdateDirtyCells.
    /// </summary>
    private readonly List<CellInfo> m_cells = new List<CellInfo>();
    /// <summary>
    /// Fragments whose position or merge state must be recomputed at the next update.
    /// </summary>
    private readonly HashSet<FragmentInfo> m_dirtyFragments = new HashSet<FragmentInfo>();
    /// <summary>
    /// Cells whose host visual must be created, reused, reconfigured or destroyed at the next
    /// update.
    /// </summary>
    private readonly HashSet<CellInfo> m_dirtyCells = new HashSet<CellInfo>();
    /// <summary>
    /// Spatial index of located fragments, keyed by their Coord; neighbor lookups query it one cell
    /// at a time.
    /// </summary>
    private readonly RSTree2D<FragmentInfo> m_area = new RSTree2D<FragmentInfo>();

    private TableView m_view;
    private CustomItemContainerGenerator m_itemContainerGenerator;
    private ISpannedCellHost m_host;
    /// <summary>
    /// Makes repeated invalidations call host.ScheduleUpdate once; it is cleared when the host runs
    /// the update or is unregistered.
    /// </summary>
    private bool m_updateScheduled;

    /// <summary>
    /// Subscribes to view and generator events; Dispose removes both handlers.
    /// </summary>
    internal TableViewSpannedCellManager(TableView view, CustomItemContainerGenerator itemContainerGenerator)
    {
      if (view == null)
        throw new ArgumentNullException(nameof(view));

      if (itemContainerGenerator == null)
        throw new ArgumentNullException(nameof(itemContainerGenerator));

      m_view = view;
      m_itemContainerGenerator = itemContainerGenerator;

      m_view.PropertyChanged += this.OnViewPropertyChanged;
      m_itemContainerGenerator.ItemsChanged += this.OnItemContainerGeneratorItemsChanged;
    }

    protected TableView View
    {
      get
      {
        return m_view;
      }
    }

    /// <summary>
    /// When false, fragments from different DataGridContext instances never merge; subclasses may
    /// override it.
    /// </summary>
    protected virtual bool CanMergeMultipleContexts
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Also false after Dispose, because m_view is then null.
    /// </summary>
    private bool IsCellSpanningEnabled
    {
      get
      {
        var view = m_view;
        return (view != null) && (view.AllowCellSpanning);
      }
    }

    /// <summary>
    /// Dispose clears m_view atomically, so a null view is the disposal marker that every entry
    /// point checks.
    /// </summary>
    private bool IsDisposed
    {
      get
      {
        return (m_view == null);
      }
    }

    /// <summary>
    /// The selector comes from the first fragment's context, with a default selector when that
    /// context has none; it is null when there are no fragments or the first has no context, and
    /// then CanMerge refuses and ConfigureCell leaves the content null.
    /// </summary>
    protected virtual SpannedCellSelector GetSpannedCellSelector(IEnumerable<SpannedCellFragment> fragments)
    {
      if (fragments != null)
      {
        var context = fragments.FirstOrDefault()?.DataGridContext;
        if (context != null)
          return context.SpannedCellSelector ?? new DefaultSpannedCellSelector(isXpfCompatibilityModeActivated: false);
      }

      return null;
    }

    /// <summary>
    /// Resolved like the selector above; the default configuration selector is built for the cell's
    /// container.
    /// </summary>
    protected virtual SpannedCellConfigurationSelector GetSpannedCellConfigurationSelector(
      DependencyObject container,
      IEnumerable<SpannedCellFragment> fragments)
    {
      if (fragments != null)
      {
        var context = fragments.FirstOrDefault()?.DataGridContext;
        if (context != null)
          return context.SpannedCellConfigurationSelector ?? new DefaultSpannedCellConfigurationSelector(container);
      }

      return null;
    }

    /// <summary>
    /// Falls back to RowFirst when the fragment or its context is missing.
    /// </summary>
    protected virtual SpannedCellConflictResolutionMode GetSpannedCellConflictResolutionMode(SpannedCellFragment fragment)
    {
      var context = fragment?.DataGridContext;
      if (context != null)
        return context.SpannedCellConflictResolutionMode;

      return SpannedCellConflictResolutionMode.RowFirst;
    }

    /// <summary>
    /// A null or empty property name means every property may have changed, so it is handled like
    /// an AllowCellSpanning toggle, which must either rebuild every cell or clear them all.
    /// </summary>
    protected virtual void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var propertyName = e.PropertyName;
      if ((string.IsNullOrEmpty(propertyName))
        || (propertyName == TableView.AllowCellSpanningProperty.Name))
      {
        this.MarkAllFragmentsDirty();
        this.MarkAllCellsDirty();
        this.ScheduleUpdate();
      }
    }

    /// <summary>
    /// Re-merges every fragment; the cells they sit in get reconfigured too, because relocating a
    /// dirty fragment marks its cell dirty.
    /// </summary>
    internal override void InvalidateSpannedCells()
    {
      if (this.IsDisposed)
        return;

      this.MarkAllFragmentsDirty();
      this.ScheduleUpdate();
    }

    /// <summary>
    /// Reconfigures the existing merged cells without recomputing which fragments belong together.
    /// </summary>
    internal override void InvalidateSpannedCellConfigurations()
    {
      if (this.IsDisposed)
        return;
      
      this.MarkAllCellsDirty();
      this.ScheduleUpdate();
    }

    /// <summary>
    /// Wraps the fragment in a record and channel and queues it for merging; no update is requested
    /// for the first fragment alone, since one fragment has nothing to merge with, but it stays
    /// dirty for a later update.
    /// </summary>
    internal override void RegisterFragment(ISpannedCellFragment fragment)
    {
      if (fragment == null)
        throw new ArgumentNullException(nameof(fragment));

      if (this.IsDisposed)
        return;

      var channel = new FragmentChannel(this, fragment);
      var info = new FragmentInfo(fragment, channel);

      m_fragments.Add(fragment, info);
      this.MarkDirty(info);

      // The channel is handed out after the record is stored, so callbacks arriving through it
      // already find the record.
      fragment.Channel = channel;

      if ((this.IsCellSpanningEnabled)
        && (m_fragments.Count > 1))
      {
        this.ScheduleUpdate();
      }
    }

    /// <summary>
    /// Accepts one host at a time; a second registration throws InvalidOperationException until the
    /// first host is unregistered.
    /// </summary>
    internal override void RegisterHost(ISpannedCellHost host)
    {
      if (host == null)
        throw new ArgumentNullException(nameof(host));

      if (this.IsDisposed)
        return;

      if (m_host != null)
        throw new InvalidOperationException();

      m_host = host;
      m_host.Channel = this;

      // Fragments registered before the host could not schedule anything (ScheduleUpdate needs a
      // host), so everything is rebuilt now.
      if ((this.IsCellSpanningEnabled)
        && (m_fragments.Count > 1))
      {
        this.MarkAllFragmentsDirty();
        this.MarkAllCellsDirty();

        this.ScheduleUpdate();
      }
    }

    /// <summary>
    /// Interlocked.Exchange lets the first call proceed; later calls see a null view and return.
    /// </summary>
    internal override void Dispose()
    {
      var view = Interlocked.Exchange(ref m_view, null);
      if (view == null)
        return;

      view.PropertyChanged -= this.OnViewPropertyChanged;
      m_itemContainerGenerator.ItemsChanged -= this.OnItemContainerGeneratorItemsChanged;

      m_itemContainerGenerator = null;

      // The host is unregistered first, so its visuals are removed and destroyed while m_cells
      // still lists them.
      this.UnregisterHost();

      // Channels are disposed without notifying the manager, so fragments don't call back into
      // UnregisterFragment while m_fragments is enumerated.
      foreach (var fragment in m_fragments.Keys)
      {
        this.DisposeChannel(fragment);
      }

      this.Clear();

      m_fragments.Clear();
    }

    /// <summary>
    /// Gives a 1x1 region with x set to the column and y set to the row, or Empty when the fragment
    /// has no position or a negative coordinate.
    /// </summary>
    private static Region GetRegion(FragmentInfo fragmentInfo)
    {
      var location = fragmentInfo?.Location;
      if (!location.HasValue)
        return Region.Empty;

      var row = location.Value.Row;
      var column = location.Value.Column;

      if ((row < 0) || (column < 0))
        return Region.Empty;

      return new Region(column, row);
    }

    private static Region GetRegion(CellInfo cellInfo)
    {
      return TableViewSpannedCellManager.GetRegion(cellInfo?.Fragments);
    }

    /// <summary>
    /// Bounding box of all located fragments; for example, fragments at (row 2, column 3) and (row
    /// 4, column 3) give Left 3, Top 2, Width 1, Height 3, since the second Union grows the height
    /// by 4 - 2.
    /// </summary>
    private static Region GetRegion(IEnumerable<FragmentInfo> fragmentInfos)
    {
      var output = Region.Empty;

      if (fragmentInfos != null)
      {
        foreach (var fragmentInfo in fragmentInfos)
        {
          if (!fragmentInfo.Location.HasValue)
            continue;

          var location = fragmentInfo.Location.Value;
          int row = location.Row;
          int column = location.Column;

          if ((row < 0) || (column < 0))
            continue;

          output.Union(column, row);
        }
      }

      return output;
    }

    /// <summary>
    /// Removes every merged cell and its visual, and resets each fragment's position and cell; the
    /// fragments themselves stay registered. The list is copied because UnregisterCell removes
    /// entries from m_cells.
    /// </summary>
    private void Clear()
    {
      foreach (var cellInfo in m_cells.ToList())
      {
        this.UnregisterCell(cellInfo, m_host);
      }

      foreach (var fragmentInfo in m_fragments.Values)
      {
        fragmentInfo.Location = null;
        fragmentInfo.CellInfo = null;
      }

      m_area.Clear();
      m_cells.Clear();
      m_dirtyFragments.Clear();
      m_dirtyCells.Clear();
    }

    /// <summary>
    /// Checks, in order, the contexts, the directions, that both fragments are located,
    /// direction-specific alignment, the fixed or scrolling side of their columns, and finally the
    /// selector's verdict. With checkDistance the two fragments must also be direct neighbors;
    /// without it, only alignment is tested, which is how a fragment is compared with every member
    /// of a cell.
    /// </summary>
    private bool CanMerge(FragmentInfo x, FragmentInfo y, bool checkDistance)
    {
      var xFragment = x.Fragment;
      var yFragment = y.Fragment;

      var xContext = xFragment.DataGridContext;
      var yContext = yFragment.DataGridContext;

      if (xContext != yContext)
      {
        if (!this.CanMergeMultipleContexts)
          return false;
      }

      var xDirection = x.Direction;
      var yDirection = y.Direction;
      
      // A non-spanning fragment never merges.
      if ((xDirection == CellSpanningDirection.None)
        || (yDirection == CellSpanningDirection.None))
      {
        return false;
      }

      var xRegion = TableViewSpannedCellManager.GetRegion(x);
      var yRegion = TableViewSpannedCellManager.GetRegion(y);

      if (xRegion.IsEmpty || yRegion.IsEmpty)
        return false;

      // A Row fragment merges vertically and so needs the same column (Left); a Column fragment
      // needs the same row (Top); a Row fragment paired with a Column fragment is refused.
      switch (xDirection)
      {
        case CellSpanningDirection.Row:
          {
            switch (yDirection)
            {
              case CellSpanningDirection.Row:
              case CellSpanningDirection.Both:
                {
                  if (xRegion.Left != yRegion.Left)
                    return false;

                  if ((checkDistance) && (Math.Abs(yRegion.Top - xRegion.Top) != 1))
                  {
                    return false;
                  }
                }
                break;

              default:
                return false;
            }
          }
          break;

        case CellSpanningDirection.Column:
          {
            switch (yDirection)
            {
              case CellSpanningDirection.Column:
              case CellSpanningDirection.Both:
                {
                  if (xRegion.Top != yRegion.Top)
                    return false;

                  if ((checkDistance) && (Math.Abs(yRegion.Left - xRegion.Left) != 1))
                  {
                    return false;
                  }
                }
                break;

              default:
                return false;
            }
          }
          break;

        case CellSpanningDirection.Both:
          {
            // The Manhattan distance must be 1: (row 2, column 3) and (row 3, column 3) give 1 + 0
            // = 1 and pass, while the diagonal (row 3, column 4) gives 2 and is refused.
            if ((checkDistance) && (Math.Abs(yRegion.Top - xRegion.Top) + Math.Abs(yRegion.Left - xRegion.Left) != 1))
              return false;

            switch (yDirection)
            {
              case CellSpanningDirection.Row:
                {
                  if (xRegion.Left != yRegion.Left)
                    return false;
                }
                break;

              case CellSpanningDirection.Column:
                {
                  if (xRegion.Top != yRegion.Top)
                    return false;
                }
                break;

              case CellSpanningDirection.Both:
                {
                  if ((checkDistance) && (xRegion.Left != yRegion.Left) && (xRegion.Top != yRegion.Top))
                    return false;
                }
                break;

              default:
                throw new NotSupportedException();
            }
          }
          break;

        default:
          throw new NotSupportedException();
      }

      {
        // Refused when x's column is in the fixed set exactly when y's column is in the scrolling
        // set, so if each column belongs to one of these sets, a fixed column and a scrolling
        // column never merge; the test is skipped when either context has no table-view
        // virtualization manager.
        var xViewport = xContext.ColumnVirtualizationManager as TableViewColumnVirtualizationManagerBase;
        if (xViewport != null)
        {
          var yViewport = yContext.ColumnVirtualizationManager as TableViewColumnVirtualizationManagerBase;
          if ((yViewport != null)
            && (xViewport.FixedFieldNames.Contains(xFragment.Column) == yViewport.ScrollingFieldNames.Contains(yFragment.Column)))
          {
            return false;
          }
        }
      }

      {
        // The selector has the last word, and a missing selector refuses the merge.
        var selector = this.GetSpannedCellSelector(new SpannedCellFragment[] { xFragment, yFragment });
        return (selector != null) && (selector.CanMerge(xFragment, yFragment));
      }
    }

    private bool CanMerge(FragmentInfo x, FragmentInfo y)
    {
      return this.CanMerge(x, y, true);
    }

    /// <summary>
    /// A fragment can join a cell when together they fill a rectangle exactly and it aligns with
    /// the cell's direction. That direction is the fragment's own, unless it is Both, in which case
    /// it comes from the cell's first non-Both member. It must then be compatible with every
    /// member, ignoring distance.
    /// </summary>
    private bool CanMerge(FragmentInfo fragmentInfo, CellInfo cellInfo)
    {
      var fragmentRegion = TableViewSpannedCellManager.GetRegion(fragmentInfo);
      var cellRegion = TableViewSpannedCellManager.GetRegion(cellInfo);

      if (!this.CanMerge(fragmentRegion, cellRegion))
        return false;

      var fragmentDirection = fragmentInfo.Direction;
      var cellDirection =
          fragmentDirection != CellSpanningDirection.Both
            ? fragmentDirection
            : (cellInfo.Fragments.FirstOrDefault(itemInfo => itemInfo.Direction != CellSpanningDirection.Both)?.Direction ?? CellSpanningDirection.Both);

      switch (cellDirection)
      {
        case CellSpanningDirection.Row:
          {
            // A row-spanning cell must be a single column that the fragment shares.
            if ((fragmentRegion.Left != cellRegion.Left)
              || (cellRegion.Width != 1))
            {
              return false;
            }
          }
          break;

        case CellSpanningDirection.Column:
          {
            if ((fragmentRegion.Top != cellRegion.Top)
              || (cellRegion.Height != 1))
            {
              return false;
            }
          }
          break;
      }

      return
          cellInfo.Fragments.All(
            itemInfo => this.CanMerge(
              fragmentInfo,
              itemInfo,
              checkDistance: false));
    }

    /// <summary>
    /// Two cells merge when they fill a rectangle and their directions agree, where Both adopts the
    /// other cell's direction; a Row cell and a Column cell are refused. Then every fragment pair
    /// across the two cells must be compatible, ignoring distance.
    /// </summary>
    private bool CanMerge(CellInfo x, CellInfo y)
    {
      var xRegion = TableViewSpannedCellManager.GetRegion(x);
      var yRegion = TableViewSpannedCellManager.GetRegion(y);

      if (!this.CanMerge(xRegion, yRegion))
        return false;

      // A cell takes the direction of its first non-Both fragment, or Both when all of its
      // fragments are Both.
      var xDirection =
          x.Fragments
            .Select(fragmentInfo => new { FragmentInfo = fragmentInfo, Direction = fragmentInfo.Direction })
            .Where(a => a.Direction != CellSpanningDirection.Both)
            .Select(a => (CellSpanningDirection?)a.Direction)
            .FirstOrDefault() ?? CellSpanningDirection.Both;

      var yDirection =
          y.Fragments
            .Select(fragmentInfo => new { FragmentInfo = fragmentInfo, Direction = fragmentInfo.Direction })
            .Where(a => a.Direction != CellSpanningDirection.Both)
            .Select(a => (CellSpanningDirection?)a.Direction)
            .FirstOrDefault() ?? CellSpanningDirection.Both;

      CellSpanningDirection direction;
      if (xDirection == yDirection)
      {
        direction = xDirection;
      }
      else if (xDirection == CellSpanningDirection.Both)
      {
        direction = yDirection;
      }
      else if (yDirection == CellSpanningDirection.Both)
      {
        direction = xDirection;
      }
      else
      {
        return false;
      }

      switch (direction)
      {
        case CellSpanningDirection.Row:
          {
            if ((xRegion.Left != yRegion.Left)
              || (xRegion.Width != 1)
              || (yRegion.Width != 1))
            {
              return false;
            }
          }
          break;

        case CellSpanningDirection.Column:
          {
            if ((xRegion.Top != yRegion.Top)
              || (xRegion.Height != 1)
              || (yRegion.Height != 1))
            {
              return false;
            }
          }
          break;
      }
      
      foreach (var fragmentInfo in x.Fragments)
      {
        if (!y.Fragments.All(itemInfo =>
            this.CanMerge(
              fragmentInfo,
              itemInfo,
              checkDistance: false)))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// True when the two regions don't overlap and together fill their bounding box. For example,
    /// column 3 rows 2-3 (area 2) plus column 3 row 4 (area 1) gives a 1x3 bounding box of area 3 =
    /// 2 + 1, so it passes; column 4 row 4 instead gives 2x3 = 6 and is refused.
    /// </summary>
    private bool CanMerge(Region x, Region y)
    {
      if (x.IsEmpty || y.IsEmpty)
        return false;

      var xy = x;
      xy.Union(y);

      var xArea = x.Width * x.Height;
      var yArea = y.Width * y.Height;
      var xyArea = xy.Width * xy.Height;

      return ((xArea + yArea) == xyArea);
    }
    
    /// <summary>
    /// Reached through the fragment's channel Close. It drops the fragment from the index and its
    /// record, and breaks its cell so the remaining members re-merge; an update is requested only
    /// when a cell was broken.
    /// </summary>
    private void UnregisterFragment(ISpannedCellFragment fragment)
    {
      if (fragment == null)
        throw new ArgumentNullException(nameof(fragment));

      if (this.IsDisposed)
        return;

      if (!m_fragments.TryGetValue(fragment, out var info))
      {
        info = null;
      }

      this.DisposeChannel(fragment);

      if (info.Location.HasValue)
      {
        m_area.Remove(info.Location.Value, info);
      }

      bool isCellBroken = false;
      if (info != null)
      {
        var cellInfo = info.CellInfo;
        if (cellInfo != null)
        {
          this.BreakCell(cellInfo);
          isCellBroken = true;
        }

        info.CellInfo = null;
        m_dirtyFragments.Remove(info);
      }

      m_fragments.Remove(fragment);

      if (isCellBroken)
      {
        this.ScheduleUpdate();
      }
    }

    /// <summary>
    /// The host reference is taken atomically, so only one caller tears it down. Its visuals are
    /// removed through that captured host, and the schedule flag is reset so a later host can be
    /// asked to update.
    /// </summary>
    private void UnregisterHost()
    {
      var host = Interlocked.Exchange(ref m_host, null);
      if (host == null)
        return;

      host.Channel = null;

      // Walks backward because UnregisterCell removes the entry from m_cells.
      for (var i = m_cells.Count - 1; i >= 0; i--)
      {
        this.UnregisterCell(m_cells[i], host);
      }

      m_updateScheduled = false;
    }

    /// <summary>
    /// Detaches the cell's fragments without marking them dirty, destroys its visual and forgets
    /// the cell entirely.
    /// </summary>
    private void UnregisterCell(CellInfo cellInfo, ISpannedCellHost host)
    {
      var fragments = cellInfo.Fragments;
      for (var i = 0; i < fragments.Count; i++)
      {
        var fragmentInfo = fragments[i];
        fragmentInfo.CellInfo = null;
      }

      fragments.Clear();

      this.DisposeCell(cellInfo.Cell, host);
      cellInfo.Cell = null;

      m_dirtyCells.Remove(cellInfo);
      m_cells.Remove(cellInfo);
    }

    /// <summary>
    /// Without a host no visual work is done; the visual's fragment list is emptied before it is
    /// removed from and destroyed by the host.
    /// </summary>
    private void DisposeCell(ISpannedCell cell, ISpannedCellHost host)
    {
      if ((cell == null) || (host == null))
        return;

      cell.Fragments.Clear();
      host.RemoveCell(cell);
      host.DestroyCell(cell);
    }

    private void DisposeChannel(ISpannedCellFragment fragment)
    {
      // The cast expects channels created by RegisterFragment.
      var channel = (FragmentChannel)fragment?.Channel;
      if (channel == null)
        return;

      fragment.Channel = null;
      channel.Dispose();
    }

    /// <summary>
    /// Empties the cell and marks it dirty, so UpdateDirtyCells drops it once it has fewer than two
    /// fragments. Each spanning member is marked dirty to be re-merged, while non-spanning members
    /// are left out because they can never merge.
    /// </summary>
    private void BreakCell(CellInfo cellInfo)
    {
      var fragments = cellInfo.Fragments;
      for (var i = fragments.Count - 1; i >= 0; i--)
      {
        var fragmentInfo = fragments[i];
        fragmentInfo.CellInfo = null;
        fragments.RemoveAt(i);

        this.MarkDirty(cellInfo);
        if (fragmentInfo.Direction != CellSpanningDirection.None)
          this.MarkDirty(fragmentInfo);
      }
    }

    /// <summary>
    /// Marks each dirty fragment's current cell dirty, then moves its index entry only when the
    /// computed position differs from the stored one.
    /// </summary>
    private void UpdateDirtyFragmentsLocation()
    {
      if (m_dirtyFragments.Count <= 0)
        return;

      foreach (var fragmentInfo in m_dirtyFragments)
      {
        this.MarkDirty(fragmentInfo.CellInfo);

        var oldLocation = fragmentInfo.Location;
        var newLocation = this.CalculateFragmentLocation(fragmentInfo);

        if (oldLocation != newLocation)
        {
          fragmentInfo.Location = newLocation;

          if (oldLocation.HasValue)
          {
            m_area.Remove(oldLocation.Value, fragmentInfo);
          }

          if (newLocation.HasValue)
          {
            m_area.Add(newLocation.Value, fragmentInfo);
          }
        }
      }
    }

    /// <summary>
    /// The cells are listed first because BreakCell adds fragments to m_dirtyFragments, which would
    /// otherwise be modified while it is being enumerated; Distinct breaks a shared cell once.
    /// </summary>
    private void BreakCellsWithDirtyFragments()
    {
      if (m_dirtyFragments.Count <= 0)
        return;

      foreach (var cellInfo in
          m_dirtyFragments
            .Where(f => f.CellInfo != null)
            .Select(f => f.CellInfo)
            .Distinct()
            .ToList())
      {
        this.BreakCell(cellInfo);
      }
    }

    /// <summary>
    /// Sorts the fragments into at most one strategy per conflict mode, each lazily created in an
    /// array indexed by the mode's enum value, then runs each strategy that received fragments in
    /// ascending mode value.
    /// </summary>
    private void MergeFragments(IEnumerable<FragmentInfo> fragmentInfos)
    {
      if (fragmentInfos == null)
        return;

      var mergeStrategies = new MergeStrategy[Enum.GetValues(typeof(SpannedCellConflictResolutionMode)).Length];

      foreach (var fragmentInfo in fragmentInfos)
      {
        var mode = this.GetSpannedCellConflictResolutionMode(fragmentInfo.Fragment);

        MergeStrategy strategy = null;
        switch (mode)
        {
          case SpannedCellConflictResolutionMode.RowFirst:
            {
              strategy = mergeStrategies[(int)SpannedCellConflictResolutionMode.RowFirst];
              if (strategy == null)
              {
                strategy = new RowFirstStrategy(this);
                mergeStrategies[(int)SpannedCellConflictResolutionMode.RowFirst] = strategy;
              }
            }
            break;

          case SpannedCellConflictResolutionMode.ColumnFirst:
            {
              strategy = mergeStrategies[(int)SpannedCellConflictResolutionMode.ColumnFirst];
              if (strategy == null)
              {
                strategy = new ColumnFirstStrategy(this);
                mergeStrategies[(int)SpannedCellConflictResolutionMode.ColumnFirst] = strategy;
              }
            }
            break;

          default:
            throw new NotSupportedException();
        }

        strategy.AddFragment(fragmentInfo);
      }

      for (var i = 0; i < mergeStrategies.Length; i++)
      {
        var strategy = mergeStrategies[i];
        if (strategy != null)
        {
          strategy.Merge();
        }
      }
    }

    #region Merge Helper Methods

    /// <summary>
    /// A fresh cell starts with the two fragments and is marked dirty so UpdateDirtyCells gives it
    /// a visual.
    /// </summary>
    private void MergeFragments(FragmentInfo x, FragmentInfo y)
    {
      var cellInfo = new CellInfo();
      cellInfo.Fragments.Add(x);
      cellInfo.Fragments.Add(y);

      x.CellInfo = cellInfo;
      y.CellInfo = cellInfo;

      m_cells.Add(cellInfo);
      this.MarkDirty(cellInfo);
    }

    private void MergeFragments(FragmentInfo fragmentInfo, CellInfo cellInfo)
    {
      fragmentInfo.CellInfo = cellInfo;
      cellInfo.Fragments.Add(fragmentInfo);

      this.MarkDirty(cellInfo);
    }

    /// <summary>
    /// Moves all of y's fragments into x; y is left empty but dirty, so UpdateDirtyCells
    /// unregisters it and may hand its visual to another cell.
    /// </summary>
    private void MergeFragments(CellInfo x, CellInfo y)
    {
      foreach (var fragmentInfo in y.Fragments)
      {
        x.Fragments.Add(fragmentInfo);
        fragmentInfo.CellInfo = x;
      }

      y.Fragments.Clear();

      this.MarkDirty(x);
      this.MarkDirty(y);
    }

    #endregion Merge Helper Methods

    /// <summary>
    /// Runs once per scheduled update. Fragments are relocated first so the merge sees current
    /// positions. The loop repeats because strategies can break cells and re-dirty fragments, which
    /// the next pass merges again. The dirty set is emptied before merging so that only fragments
    /// re-dirtied during the merge remain. The visuals are reconciled last.
    /// </summary>
    private void UpdateCells()
    {
      if (this.IsCellSpanningEnabled)
      {
        this.UpdateDirtyFragmentsLocation();

        while (m_dirtyFragments.Count > 0)
        {
          this.BreakCellsWithDirtyFragments();

          var dirtyFragmentInfos = m_dirtyFragments.ToList();
          this.MarkAllFragmentsClean();

          this.MergeFragments(dirtyFragmentInfos);
        }

        this.UpdateDirtyCells();

        this.MarkAllCellsClean();
      }
      else
      {
        // With spanning off, every merged cell and visual is torn down.
        this.Clear();
      }
    }

    /// <summary>
    /// Sorts dirty cells into three groups: cells with fewer than two fragments give up their
    /// visual and are unregistered; multi-fragment cells without a visual get one; the rest are
    /// just reconfigured. For example, two broken cells and one new cell yield two orphans, one
    /// reused and one destroyed.
    /// </summary>
    private void UpdateDirtyCells()
    {
      if (m_dirtyCells.Count <= 0)
        return;

      var orphanedCells = new Queue<ISpannedCell>();
      var reusableCellInfos = new Queue<CellInfo>();
      var unusedCellInfos = new Queue<CellInfo>();

      foreach (var cellInfo in m_dirtyCells)
      {
        if (cellInfo.Fragments.Count <= 1)
        {
          var cell = cellInfo.Cell;
          // The visual is detached before UnregisterCell runs, so DisposeCell skips it and it
          // stays available for reuse.
          cellInfo.Cell = null;

          if (cell != null)
          {
            orphanedCells.Enqueue(cell);
          }

          unusedCellInfos.Enqueue(cellInfo);
        }
        else if (cellInfo.Cell == null)
        {
          reusableCellInfos.Enqueue(cellInfo);
        }
        else
        {
          this.ConfigureCell(cellInfo);
        }
      }
      
      while (unusedCellInfos.Count > 0)
      {
        this.UnregisterCell(unusedCellInfos.Dequeue(), m_host);
      }
      
      while (reusableCellInfos.Count > 0)
      {
        var cellInfo = reusableCellInfos.Dequeue();
        
        ISpannedCell cell;
        if (orphanedCells.Count > 0)
        {
          cell = orphanedCells.Dequeue();
        }
        else
        {
          // CreateCell may return null; the cell then has no visual and ConfigureCell returns at
          // once.
          cell = m_host.CreateCell();
          if (cell != null)
          {
            m_host.AddCell(cell);
          }
        }
        
        cellInfo.Cell = cell;
        this.ConfigureCell(cellInfo);
      }
      
      while (orphanedCells.Count > 0)
      {
        this.DisposeCell(orphanedCells.Dequeue(), m_host);
      }
    }

    /// <summary>
    /// Brings the visual's fragment list in line with the record by adding only new fragments and
    /// removing stale ones, so unchanged entries stay in place. Content is then chosen from the
    /// fragments, and the configuration is chosen from that content.
    /// </summary>
    private void ConfigureCell(CellInfo cellInfo)
    {
      var cell = cellInfo.Cell;
      if (cell == null)
        return;

      var cachedFragements = cell.Fragments;
      var knownFragments = new HashSet<SpannedCellFragment>(cachedFragements);

      foreach (var fragmentInfo in cellInfo.Fragments)
      {
        var f = fragmentInfo.Fragment;
        if (knownFragments.Remove(f))
          continue;

        cachedFragements.Add(f);
      }

      foreach (var fragment in knownFragments)
      {
        cachedFragements.Remove(fragment);
      }

      var s = this.GetSpannedCellSelector(cachedFragements);
      var cs = this.GetSpannedCellConfigurationSelector(cell.Container, cachedFragements);

      var content = s?.SelectContent(cachedFragements);
      var configuration = cs?.SelectConfiguration(content, cachedFragements);

      cell.Configuration = configuration;
      cell.Content = content;

      cell.InvalidateLayout();
    }

    /// <summary>
    /// The row is the container's realized index in the generator, and the column is the index of
    /// the column among the visible columns, searched by reference downward from its
    /// VisiblePosition clamped to the last index. For example, VisiblePosition 5 with 4 visible
    /// columns starts at index 3. Any missing piece gives null.
    /// </summary>
    private Coord? CalculateFragmentLocation(FragmentInfo fragmentInfo)
    {
      var fragment = fragmentInfo.Fragment;
      
      var dataGridContext = fragment.DataGridContext;
      var column = fragment.Column;
      var cell = fragment.Cell;

      if ((dataGridContext == null)
        || (column == null)
        || (cell == null))
      {
        return null;
      }

      var columns = dataGridContext.VisibleColumns;

      var index = Math.Min(column.VisiblePosition, columns.Count - 1);
      for (;
        (index >= 0) && (!object.ReferenceEquals(columns[index], column));
        index--);

      if (index < 0)
        return null;

      var container = DataGridControl.GetContainer(cell);
      if (container == null)
        return null;

      var realizedIndex = m_itemContainerGenerator.GetRealizedIndexForContainer(container);
      if (realizedIndex < 0)
        return null;

      return new Coord(realizedIndex, index);
    }

    /// <summary>
    /// Neighbor lookups query the single cell one step away in the stated direction; a fragment
    /// without a position has no neighbors.
    /// </summary>
    private FragmentInfo GetTopNeighborFragment(FragmentInfo item)
    {
      var location = item?.Location;
      if (!location.HasValue)
        return null;

      return this.GetFragmentAt(new Coord(location.Value.Row - 1, location.Value.Column));
    }

    private FragmentInfo GetBottomNeighborFragment(FragmentInfo item)
    {
      var location = item?.Location;
      if (!location.HasValue)
        return null;

      return this.GetFragmentAt(new Coord(location.Value.Row + 1, location.Value.Column));
    }

    private FragmentInfo GetLeftNeighborFragment(FragmentInfo item)
    {
      var location = item?.Location;
      if (!location.HasValue)
        return null;

      return this.GetFragmentAt(new Coord(location.Value.Row, location.Value.Column - 1));
    }

    private FragmentInfo GetRightNeighborFragment(FragmentInfo item)
    {
      var location = item?.Location;
      if (!location.HasValue)
        return null;

      return this.GetFragmentAt(new Coord(location.Value.Row, location.Value.Column + 1));
    }

    /// <summary>
    /// SingleOrDefault expects at most one fragment per coordinate; it throws
    /// InvalidOperationException when the index holds two.
    /// </summary>
    private FragmentInfo GetFragmentAt(Coord position)
    {
      return (
        from entry in m_area.GetEntriesWithin(position)
        select entry.Item).SingleOrDefault();
    }

    /// <summary>
    /// Without a host, nothing is requested; dirty records wait until RegisterHost rebuilds them.
    /// </summary>
    private void ScheduleUpdate()
    {
      if ((m_updateScheduled) || (m_host == null))
        return;

      m_updateScheduled = true;
      m_host.ScheduleUpdate();
    }

    /// <summary>
    /// Returns true only when the record was newly added, which lets callers skip scheduling again.
    /// </summary>
    private bool MarkDirty(FragmentInfo item)
    {
      return ((item != null) && (m_dirtyFragments.Add(item)));
    }

    private bool MarkDirty(CellInfo item)
    {
      return ((item != null) && (m_dirtyCells.Add(item)));
    }

    private void MarkAllFragmentsDirty()
    {
      foreach (var item in m_fragments.Values)
      {
        this.MarkDirty(item);
      }
    }

    private void MarkAllCellsDirty()
    {
      foreach (var item in m_cells)
      {
        this.MarkDirty(item);
      }
    }

    private bool MarkClean(FragmentInfo item)
    {
      return ((item != null) && (m_dirtyFragments.Remove(item)));
    }

    private void MarkAllFragmentsClean()
    {
      if (m_dirtyFragments.Count <= 0)
        return;

      m_dirtyFragments.Clear();
    }

    private void MarkAllCellsClean()
    {
      if (m_dirtyCells.Count <= 0)
        return;

      m_dirtyCells.Clear();
    }

    /// <summary>
    /// A fragment that was already dirty was queued before, so no second request is made.
    /// </summary>
    private void OnContentChanged(ISpannedCellFragment fragment)
    {
      if (!m_fragments.TryGetValue(fragment, out var fragmentInfo))
        return;

      if (!this.MarkDirty(fragmentInfo))
        return;

      this.ScheduleUpdate();
    }

    /// <summary>
    /// The direction is copied into the record, and merging uses that copy; unchanged directions
    /// are ignored.
    /// </summary>
    private void OnDirectionChanged(ISpannedCellFragment fragment)
    {
      if (!m_fragments.TryGetValue(fragment, out var fragmentInfo))
        return;

      var oldDirection = fragmentInfo.Direction;
      var newDirection = fragment.Direction;

      if (newDirection == oldDirection)
        return;

      fragmentInfo.Direction = newDirection;

      if (!this.MarkDirty(fragmentInfo))
        return;

      this.ScheduleUpdate();
    }

    /// <summary>
    /// A layout change only asks the merged visual to relayout, without re-merging; fragments
    /// outside a cell are ignored.
    /// </summary>
    private void OnLayoutChanged(ISpannedCellFragment fragment)
    {
      if (!m_fragments.TryGetValue(fragment, out var fragmentInfo))
        return;

      var cell = fragmentInfo.CellInfo?.Cell;
      if (cell == null)
        return;

      cell.InvalidateLayout();
    }

    /// <summary>
    /// Any item change can shift realized indexes, so every fragment is relocated.
    /// </summary>
    private void OnItemContainerGeneratorItemsChanged(object sender, CustomGeneratorChangedEventArgs e)
    {
      this.MarkAllFragmentsDirty();
      this.ScheduleUpdate();
    }

    #region Implementation of ISpannedCellFragmentChannel

    /// <summary>
    /// Per-fragment state: the source, a SpannedCellFragment built once from its element, its
    /// channel, its cell, its last computed position and its last known direction.
    /// </summary>
    private sealed class FragmentInfo
    {
      internal FragmentInfo(ISpannedCellFragment source, FragmentChannel channel)
      {
        this.Source = source;
        this.Fragment = new SpannedCellFragment(source.Element);
        this.Channel = channel;
        this.Direction = source.Direction;
      }

      internal ISpannedCellFragment Source
      {
        get;
      }

      internal SpannedCellFragment Fragment
      {
        get;
      }

      internal FragmentChannel Channel
      {
        get;
      }

      internal CellInfo CellInfo
      {
        get;
        set;
      }

      internal Coord? Location
      {
        get;
        set;
      }

      internal CellSpanningDirection Direction
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Forwards a fragment's invalidations to the manager until it is disposed, after which every
    /// call is ignored. Close unregisters the fragment, while the manager-side Dispose does not, so
    /// teardown started by the manager does not re-enter it.
    /// </summary>
    private sealed class FragmentChannel : ISpannedCellFragmentChannel
    {
      private TableViewSpannedCellManager m_manager;
      private ISpannedCellFragment m_fragment;

      internal FragmentChannel(TableViewSpannedCellManager manager, ISpannedCellFragment fragment)
      {
        m_manager = manager;
        m_fragment = fragment;
      }

      #region Implementation of ISpannedCellFragmentChannel<SpannedCellFragment>

      public void InvalidateContent()
      {
        m_manager?.OnContentChanged(m_fragment);
      }

      public void InvalidateDirection()
      {
        m_manager?.OnDirectionChanged(m_fragment);
      }

      public void InvalidateLayout()
      {
        m_manager?.OnLayoutChanged(m_fragment);
      }

      public void Close()
      {
        this.Dispose(notifyManager: true);
      }

      #endregion Implementation of ISpannedCellFragmentChannel<SpannedCellFragment>

      #region Helper Methods

      internal void Dispose()
      {
        this.Dispose(notifyManager: false);
      }

      private void Dispose(bool notifyManager)
      {
        // The exchange lets only the first Close or Dispose do any work.
        var manager = Interlocked.Exchange(ref m_manager, null);
        if (manager == null)
          return;

        var fragment = Interlocked.Exchange(ref m_fragment, null);
        if ((notifyManager) && (fragment != null))
        {
          manager.UnregisterFragment(fragment);
        }
      }

      #endregion Helper Methods
    }

    #endregion Implementation of ISpannedCellFragmentChannel

    #region Implementation of ISpannedCellHostChannel<SpannedCellFragment>

    /// <summary>
    /// The flag is cleared before updating so that invalidations raised during the update can
    /// schedule another one.
    /// </summary>
    void ISpannedCellHostChannel.UpdateCells()
    {
      if (this.IsDisposed)
        return;

      m_updateScheduled = false;
      this.UpdateCells();
    }

    void ISpannedCellHostChannel.Close()
    {
      if (this.IsDisposed)
        return;
      
      this.UnregisterHost();
    }

    #endregion Implementation of ISpannedCellHostChannel<SpannedCellFragment>

    /// <summary>
    /// A merged cell: its member fragments and the host visual, which stays null until
    /// UpdateDirtyCells assigns one.
    /// </summary>
    private sealed class CellInfo
    {
      internal ISpannedCell Cell
      {
        get;
        set;
      }

      internal IList<FragmentInfo> Fragments
      {
        get;
      } = new List<FragmentInfo>();
    }

    /// <summary>
    /// Immutable grid position; it converts implicitly into a one-by-one index area at its row and
    /// column.
    /// </summary>
    private readonly struct Coord : IEquatable<Coord>
    {
      internal readonly int Row;
      internal readonly int Column;

      internal Coord(int row, int column)
      {
        this.Row = row;
        this.Column = column;
      }

      public static implicit operator RSTree2D<FragmentInfo>.Area(Coord value)
      {
        return
            new RSTree2D<FragmentInfo>.Area(
              value.Row, 1,
              value.Column, 1);
      }

      public static bool operator ==(Coord x, Coord y)
      {
        return x.Equals(y);
      }

      public static bool operator !=(Coord x, Coord y)
      {
        return !(x == y);
      }

      /// <summary>
      /// Equal positions hash equally; (1, 2) and (2, 1) both hash to 3.
      /// </summary>
      public override int GetHashCode()
      {
        return this.Row ^ this.Column;
      }

      public override bool Equals(object obj)
      {
        if (!(obj is Coord))
          return false;

        return this.Equals((Coord)obj);
      }

      public bool Equals(Coord target)
      {
        return (target.Row == this.Row)
              && (target.Column == this.Column);
      }
    }

    /// <summary>
    /// Mutable rectangle in grid units, with x as the column and y as the row. The default value
    /// has zero size and counts as Empty, and every coordinate accessor throws on Empty.
    /// </summary>
    private struct Region : IEquatable<Region>
    {
      internal static readonly Region Empty;

      private int m_x;
      private int m_y;
      private int m_width;
      private int m_height;

      internal Region(int x, int y)
        : this(x, y, 1, 1)
      {
      }

      internal Region(int x, int y, int width, int height)
      {
        if (x < 0)
          throw new ArgumentException("The value must be greater than or equal to zero.", nameof(x));

        if (y < 0)
          throw new ArgumentException("The value must be greater than or equal to zero.", nameof(y));

        if (width <= 0)
          throw new ArgumentException("The value must be greater than zero.", nameof(width));

        if (height <= 0)
          throw new ArgumentException("The value must be greater than zero.", nameof(height));

        // Keeps the right and bottom edges below int.MaxValue; for example, x = int.MaxValue - 1
        // with width 1 is rejected, because int.MaxValue - x = 1 <= 1.
        if ((int.MaxValue - x) <= width)
          throw new ArgumentException("The right part must not exceed int.MaxValue.", nameof(width));

        if ((int.MaxValue - y) <= height)
          throw new ArgumentException("The bottom part must not exceed int.MaxValue.", nameof(height));

        m_x = x;
        m_y = y;
        m_width = width;
        m_height = height;
      }

      internal int Left
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return m_x;
        }
      }

      internal int Top
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return m_y;
        }
      }

      internal int Right
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return unchecked(m_x + m_width - 1);
        }
      }

      internal int Bottom
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return unchecked(m_y + m_height - 1);
        }
      }

      internal int Width
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return m_width;
        }
      }

      internal int Height
      {
        get
        {
          if (this.IsEmpty)
            throw new InvalidOperationException();

          return m_height;
        }
      }
      
      internal bool IsEmpty
      {
        get
        {
          return (m_width <= 0) || (m_height <= 0);
        }
      }

      public static bool operator ==(Region x, Region y)
      {
        return x.Equals(y);
      }

      public static bool operator !=(Region x, Region y)
      {
        return !(x == y);
      }

      public override int GetHashCode()
      {
        return this.Left.GetHashCode() ^
               this.Right.GetHashCode() ^
               this.Top.GetHashCode() ^
               this.Bottom.GetHashCode();
      }

      public override bool Equals(object obj)
      {
        if (!(obj is Region))
          return false;

        return this.Equals((Region)obj);
      }

      public bool Equals(Region region)
      {
        return (m_x == region.m_x)
          && (m_y == region.m_y)
          && (m_width == region.m_width)
          && (m_height == region.m_height);
      }

      /// <summary>
      /// Grows the region just enough to include the point; for example, Left 3 and Right 3
      /// extended with x = 1 adds 3 - 1 = 2 to the width and moves Left to 1, covering columns 1 to
      /// 3.
      /// </summary>
      internal void Union(int x, int y)
      {
        if (x < 0)
          throw new ArgumentException("The value must be greater than or equal to zero.", nameof(x));

        if (y < 0)
          throw new ArgumentException("The value must be greater than or equal to zero.", nameof(y));

        if (this.IsEmpty)
        {
          m_x = x;
          m_y = y;
          m_width = 1;
          m_height = 1;
          return;
        }

        if (x < this.Left)
        {
          m_width += unchecked(this.Left - x);
          m_x = x;
        }
        else if (x > this.Right)
        {
          m_width += unchecked(x - this.Right);
        }

        if (y < this.Top)
        {
          m_height += unchecked(this.Top - y);
          m_y = y;
          return;
        }

        if (y > this.Bottom)
        {
          m_height += unchecked(y - this.Bottom);
        }
      }

      /// <summary>
      /// An empty region adopts the other one; otherwise both of its corners are added as points.
      /// </summary>
      internal void Union(Region region)
      {
        if (region.IsEmpty)
          return;

        if (this.IsEmpty)
        {
          m_x = region.m_x;
          m_y = region.m_y;
          m_width = region.m_width;
          m_height = region.m_height;
          return;
        }

        this.Union(region.Left, region.Top);
        this.Union(region.Right, region.Bottom);
      }

      /// <summary>
      /// Clips to the overlap, or becomes Empty with all fields zero when there is no overlap; for
      /// example, columns 1-3 intersected with 2-5 leave Left 2 and Width 2.
      /// </summary>
      internal void Intersect(Region region)
      {
        if (this.IsEmpty)
          return;

        var isEmpty = true;

        if (!region.IsEmpty)
        {
          var left = Math.Max(this.Left, region.Left);
          var right = Math.Min(this.Right, region.Right);
          var top = Math.Max(this.Top, region.Top);
          var bottom = Math.Min(this.Bottom, region.Bottom);

          if ((left <= right) && (top <= bottom))
          {
            isEmpty = false;

            var width = unchecked(right - left + 1);
            var height = unchecked(bottom - top + 1);

            if ((left != this.Left)
              || (top != this.Top)
              || (width != this.Width)
              || (height != this.Height))
            {
              m_x = left;
              m_y = top;
              m_width = width;
              m_height = height;
            }
          }
        }

        if (isEmpty)
        {
          m_x = 0;
          m_y = 0;
          m_width = 0;
          m_height = 0;
        }
      }
    }

    #region Merge Strategies

    /// <summary>
    /// Fragments are collected with AddFragment, and Merge then builds cells from them.
    /// </summary>
    private abstract class MergeStrategy
    {
      protected MergeStrategy(TableViewSpannedCellManager owner)
      {
        this.Owner = owner;
      }

      protected TableViewSpannedCellManager Owner { get; }

      internal abstract void AddFragment(FragmentInfo fragmentInfo);
      internal abstract void Merge();
    }

    /// <summary>
    /// Resolves conflicts in favor of row spanning: the row pass runs first and may break cells
    /// that stand in its way, while the later column pass stops at a conflict. Both-direction
    /// fragments join both passes, and non-spanning fragments are ignored.
    /// </summary>
    private sealed class RowFirstStrategy : MergeStrategy
    {
      private readonly HashSet<FragmentInfo> m_rowSpanningFragmentInfos = new HashSet<FragmentInfo>();
      private readonly HashSet<FragmentInfo> m_columnSpanningFragmentInfos = new HashSet<FragmentInfo>();

      internal RowFirstStrategy(TableViewSpannedCellManager owner)
        : base(owner)
      {
      }

      internal override void AddFragment(FragmentInfo fragmentInfo)
      {
        switch (fragmentInfo.Direction)
        {
          case CellSpanningDirection.Row:
            m_rowSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.Column:
            m_columnSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.Both:
            m_rowSpanningFragmentInfos.Add(fragmentInfo);
            m_columnSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.None:
            break;

          default:
            throw new NotSupportedException();
        }
      }

      /// <summary>
      /// Each seed is grown upward and then downward; fragments absorbed by a chain leave the
      /// pending set, so they are not used as seeds again.
      /// </summary>
      internal override void Merge()
      {
        while (m_rowSpanningFragmentInfos.Count > 0)
        {
          var fragmentInfo = m_rowSpanningFragmentInfos.First();
          
          m_rowSpanningFragmentInfos.Remove(fragmentInfo);
          this.MergeRows(fragmentInfo, item => this.Owner.GetTopNeighborFragment(item));
          this.MergeRows(fragmentInfo, item => this.Owner.GetBottomNeighborFragment(item));
        }

        while (m_columnSpanningFragmentInfos.Count > 0)
        {
          var fragmentInfo = m_columnSpanningFragmentInfos.First();
          
          m_columnSpanningFragmentInfos.Remove(fragmentInfo);
          this.MergeColumns(fragmentInfo, item => this.Owner.GetLeftNeighborFragment(item));
          this.MergeColumns(fragmentInfo, item => this.Owner.GetRightNeighborFragment(item));
        }
      }

      /// <summary>
      /// Walks from startAt while consecutive pairs can merge. When both fragments are already in
      /// different cells, the cells are merged, or else y's cell is broken and y joins x's cell.
      /// When only x has a cell, y joins it or the walk stops. When only y has a cell, x joins it,
      /// or else y's cell is broken and x and y form a new cell.
      /// </summary>
      private void MergeRows(FragmentInfo startAt, Func<FragmentInfo, FragmentInfo> getNeighbor)
      {
        var x = startAt;
        for (var y = getNeighbor(startAt);
          (y != null) && (this.Owner.CanMerge(x, y));
          x = y, y = getNeighbor(y))
        {
          if ((x.CellInfo != null) || (y.CellInfo != null))
          {
            if ((x.CellInfo != null) && (y.CellInfo != null))
            {
              if (x.CellInfo != y.CellInfo)
              {
                if (this.Owner.CanMerge(x.CellInfo, y.CellInfo))
                {
                  this.Owner.MergeFragments(x.CellInfo, y.CellInfo);
                }
                else
                {
                  this.Owner.BreakCell(y.CellInfo);
                  this.Owner.MergeFragments(y, x.CellInfo);
                }
              }
            }
            else if (x.CellInfo != null)
            {
              if (!this.Owner.CanMerge(y, x.CellInfo))
                break;

              this.Owner.MergeFragments(y, x.CellInfo);
            }
            else
            {
              if (this.Owner.CanMerge(x, y.CellInfo))
              {
                this.Owner.MergeFragments(x, y.CellInfo);
              }
              else
              {
                this.Owner.BreakCell(y.CellInfo);
                this.Owner.MergeFragments(x, y);
              }
            }
          }
          else
          {
            this.Owner.MergeFragments(x, y);
          }

          // Removes y from the dirty set that BreakCell may have put it in, so only the other
          // members of a broken cell are re-merged in the next pass of UpdateCells.
          this.Owner.MarkClean(y);
          m_rowSpanningFragmentInfos.Remove(y);
        }
      }

      /// <summary>
      /// The column pass here gives way to existing cells: any conflict ends the walk instead of
      /// breaking a cell built by the row pass.
      /// </summary>
      private void MergeColumns(FragmentInfo startAt, Func<FragmentInfo, FragmentInfo> getNeighbor)
      {
        var x = startAt;
        for (var y = getNeighbor(startAt);
          (y != null) && (this.Owner.CanMerge(x, y));
          x = y, y = getNeighbor(y))
        {
          if ((x.CellInfo != null) || (y.CellInfo != null))
          {
            if ((x.CellInfo != null) && (y.CellInfo != null))
            {
              if (x.CellInfo != y.CellInfo)
              {
                if (!this.Owner.CanMerge(x.CellInfo, y.CellInfo))
                  break;

                this.Owner.MergeFragments(x.CellInfo, y.CellInfo);
              }
            }
            else
            {
              // f is whichever of the two fragments has no cell, and c is the other's cell.
              bool r = (x.CellInfo != null);

              var f = r ? y : x;
              var c = r ? x.CellInfo : y.CellInfo;

              if (!this.Owner.CanMerge(f, c))
                break;

              this.Owner.MergeFragments(f, c);
            }
          }
          else
          {
            this.Owner.MergeFragments(x, y);
          }

          m_columnSpanningFragmentInfos.Remove(y);
        }
      }
    }

    /// <summary>
    /// Mirror of RowFirstStrategy: columns are merged first and may break cells in their way, then
    /// the row pass stops at any conflict.
    /// </summary>
    private sealed class ColumnFirstStrategy : MergeStrategy
    {
      private readonly HashSet<FragmentInfo> m_rowSpanningFragmentInfos = new HashSet<FragmentInfo>();
      private readonly HashSet<FragmentInfo> m_columnSpanningFragmentInfos = new HashSet<FragmentInfo>();

      internal ColumnFirstStrategy(TableViewSpannedCellManager owner)
        : base(owner)
      {
      }

      internal override void AddFragment(FragmentInfo fragmentInfo)
      {
        switch (fragmentInfo.Direction)
        {
          case CellSpanningDirection.Row:
            m_rowSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.Column:
            m_columnSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.Both:
            m_rowSpanningFragmentInfos.Add(fragmentInfo);
            m_columnSpanningFragmentInfos.Add(fragmentInfo);
            break;

          case CellSpanningDirection.None:
            break;

          default:
            throw new NotSupportedException();
        }
      }

      /// <summary>
      /// Each column seed is grown left and then right before the row pass runs.
      /// </summary>
      internal override void Merge()
      {
        while (m_columnSpanningFragmentInfos.Count > 0)
        {
          var fragmentInfo = m_columnSpanningFragmentInfos.First();
          
          m_columnSpanningFragmentInfos.Remove(fragmentInfo);
          this.MergeColumns(fragmentInfo, item => this.Owner.GetLeftNeighborFragment(item));
          this.MergeColumns(fragmentInfo, item => this.Owner.GetRightNeighborFragment(item));
        }

        while (m_rowSpanningFragmentInfos.Count > 0)
        {
          var fragmentInfo = m_rowSpanningFragmentInfos.First();
          
          m_rowSpanningFragmentInfos.Remove(fragmentInfo);
          this.MergeRows(fragmentInfo, item => this.Owner.GetTopNeighborFragment(item));
          this.MergeRows(fragmentInfo, item => this.Owner.GetBottomNeighborFragment(item));
        }
      }

      private void MergeRows(FragmentInfo startAt, Func<FragmentInfo, FragmentInfo> getNeighbor)
      {
        var x = startAt;
        for (var y = getNeighbor(startAt);
          (y != null) && (this.Owner.CanMerge(x, y));
          x = y, y = getNeighbor(y))
        {
          if ((x.CellInfo != null) || (y.CellInfo != null))
          {
            if ((x.CellInfo != null) && (y.CellInfo != null))
            {
              if (x.CellInfo != y.CellInfo)
              {
                if (!this.Owner.CanMerge(x.CellInfo, y.CellInfo))
                  break;

                this.Owner.MergeFragments(x.CellInfo, y.CellInfo);
              }
            }
            else
            {
              bool r = (x.CellInfo != null);
              
              var f = r ? y : x;
              var c = r ? x.CellInfo : y.CellInfo;

              if (!this.Owner.CanMerge(f, c))
                break;
              
              this.Owner.MergeFragments(f, c);
            }
          }
          else
          {
            this.Owner.MergeFragments(x, y);
          }

          m_rowSpanningFragmentInfos.Remove(y);
        }
      }

      /// <summary>
      /// When a cell is broken here, y is removed from the dirty set so that only the rest of the
      /// broken cell is re-merged in the next pass.
      /// </summary>
      private void MergeColumns(FragmentInfo startAt, Func<FragmentInfo, FragmentInfo> getNeighbor)
      {
        var x = startAt;
        for (var y = getNeighbor(startAt);
          (y != null) && (this.Owner.CanMerge(x, y));
          x = y, y = getNeighbor(y))
        {
          if ((x.CellInfo != null) || (y.CellInfo != null))
          {
            if ((x.CellInfo != null) && (y.CellInfo != null))
            {
              if (x.CellInfo != y.CellInfo)
              {
                if (this.Owner.CanMerge(x.CellInfo, y.CellInfo))
                {
                  this.Owner.MergeFragments(x.CellInfo, y.CellInfo);
                }
                else
                {
                  this.Owner.BreakCell(y.CellInfo);
                  this.Owner.MergeFragments(y, x.CellInfo);
                }
              }
            }
            else if (x.CellInfo != null)
            {
              if (!this.Owner.CanMerge(y, x.CellInfo))
                break;

              this.Owner.MergeFragments(y, x.CellInfo);
            }
            else
            {
              if (this.Owner.CanMerge(x, y.CellInfo))
              {
                this.Owner.MergeFragments(x, y.CellInfo);
              }
              else
              {
                this.Owner.BreakCell(y.CellInfo);
                this.Owner.MergeFragments(x, y);
              }
            }
          }
          else
          {
            this.Owner.MergeFragments(x, y);
          }

          this.Owner.MarkClean(y);
          m_columnSpanningFragmentInfos.Remove(y);
        }
      }
    }

    #endregion Merge Strategies
  }
}
