/*
 * Adds an optional drop-down to the base text box. A side button toggles a container window that
 * hosts a DropDownControl. Most settings live in the base class's sparse property store under
 * static keys; an absent entry means the virtual Default member applies, so most setters handed
 * the default remove the entry instead of storing it. Each change raises a matching event through
 * the base event list. The container is created lazily, and DroppedDown shows or hides it after
 * checks and a cancellable DropDownOpening event. BeginInit/EndInit bracket designer batch
 * loading, and the visibility, enable and disposal overrides close an open drop-down.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Xceed.Editors
{
/// <summary>
/// Text box with a drop-down button and a drop-down container. Subclasses customise it mainly by
/// overriding the Default members and CreateDefaultDropDownControl, which every getter and reset
/// falls back on.
/// </summary>
[ToolboxItem( true )]
[Designer( "Xceed.Editors.Design.WinTextBoxDesigner,Xceed.Editors.Design" ), DesignerCategory( "Control" )]
[ToolboxBitmapAttribute( typeof( WinTextBox ) )]
public class WinTextBox : WinTextBoxBase, ISupportDropDown, ISupportInitialize, ICloneable
{
  #region Fields

  /// <summary>
  /// Keys are compared by reference, so each fresh object gives a key that can never collide with
  /// another entry in the property store or the Events list.
  /// </summary>
  static readonly object DropDownButtonPropertyKey = new object();
  static readonly object DropDownButtonChangedEventKey = new object();
  /// <summary>
  /// Under this key the store holds a boxed bool only while AllowDropDown differs from
  /// DefaultAllowDropDown.
  /// </summary>
  static readonly object AllowDropDownPropertyKey = new object();
  static readonly object AllowDropDownChangedEventKey = new object();

  /// <summary>
  /// Stays null until a drop-down control first exists, either from the DropDownControl getter
  /// finding a default control or from SetDropDownControlCore. Several members treat null as "never
  /// dropped and nothing to size, relocate or dispose".
  /// </summary>
  DropDownContainer m_dropDownContainer;
  /// <summary>
  /// Nesting depth of BeginInit calls not yet matched by EndInit; InBatchInitialization is true
  /// whenever it is above zero.
  /// </summary>
  int m_batchInitialisationCount;
  #endregion Fields

  #region Constructors

  /// <summary>
  /// Passes the caller's type to the base constructor and then applies the border style. The
  /// attributes hide this overload from editors and demand a strong-name identity from direct
  /// callers and from subclasses.
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
  [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
  public WinTextBox( Type callerType, EnhancedBorderStyle borderStyle )
    : base( callerType )
  {
    this.BorderStyle = borderStyle;
  }

  public WinTextBox()
  {
  }

  public WinTextBox( EnhancedBorderStyle borderStyle )
    : this()
  {
    this.BorderStyle = borderStyle;
  }

  /// <summary>
  /// Copy constructor used by Clone; the base constructor copies the template first, and this body
  /// then rebinds the drop-down button and duplicates the container.
  /// </summary>
  protected WinTextBox( WinTextBox template )
    : base( template )
  {
    // The template's button is located by its position in the template's Controls. The control at
    // that same position in this instance's Controls is then taken as the counterpart, so both
    // collections must list children in the same order.
    int buttonIndex = template.Controls.IndexOf( template.DropDownButton );

    // Only fetch the control from the list if this one has the same value.
    if( buttonIndex >= 0 )
      this.DropDownButton = base.Controls[ buttonIndex ] as WinButton;
    else
    {
      // The button has been parented in a different control, remove its record
      // in this control to ensure to fallback on the defaut one.
      this.RemovePropertyValue( DropDownButtonPropertyKey );
    }

    // The container is duplicated only if the template had built one, so a clone of a
    // never-dropped box stays lazy as well.
    if( template.m_dropDownContainer != null )
      m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, ( ISupportDropDown )this );
  }

  #endregion Constructors

  #region DropDownButton Property

  /// <summary>
  /// Returns true unconditionally, so the designer always writes DropDownButton out, even when it
  /// is the default.
  /// </summary>
  internal virtual bool ShouldSerializeDropDownButton()
  {
    return true;
  }

  /// <summary>
  /// Null here means a plain WinTextBox has no button until one is assigned; subclasses return
  /// their built-in button.
  /// </summary>
  protected virtual WinButton DefaultDropDownButton
  {
    get
    {
      return null;
    }
  }

  /// <summary>
  /// Goes through the setter, so the current button is unhooked and DropDownButtonChanged is raised
  /// if the value actually changes.
  /// </summary>
  public void ResetDropDownButton()
  {
    this.DropDownButton = this.DefaultDropDownButton;
  }

  [Description( "The WinButton to use to drop-down the DropDownControl associated with the textbox." )]
  [Category( "DropDown" )]
  public WinButton DropDownButton
  {
    get
    {
      // A stored null is treated the same as a missing entry, so the default button shows through.
      object value = this.GetPropertyValue( DropDownButtonPropertyKey );
      // Use the default button if one isn't defined.
      if( value != null )
        return (value as WinButton);
      else
        return this.DefaultDropDownButton;
    }
    set
    {
      // A WinButton serves only one drop-down owner at a time; HandledISupportDropDown records
      // that owner and is checked before anything else changes.
      if( value != null && value.HandledISupportDropDown != null )
        throw (new System.InvalidOperationException( "A button can only be assigned as the DropDownButton of one control . ( " + value.HandledISupportDropDown + "  )" ));

      // Clean the list when we are in batch mode
      if( InBatchInitialization == true )
      {
        // While the designer batch-loads, the previous button is taken out of SideButtons so that
        // the old and new buttons are not both listed there.
        WinButton currentDropDownButton = this.DropDownButton;
        if( currentDropDownButton != null && this.SideButtons.Contains( currentDropDownButton ) == true )
          this.SideButtons.Remove( currentDropDownButton );
      }

      // Reads the raw store rather than the DropDownButton getter, so a button that is only the
      // default is not unhooked here.
      WinButton cbButton = this.Properties[ DropDownButtonPropertyKey ] as WinButton;
      if( cbButton == value )
        return;

      // Unregister the old one from the respective events
      if( cbButton != null )
      {
        // Clearing the owner and the MouseDown handler frees the old button for another control
        // and stops it from toggling this drop-down.
        cbButton.HandledISupportDropDown = null;
        cbButton.MouseDown -= this.DropDownButton_MouseDown;
      }


      // The default button is represented by the absence of an entry; it is neither stored nor
      // hooked to MouseDown in this branch.
      if( value == this.DefaultDropDownButton )
      {
        this.RemovePropertyValue( DropDownButtonPropertyKey );
        this.OnDropDownButtonChanged( EventArgs.Empty );
      }
      else
      {
        // Order matters: the button is stored and claimed before it is sized and hidden, and
        // DropDownButtonChanged comes last so handlers see the finished state.
        this.Properties[ DropDownButtonPropertyKey ] = value;

        // Register the new one for the respective events
        value.HandledISupportDropDown = this;
        value.MouseDown += this.DropDownButton_MouseDown;

        // Dock it correctly
        value.UpdateSizeUsingAutoSize();

        // Make it invisible if the drop down can't be shown
        if( this.AllowDropDown == false && this.DesignMode == false )
          value.Visible = false;

        this.OnDropDownButtonChanged( EventArgs.Empty );
      }
    }
  }

  protected virtual void OnDropDownButtonChanged( EventArgs e )
  {
    base.RaiseEvent( DropDownButtonChangedEventKey, e );
  }

  [Description( "Raised when the value of the DropDownButton property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownButtonChanged
  {
    add
    {
      this.Events.AddHandler( DropDownButtonChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( DropDownButtonChangedEventKey, value );
    }
  }

  #endregion DropDownButton Property

  #region AllowDropDown Property

  [Description( "Indicates if the dropdown can be shown." )]
  [Category( "DropDown" )]
  public bool AllowDropDown
  {
    get
    {
      // A missing entry yields DefaultAllowDropDown, which is true unless a subclass overrides it.
      object value = base.GetPropertyValue( AllowDropDownPropertyKey );
      if( value != null )
        return ( bool )value;
      else
        return this.DefaultAllowDropDown;
    }
    set
    {
      // Compares against the raw stored value; with no entry the comparison is with null and never
      // matches, so control falls through to the default check.
      if( value.Equals( this.GetPropertyValue( AllowDropDownPropertyKey ) ) )
        return;

      // Setting the default routes through ResetAllowDropDown, which raises the event only if an
      // entry existed. Example: setting true on a fresh box with default true changes nothing and
      // raises nothing.
      if( value.Equals( this.DefaultAllowDropDown ) )
      {
        this.ResetAllowDropDown();
      }
      else
      {
        this.Properties[ AllowDropDownPropertyKey ] = value;

        if( value == true )
        {
          // The button is shown or hidden only at run time; in design mode it stays visible so it
          // can still be selected and edited.
          if( this.DropDownButton != null && !this.DesignMode )
            this.DropDownButton.Visible = true;
        }
        else
        {
          // Disallowing the drop-down first closes it, because the DroppedDown setter refuses to
          // open while AllowDropDown is false.
          this.DroppedDown = false;

          if( this.DropDownButton != null && !this.DesignMode )
            this.DropDownButton.Visible = false;
        }

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }
  }

  protected virtual bool DefaultAllowDropDown
  {
    get
    {
      return true;
    }
  }

  public void ResetAllowDropDown()
  {
    // Does nothing when no entry exists, so a repeated reset raises AllowDropDownChanged at most
    // once.
    if( base.IsPropertyDefined( AllowDropDownPropertyKey ) == true )
    {
      this.RemovePropertyValue( AllowDropDownPropertyKey );

      // After the entry is removed the effective value is the default, so the button visibility
      // and open state are brought in line with that default. Unlike the setter, this applies even
      // in design mode.
      if( this.DefaultAllowDropDown == true )
      {
        if( this.DropDownButton != null )
          this.DropDownButton.Visible = true;
      }
      else
      {
        this.DroppedDown = false;

        if( this.DropDownButton != null )
          this.DropDownButton.Visible = false;

      }
      this.OnAllowDropDownChanged( EventArgs.Empty );
    }
  }

  /// <summary>
  /// Designer serialization convention: the value is written only while an explicit entry exists.
  /// </summary>
  private bool ShouldSerializeAllowDropDown()
  {
    return base.IsPropertyDefined( AllowDropDownPropertyKey );
  }

  [Description( "Raised when the value of the AllowDropDown property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler AllowDropDownChanged
  {
    add
    {
      this.Events.AddHandler( AllowDropDownChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( AllowDropDownChangedEventKey, value );
    }
  }

  protected virtual void OnAllowDropDownChanged( EventArgs e )
  {
    base.RaiseEvent( AllowDropDownChangedEventKey, e );
  }

  #endregion AllowDropDown Property

  #region DropDownGripLocation Property

  [Browsable( false )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  public Xceed.UI.GripLocation DropDownGripLocation
  {
    get
    {
      // With no container yet there is nothing to grip, so TopLeft is reported.
      if( m_dropDownContainer == null )
        return Xceed.UI.GripLocation.TopLeft;

      return m_dropDownContainer.GripLocation;
    }
  }

  #endregion DropDownGripLocation Property

  #region DropDownResizable Property

  /// <summary>
  /// Written out only while an explicit value is stored; resetting removes it.
  /// </summary>
  private bool ShouldSerializeDropDownResizable()
  {
    return base.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey );
  }

  protected virtual bool DefaultDropDownResizable
  {
    get
    {
      return true;
    }
  }

  [Description( "Indicates if the DropDownControl is resizable." )]
  [Category( "DropDown" )]
  public bool DropDownResizable
  {
    get
    {
      // A missing entry falls back to DefaultDropDownResizable, which is true here.
      if( base.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) == true )
        return ( bool )this.Properties[ StaticPropertyKeys.DropDownResizableKey ];
      else
        return this.DefaultDropDownResizable;
    }
    set
    {
      // No entry compares as null and never matches, so the first set always reaches the default
      // check below.
      if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
        return;

      // Storing the default is avoided by resetting instead, which raises DropDownResizableChanged
      // only if an entry was removed.
      if( value == this.DefaultDropDownResizable )
      {
        this.ResetDropDownResizable();
      }
      else
      {
        this.Properties[ StaticPropertyKeys.DropDownResizableKey ] = value;
        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }
  }

  [Description( "Raised when the value of the DropDownResizable property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownResizableChanged
  {

    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownResizableChanged( System.EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownResizableChangedEventKey, e );
  }

  public void ResetDropDownResizable()
  {
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );
      this.OnDropDownResizableChanged( EventArgs.Empty );
    }
  }

  #endregion DropDownResizable Property

  #region DropDownControl Property

  [Description( "The control displayed in the textbox's dropdown area when the DroppedDown property is set to true." )]
  [Category( "DropDown" )]
  [DefaultValue( null )]
  public Control DropDownControl
  {
    get
    {
      // Lazy creation: the container is built only when a default control exists. If
      // CreateDefaultDropDownControl returns null, nothing is cached and that method runs again on
      // every read.
      if( m_dropDownContainer == null )
      {
        Control dropDownControl = this.CreateDefaultDropDownControl();

        if( dropDownControl != null )
        {
          // Create the container using the size of the new control created.
          m_dropDownContainer = new DropDownContainer( this, dropDownControl.Size, this.DropDownAllowFocus );
          // Registered as the default control, as opposed to the assignment used for user-set
          // controls in SetDropDownControlCore.
          m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );
        }

        return dropDownControl;
      }
      else
      {
        return m_dropDownContainer.DropDownControl;
      }
    }
    set
    {
      // Reading DropDownControl here can itself build the container from the default control
      // before the comparison.
      if( value == this.DropDownControl )
        return;

      this.SetDropDownControlCore( value );

      // DropDownControlChanged is raised only after the core setter has finished, and only when
      // the value differs.
      this.OnDropDownControlChanged( EventArgs.Empty );
    }
  }

  /// <summary>
  /// Virtual hook for the actual assignment. The first assignment creates the container sized to
  /// the new control and honouring the current DropDownAllowFocus.
  /// </summary>
  protected virtual void SetDropDownControlCore( Control control )
  {
    if( m_dropDownContainer == null )
      m_dropDownContainer = new DropDownContainer( this, control.Size, this.DropDownAllowFocus );

    m_dropDownContainer.DropDownControl = control;
  }

  /// <summary>
  /// Returns null here, so a plain WinTextBox has no drop-down until DropDownControl is assigned;
  /// subclasses supply their own control.
  /// </summary>
  protected virtual Control CreateDefaultDropDownControl()
  {
    return null;
  }

  [Description( "Raised when the value of the DropDownControl property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownControlChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownControlChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
  }

  public void ResetDropDownControl()
  {
    // With no container there is no user control to replace, so the reset does nothing and raises
    // no event.
    if( m_dropDownContainer == null )
      return;

    Control defaultDropDownControl = this.CreateDefaultDropDownControl();
    // A freshly created default control replaces the current one; it may be null when no default
    // exists.
    m_dropDownContainer.SetDropDownControlToDefault( defaultDropDownControl );
    this.OnDropDownControlChanged( EventArgs.Empty );
  }

  #endregion DropDownControl Property

  #region DroppedDown Property

  [DefaultValue( false )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  [Browsable( false )]
  public bool DroppedDown
  {
    get
    {
      // A box whose container was never built reports closed without creating one.
      if( m_dropDownContainer == null )
        return false;

      return m_dropDownContainer.Visible;
    }
    set
    {
      // The checks run only when opening, so closing is always permitted. They run before the
      // equality test, so asking to open an already open box still throws when the drop-down is
      // disallowed.
      if( value == true )
      {
        if( this.AllowDropDown == false )
          throw new System.InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

        if( !this.Visible || !this.Enabled )
          throw new System.InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );

        // Reading DropDownControl can create the container, so a non-null control here also
        // guarantees m_dropDownContainer is set before Show is called below.
        if( this.DropDownControl == null )
          throw new System.InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );
      }

      // Setting the current state is a no-op and raises no event.
      if( value == this.DroppedDown )
        return;

      if( value == true )
      {
        // Raise the dropdown opening event
        CancelEventArgs cancelArgs = new CancelEventArgs( false );
        // Handlers can set Cancel to true to veto opening, in which case neither the container nor
        // DroppedDownChanged is affected.
        this.OnDropDownOpening( cancelArgs );

        // Only continue if everything went as expected
        if( cancelArgs.Cancel == true )
          return;

        // We want to update the cache before everything has been layed out in case user code responding 
        // to the event has changed the position of a curtain in the TextBoxArea.
        this.TextBoxArea.CacheState();

        // Show the container
        m_dropDownContainer.Show();
      }
      else
      {
        // Hide the container
        m_dropDownContainer.Hide();
      }

      // Raised after Show or Hide, so handlers reading DroppedDown see the new state.
      this.OnDroppedDownChanged( EventArgs.Empty );
    }
  }

  protected override void OnVisibleChanged( EventArgs e )
  {
    // Ensure the DroppedDown state matches the Visible setting
    if( this.Visible == false && this.DroppedDown == true )
      this.DroppedDown = false;

    base.OnVisibleChanged( e );
  }

  protected override void OnLocationChanged( EventArgs e )
  {
    // Relocate the DropDowndControl if needed
    if( m_dropDownContainer != null && this.m_dropDownContainer.Visible == true )
      this.m_dropDownContainer.Relocate();

    base.OnLocationChanged( e );
  }

  /// <summary>
  /// Any change of Enabled closes an open drop-down; reopening after re-enabling is left to the
  /// user or code.
  /// </summary>
  protected override void OnEnabledChanged( EventArgs e )
  {
    // Ensure the DroppedDown state matches the Enabled setting
    if( this.DroppedDown == true )
      this.DroppedDown = false;

    base.OnEnabledChanged( e );
  }

  protected override void OnLostFocus( System.EventArgs e )
  {
    // Repaints on focus loss so the box can redraw without its focused look.
    this.Invalidate();
    base.OnLostFocus( e );
  }

  [Description( "Raised when the value of the DroppedDown property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DroppedDownChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
    }
  }

  [Description( "Raised when the DropDownControl associated with the textbox is opening." )]
  [Category( "Behavior" )]
  public event CancelEventHandler DropDownOpening
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
    }
  }

  protected virtual void OnDroppedDownChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
  }

  protected virtual void OnDropDownOpening( CancelEventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
  }

  #endregion DroppedDown Property

  #region DropDownDirection Property

  /// <summary>
  /// Unlike most sibling properties this compares values instead of checking for an entry; an
  /// explicitly stored default is therefore not written out.
  /// </summary>
  private bool ShouldSerializeDropDownDirection()
  {
    return ( this.DropDownDirection != this.DefaultDropDownDirection );
  }

  protected virtual DropDownDirection DefaultDropDownDirection
  {
    get
    {
      return DropDownDirection.Automatic;
    }
  }

  [Description( "The direction in which the textbox's dropdown will open." )]
  [Category( "DropDown" )]
  [DefaultValue( DropDownDirection.Automatic )]
  public DropDownDirection DropDownDirection
  {
    get
    {
      // A missing entry falls back to DefaultDropDownDirection, which is Automatic here.
      if( base.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) == true )
        return ( DropDownDirection )this.Properties[ StaticPropertyKeys.DropDownDirectionKey ];
      else
        return this.DefaultDropDownDirection;
    }
    set
    {

      if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
        return;

      // Setting the default removes any stored entry through the reset, which is what raises the
      // event in that case.
      if( value == this.DefaultDropDownDirection )
      {
        this.ResetDropDownDirection();
      }
      else
      {
        this.Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;
        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }
  }

  [Description( "Raised when the value of the DropDownDirection property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownDirectionChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownDirectionChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
  }

  public void ResetDropDownDirection()
  {
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) == true )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );
      this.OnDropDownDirectionChanged( EventArgs.Empty );
    }
  }

  #endregion DropDownDirection Property

  #region DropDownSize Property

  /// <summary>
  /// Always false, so the designer never persists DropDownSize; the size comes from the drop-down
  /// control instead.
  /// </summary>
  private bool ShouldSerializeDropDownSize()
  {
    return false;
  }

  [Description( "The size of the dropdown." )]
  [Category( "DropDown" )]
  public Size DropDownSize
  {
    get
    {
      // Reads DropDownControl, so querying the size can create the default container. Example: a
      // 100x50 control reports 102x52.
      if( this.DropDownControl != null )
      {
        // Add 2 to width and height to account for the 1 pixel border between the edit box and the dropdown
        Size dropDownSize = this.DropDownControl.Size;
        dropDownSize.Height += 2;
        dropDownSize.Width += 2;

        return dropDownSize;
      }
      else
        return Size.Empty;
    }
    set
    {
      Control dropDownControl = this.DropDownControl;
      // The container is not created here without a control, so a size cannot be set on a box that
      // has no drop-down content.
      if( dropDownControl == null )
        throw new System.InvalidOperationException( "Cannot set a dropdown size when there are no associated dropdown control to resize." );

      // Controls that can only show whole rows or columns adjust the requested size. The 2-pixel
      // border is removed before the query and added back afterwards. Example: asking for height
      // 152 passes 150; if the control prefers 144, the container gets 146.
      ISupportIntegralResizing integralResizingSupport = dropDownControl as ISupportIntegralResizing;
      if( integralResizingSupport != null )
      {
        if( integralResizingSupport.IntegralHeight == true )
          value.Height = integralResizingSupport.GetPreferredHeight( value.Height - 2 ) + 2;
        if( integralResizingSupport.IntegralWidth == true )
          value.Width = integralResizingSupport.GetPreferredWidth( value.Width - 2 ) + 2;
      }

      // The container is sized directly, including the border; the DropDownSize getter then reads
      // the size back from the control.
      m_dropDownContainer.Size = value;

    }
  }

  #endregion DropDownSize Property

  #region DropDownMinSize Property

  public void ResetDropDownMinSize()
  {
    // Removing an entry makes DropDownMinSize fall back to DefaultDropDownMinSize and raises the
    // event; when nothing is stored this does nothing.
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownMinSizeKey ) == true )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
      this.OnDropDownMinSizeChanged( EventArgs.Empty );
    }
  }

  [Description( "Raised when the value of the DropDownMinSize property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownMinSizeChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownMinSizeChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownMinSizeChangedEventKey, e );
  }

  protected virtual Size DefaultDropDownMinSize
  {
    get
    {
      // An empty minimum means no lower bound applies unless one is set.
      return new Size( 0, 0 );
    }
  }

  private bool ShouldSerializeDropDownMinSize()
  {
    // Compares values rather than checking for an entry, so an entry equal to the default is not
    // written.
    if( this.DropDownMinSize != this.DefaultDropDownMinSize )
      return true;
    else
      return false;
  }

  [Description( "The minimum size of the DropDownControl can have when it is resized." )]
  [Category( "DropDown" )]
  public Size DropDownMinSize
  {
    get
    {
      object value = base.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
      if( value != null )
        return ( Size )value;
      else
        return this.DefaultDropDownMinSize;
    }
    set
    {
      // The default is checked before the stored value, so setting (0,0) always goes through the
      // reset and never stores an entry.
      if( value.Equals( this.DefaultDropDownMinSize ) )
      {
        this.ResetDropDownMinSize();
      }
      else
      {
        object valueMinSize = base.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
        // Re-setting the stored size returns early, so no duplicate change event is raised.
        if( value.Equals( valueMinSize ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;
        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }
  }

  #endregion DropDownMinSize Property

  #region DropDownMaxSize Property

  public void ResetDropDownMaxSize()
  {
    // Removing the entry restores DefaultDropDownMaxSize and raises the event; when nothing is
    // stored the call does nothing.
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownMaxSizeKey ) == true )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
      this.OnDropDownMaxSizeChanged( EventArgs.Empty );
    }
  }

  [Description( "Raised when the value of the DropDownMaxSize property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownMaxSizeChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownMaxSizeChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e );
  }

  protected virtual Size DefaultDropDownMaxSize
  {
    get
    {
      return new Size( 32767, 32767 );
    }
  }

  private bool ShouldSerializeDropDownMaxSize()
  {
    // Compared by value, so a box whose maximum equals the default writes nothing.
    if( this.DropDownMaxSize != this.DefaultDropDownMaxSize )
      return true;
    else
      return false;
  }

  [Description( "The maximum size of the DropDownControl can have when it is resized." )]
  [Category( "DropDown" )]
  public Size DropDownMaxSize
  {
    get
    {
      object value = base.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
      if( value != null )
        return ( Size )value;
      else
        return this.DefaultDropDownMaxSize;
    }
    set
    {
      // As with the minimum, the default is never stored; setting it goes through the reset, which
      // raises the event only if an entry existed.
      if( value.Equals( this.DefaultDropDownMaxSize ) )
      {
        this.ResetDropDownMaxSize();
      }
      else
      {
        object valueMaxSize = base.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
        // An unchanged size returns early without raising DropDownMaxSizeChanged.
        if( value.Equals( valueMaxSize ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;
        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }
  }

  #endregion DropDownMaxSize Property

  #region DropDownAllowFocus Property

  private bool ShouldSerializeDropDownAllowFocus()
  {
    return base.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
  }

  protected virtual bool DefaultDropDownAllowFocus
  {
    get
    {
      // By default the drop-down does not take focus from the text box.
      return false;
    }
  }

  [Description( "Indicates if the textbox's DropDownControl can receive the focus." )]
  [Category( "DropDown" )]
  public bool DropDownAllowFocus
  {
    get
    {
      if( base.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) == true )
        return ( bool )this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];
      else
        return ( this.DefaultDropDownAllowFocus );
    }
    set
    {
      // No entry compares as null, so the first assignment always continues to the default check.
      if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
        return;

      if( value == this.DefaultDropDownAllowFocus )
      {
        this.ResetDropDownAllowFocus();
      }
      else
      {
        this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

        // An existing container is updated immediately. A container created later instead picks
        // the value up from DropDownAllowFocus in its constructor call.
        if( m_dropDownContainer != null )
          m_dropDownContainer.AllowFocus = value;

        this.OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }
  }

  [Description( "Raised when the value of the DropDownAllowFocus property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownAllowFocusChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownAllowFocusChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
  }

  public void ResetDropDownAllowFocus()
  {
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) == true )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );

      // After the entry is removed, an existing container is told the default value so its
      // behaviour matches what the getter reports.
      if( m_dropDownContainer != null )
        m_dropDownContainer.AllowFocus = this.DefaultDropDownAllowFocus;

      this.OnDropDownAllowFocusChanged( EventArgs.Empty );
    }
  }

  #endregion DropDownAllowFocus Property

  #region DropDownAnchor Property

  private bool ShouldSerializeDropDownAnchor()
  {
    return base.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
  }

  protected virtual DropDownAnchor DefaultDropDownAnchor
  {
    get
    {
      // The default anchor follows reading direction: Right for right-to-left layouts, otherwise
      // Left. It therefore changes with RightToLeft while no value is stored.
      if( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes )
        return DropDownAnchor.Right;
      return DropDownAnchor.Left;
    }
  }

  [Description( "The location of the DropDownControl's anchor." )]
  [Category( "DropDown" )]
  public DropDownAnchor DropDownAnchor
  {
    get
    {
      if( base.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) == true )
        return ( DropDownAnchor )this.Properties[ StaticPropertyKeys.DropDownAnchorKey ];
      else
        return this.DefaultDropDownAnchor;
    }
    set
    {
      // Compared with the raw entry only. Unlike the sibling setters there is no default check, so
      // explicitly setting the default stores it and ShouldSerializeDropDownAnchor then reports
      // true.
      if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
        return;

      this.Properties[ StaticPropertyKeys.DropDownAnchorKey ] = value;
      this.OnDropDownAnchorChanged( EventArgs.Empty );
    }
  }


  [Description( "Raised when the value of the DropDownAnchor property is changed." )]
  [Category( "Property Changed" )]
  public event EventHandler DropDownAnchorChanged
  {
    add
    {
      this.Events.AddHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
    }
    remove
    {
      this.Events.RemoveHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
    }
  }

  protected virtual void OnDropDownAnchorChanged( EventArgs e )
  {
    base.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
  }

  public void ResetDropDownAnchor()
  {
    if( base.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) == true )
    {
      this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );
      this.OnDropDownAnchorChanged( EventArgs.Empty );
    }
  }

  #endregion DropDownAnchor Property

  #region Public Methods

  public virtual void OpenDropDown()
  {
    // Checked here as well as in the DroppedDown setter, so the same exception is raised before
    // any other opening check.
    if( this.AllowDropDown == false )
      throw new System.InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

    this.DroppedDown = true;
  }

  public virtual void CloseDropDown()
  {
    // Closing has no preconditions; if the drop-down is already closed this does nothing.
    this.DroppedDown = false;
  }

  /// <summary>
  /// Styles a button for drop-down use: not focusable, combo-style arrow image, docked on the
  /// trailing side, no validation trigger, no drop-down of its own.
  /// </summary>
  public virtual void SetDropDownButtonDefaults( WinButton button )
  {
    button.CanSelect = false;
    button.BackColor = SystemColors.Control;
    button.ButtonType = new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollDown );

    // Docking follows reading direction: left edge for right-to-left layouts, right edge
    // otherwise.
    if( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes )
      button.Dock = System.Windows.Forms.DockStyle.Left;
    else
      button.Dock = System.Windows.Forms.DockStyle.Right;

    button.CausesValidation = false;
    button.DropDownControl = null;
    button.ForeColor = SystemColors.ControlText;
    // Initial width is the box height minus 2 and initial height is the scroll bar width. Example:
    // a 20-pixel-high box starts with an 18-pixel-wide button. UpdateSizeUsingAutoSize can then
    // adjust it.
    button.Size = new Size( this.Height - 2, SystemInformation.VerticalScrollBarWidth );
    button.UpdateSizeUsingAutoSize();
  }

  #endregion Public Methods Region

  #region Internal Methods Region

  protected override void Dispose( bool disposing )
  {
    // Guarding on DropDownInstantiated keeps disposal from reading DropDownControl and thereby
    // creating a container. The drop-down is closed before its container is disposed.
    if( ( disposing ) && ( this.DropDownInstantiated == true ) )
    {
      this.DroppedDown = false;
      if( m_dropDownContainer != null )
        m_dropDownContainer.Dispose();
    }
    base.Dispose( disposing );
  }

  internal virtual void DropDownButton_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
  {
    // Reacts only while the left button is held; other buttons leave focus and the drop-down
    // alone.
    if( System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left )
    {
      // Give focus to textbox
      this.Focus();


      // Give focus to TextBoxArea, if there is one.
      this.TextBoxArea.Select();


      // The first click only sets the focus, so the dropdown is toggled only when the
      // TextBoxArea already has the focus or when the textbox cannot take it.
      if( ( this.CanFocus == false ) || ( this.CanSelect == false ) || this.TextBoxArea.Focused == true )
      {
        // Any exception from the toggle is swallowed, including the InvalidOperationExceptions the
        // DroppedDown setter raises for a disallowed, hidden, disabled or empty drop-down. A click
        // on the button never propagates an error.
        try
        {
          if( this.DroppedDown == true )
            this.DroppedDown = false;
          else
            this.DroppedDown = true;
        }
        catch
        {
        }
      }
    }
  }

  /// <summary>
  /// True once the container exists; reading it never creates one, unlike DropDownControl.
  /// </summary>
  internal bool DropDownInstantiated
  {
    get
    {
      if( m_dropDownContainer == null )
        return false;

      return true;
    }
  }

  #endregion Internal Methods Region

  #region ICloneable Members

  /// <summary>
  /// Copies through the protected copy constructor, which rebinds the drop-down button and
  /// duplicates any existing container.
  /// </summary>
  public virtual object Clone()
  {
    return new WinTextBox( this );
  }
  #endregion

  #region ISupportInitialize Members

  [Browsable( false )]
  // This property has no meaning for user-code, it is just used internally for the designer.
  public bool InBatchInitialization
  {
    get
    {
      // Nested BeginInit calls keep this true until every one has been matched by EndInit.
      return ( m_batchInitialisationCount != 0 );
    }
  }

  public virtual void BeginInit()
  {
    m_batchInitialisationCount++;
  }

  public virtual void EndInit()
  {
    // Surplus EndInit calls are ignored, so the count never drops below zero.
    if( m_batchInitialisationCount > 0 )
      m_batchInitialisationCount--;
  }

  #endregion
}
}
