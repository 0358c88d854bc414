/*
 * Abstract themable textbox control that owns one TextBoxArea child and hands it the text, fore
 * colour and keyboard decisions. Construction hooks child add/remove events, then creates the area
 * (or reuses the template's copy), then applies the default colour and size. Border style and text
 * padding are kept in the inherited property store. Each padding or style change pushes the result
 * of CalculatePadding into the area through UpdateDockedComponentsPosition. CreateParams and
 * PaintBorders turn the border style and theme name into native border bits or themed drawing, and
 * a custom controls collection keeps the area from being added twice or removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Xceed.UI;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
	[DesignerCategory( "Control" )]
	[Description("Represents an extensible and themable textbox control for Windows Forms.")]
	[ToolboxItem(false)]
	public abstract class WinTextBoxBase : WinButtonContainerControl, IKeyboardHandling
	{
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		[StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		protected WinTextBoxBase( Type callerType ) : base()
		{
			this.m_fullyUnlock = true;

			this.DefaultInitialize();
		}

		protected WinTextBoxBase() : base()
		{
			this.DefaultInitialize();
		}
	
		/// <summary>
		/// The handlers are hooked before the area is created, so adding the area in
		/// InitializeTextBoxArea already runs control_ControlAdded and hooks its mouse events.
		/// ResumeLayout(false) lifts the suspension without forcing a layout pass.
		/// </summary>
		private void DefaultInitialize()
		{
			this.ControlAdded += new ControlEventHandler( this.control_ControlAdded );
			this.ControlRemoved += new ControlEventHandler( this.control_ControlRemoved );

			this.SuspendLayout();

			this.InitializeTextBoxArea();

			this.Initialize();

			// Assigning base.BackColor skips this class's override, so m_backColorIsSet stays
			// false and the default colour is not serialized.
			base.BackColor = this.DefaultBackColor;
			this.Size = new Size( 216, 20 );
			this.TabStop = false;

			this.ResumeLayout( false );
		}

		/// <summary>
		/// This path does not call DefaultInitialize, so the ControlAdded/ControlRemoved hooks,
		/// default colour and size are not applied here. The area is found by the template's index,
		/// which assumes this.Controls lists children in the same order as the template; when the
		/// template has no area, a new one is created.
		/// </summary>
		protected WinTextBoxBase( WinTextBoxBase template ) : base( template )
		{
			this.Initialize();

			int index = template.Controls.IndexOf( template.m_textBoxArea );

			if( index >= 0 )
				this.m_textBoxArea = this.Controls[ index ] as TextBoxArea;
			else
				this.InitializeTextBoxArea();
		}

		#region Creation/Initialization/Cleanup Methods

		private void Initialize()
		{
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.ContainerControl, true );
		}

		/// <summary>
		/// Removes the same four handlers that control_ControlAdded attached. Delegate removal
		/// matches by target and method, so new delegate instances unhook the earlier ones.
		/// </summary>
		private void control_ControlRemoved( object sender, ControlEventArgs e )
		{
			Control control = e.Control;
			control.ControlAdded -= new ControlEventHandler( this.control_ControlAdded );
			control.ControlRemoved -= new ControlEventHandler( this.control_ControlRemoved );
			control.MouseEnter -= new EventHandler( this.control_MouseEnter );
			control.MouseLeave -= new EventHandler( this.control_MouseLeave );
		}

		/// <summary>
		/// Hooks the child's own ControlAdded/ControlRemoved as well, so descendants at any depth
		/// get the hover handlers when they are added.
		/// </summary>
		private void control_ControlAdded( object sender, ControlEventArgs e )
		{
			Control child = e.Control;
			child.ControlAdded += new ControlEventHandler( this.control_ControlAdded );
			child.ControlRemoved += new ControlEventHandler( this.control_ControlRemoved );
			child.MouseEnter += new EventHandler( this.control_MouseEnter );
			child.MouseLeave += new EventHandler( this.control_MouseLeave );
		}

		/// <summary>
		/// Any hover change in a child repaints, so the Hot flag in UIState is read again during
		/// painting.
		/// </summary>
		private void control_MouseLeave( object sender, EventArgs e )
		{
			this.InvalidateWindow();
		}

		private void control_MouseEnter( object sender, EventArgs e )
		{
			this.InvalidateWindow();
		}

		#endregion

		#region TextBoxArea Property

		/// <summary>
		/// Factory that derived controls override to supply their own area type; called once per
		/// InitializeTextBoxArea.
		/// </summary>
		protected virtual TextBoxArea CreateTextBoxArea()
		{
			return new TextBoxArea();
		}

		/// <summary>
		/// The field is assigned before UpdateDockedComponentsPosition, which skips a null area, so
		/// the area gets its padding before it joins the collection.
		/// </summary>
		internal virtual void InitializeTextBoxArea()
		{
			this.m_textBoxArea = this.CreateTextBoxArea();
			this.UpdateDockedComponentsPosition();

			this.Controls.Add( this.m_textBoxArea );
        }

		[Description( "The TextBoxArea responsible for the text area of the WinTextBoxBase control." )]
		[Category( "Data" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[ReadOnly(true)]
		[TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
		public TextBoxArea TextBoxArea
		{
			get
			{
				return this.m_textBoxArea;
			}
		}

		#endregion

		#region AutoScroll Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override bool AutoScroll
		{
			get
			{
				return base.AutoScroll;
			}
			set
			{
				base.AutoScroll = value;
			}
		}

		#endregion

		#region AutoScrollPosition Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Point AutoScrollPosition
		{
			get
			{
				return base.AutoScrollPosition;
			}
			set
			{
				base.AutoScrollPosition = value;
			}
		}

		#endregion

		#region SetAutoScrollMargin Method

		[EditorBrowsable( EditorBrowsableState.Never )]
		public void SetAutoScrollMargin( int x, int y )
		{
			base.SetAutoScrollMargin( x, y );
		}

		#endregion

		#region AutoScrollMargin Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Size AutoScrollMargin
		{
			get
			{
				return base.AutoScrollMargin;
			}
			set
			{
				base.AutoScrollMargin = value;
			}
		}

		#endregion

		#region AutoScrollMinSize Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Size AutoScrollMinSize
		{
			get
			{
				return base.AutoScrollMinSize;
			}
			set
			{
				base.AutoScrollMinSize = value;
			}
		}

		#endregion

		#region BackColor Property

		protected virtual Color DefaultBackColor
		{
      get
      {
				return SystemColors.Window;
      }
    }

		/// <summary>
		/// Color.Empty means "reset": the flag clears and DefaultBackColor is applied. Otherwise
		/// the colour is marked as set. When it equals the current colour, BackColorChanged is
		/// raised here explicitly, so marking the default Window colour as explicit still notifies
		/// listeners once. Both branches end by repainting.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
        if( value == Color.Empty )
        {
          this.m_backColorIsSet = false;
          base.BackColor = this.DefaultBackColor;
        }
        else
				{
					bool colorChanged = !value.Equals( base.BackColor );

					// We do not have any work to do if the value set is the same as the current
					// one, and the color has already been set.
					if( ! colorChanged && this.m_backColorIsSet )
						return;

					this.m_backColorIsSet = true;
					base.BackColor = value;

					if( ! colorChanged )
						this.OnBackColorChanged( EventArgs.Empty );
				}

        this.InvalidateWindow();
			}
		}

    /// <summary>
    /// Goes through the setter with Color.Empty, so the flag clears and the default colour is
    /// restored.
    /// </summary>
    public override void ResetBackColor()
    {
      this.BackColor = Color.Empty;
    }

    /// <summary>
    /// Only a colour assigned explicitly through the setter is serialized.
    /// </summary>
    internal bool ShouldSerializeBackColor()
    {
      return m_backColorIsSet;
    }
		#endregion

		#region BackgroundImage Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				// Any assignment throws NotSupportedException; the getter still returns the base
				// value.
				throw new NotSupportedException( "Cannot set the background image on a " + this.GetType().ToString() + ".");
			}
		}

		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public event EventHandler BackgroundImageChanged
		{
			add
			{
				base.BackgroundImageChanged += value;
			}
			remove
			{
				base.BackgroundImageChanged -= value;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override void OnBackgroundImageChanged( EventArgs e )
		{
			base.OnBackgroundImageChanged( e );
		}

		#endregion

		#region BorderStyle Property

    /// <summary>
    /// Compared against the virtual default, so a derived class with another default serializes
    /// against its own value.
    /// </summary>
    private bool ShouldSerializeBorderStyle()
    {
      return !( this.BorderStyle == this.DefaultBorderStyle );
    }

    protected virtual EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return EnhancedBorderStyle.UIStyle;
      }
    }

    public void ResetBorderStyle()
    {
      this.BorderStyle = this.DefaultBorderStyle;
    }

	  [Description( "The border style of the textbox." )]
		[Category( "Appearance" )]
    public EnhancedBorderStyle BorderStyle
		{
			// With no stored value, the getter returns the virtual default (UIStyle here).
			get
			{
        if( this.IsPropertyDefined( WinTextBoxBase.BorderStyleKey ) )
          return ( EnhancedBorderStyle )this.GetPropertyValue( WinTextBoxBase.BorderStyleKey );
        
        return this.DefaultBorderStyle;
			}
			set
			{
				// A first assignment stores the value even when it equals the default, and raises
				// the event.
				if( this.IsPropertyDefined( WinTextBoxBase.BorderStyleKey ) && ( EnhancedBorderStyle )this.GetPropertyValue( WinTextBoxBase.BorderStyleKey ) == value )
					return;

        this.Properties[ WinTextBoxBase.BorderStyleKey ] = value;

				// UpdateStyles re-reads CreateParams before listeners hear of the change, and
				// through OnStyleChanged it recomputes the area padding, which depends on the
				// border style.
				this.UpdateStyles();
				this.OnBorderStyleChanged( EventArgs.Empty );
			}
		}

		[Description( "Raised when the value of the BorderStyle property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler BorderStyleChanged
		{
			add
			{
				this.Events.AddHandler( WinTextBoxBase.BorderStyleChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinTextBoxBase.BorderStyleChangedEventKey, value );
			}
		}

		/// <summary>
		/// Lets other code in the assembly raise BorderStyleChanged through the protected virtual,
		/// so overrides still run.
		/// </summary>
		internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
		{
			this.OnBorderStyleChanged( e );
		}

		protected virtual void OnBorderStyleChanged( EventArgs e )
		{
			this.RaiseEvent( WinTextBoxBase.BorderStyleChangedEventKey, e );
		}

		#endregion
  
		#region ContextMenu Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override ContextMenu ContextMenu
		{
			get
			{
				return base.ContextMenu;
			}
			set
			{
				base.ContextMenu = value;
			}
		}

		#endregion

		#region ForeColor Property

		/// <summary>
		/// The colour lives on the area. Before the area exists, the getter returns Color.Empty and
		/// the setter does nothing. A change is copied to base as well, raises ForeColorChanged and
		/// invalidates child controls too.
		/// </summary>
		public override Color ForeColor
		{
			get
			{
				if( m_textBoxArea == null )
					return Color.Empty;
				else
					return m_textBoxArea.ForeColor;
			}
			set
			{
				if( m_textBoxArea == null )
					return;

				if( m_textBoxArea.ForeColor != value )
				{
					m_textBoxArea.ForeColor = value;
					base.ForeColor = value;
					this.OnForeColorChanged( EventArgs.Empty );
					this.Invalidate( true );
				}
			}
		}

		#endregion

		#region PreferredHeight Property

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int PreferredHeight
		{
			get
			{
				// The cast shows that TextBoxArea derives from TextBoxBase; the height is the
				// area's own preferred height.
				return ( ( TextBoxBase )this.m_textBoxArea ).PreferredHeight;
			}
		}

		#endregion
		/// <summary>
		/// Matches the size DefaultInitialize applies.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size( 216, 20 );
			}
		}

		#region ResetText Method

		[EditorBrowsable( EditorBrowsableState.Never )]
		public void ResetText()
		{
			base.ResetText();
		}

		#endregion

		#region Text Property

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[RefreshProperties( RefreshProperties.Repaint )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override string Text
		{
			// Text is stored only in the area. Before it exists, reads give an empty string and
			// writes are dropped.
			get
			{
				if( m_textBoxArea == null )
					return string.Empty;

				return m_textBoxArea.Text;
			}
			set
			{
				if( m_textBoxArea == null )
					return;

				m_textBoxArea.Text = value;
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public event EventHandler TextChanged
		{
			add
			{
				base.TextChanged += value;
			}
			remove
			{
				base.TextChanged -= value;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );
		}

		/// <summary>
		/// Lets code in the assembly raise TextChanged without going through the overridable
		/// OnTextChanged.
		/// </summary>
		internal void InternalOnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );
		}

		#endregion

		#region TabStop Property

		/// <summary>
		/// The default of false matches the value DefaultInitialize assigns.
		/// </summary>
		[DefaultValue( false )]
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

		protected bool DefaultTabStop
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region TextPadding Property

		[Description( "The Text's padding." )]
		[Category( "Appearance" )]
    public Margins TextPadding
		{
			get
			{
        if( this.IsPropertyDefined( WinTextBoxBase.TextPaddingPropertyKey ) )
          return ( Margins )this.GetPropertyValue( WinTextBoxBase.TextPaddingPropertyKey );
        
        return this.DefaultTextPadding;
			}
			set
			{
        // Setting the default clears any stored value instead of storing it.
        // ShouldSerializeTextPadding then stays false, and the padding keeps following later
        // border or theme changes; for example, on FixedSingle, setting Margins(1) resets.
        if( value == this.DefaultTextPadding )
        {
          this.ResetTextPadding();
          return;
        }

				if( this.IsPropertyDefined( WinTextBoxBase.TextPaddingPropertyKey ) && ( Margins )this.GetPropertyValue( WinTextBoxBase.TextPaddingPropertyKey ) == value )
					return;

				// After storing, the area's padding is updated before listeners are notified.
				this.Properties[ WinTextBoxBase.TextPaddingPropertyKey ] = value;

				this.UpdateDockedComponentsPosition();
				this.OnTextPaddingChanged( EventArgs.Empty );
			}
		}

    /// <summary>
    /// Derived from the current border style and theme, so it changes whenever either changes.
    /// </summary>
    protected virtual Margins DefaultTextPadding
    {
      get
      {
        return WinTextBoxBase.GetDefaultTextPadding( this.BorderStyle, this.Theme );
      }
    }
    
    /// <summary>
    /// Does nothing, not even raise the event, when no value is stored.
    /// </summary>
    public void ResetTextPadding()
    {
      if( this.IsPropertyDefined( WinTextBoxBase.TextPaddingPropertyKey ) )
      {
        this.RemovePropertyValue( WinTextBoxBase.TextPaddingPropertyKey );
        
				this.UpdateDockedComponentsPosition();
				this.OnTextPaddingChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeTextPadding()
    {
      return this.IsPropertyDefined( WinTextBoxBase.TextPaddingPropertyKey );
    }

		[Description( "Raised when the value of the TextPadding property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler TextPaddingChanged
		{
			add
			{
				this.Events.AddHandler( WinTextBoxBase.TextPaddingChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinTextBoxBase.TextPaddingChangedEventKey, value );
			}
		}

		protected virtual void OnTextPaddingChanged( EventArgs e )
		{
			this.RaiseEvent( WinTextBoxBase.TextPaddingChangedEventKey, EventArgs.Empty );
		}

		#endregion

		/// <summary>
		/// Does nothing before the handle exists. It converts the display rectangle to the parent's
		/// client coordinates and invalidates that region, children included, so the parent redraws
		/// behind the border. It then refreshes the window styles.
		/// </summary>
		internal void InvalidateWindow()
		{
			if( this.IsHandleCreated )
			{
				Control parent = this.Parent;
				if( parent != null )
					parent.Invalidate( parent.RectangleToClient( this.RectangleToScreen( this.DisplayRectangle ) ), true );

				this.UpdateStyles();
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		public static Margins GetDefaultBorders( EnhancedBorderStyle borderStyle, Theme theme )
		{
			// Border width per style: Fixed3D 2, FixedSingle 1, None 0. UIStyle gives 1, or 2 when
			// the theme name contains "Classic". Any other value gives Margins.Empty.
			switch( borderStyle )
			{
				case EnhancedBorderStyle.Fixed3D:
				{
					return new Margins( 2 );
				}
				case EnhancedBorderStyle.FixedSingle:
				{
					return new Margins( 1 );
				}
				case EnhancedBorderStyle.None:
				{
					return new Margins( 0 );
				}
        case EnhancedBorderStyle.UIStyle:
        {
          if( theme.Name.IndexOf( "Classic" ) < 0 )
            return new Margins( 1 );
          
          return new Margins( 2 );
        }
        default:
        {
          return Margins.Empty;
        }
			}
    }

		[EditorBrowsable( EditorBrowsableState.Never )]
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		public static Margins GetDefaultTextPadding( EnhancedBorderStyle borderStyle, Theme theme )
		{
			// UIStyle is the reverse of GetDefaultBorders: 2 on non-Classic themes, 1 on Classic.
			// Border plus padding is therefore 3 either way, the same as Fixed3D (2 + 1), while
			// FixedSingle totals 2.
			switch( borderStyle )
			{
				case EnhancedBorderStyle.Fixed3D:
				{
					return new Margins( 1 );
				}
				case EnhancedBorderStyle.FixedSingle:
				{
					return new Margins( 1 );
				}
				case EnhancedBorderStyle.None:
				{
					return new Margins( 0 );
				}
        case EnhancedBorderStyle.UIStyle:
        {
          if( theme.Name.IndexOf( "Classic" ) < 0 )
            return new Margins( 2 );
          
          return new Margins( 1 );
        }
        default:
        {
          return Margins.Empty;
        }
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		public Margins GetBorders()
		{
			return WinTextBoxBase.GetDefaultBorders( this.BorderStyle, this.Theme );
		}

		/// <summary>
		/// Installs the collection that guards the TextBoxArea against re-adding and removal.
		/// </summary>
		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new WinTextBoxControlCollection(this);
		}
    
    protected override void OnStyleChanged( EventArgs e )
    {
			// Padding is recomputed before base raises StyleChanged, so handlers see the new
			// padding.
			this.UpdateDockedComponentsPosition();
			base.OnStyleChanged( e );
    }
 
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
        
        // Both border bits are cleared first, so exactly one ends up set. Fixed3D, or UIStyle on a
        // Classic theme, gets the sunken client edge. FixedSingle, or UIStyle elsewhere, gets the
        // thin WS_BORDER. None leaves whatever base produced.
        if ( this.BorderStyle == EnhancedBorderStyle.Fixed3D || ( this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) >= 0 ) )
				{
					cp.ExStyle &= ~NativeWin32Consts.WS_EX_CLIENTEDGE;
					cp.Style &= (int)~NativeWin32Consts.WS_BORDER;

					cp.ExStyle |= NativeWin32Consts.WS_EX_CLIENTEDGE;
				}
				else if( this.BorderStyle == EnhancedBorderStyle.FixedSingle || ( this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) < 0 ) )
				{
					cp.ExStyle &= ~NativeWin32Consts.WS_EX_CLIENTEDGE;
					cp.Style &= (int)~NativeWin32Consts.WS_BORDER;

					cp.Style |= (int)NativeWin32Consts.WS_BORDER;
				}

				return cp;
			}
    }
		
		/// <summary>
		/// GetWindowRect gives screen coordinates, which are turned into a zero-origin rectangle of
		/// the whole window size. Only UIStyle on a non-Classic theme is drawn. Themes whose name
		/// contains "Vista" first get the parent background painted through the EDIT visual-style
		/// element. A disabled control is drawn with SystemColors.Control as its back colour.
		/// </summary>
		protected virtual void PaintBorders( PaintEventArgs e )
		{
			User32.RECT rect = new User32.RECT();
			if( ! User32.GetWindowRect( this.Handle, out rect ) )
				return;

      Rectangle bounds = new Rectangle( 0, 0, rect.right - rect.left, rect.bottom - rect.top );
      
      if( this.BorderStyle != EnhancedBorderStyle.UIStyle )
        return;

      if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
        return;
      
      if( this.Theme.Name.IndexOf( "Vista" ) >= 0 )
        new System.Windows.Forms.VisualStyles.VisualStyleRenderer( "EDIT", 6, 1 ).DrawParentBackground( e.Graphics, bounds, this );
      
      if( this.Enabled )
  			( ( IThemed )this ).Theme.PaintTextBoxBorders( e.Graphics, bounds, this.UIState, this.ForeColor, this.BackColor, 1d );
      else
  			( ( IThemed )this ).Theme.PaintTextBoxBorders( e.Graphics, bounds, this.UIState, this.ForeColor, SystemColors.Control, 1d );
    }
	
		protected override void OnGotFocus( EventArgs e )
		{
			// Selection happens before base raises GotFocus, so GotFocus handlers already see the
			// text selected.
			if( m_textBoxArea.SelectOnFocus )
				m_textBoxArea.SelectAll();

			base.OnGotFocus( e );
		}

		/// <summary>
		/// Before the area exists, base decides; afterwards the area's IKeyboardHandling
		/// implementation classifies the character. IsInputKey below does the same for keys.
		/// </summary>
		protected override bool IsInputChar( char charCode )
		{
			if( m_textBoxArea == null )
				return base.IsInputChar( charCode );

			return ((IKeyboardHandling)m_textBoxArea).IsInputChar( charCode );
		}

		protected override bool IsInputKey( Keys keyData )
		{
			if( m_textBoxArea == null )
				return base.IsInputKey( keyData );

			return ((IKeyboardHandling)m_textBoxArea).IsInputKey( keyData );
		}

		internal TextBoxUIState UIState
		{
			get
			{
				// Builds bit flags. Fixed3D falls through to UIStyle, so both get Flat on Classic
				// themes and ThreeDimensional otherwise. For example, UIStyle on a non-Classic
				// theme, focused, with the mouse over it, yields ThreeDimensional | Focused | Hot.
				int state = 0;

				switch( this.BorderStyle )
				{
					case EnhancedBorderStyle.Fixed3D:
					case EnhancedBorderStyle.UIStyle:
						if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
							state |= TextBoxUIState.Flat;
						else
							state |= TextBoxUIState.ThreeDimensional;
						break;
					case EnhancedBorderStyle.FixedSingle:
						state |= TextBoxUIState.Flat;
						break;
					case EnhancedBorderStyle.None:
						break;
				}

				if( ! this.Enabled )
					state |= TextBoxUIState.Disabled;

				if( this.TextBoxArea.ReadOnly )
					state |= TextBoxUIState.ReadOnly;

				if( this.TextBoxArea.Focused )
					state |= TextBoxUIState.Focused;

				// Hot is tested against the static cursor position and the display rectangle in
				// screen coordinates.
				if( this.RectangleToScreen( this.DisplayRectangle ).Contains( MousePosition ) )
					state |= TextBoxUIState.Hot;

				return new TextBoxUIState( state );
			}
		}

		internal override bool CanDockingBeManagedForControl( Control control )
		{
			// The area is kept out of base-managed docking.
			return base.CanDockingBeManagedForControl( control ) && !( control is TextBoxArea );
		}

		/// <summary>
		/// Returns false, leaving the caller to paint, when there is no device context or the style
		/// is not UIStyle on a non-Classic theme.
		/// </summary>
		private bool PaintBordersCore( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
		{
			if( hdc == IntPtr.Zero )
				return false;

			if( this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) < 0 )
			{
				using( Graphics graphics = Graphics.FromHdc( hdc ) )
				{
					User32.RECT rect = new User32.RECT();
					if( ! User32.GetWindowRect( hWnd, out rect ) )
						return false;

					Rectangle bounds = new Rectangle( 0, 0, rect.right - rect.left, rect.bottom - rect.top );
					// Clipping out the rectangle shrunk by one pixel leaves only a 1-pixel frame;
					// for a 216x20 window, (1,1,214,18) is excluded.
					graphics.SetClip( Rectangle.Inflate( bounds, -1, -1 ), CombineMode.Exclude );

					this.PaintBorders( new PaintEventArgs( graphics, bounds ) );

					return true;
				}
			}
			else
				return false;
		}

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    protected void UpdateDockedComponentsPosition()
    {
      // Runs from initialization, padding changes and style changes; it skips the assignment while
      // there is no area yet.
      Margins padding = this.CalculatePadding();

      if( this.m_textBoxArea != null )
        this.m_textBoxArea.Padding = padding;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    protected virtual Margins CalculatePadding()
    {
      return this.TextPadding;
    }

		#region Licensing

		/// <summary>
		/// Returns early when m_fullyUnlock was set by the Type constructor; otherwise defers to
		/// Licenser. The overload below does the same for a single feature.
		/// </summary>
		internal void VerifyLicense()
		{
			if( this.m_fullyUnlock == true )
			{
				return;
			}

			Licenser.VerifyLicense();
		}

		internal void VerifyLicense( FeatureID featureID )
		{
			if( this.m_fullyUnlock == true )
			{
				return;
			}
			
			Licenser.VerifyLicense( featureID );
		}

		#endregion

    /// <summary>
    /// Add silently ignores an area this control already owns. Remove throws for that area, so the
    /// control always keeps its TextBoxArea once it is added.
    /// </summary>
    internal class WinTextBoxControlCollection : Control.ControlCollection
    {
      Control m_owner;
    
      public WinTextBoxControlCollection( Control owner )
        : base( owner )
      {
        m_owner = owner;
      }

      public override void Add(Control value)
      {
				if( value is TextBoxArea && value.Parent == m_owner )
					return;

        base.Add(value);
      }

      public override void Remove(Control value)
      {
        // Special case for TextBoxArea
        if (value is TextBoxArea && (value.Parent == m_owner))
          throw new System.InvalidOperationException( "An attempt was made to remove a TextBoxArea." );
        base.Remove(value);
      }
    }

    /// <summary>
    /// Each key is a unique object instance used only by identity, either in Events or in the
    /// property store.
    /// </summary>
    private static readonly object BorderStyleChangedEventKey = new object();
    
		private static readonly object BorderStyleKey = new object();
		
		private static readonly object TextPaddingPropertyKey = new object();
		private static readonly object TextPaddingChangedEventKey = new object();

		/// <summary>
		/// True only after a non-empty colour is assigned through the BackColor setter.
		/// </summary>
		private bool m_backColorIsSet;
		/// <summary>
		/// Null until InitializeTextBoxArea runs or the template constructor finds the copied area.
		/// </summary>
		private TextBoxArea m_textBoxArea;
	
		[DllImport( "Gdi32.dll" )]
		private static extern IntPtr CreateRectRgn( int nLeftRect, int nTopRect, int nRightRect, int nBottomRect );
		[DllImport( "Gdi32.dll" )]
		private static extern int CombineRgn( IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode );
    
		// Used to lock the control if no appropriate license is present
		private bool m_fullyUnlock;
	}
}
