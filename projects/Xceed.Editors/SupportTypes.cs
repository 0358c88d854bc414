using System;
using System.Collections;

// Types the editors' files name and no folder holds, written from their callers.
namespace Xceed.Editors
{
  /// <summary>
  /// Features whose use is checked against the license version (Licenser.VerifyLicense( FeatureID )).
  /// </summary>
  internal enum FeatureID
  {
    WinCalculator,
    WinNumericTextBox,
    WinComboBoxFullTextSearch
  }

  /// <summary>
  /// How the names of the week days are written in the calendar's week days header.
  /// </summary>
  public enum DayNamesMode
  {
    Full,
    Abbreviated,
    Shortest
  }

  /// <summary>
  /// Where an item's image is drawn relative to its text.
  /// </summary>
  public enum ImagePosition
  {
    None,
    Left,
    Right,
    BeforeText
  }

  /// <summary>
  /// Win32 message, style and hit-test constants used by the editors' window procedures.
  /// </summary>
  internal sealed class NativeMethods
  {
    private NativeMethods()
    {
    }

    public const int WM_SETFOCUS = 0x0007;
    public const int WM_ACTIVATE = 0x0006;
    public const int WM_NCCALCSIZE = 0x0083;
    public const int WM_NCHITTEST = 0x0084;
    public const int WM_NCPAINT = 0x0085;
    public const int WM_NCACTIVATE = 0x0086;
    public const int WM_MOUSEACTIVATE = 0x0021;
    public const int WM_MOUSEMOVE = 0x0200;
    public const int WM_LBUTTONDOWN = 0x0201;
    public const int WM_LBUTTONUP = 0x0202;
    public const int WM_LBUTTONDBLCLK = 0x0203;
    public const int WM_RBUTTONDOWN = 0x0204;
    public const int WM_RBUTTONUP = 0x0205;
    public const int WM_RBUTTONDBLCLK = 0x0206;
    public const int WM_MBUTTONDOWN = 0x0207;
    public const int WM_MBUTTONUP = 0x0208;
    public const int WM_MBUTTONDBLCLK = 0x0209;
    public const int WM_XBUTTONDOWN = 0x020B;
    public const int WM_XBUTTONUP = 0x020C;
    public const int WM_XBUTTONDBLCLK = 0x020D;
    public const int WM_MOUSEHOVER = 0x02A1;
    public const int WM_MOUSELEAVE = 0x02A3;
    public const int WM_CUT = 0x0300;
    public const int WM_PASTE = 0x0302;
    public const int WM_CLEAR = 0x0303;
    public const int WM_PRINT = 0x0317;
    public const int PRF_NONCLIENT = 0x00000002;
    public const int HTCLIENT = 1;
    public const int WS_BORDER = 0x00800000;
    public const int WS_EX_CLIENTEDGE = 0x00000200;

    public enum WindowMessages
    {
      WM_LBUTTONDOWN = 0x0201,
      WM_RBUTTONDOWN = 0x0204,
      WM_MBUTTONDOWN = 0x0207,
      WM_NCLBUTTONDOWN = 0x00A1,
      WM_NCRBUTTONDOWN = 0x00A4,
      WM_NCMBUTTONDOWN = 0x00A7
    }
  }
}

namespace Xceed.Editors.Win32
{
  /// <summary>
  /// A NativeWindow that releases its handle when disposed. Under Mono a handle that a control
  /// owns cannot be subclassed a second time; there the window follows the control's events and
  /// gets the messages they stand for (WM_NCACTIVATE on deactivation, WM_SHOWWINDOW on hiding).
  /// </summary>
  internal class NativeWindow : System.Windows.Forms.NativeWindow, IDisposable
  {
    public new void AssignHandle( IntPtr handle )
    {
      if( Xceed.Utils.Win32.User32.IsUnix )
      {
        m_control = System.Windows.Forms.Control.FromHandle( handle );

        if( m_control != null )
        {
          m_control.VisibleChanged += new EventHandler( this.Control_VisibleChanged );

          System.Windows.Forms.Form form = m_control as System.Windows.Forms.Form;

          if( form != null )
            form.Deactivate += new EventHandler( this.Form_Deactivate );

          return;
        }
      }

      base.AssignHandle( handle );
    }

    public void Dispose()
    {
      if( m_control != null )
      {
        m_control.VisibleChanged -= new EventHandler( this.Control_VisibleChanged );

        System.Windows.Forms.Form form = m_control as System.Windows.Forms.Form;

        if( form != null )
          form.Deactivate -= new EventHandler( this.Form_Deactivate );

        m_control = null;
      }

      if( this.Handle != IntPtr.Zero )
        this.ReleaseHandle();
    }

    protected override void WndProc( ref System.Windows.Forms.Message m )
    {
      // Messages made up from events are not passed on: the control has handled them already.
      if( m_control != null )
        return;

      base.WndProc( ref m );
    }

    private void Form_Deactivate( object sender, EventArgs e )
    {
      this.Send( 0x0086, IntPtr.Zero ); // WM_NCACTIVATE, inactive
    }

    private void Control_VisibleChanged( object sender, EventArgs e )
    {
      if( !m_control.Visible )
        this.Send( 0x0018, IntPtr.Zero ); // WM_SHOWWINDOW, hidden
    }

    private void Send( int msg, IntPtr wParam )
    {
      System.Windows.Forms.Message message = System.Windows.Forms.Message.Create( m_control.Handle, msg, wParam, IntPtr.Zero );
      this.WndProc( ref message );
    }

    private System.Windows.Forms.Control m_control;
  }
}

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// A hashtable for small property bags; Clone keeps the type.
  /// </summary>
  internal class LightHashtable : Hashtable
  {
    public LightHashtable()
      : base( 1 )
    {
    }

    public LightHashtable( LightHashtable template )
      : base( template )
    {
    }

    public override object Clone()
    {
      return new LightHashtable( this );
    }

    /// <summary>
    /// The position of the key among the keys, -1 when absent.
    /// </summary>
    public int IndexOf( object key )
    {
      if( ( key == null ) || !this.ContainsKey( key ) )
        return -1;

      int index = 0;

      foreach( object current in this.Keys )
      {
        if( object.Equals( current, key ) )
          return index;

        index++;
      }

      return -1;
    }
  }
}

// Namespaces the editors' files import and that hold nothing they use.
namespace Xceed.Utils.UI { }
namespace Xceed.Utils.Data { }
namespace Xceed.Utils.ComponentModel { }
namespace Xceed.Utils.Win32.ThemesApi { }

namespace Xceed.Editors.Win32
{
  internal enum WindowsMessage : int
  {
    ACTIVATE = 0x0006,
    WINDOWPOSCHANGED = 0x0047
  }
}
