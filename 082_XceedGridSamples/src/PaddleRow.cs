/*
 * Draws a paddle image inside a grid row and lets the player drag it sideways with the mouse. A
 * static constructor loads the image once for all instances. Pressing the row calls the grab
 * delegate and releasing it calls the release delegate; while the row holds mouse capture and is
 * not paused, each move recenters the paddle within the row, repaints it and raises PaddleMove
 * with the new center. As an IHit, it also turns a ball hit into a new direction angle.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Callbacks supplied by the owner and invoked on mouse down and mouse up over the row.
  /// </summary>
  public delegate void GrabPaddleMethod();
  public delegate void ReleasePaddleMethod();

  public delegate void PaddleEventHandler( object sender, PaddleEventArgs e );

  public class PaddleRow : Row, IHit
  {
    public PaddleRow()
    {
    }
    public PaddleRow( PaddleRow template )
      : base( template )
    { }

    public PaddleRow( GrabPaddleMethod grabPaddleMethod, ReleasePaddleMethod releasePaddleMethod )
    {
      m_grabPaddleMethod = grabPaddleMethod;
      m_releasePaddleMethod = releasePaddleMethod;
    }

    static PaddleRow()
    {
      m_paddleResources = new Hashtable();
      LoadResources();
    }

    #region Event's handlers

    public event PaddleEventHandler PaddleMove;

    #endregion
    #region Properties

    public int CenterX
    {
      get
      {
        // Before the first ShowPaddle the position is empty, so this yields 45.
        return m_newPosition.X + PADDLE_WIDTH / 2;
      }
    }
    #endregion
    #region Methods

    public void Hit( HitPointSideEnum hitPointSide, Point hitPoint,
      ref int directionAngle, ref int pointEarned, ref bool blockDestroyed )
    {
      // The paddle rectangle is kept in row coordinates, so the grid point is converted first.
      hitPoint = this.GridPointToClient( hitPoint );

      if( m_newPosition.Contains( hitPoint ) )
      {
        if( hitPointSide == HitPointSideEnum.Down )
        {
          // With the paddle at X 100, X 145 gives 0.5 and an angle of 160 - 70 = 90; the left edge
          // gives 160 and the far right approaches 20.
          double pointProcent = (double)( hitPoint.X - m_newPosition.X ) / (double)m_newPosition.Width;
          directionAngle = ANGLE_MAX - (int)( ( ANGLE_MAX - ANGLE_MIN ) * pointProcent );
        }
        else
        {
          BounceVertical( ref directionAngle );
        }
      }

      // The paddle never scores or breaks, whether or not the point was inside it.
      pointEarned = 0;
      blockDestroyed = false;
    }

    public void PausePaddle( bool pausePaddle )
    {
      m_pausePaddle = pausePaddle;
    }

    // Shows the paddle in the position in which it should be shown.
    public void ShowPaddle()
    {
      ManagePositionRectangle( this.GridControl.Width / 2 );
      Invalidate();
      GridControl.Update();
    }

    public void ShowPaddle( int positionX )
    {
      ManagePositionRectangle( positionX );
      Invalidate();
      GridControl.Update();
    }

    public override Borders Borders
    {
      get { return new Borders( 0 ); }
    }

    protected override Row CreateInstance()
    {
      return new PaddleRow( this );
    }

    protected override int GetFittedDisplayHeight( AutoHeightMode mode,
      Graphics graphics, bool printing )
    {
      // Fixed at the paddle height whatever the auto-height mode.
      return PADDLE_HEIGHT;
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      m_grabPaddleMethod();

      base.OnMouseDown( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( ( this.Capture == true ) && ( m_pausePaddle == false ) )
      {
        // Runs before ShowPaddle, so it measures against the paddle's previous position; the
        // paddle itself still follows e.X.
        RepositionMouse( new Point( e.X, e.Y ) );

        ShowPaddle( e.X );
        PaddleMove( this, new PaddleEventArgs( m_newPosition.X + PADDLE_WIDTH / 2 ) );
      }

      base.OnMouseMove( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      m_releasePaddleMethod();

      base.OnMouseUp( e );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      DrawPaddle( e.Graphics );
    }

    /// <summary>
    /// Empty, like PaintBorders, so only the image from PaintForeground appears.
    /// </summary>
    protected override void PaintBackground( GridPaintEventArgs e )
    {
    }

    protected override void PaintBorders( GridPaintEventArgs e )
    {
    }
    #endregion

    private static void AddResource( string resourceName, string resourceKey )
    {
      using( System.IO.Stream stream = typeof( Arkanoid ).Assembly.GetManifestResourceStream( resourceName ) )
      {
        using( Bitmap source = new Bitmap( stream ) )
        {
          // Copies the bitmap so it stays usable after the stream and the source are disposed.
          m_paddleResources.Add( resourceKey, new Bitmap( source ) );
        }
      }
    }

    private void BounceVertical( ref int directionAngle )
    {
      // Reverses the horizontal direction: 30 becomes 150, and 200 becomes -20, wrapped to 340.
      directionAngle = 180 - directionAngle;

      if( directionAngle < 0 )
      {
        directionAngle = directionAngle + 360;
      }

      directionAngle = directionAngle % 360;
    }

    // Draws the paddle in its position.
    private void DrawPaddle( Graphics paddle )
    {
      paddle.DrawImage( (Bitmap)( m_paddleResources[ "Paddle" ] ), m_newPosition );
    }

    private static void LoadResources()
    {
      AddResource( @"Xceed.Grid.Samples.Resources.Images.Paddle.png", "Paddle" );
    }

    private void ManagePositionRectangle( int positionX )
    {
      // Turns a center X into a left edge, then clamps the right side before the left, so a row
      // narrower than 90 pins the paddle at 0; positionX 20 gives -25, clamped to 0.
      int newPositionX = positionX - PADDLE_WIDTH / 2;
      int newPositionY = 0;
      Rectangle actualDisplayRectangle = this.DisplayRectangle;

      if( newPositionX + PADDLE_WIDTH > actualDisplayRectangle.Right )
      {
        newPositionX = actualDisplayRectangle.Right - PADDLE_WIDTH;
      }
      if( newPositionX < 0 )
      {
        newPositionX = 0;
      }

      m_newPosition = new Rectangle( newPositionX, newPositionY, PADDLE_WIDTH, PADDLE_HEIGHT );
    }

    // Puts back the mouse in the paddle if it was out of it when it was grabbed.
    private void RepositionMouse( Point mouseActualPosition )
    {
      Rectangle gridClientRectangle = this.DisplayRectangle;

      // Within 40 pixels of the left edge (45 - 5), the cursor jumps to one pixel left of the
      // paddle's center, keeping its Y; the right check mirrors this.
      if( mouseActualPosition.X < ( gridClientRectangle.Left + Convert.ToInt32( PADDLE_HALF_WIDTH ) - 5 ) )
      {
        int newPositionX = m_newPosition.X + Convert.ToInt32( PADDLE_HALF_WIDTH ) - 1;
        int newPositionY = mouseActualPosition.Y;
        Cursor.Position = this.PointToScreen( new Point( newPositionX, newPositionY ) );
      }

      if( mouseActualPosition.X > ( gridClientRectangle.Right - Convert.ToInt32( PADDLE_HALF_WIDTH ) + 5 ) )
      {
        int newPositionX = m_newPosition.X + Convert.ToInt32( PADDLE_HALF_WIDTH ) + 1;
        int newPositionY = mouseActualPosition.Y;
        Cursor.Position = this.PointToScreen( new Point( newPositionX, newPositionY ) );
      }
    }

    #region Fields

    /// <summary>
    /// Integer division makes this exactly 45 before it becomes a double.
    /// </summary>
    private const double PADDLE_HALF_WIDTH = PADDLE_WIDTH / 2;
    // Defines the paddle's width.
    private const int PADDLE_WIDTH = 90;
    // Defines the paddle's height.
    private const int PADDLE_HEIGHT = 15;
    // Defines the higher angle the ball can get.
    private const int ANGLE_MAX = 160;
    // Defines the lower angle the ball can get.
    private const int ANGLE_MIN = 20;
    // Rectangle that represents the paddle's position.
    private Rectangle m_newPosition = Rectangle.Empty;
    /// <summary>
    /// Shared by all paddles, keyed by name, and filled once by the static constructor.
    /// </summary>
    private static Hashtable m_paddleResources;
    // Defines the actual state of the paddle.
    private bool m_pausePaddle;
    private GrabPaddleMethod m_grabPaddleMethod;
    private ReleasePaddleMethod m_releasePaddleMethod;

    #endregion
  } // PaddleRow
} // namespace Xceed.Grid.Samples
