using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Editors
{
  #region Class WinScrollBar [Abstract]

  // Adapted from the grid's internal copy (042_XceedGrid/src/Controls/WinScrollBar.cs): public base of the
  // editors' themed scroll bars, with the (Type callerType) constructor their public constructors call.
  public abstract class WinScrollBar : ThemedControl, IDisposable
  {
    #region SavedValue Property

    internal int SavedValue
    {
      get { return m_savedValue; }
      set { m_savedValue = value; }
    }

    #endregion SavedValue Property

    #region LargeChange Property
    public void ResetLargeChange()
    {
      LargeChange = DefaultLargeChange;
    }

    protected virtual int DefaultLargeChange
    {
      get { return 10; }
    }

    private bool ShouldSerializeLargeChange()
    {
      return !( LargeChange == DefaultLargeChange );
    }

    [Category( "Behavior" )]
    [Description( "Value to be added to or subtracted from the Value property when the scroll thumb is moved a large distance." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int LargeChange
    {
      get { return m_largeChange; }
      set
      {
        if( m_largeChange.Equals( value ) )
          return;

        // LargeChange cannot exceed the range size, Maximum - Minimum + 1. With 0..100 the cap is
        // 101.
        if( value > ( ( m_maximum - m_minimum ) + 1 ) )
        {
          m_largeChange = ( ( m_maximum - m_minimum ) + 1 );
        }
        else
        {
          // This branch copies the old LargeChange into SmallChange, not the new value.
          // CalculateSteps then lowers SmallChange to the new LargeChange, so SmallChange <=
          // LargeChange holds either way.
          if( value < m_smallChange )
            m_smallChange = m_largeChange;

          m_largeChange = value;
        }

        // CalculateSteps reapplies both caps, so the SmallChange <= LargeChange rule holds after
        // every setter.
        this.CalculateSteps();

        // While the thumb is being dragged its rectangle follows the mouse, so it is not moved to
        // match the value.
        if( m_scrollingState != ScrollingState.MouseMovingThumb )
        {
          this.Invalidate( m_thumb );

          this.UpdateRectanglesWithValue();

          this.Invalidate( m_thumb );
        }

        this.OnLargeChangeChanged( EventArgs.Empty );
      }
    }


    protected virtual void OnLargeChangeChanged( EventArgs e )
    {
      this.RaiseEvent( WinScrollBar.LargeChangeChangedEventKey, e );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the LargeChange property is changed." )]
    public event EventHandler LargeChangeChanged
    {
      add
      {
        this.Events.AddHandler( WinScrollBar.LargeChangeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinScrollBar.LargeChangeChangedEventKey, value );
      }
    }

    #endregion LargeChange Property

    #region SmallChange Property
    public void ResetSmallChange()
    {
      SmallChange = DefaultSmallChange;
    }

    protected virtual int DefaultSmallChange
    {
      get { return 1; }
    }

    private bool ShouldSerializeSmallChange()
    {
      return !( SmallChange == DefaultSmallChange );
    }

    [Category( "Behavior" )]
    [Description( "Value to be added to or subtracted from the Value property when the scroll thumb is moved a small distance." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int SmallChange
    {
      get { return m_smallChange; }
      set
      {
        if( m_smallChange.Equals( value ) )
          return;

        if( value > m_largeChange )
        {
          m_smallChange = m_largeChange;
        }
        else
        {
          m_smallChange = value;
        }

        this.CalculateSteps();

        if( m_scrollingState != ScrollingState.MouseMovingThumb )
        {
          this.Invalidate( m_thumb );

          this.UpdateRectanglesWithValue();

          this.Invalidate( m_thumb );
        }

        this.OnSmallChangeChanged( EventArgs.Empty );
      }
    }

    protected virtual void OnSmallChangeChanged( EventArgs e )
    {
      this.RaiseEvent( WinScrollBar.SmallChangeChangedEventKey, e );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SmallChange property is changed." )]
    public event EventHandler SmallChangeChanged
    {
      add
      {
        this.Events.AddHandler( WinScrollBar.SmallChangeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinScrollBar.SmallChangeChangedEventKey, value );
      }
    }

    #endregion SmallChange Property

    #region Minimum Property
    public void ResetMinimum()
    {
      Minimum = DefaultMinimum;
    }

    protected virtual int DefaultMinimum
    {
      get { return 0; }
    }

    private bool ShouldSerializeMinimum()
    {
      return !( Minimum == DefaultMinimum );
    }

    [Category( "Behavior" )]
    [Description( "The lower limit of values of the scrollable range." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int Minimum
    {
      get { return m_minimum; }
      set
      {
        if( value.Equals( m_minimum ) )
          return;

        // Value is clamped against the old m_minimum here, so a Minimum above the current Value
        // may leave Value unchanged. The assignment after m_minimum changes covers the case where
        // the new Minimum is above Maximum.
        if( value > this.Value )
          this.Value = value;

        // A Minimum above Maximum collapses the range to the single value Maximum.
        if( value > m_maximum )
        {
          m_minimum = m_maximum;
          this.Value = m_minimum;
        }
        else
        {
          m_minimum = value;
        }

        // The range size changed, so LargeChange and SmallChange may need lowering to fit it.
        this.CalculateSteps();

        this.UpdateRectanglesWithValue();

        this.Invalidate();

        this.OnMinimumChanged( EventArgs.Empty );
      }
    }

    protected virtual void OnMinimumChanged( EventArgs e )
    {
      this.RaiseEvent( WinScrollBar.MinimumChangedEventKey, e );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Minimum property is changed." )]
    public event EventHandler MinimumChanged
    {
      add
      {
        this.Events.AddHandler( WinScrollBar.MinimumChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinScrollBar.MinimumChangedEventKey, value );
      }
    }

    #endregion Minimum Property

    #region Maximum Property
    public void ResetMaximum()
    {
      Maximum = DefaultMaximum;
    }

    protected virtual int DefaultMaximum
    {
      get { return 100; }
    }

    private bool ShouldSerializeMaximum()
    {
      return !( Maximum == DefaultMaximum );
    }

    [Category( "Behavior" )]
    [Description( "The upper limit of values of the scrollable range." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int Maximum
    {
      get { return m_maximum; }
      set
      {
        if( value.Equals( m_maximum ) )
          return;

        // The mirror of Minimum: Value is clamped against the old m_maximum here.
        if( value < this.Value )
          this.Value = value;

        // A Maximum below Minimum collapses the range to the single value Minimum.
        if( value < m_minimum )
        {
          m_maximum = m_minimum;
          this.Value = m_minimum;
        }
        else
        {
          m_maximum = value;
        }

        this.CalculateSteps();

        this.UpdateRectanglesWithValue();

        this.Invalidate();

        this.OnMaximumChanged( EventArgs.Empty );
      }
    }

    protected virtual void OnMaximumChanged( EventArgs e )
    {
      this.RaiseEvent( WinScrollBar.MaximumChangedEventKey, e );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Maximum property is changed." )]
    public event EventHandler MaximumChanged
    {
      add
      {
        this.Events.AddHandler( WinScrollBar.MaximumChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinScrollBar.MaximumChangedEventKey, value );
      }
    }

    #endregion Maximum Property

    #region Value Property
    [Category( "Behavior" )]
    [DefaultValue( 0 )]
    [Description( "Value that represents the current position of the scroll thumb on the scrollbar." )]
    public int Value
    {
      get { return m_value; }
      set
      {
        if( value != m_value )
        {
          // Out-of-range values are clamped. If Value is already at that bound, nothing changes
          // and ValueChanged is not raised.
          if( value > m_maximum )
          {
            if( m_value == m_maximum )
              return;
            else
              m_value = m_maximum;
          }
          else if( value < m_minimum )
          {
            if( m_value == m_minimum )
              return;
            else
              m_value = m_minimum;
          }
          else
          {
            m_value = value;
          }

          // The old thumb area is invalidated before the rectangles are recomputed and the new
          // area after, so both are repainted. While the shaft is held, that shaft is repainted
          // too because its size changes.
          switch( m_scrollingState )
          {
            case ScrollingState.MouseHoldingPreviousShaft:
              this.Invalidate( m_thumb );
              this.Invalidate( m_previousShaft );
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;

            case ScrollingState.MouseHoldingNextShaft:
              this.Invalidate( m_thumb );
              this.Invalidate( m_nextShaft );
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;

            // While the thumb is dragged, UpdateRectangleAndValueFromPosition has already placed
            // the thumb, so the value is not allowed to move it again.
            case ScrollingState.MouseMovingThumb:
              break;

            default:
              this.Invalidate( m_thumb );
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;
          }

          this.OnValueChanged( new EventArgs() );
        }
      }
    }
    #endregion Value Property

    #region PreviousButton Property

    internal Rectangle PreviousButton
    {
      get { return m_previousButton; }
      set { m_previousButton = value; }
    }

    #endregion PreviousButton Property

    #region NextButton Property

    internal Rectangle NextButton
    {
      get { return m_nextButton; }
      set { m_nextButton = value; }
    }

    #endregion NextButton Property

    #region PreviousShaft Property

    internal Rectangle PreviousShaft
    {
      get { return m_previousShaft; }
      set { m_previousShaft = value; }
    }

    #endregion PreviousShaft Property

    #region NextShaft Property

    internal Rectangle NextShaft
    {
      get { return m_nextShaft; }
      set { m_nextShaft = value; }
    }

    #endregion NextShaft Property

    #region Thumb Property

    internal Rectangle Thumb
    {
      get { return m_thumb; }
      set { m_thumb = value; }
    }

    #endregion Thumb Property

    #region ThumbStartPosition Property

    internal Point ThumbStartPosition
    {
      get { return this.m_thumbStartPosition; }
    }

    #endregion ThumbStartPosition Property

    #region ThumbHoldingPoint Property

    internal Point ThumbHoldingPoint
    {
      get { return m_thumbHoldingPoint; }
    }

    #endregion ThumbHoldingPoint Property

    #region State Property

    internal enum ScrollingState : int
    {
      None,
      MouseMovingThumb,
      MouseMovingThumbTooFar,
      MouseMovingThumbReallyTooFar,
      MouseHoldingPreviousButton,
      MouseHoldingNextButton,
      MouseHoldingPreviousShaft,
      MouseHoldingNextShaft,
      MouseOverThumb,
      MouseOverPreviousButton,
      MouseOverNextButton,
      Disabled,
      MouseOverPreviousShaft,
      MouseOverNextShaft,
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    internal ScrollingState State
    {
      get
      {
        return m_scrollingState;
      }

      set
      {
        m_scrollingState = value;
      }
    }
    #endregion State Property

    #region OnEnabledChanged Method

    protected override void OnEnabledChanged( EventArgs e )
    {
      if( !this.Enabled )
        this.State = ScrollingState.Disabled;

      base.OnEnabledChanged( e );

      this.UpdateRectanglesWithValue();

      this.Invalidate();
    }

    #endregion

    #region OnScroll Method

    protected virtual void OnScroll( ScrollEventArgs e )
    {
      if( this.Scroll != null )
        Scroll( this, e );
    }

    #endregion

    #region OnSizeChanged Method

    protected override void OnSizeChanged( EventArgs e )
    {
      this.UpdateRectanglesWithValue();

      base.OnSizeChanged( e );
    }

    #endregion

    #region OnValueChanged Method

    protected virtual void OnValueChanged( EventArgs e )
    {
      // A fresh EventArgs is passed rather than e.
      if( this.ValueChanged != null )
        this.ValueChanged( this, new EventArgs() );
    }
    #endregion

    #region OnMouseUp Method

    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Dispose();
        m_timer = null;
      }

      this.Invalidate();

      base.OnMouseUp( e );
    }

    #endregion

    #region OnMouseLeave Method

    protected override void OnMouseLeave( EventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Dispose();
        m_timer = null;
      }

      // (-1, -1) lies outside every element rectangle, so the hover state is cleared once the
      // mouse button is released.
      this.UpdateUIWhenMouseOver( new Point( -1, -1 ) );

      base.OnMouseLeave( e );
    }

    #endregion

    #region OnMouseMove Method

    protected override void OnMouseMove( MouseEventArgs e )
    {
      Point p = new Point( e.X, e.Y );

      this.UpdateUIWhenMouseOver( p );

      base.OnMouseMove( e );
    }

    #endregion

    #region OnMouseDown Method

    protected override void OnMouseDown( MouseEventArgs e )
    {
      Point p = new Point( e.X, e.Y );

      // Control.MouseButtons reads the live state, so the press is handled only when the left
      // button alone is down.
      if( Control.MouseButtons == MouseButtons.Left )
      {
        if( m_previousButton.Contains( p ) )
        {
          this.State = ScrollingState.MouseHoldingPreviousButton;

          this.Invalidate( m_previousButton );

          if( m_timer != null )
            m_timer.Dispose();

          m_timer = new Timer();

          // The first repeat comes after 500 ms. The Holding handlers then drop the interval to 15
          // ms for continuous scrolling.
          m_timer.Interval = 500;
          m_timer.Tick += new EventHandler( this.HoldingPreviousButton );

          m_timer.Start();

          //If a WinHorizontalScrollBar is in RTL, we have to reverse the behavior
          if( ( this is WinHorizontalScrollBar ) && ( this.RightToLeft == RightToLeft.Yes ) )
            this.SmallScrollNext();
          else
            this.SmallScrollPrevious();
        }
        else if( m_nextButton.Contains( p ) )
        {
          this.State = ScrollingState.MouseHoldingNextButton;

          this.Invalidate( m_nextButton );

          if( m_timer != null )
            m_timer.Dispose();

          m_timer = new Timer();

          m_timer.Interval = 500;
          m_timer.Tick += new EventHandler( this.HoldingNextButton );

          m_timer.Start();

          //If a WinHorizontalScrollBar is in RTL, we have to reverse the behavior
          if( ( this is WinHorizontalScrollBar ) && ( this.RightToLeft == RightToLeft.Yes ) )
            this.SmallScrollPrevious();
          else
            this.SmallScrollNext();
        }
        else if( !m_thumb.IsEmpty )
        {
          if( m_previousShaft.Contains( p ) )
          {
            this.State = ScrollingState.MouseHoldingPreviousShaft;

            this.Invalidate( m_previousShaft );

            if( m_timer != null )
              m_timer.Dispose();

            m_timer = new Timer();

            m_timer.Interval = 500;
            m_timer.Tick += new EventHandler( this.HoldingPreviousShaft );

            m_timer.Start();

            this.LargeScrollPreviousUpToMouse();
          }
          else if( m_nextShaft.Contains( p ) )
          {
            this.State = ScrollingState.MouseHoldingNextShaft;

            this.Invalidate( m_nextShaft );

            if( m_timer != null )
              m_timer.Dispose();

            m_timer = new Timer();

            m_timer.Interval = 500;
            m_timer.Tick += new EventHandler( this.HoldingNextShaft );

            m_timer.Start();

            this.LargeScrollNextUpToMouse();
          }
          else if( m_thumb.Contains( p ) && ( this.Maximum != this.Minimum ) )
          {
            // Records the grab point and Value so a drag can follow the mouse and be cancelled
            // back to SavedValue.
            this.SaveValues( p );

            this.Invalidate( m_thumb );
          }
        }

        // Forces an immediate repaint so the pressed look shows before the timer starts repeating.
        this.Update();
      }

      base.OnMouseDown( e );
    }

    #endregion OnMouseDown Method

    #region OnDispose Method

    protected override void Dispose( bool disposing )
    {
      // The timer is released after the base dispose. A late Tick is already guarded by the null
      // check in the handlers.
      base.Dispose( disposing );

      if( disposing )
      {
        if( m_timer != null )
        {
          m_timer.Dispose();
          m_timer = null;
        }
      }
    }

    #endregion

    #region Private Methods

    internal void UpdateUIWhenMouseOver( Point ptCursor )
    {
      // Both arrows are always repainted because their look depends on State, which may change
      // below.
      this.Invalidate( m_previousButton );
      this.Invalidate( m_nextButton );
      if( !m_overElementRectangle.IsEmpty )
        this.Invalidate( m_overElementRectangle );

      // Hover tracking is skipped while any button is held, so the pressing state is not
      // overwritten.
      if( Control.MouseButtons == MouseButtons.None )
      {
        if( m_previousButton.Contains( ptCursor ) )
        {
          m_overElementRectangle = m_previousButton;

          this.State = ScrollingState.MouseOverPreviousButton;

          this.Invalidate( m_overElementRectangle );
        }
        else if( m_nextButton.Contains( ptCursor ) )
        {
          m_overElementRectangle = m_nextButton;

          this.State = ScrollingState.MouseOverNextButton;

          this.Invalidate( m_overElementRectangle );
        }
        else if( m_thumb.Contains( ptCursor ) )
        {
          m_overElementRectangle = m_thumb;

          this.State = ScrollingState.MouseOverThumb;

          this.Invalidate( m_overElementRectangle );
        }
        else if( m_previousShaft.Contains( ptCursor ) )
        {
          m_overElementRectangle = m_previousShaft;

          this.State = ScrollingState.MouseOverPreviousShaft;

          this.Invalidate( m_previousShaft );
        }
        else if( m_nextShaft.Contains( ptCursor ) )
        {
          m_overElementRectangle = m_nextShaft;

          this.State = ScrollingState.MouseOverNextShaft;

          this.Invalidate( m_nextShaft );
        }
        else
        {
          m_overElementRectangle = Rectangle.Empty;

          this.State = ScrollingState.None;
        }
      }

      this.Update();
    }

    /// <summary>
    /// position is a thumb coordinate that the derived class maps to a value. Scroll fires with
    /// ThumbPosition only when the mapped value differs from Value.
    /// </summary>
    internal void UpdateRectangleAndValueFromPosition( int position )
    {
      this.Invalidate( m_thumb );

      int newValue;
      this.UpdateFromThumbPosition( position, out newValue );

      this.Invalidate( m_thumb );

      if( newValue != this.Value )
      {
        this.Value = newValue;

        this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbPosition, this.Value ) );

        this.Update();
      }
    }

    internal void HoldingPreviousButton( object sender,
                                          EventArgs e )
    {
      // The timer may already be null after mouse-up or mouse-leave. A Tick that was queued before
      // then is ignored.
      if( m_timer != null )
      {
        m_timer.Interval = 15;

        // Repeats stop once the button is released, the state changes or the bound is reached. The
        // timer keeps running until mouse-up or mouse-leave.
        if( ( m_scrollingState == ScrollingState.MouseHoldingPreviousButton )
            && ( Control.MouseButtons == MouseButtons.Left )
            && ( this.Value != this.Minimum ) )
        {
          //If a WinHorizontalScrollBar is in RTL, we have to reverse the behavior
          if( ( this is WinHorizontalScrollBar ) && ( this.RightToLeft == RightToLeft.Yes ) )
            this.SmallScrollNext();
          else
            this.SmallScrollPrevious();

          this.Update();
        }
      }
    }

    internal void HoldingNextButton( object sender, EventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Interval = 15;

        // The repeat stops at the same Maximum - LargeChange + 1 limit that SmallScrollNext clamps
        // to. This keeps the timer from calling SmallScrollNext once it can no longer move.
        if( ( m_scrollingState == ScrollingState.MouseHoldingNextButton )
        && ( Control.MouseButtons == MouseButtons.Left )
        && ( this.Value != ( m_maximum - m_largeChange ) + 1 ) )
        {
          //If a WinHorizontalScrollBar is in RTL, we have to reverse the behavior
          if( ( this is WinHorizontalScrollBar ) && ( this.RightToLeft == RightToLeft.Yes ) )
            this.SmallScrollPrevious();
          else
            this.SmallScrollNext();

          this.Update();
        }
      }
    }

    internal void HoldingPreviousShaft( object sender, EventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Interval = 15;

        if( ( m_scrollingState == ScrollingState.MouseHoldingPreviousShaft )
        && ( Control.MouseButtons == MouseButtons.Left )
        && ( this.Value != this.Minimum ) )
        {
          this.LargeScrollPreviousUpToMouse();

          this.Update();
        }
      }
    }

    internal void HoldingNextShaft( object sender, EventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Interval = 15;

        // The limit matches LargeScrollNext's clamp, Maximum - LargeChange + 1.
        if( ( m_scrollingState == ScrollingState.MouseHoldingNextShaft )
        && ( Control.MouseButtons == MouseButtons.Left )
        && ( this.Value != ( m_maximum - m_largeChange ) + 1 ) )
        {
          this.LargeScrollNextUpToMouse();

          this.Update();
        }
      }
    }

    internal void LargeScrollNext()
    {
      ScrollEventArgs e = new ScrollEventArgs( ScrollEventType.LargeIncrement, this.Value );

      // Incremental scrolling stops at Maximum - LargeChange + 1, the last value where a full
      // LargeChange page still fits. With Minimum 0, Maximum 100 and LargeChange 10, the top is
      // 91, not 100.
      if( this.LargeChange + this.Value <= ( m_maximum - m_largeChange ) + 1 )
        e.NewValue += this.LargeChange;
      else if( this.Value != ( m_maximum - m_largeChange ) + 1 )
        e.NewValue = ( m_maximum - m_largeChange ) + 1;

      // Scroll fires before Value is assigned, so a handler can change e.NewValue, and the
      // adjusted value is the one applied. Value then clamps it to Minimum..Maximum.
      this.OnScroll( e );

      this.Value = e.NewValue;
    }

    internal void LargeScrollPrevious()
    {
      ScrollEventArgs e = new ScrollEventArgs( ScrollEventType.LargeDecrement, this.Value );

      // Backward steps clamp at Minimum. When already at Minimum, NewValue stays and Scroll still
      // fires.
      if( this.Value - this.LargeChange >= this.Minimum )
        e.NewValue -= this.LargeChange;
      else if( this.Value != this.Minimum )
        e.NewValue = this.Minimum;

      this.OnScroll( e );

      this.Value = e.NewValue;
    }

    internal void SmallScrollNext()
    {
      ScrollEventArgs e = new ScrollEventArgs( ScrollEventType.SmallIncrement, this.Value );

      // The forward clamp is Maximum - LargeChange + 1, the same as LargeScrollNext. From 90 with
      // SmallChange 1 the next value is 91. From 91 NewValue stays 91, so Scroll still fires but
      // Value does not change.
      if( this.SmallChange + this.Value <= ( m_maximum - m_largeChange ) + 1 )
        e.NewValue += this.SmallChange;
      else if( this.Value != ( m_maximum - m_largeChange ) + 1 )
        e.NewValue = ( m_maximum - m_largeChange ) + 1;

      this.OnScroll( e );

      this.Value = e.NewValue;
    }

    internal void SmallScrollPrevious()
    {
      ScrollEventArgs e = new ScrollEventArgs( ScrollEventType.SmallDecrement, this.Value );

      if( this.Value - this.SmallChange >= this.Minimum )
        e.NewValue -= this.SmallChange;
      else if( this.Value != this.Minimum )
        e.NewValue = this.Minimum;

      this.OnScroll( e );

      this.Value = e.NewValue;
    }

    private void CalculateSteps()
    {
      // The range size is Maximum - Minimum + 1, so a one-value range gives LargeChange 1.
      if( m_largeChange > ( ( m_maximum - m_minimum ) + 1 ) )
        m_largeChange = ( ( m_maximum - m_minimum ) + 1 );

      if( m_smallChange > m_largeChange )
        m_smallChange = m_largeChange;
    }

    private void SaveValues( Point ptCursor )
    {
      m_thumbStartPosition = ptCursor;

      // The grab point is stored relative to the thumb's top-left so the thumb does not jump under
      // the cursor while dragged.
      ptCursor.Offset( -m_thumb.X, -m_thumb.Y );

      m_thumbHoldingPoint = ptCursor;

      this.State = ScrollingState.MouseMovingThumb;

      m_savedValue = this.Value;
    }

    #endregion

    #region Members

    private static readonly object BackColorKey = new object();
    private static readonly object LargeChangeChangedEventKey = new object();
    private static readonly object SmallChangeChangedEventKey = new object();
    private static readonly object MinimumChangedEventKey = new object();
    private static readonly object MaximumChangedEventKey = new object();

    private Timer m_timer;

    private Point m_thumbHoldingPoint;
    private Point m_thumbStartPosition;
    private Int32 m_savedValue; // used to save Value in case of cancel

    private int m_largeChange;
    private int m_smallChange;
    private int m_minimum;
    private int m_maximum;
    private int m_value;

    private Rectangle m_previousButton;
    private Rectangle m_nextButton;
    private Rectangle m_previousShaft;
    private Rectangle m_nextShaft;
    private Rectangle m_thumb;
    private Rectangle m_overElementRectangle;

    private ScrollingState m_scrollingState;

    #endregion

    #region Constructors / Dispose

    protected WinScrollBar()
    {
      // These match the Default* properties, so a new instance does not serialize them.
      m_largeChange = 10;
      m_smallChange = 1;
      m_maximum = 100;

      this.Initialize();
    }

    /// <summary>
    /// Copies the range, value and layout rectangles. The timer, hover and drag points and State
    /// are not copied.
    /// </summary>
    protected WinScrollBar( Type callerType )
      : this()
    {
    }

    protected WinScrollBar( WinScrollBar template )
      : base( template )
    {
      m_largeChange = template.m_largeChange;
      m_maximum = template.m_maximum;
      m_minimum = template.m_minimum;
      m_smallChange = template.m_smallChange;
      m_value = template.m_value;

      m_nextButton = template.m_nextButton;
      m_nextShaft = template.m_nextShaft;
      m_previousButton = template.m_previousButton;
      m_previousShaft = template.m_previousShaft;
      m_thumb = template.m_thumb;

      m_savedValue = template.m_savedValue;
    }

    private void Initialize()
    {
      base.SetStyle( ControlStyles.StandardClick, true );

      // Resizing triggers UpdateRectanglesWithValue in OnSizeChanged instead of a full redraw.
      base.SetStyle( ControlStyles.ResizeRedraw, false );
      base.SetStyle( ControlStyles.UserPaint, true );

      base.SetStyle( ControlStyles.DoubleBuffer, true );

      this.AdjustToSystemColors();
    }

    #endregion

    #region Public Properties

    #region BackgroundImage Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override Image BackgroundImage
    {
      get
      {
        return null;
      }

      set
      {
        // Setting a background image is not supported. Reading it always returns null.
        throw new NotSupportedException( "Cannot set the background image on a " + this.GetType().ToString() + "." );
      }
    }
    #endregion BackgroundImage Property

    #region BackColor Property

    private bool ShouldSerializeBackColor()
    {
      return ( this.BackColor != this.DefaultBackColor );
    }

    protected virtual Color DefaultBackColor
    {
      get { return SystemColors.Control; }
    }

    public override Color BackColor
    {
      get
      {
        // The colour lives in the control's property store. Without an entry, DefaultBackColor is
        // used, which allows ResetBackColor to remove the entry.
        if( this.IsPropertyDefined( BackColorKey ) )
          return (Color)this.GetPropertyValue( BackColorKey );

        return this.DefaultBackColor;
      }
      set
      {
        this.Properties[BackColorKey] = value;

        this.OnBackColorChanged( EventArgs.Empty );

        this.Invalidate( true );
      }
    }

    public override void ResetBackColor()
    {
      this.RemovePropertyValue( BackColorKey );

      this.Invalidate( true );
    }
    #endregion BackColor Property

    #region RightToLeft Property

    public override RightToLeft RightToLeft
    {
      set
      {
        base.RightToLeft = value;

        //Must invalidate the area so the buttons are repainted
        this.Invalidate( true );
      }
      get
      {
        return base.RightToLeft;
      }
    }

    #endregion RightToLeft Property

    #endregion Public Properties

    #region Events

    #region ValueChanged Event

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Value property is changed." )]
    public event EventHandler ValueChanged;

    #endregion

    #region Scroll Event

    [Category( "Action" )]
    [Description( "Raised when the scroll thumb has been moved by either a mouse or keyboard action." )]
    public event ScrollEventHandler Scroll;

    #endregion Scroll Event

    #endregion

    #region Methods

    #region PerformScroll Method

    public void PerformScroll( ScrollType scrollType )
    {
      switch( scrollType )
      {
        case ScrollType.First:
          this.Value = this.Minimum;
          break;

        case ScrollType.Last:
          // This jumps straight to Maximum without Scroll, unlike the increments, which stop at
          // Maximum - LargeChange + 1.
          this.Value = this.Maximum;
          break;

        case ScrollType.LargeIncrement:
          this.LargeScrollNext();
          break;

        case ScrollType.LargeDecrement:
          this.LargeScrollPrevious();
          break;

        case ScrollType.SmallIncrement:
          this.SmallScrollNext();
          break;

        case ScrollType.SmallDecrement:
          this.SmallScrollPrevious();
          break;
      }
    }
    #endregion PerformScroll Method

    #endregion

    #region Abstract Internal Methods

    internal abstract void UpdateFromThumbPosition( int position, out int newValue );

    internal abstract void LargeScrollNextUpToMouse();

    internal abstract void LargeScrollPreviousUpToMouse();

    internal abstract void UpdateRectanglesWithValue();

    #endregion

  }

  #endregion
}
