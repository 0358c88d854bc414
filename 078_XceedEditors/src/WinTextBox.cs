/*
 * Adds a drop-down to the base text box: an optional button toggles a pop-up container that can
 * hold any control, and further properties decide whether it may open, plus its direction, anchor,
 * size limits, focus and resizing. Settings live in the base class's keyed property store, and a
 * value equal to its default is usually removed instead of stored, so the ShouldSerialize methods
 * can simply test whether the key is present. Each change raises a matching event through the
 * component's Events list. The DropDownContainer is created lazily, either when DropDownControl is
 * read (asking CreateDefaultDropDownControl for a default) or when it is set, and DroppedDown
 * shows or hides it after validation and a cancelable opening event. Visibility, enabled and
 * location changes close or move an open drop-down, and BeginInit/EndInit keep a nesting counter
 * that the DropDownButton setter consults.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Editors
{
  /// <summary>
  /// Derived boxes supply their own popup and defaults by overriding CreateDefaultDropDownControl
  /// and the protected Default* members; copies are made through the protected copy constructor.
  /// </summary>
  [ToolboxItem( true )]
  [Designer( "Xceed.Editors.Design.WinTextBoxDesigner,Xceed.Editors.Design" )]
  [DesignerCategory( "Control" )]
  [ToolboxBitmap( typeof( WinTextBox ) )]
  public class WinTextBox : WinTextBoxBase, ISupportDropDown, ISupportInitialize, ICloneable
  {
    /// <summary>
    /// Null until a drop-down control is first read or set; every member that uses it checks for
    /// null, or runs only after DropDownControl has created it.
    /// </summary>
    DropDownContainer m_dropDownContainer;

    /// <summary>
    /// Nesting depth of BeginInit calls; EndInit never takes it below zero.
    /// </summary>
    int m_batchInitialisationCount = 0; // in batch initialization when > 0

    /// <summary>
    /// The two demands limit linking to this constructor, and deriving from the class, to code
    /// carrying the given strong-name identity. It passes callerType to the base and then applies
    /// the border style.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public WinTextBox( Type callerType, EnhancedBorderStyle borderStyle )
      : base( callerType )
    {
      this.BorderStyle = borderStyle;
    }

    public WinTextBox()
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the base's default construction runs before
    /// BorderStyle is applied.
    /// </summary>
    public WinTextBox( EnhancedBorderStyle borderStyle )
      : this()
    {
      this.BorderStyle = borderStyle;
    }

    /// <summary>
    /// Clone's path. It relies on base(template) having copied the child controls in the same
    /// order, so that the template's button is found in this.Controls at the same index. When the
    /// template's button is not among its children, the stored entry is removed and the getter
    /// falls back to the default. The container is copied with this box as its new owner.
    /// </summary>
    protected WinTextBox( WinTextBox template )
      : base( template )
    {
      //Clone DropDownButton
      int dropDownButtonIndex = template.Controls.IndexOf( template.DropDownButton );

      // A negative index means the template's drop-down button is not one of its child controls.
      if( dropDownButtonIndex >= 0 )
      {
        // Assigns through the property setter, so the copied button gets this box as its owner and
        // is wired to the toggle handler.
        this.DropDownButton = this.Controls[ dropDownButtonIndex ] as WinButton;
      }
      else
      {
        this.RemovePropertyValue(DropDownButtonPropertyKey);
      }

      // Clone DropDownControl
      if( template.m_dropDownContainer != null )
      {
        this.m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, this );
      }
    }

    /// <summary>
    /// Always true, so the designer writes the button out whatever its value.
    /// </summary>
    internal virtual bool ShouldSerializeDropDownButton()
    {
      return true;
    }

    /// <summary>
    /// Null here, so a plain box has no button until one is assigned. Whenever nothing is stored,
    /// the getter returns this value.
    /// </summary>
    protected virtual WinButton DefaultDropDownButton
    {
      get { return null; }
    }

    public void ResetDropDownButton()
    {
      this.DropDownButton = this.DefaultDropDownButton;
    }

    /// <summary>
    /// Identity-only key into the property store; each property below uses its own key object.
    /// </summary>
    private static readonly object DropDownButtonPropertyKey = new object();

    [Description( "The WinButton to use to drop-down the DropDownControl associated with the textbox." )]
    [Category( "DropDown" )]
    public WinButton DropDownButton
    {
      get
      {
        // A null result means nothing is stored, which the getter treats as "use the default".
        object propertyValue = this.GetPropertyValue( DropDownButtonPropertyKey );
        if( propertyValue != null )
          return ( WinButton )propertyValue;
        else
          return this.DefaultDropDownButton;
      }
      set
      {
        // A button that already has an owner makes the setter throw, so one button cannot serve
        // two boxes at once. The old button is released further down by clearing its owner, which
        // makes it assignable again.
        if( value != null && value.HandledISupportDropDown != null )
          throw new System.InvalidOperationException( "A button can only be assigned as the DropDownButton of one control . ( " + value.HandledISupportDropDown + "  )" );

        // While BeginInit is pending, the current button is taken out of SideButtons before it is
        // replaced.
        if( InBatchInitialization )
        {
          WinButton dropDownButton = this.DropDownButton;
          if( dropDownButton != null && this.SideButtons.Contains( dropDownButton ) )
          {
            this.SideButtons.Remove( dropDownButton );
          }
        }

        // Reads the store directly rather than the getter, so a button supplied by
        // DefaultDropDownButton counts as null here and is neither unhooked nor released.
        WinButton initialDropDownButton = this.Properties[ DropDownButtonPropertyKey ] as WinButton;

        //If existing DropDownButton, clear it first
        if( initialDropDownButton == value )
          return;

        // Releases the old button by clearing its owner link and detaching the toggle handler, so
        // it no longer opens this box's drop-down.
        if( initialDropDownButton != null )
        {
          initialDropDownButton.HandledISupportDropDown = null;
          initialDropDownButton.MouseDown -= new MouseEventHandler( this.DropDownButton_MouseDown );
        }

        // The default is never stored: removing the key makes the getter return
        // DefaultDropDownButton. With the base default of null, assigning null lands here, and the
        // change event still fires.
        if( value == this.DefaultDropDownButton )
        {
          this.RemovePropertyValue( DropDownButtonPropertyKey );

          this.OnDropDownButtonChanged( EventArgs.Empty );
        }
        else
        {
          this.Properties[ DropDownButtonPropertyKey ] = value;

          //be sure the DropDownButton knows what the source of its DropDown is.
          value.HandledISupportDropDown = this;

          value.MouseDown += new MouseEventHandler( this.DropDownButton_MouseDown );

          // Lets the button resize itself for its content after being attached.
          value.UpdateSizeUsingAutoSize();

          // At run time a box that may not drop down hides its new button; in design mode it stays
          // visible so it can be edited.
          if( ( this.AllowDropDown == false ) && ( this.DesignMode == false ) )
            value.Visible = false;

          this.OnDropDownButtonChanged( EventArgs.Empty );
        }
      }
    }

    private static readonly object DropDownButtonChangedEventKey = new object();

    protected virtual void OnDropDownButtonChanged( EventArgs e )
    {
      // Handlers are stored in the component's Events list under a static key, so boxes with no
      // subscribers keep nothing per event.
      this.RaiseEvent( WinTextBox.DropDownButtonChangedEventKey, e );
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

    private static readonly object AllowDropDownPropertyKey = new object();

    [Description( "Indicates if the dropdown can be shown." )]
    [Category( "DropDown" )]
    public bool AllowDropDown
    {
      // Stored as a boxed bool; absence means DefaultAllowDropDown applies.
      get
      {
        // When no PropertyValue found, the default value assigned to AllowDropDown is considered.
        object tmp = this.GetPropertyValue( AllowDropDownPropertyKey );
        if( tmp != null )
          return ( bool )tmp;
        else
          return DefaultAllowDropDown;
      }
      set
      {
        // When nothing is stored, GetPropertyValue gives null and Equals is false, so the set goes
        // on. Example: with false stored, setting false again returns here and raises no event.
        if( value.Equals( this.GetPropertyValue( AllowDropDownPropertyKey ) ) )
          return;

        // Setting the default value removes the key through ResetAllowDropDown, which raises the
        // event only if a value had been stored.
        if( value.Equals( DefaultAllowDropDown ) )
        {
          ResetAllowDropDown();
        }
        else
        {
          this.Properties[ AllowDropDownPropertyKey ] = value;

          // At run time the button's visibility follows the new value; in the designer the button
          // stays as it is.
          if( value == true )
          {
            if( this.DropDownButton != null && this.DesignMode == false )
            {
              this.DropDownButton.Visible = true;
            }
          }
          else
          {
            // Closes any open drop-down before hiding the button. Setting DroppedDown to false
            // never throws.
            this.DroppedDown = false;

            if( this.DropDownButton != null && this.DesignMode == false )
            {
              this.DropDownButton.Visible = false;
            }
          }

          this.OnAllowDropDownChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Overridable default. Because the store holds only non-default values, overriding this also
    /// changes what "reset" means.
    /// </summary>
    protected virtual bool DefaultAllowDropDown
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Does nothing unless a value is stored. Unlike the setter, it applies the default's button
    /// visibility without checking DesignMode.
    /// </summary>
    public void ResetAllowDropDown()
    {
      if( this.IsPropertyDefined( AllowDropDownPropertyKey ) )
      {
        this.RemovePropertyValue( AllowDropDownPropertyKey );

        if( DefaultAllowDropDown == true )
        {
          if( this.DropDownButton != null )
          {
            this.DropDownButton.Visible = true;
          }
        }
        else
        {
          this.DroppedDown = false;

          if( this.DropDownButton != null )
          {
            this.DropDownButton.Visible = false;
          }
        }

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Presence of the key equals "differs from default", because setting the default removes it.
    /// </summary>
    private bool ShouldSerializeAllowDropDown()
    {
      return this.IsPropertyDefined( AllowDropDownPropertyKey );
    }

    private static readonly object AllowDropDownChangedEventKey = new object();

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
      this.RaiseEvent( WinTextBox.AllowDropDownChangedEventKey, e );
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public GripLocation DropDownGripLocation
    {
      // Returns the enum's default value until a container exists; hidden from the property grid
      // and from serialization.
      get
      {
        if( m_dropDownContainer == null )
          return default( GripLocation );

        return this.m_dropDownContainer.GripLocation;
      }
    }

    /// <summary>
    /// True only when a non-default value is stored.
    /// </summary>
    private bool ShouldSerializeDropDownResizable()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey );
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
      // Nothing in this class uses the value beyond storing it and raising the event.
      get
      {
        // When no PropertyValue found, the default value assigned to DropDownResizable is considered.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
          return ( bool )this.Properties[ StaticPropertyKeys.DropDownResizableKey ];
        else
          return DefaultDropDownResizable;
      }
      set
      {
        // Same boxed comparison as AllowDropDown: with nothing stored, null never equals the
        // value, so the set proceeds.
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
          return;

        // Setting the default goes through ResetDropDownResizable, which removes the key and
        // raises the event only if one was stored.
        if( value == this.DefaultDropDownResizable )
        {
          ResetDropDownResizable();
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

    protected virtual void OnDropDownResizableChanged( EventArgs e )
    {
      this.RaiseEvent(StaticPropertyKeys.DropDownResizableChangedEventKey, e );
    }

    public void ResetDropDownResizable()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );

        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }

    [Description( "The control displayed in the textbox's dropdown area when the DroppedDown property is set to true." )]
    [Category( "DropDown" )]
    [DefaultValue( null )]
    public Control DropDownControl
    {
      // Reading this can create the container as a side effect.
      get
      {
        // On the first read the container is built lazily. If the factory returns null, no
        // container is made and null is returned, so the next read asks the factory again.
        if( m_dropDownContainer == null )
        {
          // Create the right dropdown and return it.
          Control tempControl = this.CreateDefaultDropDownControl();

          if( tempControl != null )
          {
            // Sizes the new container from the default control and passes the current focus
            // setting.
            m_dropDownContainer = new DropDownContainer( this, tempControl.Size, this.DropDownAllowFocus );

            //This will set the container's properties to handle the default way of properly resizing.
            m_dropDownContainer.SetDropDownControlToDefault( tempControl );

            // The default control is new: derived boxes set it up (a calculator starts from the
            // shown value).
            OnDropDownControlChanged( EventArgs.Empty );
          }

          return tempControl;
        }
        else
        {
          return m_dropDownContainer.DropDownControl;
        }
      }
      // Compares against the getter, which may create the default container first. After that,
      // SetDropDownControlCore swaps in the new content and the change event fires.
      set
      {
        if( value == this.DropDownControl )
          return;

        SetDropDownControlCore( value );

        OnDropDownControlChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Builds the container sized to the given control if none exists yet, which reads
    /// control.Size, so control must not be null on that path. Otherwise it only replaces the
    /// container's content.
    /// </summary>
    protected virtual void SetDropDownControlCore( Control control )
    {
      if( m_dropDownContainer == null )
      {
        m_dropDownContainer = new DropDownContainer( this, control.Size, this.DropDownAllowFocus );
      }

      m_dropDownContainer.DropDownControl = control;
    }

    /// <summary>
    /// Null means "no default drop-down"; derived boxes override this to give their popup.
    /// </summary>
    protected virtual Control CreateDefaultDropDownControl()
    {
      // here is just to avoid having an abstract derived control.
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
      this.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
    }

    /// <summary>
    /// Does nothing before a container exists. Otherwise it puts a fresh default control back and
    /// raises the event, even when the factory returns null.
    /// </summary>
    public void ResetDropDownControl()
    {
      if( m_dropDownContainer == null )
        return;

      //Set back the default properties in the designer.
      Control tempControl = this.CreateDefaultDropDownControl();
      m_dropDownContainer.SetDropDownControlToDefault( tempControl );

      OnDropDownControlChanged( EventArgs.Empty );
    }

    [DefaultValue( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public bool DroppedDown
    {
      // False until a container exists; after that, the container's visibility is the state.
      get
      {
        if( this.m_dropDownContainer == null )
          return false;

        return m_dropDownContainer.Visible;
      }
      set
      {
        // The opening checks run before the same-state test, so a request to open throws on any
        // failed condition even if the box is already open. Closing is never checked and never
        // throws.
        if (value == true)
        {
          if (this.AllowDropDown == false)
            throw new System.InvalidOperationException("An attempt was made to open the DropDownControl while the AllowDropDown property is set to false.");

          // Don't allow opening the dropdown if this control cannot be focused
          if ((this.Visible == false) || (this.Enabled == false))
            throw new System.InvalidOperationException("An attempt was made to drop-down a control while it is invisible or disabled.");

          // Reading DropDownControl also creates the default container if needed, so
          // m_dropDownContainer is non-null from here on for an open request.
          if (this.DropDownControl == null)
            throw new System.InvalidOperationException("An attempt was made to drop-down a control that does not exist.");
        }

        // Dont allow reopening the dropdown.
        if (value == this.DroppedDown)
            return;

        // value = True, We wan't to open the dropdown
        if (value == true)
        {
          // Call the OnOpening and verify if it has been canceled
          System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(false);
          // Subscribers can veto the opening; nothing changes and no DroppedDown event is raised
          // when they do.
          this.OnDropDownOpening(e);

          if (e.Cancel == true)
            return;

          // Cache the Text and Selection state before showing the dropdown.
          TextBoxArea.CacheState();

          // Show the dropdown
          m_dropDownContainer.Show();
        }
        // value = false, we want to close the dropdown.
        else
        {
          // Reached only when the drop-down is currently open, which requires an existing
          // container.
          m_dropDownContainer.Hide();
        }

        // Raised only after an actual show or hide, never for a no-op or a cancelled opening.
        OnDroppedDownChanged( EventArgs.Empty );
      }
    }

    protected override void OnVisibleChanged( EventArgs e )
    {
      // A hidden box cannot keep its drop-down open. Closing happens before the base raises
      // VisibleChanged, so handlers already see it closed.
      if( this.Visible == false )
      {
        if( this.DroppedDown == true )
          this.DroppedDown = false;
      }

      base.OnVisibleChanged( e );
    }

    protected override void OnLocationChanged( System.EventArgs e )
    {
      // Moves the pop-up along with the box, but only while it is shown.
      if( ( this.m_dropDownContainer != null ) && ( this.m_dropDownContainer.Visible == true ) )
      {
        m_dropDownContainer.Relocate();
      }

      base.OnLocationChanged( e );
    }

    protected override void OnEnabledChanged( EventArgs e )
    {
      // Closes on any enabled change; when the box becomes enabled the drop-down is normally
      // closed already, so this is a no-op.
      if( this.DroppedDown == true )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }

    protected override void OnLostFocus( EventArgs e )
    {
      // Ensure the control is repainted when no longer focused.
      base.Invalidate();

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
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }

    private bool ShouldSerializeDropDownDirection()
    {
      // Because setting the default removes the key, this amounts to checking whether a value is
      // stored.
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
        // Boxed enum in the store; absence means DefaultDropDownDirection.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
          return ( DropDownDirection )this.Properties[ StaticPropertyKeys.DropDownDirectionKey ];
        else
          return this.DefaultDropDownDirection;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        // The default is removed, not stored; the reset raises the event only if a value had been
        // stored.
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
      this.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
    }

    public void ResetDropDownDirection()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );

        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Never serialized, because the value is taken from the live control's size rather than
    /// stored.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      return false;
    }

    [Description( "The size of the dropdown." )]
    [Category( "DropDown" )]
    public Size DropDownSize
    {
      // Adds one pixel of border on each side. Example: a 200x100 control reports 202x102; with no
      // control, Size.Empty.
      get
      {
        if( this.DropDownControl != null )
        {
          Size temp = this.DropDownControl.Size;
          temp.Height += 2; //for dropdown Border
          temp.Width += 2; //for dropdown Border
          return temp;
        }
        else
        {
          return Size.Empty;
        }
      }
      set
      {
        // Reading DropDownControl may create the default container first.
        Control dropdown = this.DropDownControl;

        if( dropdown == null )
          throw new System.InvalidOperationException( "Cannot set a dropdown size when there are no associated dropdown control to resize." );

        // For controls that resize in whole steps, the border is taken off, the control is asked
        // for its nearest preferred length, and the border is added back. Example: setting height
        // 150 passes 148; if the control answers 144, the height becomes 146.
        ISupportIntegralResizing dropdowncontrol = dropdown as ISupportIntegralResizing;

        if( dropdowncontrol != null )
        {
          if( dropdowncontrol.IntegralHeight == true )
            value.Height = dropdowncontrol.GetPreferredHeight( value.Height - 2 ) + 2; //for dropdown Border

          if( dropdowncontrol.IntegralWidth == true )
            value.Width = dropdowncontrol.GetPreferredWidth( value.Width - 2 ) + 2; //for dropdown Border
        }

        // The container receives the size including the border.
        m_dropDownContainer.Size = value;
      }
    }

    /// <summary>
    /// Does nothing unless a value is stored; it removes the value and raises the event.
    /// </summary>
    public void ResetDropDownMinSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMinSizeKey ) )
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
      this.RaiseEvent( StaticPropertyKeys.DropDownMinSizeChangedEventKey, e );
    }

    /// <summary>
    /// A 0x0 minimum, so by default the drop-down can shrink without limit.
    /// </summary>
    protected virtual Size DefaultDropDownMinSize
    {
      get
      {
        return new Size( 0, 0 );
      }
    }

    private bool ShouldSerializeDropDownMinSize()
    {
        // Compares values rather than testing the key; because default values are never stored,
        // the result is the same.
        return ( this.DropDownMinSize != this.DefaultDropDownMinSize );
    }

    [Description( "The minimum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMinSize
    {
      get
      {
        object tmp = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
        if( tmp != null )
          return ( Size )tmp;
        else
          return this.DefaultDropDownMinSize;
      }
      set
      {
        // The default test comes before the equality test, so assigning 0x0 always routes through
        // the reset, which raises the event only when a value was stored.
        if( value.Equals( this.DefaultDropDownMinSize ) )
        {
          ResetDropDownMinSize();
          return;
        }

        object tmp = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
        // A null tmp (nothing stored) never equals a Size, so a non-default value is always stored
        // the first time.
        if( value.Equals( tmp ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;

        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Does nothing unless a value is stored; it removes the value and raises the event.
    /// </summary>
    public void ResetDropDownMaxSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMaxSizeKey ) )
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
      this.RaiseEvent( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e );
    }

    protected virtual Size DefaultDropDownMaxSize
    {
      get
      {
        // 32767 by 32767, the largest short value on each axis, so by default the size is in
        // effect unlimited.
        return new Size( short.MaxValue, short.MaxValue );
      }
    }

    private bool ShouldSerializeDropDownMaxSize()
    {
        return ( this.DropDownMaxSize != this.DefaultDropDownMaxSize );
    }

    [Description( "The maximum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMaxSize
    {
      get
      {
        object tmp = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
        if( tmp != null )
          return ( Size )tmp;
        else
          return this.DefaultDropDownMaxSize;
      }
      set
      {
        // Same order as DropDownMinSize: the default goes through the reset, and only non-default
        // values are stored.
        if( value.Equals( this.DefaultDropDownMaxSize ) )
        {
          ResetDropDownMaxSize();
          return;
        }

        object tmp = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
        if( value.Equals( tmp ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;

        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeDropDownAllowFocus()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
    }

    protected virtual bool DefaultDropDownAllowFocus
    {
      get
      {
        // By default the drop-down's control cannot take focus; the flag is passed to the
        // container when it is built.
        return false;
      }
    }

    [Description( "Indicates if the textbox's DropDownControl can receive the focus." )]
    [Category( "DropDown" )]
    public bool DropDownAllowFocus
    {
      get
      {
        // When no PropertyValue found, the default value assigned to DropDownAllowFocus is considered.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
          return ( bool )this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];
        else
          return DefaultDropDownAllowFocus;
      }
      set
      {
        // Boxed comparison; with nothing stored, null never equals the value.
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
          return;

        if( value == this.DefaultDropDownAllowFocus )
        {
          this.ResetDropDownAllowFocus();
        }
        else
        {
          this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

          // An existing container gets the new value immediately; one created later reads
          // DropDownAllowFocus in its constructor call.
          if( m_dropDownContainer != null )
            m_dropDownContainer.AllowFocus = value;

          OnDropDownAllowFocusChanged( EventArgs.Empty );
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
      this.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
    }

    /// <summary>
    /// Pushes the default back into an existing container so it matches the cleared property.
    /// </summary>
    public void ResetDropDownAllowFocus()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );

        if( m_dropDownContainer != null )
          m_dropDownContainer.AllowFocus = DefaultDropDownAllowFocus;

        OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeDropDownAnchor()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
    }

    /// <summary>
    /// With no stored value, the anchor follows the box's reading direction: Right when RightToLeft
    /// is Yes, Left otherwise.
    /// </summary>
    protected virtual DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        if( this.RightToLeft == RightToLeft.Yes )
          return DropDownAnchor.Right;
        else
          return DropDownAnchor.Left;
      }
    }

    [Description( "The location of the DropDownControl's anchor." )]
    [Category( "DropDown" )]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        // When no PropertyValue found, the default value assigned to DropDownAnchor is considered.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
          return ( DropDownAnchor )this.Properties[ StaticPropertyKeys.DropDownAnchorKey ];
        else
          return this.DefaultDropDownAnchor;
      }
      set
      {
        // Unlike the other setters, this one stores a value even when it equals the default. After
        // any assignment the anchor stays fixed if RightToLeft later changes, and
        // ShouldSerializeDropDownAnchor returns true until ResetDropDownAnchor is called.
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
      this.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
    }

    /// <summary>
    /// Removing the key makes the anchor follow RightToLeft again.
    /// </summary>
    public void ResetDropDownAnchor()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );

        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Checks AllowDropDown, then sets DroppedDown, which also checks visibility, enabled state and
    /// the control, and raises the cancelable opening event. A cancelled opening returns without an
    /// exception.
    /// </summary>
    public virtual void OpenDropDown()
    {
      if( this.AllowDropDown == false )
        throw new System.InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    /// <summary>
    /// Does nothing when the drop-down is already closed or was never created.
    /// </summary>
    public virtual void CloseDropDown()
    {
      this.DroppedDown = false;
    }

    /// <summary>
    /// Gives a button the standard combo appearance: not selectable, no validation on click, no
    /// drop-down of its own, and docked on the trailing side (left for right-to-left boxes, right
    /// otherwise).
    /// </summary>
    public virtual void SetDropDownButtonDefaults( WinButton button )
    {
      button.CanSelect = false;
      button.BackColor = SystemColors.Control;
      button.ButtonType = new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollDown );
      if( this.RightToLeft == RightToLeft.Yes )
      {
        button.Dock = DockStyle.Left;
      }
      else
      {
        button.Dock = DockStyle.Right;
      }
      button.CausesValidation = false;
      button.DropDownControl = null;
      button.ForeColor = SystemColors.ControlText;

      // Width is the box height minus 2 and height is the system scroll bar width; for a 22-pixel
      // box the width is 20. The auto-size call that follows may change this.
      button.Size = new Size( this.Height-2, SystemInformation.VerticalScrollBarWidth );
      button.UpdateSizeUsingAutoSize();
    }

    protected override void Dispose( bool disposing )
    {
      // Only when managed resources are being released and a container exists: it closes first,
      // which raises DroppedDownChanged if it was open, and then disposes the container.
      if( disposing && this.DropDownInstantiated )
      {
        this.DroppedDown = false;

        if( m_dropDownContainer != null )
          m_dropDownContainer.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Toggles only for the left mouse button. Focus is moved to the box and its inner text area
    /// first, so any pending focus change has happened before the drop-down opens.
    /// </summary>
    internal virtual void DropDownButton_MouseDown( object sender, MouseEventArgs e )
    {
      if( Control.MouseButtons == System.Windows.Forms.MouseButtons.Left )
      {
        this.Focus();

        // Select the internal TextBoxArea
        this.TextBoxArea.Select();

        // The toggle is allowed when the box cannot take focus or selection at all, or when focus
        // really reached the text area. If focus stayed elsewhere after the attempt, the click
        // does nothing.
        if( ( CanFocus == false ) || ( CanSelect == false ) || ( TextBoxArea.Focused == true ) )
        {
          // toggle dropdown state
          try
          {
            // Any exception from DroppedDown (not allowed, invisible, disabled, no control) is
            // swallowed, so a refused click does nothing instead of throwing out of the mouse
            // event.
            this.DroppedDown = !this.DroppedDown;
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// True once a container exists, whether it is currently shown or not.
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

    #region ICloneable interface

    /// <summary>
    /// Derived boxes override this to construct their own type; the base version always returns a
    /// plain WinTextBox.
    /// </summary>
    public virtual object Clone()
    {
      return new WinTextBox( this );
    }

    #endregion

    #region ISupportInitialize Members

    [Browsable( false )]
    public bool InBatchInitialization
    {
      get
      {
        // True while any BeginInit is still waiting for its EndInit, counting nested pairs.
        return ( m_batchInitialisationCount != 0 );
      }
    }

    public virtual void BeginInit()
    {
      // Calls nest; each one must be matched by an EndInit before InBatchInitialization becomes
      // false.
      m_batchInitialisationCount++;
      return;
    }

    public virtual void EndInit()
    {

      // An unmatched EndInit leaves the count at zero instead of going negative.
      if( m_batchInitialisationCount > 0 )
        m_batchInitialisationCount--;

      return;
    }

    // The flags and the initialization hooks of the 3.3 combo box.
    internal System.Collections.Specialized.BitVector32 m_flags;
    /// <summary>
    /// With no argument, CreateMask returns the first bit (1), used to test that bit in m_flags.
    /// </summary>
    internal static readonly int mask_denyDropDownSetControl = System.Collections.Specialized.BitVector32.CreateMask();

    /// <summary>
    /// Internal entry points that call the virtual BeginInit/EndInit, so overrides in derived boxes
    /// still run.
    /// </summary>
    internal virtual void InternalBeginInit()
    {
      this.BeginInit();
    }

    internal virtual void InternalEndInit()
    {
      this.EndInit();
    }

    #endregion
  }
}
