using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  internal enum HookType
  {
    Keyboard = 2,
    Mouse = 7,
  }

  /// <summary>
  /// One Windows hook of the thread shared by every registered object: it is installed when the
  /// first object registers and removed with the last one; Hook sees each message and can read
  /// the registered objects. Under Mono, which has no Windows hooks, a message filter of the
  /// thread passes the mouse messages to Hook the same way.
  /// </summary>
  internal abstract class SingletonWin32Hook
  {
    private delegate IntPtr HookProc( int code, IntPtr wparam, IntPtr lparam );

    [DllImport( "user32.dll", CharSet = CharSet.Auto )]
    private static extern IntPtr SetWindowsHookEx( int hookID, HookProc functionHook, IntPtr instance, int threadID );

    [DllImport( "user32.dll", ExactSpelling = true, CharSet = CharSet.Auto )]
    private static extern IntPtr CallNextHookEx( IntPtr handle, int code, IntPtr wparam, IntPtr lparam );

    [DllImport( "user32.dll", ExactSpelling = true, CharSet = CharSet.Auto )]
    private static extern bool UnhookWindowsHookEx( IntPtr handle );

    [DllImport( "kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto )]
    private static extern int GetCurrentThreadId();

    protected SingletonWin32Hook( HookType hookType )
    {
      m_hookType = hookType;
    }

    public void Register( object reference )
    {
      if( reference == null )
        throw new ArgumentNullException( "reference" );

      if( !m_references.Contains( reference ) )
        m_references.Add( reference );

      if( m_references.Count == 1 )
        this.Install();
    }

    public void Unregister( object reference )
    {
      m_references.Remove( reference );

      if( m_references.Count == 0 )
        this.Uninstall();
    }

    public IEnumerable GetRegisteredReferences()
    {
      // A copy: Hook may register or unregister objects while the list is read.
      return new ArrayList( m_references );
    }

    /// <summary>
    /// Returns true to swallow the message.
    /// </summary>
    protected abstract bool Hook( int code, IntPtr wparam, IntPtr lparam );

    private static bool IsUnix
    {
      get
      {
        int platform = (int)System.Environment.OSVersion.Platform;
        return ( platform == 4 ) || ( platform == 6 ) || ( platform == 128 );
      }
    }

    private void Install()
    {
      if( SingletonWin32Hook.IsUnix )
      {
        if( ( m_messageFilter == null ) && ( m_hookType == HookType.Mouse ) )
        {
          m_messageFilter = new MouseMessageFilter( this );
          Application.AddMessageFilter( m_messageFilter );
        }

        return;
      }

      if( m_handle == IntPtr.Zero )
      {
        m_hookProc = new HookProc( this.HookProcedure );
        m_handle = SetWindowsHookEx( (int)m_hookType, m_hookProc, IntPtr.Zero, GetCurrentThreadId() );
      }
    }

    private void Uninstall()
    {
      if( m_messageFilter != null )
      {
        Application.RemoveMessageFilter( m_messageFilter );
        m_messageFilter = null;
      }

      if( m_handle != IntPtr.Zero )
      {
        IntPtr handle = m_handle;
        m_handle = IntPtr.Zero;
        UnhookWindowsHookEx( handle );
        m_hookProc = null;
      }
    }

    private IntPtr HookProcedure( int code, IntPtr wparam, IntPtr lparam )
    {
      if( ( code == 0 ) && this.Hook( code, wparam, lparam ) )
        return new IntPtr( 1 );

      return CallNextHookEx( m_handle, code, wparam, lparam );
    }

    /// <summary>
    /// Passes the mouse messages of the thread to Hook as a mouse hook would: wparam is the
    /// message, lparam points to a MOUSEHOOKSTRUCT (screen point, window handle).
    /// </summary>
    private sealed class MouseMessageFilter : IMessageFilter
    {
      public MouseMessageFilter( SingletonWin32Hook hook )
      {
        m_hook = hook;
      }

      public bool PreFilterMessage( ref Message m )
      {
        if( ( m.Msg < 0x0200 ) || ( m.Msg > 0x020D ) )
          return false;

        IntPtr mouseHookStruct = Marshal.AllocHGlobal( 32 );
        try
        {
          System.Drawing.Point point = Control.MousePosition;
          Marshal.WriteInt32( mouseHookStruct, 0, point.X );
          Marshal.WriteInt32( mouseHookStruct, 4, point.Y );
          Marshal.WriteIntPtr( mouseHookStruct, 8, m.HWnd );
          Marshal.WriteInt64( mouseHookStruct, 8 + IntPtr.Size, 0 );
          Marshal.WriteInt64( mouseHookStruct, 16 + IntPtr.Size, 0 );
          return m_hook.Hook( 0, (IntPtr)m.Msg, mouseHookStruct );
        }
        finally
        {
          Marshal.FreeHGlobal( mouseHookStruct );
        }
      }

      private SingletonWin32Hook m_hook;
    }

    private HookType m_hookType;
    private ArrayList m_references = new ArrayList();
    private HookProc m_hookProc;
    private IntPtr m_handle = IntPtr.Zero;
    private IMessageFilter m_messageFilter;
  }
}
