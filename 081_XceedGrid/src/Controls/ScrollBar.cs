/*
 * Abstract themed scroll bar control holding the range, the value, the small and large steps, and
 * the five part rectangles that a derived class lays out through the abstract methods. A mouse
 * press is hit-tested against those rectangles. Arrow buttons scroll by SmallChange, shaft presses
 * page by LargeChange, and a thumb press hands off to the derived class's drag logic. One shared
 * timer repeats the button and shaft actions while the left button stays down. Each scroll step
 * raises Scroll before assigning Value; the Value setter recomputes the rectangles, repaints
 * synchronously and raises ValueChanged. The height follows system window preferences through a
 * UserPreferenceChanged subscription held while the handle exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.UIStyle;


namespace Xceed.Grid.Controls
{
  [ToolboxItem( false )]
  internal abstract class ScrollBar : Control
  {

    #region INTERNAL

    /// <summary>
    /// Turns a thumb offset in pixels into a value and replaces the part rectangles; called by
    /// UpdateRectangleAndValueFromPosition.
    /// </summary>
    protected abstract void UpdateFromThumbPosition( int position, out int newValue );
    /// <summary>
    /// Called by OnMouseDown when the thumb is pressed, to start a drag.
    /// </summary>
    protected abstract void SaveValues( Point ptCursor );
    /// <summary>
    /// Pages one step toward the cursor while it is still past the thumb; runs on the shaft press
    /// and on each timer tick.
    /// </summary>
    protected abstract void LargeScrollNextUpToMouse();
    protected abstract void LargeScrollPreviousUpToMouse();
    /// <summary>
    /// Recomputes the part rectangles from Value. It is run by the range and step setters, by
    /// State, Enabled and size changes, and by most Value changes.
    /// </summary>
    protected abstract void UpdateRectanglesWithValue();
    /// <summary>
    /// Sets Size from system metrics. AdjustToUserPreferences compares the size before and after to
    /// decide whether ThemeChanged is raised.
    /// </summary>
    protected abstract void ResetSize();


    protected delegate void HoldingButtonDelegate();

    /// <summary>
    /// Hover states are tracked only while no mouse button is down, so drag and holding states
    /// survive moves and leaving the control. Buttons are tested before the thumb, and anywhere
    /// else resets the state to None.
    /// </summary>
    protected void UpdateUIWhenMouseOver()
    {
      Point ptCursor = PointToClient( Cursor.Position );

      // Cursor is over one of the parts only if no button are pressed.        
      if( Control.MouseButtons == MouseButtons.None )
      {
        if( m_previousButton.Contains( ptCursor ) )
        {
          this.State = ScrollingState.MouseOverPreviousButton;
          return;
        }

        if( m_nextButton.Contains( ptCursor ) )
        {
          this.State = ScrollingState.MouseOverNextButton;
          return;
        }

        if( m_thumb.Contains( ptCursor ) )
        {
          this.State = ScrollingState.MouseOverThumb;
          return;
        }

        this.State = ScrollingState.None;
      }
    }

    /// <summary>
    /// Both the old and the new thumb areas are invalidated so no trace is left behind. Value and a
    /// ThumbTrack Scroll event change only when the position maps to a different value. While the
    /// state is MouseMovingThumb, the Value setter keeps the rectangles computed from the pixel
    /// position, so the thumb follows the pointer rather than snapping to the value's spot.
    /// </summary>
    protected void UpdateRectangleAndValueFromPosition( int position )
    {
      // Always invalidate previous thumb rectangle.
      Invalidate( m_thumb );

      int newValue;
      this.UpdateFromThumbPosition( position, out newValue );

      // Always invalidate the updated rectangle to avoid traces.
      Invalidate( m_thumb );

      if( newValue != this.Value )
      {
        this.Value = newValue;
        // send ThumbTrack event.
        this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbTrack, this.Value ) );
      }
    }

    /// <summary>
    /// Timer tick while the previous arrow is held. OnMouseDown sets the first tick 500 ms after
    /// the press; after that, ticks come every 15 ms. A tick does nothing unless this button's
    /// holding state is current and the left button is still physically down. This check also makes
    /// handlers left on the shared timer for other parts do nothing.
    /// </summary>
    protected void HoldingPreviousButton( object sender, EventArgs e )
    {
      if( m_timer != null )
        m_timer.Interval = 15;

      //ButtonBase.MouseButtons does not provide us with the correct status as 
      //soon as the mouse is released, therefore, we must use Control.MouseButtons.
      if( ( m_scrollingState == ScrollingState.MouseHoldingPreviousButton )
        && ( Control.MouseButtons == MouseButtons.Left ) )
      {
        //Verify the boundaries to make sure we can resume scrolling, otherwise we are already at the boundaries, then stop scrolling. 
        if( this.Value != this.Minimum )
        {
          this.SmallScrollPrevious();
        }
      }
    }

    /// <summary>
    /// Same as HoldingPreviousButton for the next arrow. It stops at Maximum - LargeChange + 1,
    /// which is 96 for the default range 0..100 with LargeChange 5.
    /// </summary>
    protected void HoldingNextButton( object sender, EventArgs e )
    {
      if( m_timer != null )
        m_timer.Interval = 15;

      //ButtonBase.MouseButtons does not provide us with the correct status as 
      //soon as the mouse is released, therefore, we must use Control.MouseButtons.
      if( ( m_scrollingState == ScrollingState.MouseHoldingNextButton )
        && ( Control.MouseButtons == MouseButtons.Left ) )
      {
        //Verify the boundaries to make sure we can resume scrolling, otherwise we are already at the boundaries, then stop scrolling.
        if( this.Value != Maximum - this.LargeChange + 1 )
        {
          this.SmallScrollNext();
        }
      }
    }

    /// <summary>
    /// Shaft version: each tick pages toward the cursor, and the derived class stops paging once
    /// the thumb has reached it.
    /// </summary>
    protected void HoldingPreviousShaft( object sender, EventArgs e )
    {
      if( m_timer != null )
        m_timer.Interval = 15;

      //ButtonBase.MouseButtons does not provide us with the correct status as 
      //soon as the mouse is released, therefore, we must use Control.MouseButtons.
      if( ( m_scrollingState == ScrollingState.MouseHoldingPreviousShaft )
        && ( Control.MouseButtons == MouseButtons.Left ) )
      {
        if( this.Value != Minimum )
        {
          this.LargeScrollPreviousUpToMouse();
        }
      }
    }

    /// <summary>
    /// Same for the next shaft, bounded by Maximum - LargeChange + 1.
    /// </summary>
    protected void HoldingNextShaft( object sender, EventArgs e )
    {
      if( m_timer != null )
        m_timer.Interval = 15;

      //ButtonBase.MouseButtons does not provide us with the correct status as 
      //soon as the mouse is released, therefore, we must use Control.MouseButtons.
      if( ( m_scrollingState == ScrollingState.MouseHoldingNextShaft )
        && ( Control.MouseButtons == MouseButtons.Left ) )
      {
        if( this.Value != Maximum - LargeChange + 1 )
        {
          this.LargeScrollNextUpToMouse();
        }
      }
    }

    /// <summary>
    /// Scroll is raised with the proposed value before Value is assigned from the same event args,
    /// so a handler that changes NewValue changes the result. Example with range 0..100 and
    /// LargeChange 5 (top 96): Value 90 becomes 95, Value 93 becomes 96, and at 96 the event still
    /// fires with NewValue 96.
    /// </summary>
    protected internal void LargeScrollNext()
    {
      ScrollEventArgs se = new ScrollEventArgs( ScrollEventType.LargeIncrement, this.Value );

      if( ( this.LargeChange + this.Value ) <= ( m_maximum - this.LargeChange + 1 ) )
      {        
        se.NewValue += this.LargeChange;
      }
      else
      {
        if( this.Value != ( m_maximum - this.LargeChange + 1 ) )
        {
          se.NewValue = m_maximum - this.LargeChange + 1;
        }
      }
      
      this.OnScroll( se );

      this.Value = se.NewValue;
    }

    /// <summary>
    /// Mirror of LargeScrollNext, bounded by Minimum. With LargeChange 5 and Minimum 0, Value 7
    /// becomes 2 and Value 3 becomes 0.
    /// </summary>
    protected internal void LargeScrollPrevious()
    {
      ScrollEventArgs se = new ScrollEventArgs( ScrollEventType.LargeDecrement, this.Value );

      if( ( this.Value - this.LargeChange ) >= this.Minimum )
      {        
        se.NewValue -= this.LargeChange;
      }
      else
      {
        if( this.Value != this.Minimum )
        {
          se.NewValue = this.Minimum;
        }
      }
      
      this.OnScroll( se );

      this.Value = se.NewValue;
    }

    /// <summary>
    /// Like LargeScrollNext, with SmallChange as the step. The default SmallChange 1 moves 95 to 96
    /// and then stays at 96.
    /// </summary>
    protected internal void SmallScrollNext()
    {
      ScrollEventArgs se = new ScrollEventArgs( ScrollEventType.SmallIncrement, this.Value );

      if( ( this.SmallChange + this.Value ) <= ( m_maximum - this.LargeChange + 1 ) )
      {        
        se.NewValue += this.SmallChange;
      }
      else
      {
        if( this.Value != ( m_maximum - this.LargeChange + 1 ) )
        {
          se.NewValue = m_maximum - this.LargeChange + 1;
        }
      }
      
      this.OnScroll( se );

      this.Value = se.NewValue;
    }

    protected internal void SmallScrollPrevious()
    {
      ScrollEventArgs se = new ScrollEventArgs( ScrollEventType.SmallDecrement, this.Value );

      if( ( this.Value - this.SmallChange ) >= this.Minimum )
      {        
        se.NewValue -= this.SmallChange;
      }
      else
      {
        if( this.Value != this.Minimum )
        {
          se.NewValue = this.Minimum;
        }
      }
      
      this.OnScroll( se );

      this.Value = se.NewValue;
    }

    #endregion

    #region PUBLIC / PROTECTED

    /// <summary>
    /// Double buffering and user painting let the Theme draw every part. Selectable is off so
    /// clicking the bar does not take focus. AdjustToUserPreferences(null) sizes the control at
    /// once through the derived ResetSize.
    /// </summary>
    public ScrollBar( Theme theme )
    {
      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.Selectable, false );
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.UserPaint, true );

      m_theme = theme;
      this.AdjustToUserPreferences( null );
    }


    public event EventHandler ThemeChanged;


    /// <summary>
    /// Hides the base Enabled so that a change also recomputes the rectangles, because UIState,
    /// which feeds the theme layout, reports Disabled while the control is disabled. Invalidating
    /// with true repaints child controls too.
    /// </summary>
    new public bool Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        if( base.Enabled != value )
        {
          base.Enabled = value;

          // Update all individual for the display purpose.
          this.UpdateRectanglesWithValue();

          base.Invalidate( true );
        }
      }
    }

    /// <summary>
    /// Every assignment ends with CalculateSteps, which caps the stored step at the range span,
    /// followed by a relayout. The highest scrolled value, Maximum - LargeChange + 1, and the theme
    /// layout both take LargeChange.
    /// </summary>
    public int LargeChange
    {
      get
      {
        return m_largeChange;
      }
      set
      {
        // Acceptable boundaries are limited to the following range :
        if( m_largeChange > ( m_maximum - m_minimum + 1 ) )
        {
          m_largeChange = m_maximum - m_minimum + 1;
        }
        else
        {
          m_largeChange = value;
        }

        this.CalculateSteps();

        // Update all individual for the display purpose.
        this.UpdateRectanglesWithValue();
        base.Invalidate();
      }
    }

    /// <summary>
    /// Each assignment is followed by CalculateSteps, which keeps SmallChange no larger than
    /// LargeChange.
    /// </summary>
    public int SmallChange
    {
      get
      {
        return m_smallChange;
      }
      set
      {
        // Acceptable boundaries are limited to the following range :

        if( m_smallChange > m_largeChange )
        {
          m_smallChange = m_largeChange;
        }
        else
        {
          m_smallChange = value;
        }

        this.CalculateSteps();

        // Update all individual for the display purpose.
        this.UpdateRectanglesWithValue();
        base.Invalidate();
      }
    }

    /// <summary>
    /// After an assignment, CalculateSteps shrinks the steps to fit the new span and the rectangles
    /// are recomputed; Value is not re-clamped here.
    /// </summary>
    public int Minimum
    {
      get
      {
        return m_minimum;
      }
      set
      {
        if( m_minimum > m_maximum )
        {
          m_minimum = m_maximum;
        }
        else
        {
          m_minimum = value;
        }

        this.CalculateSteps();

        // Update all individual for the display purpose
        this.UpdateRectanglesWithValue();

        base.Invalidate();
      }
    }

    public int Maximum
    {
      get
      {
        return m_maximum;
      }
      set
      {
        // Acceptable boundaries are limited to the following range :
        if( m_maximum < m_minimum )
        {
          m_maximum = m_minimum;
        }
        else
        {
          m_maximum = value;
        }

        this.CalculateSteps();

        // Update all individual for the display purpose.
        this.UpdateRectanglesWithValue();
        base.Invalidate();
      }
    }

    /// <summary>
    /// Assignments outside Minimum..Maximum are clamped. When Value already sits at the limit that
    /// was exceeded, the setter returns without raising ValueChanged.
    /// </summary>
    public int Value
    {
      get
      {
        return m_value;
      }
      set
      {
        if( value != m_value )
        {
          this.Invalidate( this.m_thumb );

          // Acceptable boundaries are limited to the following range :
          if( value > m_maximum )
          {
            if( m_value == m_maximum )
              return;

            // If the value is greater than the maximum, then the value is the maximum.        
            m_value = m_maximum;
          }
          else if( value < m_minimum )
          {
            if( m_value == m_minimum )
              return;

            // If the value is lesser than the minimum, then the value is the minimum.        
            m_value = m_minimum;
          }
          else
          {
            m_value = value;
          }

          // While a shaft is held, the shaft area is repainted too, since the thumb moves across
          // it. During a normal thumb drag, the rectangles already set from the pixel position are
          // kept. Every other state recomputes them from the new value.
          switch( m_scrollingState )
          {
            case ScrollingState.MouseHoldingPreviousShaft:
              this.Invalidate( m_previousShaft );
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;
            case ScrollingState.MouseHoldingNextShaft:
              this.Invalidate( m_nextShaft );
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;
            case ScrollingState.MouseMovingThumb:
              // no action required because the UpdateRectangleAndValueFromPosition already invalidate the control.
              break;
            default:
              this.UpdateRectanglesWithValue();
              this.Invalidate( m_thumb );
              break;
          }

          // Paints synchronously, so the thumb is redrawn before ValueChanged handlers run.
          this.Update();

          this.OnValueChanged( new EventArgs() );
        }
      }
    }

    /// <summary>
    /// Changing the theme only repaints. The rectangles keep their current layout until the next
    /// recompute, and ThemeChanged is not raised here.
    /// </summary>
    public Theme Theme
    {
      get
      {
        return m_theme;
      }
      set
      {
        if( m_theme != value )
        {
          m_theme = value;
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// MouseMovingThumbTooFar means the thumb is held at one end while the cursor is past the drag
    /// range. MouseMovingThumbReallyTooFar means the pointer has gone far enough that the drag was
    /// undone. Disabled is set when UIState is read on a disabled control.
    /// </summary>
    public enum ScrollingState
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
      Disabled
    }


    /// <summary>
    /// A change recomputes the rectangles, because UIState is an input to the theme layout, and
    /// then repaints the whole control. Assigning the same state does nothing.
    /// </summary>
    public ScrollingState State
    {
      get
      {
        return m_scrollingState;
      }
      set
      {
        if( m_scrollingState != value )
        {
          m_scrollingState = value;
          this.UpdateRectanglesWithValue();
          Invalidate();
        }
      }
    }


    public event EventHandler ValueChanged;
    public event ScrollEventHandler Scroll;

    /// <summary>
    /// Value at the moment the thumb was pressed, restored if the drag is abandoned.
    /// </summary>
    protected int SavedValue
    {
      get
      {
        return m_savedValue;
      }
      set
      {
        m_savedValue = value;
      }
    }

    /// <summary>
    /// The five part rectangles are plain storage in client coordinates. Derived classes write them
    /// after asking the theme for a layout, and these setters do not invalidate.
    /// </summary>
    protected internal Rectangle PreviousButton
    {
      get
      {
        return m_previousButton;
      }
      set
      {
        m_previousButton = value;
      }
    }

    protected internal Rectangle NextButton
    {
      get
      {
        return m_nextButton;
      }
      set
      {
        m_nextButton = value;
      }
    }

    protected internal Rectangle PreviousShaft
    {
      get
      {
        return m_previousShaft;
      }
      set
      {
        m_previousShaft = value;
      }
    }

    protected internal Rectangle NextShaft
    {
      get
      {
        return m_nextShaft;
      }
      set
      {
        m_nextShaft = value;
      }
    }

    protected internal Rectangle Thumb
    {
      get
      {
        return m_thumb;
      }
      set
      {
        m_thumb = value;
      }
    }

    /// <summary>
    /// Distance from the thumb's left edge to the press point, fixed for the whole drag.
    /// </summary>
    protected int RelativeInThumbHoldingPoint
    {
      get
      {
        return m_relativeInThumbHoldingPoint;
      }
      set
      {
        m_relativeInThumbHoldingPoint = value;
      }
    }

    /// <summary>
    /// Cursor X that the next drag move is measured from; -1 until the first thumb press.
    /// </summary>
    protected int ThumbHoldingPointPosition
    {
      get
      {
        return m_thumbHoldingPointPosition;
      }
      set
      {
        m_thumbHoldingPointPosition = value;
      }
    }

    /// <summary>
    /// SystemEvents is static and keeps its handlers alive, so the subscription is removed here.
    /// Removing a handler that is not attached does nothing, so repeating the removal after
    /// OnHandleDestroyed has no effect.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Subscribing per handle pairs with the removal in OnHandleDestroyed, so a recreated handle
    /// holds one subscription. Calling the handler with null runs AdjustToUserPreferences
    /// unconditionally, which picks up preference changes made while there was no handle.
    /// </summary>
    protected override void OnHandleCreated( EventArgs e )
    {
      base.OnHandleCreated( e );

      // Having to add event handler in here because if the system changes
      // while we are not rendered, we want to know.
      Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );
      this.SystemEvents_UserPreferenceChanged( null, null );
    }

    protected override void OnHandleDestroyed( EventArgs e )
    {
      Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );

      base.OnHandleDestroyed( e );
    }

    protected virtual void OnThemeChanged( EventArgs e )
    {
      if( this.ThemeChanged != null )
        this.ThemeChanged( this, e );
    }

    /// <summary>
    /// Releasing any button ends holding and dragging. The timer stops, and State None relays out
    /// the parts from the value, so a dragged thumb settles where its value puts it.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Stop();
      }

      this.State = ScrollingState.None;

      base.OnMouseUp( e );
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      this.UpdateUIWhenMouseOver();
      base.OnMouseEnter( e );
    }

    /// <summary>
    /// Leaving stops repeated button and shaft scrolling; the hover reset applies only when no
    /// button is down.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e )
    {
      if( m_timer != null )
      {
        m_timer.Stop();
      }

      this.UpdateUIWhenMouseOver();
      base.OnMouseLeave( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      this.UpdateUIWhenMouseOver();
      base.OnMouseMove( e );
    }

    /// <summary>
    /// Control.MouseButtons equal to Left means the press counts only when the left button alone is
    /// down. Hit-testing checks the arrow buttons first, then, only when a thumb is laid out, the
    /// shafts and the thumb.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      Point ptCursor = new Point( e.X, e.Y );

      if( Control.MouseButtons == MouseButtons.Left )
      {
        if( m_previousButton.Contains( ptCursor ) )
        {
          this.State = ScrollingState.MouseHoldingPreviousButton;

          // One timer is shared by all parts and created on the first press. Removing the handler
          // before adding it keeps it attached once; handlers for other parts stay attached but do
          // nothing because of their state checks. The action runs once right away and repeats
          // from the first tick 500 ms later.
          if( m_timer != null )
            m_timer.Stop();
          else
            m_timer = new Timer();

          m_timer.Interval = 500;
          m_timer.Tick -= new EventHandler( this.HoldingPreviousButton );
          m_timer.Tick += new EventHandler( this.HoldingPreviousButton );
          m_timer.Start();

          this.SmallScrollPrevious();
        }
        else if( m_nextButton.Contains( ptCursor ) )
        {
          this.State = ScrollingState.MouseHoldingNextButton;

          if( m_timer != null )
            m_timer.Stop();
          else
            m_timer = new Timer();

          m_timer.Interval = 500;
          m_timer.Tick -= new EventHandler( this.HoldingNextButton );
          m_timer.Tick += new EventHandler( this.HoldingNextButton );
          m_timer.Start();

          this.SmallScrollNext();
        }
        else if( !m_thumb.IsEmpty )
        {
          if( this.m_previousShaft.Contains( ptCursor ) )
          {
            this.State = ScrollingState.MouseHoldingPreviousShaft;

            if( m_timer != null )
              m_timer.Stop();
            else
              m_timer = new Timer();

            m_timer.Interval = 500;
            m_timer.Tick -= new EventHandler( this.HoldingPreviousShaft );
            m_timer.Tick += new EventHandler( this.HoldingPreviousShaft );
            m_timer.Start();

            this.LargeScrollPreviousUpToMouse();
          }
          else if( this.m_nextShaft.Contains( ptCursor ) )
          {
            this.State = ScrollingState.MouseHoldingNextShaft;

            if( m_timer != null )
              m_timer.Stop();
            else
              m_timer = new Timer();

            m_timer.Interval = 500;
            m_timer.Tick -= new EventHandler( this.HoldingNextShaft );
            m_timer.Tick += new EventHandler( this.HoldingNextShaft );
            m_timer.Start();

            this.LargeScrollNextUpToMouse();
          }
          else if( this.m_thumb.Contains( ptCursor )
            //Disable Scroll when the min and the max are the same
              && this.Maximum != this.Minimum )
          {
            // A drag starts only when Maximum differs from Minimum. SaveValues records the anchors
            // and sets MouseMovingThumb, then the thumb is repainted at once.
            this.SaveValues( ptCursor );

            // Don't need to update completly, mostly thumb position.        
            this.Invalidate( m_thumb );
            this.Update();
          }
        }
      }

      base.OnMouseDown( e );
    }

    /// <summary>
    /// Raised for every step, including ThumbTrack during drags. The LargeScroll and SmallScroll
    /// methods read NewValue back after this returns.
    /// </summary>
    protected virtual void OnScroll( ScrollEventArgs se )
    {
      if( this.Scroll != null )
        this.Scroll( this, se );
    }

    /// <summary>
    /// The rectangles depend on ClientRectangle, so any resize reruns the layout.
    /// </summary>
    protected override void OnSizeChanged( EventArgs e )
    {
      this.UpdateRectanglesWithValue();
      base.OnSizeChanged( e );
    }

    protected virtual void OnValueChanged( EventArgs e )
    {
      if( this.ValueChanged != null )
        this.ValueChanged( this, new EventArgs() );
    }
    #endregion

    /// <summary>
    /// ThemeChanged is raised only when the preference change actually altered the control's size.
    /// </summary>
    void SystemEvents_UserPreferenceChanged( object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e )
    {

      if( this.AdjustToUserPreferences( e ) )
      {
        this.OnThemeChanged( System.EventArgs.Empty );
      }
    }

    /// <summary>
    /// Keeps LargeChange within the span Maximum - Minimum + 1 and SmallChange within LargeChange.
    /// Example: range 0..9 has span 10, so a LargeChange of 20 becomes 10, and a SmallChange of 15
    /// then becomes 10 as well.
    /// </summary>
    void CalculateSteps()
    {
      // Acceptable boundary is limited to the following range :

      if( m_largeChange > m_maximum - m_minimum + 1 )
        m_largeChange = m_maximum - m_minimum + 1;

      if( m_smallChange > m_largeChange )
        m_smallChange = m_largeChange;
    }

    /// <summary>
    /// A null argument, passed at construction and handle creation, or a Window category change
    /// resets the size. The result tells whether the size differs afterward.
    /// </summary>
    internal virtual bool AdjustToUserPreferences( Microsoft.Win32.UserPreferenceChangedEventArgs e )
    {
      if( ( e == null ) || ( e.Category == Microsoft.Win32.UserPreferenceCategory.Window ) )
      {
        Size oldSize = this.Size;

        this.ResetSize();

        return oldSize != this.Size;
      }

      return false;
    }

    private int m_thumbHoldingPointPosition = -1;
    private int m_relativeInThumbHoldingPoint = 0;

    /// <summary>
    /// The defaults give range 0..100 with LargeChange 5, so scrolling tops out at Value 96.
    /// </summary>
    private int m_largeChange = 5;
    private int m_smallChange = 1;
    private int m_minimum = 0;
    private int m_maximum = 100;
    private int m_value = 0;
    private Rectangle m_previousButton = Rectangle.Empty;
    private Rectangle m_nextButton = Rectangle.Empty;
    private Rectangle m_previousShaft = Rectangle.Empty;
    private Rectangle m_nextShaft = Rectangle.Empty;
    private Rectangle m_thumb = Rectangle.Empty;

    /// <summary>
    /// Created on the first button or shaft press and reused after that.
    /// </summary>
    private Timer m_timer;

    private Theme m_theme = null;

    private int m_savedValue = 0;
    private ScrollingState m_scrollingState = ScrollingState.None;
  }
}
