using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Drawing.Drawing2D;
using Xceed.SmartUI;
using Xceed.SmartUI.UIStyle;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Controls.TreeView;


namespace Xceed.SmartUI.Controls.TreeView
{
  /// <summary>
  /// Represents a SmartControl designed to be used as a treeview.
  /// </summary>
  /// <example>
  /// The following example demonstrates a new SmartTreeView SmartControl:
  /// <code>[Visual Basic]
  /// 
  /// Dim tree As SmartUI.SmartTreeView
  /// Dim node As SmartUI.SmartItem
  ///
  /// tree = New SmartUI.SmartTreeView()
  /// Controls.Add(tree)
  /// tree.Location = New System.Drawing.Point(0, 0);
  /// tree.Name = "smartTreeView1";
  /// tree.SelectedIndex = 0;
  /// tree.TabIndex = 0;
  /// tree.Dock = DockStyle.Fill
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items.Add(node)
  /// node.Caption = "level 1-1"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items.Add(node)
  /// node.Caption = "level 1-2"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items(1).Items.Add(node)
  /// node.Caption = "level 2-1"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items(1).Items(0).Items.Add(node)
  /// node.Caption = "level 3-1"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items(1).Items(0).Items.Add(node)
  /// node.Caption = "level 3-2"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items(1).Items.Add(node)
  /// node.Caption = "level 2-2"
  ///
  /// node = New SmartUI.SmartItem()
  /// tree.Items(1).Items.Add(node)
  /// node.Caption = "level 2-3"
  ///
  /// // Reference: Xceed.SmartUI(.dll)
  /// // Namespace: Xceed.SmartUI.Controls.TreeView
  /// // Members: SmartTreeView, TreeViewLayout
  /// </code>
  /// </example>

  [ToolboxItem( true )]
  [Description( "Represents a SmartControl designed to be used as a treeview." )]
  public class SmartTreeView : SmartControl
  {
    // Constant values
    private static readonly object ShowPlusMinusPropertyKey = new object();
    private static readonly object ShowLinesPropertyKey = new object();
    private static readonly object HotTrackingPropertyKey = new object();

    // Events
    private EventHandler m_showPlusMinusChanged;
    private EventHandler m_showLinesChanged;
    private EventHandler m_hotTrackingChanged;
    private EventHandler m_sortedChanged;

    /// <summary>
    /// Initializes a new instance of the SmartTreeView class.
    /// </summary>
    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey
      = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
    StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey
      = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public SmartTreeView( Type callerType ) : base( callerType )
    {
      this.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the SmartTreeView class.
    /// </summary>
    public SmartTreeView()
    {
      this.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the SmartTreeView class.
    /// </summary>
    /// <param name="components">The container of the SmartTreeview control.</param>
    public SmartTreeView( System.ComponentModel.IContainer components ) : base( components )
    {
      this.Initialize();
    }

    private void Initialize()
    {
      // All three constructors share this, so the item area gets the same margins, automatic
      // scroll bars and sunken border whichever constructor is used.
      this.Items.InnerMargins = new Xceed.SmartUI.UIStyle.Margins( 0, 0, 1, 0 );
      this.Items.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
      this.Items.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      this.Items.Borders = new SunkenBorders();
    }

    #region Properties
    #region ShowPlusMinus Property

    /// <summary>
    /// Occurs when the ShowPlusMinus property changes at run time.
    /// </summary>
    /// <seealso cref="System.EventHandler"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.ShowPlusMinus"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.OnShowPlusMinusChanged"/>
    [Browsable( true )]
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ShowPlusMinus property is changed." )]
    public event EventHandler ShowPlusMinusChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_showPlusMinusChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_showPlusMinusChanged -= value;
      }
    }

    [
    Browsable( true ),
    Description( "Indicates if plus-sign (+) and minus-sign (-) buttons are displayed next to nodes that contain child nodes." ),
    Category( "Appearance" ),
    DefaultValue( true ),
    MergableProperty( false ),
    Localizable( false )
    ]
    public bool ShowPlusMinus
    {
      get
      {
        return ( bool )GetPropertyValue(
          ShowPlusMinusPropertyKey,
          true
        );
      }

      set
      {
        if( ShowPlusMinus != value )
        {
          SetPropertyValue(
            ShowPlusMinusPropertyKey,
            value
          );

          OnShowPlusMinusChanged( EventArgs.Empty );

          Invalidate();
        }
      }
    }

    ///<summary>
    ///    Raises the ShowPlusMinusChanged event.
    ///</summary>
    ///
    ///<param name="e">
    ///    An EventArgs that contains the event data. 
    ///</param>
    protected virtual void OnShowPlusMinusChanged( EventArgs e )
    {
      if( m_showPlusMinusChanged != null )
        m_showPlusMinusChanged( this, e );
    }
    #endregion ShowPlusMinus Property

    #region ShowLines Property

    [Description( "Raised when the value of the ShowLines property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler ShowLinesChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_showLinesChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_showLinesChanged -= value;
      }
    }

    /// <summary>
    /// Indicates whether lines are drawn between nodes in the SmartControl.
    /// </summary>
    /// <value>The value is false if lines are not drawn; otherwise, the value is
    /// true. The default is true.</value>
    /// <seealso cref="System.Boolean"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.ShowLinesChanged"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.OnShowLinesChanged"/>
    [
    Description( "Indicates if lines are drawn between nodes in the SmartControl" ),
    Localizable( false ),
    Category( "Appearance" ),
    DefaultValue( true ),
    Browsable( true ),
    MergableProperty( false )
    ]
    public bool ShowLines
    {
      get
      {
        return ( bool )GetPropertyValue(
          ShowLinesPropertyKey,
          true
        );
      }

      set
      {
        if( ShowLines != value )
        {
          SetPropertyValue(
            ShowLinesPropertyKey,
            value
          );

          OnShowLinesChanged( EventArgs.Empty );

          // Invalidate(true) also repaints child controls, whereas ShowPlusMinus repaints only
          // this control.
          Invalidate( true );
        }
      }
    }

    /// <summary>
    /// Raises the ShowLinesChanged event.
    /// </summary>
    /// <param name="e">This is the event data that is passed to the handler.</param>
    /// <seealso cref="System.EventArgs"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.ShowLinesChanged"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.ShowLines"/>
    protected virtual void OnShowLinesChanged( EventArgs e )
    {
      if( m_showLinesChanged != null )
        m_showLinesChanged( this, e );
    }
    #endregion ShowLines Property

    #region HotTracking Property

    [Description( "Raised when the value of the HotTracking property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler HotTrackingChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_hotTrackingChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_hotTrackingChanged -= value;
      }
    }

    /// <summary>
    /// Indicates if the node labels take on the appearance of a hyperlink as
    /// the mouse pointer passes over them.
    /// </summary>
    /// <value>The value is false if node labels do not take on the appearance of a
    /// hyperlink; otherwise, the value is true. The default is false.</value>
    /// <seealso cref="System.Boolean"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.HotTrackingChanged"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.OnHotTrackingChanged"/>
    [
    Description( "Indicates if the node labels take on the appearance of a hyperlink as " +
                "the mouse pointer passes over them."
    ),
    Localizable( false ),
    Category( "Behavior" ),
    DefaultValue( false ),
    Browsable( true ),
    MergableProperty( false )
    ]
    public bool HotTracking
    {
      get
      {
        return ( bool )GetPropertyValue(
          HotTrackingPropertyKey,
          false
        );
      }
      set
      {
        if( HotTracking != value )
        {
          // No repaint is requested here, so the new value takes effect on later painting.
          SetPropertyValue(
            HotTrackingPropertyKey,
            value
          );
          OnHotTrackingChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Raises the HotTrackingChanged event.
    /// </summary>
    /// <param name="e">This is the event data that is passed to the handler.</param>
    /// <seealso cref="System.EventArgs"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.HotTrackingChanged"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.HotTracking"/>
    protected virtual void OnHotTrackingChanged( EventArgs e )
    {
      if( m_hotTrackingChanged != null )
        m_hotTrackingChanged( this, e );
    }
    #endregion HotTracking Property

    #region Sorted Property

    [Description( "Raised when the value of the Sorted property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler SortedChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_sortedChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_sortedChanged -= value;
      }
    }

    /// <summary>
    /// Indicates if the first-level nodes are sorted.
    /// </summary>
    /// <value>The value is true if the first-level nodes are sorted; otherwise,
    /// the value is false. The default is false.</value>
    /// <seealso cref="System.Boolean"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.SortedChanged"/>
    /// <seealso cref="Xceed.SmartUI.Controls.TreeView.SmartTreeView.OnSortedChanged"/>
    [
    Description( "Indicates if the first-level nodes are sorted." ),
    Localizable( false ),
    Category( "Data" ),
    DefaultValue( false ),
    Browsable( true ),
    MergableProperty( false )
    ]
    public bool Sorted
    {
      get
      {
        // Sorted has no key of its own; it reads and writes Items.Sorted. Changing Items.Sorted
        // directly therefore raises no SortedChanged.
        return this.Items.Sorted;
      }
      set
      {
        if( value != this.Items.Sorted )
        {
          this.Items.Sorted = value;

          OnSortedChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Raises the SortedChanged event.
    /// </summary>
    /// <param name="e">This is the event data that is passed to the handler.</param>
    /// <example>
    /// This example demonstrates how to use the OnSortedChanged event to display
    /// in SmartTreeView1 the sorted status every time the event happens:
    /// <code>
    /// Function ShowSortedChange(ByVal e As System.EventArgs) As System.EventHandler
    ///   Me.SmartTreeView1.Text = "This is the sort status: " + Me.Sorted
    /// End Function
    /// // or
    /// void ShowSortedChange(System.EventArgs e)
    /// {
    ///   SmartTreeView1.Text = "This is the sort status: " + Sorted;
    /// }
    /// </code>
    /// </example>
    protected virtual void OnSortedChanged( EventArgs e )
    {
      if( m_sortedChanged != null )
        m_sortedChanged( this, e );
    }
    #endregion Sorted Property
    #endregion Properties

    #region Methods
    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return( new SmartTreeViewAccessibleObject( this ) );
    }
    #region CreateDefaultLayout
    protected override Xceed.SmartUI.SmartLayout CreateDefaultLayout()
    {
      return( new TreeViewLayout() );
    }
    #endregion CreateDefaultLayout

    #region PreferredSmartItemTypes
    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        // Node is the type offered for new items.
        return new Type[] { typeof( Node ) };
      }
    }
    #endregion PreferredSmartItemTypes

    #region ExcludedSmartItemTypes
    protected override Type[] ExcludedSmartItemTypes
    {
      get
      {
        return( null );
      }
    }
    #endregion ExcludedSmartItemTypes

    #region DefaultBackColor
    protected override Color DefaultBackColor
    {
      get
      {
        return( SystemColors.Window );
      }
    }
    #endregion DefaultBackColor

    #region IsUIStyleSupported
    protected override bool IsUIStyleSupported( Xceed.SmartUI.UIStyle.UIStyle style )
    {
      // Classic, and any style not listed, is reported as unsupported.
      switch( style )
      {
        case Xceed.SmartUI.UIStyle.UIStyle.OfficeXP:
        case Xceed.SmartUI.UIStyle.UIStyle.Plastic:
        case Xceed.SmartUI.UIStyle.UIStyle.Whidbey:
          return true;

        default:
          return false;
      }
    }
    #endregion IsUIStyleSupported

    #region DefaultSize
    protected override Size DefaultSize
    {
      get
      {
        return( new Size( 144, 94 ) );
      }
    }
    #endregion DefaultSize
    #region IsInputKey

    protected override bool IsInputKey( Keys keyData )
    {
      // Without this, arrows, paging keys, Home and End are treated as dialog navigation keys and
      // never reach OnKeyDown. keyData includes modifiers, so combinations such as Shift+Up fall
      // through to base.
      switch( keyData )
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
        case Keys.PageUp:
        case Keys.PageDown:
        case Keys.Home:
        case Keys.End:
          return true;

        default:
          return base.IsInputKey( keyData );
      }
    }
    #endregion IsInputKey

    #region OnKeyDown
    protected override void OnKeyDown( KeyEventArgs e )
    {
      // Base gets the key first. Home and End are handled here only when base left e.Handled
      // false, and only as bare keys, since KeyData includes modifiers.
      base.OnKeyDown( e );

      if( e.Handled == false )
      {
        // home and end are not process in smart control
        switch( e.KeyData )
        {
          case Keys.Home:
            {
              // Starts at the first enabled top-level item and walks forward to the first
              // selectable one. If no item is selectable, the selection is unchanged.
              SmartItem itemFirst = Items.GetFirstItem( SmartItemState.Enabled );
              while( itemFirst != null && !itemFirst.CanBeSelected )
                itemFirst = GetNextItem( itemFirst );

              if( itemFirst != null && itemFirst.CanBeSelected )
              {
                SelectedItem = itemFirst;
              }
            }
            break;

          case Keys.End:
            {
              // Go to the last oepned item
              SmartItem item = Items.GetLastItem( SmartItemState.Enabled );
              // Descends through the last child at each expanded level. Example: with top items A and B,
              // B's last child B2, and B2's last child B2a, both expanded, End targets B2a.
              while( item != null && item.Items.Count > 0 && ( !( item is Node ) || ( (Node)item ).Expanded ) )
                item = item.Items[item.Items.Count - 1];

              // Walks backward from that item to the nearest selectable one. If no item is
              // selectable, the selection is unchanged.
              while( item != null && !item.CanBeSelected )
                item = GetPreviousItem( item );

              if( item != null && item.CanBeSelected )
              {
                SelectedItem = item;
              }
            }
            break;
        }
      }
    }
    #endregion OnKeyDown

    #region OnMouseDown

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Base processing runs before any expand toggle.
      base.OnMouseDown( e );

      ArrayList items = GetItemsFromType( typeof( SmartItem ), true );

      foreach( SmartItem item in items )
      {
        // This is true when at least one top-level item is visible. Without one, a click toggles
        // nothing.
        bool IstemVisible = false;

        foreach( SmartItem itemVisible in Items )
        {
          if( itemVisible.Visible == true )
          {
            IstemVisible = true;
            break;
          }
        }

        // Items without an image use 16 pixels as the width of the toggle zone.
        int imageW = item.ImageSize.Width;
        if( imageW == 0 )
          imageW = 16;

        // Top and Bottom are both inclusive, so a Y on the edge shared by two rows matches both
        // rows. The first Node hit in list order wins because of the break below.
        if( item.DisplayRectangle.Top <= e.Y && item.DisplayRectangle.Bottom >= e.Y )
        {
          // The toggle zone covers the imageW + 3 pixels to the left of DisplayRectangle, with
          // both ends exclusive. Example: with Left 40 and imageW 16, X from 22 to 39 toggles.
          if( e.X < item.DisplayRectangle.Left && e.X > item.DisplayRectangle.Left - imageW - 3 )
          {
            // Only Node items toggle. Other SmartItems inside the zone are skipped.
            if( IstemVisible && item is Node )
            {
              ( (Node)item ).Expanded = !( (Node)item ).Expanded;
              // At most one node toggles per click.
              break;
            }
          }
        }
      }
    }
    #endregion OnMouseDown

    #endregion //Methods

  }
}
