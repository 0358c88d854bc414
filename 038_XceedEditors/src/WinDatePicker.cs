/*
 * Implements a date-entry control on top of WinTextBox: the text area edits the date through a
 * digit mask, and a drop-down calendar offers another way to pick it. Value and the format
 * settings live in the control's property bag under static keys, and a missing entry means the
 * default. NullDate, MinValue and MaxValue are read and written on the drop-down calendar, so that
 * control must exist before they are used. m_dateMaskInfo holds the mask built from the active
 * edit provider and specifier; GetRawTextFromValue turns a date into the digit string that mask
 * expects, and SynchTextBoxArea pushes that string into the text area. Changing the edit format
 * rebuilds the mask and restores the old mask info if the text area rejects it, and each data
 * binding gets format and parse handlers that map null and DBNull to NullDate and NullDateString.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xceed.Utils;
using Xceed.Utils.Dates;

namespace Xceed.Editors
{
  /// <summary>
  /// Date editor whose text area is a DatePickerTextBoxArea and whose drop-down is a WinCalendar.
  /// It listens for user preference changes through a weak subscription so that locale changes can
  /// refresh the displayed text.
  /// </summary>
  [Designer( "Xceed.Editors.Design.WinDatePickerDesigner,Xceed.Editors.Design" )]
  [ToolboxItem( true )]
  [DefaultEvent( "ValueChanged" )]
  [DefaultProperty( "Value" )]
  [ToolboxBitmap( typeof( Xceed.Editors.WinDatePicker ) )]
  public class WinDatePicker : WinTextBox, IDisposable, IWeakUserPreferenceChangedEventListener
  {
    #region PUBLIC CONSTRUCTORS

    /// <summary>
    /// Hidden from editors, and guarded by link and inheritance strong-name identity demands, so
    /// only callers and subclasses signed with the matching key can use it. It takes the border
    /// style through the base constructor and skips the license check that the public constructors
    /// perform.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public WinDatePicker( Type callerType, EnhancedBorderStyle borderStyle, bool allowDropDown )
      : base( callerType, borderStyle )
    {
      Initialize( allowDropDown );
    }

    public WinDatePicker()
      : base()
    {
      // License verification runs only outside design mode, so the control can be placed on a form
      // in the designer without it.
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        this.VerifyLicense();
      }

      this.Initialize( true );
    }

    public WinDatePicker( bool allowDropDown )
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        this.VerifyLicense();
      }

      this.Initialize( allowDropDown );
    }

    public WinDatePicker( EnhancedBorderStyle borderStyle )
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        this.VerifyLicense();
      }

      this.Initialize( true );

      // Set after Initialize, so the border style passed in replaces whatever the base constructor
      // chose.
      this.BorderStyle = borderStyle;
    }

    public WinDatePicker( EnhancedBorderStyle borderStyle, bool allowDropDown )
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        this.VerifyLicense();
      }

      this.Initialize( allowDropDown );

      this.BorderStyle = borderStyle;
    }
		/// <summary>
		/// Used by Clone. Initialize is not called, so no new drop-down button or mask is built
		/// here; the mask info is taken from the template instead. The binding and preference hooks
		/// belong to each instance, so they are set up again for the copy.
		/// </summary>
		protected WinDatePicker( WinDatePicker template )
			: base( template )
		{
			this.InitializeEvents();

			this.m_dateMaskInfo = template.m_dateMaskInfo;
		}
		/// <summary>
		/// Builds the drop-down button, the mask and the first text, then hooks events. The mask
		/// info must exist before GetRawTextFromValue runs, because that method reads its year
		/// digits and date order. With nothing stored yet, Value here is DefaultValue, so the text
		/// starts out showing today's date.
		/// </summary>
		private void Initialize( bool allowDropDown )
    {
      this.AllowDropDown = allowDropDown;
      this.Size = new Size( 80, 20 );

      this.DropDownAllowFocus = false;

      //Create a new button that will be the DropDownButton
      WinButton button = new WinButton( this.GetType() );

      //Set the button default for a DropDownButton
      SetDropDownButtonDefaults( button );

      //Add it to the current SideButtons
      SideButtons.Add( button );

      // The button is placed in SideButtons and also registered as DropDownButton, so the base
      // control knows which side button opens the calendar.
      this.DropDownButton = button;

      this.m_dateMaskInfo = new DateMaskInfo( this.ActiveEditFormatProvider, this.ActiveEditFormatSpecifier );

      DatePickerTextBoxArea textBoxArea = this.TextBoxArea;

      string upperCaseRawText = GetRawTextFromValue( this.Value, this.m_dateMaskInfo );

      //Set the mask to fit the textBox
      if( textBoxArea.TrySetMaskAndRawText( this.m_dateMaskInfo.Mask, upperCaseRawText ) == false )
      {
        // A mask that cannot hold the raw text of the starting value leaves the control unusable,
        // so construction fails instead.
        throw new InvalidOperationException( "An error occurred while initializing the WinDatePicker control." );
      }

      textBoxArea.RefreshCurrentText();

			this.InitializeEvents();
		}

		/// <summary>
		/// Called by both Initialize and the template constructor. The collection hook lets each
		/// binding added later get the null-mapping Format and Parse handlers. The preference
		/// subscription is removed in Dispose.
		/// </summary>
		private void InitializeEvents()
		{
			// Needed for BindToObject
			this.DataBindings.CollectionChanged += new CollectionChangeEventHandler( DataBindings_CollectionChanged );

			//Register user preference changed
			WeakUserPreferenceChangedEventManager.Subscribe( this );
		}
    #endregion PUBLIC CONSTRUCTORS

    #region PUBLIC/INTERNAL PROPERTIES

    #region DropDownControlProperty PROPERTIES

    /// <summary>
    /// Typed view of the base drop-down control. The cast gives null if the drop-down is not a
    /// WinCalendar, and NullDate, MinValue, MaxValue and FirstMonth would then fail on it.
    /// </summary>
    [Description( "The WinCalendar associated with the date picker." )]
    [Category( "DropDown" )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [MergableProperty( false )]
    public WinCalendar DropDownControl
    {
      get
      {
        return base.DropDownControl as WinCalendar;
      }
    }

    //Use internal value since the set_DropDownControl must not be accessible
    protected override void SetDropDownControlCore( Control control )
    {
      // Blocks every outside route that goes through SetDropDownControlCore; the internal
      // SetDropDownControl below calls the base version directly, so only code in this assembly
      // can swap the calendar.
      throw new InvalidOperationException( "A DropDownControl cannot be assigned to a " + this.GetType().ToString() + "." );
    }

    internal void SetDropDownControl( Control control )
    {
      //Call normal method to raise events
      base.SetDropDownControlCore( control );
    }

    /// <summary>
    /// The default drop-down, used when no other control has been assigned.
    /// </summary>
    protected override Control CreateDefaultDropDownControl()
    {
      return new DropDownCalendar();
    }

		/// <summary>
		/// Pushes the current Value into the new calendar before listeners hear of the change, so
		/// they see a calendar already in step with the picker.
		/// </summary>
		protected override void OnDropDownControlChanged( EventArgs e )
		{
			TextBoxArea.SynchDropDownValue( this.Value );

			base.OnDropDownControlChanged( e );
		}

		#endregion DropDownControlProperty PROPERTIES


		#region Value PROPERTY

		/// <summary>
		/// Raises ValueChanged through the keyed event list; called by SetValueCore and
		/// ResetValueCore only when the stored value actually changes.
		/// </summary>
		protected virtual void OnValueChanged( EventArgs e )
		{
			base.RaiseEvent( WinDatePicker.ValueChangedEventKey, e );
		}

		[Description( "Raised when the value of the Value property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler ValueChanged
		{
			add
			{
				this.Events.AddHandler( WinDatePicker.ValueChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinDatePicker.ValueChangedEventKey, value );
			}
		}

		/// <summary>
		/// The value is serialized only while the property bag holds an entry. SetValueCore removes
		/// the entry whenever the value equals DefaultValue, so a value equal to the default is
		/// never written out.
		/// </summary>
		private bool ShouldSerializeValue()
		{
			return base.IsPropertyDefined( ValuePropertyKey );
		}

		/// <summary>
		/// The value reported while none is stored. The base version reads DateTime.Today each
		/// time, so an unset picker follows the current day.
		/// </summary>
		protected virtual DateTime DefaultValue
		{
			get
			{
				return DateTime.Today;
			}
		}

		[Description( "The datetime value assigned to the date picker." )]
		[Category( "Data" )]
		[Bindable( true )]
    [Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
		public DateTime Value
		{
			// A missing bag entry means "use the default", so this getter never returns an unset
			// state; it falls back to DefaultValue.
			get
			{
				object ret = base.Properties[ WinDatePicker.ValuePropertyKey ];

				if( ret != null )
				{
					return ( DateTime )ret;
				}

				return this.DefaultValue;
			}
			set
			{
				// NullDate is let through even when it lies outside MinValue..MaxValue, because it
				// marks the empty state rather than a real date.
				if( value != this.NullDate )
				{
					if( value < this.MinValue )
					{
						throw new ArgumentOutOfRangeException( "value", value, "Value must be greater than or equal to MinValue." );
					}

					if( value > this.MaxValue )
					{
						throw new ArgumentOutOfRangeException( "value", value, "Value must be less than or equal to MaxValue." );
					}
				}

				// The text area can be null while the base class is still building it, hence the
				// null checks below.
				DatePickerTextBoxArea textBoxArea = this.TextBoxArea;

				if( textBoxArea != null )
					textBoxArea.PreventModifiedAffectation = true;

				// The flag is lowered in finally, so an exception from SetValueCore or from a
				// ValueChanged handler cannot leave it raised. Modified is cleared only after a
				// successful set, because a value set from code is not a user edit.
				try
				{
					this.SetValueCore( value, true );

					if( textBoxArea != null )
						textBoxArea.Modified = false;
				}
				finally
				{
					if( textBoxArea != null )
						textBoxArea.PreventModifiedAffectation = false;
				}
			}
		}

    /// <summary>
    /// Shared by the Value setter and other internal callers. There are three cases: a value equal
    /// to the default clears the stored entry; a value equal to the current one changes nothing but
    /// may resync the text; any other value is stored, the text and calendar are updated, and
    /// ValueChanged is raised. For example, with nothing stored, assigning DateTime.Today goes to
    /// ResetValueCore, which finds no entry and returns without raising the event.
    /// </summary>
    internal void SetValueCore( DateTime value, bool synchTextBoxArea )
    {
      if( DateTime.Equals( value, this.DefaultValue ) )
      {
        this.ResetValueCore( synchTextBoxArea );
      }
      else if( DateTime.Equals( value, this.Value ) )
      {
				// The value did not change, but the text may still be out of step after a partial
				// edit, so it is rebuilt from Value.
				if( synchTextBoxArea )
				{
					//Validate if TextBoxArea is synch with the Value
					this.SynchTextBoxArea();
				}
			}
			else
			{
				// The value is stored before the text and calendar are synced, because both read
				// it back through Value.
				base.Properties[ WinDatePicker.ValuePropertyKey ] = value;

				if( synchTextBoxArea )
				{
					this.SynchTextBoxArea();
				}

				TextBoxArea.SynchDropDownValue( value );

				//Raise the event
				this.OnValueChanged( EventArgs.Empty );
			}
		}

    /// <summary>
    /// Clears the stored value so Value falls back to DefaultValue. Modified is cleared first,
    /// inside the same guarded block the setter uses, and the flag is lowered in finally whatever
    /// happens.
    /// </summary>
    public void ResetValue()
    {
			DatePickerTextBoxArea textBoxArea = this.TextBoxArea;
			textBoxArea.PreventModifiedAffectation = true;
			try
			{
				textBoxArea.Modified = false;
					
				this.ResetValueCore( true );
			}
			finally
			{
				textBoxArea.PreventModifiedAffectation = false;
			}
		}

    /// <summary>
    /// Does nothing, and raises no event, when no value is stored, so repeated resets are silent.
    /// </summary>
    private void ResetValueCore( bool synchTextBoxArea )
    {
      if( !base.IsPropertyDefined( WinDatePicker.ValuePropertyKey ) )
      {
        return;
      }

      base.RemovePropertyValue( WinDatePicker.ValuePropertyKey );

      if( synchTextBoxArea )
      {
        this.SynchTextBoxArea();
      }

      //Raise the event
      this.OnValueChanged( EventArgs.Empty );
    }

    #endregion

    #region NullDate PROPERTIES

    /// <summary>
    /// Serialization follows the calendar, because that is where NullDate is actually kept.
    /// </summary>
    private bool ShouldSerializeNullDate()
    {
      return this.DropDownControl.WouldSerializeNullDate();
    }

    /// <summary>
    /// Raises NullDateChanged. It is protected internal, so code elsewhere in this assembly can
    /// call it when the calendar's NullDate changes.
    /// </summary>
    protected internal virtual void OnNullDateChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.NullDateChangedEventKey, e );
    }

    [Description( "Raised when the value of the NullDate property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler NullDateChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.NullDateChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.NullDateChangedEventKey, value );
      }
    }

    /// <summary>
    /// The date that stands for "no value". GetRawTextFromValue turns it into empty text, and the
    /// binding handlers map it to DBNull and NullDateString.
    /// </summary>
    [Description( "The DateTime value assigned to the date picker when its Value is null (Nothing in Visual Basic)." )]
    [Category( "Data" )]
    [Bindable( false )]
    [Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public DateTime NullDate
    {
      get
      {
        return this.DropDownControl.NullDate;
      }
      set
      {
        this.DropDownControl.NullDate = value;
      }
    }

    public void ResetNullDate()
    {
      this.DropDownControl.ResetNullDate();
    }

    /// <summary>
    /// Base default of DateTime.MinValue for the null date. The actual NullDate is read from the
    /// calendar.
    /// </summary>
    protected virtual DateTime DefaultNullDate
    {
      get
      {
        return DateTime.MinValue;
      }
    }

		#endregion

		#region MinValue PROPERTIES

		/// <summary>
		/// Like NullDate, MinValue lives on the calendar, so the calendar decides whether it is
		/// serialized.
		/// </summary>
		private bool ShouldSerializeMinValue()
		{
			return this.DropDownControl.WouldSerializeMinValue();
		}

		protected virtual DateTime DefaultMinValue
		{
			get
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Protected internal so the calendar side in this assembly can raise it when its range
		/// changes.
		/// </summary>
		protected internal virtual void OnMinValueChanged( EventArgs e )
		{
			base.RaiseEvent( WinDatePicker.MinValueChangedEventKey, e );
		}

		[Description( "Raised when the value of the MinValue property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler MinValueChanged
		{
			add
			{
				this.Events.AddHandler( WinDatePicker.MinValueChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinDatePicker.MinValueChangedEventKey, value );
			}
		}

		/// <summary>
		/// Lower bound enforced by the Value setter. NullDate is exempt from the check.
		/// </summary>
		[Description( "The minimum datetime value that can be assigned to the date picker." )]
		[Category( "Behavior" )]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
		public DateTime MinValue
		{
			get
			{
				return this.DropDownControl.MinValue;
			}
			set
			{
				this.DropDownControl.MinValue = value;
			}
		}

    public void ResetMinValue()
    {
			this.DropDownControl.ResetMinValue();
		}

		#endregion MinValue PROPERTIES

		#region MaxValue PROPERTIES

		/// <summary>
		/// Serialization of MaxValue is decided by the calendar, which holds the value.
		/// </summary>
		private bool ShouldSerializeMaxValue()
		{
			return this.DropDownControl.WouldSerializeMaxValue();
		}

		protected virtual DateTime DefaultMaxValue
		{
			get
			{
				return DateTime.MaxValue;
			}
		}

		/// <summary>
		/// Protected internal, like OnMinValueChanged, so the range change can be raised from this
		/// assembly.
		/// </summary>
		protected internal virtual void OnMaxValueChanged( EventArgs e )
		{
			base.RaiseEvent( WinDatePicker.MaxValueChangedEventKey, e );
		}

		[Description( "Raised when the value of the MaxValue property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler MaxValueChanged
		{
			add
			{
				this.Events.AddHandler( WinDatePicker.MaxValueChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinDatePicker.MaxValueChangedEventKey, value );
			}
		}

		/// <summary>
		/// Upper bound enforced by the Value setter; the calendar holds the value.
		/// </summary>
		[Description( "The maximum datetim value that can be assigned to the date picker." )]
		[Category( "Behavior" )]
		[Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
		public DateTime MaxValue
		{
			get
			{
				return this.DropDownControl.MaxValue;
			}
			set
			{
				this.DropDownControl.MaxValue = value;
			}
		}

    public void ResetMaxValue()
    {
			this.DropDownControl.ResetMaxValue();
		}

		#endregion MaxValue PROPERTIES

		/// <summary>
		/// Matches the size that Initialize assigns, 80 by 20.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size( 80, 20 );
			}
		}

		/// <summary>
		/// Create a new DatePickerTextBoxArea
		/// </summary>
		protected override TextBoxArea CreateTextBoxArea()
		{
			return new DatePickerTextBoxArea();
		}
		
		/// <summary>
		/// The TextBoxArea property casts with "as", so an area of any other type reads as null
		/// here and is rejected at once, before any member dereferences it.
		/// </summary>
		internal override void InitializeTextBoxArea()
		{
			base.InitializeTextBoxArea();

			if( this.TextBoxArea == null )
			{
				throw new InvalidOperationException( "CreateTextBoxArea must return an instance, or child of, DatePickerTextBoxArea." );
			}
		}

    [Description( "The DatePickerTextBoxArea responsible for the text area of the WinDatePicker control." )]
		[Category( "Data" )]
		[ReadOnly( true )]
		[TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public DatePickerTextBoxArea TextBoxArea
    {
      get
      {
        return base.TextBoxArea as DatePickerTextBoxArea;
      }
    }

    /// <summary>
    /// The getter returns null when nothing is stored. ActiveDisplayFormatProvider then resolves
    /// that null to the current culture's format info.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( null )]
    public DateTimeFormatInfo DisplayFormatProvider
    {
      get
      {
        if( base.IsPropertyDefined( WinDatePicker.DisplayFormatProviderPropertyKey ) )
        {
          return base.GetPropertyValue( WinDatePicker.DisplayFormatProviderPropertyKey ) as DateTimeFormatInfo;
        }

        return this.DefaultDisplayFormatProvider;
      }
      set
      {
        // Assigning the default, which is null in the base class, is treated as a reset, so the
        // default never gets stored in the bag.
        if( value == this.DefaultDisplayFormatProvider )
        {
          this.ResetDisplayFormatProvider();
          return;
        }

        // Assigning the provider already stored is a no-op, so no refresh runs and no event is
        // raised.
        if( value.Equals( base.GetPropertyValue( WinDatePicker.DisplayFormatProviderPropertyKey ) ) )
        {
          return;
        }

        // Only the displayed text is refreshed. Unlike the edit provider, no mask is rebuilt,
        // since the display format does not shape the mask.
        base.Properties[ WinDatePicker.DisplayFormatProviderPropertyKey ] = value;

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnDisplayFormatProviderChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Removing the entry makes the getter fall back to the default. The text is refreshed and the
    /// event raised only if something was actually removed.
    /// </summary>
    public void ResetDisplayFormatProvider()
    {
      if( !base.IsPropertyDefined( WinDatePicker.DisplayFormatProviderPropertyKey ) )
      {
        return;
      }

      base.RemovePropertyValue( WinDatePicker.DisplayFormatProviderPropertyKey );

      //Refresh the CurrentText for visual update
      this.TextBoxArea.RefreshCurrentText();

      //Notify the DateControl
      this.OnDisplayFormatProviderChanged( EventArgs.Empty );
    }

    protected virtual DateTimeFormatInfo DefaultDisplayFormatProvider
    {
      get
      {
        return null;
      }
    }

    private bool ShouldSerializeDisplayFormatProvider()
    {
      return base.IsPropertyDefined( WinDatePicker.DisplayFormatProviderPropertyKey );
    }

    [Description( "Raised when the value of the DisplayFormatProvider property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DisplayFormatProviderChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.DisplayFormatProviderChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.DisplayFormatProviderChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises DisplayFormatProviderChanged; it is called only after the stored provider and the
    /// shown text have been updated.
    /// </summary>
    protected virtual void OnDisplayFormatProviderChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.DisplayFormatProviderChangedEventKey, e );
    }

    [Category( "Appearance" )]
    [Description( "The format specifier that will be used to display the date picker's Value." )]
    [TypeConverter( "Xceed.Editors.Design.DateFormatSpecifierConverter,Xceed.Editors.Design" )]
    [DefaultValue( "" )]
    [Localizable( true )]
    public string DisplayFormatSpecifier
    {
      get
      {
        // Use GetPropertyValue here because we don't want to go back to default
        // if the user has set WinDatePicker.ResetDisplayFormatSpecifier.
        object ret = base.GetPropertyValue( WinDatePicker.DisplayFormatSpecifierPropertyKey );

        if( ret != null )
        {
          return ( string )ret;
        }

        //If null return a valid empty string, and the DropDownControl will use the active format specifier instead
        return string.Empty;
      }
      set
      {
        // Null and empty both mean "no specifier", so they reset rather than store an empty
        // string.
        if( value == null || value.Equals( string.Empty ) )
        {
          this.ResetDisplayFormatSpecifier();
          return;
        }

        if( value.Equals( base.GetPropertyValue( WinDatePicker.DisplayFormatSpecifierPropertyKey ) ) )
        {
          return;
        }

        // Stored as given and not checked against a mask; ActiveDisplayFormatSpecifier uses it
        // whenever it is non-empty.
        base.Properties[ WinDatePicker.DisplayFormatSpecifierPropertyKey ] = value;

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnDisplayFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Once the entry is removed, the display falls back to the short date pattern of the active
    /// display provider.
    /// </summary>
    public void ResetDisplayFormatSpecifier()
    {
      if( !base.IsPropertyDefined( WinDatePicker.DisplayFormatSpecifierPropertyKey ) )
      {
        return;
      }

      base.RemovePropertyValue( WinDatePicker.DisplayFormatSpecifierPropertyKey );

      //Refresh the CurrentText for visual update
      this.TextBoxArea.RefreshCurrentText();

      //Notify the DateControl
      this.OnDisplayFormatSpecifierChanged( EventArgs.Empty );
    }

    [Description( "Raised when the value of the DisplayFormatSpecifier property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DisplayFormatSpecifierChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.DisplayFormatSpecifierChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.DisplayFormatSpecifierChangedEventKey, value );
      }
    }

    protected virtual void OnDisplayFormatSpecifierChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.DisplayFormatSpecifierChangedEventKey, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( null )]
    public DateTimeFormatInfo EditFormatProvider
    {
      // Returns null rather than DefaultEditFormatProvider when nothing is stored.
      // ActiveEditFormatProvider turns null into the current culture's format info.
      get
      {
        if( base.IsPropertyDefined( WinDatePicker.EditFormatProviderPropertyKey ) )
        {
          return base.GetPropertyValue( WinDatePicker.EditFormatProviderPropertyKey ) as DateTimeFormatInfo;
        }

        return null;
      }
      set
      {
        // Null, the base default, resets. Any other value must survive the mask rebuild below
        // before it is stored.
        if( value == this.DefaultEditFormatProvider )
        {
          this.ResetEditFormatProvider();
          return;
        }

        if( value.Equals( base.GetPropertyValue( WinDatePicker.EditFormatProviderPropertyKey ) ) )
        {
          return;
        }

        //Try to create a valid DateMaskInfo with this EditFormatProvider
        DateMaskInfo newDateMaskInfo = default( DateMaskInfo );
        // With no edit specifier set, the mask is built from the new provider's own short date
        // pattern. Any failure is rethrown as ArgumentException with the original as inner
        // exception, before any state has changed.
        try
        {
          string specifier = this.EditFormatSpecifier;

          if( specifier == null || specifier == string.Empty )
          {
            specifier = DateMaskInfo.GetShortDateFormatSpecifier( value );
          }

          newDateMaskInfo = new DateMaskInfo( value, specifier );
        }
        catch( Exception ex )
        {
          throw new ArgumentException( "The EditFormatProvider cannot be parsed into a valid date mask.", "value", ex );
        }

        //Save the current dateMaskInfo in case we failed
        DateMaskInfo oldDateMaskInfo = m_dateMaskInfo;

        // The field is swapped before the text area is asked to take the new mask, and restored if
        // the area refuses. A failed set therefore leaves both the old mask info and the old
        // stored provider untouched.
        this.m_dateMaskInfo = newDateMaskInfo;

        //Get the raw text of the actual value
        string upperCaseRawText = GetRawTextFromValue( this.Value, newDateMaskInfo );

        if( this.TextBoxArea.TrySetMaskAndRawText( newDateMaskInfo.Mask, upperCaseRawText ) == false )
        {
          m_dateMaskInfo = oldDateMaskInfo;

          throw new ArgumentException( "Unable to convert the RawText to the specified EditFormatProvider.", "EditFormatProvider" );
        }

        // The provider is stored only after the text area has accepted the new mask and the
        // current value's digits.
        base.Properties[ WinDatePicker.EditFormatProviderPropertyKey ] = value;

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnEditFormatProviderChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Mirrors the setter, but rebuilds the mask from the default provider. Nothing happens if no
    /// provider was stored. A mask build failure is thrown as InvalidOperationException, because no
    /// argument was passed in.
    /// </summary>
    public void ResetEditFormatProvider()
    {
      if( base.IsPropertyDefined( WinDatePicker.EditFormatProviderPropertyKey ) )
      {
        //Try to create a valid DateMaskInfo with this EditFormatProvider
        DateMaskInfo newDateMaskInfo = default( DateMaskInfo );
        try
        {
          //Get default DateTimeFormatInfo it will be CultureInfo.CurrentCulture if the current thread CurrentCulture = InvariantCulture
          DateTimeFormatInfo defaultEditFormatProvider = DateTimeFormatInfo.GetInstance( this.DefaultEditFormatProvider );

          string specifier = this.EditFormatSpecifier;

          if( specifier == null || specifier == string.Empty )
          {
            // With no edit specifier set, the mask uses the short date pattern of the default
            // provider.
            specifier = DateMaskInfo.GetShortDateFormatSpecifier( defaultEditFormatProvider );
          }

          // Built from the resolved provider, not from ActiveEditFormatProvider, because the
          // stored provider is still in the bag at this point.
          newDateMaskInfo = new DateMaskInfo( defaultEditFormatProvider, specifier );
        }
        catch( Exception ex )
        {
          throw new InvalidOperationException( "The EditFormatProvider cannot be parsed into a valid date mask.", ex );
        }

        //Save the current dateMaskInfo in case we failed
        DateMaskInfo oldDateMaskInfo = m_dateMaskInfo;

        this.m_dateMaskInfo = newDateMaskInfo;

        //Get the raw text of the actual value
        string upperCaseRawText = GetRawTextFromValue( this.Value, newDateMaskInfo );

        // On rejection the mask info is restored and the stored provider stays, so the picker
        // keeps working with its previous edit format.
        if( this.TextBoxArea.TrySetMaskAndRawText( newDateMaskInfo.Mask, upperCaseRawText ) == false )
        {
          m_dateMaskInfo = oldDateMaskInfo;

          throw new ArgumentException( "Unable to convert the RawText to the default EditFormatProvider.", "EditFormatProvider" );
        }

        //Remove the EditFormatProvider
        base.RemovePropertyValue( WinDatePicker.EditFormatProviderPropertyKey );

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnEditFormatProviderChanged( EventArgs.Empty );
      }
    }

    protected virtual DateTimeFormatInfo DefaultEditFormatProvider
    {
      get
      {
        return null;
      }
    }


    [Description( "Raised when the value of the EditFormatProvider property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler EditFormatProviderChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.EditFormatProviderChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.EditFormatProviderChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises EditFormatProviderChanged after the mask, text and stored provider all agree.
    /// </summary>
    protected virtual void OnEditFormatProviderChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.EditFormatProviderChangedEventKey, e );
    }

    private bool ShouldSerializeEditFormatProvider()
    {
      return base.IsPropertyDefined( WinDatePicker.EditFormatProviderPropertyKey );
    }

    [Category( "Appearance" )]
    [Description( "The format specifier that will be used to edit the date picker's Value." )]
    [TypeConverter( "Xceed.Editors.Design.DateFormatSpecifierConverter,Xceed.Editors.Design" )]
    [Localizable( true )]
    [DefaultValue( "" )]
    public string EditFormatSpecifier
    {
      get
      {
        object ret = base.GetPropertyValue( WinDatePicker.EditFormatSpecifierPropertyKey );

        if( ret != null )
        {
          return ( string )ret;
        }

        //If null return a valid empty string, and the DropDownControl will use the active format specifier instead
        return string.Empty;
      }
      set
      {
        // Null and empty both go to the reset, which rebuilds the mask from the provider's default
        // pattern.
        if( value == null || value.Equals( string.Empty ) )
        {
          this.ResetEditFormatSpecifier();
          return;
        }

        if( value.Equals( base.GetPropertyValue( WinDatePicker.EditFormatSpecifierPropertyKey ) ) )
        {
          return;
        }

        //Try to create a valid DateMaskInfo with this EditFormatProvider
        DateMaskInfo newDateMaskInfo = default( DateMaskInfo );
        try
        {
          // The specifier is combined with the active edit provider, that is, the stored one or
          // the current culture's.
          newDateMaskInfo = new DateMaskInfo( this.ActiveEditFormatProvider, value );
        }
        catch( Exception ex )
        {
          throw new ArgumentException( "The EditFormatSpecifier cannot be parsed into a valid date mask.", "value", ex );
        }

        //Save the current dateMaskInfo in case we failed
        DateMaskInfo oldDateMaskInfo = m_dateMaskInfo;

        // Same swap-then-apply order as the provider setter: restore on rejection, and store the
        // specifier only after it has been accepted.
        this.m_dateMaskInfo = newDateMaskInfo;

        //Get the raw text of the actual value
        string upperCaseRawText = GetRawTextFromValue( this.Value, newDateMaskInfo );

        if( this.TextBoxArea.TrySetMaskAndRawText( newDateMaskInfo.Mask, upperCaseRawText ) == false )
        {
          m_dateMaskInfo = oldDateMaskInfo;

          throw new ArgumentException( "Unable to convert the RawText to the specified EditFormatSpecifier.", "EditFormatSpecifier" );
        }

        base.Properties[ WinDatePicker.EditFormatSpecifierPropertyKey ] = value;

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnEditFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Rebuilds the mask with an empty specifier for the active provider. It does nothing if no
    /// specifier was stored and throws InvalidOperationException when the mask cannot be built.
    /// </summary>
    public void ResetEditFormatSpecifier()
    {
      if( base.IsPropertyDefined( WinDatePicker.EditFormatSpecifierPropertyKey ) )
      {
        //Try to create a valid DateMaskInfo with this EditFormatProvider
        DateMaskInfo newDateMaskInfo = default( DateMaskInfo );
        try
        {
          newDateMaskInfo = new DateMaskInfo( this.ActiveEditFormatProvider, string.Empty );
        }
        catch( Exception ex )
        {
          throw new InvalidOperationException( "The EditFormatSpecifier cannot be parsed into a valid date mask.", ex );
        }

        //Save the current dateMaskInfo in case we failed
        DateMaskInfo oldDateMaskInfo = m_dateMaskInfo;

        // The field is replaced before the text area is tried and put back if the area rejects the
        // new mask.
        this.m_dateMaskInfo = newDateMaskInfo;

        //Get the raw text of the actual value
        string upperCaseRawText = GetRawTextFromValue( this.Value, newDateMaskInfo );

        if( this.TextBoxArea.TrySetMaskAndRawText( newDateMaskInfo.Mask, upperCaseRawText ) == false )
        {
          m_dateMaskInfo = oldDateMaskInfo;

          throw new ArgumentException( "Unable to convert the RawText to the default EditFormatSpecifier.", "EditFormatSpecifier" );
        }

        //Remove the EditFormatSpecifier
        base.RemovePropertyValue( WinDatePicker.EditFormatSpecifierPropertyKey );

        //Refresh the CurrentText for visual update
        this.TextBoxArea.RefreshCurrentText();

        //Notify the DateControl
        this.OnEditFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the EditFormatSpecifier property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler EditFormatSpecifierChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.EditFormatSpecifierChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.EditFormatSpecifierChangedEventKey, value );
      }
    }

    protected virtual void OnEditFormatSpecifierChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.EditFormatSpecifierChangedEventKey, e );
    }

    private bool ShouldSerializeEditFormatSpecifier()
    {
      return base.IsPropertyDefined( WinDatePicker.EditFormatSpecifierPropertyKey );
    }

    /// <summary>
    /// FirstMonth is serialized only while a value is stored; otherwise DefaultFirstMonth derives
    /// it from Value.
    /// </summary>
    private bool ShouldSerializeFirstMonth()
    {
      return this.IsPropertyDefined( WinDatePicker.FirstMonthPropertyKey );
    }

    /// <summary>
    /// Only the stored entry is removed here. The calendar gets the derived month the next time the
    /// drop-down opens, in OnDroppedDownChanged.
    /// </summary>
    public void ResetFirstMonth()
    {
      if( this.IsPropertyDefined( WinDatePicker.FirstMonthPropertyKey ) )
      {
        this.RemovePropertyValue( WinDatePicker.FirstMonthPropertyKey );

        this.OnFirstMonthChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Derived from Value, or from today when Value is NullDate, and moved back to the first of its
    /// month. A day of 17 gives AddDays(-16), which lands on day 1; the time of day is kept.
    /// </summary>
    protected virtual DateTime DefaultFirstMonth
    {
      get
      {
        DateTime dateTime = this.Value;
        if( dateTime == this.NullDate )
        {
          dateTime = DateTime.Today;
        }

        if( dateTime.Day > 0 )
          dateTime = dateTime.AddDays( -( dateTime.Day - 1 ) );

        return dateTime;
      }
    }

    [Description( "The first month displayed in the date picker when dropdown is opened." )]
    [Category( "Appearance" )]
    [Editor( "Xceed.Editors.Design.CalendarDateTypeUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public DateTime FirstMonth
    {
      // Falls back to DefaultFirstMonth, so an unset FirstMonth follows Value as it changes.
      get
      {
        object ret = base.Properties[ WinDatePicker.FirstMonthPropertyKey ];

        if( ret != null )
        {
          return ( DateTime )ret;
        }

        return this.DefaultFirstMonth;
      }
      set
      {
        // Normalised the same way as the default: day 9 of any month becomes day 1 of that month.
        if( value.Day > 0 )
          value = value.AddDays( -( value.Day - 1 ) );

        base.Properties[ WinDatePicker.FirstMonthPropertyKey ] = value;

        // Pushed to the calendar at once; it is also pushed again each time the drop-down opens.
        this.DropDownControl.FirstMonth = value;

        // Raised on every set, even when the normalised month equals the stored one.
        this.OnFirstMonthChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the FirstMonth property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler FirstMonthChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.FirstMonthChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.FirstMonthChangedEventKey, value );
      }
    }

    protected virtual void OnFirstMonthChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.FirstMonthChangedEventKey, e );
    }

    /// <summary>
    /// The text shown in place of NullDate. It is also what the binding Format and Parse handlers
    /// give when a string is asked for a null value.
    /// </summary>
    [Description( "The string displayed in the date picker when a null (Nothing in Visual Basic) is assigned to Value." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    public string NullDateString
    {
      get
      {
        object ret = base.GetPropertyValue( WinDatePicker.NullDateStringPropertyKey );

        if( ret != null )
        {
          return ( string )ret;
        }

        return this.DefaultNullDateString;
      }
      set
      {
        // Assigning the default text resets instead of storing it, so an explicit "(null)" is
        // never serialized.
        if( value == this.DefaultNullDateString )
        {
          this.ResetNullDateString();
          return;
        }

        if( value.Equals( base.GetPropertyValue( WinDatePicker.NullDateStringPropertyKey ) ) )
        {
          return;
        }

        // Stored first, because RefreshCurrentText reads this property to redraw a null value.
        base.Properties[ WinDatePicker.NullDateStringPropertyKey ] = value;

        //Refresh the RawText for visual update
        this.TextBoxArea.RefreshCurrentText();

        this.OnNullDateStringChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Resyncs the raw text from Value rather than just refreshing the current text, then raises
    /// the event. Nothing happens if no custom text was stored.
    /// </summary>
    public void ResetNullDateString()
    {
      if( this.IsPropertyDefined( WinDatePicker.NullDateStringPropertyKey ) )
      {
        this.RemovePropertyValue( WinDatePicker.NullDateStringPropertyKey );

        this.SynchTextBoxArea();

        this.OnNullDateStringChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the NullDateString property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler NullDateStringChanged
    {
      add
      {
        this.Events.AddHandler( WinDatePicker.NullDateStringChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinDatePicker.NullDateStringChangedEventKey, value );
      }
    }

    protected virtual void OnNullDateStringChanged( EventArgs e )
    {
      base.RaiseEvent( WinDatePicker.NullDateStringChangedEventKey, e );
    }

    protected virtual string DefaultNullDateString
    {
      get
      {
        return "(null)";
      }
    }

    private bool ShouldSerializeNullDateString()
    {
      return this.IsPropertyDefined( WinDatePicker.NullDateStringPropertyKey );
    }

    #endregion PUBLIC/INTERNAL PROPERTIES

    #region PRIVATE METHODS

    /// <summary>
    /// Lets the preference handler marshal AdjustToUserPreferences onto the control's thread
    /// through Invoke.
    /// </summary>
    private delegate void AdjustToUserPreferencesHandler( UserPreferenceChangedEventArgs e );
    /// <summary>
    /// A null argument is treated like a locale change, so callers can force a refresh. Without a
    /// window handle there is nothing drawn yet, so the refresh is skipped.
    /// </summary>
    private void AdjustToUserPreferences( Microsoft.Win32.UserPreferenceChangedEventArgs e )
    {
      if( ( e == null ) || ( e.Category == UserPreferenceCategory.Locale ) )
      {
        if( this.IsHandleCreated )
        {
          this.TextBoxArea.RefreshCurrentText();
          
          // This triggers the display to show the new Currentext without reformatting
          // big speed gain.
          this.Invalidate( true );
        }
      }
    }

    //Clone the current object
    public override object Clone()
    {
      // Copies this picker through the protected template constructor.
      return new WinDatePicker( this );
    }

    #endregion PRIVATE METHODS

    #region PUBLIC METHODS

		/// <summary>
		/// Assigns the text to the control itself, so besides parsing it changes the picker's
		/// state. Any exception while setting Text or reading Value returns false, with date left
		/// at NullDate.
		/// </summary>
		[Obsolete( "The Parse method is obsolete and has been replaced by the TryParse method.", false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
		public bool Parse( string text, out DateTime date )
    {
      date = this.NullDate;

      try
      {
        this.Text = text;
        date = this.Value;
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The parsingFormat argument is ignored; the call goes straight to TryParse.
    /// </summary>
    [Obsolete( "The Parse method is obsolete and has been replaced by the TryParse method.", false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool Parse( string text, out DateTime date, ParsingFormat parsingFormat )
    {
      return TryParse( text, out date );
    }

    /// <summary>
    /// Leaves the control untouched. Text that the text area parses to an empty raw string counts
    /// as a valid null date, and parsedDate stays NullDate. Other text must match the mask's
    /// complete format specifier exactly under the active edit provider; any exception returns
    /// false with parsedDate still NullDate.
    /// </summary>
    public bool TryParse( string editText, out DateTime parsedDate )
    {
      parsedDate = this.NullDate;

      try
      {
        //Parse the string, see if it complies with the mask and nullConstant
        if( this.TextBoxArea.ParseFromEditText( editText ) == string.Empty )
        {
          return true;
        }

        // ParseExact needs the text to match the whole specifier, so partial dates fail here even
        // if the mask let them through.
        parsedDate = DateTime.ParseExact( editText, this.m_dateMaskInfo.CompleteFormatSpecifier, this.ActiveEditFormatProvider );
      }
      catch
      {
        return false;
      }

      return true;
    }
    /// <summary>
    /// On opening, the calendar is brought in step with Value and FirstMonth before the base class
    /// raises its event. On closing, the caret is allowed again and moved to the end of the text.
    /// </summary>
    protected override void OnDroppedDownChanged( EventArgs e )
    {
      if( this.DroppedDown )
      {
        // The DropDown re-sets the focus to the text part, even when it was showing with the mouse.
        // But we want to prevent showing caret only if has been shown because of the DropDown.
        this.TextBoxArea.EnforceHideCaret = true;
        this.TextBoxArea.SynchDropDownValue( Value );
        DropDownControl.FirstMonth = FirstMonth;
      }
      else
      {
        // Re allow display of caret as usual.
        this.TextBoxArea.EnforceHideCaret = false;
        this.TextBoxArea.MoveCursorToEnd();
      }

      base.OnDroppedDownChanged( e );
    }

    /// <summary>
    /// Forces a synchronous repaint before the base class raises MouseUp, so handlers run against
    /// the updated look.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.Invalidate();
      this.Update();
      base.OnMouseUp( e );
    }

    /// <summary>
    /// The base defaults come first, because the auto-size setting below builds on them.
    /// </summary>
    public override void SetDropDownButtonDefaults( WinButton button )
    {
      //First call base implementation to set variables that could be used in following statements
      base.SetDropDownButtonDefaults( button );

      //tune default values
      button.AutoSizeMode = AutoSizeMode.ScrollBarWidth;
    }
		#endregion

		#region INTERNAL VARIABLES

		/// <summary>
		/// DateTimeFormatInfo.GetInstance with null gives the current culture's format info, so the
		/// stored provider wins only when one is set.
		/// </summary>
		internal DateTimeFormatInfo ActiveDisplayFormatProvider
    {
      get
      {
        return DateTimeFormatInfo.GetInstance( this.DisplayFormatProvider );
      }
    }

    /// <summary>
    /// Resolves the edit provider in the same way; the mask, TryParse and the format setters all
    /// use it.
    /// </summary>
    internal DateTimeFormatInfo ActiveEditFormatProvider
    {
      get
      {
        return DateTimeFormatInfo.GetInstance( this.EditFormatProvider );
      }
    }

    /// <summary>
    /// A non-empty stored specifier wins; otherwise the short date pattern of the active display
    /// provider is used.
    /// </summary>
    internal string ActiveDisplayFormatSpecifier
    {
      get
      {
        string displayFormatSpecifier = this.DisplayFormatSpecifier;

        if( ( displayFormatSpecifier != null ) && ( displayFormatSpecifier.Length > 0 ) )
        {
          return displayFormatSpecifier;
        }

        return DateMaskInfo.GetShortDateFormatSpecifier( this.ActiveDisplayFormatProvider );
      }
    }

    /// <summary>
    /// Same rule for editing: a stored specifier if it is non-empty, otherwise the short date
    /// pattern of the active edit provider.
    /// </summary>
    internal string ActiveEditFormatSpecifier
    {
      get
      {
        string editFormatSpecifier = this.EditFormatSpecifier;

        if( ( editFormatSpecifier != null ) && ( editFormatSpecifier.Length > 0 ) )
        {
          return editFormatSpecifier;
        }

        return DateMaskInfo.GetShortDateFormatSpecifier( this.ActiveEditFormatProvider );
      }
    }

    /// <summary>
    /// Read-only view of the current mask info for other code in this assembly.
    /// </summary>
    internal DateMaskInfo DateMaskInfo
    {
      get
      {
        return this.m_dateMaskInfo;
      }
    }

    #endregion INTERNAL PROPERTIES

    #region INTERNAL METHODS

    /// <summary>
    /// Uses the current mask info; the overload below takes an explicit one so the format setters
    /// can test a new mask before committing it.
    /// </summary>
    internal string GetRawTextFromValue( DateTime value )
    {
      return this.GetRawTextFromValue( value, this.m_dateMaskInfo );
    }

    /// <summary>
    /// Builds the digits-only text that the mask expects. NullDate gives an empty string, which
    /// shows as an empty mask. Day and month are padded to two digits and the year to four, or cut
    /// to its last two when the mask has two year digits. For example, day 7, month 3, year 1999
    /// with MonthDayYear and two year digits gives "03", "07" and "99", which join as "030799".
    /// </summary>
    internal string GetRawTextFromValue( DateTime value, DateMaskInfo dateMaskInfo )
    {		  
      if( value == this.NullDate )
        return string.Empty;

      string dd = value.Day.ToString( "00" );
      string mm = value.Month.ToString( "00" );
      string year = value.Year.ToString( "0000" );
      System.Text.StringBuilder rawText;

			//Prepare item strings to combine in the selected order
			if( dateMaskInfo.YearDigits == 4 )
      {
        // The capacity is only an initial size: 2 + 2 + 4 digits, or 6 with a two-digit year.
        rawText = new System.Text.StringBuilder( 8 );
      }
      else
      {
        // Keeps the last two digits of the four-digit year, for example "1999" becomes "99".
        year = year.Substring( 2, 2 );
        rawText = new System.Text.StringBuilder( 6 );
      }

      //Combine in the selected order
      switch( dateMaskInfo.DateOrderStyle )
      {
        // The three parts are appended in the mask's order. An order not listed below leaves the
        // builder empty and returns "".
        case DateOrderStyles.DayMonthYear:
            rawText.Append( dd );
            rawText.Append( mm );
            rawText.Append( year );
              break;
        case DateOrderStyles.DayYearMonth:
            rawText.Append( dd );
            rawText.Append( year );
            rawText.Append( mm );
              break;
        case DateOrderStyles.MonthDayYear:
            rawText.Append( mm );
            rawText.Append( dd );
            rawText.Append( year );
              break;
        case DateOrderStyles.MonthYearDay:
            rawText.Append( mm );
            rawText.Append( year );
            rawText.Append( dd );
              break;
        case DateOrderStyles.YearDayMonth:
            rawText.Append( year );
            rawText.Append( dd );
            rawText.Append( mm );
              break;
        case DateOrderStyles.YearMonthDay:
            rawText.Append( year );
            rawText.Append( mm );
            rawText.Append( dd );
              break;
      }

      return rawText.ToString();
    }

    /// <summary>
    /// Rewrites the text area from Value through the current mask, for example after the value or
    /// the null date text has changed.
    /// </summary>
    internal void SynchTextBoxArea()
    {
      //Update text in TextBoxArea
      string upperCaseRawText = GetRawTextFromValue( this.Value, this.m_dateMaskInfo );
      this.TextBoxArea.SetRawTextCore( upperCaseRawText );
    }

    #endregion INTERNAL METHODS

    #region EVENT HANDLERS

    /// <summary>
    /// Binding Format handler, applied to values coming from the data source. A null or DBNull
    /// becomes NullDate when a DateTime is wanted, and NullDateString when a string is wanted; a
    /// value equal to NullDate also becomes NullDateString in the string case.
    /// </summary>
    private void DateTimeFormatter( object sender, ConvertEventArgs e )
    {
      if( e.DesiredType == typeof( DateTime ) )
      {
        if( ( e.Value == null ) || ( e.Value == DBNull.Value ) )
          e.Value = this.NullDate;
      }
      else if( e.DesiredType == typeof( string ) )
      {
        if( ( e.Value == null ) || ( e.Value == DBNull.Value ) || e.Value.Equals( this.NullDate ) )
          e.Value = this.NullDateString;
      }
    }

    /// <summary>
    /// Binding Parse handler, applied to values going back to the data source. A value whose text
    /// matches NullDate's text is written as DBNull; the string branch mirrors the formatter.
    /// </summary>
    private void DateTimeParser( object sender, ConvertEventArgs e )
    {
      if( e.DesiredType == typeof( DateTime ) )
      {
        if( e.Value.ToString().Equals( this.NullDate.ToString() ) )
          e.Value = System.DBNull.Value;
      }
      else if( e.DesiredType == typeof( string ) )
      {
        if( ( e.Value == null ) || ( e.Value == DBNull.Value ) || e.Value.Equals( this.NullDate ) )
          e.Value = this.NullDateString;
      }
    }

		/// <summary>
		/// Handle datatypes for BoundTarget
		/// </summary>
		private void DataBindings_CollectionChanged( object sender, CollectionChangeEventArgs e )
		{
			switch( e.Action )
			{
				// Each new binding gets the null-mapping handlers. Elements that are not Binding
				// objects are ignored.
				case CollectionChangeAction.Add:
					{
						Binding newBinding = e.Element as Binding;

						if( newBinding != null )
						{
							newBinding.Parse += new ConvertEventHandler( DateTimeParser );
							newBinding.Format += new ConvertEventHandler( DateTimeFormatter );
						}
					}
					break;

				// A freshly created delegate for the same method on this instance removes the
				// earlier one, because delegates compare by target and method.
				case CollectionChangeAction.Remove:
					{
						Binding newBinding = e.Element as Binding;

						if( newBinding != null )
						{
							newBinding.Parse -= new ConvertEventHandler( DateTimeParser );
							newBinding.Format -= new ConvertEventHandler( DateTimeFormatter );
						}
					}
					break;
			}
		}
		#endregion EVENT HANDLERS

		#region IWeakUserPreferenceChangedEventListener Members

		// If the SystemColors change, we need to update the display but not refresh the masks
		// Called by WeakUserPreferenceEventManager
		void IWeakUserPreferenceChangedEventListener.HandleUserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e )
    {
      // SystemEvents execution happens in a different thread than the main thread, so we need to call invoke.
      if (this.InvokeRequired)
      {
        // Invoke waits for the UI thread to run the adjustment before returning, so the refresh
        // has finished when the handler exits.
        this.Invoke(new AdjustToUserPreferencesHandler(AdjustToUserPreferences), new object[] { e });
        return;
      }

      this.AdjustToUserPreferences(e);
    }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// While disposing, the bindings are cleared while the collection handler is still
		/// attached, then the handler is detached and the preference subscription dropped. Base
		/// disposal runs last in both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Clear the control bindings
				if( this.DataBindings != null )
				{
					this.DataBindings.Clear();
					this.DataBindings.CollectionChanged -= new CollectionChangeEventHandler( DataBindings_CollectionChanged );
				}

				//Unregister user preference changed
				WeakUserPreferenceChangedEventManager.Unsubscribe( this );
			}

			// Then call the base to dispose
			base.Dispose( disposing );
		}

		#endregion

		#region PRIVATE VARIABLES

		/// <summary>
		/// Each static key is a unique object used only for its identity, to look up one entry in a
		/// control's property bag or event list. The keys are shared by all pickers, but the values
		/// are kept per control.
		/// </summary>
		private static readonly object ValuePropertyKey = new object();
    private static readonly object ValueChangedEventKey = new object();
    private static readonly object NullDateChangedEventKey = new object();
    private static readonly object MinValueChangedEventKey = new object();
    private static readonly object MaxValueChangedEventKey = new object();
    private static readonly object DisplayFormatProviderPropertyKey = new object();
    private static readonly object DisplayFormatProviderChangedEventKey = new object();
    private static readonly object DisplayFormatSpecifierPropertyKey = new object();
    private static readonly object DisplayFormatSpecifierChangedEventKey = new object();
    private static readonly object EditFormatProviderPropertyKey = new object();
    private static readonly object EditFormatProviderChangedEventKey = new object();
    private static readonly object EditFormatSpecifierPropertyKey = new object();
    private static readonly object EditFormatSpecifierChangedEventKey = new object();
    private static readonly object FirstMonthPropertyKey = new object();
    private static readonly object FirstMonthChangedEventKey = new object();
    private static readonly object NullDateStringPropertyKey = new object();
    private static readonly object NullDateStringChangedEventKey = new object();

    /// <summary>
    /// The mask in force: built in Initialize or copied from a template, and replaced only by the
    /// edit format setters and resets after the text area accepts the new mask.
    /// </summary>
    private DateMaskInfo m_dateMaskInfo;

    #endregion
  }
}
