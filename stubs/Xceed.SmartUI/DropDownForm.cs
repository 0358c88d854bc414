// Stand-in (plain) for the SmartUI item framework that no folder holds: an item's drop-down (a borderless form
// holding a SmartControl of the item's items, made from the item's DropDownAttribute) and the real child control an
// item may carry. Not the product's framework.
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls;

namespace Xceed.SmartUI.Attributes
{
  /// <summary>Names the form an item's items drop down in.</summary>
  [AttributeUsage( AttributeTargets.Class, Inherited = true )]
  public sealed class DropDownAttribute : Attribute
  {
    public DropDownAttribute( Type form )
      : this( form, false, false )
    {
    }

    public DropDownAttribute( Type form, bool fitWidthToItems, bool fitHeightToItems )
    {
      this.FormType = form;
      this.FitWidthToItems = fitWidthToItems;
      this.FitHeightToItems = fitHeightToItems;
    }

    public Type FormType { get; private set; }
    public bool FitWidthToItems { get; private set; }
    public bool FitHeightToItems { get; private set; }
  }
}

namespace Xceed.SmartUI.Forms
{
  public class SettingLocationEventArgs : EventArgs
  {
    public SettingLocationEventArgs( Point location, Size size, Rectangle anchorRectangle )
    {
      this.Location = location;
      this.Size = size;
      this.AnchorRectangle = anchorRectangle;
    }

    public Point Location { get; set; }
    public Size Size { get; private set; }
    /// <summary>The item the drop-down hangs from, in screen coordinates.</summary>
    public Rectangle AnchorRectangle { get; private set; }
  }

  public class DropDownForm : Form
  {
    private readonly SmartItem m_parentItem;
    private readonly SmartControl m_smartControl;

    public DropDownForm( Form owner, SmartItem parentItem )
    {
      m_parentItem = parentItem;
      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.ControlBox = false;
      this.Text = string.Empty;
      this.Owner = owner;
      m_smartControl = new SmartControl( parentItem );
      // The form follows its control's size (a drop-down sizes the control).
      m_smartControl.SizeChanged += delegate { this.ClientSize = m_smartControl.Size; };
      m_smartControl.Items.Borders = new SingleLineBorders();
      if( m_smartControl.Items.BackColor.IsEmpty )
        m_smartControl.Items.BackColor = SystemColors.Menu;
      this.Controls.Add( m_smartControl );
    }

    public SmartItem ParentItem { get { return m_parentItem; } }

    /// <summary>The control of the items; sizing it sizes the form.</summary>
    public SmartControl SmartControl { get { return m_smartControl; } }

    /// <summary>Called just before the form shows.</summary>
    protected virtual void DroppingDown()
    {
    }

    protected virtual void OnSettingLocation( SettingLocationEventArgs e )
    {
    }

    // The open drop-downs, the last opened last.
    private static readonly System.Collections.ArrayList s_open = new System.Collections.ArrayList();

    /// <summary>A press of the mouse outside every open drop-down (and off the item of the first) closes them.</summary>
    internal static void CloseOthers( Control target )
    {
      if( s_open.Count == 0 )
        return;
      Form form = ( target == null ) ? null : target.FindForm();
      if( form is DropDownForm )
        return;
      DropDownForm first = (DropDownForm)s_open[ 0 ];
      if( target != null && target == first.ParentItem.ParentSmartControl && first.ParentItem.Bounds.Contains( target.PointToClient( Control.MousePosition ) ) )
        return;
      first.ParentItem.CloseDropDown();
    }

    /// <summary>Arrows, Enter and Escape go to the last opened drop-down; Escape closes it.</summary>
    internal static bool ProcessKey( Keys keyData )
    {
      if( s_open.Count == 0 )
        return false;
      DropDownForm last = (DropDownForm)s_open[ s_open.Count - 1 ];
      switch( keyData )
      {
        case Keys.Escape:
          SmartItem item = last.ParentItem;
          item.CloseDropDown();
          if( item.CanBeSelected )
            item.Selected = true;
          return true;
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
        case Keys.Enter:
          last.SmartControl.RaiseKeyDownInternal( new KeyEventArgs( keyData ) );
          return true;
      }
      return false;
    }

    internal void DropDown()
    {
      // The items' size: the layout runs on a control as wide as the widest item.
      m_smartControl.Size = this.MeasureItems();
      this.DroppingDown();
      Size size = m_smartControl.Size;
      SmartControl parentControl = m_parentItem.ParentSmartControl;
      Rectangle anchor = m_parentItem.Bounds;
      if( parentControl != null )
        anchor = parentControl.RectangleToScreen( anchor );
      // Items of a bar drop below it; items of a drop-down open to their right.
      Point location = ( m_parentItem.ParentItem == null ) ? new Point( anchor.Left, anchor.Bottom ) : new Point( anchor.Right, anchor.Top );
      SettingLocationEventArgs e = new SettingLocationEventArgs( location, size, anchor );
      this.OnSettingLocation( e );
      this.Bounds = new Rectangle( e.Location, size );
      s_open.Add( this );
      this.Show();
      // Mono gives a form its default size when it first shows.
      this.Bounds = new Rectangle( e.Location, size );
    }

    private Size MeasureItems()
    {
      int width = 0;
      foreach( SmartItem item in m_smartControl.VisibleItems )
        width = Math.Max( width, item.IdealSize.Width );
      Xceed.SmartUI.UIStyle.Margins margins = m_smartControl.Items.Margins;
      m_smartControl.Size = new Size( width + margins.Left + margins.Right, 10 );
      m_smartControl.InvalidateLayout();
      m_smartControl.EnsureLayout();
      Size required = m_smartControl.Items.GetRequiredSize();
      return new Size( Math.Max( required.Width, width + margins.Left + margins.Right ), Math.Max( required.Height, 4 ) );
    }

    internal void CloseUp()
    {
      s_open.Remove( this );
      m_smartControl.ReleaseItems();
      this.Close();
      this.Dispose();
    }

    protected override bool ShowWithoutActivation { get { return true; } }
  }
}

namespace Xceed.SmartUI.VirtualControls
{
  /// <summary>A real child control an item puts on its SmartControl over part of itself.</summary>
  public abstract class VirtualControl : IDisposable
  {
    protected abstract Control Control { get; }

    internal void Attach( SmartControl owner, Rectangle bounds )
    {
      Control control = this.Control;
      if( control.Parent != owner )
        owner.Controls.Add( control );
      if( control.Bounds != bounds )
        control.Bounds = bounds;
      control.Visible = true;
    }

    public Color BackColor
    {
      get { return this.Control.BackColor; }
      set { this.Control.BackColor = value; }
    }

    public string Text
    {
      get { return this.Control.Text; }
      set { this.Control.Text = value; }
    }

    public void Dispose()
    {
      this.Control.Dispose();
    }
  }

  public class VirtualTextBox : VirtualControl
  {
    private readonly TextBox m_textBox = new TextBox();

    public VirtualTextBox()
    {
      m_textBox.BorderStyle = BorderStyle.None;
      m_textBox.Visible = false;
    }

    protected override Control Control { get { return m_textBox; } }

    public TextBox TextBox { get { return m_textBox; } }

    public int PreferredHeight { get { return m_textBox.PreferredHeight; } }
  }
}
