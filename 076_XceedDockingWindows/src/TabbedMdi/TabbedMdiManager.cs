/*
 * Shows the MDI children of one container form as tab groups laid side by side inside its
 * MdiClient, stacked top to bottom or left to right. Subscribing registers the manager in a static
 * table keyed by form, removes the MdiClient's sunken edge, hooks its size, mouse, paint and child
 * events, and collects the existing children into a first group. Mouse handlers on the MdiClient
 * drag the splitter between two adjacent groups, and size changes rescale every group in
 * proportion. A log of activated tabs orders the Ctrl+Tab list. Unsubscribing reverses each of
 * these steps, and ISupportInitialize holds subscription back until EndInit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.DockingWindows.Layout;
using Xceed.DockingWindows.TabStrip;
using Xceed.Utils.Drawing;
using Xceed.Utils.KeyboardMouse;
using Xceed.Utils.Win32;


namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// Component that binds to a single MDI container form. GetTabbedMdiManager and
  /// SubscribeToHostForm refuse a second manager on a form that already has one. All group geometry
  /// lives in the MdiClient's coordinates.
  /// </summary>
  [ToolboxBitmap( typeof( TabbedMdiManager ) )]
  [DesignerSerializer( typeof( TabbedMdiManagerSerializer ), typeof( CodeDomSerializer ) )]

  public class TabbedMdiManager : System.ComponentModel.Component, ISupportInitialize
  {
    #region Constants

    /// <summary>
    /// Thickness in pixels of the splitter preview rectangle drawn while a splitter is dragged.
    /// </summary>
    private const int c_iSpliterFrameSize = 5;
    /// <summary>
    /// Minimum child area in pixels that GetCorrectSplitPoint keeps for each group, added on top of
    /// its tab strip and splitter sizes.
    /// </summary>
    private const int c_iSplitMinMdiChildSize = 10;

    #endregion 

    #region Private Members

    /// <summary>
    /// Mirrored into the Ctrl+Tab form's ShowMdiList by the setter and at subscription.
    /// </summary>
    private bool m_showMenuOnCtrlTab = true;
    /// <summary>
    /// Backs AllowModifications and is only stored here.
    /// </summary>
    private bool m_allowCreate = true;
    /// <summary>
    /// Screen rectangle of the splitter preview drawn last. Empty means no frame is on screen, and
    /// DrawFrame compares each new rectangle against it.
    /// </summary>
    private Rectangle m_rcLastSpliterFrame = Rectangle.Empty;
    /// <summary>
    /// Listener on the container form, created at subscription and stopped and dropped at
    /// unsubscription.
    /// </summary>
    private HostFormNativeWindow m_hostFormNativeWindow;
    /// <summary>
    /// True from the end of a successful SubscribeToHostForm until UnsubscribeFromHostForm runs. It
    /// gates the relayout done in the TabGroupOrientation setter.
    /// </summary>
    private bool m_bIsSubscribed;
    /// <summary>
    /// Static table shared by every manager that maps a container form to its manager. Lookups and
    /// registrations lock on the TabbedMdiManager type.
    /// </summary>
    private static Hashtable m_htManagersByForms = new Hashtable();
    /// <summary>
    /// MdiClient bounds at the last layout pass, used as the denominator when
    /// OnMdiClientSizeChanged rescales the groups. When it is Empty, a relayout runs first.
    /// </summary>
    private Rectangle m_rcLastMdiClientBounds = Rectangle.Empty;
    private bool m_allowClose = true;
    private TabbedMdiTabGroupCollection m_tabGroups;
    private Form m_mdiContainerForm;
    /// <summary>
    /// MdiClient child of the container form, found by FindAndConfigureMdiClient and set back to
    /// null at unsubscription.
    /// </summary>
    private MdiClient m_mdiClient;
    /// <summary>
    /// Group whose splitter is being dragged; that splitter divides it from the group before it. It
    /// is non-null only between a mouse-down on a splitter and the mouse-up, and deactivating the
    /// form also clears it.
    /// </summary>
    private TabbedMdiTabGroup m_spliterGroup;
    /// <summary>
    /// Distance from the splitter's leading edge to the pointer at mouse-down, subtracted from
    /// later pointer positions so the frame does not jump. Example: splitter at Y 200 pressed at Y
    /// 202 stores 2.
    /// </summary>
    private int m_splitterStartDrag;
    private TabbedMdiTabGroup m_selectedGroup;
    private Orientation m_tabGroupOrientation;
    /// <summary>
    /// Group that a new group is being inserted after, read and reset to null by
    /// GetNextGroupBounds.
    /// </summary>
    private TabbedMdiTabGroup m_insertIntoGroup;
    private RenderStyle m_style;
    /// <summary>
    /// Form returned by CtrlTabForm.Instanse. The manager attaches its list, selection and location
    /// handlers to it while subscribed.
    /// </summary>
    private CtrlTabForm m_ctrlTabForm;
    private TabbedMdiTabStripAppearance m_tabStripAppearance;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates the appearance, group collection, selection log and child-form listener. No
    /// container is bound yet; SubscribeToHostForm or EndInit does that later.
    /// </summary>
    public TabbedMdiManager()
    {
      Licenser.VerifyLicense( FeatureID.TabbedMDI );
      
      m_tabStripAppearance = new TabbedMdiTabStripAppearance( this );
      m_tabGroups = new TabbedMdiTabGroupCollection( this );
      m_selectedTabLog = new ArrayList();
      m_mdiChildSubclassManager = new MdiFormNativeWindowManager( this );
      m_ctrlTabForm = CtrlTabForm.Instanse;
    }

    /// <summary>
    /// Binds at once. The form is made an MDI container first, because SubscribeToHostForm rejects
    /// other forms and FindAndConfigureMdiClient needs its MdiClient. A null form throws
    /// ArgumentNullException.
    /// </summary>
    public TabbedMdiManager( Form mdiContainerForm )
      : this()
    {
      Licenser.VerifyLicense( FeatureID.TabbedMDI );

      if( mdiContainerForm == null )
        throw new ArgumentNullException( "mdiContainerForm" );

      m_mdiContainerForm = mdiContainerForm;

      if( !m_mdiContainerForm.IsMdiContainer )
        m_mdiContainerForm.IsMdiContainer = true;

      SubscribeToHostForm( m_mdiContainerForm );
    }

    #endregion

    #region Properties

    #region TabGroupOrientation Property

		[Category("Appearance")]
    [Description( "The orientation of the tab-groups." )]
		[DefaultValue( System.Windows.Forms.Orientation.Horizontal )]

    public System.Windows.Forms.Orientation TabGroupOrientation
		{
			get
			{
				return this.m_tabGroupOrientation;
			}
			set
			{
				// Relayout runs only with more than one group and an active subscription, since
				// RelayoutTabGroups uses the MdiClient, which is null before subscribing.
				// AlignmentChanged is raised in either case.
				if (this.m_tabGroupOrientation != value)
				{
					this.m_tabGroupOrientation = value;

          if( TabGroups.Count > 1 && m_bIsSubscribed )
					  this.RelayoutTabGroups();

          this.OnAlignmentChanged();
				}
			}
		}

    #endregion

    #region IsSubscribed Property

		[Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]

    public bool IsSubscribed
		{
			get
			{
				return m_bIsSubscribed;
			}
		}

    #endregion

    #region Style Property

		[Category("Appearance")]
    [Description( "The style with which the tabs in every tab-group are drawn." )]
    [DefaultValue( typeof( RenderStyle ), "VS2003" )]

		public RenderStyle Style
		{
			get 
			{ 
				return this.m_style;
			}
			set
			{
				if( this.m_style != value )
				{
					this.m_style = value;
					this.OnStyleChanged();
				}
			}
		}

    #endregion
    #region IsHorizontal Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    internal bool IsHorizontal
    {
      // True when groups are stacked top to bottom. The splitter code then works in Y coordinates
      // with an HSplit cursor; otherwise it works in X with VSplit.
      get
      {
        return TabGroupOrientation == System.Windows.Forms.Orientation.Horizontal;
      }
    } 
      #endregion

    #region InsertIntoGroup Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    internal TabbedMdiTabGroup InsertIntoGroup
    {
      get
      {
        return m_insertIntoGroup;
      }
      set
      {
        m_insertIntoGroup = value;
      }
    }

    #endregion

    #region SelectedTabGroup Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]

    public TabbedMdiTabGroup SelectedTabGroup
    {
      get
      {
        return m_selectedGroup;
      }
      // Invalidates the old and new group's tab strip layouts so both redraw their selection
      // state, then activates the child form of the new group's selected tab. GroupSelected is
      // raised on every change, including a change to null.
      set
      {
        if( m_selectedGroup != value )
        {
          if( m_selectedGroup != null )
          {
            m_selectedGroup.TabStrip.InvalidateLayout();
          }

          m_selectedGroup = value;

          if( m_selectedGroup != null )
          {
            m_selectedGroup.TabStrip.InvalidateLayout();

            // The cast relies on each tab in a tabbed-MDI strip being an MdiChildTab.
            if( m_selectedGroup.TabStrip.SelectedTab != null )
            {
              ( ( MdiChildTab )m_selectedGroup.TabStrip.SelectedTab ).MdiChild.Activate();
            }
          }

          this.OnGroupSelected( new GroupSelectedEventArgs( m_selectedGroup ) );
        }
      }
    }

    #endregion

    #region AllowModifications Property

		[Category("Behavior")]
    [Description( "Indicates if tab-groups can be created and/or removed with the mouse." )]
		[DefaultValue( true )]

		public bool AllowModifications
		{
			get
			{
				return this.m_allowCreate;
			}
			set
			{
				if (this.m_allowCreate != value)
				{
					this.m_allowCreate = value;
				}
			}
		}

    #endregion

    #region TabGroups Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]

    public TabbedMdiTabGroupCollection TabGroups
		{
			get
			{
				return this.m_tabGroups;
			}
		}

    #endregion

    #region MdiContainerForm Property

    [Browsable( false )]

    public Form MdiContainerForm
		{
			get
			{
				return m_mdiContainerForm;
			}
		}

    #endregion
		
    #region MdiClient Property

    internal MdiClient MdiClient
		{
			get
			{
				return m_mdiClient;
			}
		}
    #endregion
    #region AllowClose Property

		[Category("Behavior")]
		[DefaultValue( true )]
    [Description( "Indicates if the Close button in every tabbed-Mdi tab-group is displayed to allow tabs to be closed." )]

		public bool AllowClose
		{
			get
			{
				return m_allowClose;
			}
			// Pushes the new value into ShowCloseButton on every existing group's tab strip.
			set
			{
				if( m_allowClose != value )
				{
					m_allowClose = value;

          foreach( TabbedMdiTabGroup tabGroup in TabGroups )
          {
            tabGroup.TabStrip.ShowCloseButton = m_allowClose;
          }
				}
			}
		}
    #endregion
    #region ShowMenuOnCtrlTab

		[Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates if the Mdi-child selection menu is displayed when the CTRL-Tab keys are pressed.")]

		public bool ShowMenuOnCtrlTab
		{
			get
			{
				return m_showMenuOnCtrlTab;
			}
			set
			{
				if (m_showMenuOnCtrlTab != value)
				{
					m_showMenuOnCtrlTab = value;
          m_ctrlTabForm.ShowMdiList = value;
				}
			}
		}

    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Unsubscribing while disposing detaches the event handlers from the form, the MdiClient and
    /// the shared Ctrl+Tab form, and clears this form's entry in the static table.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        UnsubscribeFromHostForm();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Linear scan that returns the first group whose MdiForms contains the form, or null when no
    /// group holds it.
    /// </summary>
    public TabbedMdiTabGroup GetTabGroup( Form form )
    {
      TabbedMdiTabGroup tabGroup = null;
      foreach( TabbedMdiTabGroup itemGroup in TabGroups )
      {
        if( itemGroup.MdiForms.Contains( form ) )
        {
          tabGroup = itemGroup;
          break;
        }
      }
      return tabGroup;
    }

    /// <summary>
    /// Returns the first group whose tab strip holds this exact tab, or null.
    /// </summary>
    internal TabbedMdiTabGroup GetGroupAtTab( MdiChildTab tab )
    {
      TabbedMdiTabGroup tabGroup = null;
      foreach( TabbedMdiTabGroup itemGroup in TabGroups )
      {
        if( itemGroup.TabStrip.Tabs.IndexOf( tab ) != -1 )
        {
          tabGroup = itemGroup;
          break;
        }
      }
      return tabGroup;
    }

    /// <summary>
    /// Compares each tab's MdiChild with the form by reference across all groups, and returns null
    /// when nothing matches.
    /// </summary>
    internal MdiChildTab GetTabAtForm( Form form )
    {
      MdiChildTab tabFind = null;
      foreach( TabbedMdiTabGroup itemGroup in TabGroups )
      {
        foreach( MdiChildTab tabItem in itemGroup.TabStrip.Tabs )
        {
          if( tabItem.MdiChild == form )
          {
            tabFind = tabItem;
            break;
          }
        }
      }
      return tabFind;
    }

    /// <summary>
    /// Static lookup under the type lock. Null means no manager is registered for the form, or the
    /// entry was cleared by unsubscription.
    /// </summary>
    public static TabbedMdiManager GetTabbedMdiManager( Form form )
    {
      TabbedMdiManager manager = null;

      lock( typeof( TabbedMdiManager ) )
      {
        manager = m_htManagersByForms[form] as TabbedMdiManager;
      }

      return manager;
    }

    /// <summary>
    /// Replaces any earlier entry for the form with this manager.
    /// </summary>
    internal void RegisterManager( Form form )
    {
      lock( typeof( TabbedMdiManager ) )
      {
        m_htManagersByForms[form] = this;
      }
    }

    /// <summary>
    /// In design mode the uniqueness check and the real subscription are both skipped. During
    /// initialization the form is only stored, and EndInit calls back here later. Otherwise, when
    /// not yet subscribed, it sets up the MdiClient, groups the existing children, hooks events and
    /// lays everything out between a redraw suspend and resume.
    /// </summary>
    public void SubscribeToHostForm( Form mdiContainer )
    {
      if( mdiContainer == null )
        throw new ArgumentNullException( "mdiContainer" );

      if( !this.DesignMode )
      {
        TabbedMdiManager manager = GetTabbedMdiManager( mdiContainer );

        if( manager != this && manager != null )
          throw new System.ArgumentException( "Only one instance of TabbedMdiManager could be bound to one single mdi container form" );
      }

      if( m_bIsInitializing )
      {
        m_mdiContainerForm = mdiContainer;
        return;
      }

      if( ( !m_bIsSubscribed ) && ( !this.DesignMode ) )
      {
        if( !mdiContainer.IsMdiContainer )
          throw new System.ArgumentException( "form to subscribe to should be MdiContainer" );

        if( m_mdiContainerForm != mdiContainer )
          UnsubscribeFromHostForm();

        m_hostFormNativeWindow = new HostFormNativeWindow( mdiContainer );

        RegisterManager( mdiContainer );

        m_mdiContainerForm = mdiContainer;

        FindAndConfigureMdiClient();

        // Redraw is suspended while groups are built and configured, and re-enabled with a full
        // invalidate at the end of this method.
        this.SuspendRedraw( this.MdiClient );

        TabbedMdiTabGroup tabGroup = new TabbedMdiTabGroup();

        // Tab dragging is turned off while the first group is filled and laid out, then set back
        // to its previous value.
        bool bAllowDrag = tabGroup.TabStrip.AllowDrag;
        tabGroup.TabStrip.AllowDrag = false;

        // Only children not already in some group are added, so forms placed in groups before
        // subscribing keep their groups.
        foreach( Form itemForm in m_mdiContainerForm.MdiChildren )
        {
          if( this.GetTabGroup( itemForm ) == null )
            tabGroup.MdiForms.Add( itemForm );
        }

        m_tabGroups.Add( tabGroup );

        this.Layout();

        tabGroup.TabStrip.AllowDrag = bAllowDrag;

        // Selects the first tab when the initial group has any tabs.
        if( tabGroup.TabStrip.Tabs.Count > 0 )
        {
          tabGroup.TabStrip.SelectedTab = tabGroup.TabStrip.Tabs[0];
        }

        m_ctrlTabForm.ShowMdiList = this.ShowMenuOnCtrlTab;

        this.MdiContainerForm.MdiChildActivate += new EventHandler( this.OnMdiContainerFormMdiChildActivate );
        this.MdiContainerForm.Deactivate += new EventHandler( this.OnMdiContainerFormDeactivate );

        this.m_ctrlTabForm.NeedFillMdiList += new EventHandler( this.OnCtrlTabFormNeedFillMdiList );
        this.m_ctrlTabForm.MdiSelect += new System.EventHandler( this.OnCtrlTabFormMdiSelect );
        this.m_ctrlTabForm.NeedLocation += new System.EventHandler( this.OnCtrlTabFormNeedLocation );

        m_bIsSubscribed = true;

        // Gives each group this manager, reconfigures its forms as borderless children and relays
        // the groups out.
        this.ConfigureTabGroups();

        this.ResumeRedraw( this.MdiClient, true );
      }
    }

    /// <summary>
    /// WM_SETREDRAW with 0 stops the control from painting until ResumeRedraw. Reading Handle
    /// creates the window handle if none exists yet.
    /// </summary>
    internal void SuspendRedraw( Control control )
    {
      Messages.SendMessage( control.Handle, Messages.WM_SETREDRAW, 0, 0 );
    }

    /// <summary>
    /// Turns painting back on. Passing true invalidates the control and its children, because
    /// nothing was painted while redraw was off.
    /// </summary>
    internal void ResumeRedraw( Control control, bool redraw )
    {
      Messages.SendMessage( control.Handle, Messages.WM_SETREDRAW, 1, 0 );

      if( redraw == true )
      {
        control.Invalidate( true );
      }
    }


    /// <summary>
    /// Each form is attached to the container and given borderless, manual placement before one
    /// relayout and layout pass over all groups.
    /// </summary>
    private void ConfigureTabGroups()
    {
      for( int index = 0; index < TabGroups.Count; index++ )
      {
        TabbedMdiTabGroup tabGroup = TabGroups[index];
        tabGroup.SetManager( this );

        foreach( Form itemForm in tabGroup.MdiForms )
        {
          this.ConfigureForm( itemForm );
        }
      }

      this.RelayoutTabGroups();
      this.Layout();
    }

    /// <summary>
    /// Losing activation ends any splitter drag and cancels tab drags in every group, so no drag
    /// carries on after the mouse may be released elsewhere.
    /// </summary>
    private void OnMdiContainerFormDeactivate( object sender, System.EventArgs e )
    {
      m_spliterGroup = null;
      foreach( TabbedMdiTabGroup tabGroup in TabGroups )
      {
        tabGroup.TabStrip.CancelTabDrag();
      }
    }

    /// <summary>
    /// Acts only while subscribed to a form. It releases the MdiClient subclass, detaches every
    /// handler added at subscription, turns off the Ctrl+Tab list, restores sizable borders and the
    /// client edge, cascades the children and clears the registration.
    /// </summary>
    public void UnsubscribeFromHostForm()
    {
      if( m_bIsSubscribed && m_mdiContainerForm != null )
      {
        m_mdiClientNativeWindow.ReleaseHandle();
        m_mdiClientNativeWindow = null;

        #region MdiClient

        this.m_mdiClient.SizeChanged -= new EventHandler( this.OnMdiClientSizeChanged );
        this.m_mdiClient.MouseDown -= new MouseEventHandler( this.OnMdiClientMouseDown );
        this.m_mdiClient.MouseUp -= new MouseEventHandler( this.OnMdiClientMouseUp );
        this.m_mdiClient.MouseMove -= new MouseEventHandler( this.OnMdiClientMouseMove );
        this.m_mdiClient.MouseLeave -= new EventHandler( this.OnMdiClientMouseLeave );
        this.m_mdiClient.Paint -= new PaintEventHandler( this.OnMdiClientPaint );
        this.m_mdiClient.ControlAdded -= new ControlEventHandler( this.OnMdiClientControlAdded );
        this.m_mdiClient.ControlRemoved -= new ControlEventHandler( this.OnMdiClientControlRemoved );

        #endregion

        this.m_ctrlTabForm.ShowMdiList = false;
        this.m_ctrlTabForm.NeedFillMdiList -= new System.EventHandler( this.OnCtrlTabFormNeedFillMdiList );
        this.m_ctrlTabForm.MdiSelect -= new System.EventHandler( this.OnCtrlTabFormMdiSelect );
        this.m_ctrlTabForm.NeedLocation -= new System.EventHandler( this.OnCtrlTabFormNeedLocation );

        MdiContainerForm.MdiChildActivate -= new EventHandler( this.OnMdiContainerFormMdiChildActivate );
        MdiContainerForm.Deactivate -= new EventHandler( this.OnMdiContainerFormDeactivate );

        if( m_hostFormNativeWindow != null )
        {
          m_hostFormNativeWindow.StopListening();
          m_hostFormNativeWindow = null;
        }

        this.SuspendRedraw( this.m_mdiClient );

        this.DefaultTabGroupsConfig();

        RestoreMdiClientEdgeStyle();

        // Cascading gives the former borderless, tab-sized children ordinary MDI positions again.
        MdiContainerForm.LayoutMdi( MdiLayout.Cascade );

        this.ResumeRedraw( this.m_mdiClient, true );

        this.m_mdiClient = null;
        // The entry is set to null rather than removed, so GetTabbedMdiManager then returns null
        // for this form.
        m_htManagersByForms[m_mdiContainerForm] = null;
        m_bIsSubscribed = false;
      }
    }

    /// <summary>
    /// Returns every form to default MDI styling and detaches each group from this manager.
    /// </summary>
    private void DefaultTabGroupsConfig()
    {
      foreach( TabbedMdiTabGroup tabGroup in TabGroups )
      {
        foreach( Form itemForm in tabGroup.MdiForms )
        {
          this.DefaultFormConfig( itemForm );
        }

        tabGroup.SetManager( null );
      }
    }

    /// <summary>
    /// Undoes ConfigureForm: sizable border, default start position, and no more listening on the
    /// form.
    /// </summary>
    private void DefaultFormConfig( Form form )
    {
      form.FormBorderStyle = FormBorderStyle.Sizable;
      form.StartPosition = FormStartPosition.WindowsDefaultLocation;
      this.m_mdiChildSubclassManager.StopListening( form );
    }

    [Category("Property Changed")]
		[Description("Raised when the value of the Style property is changed.")]

		public event EventHandler StyleChanged;

    /// <summary>
    /// Raised through OnAlignmentChanged whenever TabGroupOrientation changes.
    /// </summary>
    [Category("Property Changed")]
		[Description("Raised when the value of the Alignment property is changed.")]

		public event EventHandler AlignmentChanged;

    [Description("Raised when a new tab-group is added.")]

    public event GroupAddedEventHandler GroupAdded;

    [Description("Raised when a new tab-group is being added.")]

    public event AddingGroupEventHandler AddingGroup;

    [Description("Raised when a tab-group is removed.")]

    public event GroupRemovedEventHandler GroupRemoved;

    [Description("Raised when a tab-groups is being removed.")]

    public event RemovingGroupEventHandler RemovingGroup;

    [Description("Raised when a tab-group is selected.")]
		
    public event GroupSelectedEventHandler GroupSelected;

    [Description("Raised when the tab menu is showing.")]

    public event ShowingMenuEventHandler ShowingTabMenu;

    [Description("Raised when the drag menu is showing.")]

    public event ShowingMenuEventHandler ShowingDragMenu;

    /// <summary>
    /// Raised from the MdiChildActivate handler with the group and the newly active form.
    /// </summary>
    [Description("Raised when a Mdi-child form is selected.")]

    public event FormSelectedEventHandler FormSelected;

    #endregion

    #region TabStripAppearance Property

    /// <summary>
    /// Content serialization makes the designer write the appearance's own properties; the property
    /// itself has no setter.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Category("Appearance")]
    [Description("The appearance of the tab strips when ToolWindows are grouped.")]
    [TypeConverter( "Xceed.DockingWindows.Design.BlankExpandableObjectConverter,Xceed.DockingWindows.Design,Version=2.1.8516.10220,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]

    public TabbedMdiTabStripAppearance TabStripAppearance
    {
      get
      {
        return m_tabStripAppearance;
      }
    }

    /// <summary>
    /// Reapplies the appearance to every group. OnStyleChanged calls it too, so a style change
    /// reaches all tab strips.
    /// </summary>
    internal void OnTabStripAppearancePropertyChanged()
    {
      foreach( TabbedMdiTabGroup itemGroup in TabGroups )
      {
        itemGroup.ApplyTabStripAppearance();
      }
    }
    #endregion

    /// <summary>
    /// Centres the Ctrl+Tab form over the container. Example: container Left 100, Width 800 and
    /// form Width 300 give X = 100 + 250 = 350; Y is worked out the same way.
    /// </summary>
    private void OnCtrlTabFormNeedLocation( object sender, EventArgs e )
    {
      this.m_ctrlTabForm.Location = new Point( MdiContainerForm.Left + ( MdiContainerForm.Width - this.m_ctrlTabForm.Width ) / 2,
                                               MdiContainerForm.Top + ( MdiContainerForm.Height - this.m_ctrlTabForm.Height ) / 2 );
    }

    /// <summary>
    /// Each list item's Tag holds its tab. Selecting the tab happens first, then the tab's group
    /// becomes SelectedTabGroup when it is found.
    /// </summary>
    private void OnCtrlTabFormMdiSelect( Object sender, System.EventArgs e )
    {
      MdiChildTab tabAtMdiList = (MdiChildTab) this.m_ctrlTabForm.MdiList.SelectedItem.Tag;
      tabAtMdiList.Selected = true;

      TabbedMdiTabGroup groupAtSelectedTab = GetGroupAtTab( tabAtMdiList );

      if( groupAtSelectedTab != null )
      {
        this.SelectedTabGroup = groupAtSelectedTab;
      }
    }

    #region SelectedTabLog Private Members
    
    /// <summary>
    /// Tabs in activation order, most recent last, with no duplicates.
    /// </summary>
    private ArrayList m_selectedTabLog;

    /// <summary>
    /// Moves the tab to the end of the log. Example: log [A, B, C] and A activated gives [B, C, A].
    /// </summary>
    internal void AddTabInLog( MdiChildTab tab )
    {
      RemoveTabFromLog( tab );
      m_selectedTabLog.Add( tab );
    }

    internal void RemoveTabFromLog( MdiChildTab tab )
    {
      if( m_selectedTabLog.Contains( tab ) )
        m_selectedTabLog.Remove( tab );
    }

    /// <summary>
    /// Fills the list with logged tabs newest first, then tabs never logged in group and strip
    /// order. Example: log [B, C, A] and a lone unlogged tab D give A, C, B, D.
    /// </summary>
    private void OnCtrlTabFormNeedFillMdiList( object sender, System.EventArgs e )
    {
      for( int i = m_selectedTabLog.Count - 1; i >= 0; i-- )
      {
        MdiChildTab tab = (MdiChildTab) m_selectedTabLog[i];
        
        CtrlTabListItem item = new CtrlTabListItem( 
                                             tab.Text, tab.Image );

        item.Tag = tab;
        this.m_ctrlTabForm.MdiList.Items.Add( item );
      }


      foreach( TabbedMdiTabGroup itemGroup in TabGroups )
      {
        foreach( MdiChildTab tabMdi in itemGroup.TabStrip.Tabs )
        {
          if( !m_selectedTabLog.Contains(tabMdi) )
          {
            CtrlTabListItem item = new CtrlTabListItem( tabMdi.Text, tabMdi.Image );
            item.Tag = tabMdi;
            this.m_ctrlTabForm.MdiList.Items.Add( item ); 
          }
        }
      }
    }

    #endregion

    #region MdiClientNativeWindow Private Members

    /// <summary>
    /// Subclass of the MdiClient window, created in FindAndConfigureMdiClient and released first in
    /// UnsubscribeFromHostForm.
    /// </summary>
    private MdiClientNativeWindow m_mdiClientNativeWindow;

    #endregion

    #region MdiFormNativeWindowManager Private Members

    /// <summary>
    /// Set while ConfigureForm assigns MdiParent, so OnMdiClientControlAdded does not add that form
    /// to the selected group again.
    /// </summary>
    private bool m_bSkipAddingControlToGroups;
    /// <summary>
    /// Listens on each child form: started in ConfigureForm and stopped in DefaultFormConfig.
    /// </summary>
    private MdiFormNativeWindowManager m_mdiChildSubclassManager;

    public virtual void Layout()
		{
      foreach(TabbedMdiTabGroup tabGroup in this.m_tabGroups)
      {
        tabGroup.Layout();
      }
		}

    /// <summary>
    /// Does nothing when the rectangle is unchanged. Otherwise it redraws the previous frame to
    /// clear it and then draws the new one. Passing Rectangle.Empty only clears.
    /// </summary>
    private void DrawFrame( Rectangle rect )
    {
      if( m_rcLastSpliterFrame != rect )
      {
        if( !m_rcLastSpliterFrame.IsEmpty )
        {
          DrawTool.DrawWindowMoveFrame( m_rcLastSpliterFrame );
        }

        if( !rect.IsEmpty )
        {
          DrawTool.DrawWindowMoveFrame( rect );
        }

        m_rcLastSpliterFrame = rect;
      }
    }

    /// <summary>
    /// Splits the group before the insertion point and returns the half that the new group takes.
    /// Example: one horizontal group at (0,0,400,300) with index 1 gives index 0 and last-group
    /// true. The old group becomes (0,0,400,150) and the method returns (0,150,400,150).
    /// </summary>
    internal Rectangle GetNextGroupBounds( int index )
    {
      bool isLastTabGroup = false;
      // Vertical orientation always steps back one index, and so does inserting right after
      // InsertIntoGroup. Either way the index then names the group that gets split.
      if( this.TabGroupOrientation == Orientation.Vertical ||
          this.InsertIntoGroup != null && 
          this.TabGroups.IndexOf( this.InsertIntoGroup ) == index - 1 )
      {
        --index;
      }

      this.InsertIntoGroup = null;

      // An index past the end means appending, so the last group is the one split.
      if( index == this.TabGroups.Count )
      {
        --index;
        isLastTabGroup = true;
      }

      Rectangle newRect = MdiClient.ClientRectangle;

      if( this.TabGroups.Count > 0 )
      {
        TabbedMdiTabGroup groupBefore = this.TabGroups[index];

        if( IsHorizontal )
        {
          Rectangle boundsBefore = new Rectangle( groupBefore.Bounds.Location,
                                                   new Size( groupBefore.Bounds.Width, groupBefore.Bounds.Height / 2 ) );

          int newHeight = 0;
          if( index + 1 < this.TabGroups.Count )
          {
            Rectangle boundsAfter = this.TabGroups[index + 1].Bounds;
            newHeight = boundsAfter.Y - boundsBefore.Bottom;
          }
          else
          {
            Rectangle clientBounds = this.MdiClient.Bounds;
            newHeight = clientBounds.Height - boundsBefore.Bottom;
          }

          newRect = new Rectangle( groupBefore.Bounds.X,
                                   boundsBefore.Bottom,
                                   boundsBefore.Width,
                                   newHeight );

          // When the split group keeps its tabs at the bottom and is not last, the two halves
          // swap, so the new group takes the top half.
          if( !isLastTabGroup && groupBefore.TabStripAlignment == MdiTabStripAlignment.Bottom )
          {
            Rectangle tempRect = boundsBefore;
            boundsBefore = newRect;
            newRect = tempRect;
          }

          groupBefore.BoundsInternal = boundsBefore;
        }
        else
        {
          // Vertically the group keeps its left half. The new group runs from its right edge to
          // the next group, or to the client width when it is last.
          groupBefore.BoundsInternal = new Rectangle( groupBefore.Bounds.Location,
                                                     new Size( groupBefore.Bounds.Width / 2,
                                                     groupBefore.Bounds.Height ) );

          int newWidth = 0;
          if( index + 1 < this.TabGroups.Count )
          {
            Rectangle boundsAfter = this.TabGroups[index + 1].Bounds;
            newWidth = boundsAfter.X - groupBefore.Bounds.Right;
          }
          else
          {
            Rectangle clientBounds = this.MdiClient.Bounds;
            newWidth = clientBounds.Width - groupBefore.Bounds.Right;
          }

          newRect = new Rectangle( groupBefore.Bounds.Right, groupBefore.Bounds.Y, newWidth, groupBefore.Bounds.Height );
        }
      }

      return newRect;
    }

    /// <summary>
    /// Takes the container's first MdiClient child and throws DockingWindowsException if none
    /// exists. It then removes the edge, subclasses the client, hooks its events and records its
    /// bounds.
    /// </summary>
    private void FindAndConfigureMdiClient()
    {
      m_mdiClient = null;

      foreach( Control control in m_mdiContainerForm.Controls )
      {
        m_mdiClient = control as MdiClient;

        if( m_mdiClient != null )
          break;
      }

      if( m_mdiClient == null )
        throw new DockingWindowsException( "The MdiContainerForm should have a child control of type MdiClient since its IsMdiContainer property is true." );

      RemoveMdiClientEdgeStyle();

      m_mdiClientNativeWindow = new MdiClientNativeWindow( m_mdiClient );

      #region MdiClient

      this.m_mdiClient.SizeChanged += new EventHandler( this.OnMdiClientSizeChanged );
      this.m_mdiClient.MouseDown += new MouseEventHandler( this.OnMdiClientMouseDown );
      this.m_mdiClient.MouseUp += new MouseEventHandler( this.OnMdiClientMouseUp );
      this.m_mdiClient.MouseMove += new MouseEventHandler( this.OnMdiClientMouseMove );
      this.m_mdiClient.MouseLeave += new EventHandler( this.OnMdiClientMouseLeave );
      this.m_mdiClient.Paint += new PaintEventHandler( this.OnMdiClientPaint );
      this.m_mdiClient.ControlAdded += new ControlEventHandler( this.OnMdiClientControlAdded );
      this.m_mdiClient.ControlRemoved += new ControlEventHandler( this.OnMdiClientControlRemoved );

      #endregion

      m_rcLastMdiClientBounds = m_mdiClient.Bounds;
    }

    /// <summary>
    /// A form leaving the MdiClient is dropped from the group that held it.
    /// </summary>
    private void OnMdiClientControlRemoved( object sender, ControlEventArgs e )
    {
      Form formRemoved = e.Control as Form;
      if( formRemoved != null )
      {
        TabbedMdiTabGroup tabGroup = this.GetTabGroup( formRemoved );
        if( tabGroup != null )
        {
          tabGroup.MdiForms.Remove( formRemoved );
        }
      }
    }

    /// <summary>
    /// Clamps a proposed splitter position between two limits that keep both adjacent groups' tab
    /// strips, splitters and 10 pixels of child area. Example: previous group at Y 0 with a
    /// 20-pixel strip and 5-pixel splitter gives min 35. A dragged group ending at 400 with the
    /// same sizes gives max 365, so 20 becomes 35.
    /// </summary>
    private int GetCorrectSplitPoint( int value )
    {
      int retVal = value;

      // Needs m_spliterGroup to be at index 1 or above, which is true because OnMdiClientMouseDown
      // only picks groups from index 1.
      TabbedMdiTabGroup groupBeforeSpliter = this.TabGroups[this.TabGroups.IndexOf( m_spliterGroup ) - 1];
      int min, max;

      if( this.IsHorizontal )
      {
        min = groupBeforeSpliter.BoundsInternal.Y + groupBeforeSpliter.TabStrip.Height + groupBeforeSpliter.SplitterBounds.Height + c_iSplitMinMdiChildSize;
        max = m_spliterGroup.BoundsInternal.Bottom - ( m_spliterGroup.TabStrip.Height + m_spliterGroup.SplitterBounds.Height + c_iSplitMinMdiChildSize );
      }
      else
      {
        min = groupBeforeSpliter.BoundsInternal.X + groupBeforeSpliter.SplitterBounds.Width + c_iSplitMinMdiChildSize;
        max = m_spliterGroup.BoundsInternal.Right - ( m_spliterGroup.SplitterBounds.Width + c_iSplitMinMdiChildSize );
      }

      if( retVal > max )
      {
        retVal = max;
      }
      else if( retVal < min )
      {
        retVal = min;
      }

      return retVal;
    }

    /// <summary>
    /// SetWindowLong returns 0 both on failure and when the previous style was 0, so
    /// GetLastWin32Error decides whether to throw. SWP_FRAMECHANGED makes the window recompute its
    /// frame without moving, resizing or reordering.
    /// </summary>
    private void RemoveMdiClientEdgeStyle()
    {
      uint style = User32.GetWindowLong(m_mdiClient.Handle, User32.GWL_EXSTYLE);
      if( ( style & Messages.WS_EX_CLIENTEDGE ) != 0 )
      {
        style &= ~Messages.WS_EX_CLIENTEDGE;
        int previousStyle = User32.SetWindowLong(m_mdiClient.Handle, User32.GWL_EXSTYLE, style);
        if( previousStyle == 0 )
        {
          int errorCode = Marshal.GetLastWin32Error();
          if( errorCode != 0 )
            throw new DockingWindowsException( "A system error prevented the modification of the MdiClient's style.", new System.ComponentModel.Win32Exception( errorCode ) );
        }
      }

      User32.SetWindowPos( m_mdiClient.Handle, IntPtr.Zero, 0, 0, 0, 0, Messages.SWP_FRAMECHANGED | Messages.SWP_NOMOVE | Messages.SWP_NOSIZE | Messages.SWP_NOZORDER );
    }

    /// <summary>
    /// Adds the client edge back unconditionally and forces a frame recalculation, with the same
    /// error check as on removal.
    /// </summary>
    private void RestoreMdiClientEdgeStyle()
    {
      uint style = User32.GetWindowLong(m_mdiClient.Handle, User32.GWL_EXSTYLE);
      style |= Messages.WS_EX_CLIENTEDGE;
      int previousStyle = User32.SetWindowLong(m_mdiClient.Handle, User32.GWL_EXSTYLE, style);
      if( previousStyle == 0 )
      {
        int errorCode = Marshal.GetLastWin32Error();
        if( errorCode != 0 )
          throw new DockingWindowsException( "A system error prevented the modification of the MdiClient's style.", new System.ComponentModel.Win32Exception( errorCode ) );
      }

      User32.SetWindowPos( m_mdiClient.Handle, IntPtr.Zero, 0, 0, 0, 0, 
                            Messages.SWP_FRAMECHANGED | 
                            Messages.SWP_NOMOVE | 
                            Messages.SWP_NOSIZE | 
                            Messages.SWP_NOZORDER );
    }

    /// <summary>
    /// Reparents the form when it belongs elsewhere, with group insertion suppressed during the
    /// change. It then makes the form borderless, manually placed and in normal state, since groups
    /// set its bounds, and starts listening on it.
    /// </summary>
    internal void ConfigureForm( Form form )
    {
      if( form.MdiParent != MdiContainerForm )
      {
        m_bSkipAddingControlToGroups = true;
        form.MdiParent = MdiContainerForm;
        m_bSkipAddingControlToGroups = false;
      }
      form.FormBorderStyle = FormBorderStyle.None;
      form.StartPosition = FormStartPosition.Manual;
      form.WindowState = FormWindowState.Normal;

      this.m_mdiChildSubclassManager.StartListening( form );
    }

    /// <summary>
    /// Paints each splitter that meets the clip rectangle: the default control colour, plus
    /// slate-grey lines along its two long edges (top and bottom when horizontal, left and right
    /// otherwise).
    /// </summary>
    private void OnMdiClientPaint( object sender, System.Windows.Forms.PaintEventArgs e )
    {
      foreach( TabbedMdiTabGroup spliterGroup in TabGroups )
      {
        Rectangle splitterRect = spliterGroup.SplitterBounds;

        if( e.ClipRectangle.IntersectsWith( splitterRect ) )
        {
          Graphics g = e.Graphics;
          g.FillRectangle( new SolidBrush( Control.DefaultBackColor ), splitterRect );

          if( IsHorizontal )
          {
            g.DrawLine( Pens.SlateGray, splitterRect.X, splitterRect.Y, splitterRect.Right, splitterRect.Y );
            g.DrawLine( Pens.SlateGray, splitterRect.X, splitterRect.Bottom - 1, splitterRect.Right, splitterRect.Bottom - 1 );
          }
          else
          {
            g.DrawLine( Pens.SlateGray, splitterRect.X, splitterRect.Y, splitterRect.X, splitterRect.Bottom );
            g.DrawLine( Pens.SlateGray, splitterRect.Right - 1, splitterRect.Y, splitterRect.Right - 1, splitterRect.Bottom );
          }
        }
      }
    }

    /// <summary>
    /// The cursor resets only when no drag is active, so a drag keeps its split cursor.
    /// </summary>
    private void OnMdiClientMouseLeave( object sender, System.EventArgs e )
    {
      if( m_spliterGroup == null )
        MdiClient.Cursor = Cursors.Default;
    }

    /// <summary>
    /// With no drag, it hit-tests the splitters of groups 1 onward to choose the cursor. During a
    /// drag, it builds the preview at the pointer minus the grab offset, clamps it, converts it to
    /// screen coordinates and draws it.
    /// </summary>
    private void OnMdiClientMouseMove( object sender, MouseEventArgs e )
    {
      if( TabGroups.Count > 1 )
      {
        if( m_spliterGroup == null )
        {
          bool isMouseInSplitter = false;

          for( int index = 1; index < TabGroups.Count; index++ )
          {
            TabbedMdiTabGroup group = TabGroups[index];

            if( group.SplitterBounds.Contains( e.Location ) )
            {
              isMouseInSplitter = true;
              break;
            }
          }


          if( isMouseInSplitter == true )
          {
            if( IsHorizontal )
            {
              MdiClient.Cursor = Cursors.HSplit;
            }
            else
            {
              MdiClient.Cursor = Cursors.VSplit;
            }
          }
          else
          {
            MdiClient.Cursor = Cursors.Default;
          }
        }
        else
        {
          Rectangle spliterFrame;

          if( IsHorizontal )
          {
            spliterFrame = new Rectangle( m_spliterGroup.BoundsInternal.X, e.Y - m_splitterStartDrag, m_spliterGroup.BoundsInternal.Width, c_iSpliterFrameSize );
            spliterFrame.Y = this.GetCorrectSplitPoint( spliterFrame.Y );
            spliterFrame = MdiClient.RectangleToScreen( spliterFrame );
          }
          else
          {
            spliterFrame = new Rectangle( e.X - m_splitterStartDrag, m_spliterGroup.BoundsInternal.Y, c_iSpliterFrameSize, m_spliterGroup.BoundsInternal.Height );
            spliterFrame.X = this.GetCorrectSplitPoint( spliterFrame.X );
            spliterFrame = MdiClient.RectangleToScreen( spliterFrame );
          }

          DrawFrame( spliterFrame );
        }
      }
    }

    /// <summary>
    /// Clears the preview, then moves the shared edge to the clamped position. Example: previous
    /// group at Y 0, dragged group from 200 to 400, pointer at 252 with offset 2. The previous
    /// group's height becomes 250, and the dragged group becomes Y 250, height 150.
    /// </summary>
    private void OnMdiClientMouseUp( object sender, MouseEventArgs e )
    {
      DrawFrame( Rectangle.Empty );

      if( m_spliterGroup != null )
      {
        TabbedMdiTabGroup groupBeforeSpliter = TabGroups[TabGroups.IndexOf( m_spliterGroup ) - 1];
        
        if( IsHorizontal )
        {
          int newTop = GetCorrectSplitPoint( e.Y - m_splitterStartDrag );
          groupBeforeSpliter.BoundsInternal = new Rectangle( groupBeforeSpliter.BoundsInternal.X,
            groupBeforeSpliter.BoundsInternal.Y,
            groupBeforeSpliter.BoundsInternal.Width,
                                              newTop - groupBeforeSpliter.BoundsInternal.Y );

          m_spliterGroup.BoundsInternal = new Rectangle( m_spliterGroup.BoundsInternal.X,
                                                      newTop,
            m_spliterGroup.BoundsInternal.Width,
                                                    m_spliterGroup.BoundsInternal.Bottom - newTop );
        }
        else
        {
          int newLeft = GetCorrectSplitPoint( e.X - m_splitterStartDrag );
          groupBeforeSpliter.BoundsInternal = new Rectangle( groupBeforeSpliter.BoundsInternal.X,
                                                         groupBeforeSpliter.BoundsInternal.Y,
                                                         newLeft - groupBeforeSpliter.BoundsInternal.X,
                                                         groupBeforeSpliter.BoundsInternal.Height );


          m_spliterGroup.BoundsInternal = new Rectangle( newLeft,
                                                        m_spliterGroup.BoundsInternal.Y,
                                                        m_spliterGroup.BoundsInternal.Right - newLeft,
                                                        m_spliterGroup.BoundsInternal.Height );
        }

        MdiClient.Invalidate( m_spliterGroup.SplitterBounds );

        m_spliterGroup = null;
      }
    }

    /// <summary>
    /// Starts a splitter drag when the press lands on a splitter of group 1 or later, recording the
    /// grab offset along the split axis.
    /// </summary>
    private void OnMdiClientMouseDown( object sender, MouseEventArgs e )
    {
      if( TabGroups.Count > 1 )
      {
        for( int index = 1; index < TabGroups.Count; index++ )
        {
          TabbedMdiTabGroup group = TabGroups[index];

          if( group.SplitterBounds.Contains( e.Location ) )
          {
            m_spliterGroup = group;
            if( IsHorizontal )
              m_splitterStartDrag = e.Location.Y - group.SplitterBounds.Y;
            else
              m_splitterStartDrag = e.Location.X - group.SplitterBounds.X;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Records the current client bounds, then clears the collection and adds the same groups back
    /// in order, so each group passes through the collection's Add again. Redraw is off meanwhile.
    /// </summary>
    private void RelayoutTabGroups()
    {
      this.SuspendRedraw( this.MdiClient );

      this.m_rcLastMdiClientBounds = this.MdiClient.Bounds;

      ArrayList groupList = new ArrayList( this.TabGroups );
      this.TabGroups.Clear();

      foreach( TabbedMdiTabGroup group in groupList )
      {
        this.TabGroups.Add( group );
      }

      this.ResumeRedraw( this.MdiClient, true );
    }

    /// <summary>
    /// Sizes of zero or less are ignored. Each group's fractional ResizeBounds is scaled by new
    /// size over old size; for example, height 150 with the client going from 400 to 600 gives 225.
    /// Rounded bounds are then placed end to end, and the last group stretches to the client edge,
    /// so no gap is left by rounding.
    /// </summary>
    private void OnMdiClientSizeChanged( object sender, System.EventArgs e )
    {
      if( MdiClient.Size.Height <= 0 || MdiClient.Size.Width <= 0 )
        return;

      // With no recorded bounds, relayout first stores the current ones, so the ratios below have
      // a recorded denominator.
      if( m_rcLastMdiClientBounds.IsEmpty )
        this.RelayoutTabGroups();

      float newClientValue = 0;
      int lastControlValue = 0;
      for( int i = 0; i < TabGroups.Count; i++ )
      {
        TabbedMdiTabGroup group = TabGroups[i];
        RectangleF retVal = RectangleF.Empty;

        RectangleF ResizeBounds = group.ResizeBounds;

        if( IsHorizontal )
        {
          retVal = new RectangleF(
            ResizeBounds.X,
            newClientValue,
            MdiClient.Width,
            ResizeBounds.Height * MdiClient.Bounds.Height / m_rcLastMdiClientBounds.Height );

          newClientValue += retVal.Height;
        }
        else
        {
          retVal = new RectangleF(
            newClientValue,
            ResizeBounds.Y,
            ResizeBounds.Width * MdiClient.Bounds.Width / m_rcLastMdiClientBounds.Width,
            MdiClient.Height );

          newClientValue += retVal.Width;
        }

        group.ResizeBounds = retVal;
        group.IgnoreResizeBounds = true;

        Rectangle bounds = Rectangle.Round( retVal );
        if( IsHorizontal )
        {
          bounds.Y = lastControlValue;
          lastControlValue = bounds.Bottom;

          if( i == TabGroups.Count - 1 )
          {
            if( bounds.Bottom != MdiClient.Bounds.Bottom )
            {
              bounds.Height = MdiClient.Bounds.Height - bounds.Y;
            }
          }
        }
        else
        {
          bounds.X = lastControlValue;
          lastControlValue = bounds.Right;

          if( i == TabGroups.Count - 1 )
          {
            if( bounds.Right != MdiClient.Bounds.Right )
            {
              bounds.Width = MdiClient.Bounds.Width - bounds.X;
            }
          }
        }

        group.BoundsInternal = bounds;
        group.IgnoreResizeBounds = false;
        MdiClient.Invalidate( group.SplitterBounds );
      }

      m_rcLastMdiClientBounds = MdiClient.Bounds;
    }

    /// <summary>
    /// Selects the group of the newly active child and marks that child's tab selected, raising
    /// FormSelected and logging the tab. The tabs are copied into an array first, so the loop runs
    /// over a fixed set. When no group holds the active child, nothing happens.
    /// </summary>
    private void OnMdiContainerFormMdiChildActivate( object sender, System.EventArgs e )
    {
      TabbedMdiTabGroup group = this.GetTabGroup( MdiContainerForm.ActiveMdiChild );
      if( group != null )
      {
        this.SelectedTabGroup = group;

        Xceed.DockingWindows.TabStrip.Tab[] tabs = new Xceed.DockingWindows.TabStrip.Tab[group.TabStrip.Tabs.Count];
        group.TabStrip.Tabs.CopyTo( tabs, 0 );
        foreach( MdiChildTab tab in tabs )
        {
          if( tab.MdiChild == MdiContainerForm.ActiveMdiChild )
          {
            tab.Selected = true;
            this.OnFormSelected( new FormSelectedEventArgs( group, tab.MdiChild ) );
            AddTabInLog( tab );
          }
        }
      }
    }

    /// <summary>
    /// A new child form not yet in a group goes to a new group when none exist, otherwise to the
    /// selected group, or to the first group when none is selected. Forms added by ConfigureForm
    /// are skipped through the flag.
    /// </summary>
    private void OnMdiClientControlAdded( object sender, ControlEventArgs e )
    {
      Form childForm = e.Control as Form;
      if( childForm != null && !m_bSkipAddingControlToGroups )
      {
        if( GetTabGroup( childForm ) == null )
        {
          if( TabGroups.Count == 0 )
          {
            TabbedMdiTabGroup tabGroup = new TabbedMdiTabGroup();
            tabGroup.MdiForms.Add( childForm );
            TabGroups.Add( tabGroup );

            if( TabGroups.Count > 0 )
              SelectedTabGroup = TabGroups[0];
          }
          else
          {
            if( SelectedTabGroup == null )
              SelectedTabGroup = TabGroups[0];

            SelectedTabGroup.MdiForms.Add( childForm );
          }
        }
      }
    }
    #endregion
    /// <summary>
    /// Reapplies the tab strip appearance to every group before raising StyleChanged.
    /// </summary>
    protected virtual void OnStyleChanged()
    {
      this.OnTabStripAppearancePropertyChanged();

      if( StyleChanged != null )
      {
        StyleChanged( this, System.EventArgs.Empty );
      }
    }
    protected virtual void OnAlignmentChanged()
    {
      if( AlignmentChanged != null )
      {
        AlignmentChanged( this, System.EventArgs.Empty );
      }
    }

    /// <summary>
    /// Each raiser below invokes its event only when handlers are attached.
    /// </summary>
    protected internal virtual void OnGroupAdded( GroupAddedEventArgs e )
		{
			if( GroupAdded != null )
			{
				GroupAdded ( this, e );
			}
		}

		protected internal virtual void OnAddingGroup( AddingGroupEventArgs e )
		{
			if( AddingGroup != null )
			{
				AddingGroup( this, e );
			}
		}

    protected internal virtual void OnGroupRemoved( GroupRemovedEventArgs e )
    {
      if( GroupRemoved != null )
      {
        GroupRemoved( this, e );
      }
    }

		protected internal virtual void OnRemovingGroup( RemovingGroupEventArgs e )
		{
			if( RemovingGroup != null )
			{
				RemovingGroup( this, e );
			}
		}

		protected internal virtual void OnGroupSelected( GroupSelectedEventArgs e )
		{
			if (GroupSelected != null)
			{
				GroupSelected(this, e);
			}
		}

    protected internal virtual void OnShowingTabMenu( ShowingMenuEventArgs e )
    {
      if( ShowingTabMenu != null )
      {
        ShowingTabMenu( this, e );
      }
    }

    protected internal virtual void OnShowingDragMenu( ShowingMenuEventArgs e )
    {
      if( ShowingDragMenu != null )
      {
        ShowingDragMenu( this, e );
      }
    }

    protected internal virtual void OnFormSelected( FormSelectedEventArgs e )
    {
      if( FormSelected != null )
      {
        FormSelected( this, e );
      }
    }

    #region ISupportInitialize Members

    /// <summary>
    /// While this flag is set, SubscribeToHostForm only stores the form, so designer-set properties
    /// can all be applied first.
    /// </summary>
    void ISupportInitialize.BeginInit()
    {
      m_bIsInitializing = true;
    }

    /// <summary>
    /// The flag is cleared before subscribing so the call does the full setup. A container form
    /// that was never set makes SubscribeToHostForm throw ArgumentNullException.
    /// </summary>
    void ISupportInitialize.EndInit()
    {
      m_bIsInitializing = false;

      SubscribeToHostForm( this.MdiContainerForm );
    }

    #endregion
    #region Fields

    /// <summary>
    /// Set by BeginInit and cleared by EndInit, and read by SubscribeToHostForm.
    /// </summary>
    private bool m_bIsInitializing;

    #endregion
  }
}
