using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Grid.Tests
{
  /// <summary>
  /// A grid on a shown form. The tests begin behind the licence check through the grid's own
  /// Unlock.
  /// </summary>
  internal sealed class GridForm : IDisposable
  {
    public GridForm()
      : this( 400, 300 )
    {
    }

    public GridForm( int width, int height )
    {
      Licenser.Unlock();

      // An exception while the form handles a message (a paint) fails the test instead of
      // closing the application.
      Application.ThreadException += this.Application_ThreadException;

      this.Form = new Form();
      this.Form.ClientSize = new Size( width, height );
      this.Form.StartPosition = FormStartPosition.Manual;
      this.Form.Location = new Point( 0, 0 );

      this.Grid = new GridControl();
      this.Grid.Dock = DockStyle.Fill;
      this.Form.Controls.Add( this.Grid );
      this.Form.Show();
      this.DoEvents();
    }

    private void Application_ThreadException( object sender, System.Threading.ThreadExceptionEventArgs e )
    {
      if( m_error == null )
        m_error = e.Exception;
    }

    /// <summary>
    /// Lets the form handle its messages; an exception one of them raised is thrown here.
    /// </summary>
    public void DoEvents()
    {
      Application.DoEvents();

      if( m_error != null )
      {
        Exception error = m_error;
        m_error = null;
        throw new InvalidOperationException( "The grid failed while handling a message.", error );
      }
    }

    private Exception m_error;

    public Form Form { get; private set; }

    public GridControl Grid { get; private set; }

    /// <summary>
    /// Paints the grid into a bitmap of its size.
    /// </summary>
    public Bitmap Paint()
    {
      this.DoEvents();
      Bitmap bitmap = new Bitmap( this.Grid.Width, this.Grid.Height );

      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        PaintEventArgs e = new PaintEventArgs( graphics, new Rectangle( 0, 0, bitmap.Width, bitmap.Height ) );
        typeof( Control ).GetMethod( "OnPaint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( this.Grid, new object[] { e } );
      }

      return bitmap;
    }

    /// <summary>
    /// A left click at a point of the grid, as the mouse gives it: down, up, click.
    /// </summary>
    public void Click( Point point )
    {
      this.Click( point, Keys.None );
    }

    public void Click( Point point, Keys modifiers )
    {
      this.DoEvents();
      MouseEventArgs e = new MouseEventArgs( MouseButtons.Left, 1, point.X, point.Y, 0 );
      // WinForms raises Click before MouseUp.
      this.Grid.DoMouseDown( e );
      this.Grid.SetMouseClickEventArgs( e );
      this.Grid.DoClick( EventArgs.Empty );
      this.Grid.DoMouseUp( e );
      this.DoEvents();
    }

    /// <summary>
    /// Real X input (xdotool arguments), seen through the application's message loop: Mono's
    /// DoEvents gives keys to no PreProcessMessage/ProcessCmdKey, as a program's loop does.
    /// </summary>
    public void Input( string arguments )
    {
      using( System.Diagnostics.Process process = System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( "xdotool", arguments ) { UseShellExecute = false } ) )
      using( ApplicationContext context = new ApplicationContext() )
      using( Timer timer = new Timer() )
      {
        int ticks = 0;
        timer.Interval = 20;
        timer.Tick += delegate
        {
          if( process.HasExited && ( ++ticks > 10 ) )
            context.ExitThread();
        };
        timer.Start();
        Application.Run( context );
      }

      this.DoEvents();
    }

    public void ClickAt( Point point )
    {
      Point screen = this.Grid.PointToScreen( point );
      this.Input( "mousemove " + screen.X + " " + screen.Y + " click 1" );
    }

    /// <summary>
    /// A header dragged with the real mouse onto another; Mono's drag takes a few moves to reach its target.
    /// </summary>
    public void DragHeader( VisualGridElement header, VisualGridElement target )
    {
      Point from = this.Grid.PointToScreen( GridForm.Center( header ) );
      Point to = this.Grid.PointToScreen( GridForm.Center( target ) );
      this.Input( string.Format( "mousemove {0} {1} mousedown 1 sleep 0.2 mousemove {2} {1} sleep 0.2 mousemove {3} {1} sleep 0.2 mousemove {4} {1} sleep 0.2 mousemove {5} {1} sleep 0.2 mouseup 1", from.X, from.Y, from.X - 20, from.X - 40, to.X + 10, to.X ) );
    }

    /// <summary>
    /// A key pressed in the grid, as the keyboard gives it.
    /// </summary>
    public void Key( Keys keyData )
    {
      KeyEventArgs e = new KeyEventArgs( keyData );
      typeof( Control ).GetMethod( "OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( this.Grid, new object[] { e } );
      this.DoEvents();
    }

    /// <summary>
    /// Data dropped at a point of the grid as Mono delivers it: after the drag has ended, with no drag over before.
    /// </summary>
    public void Drop( object data, Point point, DragDropEffects effect )
    {
      Point screen = this.Grid.PointToScreen( point );
      DragEventArgs e = new DragEventArgs( new DataObject( data ), 0, screen.X, screen.Y, effect, effect );
      typeof( Control ).GetMethod( "OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( this.Grid, new object[] { e } );
      this.DoEvents();
    }

    /// <summary>
    /// A grid of rowCount rows and columnCount integer columns C0, C1... (cell value row * 100 + column).
    /// </summary>
    public static DataTable CreateNumbers( int rowCount, int columnCount )
    {
      DataTable table = new DataTable( "Numbers" );

      for( int c = 0; c < columnCount; c++ )
        table.Columns.Add( "C" + c, typeof( int ) );

      for( int r = 0; r < rowCount; r++ )
      {
        object[] values = new object[ columnCount ];

        for( int c = 0; c < columnCount; c++ )
          values[ c ] = r * 100 + c;

        table.Rows.Add( values );
      }

      return table;
    }

    /// <summary>
    /// The middle of an element of the grid.
    /// </summary>
    public static Point Center( VisualGridElement element )
    {
      Rectangle bounds = element.Bounds;
      return new Point( bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2 );
    }

    public void Dispose()
    {
      Application.ThreadException -= this.Application_ThreadException;
      this.Form.Close();
      this.Form.Dispose();
    }

    public static DataTable CreateProducts()
    {
      DataTable table = new DataTable( "Products" );
      table.Columns.Add( "ProductID", typeof( int ) );
      table.Columns.Add( "ProductName", typeof( string ) );
      table.Columns.Add( "Category", typeof( string ) );
      table.Columns.Add( "UnitPrice", typeof( decimal ) );
      table.Rows.Add( 1, "Chai", "Beverages", 18m );
      table.Rows.Add( 2, "Chang", "Beverages", 19m );
      table.Rows.Add( 3, "Aniseed Syrup", "Condiments", 10m );
      table.Rows.Add( 4, "Chef Anton's Cajun Seasoning", "Condiments", 22m );
      table.Rows.Add( 5, "Grandma's Boysenberry Spread", "Condiments", 25m );
      table.Rows.Add( 6, "Uncle Bob's Organic Dried Pears", "Produce", 30m );
      return table;
    }
  }
}
