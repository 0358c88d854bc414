using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

using System.Globalization;

using Xceed.SmartUI;
using Xceed.SmartUI.UIStyle;
using Xceed.SmartUI.Controls.TreeView;
using Xceed.SmartUI.Controls.ExplorerTaskPane;
using Xceed.SmartUI.Controls.OfficeTaskPane;
using Xceed.SmartUI.Controls.OptionList;
using Xceed.SmartUI.Controls.OutlookShortcutBar;

namespace Xceed.SmartUI.Controls.MenuBar
{
  using UIStyle = Xceed.SmartUI.UIStyle.UIStyle;

  /// <summary>
  /// Represents a SmartControl with all the required features to display mouse and keyboard
  /// interactive top menu items collection in a different style.
  /// </summary>
  [Description( "Represents a SmartControl designed to be used as a menubar." )]
  [ToolboxItem( true )]
  public class SmartMenuBar : SmartControl, ISupportInitialize
  {
    // Events
    [Description( "Raised when the value of the HandleMdiControlButtons property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler HandleMdiControlButtonsChanged;


    #region Data Members
    private bool m_foreColorSetToDefault = true;
    private Form m_mdiContainer = null;
    private Form m_mdiActiveChild = null;
    private MdiClientSubClass m_mdiSubClass;
    private bool m_handleMdiControlButtons = false;
    private bool m_inBeginInit = false;
    private bool m_inExtendMode = false;
    private bool m_inUpdateMdiButtons = false;
    private bool m_parentFormActivated = true;
    #endregion


    /// <summary>
    /// Initializes a new instance of the <b>SmartMenuBar</b> class.
    /// </summary>
    /// <remarks>
    /// The <b>SmartMenuBar</b> will be populated with the default UIStyle (Office2003) and layout.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public SmartMenuBar( Type callerType )
      : base( callerType )
    {
      this.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the <b>SmartMenuBar</b> class.
    /// </summary>
    /// <remarks>
    /// The <b>SmartMenuBar</b> will be populated with the default UIStyle (Office2003) and layout.
    /// </remarks>
    public SmartMenuBar()
    {
      this.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the <b>SmartMenuBar</b> class.
    /// </summary>
    /// <remarks>
    /// The <b>SmartMenuBar</b> will be populated with the default UIStyle (Office2003) and layout.
    /// </remarks>
    public SmartMenuBar( System.ComponentModel.IContainer components )
      : base( components )
    {
      this.Initialize();
    }

    /// <summary>
    /// Handles all the initialization.
    /// </summary>
    /// <remarks>
    /// Initializes all the required manager (using the default settings).
    /// </remarks>
    private void Initialize()
    {
      // Initialize runs from every constructor. The DefaultValue attributes on TabStop and Dock
      // match the values set here, so the designer does not write them out.
      this.Items.InnerMargins = new Margins( 2, 2, 2, 2 );

      this.TabStop = false;
      this.Dock = DockStyle.Top;
    }

    #region Methods
    /// <summary>
    /// Resets the ForeColor property to its default value.
    /// </summary>
    public override void ResetForeColor()
    {
      this.ForeColor = Color.Empty;
    }

    /// <summary>
    /// Determines if the ForeColor property should be serialized.
    /// </summary>
    /// <returns>true if the ForeColor property has been modified since its creation.</returns>
    /// <remarks>
    /// This method is intended to be used by the properties window of the designers.
    /// To avoid serialization, the Browsable attribute must be set to false for this property
    /// or the IsBrowsable property must be modified so it returns false.
    /// </remarks>
    private bool ShouldSerializeForeColor()
    {
      return ( m_foreColorSetToDefault == false );
    }
    #endregion

    #region Properties

    #region ForeColor
    /// <summary>
    /// Gets or sets the control foreground color.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override Color ForeColor
    {
      get
      {
        // Color.Empty marks the default. The colour then follows the UI style instead of being
        // stored, and the designer does not serialize it.
        if( m_foreColorSetToDefault )
        {
          UIStyle currentUIStyle = this.UIStyle;

          if( currentUIStyle == UIStyle.OfficeLunaBlue
            || currentUIStyle == UIStyle.VistaCommandBar )
          {
            return SystemColors.ControlText;
          }
          else
          {
            return SystemColors.MenuText;
          }
        }

        return base.ForeColor;
      }
      set
      {
        // Setting Color.Empty, which ResetForeColor does, switches back to the style-driven
        // default.
        m_foreColorSetToDefault = ( value == Color.Empty );
        base.ForeColor = value;
      }
    }
    #endregion

    #region TabStop
    /// <summary>
    /// Gets or sets a value indicating if the user can give the focus to this control
    /// using the TAB key.
    /// </summary>
    [Category( "Behavior" )]
    [DefaultValue( false )]
    [Description( "Indicates if the user can give the focus to this control using the TAB key." )]
    public bool TabStop
    {
      get
      {
        return base.TabStop;
      }
      set
      {
        base.TabStop = value;
      }
    }
    #endregion

    #region Dock
    /// <summary>
    /// Specifies the edges of the container to which a control is bound and determines how a control is resized with its parent.
    /// </summary>
    [DefaultValue( DockStyle.Top )]
    public override DockStyle Dock
    {
      get
      {
        return base.Dock;
      }
      set
      {
        base.Dock = value;
      }
    }
    #endregion

    #endregion

    #region Overrides
    /// <summary>
    /// Gets the default layout.
    /// </summary>
    /// <value>A <see cref="SmartLayout"/> object.</value>
    /// <remarks>
    /// If you want to implement a custom <see cref="SmartLayout"/>, just override this property.
    /// </remarks>
    protected override SmartLayout CreateDefaultLayout()
    {
      return new MenuBarLayout();
    }

    /// <summary>
    /// Gets the smart items that are preferred to add to the collection.
    /// </summary>
    /// <value>An array of types that inherit from <see cref="XceedSmartItem"/>.</value>
    /// <remarks>
    /// This property allows a control to create its own drag proposal. If the drag proposal is to create
    /// and add new default items, the types of the items that are preferred must be specified.
    /// </remarks>
    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        Type[] preferredTypes = { typeof( MainMenuItem ) };
        return preferredTypes;
      }
    }

    /// <summary>
    /// Gets the smart items that are not allowed to the collection.
    /// </summary>
    /// <value>An array of types that inherit from <see cref="XceedSmartItem"/>.</value>
    protected override Type[] ExcludedSmartItemTypes
    {
      get
      {
        Type[] excludedTypes = 
					{
						typeof( OptionList.Node ), 
						typeof( OptionList.CheckBoxNode ), 
						typeof( OptionList.RadioButtonNode ), 
						typeof( TreeView.Node ), 
						typeof( ExplorerTaskPane.Group ), 
						typeof( OfficeTaskPane.Group ), 
						typeof( OutlookShortcutBar.Group  ), 
						typeof( SeparatorMenuItem ) 
					};
        return excludedTypes;
      }
    }

    /// <summary>
    /// Override the background color of the control.
    /// </summary>
    protected override Color DefaultBackColor
    {
      get
      {
        return SystemColors.Control;
      }
    }

    /// <summary>
    /// Override the font of the control.
    /// </summary>
    protected override Font DefaultFont
    {
      get
      {
        return SystemInformation.MenuFont;
      }
    }

    /// <summary>
    /// Determines if the control will give focus to itself when a mouse down happends over itself.
    /// </summary>
    /// <value>
    /// Returns true if the gives the focus to itself when the left mouse button is clicked.
    /// </value>
    protected override bool DefaultGainFocusOnMouseDown
    {
      get
      {
        // Clicking the bar does not take focus away from the control that has it on the form.
        return false;
      }
    }

    /// <summary>
    /// Gets the default UIStyle.
    /// </summary>
    /// <value>A valid <see cref="UIStyle"/> object.</value>
    protected override UIStyle DefaultUIStyle
    {
      get
      {
        return UIStyle.OfficeLunaBlue;
      }
    }

    /// <summary>
    /// Determines if the UIStyle is supported.
    /// </summary>
    /// <param name="style">The UIStyle to determine the support.</param>
    /// <returns>Returns true if the UIStyle is supported.</returns>
    protected override bool IsUIStyleSupported( UIStyle style )
    {
      return ( style == UIStyle.OfficeLunaBlue ) ||
          ( style == UIStyle.Office2007 ) ||
          ( style == UIStyle.Office2007Black ) ||
          ( style == UIStyle.Office2007Silver ) ||
          ( style == UIStyle.VistaCommandBar );
    }

    /// <summary>
    /// Gets the default size of the control.
    /// </summary>
    /// <value>The default <see cref="Size"/> of the control.</value>
    /// <remarks>Override this method to specify a different default size for the control.</remarks>
    protected override Size DefaultSize
    {
      get
      {
        return new Size( 168, 23 );
      }
    }

    /// <summary>
    /// Method called before any interaction towards the control ex: mouse or keyboard use.
    /// </summary>
    /// <param name="keyData">A <see cref="Keys"/> value representing the key to check.</param>
    /// <returns>
    /// Return true if the key data represent a 
    /// valid input key for this control.
    /// </returns>
    /// <remarks>
    /// <seealso cref="Control.IsInputKey"/>
    /// </remarks>
    protected override bool IsInputKey( Keys keyData )
    {
      switch( keyData )
      {
        // Arrow keys are claimed as input keys so they reach OnKeyDown instead of moving focus to
        // another control.
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          return true;
      }
      return base.IsInputKey( keyData );
    }


    /// <summary>
    /// Raises the KeyDown event.
    /// </summary>
    /// <param name="e">A KeyEventArgs that contains the event data.</param>
    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      // Access keys are processed only when a KeyDown handler has not already handled the key.
      if( e.Handled == false )
      {
        e.Handled = ProcessMnemonicKey( this, e.KeyData );
      }
    }

    /// <summary>
    /// Called when a dropdown is begun.
    /// </summary>
    /// <param name="e">Represents the event args.</param>
    protected override void OnDropDownBegun( EventArgs e )
    {
      // Extend mode is cleared before the base raises the drop-down, so code run during it sees
      // the mode already off.
      m_inExtendMode = false;
      base.OnDropDownBegun( e );
    }

    /// <summary>
    /// Paints the SmartItems Background.
    /// </summary>
    /// <param name="e">Event args which holds the infos about the SmartPaint to be used.</param>
    /// <remarks>
    /// <seealso cref="SmartPaintEventArgs.SmartPaint"/>
    /// </remarks>
    protected override void PaintItemsBackground( SmartPaintEventArgs e )
    {
      // The themed navigation background is drawn only for these styles, and only when BackColor
      // has not been changed and there is no BackgroundImage. Either of those customisations
      // therefore wins over the theme. The base call comes afterwards so the items paint on top.
      bool drawOfficeBackground = ( ( e.SmartPaint.UIStyle == UIStyle.Office2007 ) ||
       ( e.SmartPaint.UIStyle == UIStyle.Office2007Black ) ||
        ( e.SmartPaint.UIStyle == UIStyle.VistaCommandBar ) );

      if( drawOfficeBackground )
      {
        drawOfficeBackground = ( this.ShouldSerializeBackColor() == false );

        if( drawOfficeBackground )
        {
          drawOfficeBackground = ( this.BackgroundImage == null );
        }
      }

      if( drawOfficeBackground )
      {
        e.SmartPaint.DrawThemePart( Xceed.SmartUI.UIStyle.ThemePart.ControlBackgroundNavigation, e.Bounds );
      }

      base.PaintItemsBackground( e );
    }

    /// <summary>
    /// Returns the accessibility instance for the menubar.
    /// See MSDN Control.AccessibilityObject for more information.
    /// </summary>
    /// <remarks>
    /// <seealso cref="Control.AccessibilityObject"/>
    /// </remarks>
    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartMenuBarAccessibleObject( this );
    }
    #endregion

    #region Mdi Control

    /// <summary>
    /// Specifies whether the SmartMenuBar should be used in a MDI application.
    /// </summary>
    [Category( "Behavior" )]
    [DefaultValue( false )]
    [Description( "Indicates if the SmartMenuBar will take charge of the caption control buttons in a MDI container form." )]
    public bool HandleMdiControlButtons
    {
      get
      {
        return m_handleMdiControlButtons;
      }
      set
      {
        if( m_handleMdiControlButtons != value )
        {
          m_handleMdiControlButtons = value;

          // During BeginInit/EndInit the parent form may not be set yet, so hooking the container
          // waits until EndInit. The changed event is still raised at once.
          if( !m_inBeginInit )
          {
            UpdateMdiContainer();
          }

          this.OnHandleMdiControlButtonsChanged( EventArgs.Empty );
        }
      }
    }


    /// <summary>
    /// Raises the HandleMdiControlButtonsChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    /// <remarks>
    /// The OnHandleMdiControlButtonsChanged event is raised when the HandleMdiControlButtons property has been modified.
    /// You can use this event to modify the way the control is being displayed. If you derive from this class and want
    /// to receive the HandleMdiControlButtonsChanged event, you must override this method and call the
    /// base class method first.
    /// </remarks>
    protected virtual void OnHandleMdiControlButtonsChanged( EventArgs e )
    {
      if( this.HandleMdiControlButtonsChanged != null )
      {
        this.HandleMdiControlButtonsChanged( this, e );
      }
    }

    void System.ComponentModel.ISupportInitialize.BeginInit()
    {
      m_inBeginInit = true;
      // Paired with ResumeUpdate in EndInit; the MDI container is hooked before updates resume.
      this.SuspendUpdate();
    }

    void System.ComponentModel.ISupportInitialize.EndInit()
    {
      m_inBeginInit = false;
      this.UpdateMdiContainer();
      this.ResumeUpdate();
    }

    /// <summary>
    /// Raises the <see cref="Control.ParentChanged"/> event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    /// <remarks>
    /// The OnParentChanged event is raised when the Parent property has been modified.
    /// You can use this event to modify the way the control is being displayed. If you derive from this class and want
    /// to receive the ParentChanged event, you must override this method and call the
    /// base class method first.
    /// </remarks>
    protected override void OnParentChanged( EventArgs e )
    {
      base.OnParentChanged( e );
      this.UpdateMdiContainer();
    }

    /// <summary>
    /// Handlers and the subclass on the previous container are removed before the current one is
    /// looked up. Calling this again from ParentChanged, EndInit or the property setter therefore
    /// never hooks the same form twice.
    /// </summary>
    private void UpdateMdiContainer()
    {
      if( m_mdiContainer != null )
      {
        if( m_mdiSubClass != null )
        {
          m_mdiSubClass.ReleaseHandle();
          m_mdiSubClass = null;
        }

        m_mdiContainer.MdiChildActivate -= new EventHandler( m_mdiContainer_MdiChildActivate );
        m_mdiContainer.Activated -= new EventHandler( m_mdiContainer_Activated );
        m_mdiContainer.Deactivate -= new EventHandler( m_mdiContainer_Deactivate );
      }

      if( m_handleMdiControlButtons )
      {
        Form parentForm = this.FindForm();
        if( ( parentForm != null ) && ( parentForm.IsMdiContainer == true ) )
        {
          m_mdiContainer = parentForm;
        }
        else
        {
          m_mdiContainer = null;
        }

        // Only the first MdiClient found is subclassed. Reading its Handle creates the handle if
        // it does not exist yet.
        if( m_mdiContainer != null )
        {
          Control.ControlCollection controls = m_mdiContainer.Controls;
          foreach( Control control in controls )
          {
            MdiClient mdiClient = control as MdiClient;
            if( mdiClient != null )
            {
              m_mdiSubClass = new MdiClientSubClass();
              m_mdiSubClass.AssignHandle( mdiClient.Handle );
              break;
            }
          }

          m_mdiContainer.MdiChildActivate += new EventHandler( m_mdiContainer_MdiChildActivate );
          m_mdiContainer.Activated += new EventHandler( m_mdiContainer_Activated );
          m_mdiContainer.Deactivate += new EventHandler( m_mdiContainer_Deactivate );
        }
      }
    }

    internal bool ParentMDIContainerActivated
    {
      get
      {
        return m_parentFormActivated;
      }
    }

    /// <summary>
    /// The previous child's SizeChanged handler is removed before the active child changes. This
    /// runs even when the container is already gone, so no stale child keeps calling back.
    /// </summary>
    private void m_mdiContainer_MdiChildActivate( object sender, EventArgs e )
    {
      if( m_mdiActiveChild != null )
      {
        m_mdiActiveChild.SizeChanged -= new EventHandler( m_mdiActiveChild_SizeChanged );
      }

      if( m_mdiContainer == null )
      {
        return;
      }

      m_mdiActiveChild = m_mdiContainer.ActiveMdiChild;
      if( m_mdiActiveChild != null )
      {
        m_mdiActiveChild.SizeChanged += new EventHandler( m_mdiActiveChild_SizeChanged );
      }

      this.UpdateMdiButtons();
    }

    /// <summary>
    /// The flag and the repaint change only while the buttons are shown. The buttons are
    /// invalidated so they repaint in the active or inactive look read through
    /// ParentMDIContainerActivated.
    /// </summary>
    private void m_mdiContainer_Activated( object sender, EventArgs e )
    {
      if( this.ShowButtons )
      {
        m_parentFormActivated = true;

        foreach( SmartItem item in this.Items )
        {
          if( item is MDIControlButtonItem )
          {
            item.Invalidate();
          }
        }
      }
    }

    private void m_mdiContainer_Deactivate( object sender, EventArgs e )
    {
      if( this.ShowButtons )
      {
        m_parentFormActivated = false;

        foreach( SmartItem item in this.Items )
        {
          if( item is MDIControlButtonItem )
          {
            item.Invalidate();
          }
        }
      }
    }

    private void m_mdiActiveChild_SizeChanged( object sender, EventArgs e )
    {
      if( m_mdiActiveChild == null )
        return;

      this.UpdateMdiButtons();
    }

    /// <summary>
    /// Caption buttons appear only while the active child is maximized and has a control box.
    /// </summary>
    private bool ShowButtons
    {
      get
      {
        return ( ( m_mdiActiveChild != null ) &&
         ( m_mdiActiveChild.WindowState == FormWindowState.Maximized ) &&
         ( m_mdiActiveChild.ControlBox == true ) );
      }
    }

    private void UpdateMdiButtons()
    {
      // avoid infinite recursion in the items collection
      if( m_inUpdateMdiButtons )
        return;

      m_inUpdateMdiButtons = true;
      try
      {
        if( this.ShowButtons )
        {
          //first check if buttons were already added
          bool addMinimize = true;
          bool addRestore = true;
          bool addClose = true;

          // Existing buttons are looked for first, because this runs on every size change of the
          // active child. Without the check, each resize while maximized would add another set of
          // buttons.
          foreach( SmartItem item in this.InternalItems )
          {
            if( item is MDIMinimizeButtonItem )
              addMinimize = false;

            if( item is MDIRestoreButtonItem )
              addRestore = false;

            if( item is MDICloseButtonItem )
              addClose = false;
          }


          // The minimize and restore buttons are added as a pair whenever the child has either
          // box. Each button receives a flag saying whether its own box is present. The close
          // button depends only on ShowButtons.
          if( m_mdiActiveChild.MaximizeBox || m_mdiActiveChild.MinimizeBox )
          {
            if( addMinimize )
              this.Items.Add( new MDIMinimizeButtonItem( m_mdiActiveChild.MinimizeBox ) );

            if( addRestore )
              this.Items.Add( new MDIRestoreButtonItem( m_mdiActiveChild.MaximizeBox ) );
          }

          if( addClose )
            this.Items.Add( new MDICloseButtonItem() );
        }
        else
        {
          // The list is walked from the end so that removing an item does not shift the items
          // still to be visited.
          int count = this.InternalItems.Count;
          for( int i = count - 1; i >= 0; i-- )
          {
            SmartItem item = this.InternalItems[ i ];
            if( item is MDIControlButtonItem )
            {
              this.Items.Remove( item );
            }
          }
        }
      }
      finally
      {
        m_inUpdateMdiButtons = false;
      }
    }
    #endregion

    internal bool InExtendMode
    {
      get
      {
        return ( m_inExtendMode );
      }
      set
      {
        m_inExtendMode = value;
      }
    }

    internal static bool ProcessMnemonicKey( SmartControl smartControl, Keys keyData )
    {
      bool handled = false;
      Keys keyCode = keyData & Keys.KeyCode;
      int keyCodeInt = (int) keyCode;

      // Only the letters A to Z and the digits 0 to 9 on the main keyboard are treated as access
      // keys, and any modifier bits are masked off first. Other keys fall through and return
      // false.
      if( ( ( keyCodeInt >= (int) Keys.A ) && ( keyCodeInt <= (int) Keys.Z ) )
        || ( ( keyCodeInt >= (int) Keys.D0 ) && ( keyCodeInt <= (int) Keys.D9 ) ) )
      {
        SmartItemCollection items = smartControl.Items;

        // check first for item matching the mnemonic char on its own
        SmartItem item = null;
        // The first pass honours an explicit access letter. A MenuItem with that letter is clicked
        // at once, before any item whose text merely starts with the letter is considered.
        foreach( SmartItem currentItem in items )
        {
          if( ( currentItem.CanBeSelected == true ) && ( currentItem.IsMnemonic( keyCode ) == true ) )
          {
            if( currentItem is MenuItem )
            {
              ( (MenuItem) currentItem ).DoClick( ClickSource.Keyboard );
              handled = true;
              return handled;
            }
          }
        }

        // now look for item in items starting with the mnemonic char
        Hashtable items4mnemonic = new Hashtable();

        foreach( SmartItem currentItem in items )
        {
          if( ( currentItem.CanBeSelected == true )
            && ( currentItem.Text.ToUpper( CultureInfo.InvariantCulture ).StartsWith( keyCode.ToString() ) )
            )
          {
            items4mnemonic.Add( currentItem, currentItem );
          }
        }

        // if only one match found the it is the one we are looking for
        if( items4mnemonic.Count == 1 )
        {
          MenuItem mnemonicItem = null;
          foreach( SmartItem currentItem in items4mnemonic.Keys )
          {
            mnemonicItem = currentItem as MenuItem;
            break;
          }
          if( mnemonicItem != null )
          {
            mnemonicItem.DoClick( ClickSource.Shortcut );
            handled = true;
          }
        }
        else if( items4mnemonic.Count > 0 )
        {          // if more than one item is found, we cycle through them
          // With several matches, each press moves to the next match after the selected item. The
          // index is -1 when nothing in this collection is selected, so the search starts at item
          // 0.
          int lastSelectedItemIndex = 0;
          SmartItem selectedItem = smartControl.SelectedItem;
          if( ( selectedItem != null ) && ( selectedItem.ContainingCollection == items ) )
          {
            lastSelectedItemIndex = selectedItem.Index;
          }
          else
          {
            lastSelectedItemIndex = -1;
          }

          int itemsCount = items.Count;

          // look for the first item matching the mnemonic and located past the current item
          for( int i = lastSelectedItemIndex + 1; i < itemsCount; i++ )
          {
            SmartItem candidateItem = items[ i ];
            if( items4mnemonic.Contains( candidateItem ) == true )
            {
              item = candidateItem;
              break;
            }
          }

          // if current item is not the last in the items and did not locate one with a
          // matching mnemonic past it, we start looking from the beginning
          if( ( item == null ) && ( lastSelectedItemIndex > 0 ) )
          {
            for( int i = 0; i < lastSelectedItemIndex; i++ )
            {
              SmartItem candidateItem = items[ i ];
              if( items4mnemonic.Contains( candidateItem ) == true )
              {
                item = candidateItem;
                break;
              }
            }
          }
        }

        // if we found the item we are looking for, activate it, otherwise do nothing
        if( item != null )
        {
          // A main menu item is opened and its first child is selected, so a further arrow key
          // moves inside the drop-down. Any other item is only selected.
          if( item is MainMenuItem )
          {
            item.OpenDropDown();
            ( (MainMenuItem) item ).Items.SelectFirstItem();
          }
          else if( item.CanBeSelected == true )
          {
            item.Selected = true;
          }

          handled = true;
        }
      }

      return handled;
    }
  }
}
