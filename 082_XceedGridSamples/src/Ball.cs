/*
 * Moves and draws a ball across a GridControl that serves as the game canvas. A WinForms timer
 * ticks every 10 ms. On each tick the ball probes the sides it is moving toward, and any IHit grid
 * element under a probe point may bounce it and award points. The ball rectangle then shifts by a
 * step that depends on the speed, and the area covering the old and new positions is repainted.
 * The ball draws itself from the grid's Paint event using a bitmap chosen by speed from a static
 * table that is loaded once per type. Callers place the ball with ShowBall before StartMovement,
 * and listen to the three events for lost balls, destroyed blocks and points.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class Ball
  {
    //
    // Events
    //

    public event EventHandler BallLost;

    /// <summary>
    /// Raised by BallHit after a probe's Hit call reports a destroyed block, and after PointsEarned
    /// for that same probe.
    /// </summary>
    public event EventHandler BlockDestroyed;

    /// <summary>
    /// Raised by BallHit with the block's points already multiplied by m_Accelerator - 2.
    /// </summary>
    public event PointsEarnedEventHandler PointsEarned;

    //
    // Constants
    //

    private const BallSpeedEnum DEFAULT_BALL_SPEED = BallSpeedEnum.SpeedNormal;
    /// <summary>
    /// Both sizes are passed to FormatBallRectangle by ShowBall, whose parameter order is height
    /// before width.
    /// </summary>
    private const int BALL_HEIGHT = 12;
    private const int BALL_WIDTH = 12;
    /// <summary>
    /// Milliseconds between ticks, and each tick moves the ball once: at normal speed that is 3
    /// pixels per tick.
    /// </summary>
    private const int TIMER_INTERVAL = 10;
    /// <summary>
    /// Multiplies the direction in degrees before Math.Cos and Math.Sin, which expect radians.
    /// </summary>
    private const double ANGLE_CONST_PI = 0.017453292519943295;

    //
    // Member variable declarations
    //
    GridControl m_canvasGrid;

    /// <summary>
    /// Direction in whole degrees: 0 moves right and 90 moves up, because MoveBall negates the sine
    /// for the Y offset.
    /// </summary>
    int m_currentDirection;

    /// <summary>
    /// Ball bounds in grid client coordinates. It is Empty before the first ShowBall and after
    /// HideBall.
    /// </summary>
    RectangleF m_currentRect = RectangleF.Empty;

    /// <summary>
    /// Shared by every Ball and keyed by the names that the BallSpeed setter assigns to m_ballImg.
    /// </summary>
    static Hashtable m_ballResources;

    BallSpeedEnum m_ballSpeed;

    System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();

    /// <summary>
    /// Key into m_ballResources. It stays empty until the BallSpeed setter runs, and while empty
    /// GetCurrentBallImage returns null.
    /// </summary>
    string m_ballImg = "";
    /// <summary>
    /// Pixels moved per tick along the direction, and also the base of the score multiplier. The
    /// setter keeps it between 3 and 6.
    /// </summary>
    int m_Accelerator = 3;

    public Ball(GridControl canvasGrid)
    {
      m_canvasGrid = canvasGrid;

      // The setter also invalidates m_currentRect, which is still Empty at this point.
      this.BallSpeed = DEFAULT_BALL_SPEED;

      InitializeTimer();

      // We need to do our painting in order when we draw on that grid.
      m_canvasGrid.Paint += new PaintEventHandler(Grid_Paint);
    }

    /// <summary>
    /// Runs once before the first Ball is used. If an image stream is missing, the Bitmap
    /// constructor throws and the type cannot initialise.
    /// </summary>
    static Ball()
    {
      m_ballResources = new Hashtable();

      LoadResources();
    }

    //
    // Properties
    //
    public int BallHeigth
    {
      get
      {
        // Truncates the float height, so it returns 0 while no ball is shown.
        return (int) m_currentRect.Height;
      }
    }

    public BallSpeedEnum BallSpeed
    {
      get
      {
        return m_ballSpeed;
      }
      set
      {
        m_ballSpeed = value;
        // Each speed maps to a step size and a colour. A value outside the four cases keeps the
        // previous step and image.
        switch( m_ballSpeed )
        {
          case BallSpeedEnum.SpeedNormal:
            m_Accelerator = 3;
            m_ballImg = "BallBlue";
            break;

          case BallSpeedEnum.SpeedMedium:
            m_Accelerator = 4;
            m_ballImg = "BallGreen";
            break;

          case BallSpeedEnum.SpeedFast:
            m_Accelerator = 5;
            m_ballImg = "BallRed";
            break;

          case BallSpeedEnum.SpeedSuperFast:
            m_Accelerator = 6;
            m_ballImg = "BallGold";
            break;
        }

        // Calling Invalidate and then Update repaints synchronously, so the new colour shows
        // before the setter returns.
        m_canvasGrid.Invalidate( Rectangle.Ceiling( m_currentRect ) );
        m_canvasGrid.Update();
      }
    }

    public int BallWidth
    {
      get
      {
        return (int) m_currentRect.Width;
      }
    }

    public bool InMovement
    {
      get
      {
        // True between StartMovement and StopMovement, since the timer alone drives movement.
        return m_timer.Enabled;
      }
    }

    public Bitmap GetCurrentBallImage()
    {
      if( m_ballImg.Length == 0 )
        return null;

      // Returns null if the key has no entry in the table.
      return m_ballResources[ m_ballImg ] as Bitmap;
    }

    public void HideBall()
    {
      // Stops the timer first so that no tick moves the ball while it is being hidden.
      StopMovement();

      m_canvasGrid.Invalidate( Rectangle.Ceiling( m_currentRect ) );
      m_canvasGrid.Update();

      // With an empty rectangle, later paints draw the image at zero size.
      m_currentRect = RectangleF.Empty;
    }

    public void IncreaseSpeed()
    {
      if( m_ballSpeed == BallSpeedEnum.SpeedSuperFast )
        return;

      // Adds one to the enum's underlying value, so the next speed is whichever member has the
      // next value. The guard above stops it at SpeedSuperFast.
      this.BallSpeed = ( BallSpeedEnum ) ( this.BallSpeed + 1 );
    }

    public void ShowBall( PointF ballPosition, int direction )
    {
      RectangleF oldPositionRect = m_currentRect;

      m_currentDirection = direction;
      // The given point is the ball's bottom-left corner, one pixel below it. Example: (100, 400)
      // gives a rectangle at (100, 387) sized 12 by 12.
      m_currentRect = FormatBallRectangle( ballPosition.X, ballPosition.Y - BALL_HEIGHT - 1, BALL_HEIGHT, BALL_WIDTH );

      // On the first call the old rectangle is Empty at the origin, so the union reaches from
      // (0,0) to the new ball and that whole area is repainted.
      RectangleF invalidateRect = RectangleF.Union( oldPositionRect, m_currentRect );
      // Grows the area by 3 pixels on every side so pixels left by Rectangle.Ceiling rounding of
      // fractional positions are also erased.
      invalidateRect.Inflate( 3, 3 );

      m_canvasGrid.Invalidate( Rectangle.Ceiling( invalidateRect ) );
      m_canvasGrid.Update();
    }

    public void StartMovement()
    {
      m_timer.Start();
    }

    public void StopMovement()
    {
      m_timer.Stop();
    }

    private void Grid_Paint( object sender, PaintEventArgs e )
    {
      // Runs on every grid repaint, so invalidating an area is enough to redraw the ball there.
      DrawBall( e.Graphics, m_currentRect );
    }

    private void Timer_Elapsed( object sender, EventArgs e )
    {
      RectangleF oldPositionRect = m_currentRect;

      // MoveBall may raise events and change direction before it shifts the rectangle.
      MoveBall();

      RectangleF invalidateRect = RectangleF.Union( oldPositionRect, m_currentRect );
      invalidateRect.Inflate( 3, 3 );

      m_canvasGrid.Invalidate( Rectangle.Ceiling( invalidateRect ) );
      m_canvasGrid.Update();
    }

    private static void AddResource( string resourceName, string resourceKey )
    {
      System.IO.Stream resourceStream = typeof( Arkanoid ).Assembly.GetManifestResourceStream( resourceName );

      using( resourceStream )
      using( Bitmap loadedBitmap = new Bitmap( resourceStream ) )
      {
        // The bitmap is copied so the stored image no longer needs the stream, which the using
        // blocks dispose.
        m_ballResources.Add( resourceKey, new Bitmap( loadedBitmap ) );
      }
    }

    /// <summary>
    /// Tests one side of the ball at the midpoint of that edge. If the probe point is still inside
    /// the client area, the grid element under it decides the outcome. Otherwise the top wall
    /// reflects the vertical motion, the side walls reflect the horizontal motion, and the bottom
    /// raises BallLost and returns with no scoring.
    /// </summary>
    private void BallHit( HitPointSideEnum hitPointSide )
    {
      PointF hitPoint = PointF.Empty;
      bool blockDestroyed = false;
      int pointEarned = 0;

      switch( hitPointSide )
      {
        case HitPointSideEnum.Up:
          hitPoint = new PointF( m_currentRect.Left + ( m_currentRect.Width / 2 ), m_currentRect.Top );

          // The comparison is strict, so a probe exactly on the top edge counts as the wall.
          if( hitPoint.Y > m_canvasGrid.ClientRectangle.Top )
          {
            BlockPaddleHit( hitPointSide, hitPoint, ref m_currentDirection, ref pointEarned, ref blockDestroyed );
          }
          else
          {
            BounceHorizontal();
          }

          break;

        case HitPointSideEnum.Down:
          hitPoint = new PointF( m_currentRect.Left + ( m_currentRect.Width / 2 ), m_currentRect.Bottom );

          if( hitPoint.Y < m_canvasGrid.ClientRectangle.Bottom )
          {
            BlockPaddleHit( hitPointSide, hitPoint, ref m_currentDirection, ref pointEarned, ref blockDestroyed );
          }
          else
          {
            BallLost( this, new EventArgs() );
            return;
          }

          break;

        case HitPointSideEnum.Left:
          hitPoint = new PointF( m_currentRect.Left, m_currentRect.Top + ( m_currentRect.Height / 2 ) );

          if( hitPoint.X > m_canvasGrid.ClientRectangle.Left )
          {
            BlockPaddleHit( hitPointSide, hitPoint, ref m_currentDirection, ref pointEarned, ref blockDestroyed );
          }
          else
          {
            BounceVertical();
          }

          break;

        case HitPointSideEnum.Right:
          hitPoint = new PointF( m_currentRect.Right, m_currentRect.Top + ( m_currentRect.Height / 2 ) );

          if( hitPoint.X < m_canvasGrid.ClientRectangle.Right )
          {
            BlockPaddleHit( hitPointSide, hitPoint, ref m_currentDirection, ref pointEarned, ref blockDestroyed );
          }
          else
          {
            BounceVertical();
          }

          break;
      }

      if( pointEarned > 0 )
      {
        //Since point earned are low, we multiply by 1,2,3 or 4 depending on the ball speed
        //this way we actually give more points to the player if he is playing faster.
        pointEarned = pointEarned * ( m_Accelerator - 2 );
        PointsEarned( this, new PointsEarnedEventArgs( pointEarned ) );
      }

      if( blockDestroyed )
      {
        BlockDestroyed( this, new EventArgs() );
      }
    }

    private void BlockPaddleHit( HitPointSideEnum hitPointSide,
                                 PointF pointToTest,
                                 ref int m_currentDirection,
                                 ref int pointEarned,
                                 ref bool blockDestroyed )
    {
      // Truncates the point to integers for the lookup. Elements that do not implement IHit, such
      // as empty space, have no effect.
      IHit currentVisualGridElement = m_canvasGrid.GetVisualGridElementAtPoint( ( int ) pointToTest.X, ( int ) pointToTest.Y ) as IHit;

      if( currentVisualGridElement != null )
      {
        // The field m_currentDirection is passed by reference through both calls, so the block can
        // change the ball's direction.
        currentVisualGridElement.Hit( hitPointSide, Point.Ceiling( pointToTest ), ref m_currentDirection, ref pointEarned, ref blockDestroyed );
      }
    }

    private void BounceHorizontal()
    {
      Random random = new Random();

      // Reflects the angle across the horizontal axis. random.Next(-1, 1) returns -1 or 0, so 30
      // becomes 330 or 329.
      m_currentDirection = 360 - m_currentDirection + random.Next( -1, 1 );
      m_currentDirection = m_currentDirection % 360;
    }

    private void BounceVertical()
    {
      Random random = new Random();

      // Reflects the angle across the vertical axis: 30 becomes 150 or 149, and 200 becomes -20,
      // which is wrapped to 340.
      m_currentDirection = 180 - m_currentDirection + random.Next( -1, 1 );

      if( m_currentDirection < 0 )
      {
        m_currentDirection = m_currentDirection + 360;
      }

      m_currentDirection = m_currentDirection % 360;
    }

    private void DrawBall( Graphics graphics, RectangleF newPositionRect )
    {
      graphics.DrawImage( ( Bitmap ) m_ballResources[ m_ballImg ], Rectangle.Ceiling( newPositionRect ) );
    }

    /// <summary>
    /// Builds the rectangle from a top-left corner; note that height comes before width in the
    /// parameters.
    /// </summary>
    private RectangleF FormatBallRectangle( float xPosition, float yPosition, float ballHeight, float ballWidth )
    {
      RectangleF ballRect = RectangleF.Empty;

      ballRect.Height = ballHeight;
      ballRect.Width = ballWidth;
      ballRect.X = xPosition;
      ballRect.Y = yPosition;

      return ballRect;
    }

    private void InitializeTimer()
    {
      // The timer stays off until StartMovement. Its Tick fires on the UI thread, so moving and
      // painting never overlap.
      m_timer.Enabled = false;
      m_timer.Interval = TIMER_INTERVAL;
      m_timer.Tick += new EventHandler( Timer_Elapsed );
    }

    private static void LoadResources()
    {
      // These keys must match the names the BallSpeed setter assigns.
      AddResource( "Xceed.Grid.Samples.Resources.Images.BallBlue.png", "BallBlue" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BallGold.png", "BallGold" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BallGreen.png", "BallGreen" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BallRed.png", "BallRed" );
    }

    /// <summary>
    /// Probes for collisions before moving. Axis-aligned directions probe the forward side and both
    /// perpendicular sides, while diagonal directions probe the two sides facing the motion. Any
    /// BallHit may change m_currentDirection, so later probes in the branch and the final offset
    /// use the updated angle. A direction that matches no branch, such as a negative value, skips
    /// probing and only moves.
    /// </summary>
    private void MoveBall()
    {
      float offsetX, offsetY;

      //Usual Cases

      // -------------->   * 0 Degrees
      // |
      // |
      // V 90 Degrees

      // ^ 270 Degrees    * 180 Degrees
      // |
      // |
      // -------------->
      #region Usual Cases
      if( m_currentDirection == 0 || m_currentDirection == 360 )
      {
        BallHit( HitPointSideEnum.Right );
        BallHit( HitPointSideEnum.Up );
        BallHit( HitPointSideEnum.Down );
      }
      else if( m_currentDirection == 90 )
      {
        BallHit( HitPointSideEnum.Up );
        BallHit( HitPointSideEnum.Right );
        BallHit( HitPointSideEnum.Left );
      }
      else if( m_currentDirection == 180 )
      {
        BallHit( HitPointSideEnum.Left );
        BallHit( HitPointSideEnum.Up );
        BallHit( HitPointSideEnum.Down );
      }
      else if( m_currentDirection == 270 )
      {
        BallHit( HitPointSideEnum.Down );
        BallHit( HitPointSideEnum.Left );
        BallHit( HitPointSideEnum.Right );
      }
      #endregion

      // -------------->
      // ^ 1           |
      // |    2        |
      // |        3    |
      // |            ^|     
      // -------------->
      #region Normal Cases

      else if( m_currentDirection > 0 && m_currentDirection < 90 )
      {
        BallHit( HitPointSideEnum.Right );
        BallHit( HitPointSideEnum.Up );
      }
      else if( m_currentDirection > 90 && m_currentDirection < 180 )
      {
        BallHit( HitPointSideEnum.Left );
        BallHit( HitPointSideEnum.Up );
      }
      else if( m_currentDirection > 180 && m_currentDirection < 270 )
      {
        BallHit( HitPointSideEnum.Left );
        BallHit( HitPointSideEnum.Down );
      }
      else if( m_currentDirection > 270 && m_currentDirection < 360 )
      {
        BallHit( HitPointSideEnum.Right );
        BallHit( HitPointSideEnum.Down );
      }
      #endregion

      // Example: direction 45 at step 3 gives offsetX of about 2.12 and offsetY of about -2.12,
      // which moves the ball up and to the right.
      offsetX = ( ( float ) Math.Cos( m_currentDirection * ANGLE_CONST_PI ) ) * ( m_Accelerator );
      offsetY = -( ( float ) Math.Sin( m_currentDirection * ANGLE_CONST_PI ) ) * ( m_Accelerator );

      m_currentRect.X += offsetX;
      m_currentRect.Y += offsetY;
    }
  }
}
