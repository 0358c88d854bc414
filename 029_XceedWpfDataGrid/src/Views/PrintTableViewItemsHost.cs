/*
 * Lays out, pages and scrolls a data grid's item containers for printing. Each measure pass
 * regenerates one page of containers, starting at the vertical offset, which counts items rather
 * than pixels. Arrange then stacks that page's containers from top to bottom and parks every other
 * child at an empty rectangle. The explicit IScrollInfo members move the offsets and regenerate
 * the page: vertical steps are whole items, while horizontal steps are pixels (16 per line).
 * Widths cached per detail-context name during measure size the containers at arrange time and set
 * the extent width. The print-page members show only the current horizontal slice and wait until
 * placeholder items are loaded; GeneratePage posts the action that this wait registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Print;

namespace Xceed.Wpf.DataGrid.Views
{
  /// <summary>
  /// Scroll state is kept in the m_ fields. The vertical offset is an item index, the horizontal
  /// offset is in pixels, and m_lastGeneratedPage records which index range the last measure pass
  /// produced.
  /// </summary>
  public sealed class PrintTableViewItemsHost : DataGridItemsHost, IScrollInfo, IDeferableScrollInfoRefresh, IAutoScrollerProvider, IPrintPageInit
  {
    /// <summary>
    /// Returns this instance typed as IScrollInfo, so the explicitly implemented interface members
    /// below can be called from inside the class.
    /// </summary>
    private IScrollInfo ScrollInfo {
      get {
        return this;
      }
    }

    /// <summary>
    /// The per-context width caches and the auto-width set are emptied at the start of every pass,
    /// so widths are rebuilt from containers measured in this pass only. The available size is
    /// stored because scroll-driven regeneration later reuses it.
    /// </summary>
    protected override Size MeasureOverride( Size availableSize )
    {
      m_cachedContainerDesiredWidth.Clear();
      m_cachedContainerRealDesiredWidth.Clear();
      m_autoWidthCalculatedDataGridContextList.Clear();
      m_lastMeasureAvailableSize = availableSize;

      // forceMeasure is true, so every container on the page is measured again, including reused
      // ones, against the new available size.
      TableViewPage pageInfo = this.GeneratePageAndUpdateIScrollInfoValues( availableSize, true );

      return this.GetNewDesiredSize( pageInfo );
    }

    /// <summary>
    /// Only the containers of the last generated page are placed. Each takes the height it reports
    /// and is shifted left by the horizontal offset.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      HashSet<UIElement> arrangedContainers = new HashSet<UIElement>();

      if( m_lastGeneratedPage != TableViewPage.Empty )
      {
        TableViewPageInfo pageInfo = m_lastGeneratedPage.InnerPage;
        int startIndex = pageInfo.Start;
        int endIndex = pageInfo.End;

        double verticalOffset = 0;

        // A container is kept if its own index lies in Start..End (both ends included), or if it
        // is a sticky header whose RelatedTo index lies in that range. The collection enumerates
        // in dictionary order, so the orderby is what gives top-to-bottom item order.
        foreach( UIElement containerToArrange in
          (
            from ci in m_layoutedContainers
            let realizedIndex = ci.Index
            let relatedIndex = ci.RelatedTo
            where ( realizedIndex >= startIndex && realizedIndex <= endIndex )
              || ( relatedIndex >= startIndex && relatedIndex <= endIndex )
            orderby realizedIndex
            select ci.Container
         ) )
        {
          arrangedContainers.Add( containerToArrange );
          // Example: heights 20, 30 and 25 give top positions 0, 20 and 50.
          this.ArrangeContainer( containerToArrange, -m_horizontalOffset, verticalOffset );
          verticalOffset += containerToArrange.RenderSize.Height;
        }
      }

      // Children outside the page, such as collapsed recycled containers or a generated container
      // that did not fit, get an empty rectangle so that nothing stale is drawn.
      foreach( UIElement child in this.Children )
      {
        if( !arrangedContainers.Contains( child ) )
        {
          this.ArrangeContainerOutOfView( child );
        }
      }

      // A pending bring-into-view request lasts for one measure/arrange cycle only.
      m_indexToBringIntoView = -1;

      return finalSize;
    }

    /// <summary>
    /// When bringing into view is not delayed, an index already on the current page needs no work.
    /// Otherwise the index is stored and the next measure builds the page starting from it.
    /// </summary>
    protected override void BringIntoViewCore( int index )
    {
      if( this.DelayBringIntoView == false )
      {
        if( m_lastGeneratedPage == TableViewPage.Empty )
          return;

        TableViewPageInfo pageInfo = m_lastGeneratedPage.InnerPage;

        // The upper bound here excludes End, while ArrangeOverride includes End.
        if( index >= pageInfo.Start && index < pageInfo.End )
          return;
      }

      this.InvalidateMeasure();

      m_indexToBringIntoView = index;
    }

    /// <summary>
    /// Every kind of item change goes through a full remeasure, and that remeasure rebuilds the
    /// page with forced measuring.
    /// </summary>
    protected override void OnItemsAdded()
    {
      base.InvalidateMeasure();
    }

    protected override void OnItemsRemoved( IList<DependencyObject> containers )
    {
      base.InvalidateMeasure();
    }

    protected override void OnItemsReset()
    {
      base.InvalidateMeasure();
    }

    /// <summary>
    /// Each removed container is collapsed and detached from Children. Its layout entry is dropped
    /// only when it had a realized index of zero or more.
    /// </summary>
    protected override void OnContainersRemoved( IList<DependencyObject> removedContainers )
    {
      foreach( UIElement container in removedContainers.Cast<UIElement>() )
      {
        this.ClearContainer( container );

        this.Children.Remove( container );

        ContainerInfo containerInfo;
        if( m_layoutedContainers.TryGetValue( container, out containerInfo ) == true )
        {
          if( containerInfo.Index >= 0 )
          {
            m_layoutedContainers.Remove( containerInfo );
          }
        }
      }
    }

    /// <summary>
    /// Cleaned recycling candidates are only collapsed and stay in Children, so they can be
    /// prepared again later.
    /// </summary>
    protected override void OnRecyclingCandidatesCleaned( IList<DependencyObject> recyclingCandidates )
    {
      foreach( UIElement container in recyclingCandidates.Cast<UIElement>() )
      {
        this.ClearContainer( container );
      }
    }

    /// <summary>
    /// The result follows the collection's dictionary order, not item order.
    /// </summary>
    internal IEnumerable<UIElement> GetLayoutedContainers()
    {
      return m_layoutedContainers.Select( item => item.Container );
    }

    private void InvalidateScrollInfo()
    {
      // Without a scroll owner there is no ScrollViewer to notify.
      ScrollViewer scrollOwner = this.ScrollInfo.ScrollOwner;
      if( scrollOwner == null )
        return;

      scrollOwner.InvalidateScrollInfo();
    }
    
    /// <summary>
    /// Measures one container and records, for its detail context, the widest natural width seen so
    /// far. The first row-like container of each context is measured against the available width,
    /// which lets column stretching be worked out. Later containers of that context are only
    /// invalidated before being measured with unlimited space.
    /// </summary>
    private void MeasureContainer( UIElement container )
    {
      DataGridContext dataGridContext = DataGridControl.GetDataGridContext( container );
      String dataGridContextName = GetDataGridContextName( dataGridContext );
      bool containerIsRow = this.ContainerIsRow( container );

  
      //If first page or AutoWidth need to Re-Measure the containers
      if( m_autoWidthCalculatedDataGridContextList.Contains( dataGridContextName ) == false && containerIsRow == true )
      {
        // The flag is reset so that it shows whether this particular measure worked out column
        // stretching. Only then is the context marked as done; if stretching was not calculated,
        // the next row of the same context tries again.
        dataGridContext.ColumnStretchingManager.ColumnStretchingCalculated = false;
        container.Measure( new Size( m_lastMeasureAvailableSize.Width, Double.PositiveInfinity ) );

        if( dataGridContext.ColumnStretchingManager.ColumnStretchingCalculated == true )
        {
          m_autoWidthCalculatedDataGridContextList.Add( dataGridContextName );
        }
      }
      else
      {
        // A plain Measure call with an unchanged size can return early. Invalidating the
        // container, and each element from the row's cells host panel up to the container, makes
        // sure the cells are really measured again.
        container.InvalidateMeasure();

        Row row = Row.FromContainer( container );
        if( row != null )
        {
          for( UIElement element = row.CellsHostPanel; ( element != null ) && ( element != container ); element = VisualTreeHelper.GetParent( element ) as UIElement )
          {
            element.InvalidateMeasure();
          }
        }
      }

      // Unlimited space returns the container's natural width, which is the width that gets
      // cached.
      container.Measure( new Size( Double.PositiveInfinity, Double.PositiveInfinity ) );
      double currentWidth = container.DesiredSize.Width;

      double cachedWidth;
      // Only the largest width per context is kept. Example: rows measuring 300, 320 and 310 leave
      // 320 in the cache.
      if( m_cachedContainerDesiredWidth.TryGetValue( dataGridContextName, out cachedWidth ) == true )
      {
        if( cachedWidth < currentWidth )
        {
          m_cachedContainerDesiredWidth[ dataGridContextName ] = currentWidth;
        }
      }
      else
      {
        m_cachedContainerDesiredWidth.Add( dataGridContextName, currentWidth );
      }

      // For anything other than a HeaderFooterItem, the cast yields null, so no decorator is
      // found.
      PassiveLayoutDecorator passiveLayoutDecorator = this.GetPassiveLayoutDecorator( container as HeaderFooterItem );
      if( passiveLayoutDecorator != null )
      {
        // For detail cases, our ItemsHost is only measured once. We need to use the real desired width of
        // the HeaderFooter item so that the width of the details are consistent with the Headers and Footers.
        currentWidth = passiveLayoutDecorator.RealDesiredSize.Width;

        if( m_cachedContainerRealDesiredWidth.TryGetValue( dataGridContextName, out cachedWidth ) == true )
        {
          if( cachedWidth < currentWidth )
          {
            m_cachedContainerRealDesiredWidth[ dataGridContextName ] = currentWidth;
          }
        }
        else
        {
          m_cachedContainerRealDesiredWidth.Add( dataGridContextName, currentWidth );
        }
      }
    }

    /// <summary>
    /// The arrange width comes from the cached width of the container's context, so all containers
    /// of one detail level share a width. The height is the container's own desired height.
    /// </summary>
    private void ArrangeContainer( UIElement container, double horizontalOffset, double verticalOffset )
    {
      Point arrangePoint = new Point( horizontalOffset, verticalOffset );

      DataGridContext dataGridContext = DataGridControl.GetDataGridContext( container );
      String dataGridContextName = GetDataGridContextName( dataGridContext );
      Size arrangeSize = new Size( this.GetContainerWidth( dataGridContextName ), container.DesiredSize.Height );

      container.Arrange( new Rect( arrangePoint, arrangeSize ) );
    }

    private void ArrangeContainerOutOfView( UIElement container )
    {
      // An empty rectangle at 0,0 gives the element no space, so nothing of it is drawn.
      container.Arrange( new Rect() );
    }

    /// <summary>
    /// Returns the header/footer item's first visual child when that child is a
    /// PassiveLayoutDecorator. Otherwise it looks one level deeper, at that child's first child.
    /// Returns null when the item is null or has no visual children.
    /// </summary>
    private PassiveLayoutDecorator GetPassiveLayoutDecorator( HeaderFooterItem item )
    {
      if( (item == null) || ( VisualTreeHelper.GetChildrenCount( item ) == 0 ) )
      {
        return null;
      }

      DependencyObject internalContainer = VisualTreeHelper.GetChild( item, 0 );
      if( internalContainer == null )
        return null;

      PassiveLayoutDecorator passiveLayoutDecorator = internalContainer as PassiveLayoutDecorator;
      // When Row virtualization and sticky headers are enabled, we have one more level (ContainerClipper).
      if( ( passiveLayoutDecorator == null ) && ( VisualTreeHelper.GetChildrenCount( internalContainer ) > 0 ) )
      {
        passiveLayoutDecorator = VisualTreeHelper.GetChild( internalContainer, 0 ) as PassiveLayoutDecorator;
      }

      return passiveLayoutDecorator;
    }

    /// <summary>
    /// Picks the cached natural width for the context, or the synchronized scroll viewers' width
    /// when the context has no cached entry. The root context (empty name) never gets narrower than
    /// the synchronized width. A zero result falls back to the decorator's real desired width, and
    /// stays zero when no such entry exists either.
    /// </summary>
    private double GetContainerWidth( String dataGridContextName )
    {
      double synchronizedExtentWidth = this.GetSynchronizedExtentWidth();
      double containerWidth;
      if( m_cachedContainerDesiredWidth.TryGetValue( dataGridContextName, out containerWidth ) == false )
      {
        containerWidth = synchronizedExtentWidth;
      }

      if( String.IsNullOrEmpty( dataGridContextName ) == true )
      {
        containerWidth = Math.Max( synchronizedExtentWidth, containerWidth );
      }

      if( containerWidth == 0d )
      {
        // When the key is missing, TryGetValue writes 0 into containerWidth, so the method returns
        // 0.
        m_cachedContainerRealDesiredWidth.TryGetValue( dataGridContextName, out containerWidth );
      }

      return containerWidth;
    }

    private double GetSynchronizedExtentWidth()
    {
      // Returns 0 when the owner is missing or is not a DataGridScrollViewer.
      DataGridScrollViewer sv = this.ScrollInfo.ScrollOwner as DataGridScrollViewer;
      if( sv == null )
      {
        return 0d;
      }

      return sv.SynchronizedScrollViewersWidth;
    }

    /// <summary>
    /// Returns the largest cached width across all contexts. As in GetContainerWidth, a context
    /// whose cached width is zero uses its real desired width instead, and 0 is returned when
    /// nothing is cached.
    /// </summary>
    private double GetMaxDesiredWidth()
    {
      double maxWidth = 0;

      foreach( var item in m_cachedContainerDesiredWidth )
      {
        double currentWidth = item.Value;

        if( currentWidth == 0d )
        {
          m_cachedContainerRealDesiredWidth.TryGetValue( item.Key, out currentWidth );
        }

        if( currentWidth > maxWidth )
        {
          maxWidth = currentWidth;
        }
      }

      return maxWidth;
    }

    /// <summary>
    /// The desired width is always the viewport width. An empty page asks for no height. A page
    /// that covers fewer items than the extent fills the available height, or uses the page's own
    /// height when the available height is unlimited. A page that holds every item asks for its
    /// outer size, capped at the available height.
    /// </summary>
    private Size GetNewDesiredSize( TableViewPage pageInfo )
    {
      double newDesiredHeight;
      double availableHeight = m_lastMeasureAvailableSize.Height;

      if( pageInfo == TableViewPage.Empty )
      {
        newDesiredHeight = 0d;
      }
      else if( pageInfo.InnerPage.Length < this.ScrollInfo.ExtentHeight )
      {
        if( Double.IsPositiveInfinity( availableHeight ) == true )
        {
          newDesiredHeight = pageInfo.InnerPage.Size;
        }
        else
        {
          newDesiredHeight = availableHeight;
        }
      }
      else
      {
        double outerSize = pageInfo.OuterPage.Size;
        newDesiredHeight = Math.Min( availableHeight, outerSize );
      }

      return new Size( this.ScrollInfo.ViewportWidth, newDesiredHeight );
    }

    /// <summary>
    /// Header/footer items count as rows when their visual root type derives from Row, so they take
    /// part in column-stretch measuring like real rows.
    /// </summary>
    private bool ContainerIsRow( UIElement container )
    {
      if( container is Row )
        return true;

      HeaderFooterItem hfi = container as HeaderFooterItem;
      return ( hfi != null ) && ( typeof( Row ).IsAssignableFrom( hfi.VisualRootElementType ) );
    }

    /// <summary>
    /// Returns an empty string for the root context and the detail relation name otherwise. Every
    /// width cache is keyed by this value, so all containers of one detail relation share an entry.
    /// </summary>
    private String GetDataGridContextName( DataGridContext dataGridContext )
    {
      return ( ( dataGridContext.SourceDetailConfiguration == null ) ? String.Empty : dataGridContext.SourceDetailConfiguration.RelationName );
    }
    
    /// <summary>
    /// Rebuilds the set of laid-out containers for the page that starts at startAt. Containers that
    /// cannot be recycled are kept aside. Containers still realized by the generator become
    /// candidates for reuse, and the rest are recycled at once. After generation, candidates that
    /// were not reused are recycled, so each container ends up either on the new page or handed
    /// back to the generator.
    /// </summary>
    private TableViewPage GeneratePage( int startAt, double availableHeight, bool forceMeasure )
    {
      ICustomItemContainerGenerator generator = this.CustomItemContainerGenerator;
      if( generator == null )
        return m_lastGeneratedPage;

      // The cached page is reused only when nothing is forced, the start row matches and the
      // stored viewport height differs from the new one by less than 1. The measured containers
      // stay valid in that case, so nothing is regenerated.
      if( !forceMeasure
        && m_lastGeneratedPage != TableViewPage.Empty
        && m_lastGeneratedPage.InnerPage.Start == startAt
        && Math.Abs( m_lastGeneratedPage.ViewportHeight - availableHeight ) < 1d
      )
        return m_lastGeneratedPage;

      // The per-item GenerateContainers uses each container's first child to look up sticky
      // headers.
      generator.IsRecyclingEnabled = true;

      int itemCount = generator.ItemCount;
      HashSet<UIElement> detachedContainers = new HashSet<UIElement>();
      ContainerInfoCollection generatedDisplacedContainers = new ContainerInfoCollection();

      // Preserve the containers that belong to a detached DataGridContext (i.e. Containers that are
      // parts of items that are displayed in the Details of another DataGridControl; containers that are
      // detached from the generator, and that are also part of the GroupHeaderFooter. Those are the
      // Footers that are displayed at the top of each details.
      // If we don't preserve theses elements, they would disappear, then re-appear when the GroupFooter
      // container is scrolled into the viewport again.
      foreach( var oldContainerInfo in m_layoutedContainers )
      {
        UIElement container = oldContainerInfo.Container;

        // The container's index is read again from the generator, because indexes can shift after
        // items are added or removed.
        int generatorRealizedIndex = generator.GetRealizedIndexForContainer( container );

        if( !this.CanRecycleContainer( container ) )
        {
          detachedContainers.Add( container );
          generatedDisplacedContainers.Add( new ContainerInfo( container, generatorRealizedIndex, oldContainerInfo.RelatedTo ) );
        }
        else if( generatorRealizedIndex >= 0 )
        {
          generatedDisplacedContainers.Add( new ContainerInfo( container, generatorRealizedIndex, oldContainerInfo.RelatedTo ) );
        }
        else
        {
          this.RecycleContainer( generator, container, generatorRealizedIndex, true );
        }
      }
      // The old list is cleared before generation, which refills this same collection.
      m_layoutedContainers.Clear();

      TableViewPage newViewPage = TableViewPage.Empty;
      if( itemCount > 0 )
      {
        // As containers are produced, GenerateContainers removes each one it reuses from
        // generatedDisplacedContainers. Whatever is left there afterwards is stale.
        newViewPage = this.GenerateContainers( generator, startAt, itemCount, availableHeight, forceMeasure, generatedDisplacedContainers, m_layoutedContainers );

        // Put generated containers that were in previously generated displaced containers back in place.
        foreach( UIElement container in detachedContainers )
        {
          ContainerInfo oldContainer;
          // A detached container that was not generated again still sits in the displaced set. It
          // is taken out so it is not recycled, and it goes back onto the layout with its previous
          // index and RelatedTo, unless it is already on the layout.
          if( generatedDisplacedContainers.TryGetValue( container, out oldContainer ) == true )
          {
            generatedDisplacedContainers.Remove( oldContainer );
            ContainerInfo newContainer;
            if( m_layoutedContainers.TryGetValue( container, out newContainer ) == false )
            {
              m_layoutedContainers.Add( oldContainer );
            }
          }
        }
      }

      // Recycle the remaining containers
      foreach( var staleContainer in generatedDisplacedContainers )
      {
        // Recycling collapses the container and removes its realized index from the generator.
        this.RecycleContainer( generator, staleContainer.Container, staleContainer.Index, true );
      }

      this.CleanRecyclingCandidates();

      m_lastGeneratedPage = newViewPage;

      // Posts any pending print wait action now that a new page exists.
      this.InvalidatePrintPage();

      return newViewPage;
    }

    /// <summary>
    /// Generates containers from startIndex and fills availableHeight until it runs out or the
    /// items end. The first container is always accepted, even when it is taller than the viewport,
    /// so a page is never empty. Example: height 100 and rows of 40 give remaining 60, then 20,
    /// then -20. Rows 0 and 1 are accepted with height 80, and row 2 is generated but left off the
    /// page.
    /// </summary>
    private TableViewPage GenerateContainers( ICustomItemContainerGenerator generator, int startIndex, int itemCount, double availableHeight, bool forceMeasure, ContainerInfoCollection oldLayoutedContainers, ContainerInfoCollection newLayoutedContainers )
    {
      if( startIndex < 0 || startIndex >= itemCount )
      {
        return TableViewPage.Empty;
      }

      int endIndex = startIndex;
      double height = 0;

      double remainingHeight = availableHeight;

      for( int index = startIndex; index < itemCount; index++ )
      {
        // Only the first container at the start index is forced in; sticky headers generated with
        // it still have to fit.
        bool forceAcceptance = ( index == startIndex );

        foreach( ContainerInfo containerInfo in this.GenerateContainers( generator, index, forceMeasure, oldLayoutedContainers, newLayoutedContainers ) )
        {
          double containerHeight = containerInfo.Container.DesiredSize.Height;
          remainingHeight -= containerHeight;
          if( ( remainingHeight >= 0 ) || forceAcceptance )
          {
            forceAcceptance = false;
            endIndex = index;
            height += containerHeight;
          }
        }

        // Once the space is used up, generation stops after finishing the current index's
        // containers. So the last generated item may be measured but fall outside End.
        if( remainingHeight <= 0 )
        {
          break;
        }
      }

      // The same page object serves as both the inner and the outer page, and it records the
      // viewport height used. GeneratePage compares that height later to decide whether the cached
      // page can be reused.
      TableViewFullPageInfo innerViewPage = new TableViewFullPageInfo( startIndex, endIndex, height );
      return new TableViewPage( innerViewPage, innerViewPage, availableHeight );
    }

    // Note: because we need to support scenarios with DataGridControl in the details,
    // we can have more than one container displayed for one realizedIndex, that's why we return a collection.
    private IEnumerable<ContainerInfo> GenerateContainers( ICustomItemContainerGenerator generator, int realizedIndex, bool forceMeasure, ContainerInfoCollection oldLayoutedContainers, ContainerInfoCollection newLayoutedContainers )
    {
      List<ContainerInfo> containers = new List<ContainerInfo>();
      // The generator is positioned at the realized index and asked for one container. The true
      // argument lets it start on an already realized item, so existing containers can be
      // returned.
      GeneratorPosition generatorPosition = generator.GeneratorPositionFromIndex( realizedIndex );

      using( generator.StartAt( generatorPosition, GeneratorDirection.Forward, true ) )
      {
        UIElement container = GenerateContainer( generator, forceMeasure );
        if( container != null )
        {
          ContainerInfo oldContainer;
          // Removing the reused container from the old list keeps GeneratePage from recycling it.
          if( oldLayoutedContainers.TryGetValue( container, out oldContainer ) )
          {
            oldLayoutedContainers.Remove( oldContainer );
          }

          ContainerInfo newContainerInfo;
          // The collection throws on a duplicate container key, so a container already placed on
          // the new layout is skipped.
          if( !newLayoutedContainers.TryGetValue( container, out newContainerInfo ) )
          {
            ContainerInfo containerInfo = new ContainerInfo( container, realizedIndex );
            containers.Add( containerInfo );
            newLayoutedContainers.Add( containerInfo );
          }
        }
      }

      if( containers.Count > 0 )
      {
        CustomItemContainerGenerator customGenerator = generator as CustomItemContainerGenerator;
        if( customGenerator != null )
        {
          // Sticky headers for the first container get their own generator index, and RelatedTo is
          // set to this item's index. ArrangeOverride uses RelatedTo to keep them on the page even
          // when their own index is out of range.
          foreach( StickyContainerGenerated stickyGenerated in customGenerator.GenerateStickyHeaders( containers[ 0 ].Container, true, false, false ) )
          {
            UIElement stickyContainer = stickyGenerated.StickyContainer as UIElement;
            if( stickyContainer != null )
            {
              ContainerInfo oldSticky;
              if( oldLayoutedContainers.TryGetValue( stickyContainer, out oldSticky ) )
              {
                oldLayoutedContainers.Remove( oldSticky );
              }

              ContainerInfo newSticky;
              if( !newLayoutedContainers.TryGetValue( stickyContainer, out newSticky ) )
              {
                ContainerInfo stickyContainerInfo = new ContainerInfo( stickyContainer, stickyGenerated.Index, realizedIndex );
                containers.Add( stickyContainerInfo );
                newLayoutedContainers.Add( stickyContainerInfo );
              }
            }
          }
        }

        if( containers.Count > 1 )
        {
          // Sorting by realized index puts sticky headers in item order relative to the container
          // that produced them.
          containers.Sort( new ContainerInfoComparer() );
        }
      }

      return containers;
    }

    /// <summary>
    /// Depending on the flag, the container is either marked as a recycling candidate or collapsed.
    /// In both cases, if it has a realized index, that single entry is removed from the generator.
    /// </summary>
    private void RecycleContainer( ICustomItemContainerGenerator generator, UIElement element, int realizedIndex, bool clearContainer = true )
    {
      if( clearContainer == false )
      {
        IDataGridItemContainer dataGridItemContainer = element as IDataGridItemContainer;
        if( dataGridItemContainer != null )
        {
          dataGridItemContainer.IsRecyclingCandidate = true;
        }
      }
      else
      {
        this.ClearContainer( element );
      }

      // Containers that are not associated to an item may have no GeneratedIndex.
      if( ( generator != null ) && ( realizedIndex >= 0 ) )
      {
        try
        {
          GeneratorPosition generatorPosition = generator.GeneratorPositionFromIndex( realizedIndex );
          // Any exception thrown by the removal is swallowed, so the caller's recycling loop goes
          // on with the next container.
          generator.Remove( generatorPosition, 1 );
        }
        catch( Exception )
        {
        }
      }
    }

    private void CleanRecyclingCandidates()
    {
      ( ( CustomItemContainerGenerator )this.CustomItemContainerGenerator ).CleanRecyclingCandidates();
    }

    /// <summary>
    /// Takes the next container from a generator that has already been positioned. Newly realized
    /// containers are added to Children if missing, prepared for their item and measured. Reused
    /// containers are measured again only when forceMeasure is set; otherwise they keep their
    /// previous desired size.
    /// </summary>
    private UIElement GenerateContainer( ICustomItemContainerGenerator generator, bool forceMeasure )
    {
      bool isNewlyRealized;
      UIElement container = ( UIElement )generator.GenerateNext( out isNewlyRealized );

      if( container == null )
        return null;

      if( isNewlyRealized == true )
      {
        IList<UIElement> children = this.Children;

        // A recycled container can still be a child after being collapsed, so the check avoids
        // adding it twice.
        if( !children.Contains( container ) )
        {
          children.Add( container );
        }

        this.PrepareContainer( container );
        MeasureContainer( container );
      }
      else if( forceMeasure == true )
      {
        // When the available size is the same, we don't want to force measuring all containers, since it slows down the whole process 
        // too much for larger data sources. Instead, we force a new measure on all generated containers will a new available size.
        MeasureContainer( container );
      }

      return container;
    }

    private void PrepareContainer( UIElement container )
    {
      // Make sure container visibility is set appropriately.
      container.ClearValue( UIElement.VisibilityProperty );

      // A container with no data provider, an empty provider or null data is left unprepared,
      // though its visibility has already been restored.
      DataItemDataProviderBase providerBase = Xceed.Wpf.DataGrid.CustomItemContainerGenerator.GetDataItemProperty( container );
      if( providerBase == null || providerBase.IsEmpty )
        return;

      object item = providerBase.Data;
      if( item == null )
        return;

      this.ParentDataGridControl.PrepareItemContainer( container, item );
    }

    /// <summary>
    /// Containers are collapsed instead of removed, so they stay in Children and can be reused.
    /// PrepareContainer clears this local value again.
    /// </summary>
    private void ClearContainer( UIElement container )
    {
      container.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Regenerates the page after a scroll, reusing the last measure size without forced measuring.
    /// If the desired size has changed, a full measure is queued; otherwise only an arrange is
    /// queued. With no root context, only the automation peers are invalidated.
    /// </summary>
    private void GeneratePageAndUpdateIScrollInfoValues()
    {
      if( this.CachedRootDataGridContext != null )
      {
        TableViewPage pageInfo = this.GeneratePageAndUpdateIScrollInfoValues( m_lastMeasureAvailableSize, false );
        if( this.GetNewDesiredSize( pageInfo ) != base.DesiredSize )
        {
          this.InvalidateMeasure();
        }
        else
        {
          this.InvalidateArrange();
        }
      }
      else
      {
        this.InvalidateDescendantAutomationPeers();
      }
    }

    /// <summary>
    /// Clamps the vertical offset to the item range, builds the page from that offset or from a
    /// pending bring-into-view index, and then recomputes the extent and viewport widths.
    /// </summary>
    private TableViewPage GeneratePageAndUpdateIScrollInfoValues( Size availableSize, bool forceMeasure )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;

      double verticalOffset = m_verticalOffset;
      // Example: with 10 items, an offset of 12 is clamped to 9, and an offset of -2 is clamped to
      // 0.
      double extentHeight = Math.Max( 0, scrollInfo.ExtentHeight - 1 );
      double correctVerticalOffset = Math.Max( Math.Min( verticalOffset, extentHeight ), 0 );
      if( correctVerticalOffset != verticalOffset )
      {
        this.SetVerticalOffsetCore( correctVerticalOffset );
      }

      // The offset is truncated to an item index, so 3.7 starts the page at item 3.
      int startIndex = ( int )m_verticalOffset;
      TableViewPage pageInfo = TableViewPage.Empty;
      if( m_indexToBringIntoView < 0 )
      {
        pageInfo = GeneratePage( startIndex, availableSize.Height, forceMeasure );
      }
      else if( m_indexToBringIntoView <= ( int )extentHeight )
      {
        pageInfo = GeneratePage( m_indexToBringIntoView, availableSize.Height, forceMeasure );
      }

      // The extent is the widest cached container or the synchronized width, whichever is larger.
      // With unlimited available width the viewport equals the extent; otherwise the viewport is
      // the extent capped at the available width.
      m_extentWidth = Math.Max( GetMaxDesiredWidth(), GetSynchronizedExtentWidth() );
      m_viewportWidth = ( Double.IsInfinity( availableSize.Width ) ) ? m_extentWidth : Math.Min( m_extentWidth, availableSize.Width );

      if( pageInfo != TableViewPage.Empty )
      {
        // The offset snaps to the page's first item, which may be a bring-into-view index rather
        // than the requested offset.
        this.SetVerticalOffsetCore( pageInfo.InnerPage.Start );
      }

      this.InvalidateScrollInfo();
      this.InvalidateDescendantAutomationPeers();

      return pageInfo;
    }

    private void ScrollByHorizontalOffset( double offset )
    {
      this.ScrollToHorizontalOffset( this.ScrollInfo.HorizontalOffset + offset );
    }

    /// <summary>
    /// Offsets are clamped to 0..ExtentWidth. Example: with an extent of 800, a request for 900
    /// becomes 800. No change means no invalidation; otherwise only arrange and the scroll owner
    /// are refreshed, because horizontal scrolling never regenerates the page.
    /// </summary>
    private void ScrollToHorizontalOffset( double offset )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;

      double extentWidth = Math.Max( scrollInfo.ExtentWidth, 0 );

      offset = Math.Max( offset, 0 );
      offset = Math.Min( offset, extentWidth );

      if( scrollInfo.HorizontalOffset == offset )
        return;

      m_horizontalOffset = offset;

      this.InvalidateArrange();
      this.InvalidateScrollInfo();
    }

    private void ScrollByVerticalOffset( double offset )
    {
      this.ScrollToVerticalOffset( this.ScrollInfo.VerticalOffset + offset );
    }

    /// <summary>
    /// The vertical offset is clamped to the range 0..ItemCount-1 before the page is regenerated.
    /// An unchanged offset returns without doing any work.
    /// </summary>
    private void ScrollToVerticalOffset( double offset )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;

      double extentHeight = Math.Max( scrollInfo.ExtentHeight - 1, 0 );

      offset = Math.Max( offset, 0 );
      offset = Math.Min( offset, extentHeight );

      if( scrollInfo.VerticalOffset == offset )
        return;

      this.SetVerticalOffsetCore( offset );

      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    private void SetVerticalOffsetCore( double offset )
    {
      m_verticalOffset = offset;
    }

    /// <summary>
    /// Interlocked.Exchange both takes the registered action and clears the field, so each
    /// registration is posted at most once. Posting it at Loaded priority means it runs after
    /// pending layout work on the dispatcher.
    /// </summary>
    private void InvalidatePrintPage()
    {
      Action invalidatePrintPage = Interlocked.Exchange<Action>( ref m_invalidatePrintPage, null );
      if( invalidatePrintPage == null )
        return;

      this.Dispatcher.BeginInvoke( invalidatePrintPage, DispatcherPriority.Loaded );
    }

    bool IScrollInfo.CanHorizontallyScroll { get; set; }

    bool IScrollInfo.CanVerticallyScroll { get; set; }

    /// <summary>
    /// Vertical scrolling counts items, so the extent is the generator's item count. It is 0 when
    /// there is no root context.
    /// </summary>
    double IScrollInfo.ExtentHeight {
      get {
        return ( this.CachedRootDataGridContext != null ) ? this.CustomItemContainerGenerator.ItemCount : 0;
      }
    }

    double IScrollInfo.ExtentWidth {
      get {
        return m_extentWidth;
      }
    }

    double IScrollInfo.HorizontalOffset {
      get {
        return m_horizontalOffset;
      }
    }

    void IScrollInfo.SetHorizontalOffset( double offset )
    {
      if( offset == m_horizontalOffset )
        return;

      this.ScrollToHorizontalOffset( offset );
    }

    ScrollViewer IScrollInfo.ScrollOwner {
      get {
        return m_scrollOwner;
      }
      set {
        m_scrollOwner = value;
      }
    }

    double IScrollInfo.VerticalOffset {
      get {
        return m_verticalOffset;
      }
    }

    void IScrollInfo.SetVerticalOffset( double offset )
    {
      if( offset == m_verticalOffset )
        return;

      this.ScrollToVerticalOffset( offset );
    }

    /// <summary>
    /// Reports the last page's length in items, never less than 1. When the page's content is
    /// taller than the viewport height it was built for, one item is subtracted. PageUp uses this
    /// value as its step.
    /// </summary>
    double IScrollInfo.ViewportHeight {
      get {
        if( m_lastGeneratedPage == TableViewPage.Empty )
          return 0;

        TableViewPageInfo innerPageInfo = m_lastGeneratedPage.InnerPage;
        double viewportHeight = m_lastGeneratedPage.ViewportHeight;

        if( innerPageInfo.Size > viewportHeight )
        {
          return Math.Max( 1, innerPageInfo.Length - 1 );
        }

        return Math.Max( 1, innerPageInfo.Length );
      }
    }

    double IScrollInfo.ViewportWidth {
      get {
        return m_viewportWidth;
      }
    }

    void IScrollInfo.LineDown()
    {
      this.ScrollByVerticalOffset( 1 );
    }

    void IScrollInfo.LineLeft()
    {
      // Horizontal line steps are 16 pixels. Mouse wheel steps multiply 16 by the system's
      // wheel-scroll line count.
      this.ScrollByHorizontalOffset( -( 16 ) );
    }

    void IScrollInfo.LineRight()
    {
      this.ScrollByHorizontalOffset( 16 );
    }

    void IScrollInfo.LineUp()
    {
      this.ScrollByVerticalOffset( -1 );
    }

    void IScrollInfo.MouseWheelDown()
    {
      // Vertical wheel steps move by the system's wheel-scroll line count, measured in items.
      this.ScrollByVerticalOffset( SystemParameters.WheelScrollLines );
    }

    void IScrollInfo.MouseWheelLeft()
    {
      this.ScrollByHorizontalOffset( SystemParameters.WheelScrollLines * 16 * -1 );
    }

    void IScrollInfo.MouseWheelRight()
    {
      this.ScrollByHorizontalOffset( SystemParameters.WheelScrollLines * 16 );
    }

    void IScrollInfo.MouseWheelUp()
    {
      this.ScrollByVerticalOffset( SystemParameters.WheelScrollLines * -1 );
    }

    /// <summary>
    /// The next page starts at the item after the current page's last item. Example: a page
    /// covering 0..9 moves the offset to 10, and regeneration clamps it if that is past the end.
    /// </summary>
    void IScrollInfo.PageDown()
    {
      if( m_lastGeneratedPage == TableViewPage.Empty )
        return;

      this.SetVerticalOffsetCore( m_lastGeneratedPage.InnerPage.End + 1 );
      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    void IScrollInfo.PageLeft()
    {
      this.ScrollByHorizontalOffset( this.ScrollInfo.ViewportWidth * -1 );
    }

    /// <summary>
    /// Holds the containers of the last generated page plus the preserved detached ones, keyed by
    /// container. GeneratePage rebuilds it, and arrange and printing read it.
    /// </summary>
    private readonly ContainerInfoCollection m_layoutedContainers = new ContainerInfoCollection();

    /// <summary>
    /// Moves one viewport to the right. The minimum page-right offset found among the print
    /// elements limits the move, and every element then gets a compensation offset stored on both
    /// itself and its data grid context.
    /// </summary>
    void IScrollInfo.PageRight()
    {
      IScrollInfo scrollInfo = this.ScrollInfo;

      // Calculate the minimum of each right edge of every detail view. If any of the containers ends up being too far to the right
      // when we increase the offset by ViewportWidth, this allows us to take that into account.
      Dictionary<string, double> rightOffsets = new Dictionary<string, double>();

      double defaultPageRightOffset = scrollInfo.HorizontalOffset + scrollInfo.ViewportWidth;

      foreach( var printInfo in GetPrintElements() )
      {
        double pageRightOffset = printInfo.GetPageRightOffset( scrollInfo.HorizontalOffset, scrollInfo.ViewportWidth );
        DataGridContext dgContext = DataGridControl.GetDataGridContext( ( DependencyObject )printInfo );
        string dgContextName = ( dgContext.SourceDetailConfiguration == null ) ? String.Empty : dgContext.SourceDetailConfiguration.RelationName;

        double existingRightOffset;
        if( rightOffsets.TryGetValue( dgContextName, out existingRightOffset ) == false )
        {
          // First time we are seeing this DataGridContext, simply set the value.
          rightOffsets.Add( dgContextName, pageRightOffset );
        }
        else if( pageRightOffset != existingRightOffset )
        {
          // We've added this DataGridContext before, keep the smallest right offset found for it.
          rightOffsets[ dgContextName ] = Math.Min( existingRightOffset, pageRightOffset );
        }
      }

      // When no print elements exist, or every right offset is infinite, the move falls back to
      // one full viewport width.
      double maximumHorizontalOffset = ( rightOffsets.Count > 0 ) ? rightOffsets.Values.Min() : defaultPageRightOffset;
      if( Double.IsPositiveInfinity( maximumHorizontalOffset ) )
      {
        maximumHorizontalOffset = defaultPageRightOffset;
      }

      foreach( DependencyObject dependencyObject in GetPrintElements() )
      {
        DataGridContext dgContext = DataGridControl.GetDataGridContext( dependencyObject );
        string dgContextName = ( dgContext.SourceDetailConfiguration == null ) ? String.Empty : dgContext.SourceDetailConfiguration.RelationName;

        double rightOffset;
        if( rightOffsets.TryGetValue( dgContextName, out rightOffset ) == true )
        {
          // The gap between the chosen offset and this context's right offset (capped at the
          // chosen offset) is added to the compensation already stored on the element.
          double compensationOffset = TableView.GetCompensationOffset( dependencyObject ) + ( maximumHorizontalOffset - Math.Min( rightOffset, maximumHorizontalOffset ) );
          TableView.SetCompensationOffset( dependencyObject, compensationOffset );
          TableView.SetCompensationOffset( DataGridControl.GetDataGridContext( dependencyObject ), compensationOffset );
        }
      }

      this.ScrollToHorizontalOffset( maximumHorizontalOffset );
    }

    /// <summary>
    /// Example: with offset 20 and a viewport height of 9 items, the new offset is 11. The step
    /// uses the current page's item count, not the size of the page above, and the result never
    /// drops below 0.
    /// </summary>
    void IScrollInfo.PageUp()
    {
      if( m_lastGeneratedPage == TableViewPage.Empty )
        return;

      IScrollInfo scrollInfo = this.ScrollInfo;

      double offset = Math.Max( 0, scrollInfo.VerticalOffset - scrollInfo.ViewportHeight );
      this.SetVerticalOffsetCore( offset );

      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    /// <summary>
    /// Two rectangles are built: visualBounds is the rectangle in this panel's coordinates, used
    /// for the vertical check. The returned rectangle is in the container's coordinates and is used
    /// for the horizontal check.
    /// </summary>
    Rect IScrollInfo.MakeVisible( Visual visual, Rect rectangle )
    {
      UIElement container = DataGridItemsHost.GetItemsHostContainerFromElement( this, visual );
      if( container != null )
      {
        Rect visualBounds = visual.TransformToAncestor( this ).TransformBounds( rectangle );
        rectangle = visual.TransformToAncestor( container ).TransformBounds( rectangle );

        // A rectangle above or below the rendered area makes the container's item the start of the
        // next page.
        if( ( visualBounds.Bottom > this.RenderSize.Height ) || ( visualBounds.Top < 0 ) )
        {
          ICustomItemContainerGenerator generator = this.CustomItemContainerGenerator;
          if( generator != null )
          {
            int itemIndex = generator.GetRealizedIndexForContainer( container );
            if( itemIndex >= 0 )
            {
              ( ( ICustomVirtualizingPanel )this ).BringIntoView( itemIndex );
            }
          }
        }
      }

      IScrollInfo scrollInfo = this.ScrollInfo;
      if( rectangle.Left < scrollInfo.HorizontalOffset )
      {
        this.ScrollToHorizontalOffset( rectangle.Left );
      }
      else if( rectangle.Right > ( scrollInfo.HorizontalOffset + scrollInfo.ViewportWidth ) )
      {
        this.ScrollToHorizontalOffset( Math.Min( rectangle.Left, rectangle.Right - scrollInfo.ViewportWidth ) );
      }

      return rectangle;
    }

    /// <summary>
    /// No deferral object is returned to the caller.
    /// </summary>
    IDisposable IDeferableScrollInfoRefresh.DeferScrollInfoRefresh( Orientation orientation )
    {
      return null;
    }

    AutoScroller IAutoScrollerProvider.CreateAutoScroller( ScrollViewer scrollViewer )
    {
      return new PrintTableViewAutoScroller( scrollViewer, this );
    }

    /// <summary>
    /// Every print element adjusts its visibility to the horizontal slice shown by the current
    /// offset and viewport width. RestorePage undoes this.
    /// </summary>
    void IPrintPageInit.PreparePage()
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      double horizontalOffset = scrollInfo.HorizontalOffset;
      double viewportWidth = scrollInfo.ViewportWidth;

      foreach( IPrintInfo printInfo in this.GetPrintElements() )
      {
        printInfo.UpdateElementVisibility( horizontalOffset, viewportWidth );
      }
    }

    void IPrintPageInit.RestorePage()
    {
      foreach( IPrintInfo printInfo in this.GetPrintElements() )
      {
        printInfo.RestoreElementVisibility();
      }
    }

    /// <summary>
    /// Returns as soon as no realized item is an EmptyDataItem placeholder. Otherwise an exit
    /// action is registered once and handed to DoEvents together with the retrieval timeout.
    /// GeneratePage posts that action through InvalidatePrintPage, and the loop checks again each
    /// time DoEvents returns true.
    /// </summary>
    void IPrintPageInit.UpdatePage()
    {
      CustomItemContainerGenerator generator = this.CustomItemContainerGenerator as CustomItemContainerGenerator;
      if( generator == null )
        return;

      DataGridControl dataGridControl = this.ParentDataGridControl;
      if( dataGridControl == null )
        return;

      // Wait while there are still some items that are not loaded yet.
      TimeSpan timeOut = dataGridControl.AsyncDataRetrievalTimeout;
      do
      {
        if( !generator.RealizedItems.Any( item => item is EmptyDataItem ) )
          return;

        if( m_invalidatePrintPage == null )
        {
          m_invalidatePrintPage = DispatcherHelper.RegisterExitAction();
        }
      }
      while( DispatcherHelper.DoEvents( m_invalidatePrintPage, timeOut ) );

      // Reached only when DoEvents returns false while placeholders remain.
      throw new TimeoutException( "Failed to update the page in the allotted time." );
    }

    /// <summary>
    /// Yields lazily, in layout-collection order, only the laid-out containers that implement
    /// IPrintInfo.
    /// </summary>
    private IEnumerable<IPrintInfo> GetPrintElements()
    {
      foreach( UIElement element in this.GetLayoutedContainers() )
      {
        IPrintInfo printInfo = element as IPrintInfo;
        if( printInfo != null )
        {
          yield return printInfo;
        }
      }
    }

    /// <summary>
    /// Empty until the first successful generation; several scroll members return early while it is
    /// Empty.
    /// </summary>
    private TableViewPage m_lastGeneratedPage = TableViewPage.Empty;

    // Keep track of the different widths of the different detail levels, indexed by DataGridContextName.
    private readonly Dictionary<string, double> m_cachedContainerDesiredWidth = new Dictionary<string, double>();
    /// <summary>
    /// Holds the widths reported by PassiveLayoutDecorator.RealDesiredSize for each context. These
    /// are used wherever the natural width comes out as zero.
    /// </summary>
    private readonly Dictionary<string, double> m_cachedContainerRealDesiredWidth = new Dictionary<string, double>();
    /// <summary>
    /// Names of contexts whose column stretching has already been calculated in the current measure
    /// pass.
    /// </summary>
    private readonly HashSet<string> m_autoWidthCalculatedDataGridContextList = new HashSet<string>();

    /// <summary>
    /// Links a container to its generator realized index. RelatedTo is the index of the item that a
    /// sticky header belongs to, and -1 for ordinary containers.
    /// </summary>
    private sealed class ContainerInfo
    {
      internal ContainerInfo( UIElement container, int index )
        : this( container, index, -1 ) { }

      internal ContainerInfo( UIElement container, int index, int relatedTo )
      {
        if( container == null )
          throw new ArgumentNullException( "container" );

        this.Container = container;
        this.Index = index;
        this.RelatedTo = relatedTo;
      }

      internal UIElement Container { get; private set; }
      internal int Index { get; private set; }
      internal int RelatedTo { get; private set; }
    }

    /// <summary>
    /// Keyed by container, so each container appears at most once. Add throws when the container is
    /// already present, which is why callers check with TryGetValue first.
    /// </summary>
    private sealed class ContainerInfoCollection : ICollection<ContainerInfo>
    {
      public int Count {
        get {
          return m_collection.Count;
        }
      }

      bool ICollection<ContainerInfo>.IsReadOnly {
        get {
          return false;
        }
      }

      /// <summary>
      /// Matches only when the stored entry for the container is this same ContainerInfo instance,
      /// not just an entry for the same container. Remove follows the same rule.
      /// </summary>
      public bool Contains( ContainerInfo item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        ContainerInfo containerInfo;
        return ( m_collection.TryGetValue( item.Container, out containerInfo ) && ( item == containerInfo ) );
      }

      public void Add( ContainerInfo item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        m_collection.Add( item.Container, item );
      }

      public void Clear()
      {
        m_collection.Clear();
      }

      public bool Remove( ContainerInfo item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        ContainerInfo containerInfo;
        if( !m_collection.TryGetValue( item.Container, out containerInfo ) || ( item != containerInfo ) )
          return false;

        m_collection.Remove( item.Container );
        return true;
      }

      public bool TryGetValue( UIElement container, out ContainerInfo containerInfo )
      {
        if( container != null )
          return m_collection.TryGetValue( container, out containerInfo );

        containerInfo = null;
        return false;
      }

      public void CopyTo( ContainerInfo[] array, int index )
      {
        m_collection.Values.CopyTo( array, index );
      }

      public IEnumerator<ContainerInfo> GetEnumerator()
      {
        return m_collection.Values.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }

      private readonly Dictionary<UIElement, ContainerInfo> m_collection = new Dictionary<UIElement, ContainerInfo>();
    }

    private sealed class ContainerInfoComparer : IComparer<ContainerInfo>
    {
      /// <summary>
      /// Orders entries by ascending realized index.
      /// </summary>
      public int Compare( ContainerInfo x, ContainerInfo y )
      {
        return ( x.Index - y.Index );
      }
    }

    private double m_horizontalOffset;
    private double m_verticalOffset;
    private double m_viewportWidth;
    private double m_extentWidth;
    /// <summary>
    /// Holds the exit action that UpdatePage registers while waiting for data. It is null when no
    /// wait is pending.
    /// </summary>
    private Action m_invalidatePrintPage;
    /// <summary>
    /// -1 means no pending request. ArrangeOverride resets it to -1 after each arrange.
    /// </summary>
    private int m_indexToBringIntoView = -1;
    private ScrollViewer m_scrollOwner;
    /// <summary>
    /// The size from the last MeasureOverride. Row auto-width measuring and scroll-driven
    /// regeneration both reuse it.
    /// </summary>
    private Size m_lastMeasureAvailableSize;
  }
}
