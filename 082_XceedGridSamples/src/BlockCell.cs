/*
 * Grid data cell that acts as one block, with a BlockInfo as its value. In game mode it draws only
 * blocks that still have hits left or are unbreakable, with no borders or background. It forwards
 * mouse down and up to the paddle grab and release delegates, and implements IHit for Ball's
 * probes by counting down hits, flashing, bouncing the direction and reporting points. In edit
 * mode it draws every slot, shades empty ones gray, keeps its borders and shows a context menu on
 * right click. Block bitmaps are loaded once into a static table keyed by BlockPictureEnum member
 * names.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  public class BlockCell : DataCell, IHit
  {
    //
    // Constants
    //
    private const int FLASHED_BLOCK_DISPLAY_TIME = 20;

    //
    // Member variable declarations
    //
    bool m_editionMode;
    /// <summary>
    /// Called on mouse down in game mode.
    /// </summary>
    GrabPaddleMethod m_grabPaddleMethod;
    /// <summary>
    /// Called on mouse up in game mode.
    /// </summary>
    ReleasePaddleMethod m_releasePaddleMethod;
    /// <summary>
    /// Shown on right click in edit mode.
    /// </summary>
    ContextMenu m_blockCellMenu;

    /// <summary>
    /// Shared by all cells and looked up with BlockPicture.ToString().
    /// </summary>
    static Hashtable m_blockResources;

    public BlockCell( BlockCell template,
                      bool editorMode,
                      GrabPaddleMethod grabPaddleMethod,
                      ReleasePaddleMethod releasePaddleMethod,
                      ContextMenu blockCellMenu )
        : base( template )
    {
      // Used by CreateInstance to clone a cell. Mode, delegates and menu are passed through so the
      // clone behaves like the original.
      m_editionMode = editorMode;
      m_grabPaddleMethod = grabPaddleMethod;
      m_releasePaddleMethod = releasePaddleMethod;
      m_blockCellMenu = blockCellMenu;
    }

    // This creates a cell attached to a specific column
    public BlockCell( Column parentColumn,
                      bool editorMode,
                      GrabPaddleMethod grabPaddleMethod,
                      ReleasePaddleMethod releasePaddleMethod,
                      ContextMenu blockCellMenu )
        : base( parentColumn )
    {
      m_editionMode = editorMode;
      m_grabPaddleMethod = grabPaddleMethod;
      m_releasePaddleMethod = releasePaddleMethod;
      m_blockCellMenu = blockCellMenu;
    }

    static BlockCell()
    {
      m_blockResources = new Hashtable();

      LoadResources();
    }

    //
    // Properties
    //
    public BlockInfo BlockInfo
    {
      get
      {
        // Using as yields null when the cell value is any other type.
        return Value as BlockInfo;
      }

      set
      {
        Value = value;
      }
    }

    //
    // IHit implementation
    //
    public void Hit( HitPointSideEnum hitPointSide, Point hitPoint, ref int directionAngle, ref int pointEarned, ref bool blockDestroyed )
    {
      // Stays true for any type other than NormalBlock, so such blocks always bounce the ball and
      // never score.
      bool updateBlock = true;

      blockDestroyed = false;

      if( this.BlockInfo.BlockType == BlockTypeEnum.NormalBlock )
      {
        // A normal block already at zero hits is ignored, and the ball passes through it.
        updateBlock = ( this.BlockInfo.NbHit > 0 ) ? true : false;

        if( updateBlock == true )
        {
          this.BlockInfo.NbHit--;

          if( this.BlockInfo.NbHit > 0 )
          {
            // Simulate a post-hit flash
            BlockPictureEnum blockPictureActual = this.BlockInfo.BlockPicture;
            // Swaps in the white picture and repaints synchronously before restoring it. The Sleep
            // holds the UI thread, and with it the ball timer, for 20 ms.
            this.BlockInfo.BlockPicture = BlockPictureEnum.BlockWhite;
            this.Invalidate();
            this.GridControl.Update();
            System.Threading.Thread.Sleep( FLASHED_BLOCK_DISPLAY_TIME );
            this.BlockInfo.BlockPicture = blockPictureActual;
            this.Invalidate();
            this.GridControl.Update();
          }
        }
      }

      if( updateBlock == true )
      {
        // Contact on the top or bottom reflects the vertical motion, and contact on a side
        // reflects the horizontal motion.
        if( ( hitPointSide == HitPointSideEnum.Down ) || ( hitPointSide == HitPointSideEnum.Up ) )
        {
          BounceHorizontal( ref directionAngle );
        }
        else if( ( hitPointSide == HitPointSideEnum.Left ) || ( hitPointSide == HitPointSideEnum.Right ) )
        {
          BounceVertical( ref directionAngle );
        }

        // Only the hit that brings the count to zero scores. Example: NbHit 1 drops to 0, so this
        // block's BlockPointValue is reported and the block is marked destroyed.
        if( ( this.BlockInfo.BlockType == BlockTypeEnum.NormalBlock ) && ( this.BlockInfo.NbHit == 0 ) )
        {
          pointEarned = this.BlockInfo.BlockPointValue;
          blockDestroyed = true;
        }
      }

      if( updateBlock == true )
      {
        // The final repaint removes a destroyed block, because PaintForeground skips normal blocks
        // with zero hits.
        this.Invalidate();
        this.GridControl.Update();
      }
    }

    // You must return an instance of the class of the object on which you call this interface.
    // We use this both for cell templates and to to copy cells.
    // You then copy all properties that need to be copied to the clone that is returned.

    protected override Cell CreateInstance()
    {
      // The grid calls this to copy cells and templates, so every extra field must be passed on
      // here.
      return new BlockCell( this, m_editionMode, m_grabPaddleMethod, m_releasePaddleMethod, m_blockCellMenu );
    }

    //
    // Block specific methods
    //
    public override Borders Borders
    {
      get
      {
        // Game mode returns zero-width borders so blocks sit edge to edge.
        if( m_editionMode == true )
          return base.Borders;

        return new Borders( 0 );
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( m_editionMode == false )
      {
        // In game mode any mouse button grabs the paddle.
        m_grabPaddleMethod();
      }
      else
      {
        if( e.Button == MouseButtons.Right )
        {
          // Makes this the current cell before showing the menu, so menu commands and the editor
          // act on this block.
          this.GridControl.CurrentCell = this;
          Point menuPoint = new Point( e.X, e.Y );
          // Converts from cell coordinates to screen and then to grid client coordinates, because
          // the menu position is relative to the grid.
          Point topLeft = this.GridControl.PointToClient( this.PointToScreen( menuPoint ) );
          m_blockCellMenu.Show( this.GridControl, topLeft );
        }
      }
      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( m_editionMode == false )
      {
        m_releasePaddleMethod();
      }

      base.OnMouseUp( e );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      if( m_editionMode == false ) // In GAME mode, display the block if it is a "normal" type of block
      {
        // Picture None hides even a live block in game mode.
        if( ( ( BlockInfo.BlockType == BlockTypeEnum.NormalBlock && BlockInfo.NbHit > 0 ) ||
            ( ( BlockInfo.BlockType == BlockTypeEnum.UnbreakableBlock ) ) ) &&
            ( ( BlockInfo.BlockPicture != BlockPictureEnum.None ) ) )
        {
          // Display the "normal" block image
          e.Graphics.DrawImage( ( Bitmap ) m_blockResources[ BlockInfo.BlockPicture.ToString() ], e.DisplayRectangle );
        }
      }
      else // In EDIT mode, ALWAYS display the block and a gray block if there is none
      {
        // An empty slot is hatched, or plain light gray when it is the current cell, so the
        // selection stays visible.
        if( ( BlockInfo.BlockPicture == BlockPictureEnum.None ) &&
            ( BlockInfo.NbHit == 0 ) )
        {
          if( this.GridControl.CurrentCell != this )
          {
            e.Graphics.FillRectangle( new HatchBrush( HatchStyle.LightDownwardDiagonal, Color.DarkGray, Color.LightGray ), e.DisplayRectangle );
          }
          else
          {
            e.Graphics.FillRectangle( Brushes.LightGray, e.DisplayRectangle );
          }
        }
        else
        {
          // Display the image.
          e.Graphics.DrawImage( ( Bitmap ) m_blockResources[ BlockInfo.BlockPicture.ToString() ], e.DisplayRectangle );
        }
      }
    }

    /// <summary>
    /// Leaving out the base call removes the cell background.
    /// </summary>
    protected override void PaintBackground( GridPaintEventArgs e )
    {
      // No background so the game appears uncluttered
    }

    protected override void PaintBorders( GridPaintEventArgs e )
    {
      if( m_editionMode == true ) // No borders in GAME mode, otherwise use the overriden border property 
      {
        base.PaintBorders( e );
      }
    }

    private static void AddResource( string resourceName, string resourceKey )
    {
      // Get a Stream object for the existing resource from the assembly.
      System.IO.Stream resourceStream = typeof( Arkanoid ).Assembly.GetManifestResourceStream( resourceName );

      using( resourceStream )
      using( Bitmap loadedBitmap = new Bitmap( resourceStream ) )
      {
        // The copy lets the stream be disposed while the stored image stays usable.
        m_blockResources.Add( resourceKey, new Bitmap( loadedBitmap ) );
      }
    }

    private void BounceHorizontal( ref int directionAngle )
    {
      Random random = new Random();

      // Same reflection as in Ball: 30 becomes 330 or 329.
      directionAngle = 360 - directionAngle + random.Next( -1, 1 );
      directionAngle = directionAngle % 360;
    }

    private void BounceVertical( ref int directionAngle )
    {
      Random random = new Random();

      // 30 becomes 150 or 149, and negative results are wrapped by adding 360.
      directionAngle = 180 - directionAngle + random.Next( -1, 1 );
      if( directionAngle < 0 )
      {
        directionAngle = directionAngle + 360;
      }

      directionAngle = directionAngle % 360;
    }

    private static void LoadResources()
    {
      // Add the resources to the resource table.
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockBlue.png", "BlockBlue" );
      // Keys must equal BlockPictureEnum member names because the lookup uses ToString().
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockGreen.png", "BlockGreen" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockOrange.png", "BlockOrange" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockRed.png", "BlockRed" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockWhite.png", "BlockWhite" );
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockYellow.png", "BlockYellow" );
      // The None member is mapped to the BlockNone image.
      AddResource( "Xceed.Grid.Samples.Resources.Images.BlockNone.png", "None" );
    }

  }
}
