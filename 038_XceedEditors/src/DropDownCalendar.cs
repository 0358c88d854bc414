/*
 * A calendar hosted in a drop-down container that forwards its null-date, min/max and selection
 * changes to the WinDatePicker bound to that container. The picker is looked up on each use
 * through ParentWinDatePicker. When no picker is found, each handler runs only the base behaviour.
 * The min/max handlers clamp the picker's Value before raising the base event, so listeners see a
 * picker already inside the new range. A selection is written back into the picker's text area,
 * and the drop-down closes unless code made the change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Xceed.Editors
{
  [ToolboxItem( false )]
  internal class DropDownCalendar : WinCalendar, ICloneable
  {
    public static readonly Type DropDownCalendarType = typeof( DropDownCalendar );

    /// <summary>
    /// Setting BindingContext explicitly gives the calendar its own context instead of inheriting
    /// one from whatever parent hosts it.
    /// </summary>
    public DropDownCalendar()
      : base( DropDownCalendar.DropDownCalendarType, true, true )
    {
      this.BindingContext = new BindingContext();
      this.CanSelect = false;
    }

    /// <summary>
    /// Copy constructor used by Clone; it creates a new BindingContext rather than sharing the
    /// template's.
    /// </summary>
    public DropDownCalendar( DropDownCalendar template )
      : base( template )
    {
      this.BindingContext = new BindingContext();
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected override bool DefaultCanSelect
    {
      get
      {
        return false;
      }
    }

    protected internal override BorderStyle DefaultBorderStyle
    {
      get
      {
        return BorderStyle.None;
      }
    }

    /// <summary>
    /// Dock, Name and Location are redeclared with new only to hide them from the property grid and
    /// designer serialization; they pass straight through to the base.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    public override object Clone()
    {
      return new DropDownCalendar( this );
    }

    /// <summary>
    /// The base runs first, then the picker's text area is resynchronized before the picker raises
    /// its own event, so the picker's handlers see the updated text.
    /// </summary>
    protected override void OnNullDateChanged( EventArgs e )
    {
      base.OnNullDateChanged( e );

      WinDatePicker datePicker = this.ParentWinDatePicker;

      if( datePicker != null )
      {
        datePicker.SynchTextBoxArea();
        datePicker.OnNullDateChanged( e );
      }
    }

    /// <summary>
    /// The strict &gt; leaves an equal value alone. For example, a picker Value of 5 March with a
    /// new MinValue of 10 March is moved to 10 March before the base event fires.
    /// </summary>
    protected override void OnMinValueChanged( EventArgs e )
    {
      WinDatePicker parentdatePicker = this.ParentWinDatePicker;

      // Validate that the actual date is not out of the range.
      if( ( parentdatePicker != null ) && ( this.MinValue > parentdatePicker.Value ) )
      {
        parentdatePicker.Value = this.MinValue;
      }

      base.OnMinValueChanged( e );

      // Propagate the change to the WinDatePicker.
      if( parentdatePicker != null )
      {
        parentdatePicker.OnMinValueChanged( e );
      }
    }

    /// <summary>
    /// Mirrors OnMinValueChanged: a picker Value later than the new MaxValue is pulled back to
    /// MaxValue before the event.
    /// </summary>
    protected override void OnMaxValueChanged( EventArgs e )
    {
      WinDatePicker parentdatePicker = this.ParentWinDatePicker;

      //Validate that the actual date is not out of the range
      if( ( parentdatePicker != null ) && ( this.MaxValue < parentdatePicker.Value ) )
      {
        parentdatePicker.Value = this.MaxValue;
      }
      base.OnMaxValueChanged( e );

      // Propagate the change to the WinDatePicker.
      if( parentdatePicker != null )
      {
        parentdatePicker.OnMaxValueChanged( e );
      }
    }

    /// <summary>
    /// Converts SelectedDate to the picker's raw text, validates its edit form, and only then
    /// stores it. If anything throws, the catch swallows it, so the text stays unchanged and the
    /// drop-down stays open. Only selections not made by code close the drop-down.
    /// </summary>
    protected override void OnSelectedDateChanged( SelectedDateChangedEventArgs e )
    {
      base.OnSelectedDateChanged( e );
      WinDatePicker parentDatePicker = this.ParentWinDatePicker;

      if( parentDatePicker == null )
        return;

      string localizedSelectedDate = parentDatePicker.GetRawTextFromValue( this.SelectedDate );
      try
      {
        // If the current setting prevents this calendar from closing
        // when there is no date, this can throw. So protect the whole thing.
        DatePickerTextBoxArea textBoxArea = parentDatePicker.TextBoxArea;
        textBoxArea.ValidateText( textBoxArea.FormatToEditText( localizedSelectedDate ), false );
        textBoxArea.SetRawTextCore( localizedSelectedDate );
        if( e.ChangeSource != SelectedDateChangedSource.Code )
        {
          parentDatePicker.DroppedDown = false;
        }
      }
      catch
      {
      }
    }

    internal override bool ShouldSerializeNullDate()
    {
      // This object shouldn't serialize anything.
      return false;
    }

    internal override bool ShouldSerializeMinValue()
    {
      // This object shouldn't serialize anything.
      return false;
    }

    internal override bool ShouldSerializeMaxValue()
    {
      // This object shouldn't serialize anything.
      return false;
    }

    /// <summary>
    /// These two methods expose the protected OnKeyDown and OnKeyPress to the rest of the assembly,
    /// so keystrokes can be forwarded straight into the calendar.
    /// </summary>
    internal void SimulateKeyDown( KeyEventArgs e )
    {
      this.OnKeyDown( e );
    }

    internal void SimulateKeyPress( KeyPressEventArgs e )
    {
      this.OnKeyPress( e );
    }
    
    /// <summary>
    /// Returns null unless Parent is a DropDownContainer whose BoundControl is a WinDatePicker; the
    /// lookup is recomputed on every access.
    /// </summary>
    private WinDatePicker ParentWinDatePicker
    {
      get
      {
        DropDownContainer dropDownContainer = this.Parent as DropDownContainer;

        if( dropDownContainer == null )
          return null;

        return dropDownContainer.BoundControl as WinDatePicker;
      }
    }
  }
}
