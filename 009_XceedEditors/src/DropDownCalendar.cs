/*
 * A borderless, non-selectable calendar that sits inside a DropDownContainer and forwards its
 * changes to the WinDatePicker bound to that container. ParentWinDatePicker looks that picker up
 * from Parent on every call, so when the calendar is not hosted this way each override does only
 * the base behaviour. Min and max changes first clamp the picker's Value, then raise the
 * calendar's own event, then the picker's. A selected date is pushed into the picker's text area
 * as raw text, and the ShouldSerialize overrides keep the designer from persisting NullDate,
 * MinValue or MaxValue.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Xceed.Editors
{
  [ ToolboxItem( false ) ]
  internal class DropDownCalendar : WinCalendar, ICloneable
  {
    #region Constructors

    /// <summary>
    /// Passes its own type and two true flags to the base constructor; the new BindingContext gives
    /// the calendar a binding scope of its own.
    /// </summary>
    public DropDownCalendar()
      : base( DropDownCalendar.DropDownCalendarType, true, true )
    {
      this.BindingContext = new BindingContext();
      this.CanSelect = false;
    }

    /// <summary>
    /// Copy constructor used by Clone; it assigns a fresh BindingContext but, unlike the default
    /// constructor, does not set CanSelect itself.
    /// </summary>
    public DropDownCalendar( DropDownCalendar template )
      : base( template )
    {
      this.BindingContext = new BindingContext();
    }

    #endregion Constructors

    #region DefaultCanSelect Property

    [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
    [ Browsable( false ) ]
    protected override bool DefaultCanSelect
    {
      get
      {
        return false;
      }
    }

    #endregion DefaultCanSelect Property

    #region DefaultBorderStyle Internal Property

    internal protected override BorderStyle DefaultBorderStyle
    {
      get
      {
        return BorderStyle.None;
      }
    }

    #endregion DefaultBorderStyle Internal Property

    #region Base Type Property Overrides

    /// <summary>
    /// Dock, Name and Location are redeclared with new only to hide them from the property grid and
    /// designer serialization; each passes straight through to the base value.
    /// </summary>
    [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false ) ]
    public new DockStyle Dock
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

    [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false ) ]
    public new string Name
    {
      get
      {
        return base.Name;
      }
      set
      {
        base.Name = value;
      }
    }

    [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false ) ]
    public new Point Location
    {
      get
      {
        return base.Location;
      }
      set
      {
        base.Location = value;
      }
    }

    #endregion Base Type Property Overrides

    #region ICloneable Members

    public override object Clone()
    {
      return new DropDownCalendar( this );
    }

    #endregion ICloneable Members

    #region Base Type Event Overrides

    /// <summary>
    /// The picker's text area is resynced before the picker raises its own NullDateChanged, so its
    /// handlers run after the text already matches.
    /// </summary>
    protected override void OnNullDateChanged( EventArgs e )
    {
      base.OnNullDateChanged( e );

      WinDatePicker parentDatePicker = this.ParentWinDatePicker;

      // If this calendar is hosted by a date picker, synch its textbox.
      if( parentDatePicker != null )
      {
        parentDatePicker.SynchTextBoxArea();
        parentDatePicker.OnNullDateChanged( e );
      }
    }

    /// <summary>
    /// The clamp runs before the base event, so listeners see a picker Value already inside the
    /// range; if MinValue rises above the picker's Value, the picker is moved up to MinValue first.
    /// </summary>
    protected override void OnMinValueChanged( EventArgs e )
    {
      WinDatePicker parentDatePicker = this.ParentWinDatePicker;
      if( parentDatePicker != null )
      {
        if( this.MinValue > parentDatePicker.Value )
          parentDatePicker.Value = this.MinValue;
      }

      base.OnMinValueChanged( e );

      if( parentDatePicker != null )
        parentDatePicker.OnMinValueChanged( e );
    }

    /// <summary>
    /// Mirror of OnMinValueChanged: a picker Value above the new MaxValue is lowered to MaxValue
    /// before any event is raised.
    /// </summary>
    protected override void OnMaxValueChanged( EventArgs e )
    {
      WinDatePicker parentDatePicker = this.ParentWinDatePicker;
      if( parentDatePicker != null )
      {
        if( this.MaxValue < parentDatePicker.Value )
          parentDatePicker.Value = this.MaxValue;
      }

      base.OnMaxValueChanged( e );

      if( parentDatePicker != null )
        parentDatePicker.OnMaxValueChanged( e );
    }

    protected override void OnSelectedDateChanged( SelectedDateChangedEventArgs e )
    {
      base.OnSelectedDateChanged( e );

      WinDatePicker parentDatePicker = this.ParentWinDatePicker;
      if( parentDatePicker == null )
        return;

      // The date becomes the picker's raw text, is checked by ValidateText in its edit format, and
      // only if that succeeds is stored with SetRawTextCore.
      string rawText = parentDatePicker.GetRawTextFromValue( this.SelectedDate );

      // Any exception from validating or storing is swallowed, so the stored text and the
      // drop-down's open state are left unchanged.
      try
      {
        DatePickerTextBoxArea textBoxArea = parentDatePicker.TextBoxArea;

        textBoxArea.ValidateText( textBoxArea.FormatToEditText( rawText ), false );
        textBoxArea.SetRawTextCore( rawText );

        // closes the drop-down if this event was not triggered by direct manipulation of the SelectedDate property.
        if( e.ChangeSource != SelectedDateChangedSource.Code )
          parentDatePicker.DroppedDown = false;
      }
      catch
      {
      }
    }

    #endregion Base Type Event Overrides

    #region DropDown Internal Methods

    internal override bool ShouldSerializeNullDate()
    {
      return false;
    }

    internal override bool ShouldSerializeMinValue()
    {
      return false;
    }

    internal override bool ShouldSerializeMaxValue()
    {
      return false;
    }

    #endregion DropDown Internal Methods

    #region Internal Methods
    /// <summary>
    /// Goes through this class's virtual OnKeyDown, so overrides take part.
    /// </summary>
    internal void SimulateKeyDown( KeyEventArgs e )
    {
      this.OnKeyDown( e );
    }

    /// <summary>
    /// Calls the base OnKeyPress directly rather than a virtual dispatch through this instance.
    /// </summary>
    internal void SimulateKeyPress( KeyPressEventArgs e )
    {
      base.OnKeyPress( e );
    }
    #endregion

    #region Private Properties

    /// <summary>
    /// Null unless Parent is a DropDownContainer whose BoundCountrol is a WinDatePicker.
    /// </summary>
    private WinDatePicker ParentWinDatePicker
    {
      get
      {
        DropDownContainer dropDownContainer = this.Parent as DropDownContainer;

        if( dropDownContainer == null )
          return null;

        return dropDownContainer.BoundCountrol as WinDatePicker;
      }
    }

    #endregion Private Properties

    #region Public Fields

    /// <summary>
    /// Handed to the base constructor by the default constructor.
    /// </summary>
    public static readonly Type DropDownCalendarType = typeof( DropDownCalendar );

    #endregion Public Fields
  }
}
