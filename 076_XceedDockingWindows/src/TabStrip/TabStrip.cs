/*
 * Lays out, paints and routes mouse input for a row or column of tabs, with close, scroll and
 * drop-down buttons reserved at the far end of the strip. Most property setters call
 * InvalidateLayout, which clears m_layoutValid and requests a repaint. OnPaint then runs
 * UpdateLayout, which rebuilds m_displayRectangle, reserves room for buttons and margins, and
 * fills m_layoutInfos with one bounds rectangle per laid-out tab according to FitMode. In Scroll
 * mode, painting and hit testing are shifted by m_scrollOffset, which is kept between
 * m_scrollMinValue and 0. Mouse events are hit-tested against that layout and forwarded, in
 * tab-local coordinates, to the capturing tab or the tab under the pointer; dragging a tab over
 * another one reorders the collection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.DockingWindows.TabStrip
{
  /// <summary>
  /// Marked with ToolboxItem(false) so the control does not appear in the designer toolbox.
  /// </summary>
  [
  ToolboxItem( false ),
  ]
  internal class TabStrip : Control
  {
    /// <summary>
    /// Sets up painting styles, creates the two collections with this strip as owner, and prepares
    /// the four child buttons: fixed size, hidden, same render style, parented to the strip and
    /// wired to their MouseUp handlers.
    /// </summary>
    public TabStrip()
    {
      // Double buffering together with UserPaint and AllPaintingInWmPaint makes OnPaint draw
      // everything, including the background, into an off-screen buffer, so repeated invalidations
      // during scrolling and dragging do not flicker.
      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.UserPaint, true );
      this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );

      // Both collections receive the strip as their constructor argument; m_tabs is what Tabs
      // returns, and m_layoutInfos holds the bounds computed by the layout pass.
      m_tabs = new TabCollection( this );
      m_layoutInfos = new TabLayoutInfoCollection( this );

      // Every button starts hidden; ShowOrHideButtons decides at layout time which ones become
      // visible and where they sit.
      m_closeButton.Size = ButtonSize;
      m_closeButton.Visible = false;
      m_closeButton.Style = this.Style;
      m_closeButton.Parent = this;
      m_closeButton.MouseUp += new MouseEventHandler( this.m_closeButton_MouseUp );

      m_nextScrollButton.Size = ButtonSize;
      m_nextScrollButton.Visible = false;
      m_nextScrollButton.Style = this.Style;
      // The two scroll buttons are set up identically except for this flag, which is false here
      // and true for m_previousScrollButton.
      m_nextScrollButton.PreviousScrollButtonDirection = false;
      m_nextScrollButton.Parent = this;
      m_nextScrollButton.MouseUp += new MouseEventHandler( this.m_nextScrollButton_MouseUp );

      m_dropDownButton.Size = ButtonSize;
      m_dropDownButton.Visible = false;
      m_dropDownButton.Parent = this;
      m_dropDownButton.Style = this.Style;
      m_dropDownButton.MouseUp +=new MouseEventHandler( this.m_dropDownButton_MouseUp );
      m_previousScrollButton.Size = ButtonSize;
      m_previousScrollButton.Visible = false;
      m_previousScrollButton.Style = this.Style;
      m_previousScrollButton.PreviousScrollButtonDirection = true;
      m_previousScrollButton.Parent = this;
      m_previousScrollButton.MouseUp +=new MouseEventHandler( this.m_previousScrollButton_MouseUp );

      // The Closing handler detects a click on the drop-down button that closes the open menu, so
      // the MouseUp that follows does not immediately reopen it.
      m_contextMenu.Closing += new ToolStripDropDownClosingEventHandler( this.m_contextMenu_Closing );
    }


    /// <summary>
    /// On disposing, each child button has its MouseUp handler removed, is disposed and its field
    /// is set to null, so a second call skips it; the context menu only has its Closing handler
    /// removed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if( disposing == true )
      {
        if( m_closeButton != null )
        {
          m_closeButton.MouseUp -= new MouseEventHandler( this.m_closeButton_MouseUp );

          m_closeButton.Dispose();
          m_closeButton = null;
        }

        if( m_previousScrollButton != null )
        {
          m_previousScrollButton.MouseUp -= new MouseEventHandler( this.m_previousScrollButton_MouseUp );

          m_previousScrollButton.Dispose();
          m_previousScrollButton = null;
        }

        if( m_nextScrollButton != null )
        {
          m_nextScrollButton.MouseUp -= new MouseEventHandler( this.m_nextScrollButton_MouseUp );

          m_nextScrollButton.Dispose();
          m_nextScrollButton = null;
        }

        if( m_dropDownButton != null )
        {
          m_dropDownButton.MouseUp -= new MouseEventHandler( this.m_dropDownButton_MouseUp );

          m_dropDownButton.Dispose();
          m_dropDownButton = null;
        }

        m_contextMenu.Closing -= new ToolStripDropDownClosingEventHandler( this.m_contextMenu_Closing );
      }

      base.Dispose(disposing);
    }


    #region ShowDragHints Property
    /// <summary>
    /// Read only by OnPaint while a drag is in progress; changing it does not trigger a repaint.
    /// </summary>
    public bool ShowDragHints
    {
      get
      {
        return m_bShowDragHints;
      }
      set
      {
        m_bShowDragHints = value;
      }
    }
    #endregion


    #region Style Property
    /// <summary>
    /// A new style is pushed to the buttons first, because ShowOrHideButtons then picks scroll
    /// buttons for RenderStyle.VS2003 and the drop-down button otherwise. BringTabIntoView runs
    /// against the existing layout before InvalidateLayout marks it stale.
    /// </summary>
    public RenderStyle Style
    {
      get
      {
        return m_stripStyle;
      }
      set
      {
        if( m_stripStyle == value )
          return;

        m_stripStyle = value;
        this.ApplyRenderStyle();
        this.ShowOrHideButtons();
        this.BringTabIntoView( this.SelectedTab );
        this.InvalidateLayout();
      }
    }
    #endregion

    /// <summary>
    /// Copies m_stripStyle to all four child buttons; the Style setter calls it before the buttons
    /// are rearranged.
    /// </summary>
    protected virtual void ApplyRenderStyle()
    {
      m_closeButton.Style = m_stripStyle;
      m_previousScrollButton.Style = m_stripStyle;
      m_nextScrollButton.Style = m_stripStyle;
      m_dropDownButton.Style = m_stripStyle;
    }


    #region AllowDrag Property
    /// <summary>
    /// Checked on mouse down, move and up to start, follow and end a tab drag; BringTabIntoView
    /// also reads it to decide whether the BringIntoViewMargin applies.
    /// </summary>
    public bool AllowDrag
    {
      get
      {
        return m_allowDrag;
      }
      set
      {
        m_allowDrag = value;
      }
    }
    #endregion


    #region AutoSize Property
    /// <summary>
    /// When true, CalculateClipAndScrollLayout sets the control's Width or Height to fit every tab;
    /// CalculateShrinkLayout ignores it.
    /// </summary>
    public bool AutoSize
    {
      get
      {
        return m_autoSize;
      }
      set
      {
        if( m_autoSize == value )
          return;

        m_autoSize = value;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region AutoSizePadding Property
    /// <summary>
    /// Extra pixels added to the auto-sized length after the two TabMargin gaps, for example 3 tabs
    /// of 60 with margin 5 and padding 4 give 180 + 10 + 4 = 194.
    /// </summary>
    public int AutoSizePadding
    {
      get
      {
        return m_autoSizePadding;
      }
      set
      {
        if( m_autoSizePadding == value )
          return;

        m_autoSizePadding = value;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region Orientation Property
    /// <summary>
    /// Chooses the axis tabs are laid out along; every layout, scroll and hit-test method branches
    /// on it.
    /// </summary>
    public Orientation Orientation
    {
      get
      {
        return m_orientation;
      }
      set
      {
        if( m_orientation == value )
          return;

        m_orientation = value;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region CollapseUnselectedTabs Property
    /// <summary>
    /// The setter recomputes Collapsed on every tab before invalidating layout, so the next layout
    /// measures collapsed tabs with GetCollapsedLength.
    /// </summary>
    public bool CollapseUnselectedTabs
    {
      get
      {
        return m_collapseUnselectedTabs;
      }
      set
      {
        if( m_collapseUnselectedTabs == value )
          return;

        m_collapseUnselectedTabs = value;

        foreach( Tab tab in this.Tabs )
          this.SetTabCollapsedState( tab );

        this.InvalidateLayout();
      }
    }
    #endregion


    #region ShowCloseButton Property
    /// <summary>
    /// When true, DrawCloseButton reserves room for the close button at the far end and shows it.
    /// </summary>
    public bool ShowCloseButton
    {
      get
      {
        return m_showCloseButton;
      }
      set
      {
        if( m_showCloseButton == value )
          return;

        m_showCloseButton = value;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region FitMode Property
    /// <summary>
    /// Resetting m_scrollOffset on any change matters because OnPaint applies the offset to
    /// painting in every mode, so an offset left over from Scroll mode would otherwise shift tabs
    /// in Clip or Shrink mode.
    /// </summary>
    public FitMode FitMode
    {
      get
      {
        return m_fitMode;
      }
      set
      {
        if( m_fitMode == value )
          return;

        m_fitMode = value;
        m_scrollOffset = 0;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region Kind Property
    /// <summary>
    /// Only repaints: Kind picks the background painter in OnPaint and is read again by the next
    /// layout pass.
    /// </summary>
    public TabStripKind Kind
    {
      get
      {
        return m_kind;
      }
      set
      {
        if( m_kind == value )
          return;

        m_kind = value;
        this.Invalidate();
      }
    }
    #endregion


    #region ContentPosition Property
    /// <summary>
    /// Tells which side of the strip the content lies on; CalculateTabStripBounds and the
    /// background painters use it to place tabs and separator lines.
    /// </summary>
    public ContentPosition ContentPosition
    {
      get
      {
        return m_contentPosition;
      }
      set
      {
        if( m_contentPosition == value )
          return;

        m_contentPosition = value;
        this.InvalidateLayout();
      }
    }
    #endregion


    #region TabMargin Property
    /// <summary>
    /// ApplyMargins removes this many pixels from both ends of the tab axis; an unchanged value
    /// returns before the negative check runs, and a negative one throws without changing state.
    /// </summary>
    public int TabMargin
    {
      get
      {
        return m_tabMargin;
      }
      set
      {
        if( m_tabMargin == value )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "TabMargin", value, "The TabMargin property cannot be negative." );

        m_tabMargin = value;
        this.InvalidateLayout();
      }
    }
    #endregion
    
    #region BringIntoViewMargin Property
    /// <summary>
    /// Only stored; the next BringTabIntoView reads it, so no relayout or repaint is needed. It
    /// shrinks the target area at both ends when bringing a tab into view.
    /// </summary>
    public int BringIntoViewMargin
    {
      get
      {
        return m_bringIntoViewMargin;
      }
      set
      {
        if( m_bringIntoViewMargin == value )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "BringIntoViewMargin", value, "The BringIntoViewMargin property cannot be negative." );

        m_bringIntoViewMargin = value;
      }
    }
    #endregion


    #region ScrollChange Property
    /// <summary>
    /// Pixels moved per scroll button click and per auto-scroll step while dragging; it is not
    /// validated, and a value of 0 makes those scrolls do nothing.
    /// </summary>
    public int ScrollChange
    {
      get
      {
        return m_scrollChange;
      }
      set
      {
        m_scrollChange = value;
      }
    }
    #endregion


    #region TabBackColor Property
    public Color TabBackColor
    {
      get
      {
        return m_tabBackColor;
      }
      set
      {
        if( m_tabBackColor == value )
          return;

        m_tabBackColor = value;
        this.Invalidate();
      }
    }
    #endregion


    #region TabForeColor Property
    public Color TabForeColor
    {
      get
      {
        return m_tabForeColor;
      }
      set
      {
        if( m_tabForeColor == value )
          return;

        m_tabForeColor = value;
        this.Invalidate();
      }
    }
    #endregion


    #region TabBorderColor Property
    public Color TabBorderColor
    {
      get
      {
        return m_tabBorderColor;
      }
      set
      {
        if( m_tabBorderColor == value )
          return;

        m_tabBorderColor = value;
        this.Invalidate();
      }
    }
    #endregion


    #region SelectedTabBackColor Property
    /// <summary>
    /// Color.Empty means "not set", in which case TabBackColor is returned; the backgrounds also
    /// use this value for the band joining the strip to its content.
    /// </summary>
    public Color SelectedTabBackColor
    {
      get
      {
        if( m_selectedTabBackColor.IsEmpty == true )
          return this.TabBackColor;
        else
          return m_selectedTabBackColor;
      }
      set
      {
        if( m_selectedTabBackColor == value )
          return;

        m_selectedTabBackColor = value;
        this.Invalidate();
      }
    }
    #endregion


    #region SelectedTabForeColor Property
    /// <summary>
    /// Falls back to TabForeColor while the stored color is Color.Empty.
    /// </summary>
    public Color SelectedTabForeColor
    {
      get
      {
        if( m_selectedTabForeColor.IsEmpty == true )
          return this.TabForeColor;
        else
          return m_selectedTabForeColor;
      }
      set
      {
        if( m_selectedTabForeColor == value )
          return;

        m_selectedTabForeColor = value;
        this.Invalidate();
      }
    }
    #endregion


    #region SelectedTabFont Property
    /// <summary>
    /// Falls back to the control's Font while no font has been set.
    /// </summary>
    public Font SelectedTabFont
    {
      get
      {
        if( m_selectedTabFont == null )
          return this.Font;
        else
          return m_selectedTabFont;
      }
      set
      {
        if( m_selectedTabFont == value )
          return;

        m_selectedTabFont = value;
        this.Invalidate();
      }
    }
    #endregion


    #region Tabs Property
    public TabCollection Tabs
    {
      get
      {
        return m_tabs;
      }
    }
    #endregion


    #region SelectedTab Property
    /// <summary>
    /// Three repaint paths: with collapsing enabled, both affected tabs get their Collapsed state
    /// recomputed and the whole layout reruns; for TabbedMdi strips the layout also reruns;
    /// otherwise only the old and new tabs repaint. The field is assigned first so everything
    /// called afterwards sees the new selection.
    /// </summary>
    public Tab SelectedTab
    {
      get
      {
        return m_selectedTab;
      }
      set
      {
        if( m_selectedTab != value )
        {
          Tab oldSelectedTab = m_selectedTab;
          m_selectedTab = value;

          if( this.CollapseUnselectedTabs == true )
          {
            this.SetTabCollapsedState( oldSelectedTab );
            this.SetTabCollapsedState( m_selectedTab );
            this.InvalidateLayout();
          }
          else if( this.SelectionAffectsLayout == true )
            this.InvalidateLayout();
          else
          {
            if( oldSelectedTab != null )
              oldSelectedTab.Invalidate();

            if( m_selectedTab != null )
              m_selectedTab.Invalidate();
          }

          // Raised only when the value actually changes.
          this.OnSelectedTabChanged( EventArgs.Empty );
        }

        // Runs even when the same tab is assigned again, so reassigning the current selection
        // still scrolls it into view.
        this.BringTabIntoView( m_selectedTab );
      }
    }
    #endregion

    #region SelectedTabChanged Event
    public event EventHandler SelectedTabChanged;

    /// <summary>
    /// Raises SelectedTabChanged with this strip as sender when there are subscribers.
    /// </summary>
    protected virtual void OnSelectedTabChanged( EventArgs e )
    {
      if( this.SelectedTabChanged != null )
        this.SelectedTabChanged( this, e );
    }
    #endregion SelectedTabChanged Event


    #region CloseButtonClick Event
    public event CloseButtonClickEventHandler CloseButtonClick;

    /// <summary>
    /// Targets the tab that is selected when the close button is released; when nothing is
    /// selected, no CloseButtonClick event is raised.
    /// </summary>
    protected virtual void OnCloseButtonClick()
    {
      Tab selectedTab = this.SelectedTab;

      // Hide the flyout when using the Editor style.
      if( this.Kind == TabStripKind.AutoHideAnchor )
        this.OnMouseDown( null );

      if( selectedTab != null )
      {
        // Fire the CloseButtonClick event
        CloseButtonClickEventArgs e = new CloseButtonClickEventArgs( selectedTab );

        if( this.CloseButtonClick != null )
          this.CloseButtonClick( this, e );
      }
    }
    #endregion CloseButtonClick Event


    /// <summary>
    /// Only the first call after a completed layout clears the flag and repaints; later calls do
    /// nothing until UpdateLayout sets m_layoutValid again. The layout itself is recomputed lazily
    /// on the next paint or GetTabBounds call.
    /// </summary>
    public void InvalidateLayout()
    {
      if( m_layoutValid == true )
      {
        m_layoutValid = false;
        this.Invalidate();
      }
    }

    public Tab GetTabAtPoint( Point point )
    {
      return this.GetTabAtPoint( point.X, point.Y );
    }

    /// <summary>
    /// Uses the layout from the last pass without recomputing it. Points outside
    /// m_displayRectangle, such as over buttons or margins, give null. In Scroll mode the point is
    /// converted back to unscrolled layout coordinates: with offset -100, x = 50 becomes 150. The
    /// first bounds containing the point wins.
    /// </summary>
    public Tab GetTabAtPoint( int x, int y )
    {
      if( m_displayRectangle.Contains( x, y ) == false )
        return null;

      if( this.FitMode == FitMode.Scroll )
      {
        if( this.Orientation == Orientation.Horizontal )
          x -= m_scrollOffset;
        else
          y -= m_scrollOffset;
      }

      foreach( TabLayoutInfo layoutInfo in m_layoutInfos )
      {
        if( layoutInfo.Bounds.Contains( x, y ) )
          return layoutInfo.Tab;
      }

      return null;
    }


    /// <summary>
    /// Tab lengths depend on the font, so a font change forces a new layout.
    /// </summary>
    protected override void OnFontChanged( EventArgs e )
    {
      base.OnFontChanged( e );

      this.InvalidateLayout();
    }

    /// <summary>
    /// A new size changes the space available for tabs and buttons. During an AutoSize layout the
    /// resize arrives while m_layoutValid is already false, so this call has no effect.
    /// </summary>
    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );

      this.InvalidateLayout();
    }

    /// <summary>
    /// Brings the layout up to date before anything is drawn. The background is chosen by Style and
    /// Kind; tabs are then clipped to m_displayRectangle so they never draw over the buttons, and
    /// shifted by the scroll offset. Drag hints are drawn last so they sit on top of the tabs.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      this.UpdateLayout();

      Graphics graphics = e.Graphics;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      if( this.Style == RenderStyle.VS2003 )
      {
        switch( this.Kind )
        {
          case TabStripKind.TabbedMdi:
            this.PaintTabbedMdiBackground2003( graphics );
            break;
          case TabStripKind.DockedWindowGroup:
            this.PaintDockedWindowGroupBackground2003( graphics );
            break;
          case TabStripKind.AutoHideAnchor:
            this.PaintAutoHideAnchorBackground( graphics );
            break;
          default:
            throw new DockingWindowsInternalException( "An unexpected TabStripKind enum value was encountered." );
        }
      }
      else
      {
        switch( this.Kind )
        {
          case TabStripKind.TabbedMdi:
            this.PaintTabbedMdiBackground2005( graphics );
            break;
          case TabStripKind.DockedWindowGroup:
            this.PaintDockedWindowGroupBackground2005( graphics );
            break;
          case TabStripKind.AutoHideAnchor:
            this.PaintAutoHideAnchorBackground( graphics );
            break;
          default:
            throw new DockingWindowsInternalException( "An unexpected TabStripKind enum value was encountered." );
        }
      }

      // For RenderStyle.VS2005 auto-hide strips, the clip is one pixel taller so the last tab's
      // bottom border row is kept.
      if( ( this.Kind == TabStripKind.AutoHideAnchor ) && ( this.Style == RenderStyle.VS2005 ) )
      {
        // Allow the last tab to draw its bottom border
        Rectangle displayRectangle = m_displayRectangle;
        displayRectangle.Height++;
        graphics.SetClip( displayRectangle );
      }
      else
        graphics.SetClip( m_displayRectangle );

      // The translation is applied in every FitMode; outside Scroll mode the offset stays 0
      // because the FitMode setter resets it.
      if( isHorizontal == true )
        graphics.TranslateTransform( m_scrollOffset, 0 );
      else
        graphics.TranslateTransform( 0, m_scrollOffset );

      // Tabs with empty bounds, such as those dropped by a Clip layout once space ran out, are
      // skipped.
      foreach( Tab tab in this.Tabs )
      {
        Rectangle tabBounds = tab.Bounds;

        if( tabBounds.IsEmpty == false )
          tab.Paint( graphics );
      }

      // Paint the drag hints if needed
      if( ( m_draggedTab != null ) && ( this.AllowDrag == true ) && ( this.ShowDragHints == true ) && ( m_bShouldDrawDragHints == true ) )
        this.DrawDragHints( graphics, m_draggedTab );

      base.OnPaint( e );
    }


    /// <summary>
    /// Draws an I-beam marker at the leading edge of the dragged tab, in the scrolled coordinate
    /// space set up by OnPaint. For tab bounds (40,3,80,20) the rectangle grows to (40,2,80,22);
    /// the bar is drawn at x = 40 and 41 from y = 2 to 24, with serifs spanning x 38 to 43 and 39
    /// to 42 at each end. The last bounds, grown by 5 pixels, are kept for CancelTabDrag to
    /// invalidate.
    /// </summary>
    protected virtual void DrawDragHints( Graphics g, Tab draggedTab )
    {
      if( g == null )
        throw new ArgumentNullException( "g" );

      if( draggedTab == null )
        throw new ArgumentNullException( "draggedTab" );

      Rectangle stripBounds = m_draggedTab.Bounds;
      stripBounds.Inflate( 0, 1 );

      // When the marker would span the control's full DisplayRectangle height, it is shortened by
      // 2 pixels.
      if( stripBounds.Height == this.DisplayRectangle.Height )
        stripBounds.Height -= 2;

      m_lastDragBounds = stripBounds;
      m_lastDragBounds.Inflate( 5, 5 );

      g.DrawLine( Pens.Black, new Point( stripBounds.Left, stripBounds.Top ), new Point( stripBounds.Left, stripBounds.Bottom ) );
      g.DrawLine( Pens.Black, new Point( stripBounds.Left + 1, stripBounds.Top ), new Point( stripBounds.Left + 1, stripBounds.Bottom ) );

      g.DrawLine( Pens.Black, new Point( stripBounds.Left - 2, stripBounds.Top ), new Point( stripBounds.Left + 3, stripBounds.Top ) );
      g.DrawLine( Pens.Black, new Point( stripBounds.Left - 1, stripBounds.Top + 1 ), new Point( stripBounds.Left + 2, stripBounds.Top + 1 ) );

      g.DrawLine( Pens.Black, new Point( stripBounds.Left - 2, stripBounds.Bottom ), new Point( stripBounds.Left + 3, stripBounds.Bottom ) );
      g.DrawLine( Pens.Black, new Point( stripBounds.Left - 1, stripBounds.Bottom - 1 ), new Point( stripBounds.Left + 2, stripBounds.Bottom - 1 ) );
    }


    /// <summary>
    /// Records the mouse-down arguments and the tab hit, which OnClick and OnDoubleClick compare
    /// against later. With dragging allowed, the hit tab, which may be null, becomes the dragged
    /// tab and the strip takes mouse capture so moves outside it still arrive. The press then goes
    /// to the capturing tab, else to the hit tab, else to the base handler.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      m_lastMouseDownEventArgs = e;
      m_mouseDownTab = this.GetTabAtPoint( e.X, e.Y );

      if( this.AllowDrag == true )
      {
        this.StartTabDragging( m_mouseDownTab );
        this.Capture = true;
      }

      if( this.CurrentCapture != null )
      {
        Point pt = this.CurrentCapture.TabStripPointToClient( new Point( e.X, e.Y ) );
        MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

        this.CurrentCapture.OnMouseDown( e2 );
      }
      else if( m_mouseDownTab == null )
      {
        base.OnMouseDown( e );
        return;
      }
      else
      {
        Point pt = m_mouseDownTab.TabStripPointToClient( new Point( e.X, e.Y ) );
        MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

        m_mouseDownTab.OnMouseDown( e2 );
      }
    }

    /// <summary>
    /// Drops a tab capture once Windows capture is gone. During a drag with RenderStyle.VS2003 in
    /// Scroll mode, hovering past either end of the tab area auto-scrolls by ScrollChange, and
    /// passing over another tab moves the dragged tab to that tab's index. The method also tracks
    /// which tab the pointer is over, sending leave and enter notifications when it changes; a null
    /// target stands for the strip itself.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( this.Capture == false )
      {
        if( this.CurrentCapture != null )
          this.CurrentCapture = null;
      }

      if( this.CurrentCapture != null )
      {
        Point pt = this.CurrentCapture.TabStripPointToClient( new Point( e.X, e.Y ) );
        MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

        this.CurrentCapture.OnMouseMove( e2 );
      }
      else
      {
        Tab target = this.GetTabAtPoint( e.X, e.Y );

        if( ( this.AllowDrag == true ) && ( m_draggedTab != null ) )
        {
          if( ( m_displayRectangle.Y <= e.Y )
            && ( m_displayRectangle.Bottom >= e.Y )
            && ( this.FitMode == FitMode.Scroll )
            && ( this.Style == RenderStyle.VS2003 ) )
          {
            // m_scrollOffset is clamped to 0 or below, so the first test always holds; scrolling
            // forward stops once the offset reaches m_scrollMinValue.
            if( ( m_scrollOffset <= 0 ) && ( m_displayRectangle.X > e.X ) )
              this.ScrollPrevious( this.ScrollChange );
            else if( ( m_scrollOffset > m_scrollMinValue ) && ( m_displayRectangle.Right < e.X ) )
              this.ScrollNext( this.ScrollChange );
          }

          // Reordering only happens while the dragged tab is still in the collection and the
          // pointer is over a different tab; from then on OnPaint draws the hint.
          if( ( target != null ) && ( m_draggedTab != target ) && ( this.Tabs.Contains( m_draggedTab ) == true ) )
          {
            m_bShouldDrawDragHints = true;
            this.Tabs.SetChildIndex( m_draggedTab, this.Tabs.IndexOf( target ) );
          }
        }

        if( target != m_lastMouseMoveTarget )
        {
          if( m_lastMouseMoveTarget == null )
            base.OnMouseLeave( EventArgs.Empty );
          else
            m_lastMouseMoveTarget.OnMouseLeave( EventArgs.Empty );

          m_lastMouseMoveTarget = target;

          if( target == null )
            base.OnMouseEnter( EventArgs.Empty );
          else
            target.OnMouseEnter( EventArgs.Empty );
        }

        if( target == null )
        {
          base.OnMouseMove( e );
          return;
        }
        else
        {
          Point pt = target.TabStripPointToClient( new Point( e.X, e.Y ) );
          MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

          target.OnMouseMove( e2 );
        }
      }
    }

    /// <summary>
    /// Clearing m_lastMouseDownEventArgs makes OnClick and OnDoubleClick fall back to the base
    /// handlers until the next press. A drag ends on release, which erases the hint and releases
    /// capture, before the release is forwarded like in OnMouseDown.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      m_lastMouseDownEventArgs = null;

      if( this.AllowDrag == true )
      {
        this.CancelTabDrag();
        this.Capture = false;
      }

      if( this.CurrentCapture != null )
      {
        Point pt = this.CurrentCapture.TabStripPointToClient( new Point( e.X, e.Y ) );
        MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

        this.CurrentCapture.OnMouseUp( e2 );
      }
      else
      {
        Tab target = this.GetTabAtPoint( e.X, e.Y );

        if( target == null )
        {
          base.OnMouseUp( e );
          return;
        }

        Point pt = target.TabStripPointToClient( new Point( e.X, e.Y ) );
        MouseEventArgs e2 = new MouseEventArgs( e.Button, e.Clicks, pt.X, pt.Y, e.Delta );

        target.OnMouseUp( e2 );
      }
    }

    /// <summary>
    /// Hit-tests the current cursor position, because enter events carry no coordinates, and
    /// records the tab as the hover target so OnMouseMove and OnMouseLeave pair their notifications
    /// with this one.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e )
    {
      Point mousePosition = this.PointToClient( Control.MousePosition );
      Tab target = this.GetTabAtPoint( mousePosition.X, mousePosition.Y );

      if( target == null )
        base.OnMouseEnter( e );
      else
      {
        m_lastMouseMoveTarget = target;
        target.OnMouseEnter( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Sends the leave notification to whichever tab, or the strip itself, last received an enter,
    /// and drops a tab capture once Windows capture is gone.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e )
    {
      m_lastMouseDownEventArgs = null;

      if( m_lastMouseMoveTarget == null )
        base.OnMouseLeave( e );
      else
      {
        m_lastMouseMoveTarget.OnMouseLeave( EventArgs.Empty );
        m_lastMouseMoveTarget = null;
      }

      if( this.Capture == false )
      {
        if( this.CurrentCapture != null )
          this.CurrentCapture = null;
      }
    }


    /// <summary>
    /// Uses the mouse-down position, not the current one, and delivers the click only if the tab at
    /// that position is still the tab that was pressed. After a drag reorder or a relayout the
    /// position may now hold a different tab, and then the click is dropped. A capturing tab gets
    /// the click only when it is the pressed tab.
    /// </summary>
    protected override void OnClick( EventArgs e )
    {
      if( m_lastMouseDownEventArgs == null )
      {
        base.OnClick( e );
        return;
      }

      Tab target = this.GetTabAtPoint( m_lastMouseDownEventArgs.X, m_lastMouseDownEventArgs.Y );

      if( m_mouseDownTab != target )
        return;

      if( this.CurrentCapture != null )
      {
        if( this.CurrentCapture == m_mouseDownTab )
          this.CurrentCapture.OnClick( EventArgs.Empty );
      }
      else
      {
        if( target == null )
        {
          base.OnClick( e );
          return;
        }

        target.OnClick( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Follows the same rules as OnClick: the mouse-down position must still hold the pressed tab,
    /// and a capturing tab is notified only when it is that tab.
    /// </summary>
    protected override void OnDoubleClick( EventArgs e )
    {
      if( m_lastMouseDownEventArgs == null )
      {
        base.OnDoubleClick( e );
        return;
      }

      Tab target = this.GetTabAtPoint( m_lastMouseDownEventArgs.X, m_lastMouseDownEventArgs.Y );

      if( m_mouseDownTab != target )
        return;

      if( this.CurrentCapture != null )
      {
        if( this.CurrentCapture == m_mouseDownTab )
          this.CurrentCapture.OnDoubleClick( EventArgs.Empty );
      }
      else
      {
        if( target == null )
        {
          base.OnDoubleClick( e );
          return;
        }

        target.OnDoubleClick( EventArgs.Empty );
      }
    }

    /// <summary>
    /// WM_CANCELMODE is passed to the capturing tab; WM_CAPTURECHANGED ends any drag once the strip
    /// no longer holds capture. Both messages are then handled by the base class as usual.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      switch ( m.Msg )
      {
      case WinMessages.WM_CANCELMODE:
        {
          if( this.CurrentCapture != null )
            this.CurrentCapture.OnCancelMode( EventArgs.Empty );
        }
        break;

      case WinMessages.WM_CAPTURECHANGED:
        {
          if( this.Capture == false )
            this.CancelTabDrag();
        }
        break;
      }

      base.WndProc( ref m );
    }


    /// <summary>
    /// The tab that receives all mouse input while set. Setting null releases Windows capture.
    /// Setting a tab takes capture and, unless there was no previous holder and the tab is already
    /// the hover target, sends leave to the old hover target and enter to the new holder. The
    /// holder always becomes the hover target.
    /// </summary>
    internal Tab CurrentCapture
    {
      get
      {
        return m_currentCapture;
      }
      set
      {
        Tab oldCapture = m_currentCapture;
        m_currentCapture = value;

        if( m_currentCapture == null )
        {
          this.Capture = false;
          return;
        }

        bool mouseMoveNotifyNeeded = false;

        if( oldCapture != null )
          mouseMoveNotifyNeeded = true;
        else if( m_lastMouseMoveTarget != m_currentCapture )
          mouseMoveNotifyNeeded = true;

        this.Capture = true;

        if( mouseMoveNotifyNeeded == true )
        {
          if( ( m_lastMouseMoveTarget != null ) && ( m_lastMouseMoveTarget != m_currentCapture ) )
            m_lastMouseMoveTarget.OnMouseLeave( EventArgs.Empty );

          m_currentCapture.OnMouseEnter( EventArgs.Empty );
        }

        m_lastMouseMoveTarget = m_currentCapture;
      }
    }


    /// <summary>
    /// A single ToolTip component serves the whole strip, so the text applies to the control as a
    /// whole, not to each tab.
    /// </summary>
    internal string ToolTipText
    {
      get
      {
        return m_toolTip.GetToolTip( this );
      }
      set
      {
        m_toolTip.SetToolTip( this, value );
      }
    }


    /// <summary>
    /// Passing null, as OnMouseDown does over empty space, leaves no drag active.
    /// </summary>
    protected void StartTabDragging( Tab tabToDrag )
    {
      m_draggedTab = tabToDrag;
    }

    /// <summary>
    /// Invalidates the area the last hint was drawn in, clears the hint flag and forgets the
    /// dragged tab; does nothing when no drag is active.
    /// </summary>
    protected internal virtual void CancelTabDrag()
    {
      if( m_draggedTab != null )
      {
        if( m_lastDragBounds != Rectangle.Empty )
          this.Invalidate( m_lastDragBounds );

        m_bShouldDrawDragHints = false;
        m_draggedTab = null;
      }
    }

    /// <summary>
    /// Forces a layout first so callers always get current bounds. The rectangle is in unscrolled
    /// layout coordinates; tabs left without layout info, such as those past the end in Clip mode,
    /// get Rectangle.Empty.
    /// </summary>
    internal Rectangle GetTabBounds( Tab tab )
    {
      if( tab == null )
        throw new ArgumentNullException( "tab" );

      this.UpdateLayout();

      TabLayoutInfo layoutInfo = m_layoutInfos.GetTabLayoutInfoFromTab( tab );

      if( layoutInfo != null )
        return layoutInfo.Bounds;

      return Rectangle.Empty;
    }

    /// <summary>
    /// With collapsing on, only unselected tabs collapse; with it off, every tab is expanded. Null
    /// is ignored, which covers the SelectedTab setter passing a null old or new selection.
    /// </summary>
    internal void SetTabCollapsedState( Tab tab )
    {
      if( tab == null )
        return;

      if( this.CollapseUnselectedTabs == true )
        tab.Collapsed = ( tab.Selected == false );
      else
        tab.Collapsed = false;
    }

    /// <summary>
    /// Works only in Scroll mode. Tab bounds are first shifted into visible coordinates by the
    /// offset. Except for RenderStyle.VS2005 strips that allow dragging, the target area shrinks by
    /// BringIntoViewMargin at each end and the strip scrolls just enough to fit the tab.
    /// Horizontally, with display 0 to 300, margin 32 and the tab at 280 to 360, the area becomes
    /// 32 to 268 and ScrollNext(92) moves the tab to 188 to 268.
    /// </summary>
    internal void BringTabIntoView( Tab tab )
    {
      if( tab == null )
        return;

      if( this.FitMode != FitMode.Scroll )
        return;

      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      Rectangle tabBounds = tab.Bounds;
      tabBounds.Offset( isHorizontal ? m_scrollOffset : 0, isHorizontal ? 0 : m_scrollOffset );

      Rectangle displayRectangle = m_displayRectangle;

      // When this is false, the horizontal branch moves a partly hidden tab to the front of the
      // collection and resets the offset instead of scrolling; the vertical branch always scrolls.
      bool bUseMargin = ( this.Style != RenderStyle.VS2005 ) || ( m_allowDrag == false );

      if( isHorizontal == true )
      {
        if( bUseMargin == true )
        {
          displayRectangle.Inflate( -this.BringIntoViewMargin, 0 );
        }
      }
      else
      {
        if( bUseMargin == true )
          displayRectangle.Inflate( 0, -this.BringIntoViewMargin );
      }

      if( displayRectangle.Contains( tabBounds ) == true )
        return;

      if( isHorizontal == true )
      {
        bool scrollLeft = false;

        if( bUseMargin == false )
        {
          if( ( tabBounds.Left < displayRectangle.Left ) || ( tabBounds.Right > displayRectangle.Right ) )
          {
            // Display the tab at the beginning of the strip
            // and scroll all the way left
            if( this.Tabs.Contains( tab ) == true )
              this.Tabs.SetChildIndex( tab, 0 );

            m_scrollOffset = 0;
            scrollLeft = true;
          }
        }

        if( scrollLeft == false )
        {
          if( tabBounds.Left < displayRectangle.Left )
            this.ScrollPrevious( displayRectangle.Left - tabBounds.Left );

          else if( tabBounds.Right > displayRectangle.Right )
          {
            if( bUseMargin == false )
              this.ScrollNext( tabBounds.Left - displayRectangle.Left );
            else
              this.ScrollNext( tabBounds.Right - displayRectangle.Right );
          }
        }
      }
      else
      {
        if( tabBounds.Top < displayRectangle.Top )
          this.ScrollPrevious( displayRectangle.Top - tabBounds.Top );

        else if( tabBounds.Bottom > displayRectangle.Bottom )
          this.ScrollNext( tabBounds.Bottom - displayRectangle.Bottom );
      }

      this.Invalidate();
    }

    /// <summary>
    /// An empty hook that a derived class in this assembly can override.
    /// </summary>
    internal virtual void OnCancelMode()
    {
      // No-op
    }


    /// <summary>
    /// Fills the client area with BackColor. When the content lies below, the fill is repeated in
    /// SelectedTabBackColor from two pixels above the bottom; the height is left unchanged, so only
    /// the last two rows are visible inside the control.
    /// </summary>
    private void PaintTabbedMdiBackground2003( Graphics graphics )
    {
      Rectangle rectangle = this.ClientRectangle;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      using( Brush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, rectangle );
      }

      if( this.ContentPosition == ContentPosition.Bottom )
      {
        rectangle.Y = ( rectangle.Bottom - 2 );

        using( Brush brush = new SolidBrush( this.SelectedTabBackColor ) )
        {
          graphics.FillRectangle( brush, rectangle );
        }
      }
    }

    /// <summary>
    /// Fills the client area with BackColor and, when the content lies below, draws a one-pixel
    /// TabBorderColor line along the bottom row.
    /// </summary>
    private void PaintTabbedMdiBackground2005( Graphics graphics )
    {
      Rectangle rectangle = this.ClientRectangle;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      using( Brush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, rectangle );
      }

      if( this.ContentPosition == ContentPosition.Bottom )
      {
        using( Pen pen = new Pen( this.TabBorderColor ) )
        {
          graphics.DrawLine( pen, rectangle.Left, rectangle.Bottom - 1, rectangle.Right - 1, rectangle.Bottom - 1 );
        }
      }
    }

    /// <summary>
    /// With the content on top, a black line is drawn on the third row from the top, or on the
    /// third column from the right when vertical. A SystemPens.Control frame and a second-row line
    /// are drawn after it; they touch only the outer rows and columns, so the black line stays
    /// visible.
    /// </summary>
    private void PaintDockedWindowGroupBackground2003( Graphics graphics )
    {
      Rectangle rectangle = this.ClientRectangle;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      using( Brush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, rectangle );
      }

      if( this.ContentPosition == ContentPosition.Top )
      {
        if( isHorizontal == true )
          graphics.DrawLine( Pens.Black, rectangle.Left, rectangle.Top + 2, rectangle.Right - 1, rectangle.Top + 2 );
        else
          graphics.DrawLine( Pens.Black, rectangle.Right - 3, rectangle.Top, rectangle.Right - 3, rectangle.Bottom - 1 );
      }

      {
        Rectangle borderRectangle = rectangle;
        borderRectangle.Width -= 1;
        borderRectangle.Height -= 1;

        graphics.DrawRectangle( SystemPens.Control, borderRectangle );
        graphics.DrawLine( SystemPens.Control, borderRectangle.X, borderRectangle.Top + 1, borderRectangle.Right, borderRectangle.Top + 1 );
      }
    }

    /// <summary>
    /// With the content on top, a TabBorderColor line is drawn like the black line of the 2003
    /// painter. Then a two-pixel band in SelectedTabBackColor covers the top rows across the full
    /// width, whatever the orientation.
    /// </summary>
    private void PaintDockedWindowGroupBackground2005( Graphics graphics )
    {
      Rectangle rectangle = this.ClientRectangle;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      using( Brush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, rectangle );
      }

      if( this.ContentPosition == ContentPosition.Top )
      {
        using( Pen pen = new Pen( this.TabBorderColor ) )
        {
          if( isHorizontal == true )
            graphics.DrawLine( pen, rectangle.Left, rectangle.Top + 2, rectangle.Right - 1, rectangle.Top + 2 );
          else
            graphics.DrawLine( pen, rectangle.Right - 3, rectangle.Top, rectangle.Right - 3, rectangle.Bottom - 1 );
        }
      }

      {
        rectangle.Height = 2;

        using( Brush brush = new SolidBrush( this.SelectedTabBackColor ) )
        {
          graphics.FillRectangle( brush, rectangle );
        }
      }
    }

    /// <summary>
    /// Auto-hide anchors only get a flat BackColor fill; the tabs draw everything else.
    /// </summary>
    private void PaintAutoHideAnchorBackground( Graphics graphics )
    {
      using( Brush backgroundBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backgroundBrush, this.ClientRectangle );
      }
    }


    /// <summary>
    /// For TabbedMdi strips, a selection change reruns the whole layout instead of repainting just
    /// the two affected tabs.
    /// </summary>
    private bool SelectionAffectsLayout
    {
      get
      {
        return ( this.Kind == TabStripKind.TabbedMdi );
      }
    }


    /// <summary>
    /// Recomputes the layout only when it has been marked invalid. Each attempt resets the display
    /// rectangle, narrows it for buttons and then margins, and lays out tabs for the current
    /// FitMode. An AutoSize layout that resizes the control returns false, so the loop retries at
    /// the new size, at most three times before the layout is accepted anyway. Re-entrance throws,
    /// and the finally block clears the guard even when a step throws.
    /// </summary>
    private void UpdateLayout()
    {
      const int MaxAttempts = 3; // CalculateClipAndScrollLayout() / AdjustScrollOffset() may cause this to loop

      if( m_layoutValid == true )
        return;

      if( m_updatingLayout == true )
        throw new InvalidOperationException( "An attempt was made to update the TabStrip's layout while it is already updating." );

      m_updatingLayout = true;

      try
      {
        int attempt = 0; // Just in case

        while( ( m_layoutValid == false ) && ( ++attempt <= MaxAttempts ) )
        {
          this.ResetLayout();
          this.ShowOrHideButtons();
          this.ApplyMargins();

          switch( this.FitMode )
          {
            case FitMode.Clip:
              m_layoutValid = this.CalculateClipAndScrollLayout();
              break;
            case FitMode.Scroll:
              // The offset is clamped only after a successful pass, because m_scrollMinValue has
              // just been recomputed from the new total length.
              m_layoutValid = this.CalculateClipAndScrollLayout();

              if( m_layoutValid == true )
                this.AdjustScrollOffset();
              break;
            case FitMode.Shrink:
              m_layoutValid = this.CalculateShrinkLayout();
              break;
            default:
              throw new DockingWindowsInternalException( "An unexpected FitMode enum value was encountered." );
          }
        }

        m_layoutValid = true; // Just in case (shouldn't happen)
      }
      finally
      {
        m_updatingLayout = false;
      }
    }

    /// <summary>
    /// Clears the previous tab bounds and restarts from the full client rectangle; m_scrollMinValue
    /// returns to 0 until a Clip or Scroll pass sets it.
    /// </summary>
    private void ResetLayout()
    {
      m_layoutInfos.Clear();

      m_displayRectangle = this.ClientRectangle;
      m_scrollMinValue = 0;
    }

    /// <summary>
    /// Reserves space at the far end of the strip: first the close button, then the scroll buttons
    /// or the drop-down button inside it. For a horizontal strip 200 wide with a close button and
    /// RenderStyle.VS2003 scrolling, 3 pixels leave 197, the close button sits at 183, the next
    /// scroll button at 167 and the previous one at 151, leaving tabs 149 pixels before margins.
    /// Auto-hide anchors lose 2 more pixels on each axis, and negative sizes are clamped to 0.
    /// </summary>
    private void ShowOrHideButtons()
    {
      m_displayRectangle.Size = this.Bounds.Size;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      if( ( this.ShowCloseButton == true ) || ( this.FitMode == FitMode.Scroll ) )
        this.DrawCloseButton( isHorizontal );

      // Scroll Button
      if( this.FitMode == FitMode.Scroll )
      {
        if( this.Style == RenderStyle.VS2003 )
          this.ShowScrollButtons( isHorizontal );
        else
          this.ShowDropDownButton( isHorizontal );
      }
      else
      {
        m_previousScrollButton.Visible = false;
        m_nextScrollButton.Visible = false;
        m_dropDownButton.Visible = false;
      }

      if( this.Kind == TabStripKind.AutoHideAnchor )
      {
        m_displayRectangle.Width -= 2;
        m_displayRectangle.Height -= 2;
      }

      if( m_displayRectangle.Width < 0 )
        m_displayRectangle.Width = 0;

      if( m_displayRectangle.Height < 0 )
        m_displayRectangle.Height = 0;
    }

    /// <summary>
    /// Positions the close button rather than drawing it. A 3-pixel gap is reserved whenever the
    /// close button is shown or the strip scrolls, even if the close button itself stays hidden.
    /// Each button is centered across the strip using integer division, so a height of 24 gives a
    /// top of (24 - 15) / 2 = 4.
    /// </summary>
    private void DrawCloseButton( bool isHorizontal )
    {
      if( ( this.ShowCloseButton == true ) || ( this.FitMode == FitMode.Scroll ) )
      {
        if( isHorizontal == true )
          m_displayRectangle.Width -= 3;
        else
          m_displayRectangle.Height -= 3;
      }

      if( this.ShowCloseButton == true )
      {
        if( isHorizontal == true )
        {
          m_closeButton.Left = m_displayRectangle.Width - m_closeButton.Width;
          m_closeButton.Top = ( m_displayRectangle.Height - m_closeButton.Height ) / 2;
          m_displayRectangle.Width -= m_closeButton.Width;
          m_displayRectangle.Width -= 2;
        }
        else
        {
          m_closeButton.Left = ( m_displayRectangle.Width - m_closeButton.Width ) / 2;
          m_closeButton.Top = m_displayRectangle.Height - m_closeButton.Height;
          m_displayRectangle.Height -= m_closeButton.Height;
          m_displayRectangle.Height -= 2;
        }

        m_closeButton.Visible = true;
      }
      else
        m_closeButton.Visible = false;
    }

    /// <summary>
    /// Places the next button outermost and the previous button just inside it, each taking its
    /// size plus a 2-pixel gap from the tab area; the drop-down button is hidden.
    /// </summary>
    private void ShowScrollButtons( bool isHorizontal )
    {
      if( isHorizontal )
      {
        m_nextScrollButton.Left = m_displayRectangle.Width - m_nextScrollButton.Width;
        m_nextScrollButton.Top = ( m_displayRectangle.Height - m_nextScrollButton.Height ) / 2;
        m_displayRectangle.Width -= m_nextScrollButton.Width;
        m_displayRectangle.Width -= 2;

        m_previousScrollButton.Left = m_displayRectangle.Width - m_previousScrollButton.Width;
        m_previousScrollButton.Top = ( m_displayRectangle.Height - m_previousScrollButton.Height ) / 2;
        m_displayRectangle.Width -= m_previousScrollButton.Width;
        m_displayRectangle.Width -= 2;
      }
      else
      {
        m_nextScrollButton.Left = ( m_displayRectangle.Width - m_nextScrollButton.Width ) / 2;
        m_nextScrollButton.Top = m_displayRectangle.Height - m_nextScrollButton.Height;
        m_displayRectangle.Height -= m_nextScrollButton.Height;
        m_displayRectangle.Height -= 2;

        m_previousScrollButton.Left = ( m_displayRectangle.Width - m_previousScrollButton.Width ) / 2;
        m_previousScrollButton.Top = m_displayRectangle.Height - m_previousScrollButton.Height;
        m_displayRectangle.Height -= m_previousScrollButton.Height;
        m_displayRectangle.Height -= 2;
      }

      m_previousScrollButton.Visible = true;
      m_nextScrollButton.Visible = true;
      m_dropDownButton.Visible = false;
    }

    /// <summary>
    /// Places the drop-down button at the far end, taking its size plus a 2-pixel gap, and hides
    /// both scroll buttons.
    /// </summary>
    private void ShowDropDownButton( bool isHorizontal )
    {
      if( isHorizontal == true )
      {
        m_dropDownButton.Left = m_displayRectangle.Width - m_dropDownButton.Width;
        m_dropDownButton.Top = ( m_displayRectangle.Height - m_dropDownButton.Height ) / 2;
        m_displayRectangle.Width -= m_dropDownButton.Width;
        m_displayRectangle.Width -= 2;
      }
      else
      {
        m_dropDownButton.Left = ( m_displayRectangle.Width - m_dropDownButton.Width ) / 2;
        m_dropDownButton.Top = m_displayRectangle.Height - m_dropDownButton.Height;
        m_displayRectangle.Height -= m_dropDownButton.Height;
        m_displayRectangle.Height -= 2;
      }

      m_dropDownButton.Visible = true;
      m_previousScrollButton.Visible = false;
      m_nextScrollButton.Visible = false;
    }

    /// <summary>
    /// Insets the tab area by TabMargin at both ends of its axis only. For example, X 0 and width
    /// 149 with margin 5 become X 5 and width 139; a strip too small for both margins ends up with
    /// a width or height of 0.
    /// </summary>
    private void ApplyMargins()
    {
      if( this.TabMargin == 0 )
        return;

      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      if( isHorizontal == true )
      {
        m_displayRectangle.X += this.TabMargin;
        m_displayRectangle.Width -= ( this.TabMargin * 2 );
      }
      else
      {
        m_displayRectangle.Y += this.TabMargin;
        m_displayRectangle.Height -= ( this.TabMargin * 2 );
      }

      if( m_displayRectangle.Width < 0 )
        m_displayRectangle.Width = 0;

      if( m_displayRectangle.Height < 0 )
        m_displayRectangle.Height = 0;
    }


    /// <summary>
    /// Lays tabs out end to end in collection order. In Clip mode each tab's rectangle is cut to
    /// the space left, and layout stops once space runs out unless AutoSize is on. With 300 pixels
    /// and three 120-pixel tabs, the third gets 60 and the loop stops. Scroll mode gives the strip
    /// unlimited length so every tab keeps its full size. Returns false only when AutoSize resized
    /// the control after running out of space, which asks UpdateLayout to try again.
    /// </summary>
    private bool CalculateClipAndScrollLayout()
    {
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      int unselectedTabLength = -1;

      // With collapsing on, each expanded tab, normally just the selected one, is given the
      // longest expanded length among all tabs, so its size does not change when a different tab
      // is selected.
      if ( this.CollapseUnselectedTabs )
      {
        foreach( Tab tab in this.Tabs )
        {
          int tabLength = tab.GetExpandedLength();
          unselectedTabLength = Math.Max( unselectedTabLength, tabLength );
        }
      }

      Rectangle tabStripBounds = this.CalculateTabStripBounds();

      if( this.FitMode == FitMode.Scroll )
      {
        // The layout should be as wide/long as needed
        if( isHorizontal == true )
          tabStripBounds.Width = int.MaxValue;
        else
          tabStripBounds.Height = int.MaxValue;
      }

      // Calculate the tabs layout
      bool noMoreSpace = false;
      int totalLength = 0;

      foreach( Tab tab in this.Tabs )
      {
        int tabLength;

        if( tab.Collapsed == true )
          tabLength = tab.GetCollapsedLength();
        else
          tabLength = ( unselectedTabLength != -1 ) ? unselectedTabLength : tab.GetExpandedLength();

        Rectangle tabBounds = tabStripBounds;

        if( isHorizontal == true )
        {
          if( tabBounds.Width > tabLength )
            tabBounds.Width = tabLength;

          tabStripBounds.X += tabLength;
          tabStripBounds.Width -= tabLength;

          noMoreSpace = ( tabStripBounds.Width <= 0 );
        }
        else
        {
          if( tabBounds.Height > tabLength )
            tabBounds.Height = tabLength;

          tabStripBounds.Y += tabLength;
          tabStripBounds.Height -= tabLength;

          noMoreSpace = ( tabStripBounds.Height <= 0 );
        }

        totalLength += tabLength;

        m_layoutInfos.Add( new TabLayoutInfo( tab, tabBounds ) );

        if( ( noMoreSpace == true ) && ( this.AutoSize == false ) )
          break;
      }

      // The AutoSize length counts the full length of every tab plus both margins and the padding;
      // buttons are not counted.
      if( this.AutoSize == true )
      {
        totalLength += ( this.TabMargin * 2 ) + this.AutoSizePadding;

        if( isHorizontal == true )
          this.Width = totalLength;
        else
          this.Height = totalLength;
      }

      // A negative value is how far the tabs can scroll: 360 pixels of tabs in a 300-pixel area
      // give -60, the lowest offset AdjustScrollOffset allows.
      if( isHorizontal == true )
        m_scrollMinValue = m_displayRectangle.Width - totalLength;
      else
        m_scrollMinValue = m_displayRectangle.Height - totalLength;

      if( noMoreSpace && this.AutoSize )
        return false;

      return true;
    }

    /// <summary>
    /// A mutable pairing of a tab with its working length, used by CalculateShrinkLayout to shrink
    /// lengths without touching the tabs themselves.
    /// </summary>
    private class TabLength
    {
      public Tab Tab;
      public int Length;

      public TabLength( Tab tab, int length )
      {
        this.Tab = tab;
        this.Length = length;
      }


      public static IComparer Comparer
      {
        get
        {
          if( TabLength._comparer == null )
            TabLength._comparer = new TabLengthComparer();

          return TabLength._comparer;
        }
      }


      private static IComparer _comparer;

      private class TabLengthComparer : IComparer
      {
        int IComparer.Compare( object x, object y )
        {
          return TabLengthComparer.Compare( (TabLength)x, (TabLength)y );
        }

        /// <summary>
        /// Orders longer lengths first: a shorter x returns 1 and equal lengths return 0.
        /// ArrayList.Sort is not stable, so ties may end up in any order.
        /// </summary>
        public static int Compare( TabLength x, TabLength y )
        {
          if( x.Length == y.Length )
            return 0;

          if( x.Length <= y.Length )
            return 1;

          return -1;
        }
      }
    }

    /// <summary>
    /// Starts every tab at its expanded length, without consulting Collapsed. While the total
    /// exceeds the available length, one pixel is taken from the currently longest tab. With 200
    /// pixels and tabs 150 and 80, the first tab loses 30 and ends at 120; with 100 pixels and tabs
    /// 60 and 60, both end at 50. Lengths never drop below 0 and the available length is at least
    /// 0, so the loop ends. Tabs are then placed in collection order; the method always returns
    /// true and never resizes the control.
    /// </summary>
    private bool CalculateShrinkLayout()
    {
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      Rectangle tabStripBounds = this.CalculateTabStripBounds();
      int availableLength = isHorizontal ? tabStripBounds.Width : tabStripBounds.Height;

      int totalLength = 0;
      ArrayList tabLengths = new ArrayList( this.Tabs.Count );

      foreach( Tab tab in this.Tabs )
      {
        int tabLength = tab.GetExpandedLength();
        tabLengths.Add( new TabLength( tab, tabLength ) );

        totalLength += tabLength;
      }

      // Shrink tabs until they fit
      while( totalLength > availableLength )
      {
        // Sort tab lengths in decreasing order
        tabLengths.Sort( TabLength.Comparer );

        for( int i = 0; i < tabLengths.Count; i++ )
        {
          TabLength tabLength = (TabLength)tabLengths[i];

          if( tabLength.Length > 0 )
          {
            tabLength.Length--;
            totalLength--;
            break;
          }
        }
      }

      // Calculate the tabs layout
      foreach( Tab tab in this.Tabs )
      {
        // Retrieve the calculated length
        int tabLength = -1;

        // Each matched entry is removed, so a tab appearing twice picks up separate entries and
        // the search shrinks as layout proceeds; a tab with no entry throws.
        foreach( TabLength tabLengthObject in tabLengths )
        {
          if( tabLengthObject.Tab == tab )
          {
            tabLength = tabLengthObject.Length;
            tabLengths.Remove( tabLengthObject );
            break;
          }
        }

        if( tabLength == -1 )
          throw new DockingWindowsInternalException( "The TabLength array is not in sync with TabStrip.Tabs." );

        Rectangle tabBounds = tabStripBounds;

        if( isHorizontal == true )
        {
          tabBounds.Width = tabLength;
          tabStripBounds.X += tabLength;
          tabStripBounds.Width -= tabLength;
        }
        else
        {
          tabBounds.Height = tabLength;
          tabStripBounds.Y += tabLength;
          tabStripBounds.Height -= tabLength;
        }

        m_layoutInfos.Add( new TabLayoutInfo( tab, tabBounds ) );
      }

      return true;
    }

    /// <summary>
    /// Insets the display rectangle across the tab axis to leave room for the separator lines the
    /// backgrounds draw. A horizontal docked strip 24 high with the content on top gets Y 2 and
    /// height 20. Auto-hide anchors lose only 2 pixels on that side, and sizes are clamped at 0.
    /// </summary>
    private Rectangle CalculateTabStripBounds()
    {
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );
      bool isEditorStyle = ( this.Kind == TabStripKind.AutoHideAnchor );

      Rectangle tabStripBounds = m_displayRectangle;

      if( isHorizontal == true )
      {
        if( this.ContentPosition == ContentPosition.Top )
        {
          if( isEditorStyle == true )
          {
            tabStripBounds.Height -= 2;
          }
          else
          {
            tabStripBounds.Y += 2;
            tabStripBounds.Height -= 4;
          }
        }
        else // ContentPosition.Bottom
        {
          tabStripBounds.Y += 2;
          tabStripBounds.Height -= 2;
        }
      }
      else
      {
        if( this.ContentPosition == ContentPosition.Top )
        {
          if( isEditorStyle == true )
          {
            tabStripBounds.X += 2;
            tabStripBounds.Width -= 2;
          }
          else
          {
            tabStripBounds.X += 2;
            tabStripBounds.Width -= 4;
          }
        }
        else // ContentPosition.Bottom
        {
          tabStripBounds.Width -= 2;
        }
      }

      if( tabStripBounds.Width < 0 )
        tabStripBounds.Width = 0;

      if( tabStripBounds.Height < 0 )
        tabStripBounds.Height = 0;

      return tabStripBounds;
    }


    /// <summary>
    /// A positive offset raises m_scrollOffset, moving tabs toward the end of the strip to reveal
    /// earlier ones. Calling it outside Scroll mode throws; 0 returns without a repaint.
    /// </summary>
    private void ScrollPrevious( int offset )
    {
      if( this.FitMode != FitMode.Scroll )
        throw new InvalidOperationException( "An attempt was made to scroll the TabStrip while its FitMode property is not FitMode.Scroll." );

      if( offset == 0 )
        return;

      m_scrollOffset += offset;
      this.AdjustScrollOffset();

      this.Invalidate();
    }

    /// <summary>
    /// Lowers m_scrollOffset to reveal later tabs, with the same Scroll-mode rule and clamping as
    /// ScrollPrevious.
    /// </summary>
    private void ScrollNext( int offset )
    {
      if( this.FitMode != FitMode.Scroll )
        throw new InvalidOperationException( "An attempt was made to scroll the TabStrip while its FitMode property is not FitMode.Scroll." );

      if( offset == 0 )
        return;

      m_scrollOffset -= offset;
      this.AdjustScrollOffset();

      this.Invalidate();
    }

    /// <summary>
    /// Clamps the offset to the range m_scrollMinValue to 0. The next button's state is set between
    /// the two clamps, so when every tab fits, for example a minimum of 100, the offset briefly
    /// becomes 100, the next button is disabled, and then the offset returns to 0. With a minimum
    /// of -60, a click from 0 with ScrollChange 125 stops at -60 and disables the next button.
    /// </summary>
    private void AdjustScrollOffset()
    {
      if( m_scrollOffset < m_scrollMinValue )
        m_scrollOffset = m_scrollMinValue;

      m_nextScrollButton.Enabled = ( m_scrollOffset != m_scrollMinValue );

      if( m_scrollOffset > 0 )
        m_scrollOffset = 0;

      m_previousScrollButton.Enabled = ( m_scrollOffset != 0 );
    }


    /// <summary>
    /// Releasing the close button raises CloseButtonClick for the selected tab through
    /// OnCloseButtonClick.
    /// </summary>
    private void m_closeButton_MouseUp( object sender, MouseEventArgs e )
    {
      m_previousScrollButton.Enabled = ( m_scrollOffset != 0 );
      this.OnCloseButtonClick();
    }


    /// <summary>
    /// Rebuilds the drop-down list from the current tabs each time it opens. Click handlers are
    /// removed from the old items before they are cleared; each new item carries its tab in Tag.
    /// </summary>
    private void InitializeContextMenu()
    {
      // Remove items
      foreach( ToolStripMenuItem item in m_contextMenu.Items )
        item.Click -=new EventHandler( item_Click );

      m_contextMenu.Items.Clear();

      // Add items for each tab in the tab strip
      foreach( Tab tab in this.Tabs )
      {
        ToolStripMenuItem item = new ToolStripMenuItem( tab.Text, tab.Image );
        item.Tag = tab;
        item.Click +=new EventHandler( item_Click );
        m_contextMenu.Items.Add( item );
      }
    }

    /// <summary>
    /// Selects through the SelectedTab property so SelectedTabChanged is raised and the chosen tab
    /// is scrolled into view.
    /// </summary>
    private void item_Click( object sender, EventArgs e )
    {
      ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

      if( menuItem != null )
      {
        Tab tab = menuItem.Tag as Tab;

        if( tab != null )
          SelectedTab = tab;
     }
    }

    private void m_previousScrollButton_MouseUp( object sender, MouseEventArgs e )
    {
      this.ScrollPrevious( this.ScrollChange );
    }

    private void m_nextScrollButton_MouseUp( object sender, MouseEventArgs e )
    {
      this.ScrollNext( this.ScrollChange );
    }

    /// <summary>
    /// When a click elsewhere in the application closes the menu and the pointer is over the
    /// drop-down button, the flag is set; the button's MouseUp arrives after the menu has closed
    /// and uses the flag to avoid reopening it.
    /// </summary>
    private void m_contextMenu_Closing( object sender, ToolStripDropDownClosingEventArgs e )
    {
      if( e.CloseReason == ToolStripDropDownCloseReason.AppClicked )
      {
        if( m_dropDownButton.Bounds.Contains( this.PointToClient( Control.MousePosition ) ) )
          m_bSkipShowPopupMenu = true;
      }
    }

    /// <summary>
    /// Toggles the tab list: an open menu is closed; otherwise the selected tab is scrolled into
    /// view and the list is rebuilt, then shown 2 pixels below the button unless the click that
    /// just closed it set the skip flag, which is consumed here.
    /// </summary>
    private void m_dropDownButton_MouseUp( object sender, MouseEventArgs e )
    {
      // Hide the flyout when using the Editor style.
      if( this.Kind == TabStripKind.AutoHideAnchor )
        this.OnMouseDown( null );

      if( m_contextMenu.Visible == true )
      {
        m_bSkipShowPopupMenu = false;
        m_contextMenu.Close();
      }
      else
      {
        if( m_selectedTab != null )
          this.BringTabIntoView( m_selectedTab );

        this.InitializeContextMenu();

        if( m_bSkipShowPopupMenu == true )
          m_bSkipShowPopupMenu = false;
        else
          m_contextMenu.Show( this.PointToScreen( new Point( m_dropDownButton.Bounds.X, m_dropDownButton.Bounds.Bottom + 2 ) ) );
      }
    }


    private const int c_buttonOffset = 2;
    /// <summary>
    /// Shared by all four child buttons and used to reserve their space during layout.
    /// </summary>
    private static readonly Size ButtonSize = new Size( 14, 15 );

    private bool m_bShowDragHints = true;
    private bool m_allowDrag = true;
    private bool m_autoSize = false;
    /// <summary>
    /// Shrink is the default, so a new strip fits all tabs by shrinking them instead of scrolling.
    /// </summary>
    private FitMode m_fitMode = FitMode.Shrink;
    private int m_autoSizePadding = 0;
    private Orientation m_orientation = Orientation.Horizontal;
    private TabStripKind m_kind = TabStripKind.DockedWindowGroup;
    private bool m_collapseUnselectedTabs = false;
    private bool m_showCloseButton = false;
    private ContentPosition m_contentPosition = ContentPosition.Top;
    private int m_tabMargin = 5;
    private int m_bringIntoViewMargin = 32;
    private int m_scrollChange = 125;
    private Color m_tabBackColor = SystemColors.Control;
    private Color m_tabForeColor = SystemColors.ControlText;
    private Color m_tabBorderColor = SystemColors.ControlDark;
    private Color m_selectedTabBackColor = Color.Empty;
    private Color m_selectedTabForeColor = Color.Empty;
    private Font m_selectedTabFont = null;
    private TabCollection m_tabs;
    private Tab m_selectedTab = null;
    private CloseButton m_closeButton = new CloseButton();
    private ScrollButton m_previousScrollButton = new ScrollButton();
    private ScrollButton m_nextScrollButton = new ScrollButton();
    private DropDownButton m_dropDownButton = new DropDownButton();
    private ContextMenuStrip m_contextMenuStrip = new ContextMenuStrip();
    private ContextMenuStrip m_contextMenu = new ContextMenuStrip();
    private RenderStyle m_stripStyle;
    private Rectangle m_displayRectangle = Rectangle.Empty;
    private ToolTip m_toolTip = new ToolTip();
    private Rectangle m_lastDragBounds = Rectangle.Empty;
    private Tab m_currentCapture = null;
    private bool m_bSkipShowPopupMenu = false;
    /// <summary>
    /// Starts false so the first paint runs a full layout.
    /// </summary>
    private bool m_layoutValid = false;
    /// <summary>
    /// Guards UpdateLayout against being entered again while a layout pass is running.
    /// </summary>
    private bool m_updatingLayout = false;
    /// <summary>
    /// Bounds from the latest layout pass in unscrolled coordinates; only tabs that were laid out
    /// have an entry.
    /// </summary>
    private TabLayoutInfoCollection m_layoutInfos;
    /// <summary>
    /// Scroll position in pixels, 0 or negative once clamped; OnPaint adds it and GetTabAtPoint
    /// subtracts it.
    /// </summary>
    private int m_scrollOffset;
    /// <summary>
    /// Lowest allowed offset: display length minus total tab length, which is positive when every
    /// tab fits.
    /// </summary>
    private int m_scrollMinValue;
    /// <summary>
    /// Tab that last received an enter notification; null stands for the strip itself.
    /// </summary>
    private Tab m_lastMouseMoveTarget = null;
    /// <summary>
    /// Tab under the last press, or null; OnClick and OnDoubleClick compare against it.
    /// </summary>
    private Tab m_mouseDownTab = null;
    /// <summary>
    /// Set on press and cleared on release or leave; it is null exactly when no press is pending.
    /// </summary>
    private MouseEventArgs m_lastMouseDownEventArgs = null;
    /// <summary>
    /// Becomes true once a drag has reordered a tab, and false again when the drag ends.
    /// </summary>
    private bool m_bShouldDrawDragHints = false;
    /// <summary>
    /// Tab being dragged between press and release, or null.
    /// </summary>
    private Tab m_draggedTab = null;
  }
}
