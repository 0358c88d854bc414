/*
 * Walks a WPF ScrollViewer one viewport-sized page at a time in a two-level order, so a caller can
 * step through a scrolled view as a grid of pages. Moves go along a "first" direction until it can
 * advance no further. Then the first direction returns to its start and the "second" direction
 * advances one page. PagePrintOrder decides whether the first direction is horizontal or vertical
 * by rebinding a set of delegates. Three counters record the current page: the index along each
 * direction, plus a linear index that changes by one per move. Every page scroll raises Scrolled.
 */
using System;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.Print
{
  internal class AutoScroller
  {
    /// <summary>
    /// The order defaults to Horizontal and the delegates are bound here, so every Can/Move/Get
    /// method works right after construction.
    /// </summary>
    public AutoScroller( ScrollViewer scrollViewer )
    {
      if( scrollViewer == null )
      {
        throw new ArgumentNullException( "scrollViewer" );
      }

      m_scrollViewer = scrollViewer;
      m_pagePrintOrder = PagePrintOrder.Horizontal;
      this.UpdateDelegates( m_pagePrintOrder );
    }

    public PagePrintOrder PagePrintOrder
    {
      get
      {
        return m_pagePrintOrder;
      }

      set
      {
        // Swapping axes mid-walk would make the counters describe the wrong directions, so the
        // change is refused while either directional counter is above zero. After Home, both
        // counters are zero and the order can change again. LinearPosition is not checked.
        if( this.FirstDirectionPosition > 0 || this.SecondDirectionPosition > 0 )
          throw new InvalidOperationException( "An attempt was made to change the PagePrintOrder while printing is in progress." );

        if( value == m_pagePrintOrder )
          return;

        // Delegates are rebound before the field is stored. A value matching neither case leaves
        // the previous delegates in place but is still stored.
        this.UpdateDelegates( value );
        m_pagePrintOrder = value;
      }
    }

    private PagePrintOrder m_pagePrintOrder;

    public event EventHandler Scrolled;

    /// <summary>
    /// Raised once per individual scroll, including jumps to a start edge, so a MoveNext that wraps
    /// to the next row or column raises it twice.
    /// </summary>
    protected virtual void OnScrolled()
    {
      if( this.Scrolled != null )
      {
        this.Scrolled( this, EventArgs.Empty );
      }
    }

    public virtual bool CanScrollLeft()
    {
      return ( m_scrollViewer.HorizontalOffset > 0 );
    }

    public virtual bool CanScrollRight()
    {
      // The last page is reached when the viewport's far edge touches the extent. For example,
      // offset 800, viewport 400 and extent 1200 give 1200 < 1200, which is false.
      return ( ( m_scrollViewer.HorizontalOffset + m_scrollViewer.ViewportWidth ) < m_scrollViewer.ExtentWidth );
    }

    public virtual bool CanScrollUp()
    {
      return ( m_scrollViewer.VerticalOffset > 0 );
    }

    public virtual bool CanScrollDown()
    {
      return ( ( m_scrollViewer.VerticalOffset + m_scrollViewer.ViewportHeight ) < m_scrollViewer.ExtentHeight );
    }


    public int FirstDirectionPosition { get; private set; }
    public int SecondDirectionPosition { get; private set; }
    public int LinearPosition { get; private set; }

    /// <summary>
    /// Returns false only when neither direction can advance, which is the last page of the grid.
    /// </summary>
    public bool CanMoveNext()
    {
      return ( m_canMoveForwardInFirstDirectionDelegate() || m_canMoveForwardInSecondDirectionDelegate() );
    }

    public bool CanMovePrevious()
    {
      return ( m_canMoveBackwardInFirstDirectionDelegate() || m_canMoveBackwardInSecondDirectionDelegate() );
    }

    public bool MoveNext()
    {
        if ( !this.CanMoveNext() )
            return false;

      // Example in Horizontal order with 3 pages across and 2 down: the (first, second) positions
      // run (0,0), (1,0), (2,0). The next call scrolls back to the left edge and down once, giving
      // (0,1) with linear position 3.
      if( m_canMoveForwardInFirstDirectionDelegate() )
      {
        m_moveForwardInFirstDirectionDelegate();
        this.FirstDirectionPosition++;
      }
      else
      {
        m_moveToFirstDirectionStart();
        this.FirstDirectionPosition = 0;

        m_moveForwardInSecondDirectionDelegate();
        this.SecondDirectionPosition++;
      }

      this.LinearPosition++;
      return true;
    }

    public bool MovePrevious()
    {
        if ( !this.CanMovePrevious() )
            return false;

      // This mirrors MoveNext. Stepping back from the start of a row moves up one row, then
      // scrolls forward to that row's last page so FirstDirectionPosition holds its end index
      // again. From (0,1), linear 3, the loop scrolls right twice and reaches (2,0), linear 2.
      if( m_canMoveBackwardInFirstDirectionDelegate() )
      {
        m_moveBackwardInFirstDirectionDelegate();
        this.FirstDirectionPosition--;
      }
      else
      {
        m_moveBackwardInSecondDirectionDelegate();
        this.SecondDirectionPosition--;

        while( m_canMoveForwardInFirstDirectionDelegate() )
        {
          m_moveForwardInFirstDirectionDelegate();
          this.FirstDirectionPosition++;
        }
      }

      this.LinearPosition--;
      return true;
    }

    /// <summary>
    /// Returns true only if at least one page was advanced, so calling it on the last page returns
    /// false.
    /// </summary>
    public bool End()
    {
      bool returnValue = false;
      while( this.MoveNext() )
      {
        returnValue = true;
      }

      return returnValue;
    }

    public bool Home()
    {
        // Returns false at the origin without scrolling. Otherwise it jumps both axes with one
        // scroll each and zeros all counters directly, rather than stepping back page by page.
        if ( !this.CanMovePrevious() )
            return false;

        m_moveToFirstDirectionStart();
        this.FirstDirectionPosition = 0;

        m_moveToSecondDirectionStart();
        this.SecondDirectionPosition = 0;

        this.LinearPosition = 0;

      return true;
    }

    /// <summary>
    /// Walks one page per step toward the target. It returns false if the grid ran out first,
    /// leaving the scroller on the last page reached. A negative target stops at the origin, and a
    /// target past the end stops on the last page.
    /// </summary>
    public bool MoveToLinearPosition( int linearPosition )
    {
        if ( this.LinearPosition == linearPosition )
            return true;

        bool returnValue = true;

        if( this.LinearPosition < linearPosition )
        {
          // Checking returnValue ends the loop on the first failed move; otherwise LinearPosition
          // would never reach the target and the loop would spin.
          while( ( this.LinearPosition < linearPosition ) && returnValue )
          {
            returnValue = this.MoveNext();
          }
        }
        else
        {
          while( ( this.LinearPosition > linearPosition ) && returnValue )
          {
            returnValue = this.MovePrevious();
          }
        }

        return returnValue;
    }

    /// <summary>
    /// These getters report measurements in the current order's terms; in Vertical order, "first"
    /// means height and "second" means width.
    /// </summary>
    public double GetFirstDirectionExtentDimension()
    {
      return m_getFirstDirectionExtentDimension();
    }

    public double GetSecondDirectionExtentDimension()
    {
      return m_getSecondDirectionExtentDimension();
    }

    public double GetFirstDirectionViewportDimension()
    {
      return m_getFirstDirectionViewportDimension();
    }

    public double GetSecondDirectionViewportDimension()
    {
      return m_getSecondDirectionViewportDimension();
    }

    public double GetFirstDirectionOffset()
    {
      return m_getFirstDirectionOffset();
    }

    public double GetSecondDirectionOffset()
    {
      return m_getSecondDirectionOffset();
    }

    #region Private Delegates and Methods

    private delegate bool CanMoveDelegate();
    private delegate double GetDimensionDelegate();
    private delegate int GetPositionDelegate();
    private delegate void MoveDelegate();

    /// <summary>
    /// The two cases are exact mirrors: each first/second pair of delegates swaps between the
    /// horizontal and vertical members. It is called only from the constructor and the
    /// PagePrintOrder setter.
    /// </summary>
    private void UpdateDelegates( PagePrintOrder pagePrintOrder )
    {
      switch( pagePrintOrder )
      {
        case PagePrintOrder.Horizontal:
          m_moveForwardInFirstDirectionDelegate = this.ScrollRight;
          m_moveForwardInSecondDirectionDelegate = this.ScrollDown;
          m_moveBackwardInFirstDirectionDelegate = this.ScrollLeft;
          m_moveBackwardInSecondDirectionDelegate = this.ScrollUp;
          m_moveToFirstDirectionStart = this.ScrollToLeftEnd;
          m_moveToSecondDirectionStart = this.ScrollToTop;
          m_canMoveForwardInFirstDirectionDelegate = this.CanScrollRight;
          m_canMoveForwardInSecondDirectionDelegate = this.CanScrollDown;
          m_canMoveBackwardInFirstDirectionDelegate = this.CanScrollLeft;
          m_canMoveBackwardInSecondDirectionDelegate = this.CanScrollUp;
          m_getFirstDirectionExtentDimension = this.GetExtentWidth;
          m_getSecondDirectionExtentDimension = this.GetExtentHeight;
          m_getFirstDirectionViewportDimension = this.GetViewportWidth;
          m_getSecondDirectionViewportDimension = this.GetViewportHeight;
          m_getFirstDirectionOffset = this.GetHorizontalOffset;
          m_getSecondDirectionOffset = this.GetVerticalOffset;
          break;

        case PagePrintOrder.Vertical:
          m_moveForwardInFirstDirectionDelegate = this.ScrollDown;
          m_moveForwardInSecondDirectionDelegate = this.ScrollRight;
          m_moveBackwardInFirstDirectionDelegate = this.ScrollUp;
          m_moveBackwardInSecondDirectionDelegate = this.ScrollLeft;
          m_moveToFirstDirectionStart = this.ScrollToTop;
          m_moveToSecondDirectionStart = this.ScrollToLeftEnd;
          m_canMoveForwardInFirstDirectionDelegate = this.CanScrollDown;
          m_canMoveForwardInSecondDirectionDelegate = this.CanScrollRight;
          m_canMoveBackwardInFirstDirectionDelegate = this.CanScrollUp;
          m_canMoveBackwardInSecondDirectionDelegate = this.CanScrollLeft;
          m_getFirstDirectionExtentDimension = this.GetExtentHeight;
          m_getSecondDirectionExtentDimension = this.GetExtentWidth;
          m_getFirstDirectionViewportDimension = this.GetViewportHeight;
          m_getSecondDirectionViewportDimension = this.GetViewportWidth;
          m_getFirstDirectionOffset = this.GetVerticalOffset;
          m_getSecondDirectionOffset = this.GetHorizontalOffset;
          break;
      }
    }

    private void ScrollRight()
    {
      // Page commands move the viewer by about one viewport, which is what makes each move
      // correspond to one printed page.
      m_scrollViewer.PageRight();
      this.OnScrolled();
    }

    private void ScrollLeft()
    {
      m_scrollViewer.PageLeft();
      this.OnScrolled();
    }

    private void ScrollUp()
    {
      m_scrollViewer.PageUp();
      this.OnScrolled();
    }

    private void ScrollDown()
    {
      m_scrollViewer.PageDown();
      this.OnScrolled();
    }

    private void ScrollToLeftEnd()
    {
      // Used both when a row or column wraps in MoveNext and in Home, so the first direction
      // restarts at offset zero.
      m_scrollViewer.ScrollToLeftEnd();
      this.OnScrolled();
    }

    private void ScrollToTop()
    {
      m_scrollViewer.ScrollToTop();
      this.OnScrolled();
    }

    /// <summary>
    /// Raw viewer values, exposed through the direction-neutral Get...Offset methods once
    /// UpdateDelegates has bound them.
    /// </summary>
    private double GetVerticalOffset()
    {
      return m_scrollViewer.VerticalOffset;
    }

    private double GetHorizontalOffset()
    {
      return m_scrollViewer.HorizontalOffset;
    }

    private double GetViewportHeight()
    {
      return m_scrollViewer.ViewportHeight;
    }

    private double GetViewportWidth()
    {
      return m_scrollViewer.ViewportWidth;
    }

    private double GetExtentHeight()
    {
      return m_scrollViewer.ExtentHeight;
    }

    private double GetExtentWidth()
    {
      return m_scrollViewer.ExtentWidth;
    }

    #endregion

    #region Private / Internal Properties

    /// <summary>
    /// The viewer's offsets decide whether a move is possible, while the three position counters
    /// are kept separately; they change only through this class's Move and Home methods.
    /// </summary>
    private readonly ScrollViewer m_scrollViewer;

    // Scrolling direction delegates
    private MoveDelegate m_moveForwardInFirstDirectionDelegate;
    private MoveDelegate m_moveForwardInSecondDirectionDelegate;
    private MoveDelegate m_moveBackwardInFirstDirectionDelegate;
    private MoveDelegate m_moveBackwardInSecondDirectionDelegate;
    private MoveDelegate m_moveToFirstDirectionStart;
    private MoveDelegate m_moveToSecondDirectionStart;
    /// <summary>
    /// The can-move delegates read live viewer offsets on every call, so MoveNext and MovePrevious
    /// call them again after CanMoveNext or CanMovePrevious rather than caching a result.
    /// </summary>
    private CanMoveDelegate m_canMoveForwardInFirstDirectionDelegate;
    private CanMoveDelegate m_canMoveForwardInSecondDirectionDelegate;
    private CanMoveDelegate m_canMoveBackwardInFirstDirectionDelegate;
    private CanMoveDelegate m_canMoveBackwardInSecondDirectionDelegate;
    private GetDimensionDelegate m_getFirstDirectionExtentDimension;
    private GetDimensionDelegate m_getSecondDirectionExtentDimension;
    private GetDimensionDelegate m_getFirstDirectionViewportDimension;
    private GetDimensionDelegate m_getSecondDirectionViewportDimension;
    private GetDimensionDelegate m_getFirstDirectionOffset;
    private GetDimensionDelegate m_getSecondDirectionOffset;

    #endregion
  }
}
