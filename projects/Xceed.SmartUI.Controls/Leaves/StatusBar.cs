using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

// The status bar's items 020 names and no folder holds, modelled on ScrollStatePanel and Panel.
namespace Xceed.SmartUI.Controls.StatusBar
{
  /// <summary>A panel showing whether a lock key is on: its text is grayed while the key is off.</summary>
  public abstract class KeyStatePanel : Panel
  {
    private static readonly ArrayList s_panels = new ArrayList();
    private static KeyFilter s_filter;
    private bool m_keyState;

    protected KeyStatePanel() { this.Register(); }
    protected KeyStatePanel( string text ) : base( text ) { this.Register(); }
    protected KeyStatePanel( int imageIndex ) : base( imageIndex ) { this.Register(); }
    protected KeyStatePanel( string text, int imageIndex ) : base( text, imageIndex ) { this.Register(); }

    /// <summary>The key whose state the panel shows.</summary>
    protected abstract Keys VirtualKey { get; }

    /// <summary>Whether the key is on.</summary>
    public bool KeyState
    {
      get { return m_keyState; }
    }

    private void Register()
    {
      m_keyState = this.ReadKeyState( false );
      lock( s_panels )
      {
        s_panels.Add( new WeakReference( this ) );
        if( s_filter == null )
        {
          s_filter = new KeyFilter();
          Application.AddMessageFilter( s_filter );
        }
      }
    }

    /// <summary>The key's state as the system has it; pressed tells a key was just pressed (the system may not know yet).</summary>
    protected virtual bool ReadKeyState( bool pressed )
    {
      try
      {
        return Control.IsKeyLocked( this.VirtualKey );
      }
      catch( NotSupportedException )
      {
        return pressed ? !m_keyState : m_keyState;
      }
    }

    internal void SetKeyState( bool value )
    {
      if( m_keyState != value )
      {
        m_keyState = value;
        this.Invalidate();
      }
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      if( !m_keyState )
        e.SmartPaint.ForeColor = SystemColors.GrayText;
      base.PaintForeground( e );
    }

    protected override void Dispose( bool disposing )
    {
      lock( s_panels )
      {
        foreach( WeakReference reference in s_panels.ToArray() )
          if( reference.Target == this )
            s_panels.Remove( reference );
      }
      base.Dispose( disposing );
    }

    /// <summary>Gives every key press of the program to the panels of that key.</summary>
    private class KeyFilter : IMessageFilter
    {
      public bool PreFilterMessage( ref Message m )
      {
        if( m.Msg != 0x100 && m.Msg != 0x104 )
          return false;
        Keys key = (Keys)( (int)m.WParam.ToInt64() & 0xFFFF );
        object[] panels;
        lock( s_panels )
          panels = s_panels.ToArray();
        foreach( WeakReference reference in panels )
        {
          KeyStatePanel panel = reference.Target as KeyStatePanel;
          if( panel != null && panel.VirtualKey == key )
            panel.SetKeyState( panel.ReadKeyState( true ) );
        }
        return false;
      }
    }
  }

  public class NumStatePanel : KeyStatePanel
  {
    public NumStatePanel() { }
    public NumStatePanel( string text ) : base( text ) { }
    public NumStatePanel( int imageIndex ) : base( imageIndex ) { }
    public NumStatePanel( string text, int imageIndex ) : base( text, imageIndex ) { }
    protected override Keys VirtualKey { get { return Keys.NumLock; } }
    protected override string DefaultText { get { return "NUM"; } }
  }

  public class CapsStatePanel : KeyStatePanel
  {
    public CapsStatePanel() { }
    public CapsStatePanel( string text ) : base( text ) { }
    public CapsStatePanel( int imageIndex ) : base( imageIndex ) { }
    public CapsStatePanel( string text, int imageIndex ) : base( text, imageIndex ) { }
    protected override Keys VirtualKey { get { return Keys.CapsLock; } }
    protected override string DefaultText { get { return "CAPS"; } }
  }

  /// <summary>Insert mode: the system keeps no such state, so the panel toggles its own on each Insert press.</summary>
  public class InsStatePanel : KeyStatePanel
  {
    public InsStatePanel() { }
    public InsStatePanel( string text ) : base( text ) { }
    public InsStatePanel( int imageIndex ) : base( imageIndex ) { }
    public InsStatePanel( string text, int imageIndex ) : base( text, imageIndex ) { }
    protected override Keys VirtualKey { get { return Keys.Insert; } }
    protected override string DefaultText { get { return "INS"; } }

    protected override bool ReadKeyState( bool pressed )
    {
      return pressed ? !this.KeyState : this.KeyState;
    }
  }

  internal class PanelAccessibleObject : SmartItemAccessibleObject
  {
    public PanelAccessibleObject( Panel owner ) : base( owner ) { }
    protected override AccessibleRole GetRoleCore() { return AccessibleRole.StaticText; }
    protected override string GetValueCore() { return this.Owner.Text; }
  }

  internal class ProgressPanelAccessibleObject : PanelAccessibleObject
  {
    public ProgressPanelAccessibleObject( ProgressPanel owner ) : base( owner ) { }
    protected override AccessibleRole GetRoleCore() { return AccessibleRole.ProgressBar; }
    protected override string GetValueCore() { return ( (ProgressPanel)this.Owner ).Value.ToString( System.Globalization.CultureInfo.CurrentCulture ); }
  }
}
