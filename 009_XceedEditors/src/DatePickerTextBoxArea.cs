namespace Xceed.Editors
{
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using Xceed.UI;

  /// <summary>
  /// Represents a part of the value that can be changed by the keyboard or the mouse.
  /// </summary>
  public class DatePickerTextBoxArea : TextBoxArea, System.ICloneable
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DatePickerTextBoxArea"/> class.
    /// </summary>
    public DatePickerTextBoxArea()
    {
      // Value synchronisation on RawTextChanged is on by default, and the copy constructor carries
      // it over.
      m_synchValueOnRawTextChanged = true;
    }
    
    [Obsolete( "The DatePickerTextBoxArea( WinDatePicker ) constructor is obsolete and has been replaced by the DatePickerTextBoxArea() constructor." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public DatePickerTextBoxArea( WinDatePicker winDatePicker )
      : this()
    {
    }

    protected DatePickerTextBoxArea( DatePickerTextBoxArea template )
      : base( template )
    {
      m_synchValueOnRawTextChanged = template.m_synchValueOnRawTextChanged;
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Gets or sets a value indicating whether the text box area can accept and display text that spans multiple lines.
    /// This property is not supported by <see cref="DatePickerTextBoxArea"/>. An exception is thrown if this property is set.
    /// </summary>
    /// <exception cref="NotSupportedException">Always thrown when this property is set.</exception>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new bool Multiline
    {
      get
      {
        return base.Multiline;
      }

      set
      {
        // Setting this always throws; the getter still reports the base value.
        throw new NotSupportedException( "The WinDatePicker does not support multiple lines." );
      }
    }

    /// <summary>
    /// Occurs when the <see cref="Multiline"/> property value changes. This event is not raised by the <see cref="DatePickerTextBoxArea"/>.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event System.EventHandler MultilineChanged
    {
      add
      {
        base.MultilineChanged += value;
      }

      remove
      {
        base.MultilineChanged -= value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the <see cref="WinTextBox.AcceptsReturn"/> property can be changed by the user.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new bool AcceptsReturn
    {
      get
      {
        return base.AcceptsReturn;
      }

      set
      {
        base.AcceptsReturn = value;
      }
    }

    #region Mask Property

    /// <summary>
    /// Gets the input mask for the <see cref="DatePickerTextBoxArea"/>, which represents the format that the TextBox must conform to when displaying or allowing text entry.
    /// </summary>
    /// <value>
    /// One or more mask elements that define the input format for the current <see cref="DatePickerTextBoxArea"/>. The default value is <see cref="String.Empty"/>.
    /// </value>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new string Mask
    {
      get
      {
        return base.Mask;
      }
    }

    
    /// <summary>
    /// Sets the input mask of the <see cref="DatePickerTextBoxArea"/>. For this class, an exception will be thrown if this method is called.
    /// </summary>
    /// <param name="mask">The mask to set.</param>
    /// <exception cref="InvalidOperationException">Always throw for the <see cref="DatePickerTextBoxArea"/>. It does not allow the modification of the text box area's mask</exception>
    protected internal override void SetMaskCore( string mask )
    {
      // Any outside attempt to set the mask throws. The picker sets it through InternalSetMask,
      // which calls the base implementation directly.
      throw new InvalidOperationException( "The mask of the TextBoxArea of the WinDatePicker cannot be modified." );
    }

    internal void InternalSetMask( string mask )
    {
      base.SetMaskCore( mask );
    }

    #endregion Mask Property
    #endregion Public Properties

    #region ICloneable Members

    public override object Clone()
    {
      return new DatePickerTextBoxArea( this );
    }

    #region RawText Property

    /// <summary>
    /// Gets or sets the raw (non-formatted) text entered in the picture box without the literals of the mask that was set.
    /// </summary>
    /// <value>The raw (non-formatted) text in the picture box without the literals of the mask, if the mask was set; otherwise, it will return an entire string containing only numeric digits.</value>
    [Description( "The raw (non-formatted) text entered in the textbox area without the literals of the mask." )]
    [Category( "Data" )]
    [DefaultValue( "" )]
    [Localizable( true )]
    [RefreshProperties( RefreshProperties.Repaint )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new string RawText
    {
      get
      {
        return base.RawText;
      }
      set
      {
        base.RawText = value;
      }
    }

    #endregion RawText Property

    /// <summary>
    /// This method validates the text value.
    /// </summary>
    /// <param name="editText">The text to validate.</param>
    /// <param name="fullValidation">Indicates if aims to also validating partial inputs.</param>
    protected override void ValidateTextCore( string editText, bool fullValidation )
    {
      // The base checks run first. The date parse and MinValue/MaxValue range checks then run only
      // on full validation, so partial input can be typed.
      base.ValidateTextCore( editText, fullValidation );

      if( fullValidation )
      {
        WinDatePicker winTextBox = this.ParentWinTextBox;
        DateTime date;

        if( !winTextBox.TryParse( editText, out date ) )
          throw new InvalidOperationException( "The text could not be parsed into a valid DateTime value." );
        else if( date != winTextBox.NullDate )
        {
          if( date < winTextBox.MinValue )
            throw new ArgumentOutOfRangeException( "editText", date.ToShortDateString(), "The resulting date must be greater than or equal to MinValue." );
          else if( date > winTextBox.MaxValue )
            throw new ArgumentOutOfRangeException( "editText", date.ToShortDateString(), "The resulting date must be less than or equal to MaxValue." );
        }
      }
    }

    /// <summary>
    /// Any parse failure or formatting exception returns the raw text unchanged, so invalid input
    /// is shown as typed.
    /// </summary>
    protected internal override string FormatToDisplayText( string rawText )
    {
      try
      {
        WinDatePicker winTextBox = this.ParentWinTextBox;
        DateTime date;

        //Attempt to parse the text into a date using the edit format.
        //Want to know whether it was parsed at all (meaning that the date
        //entered by the user is valid).
        //The result of the parsing is not important though, since it will
        //also be validated and parsed by the WinDateTime.ValueText property.
        if( !winTextBox.TryParse( this.FormatToEditText( rawText ), out date ) )
          return rawText;

        if( date == winTextBox.NullDate )
          return winTextBox.NullDateString;

        //Got the first parsing going on, time to parse using the
        //display format, so that we'll have the text formatted
        //in the display format.
        System.Globalization.DateTimeFormatInfo displayFormatProvider = winTextBox.ActiveDisplayFormatProvider;
        string displayFormatSpecifier = winTextBox.ActiveDisplayFormatSpecifier;

        return date.ToString( displayFormatSpecifier, displayFormatProvider );
      }
      catch
      {
        //Cannot format to display text because the date entered is not valid
        //relative to the chosen formats...In any case, forget formating
        //since the date entered is not valid.
        return rawText;
      }
    }

    #region Events

    #region RawTextChanged

    /// <summary>
    /// Raises the <see cref="Control.RawTextChanged"/> event.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
    protected override void OnRawTextChanged( EventArgs e )
    {
      // The control value is synchronised first and its failure is ignored. The drop-down is then
      // synchronised on its own, and the base event is raised in every case.
      if( m_synchValueOnRawTextChanged )
      {
        string rawText = this.RawText;

        try
        {
          this.SynchControlValue( rawText );
        }
        catch
        {
          //ignore this error. Some invalid dates can be entered and it is ok, since it will be replaced
          //by the current date on LostFocus or on MouseDown or when navigating with the keyboard.
        }

        this.SynchDropDownValue( rawText );
      }

      base.OnRawTextChanged( e );
    }

    #endregion
    #endregion Events

    /// <summary>
    /// If we have a drop-down, we need to know if it's specific commands 
    /// are being used so that we raise the <see cref="KeyDown"/> or the <see cref="KeyPress"/>
    /// events appropriately.
    /// </summary>
    protected override bool IsInputKey( Keys keyData )
    {
      // Drop-down command keys are always input keys. While the calendar is open, other keys go to
      // it when it handles keyboard input.
      if( this.IsDropDownCommandKey( keyData ) )
        return true;

      WinDatePicker picker = this.ParentWinTextBox;
      if( picker.DroppedDown )
      {
        Xceed.UI.IKeyboardHandling keyboardHandling = picker.DropDownControl as Xceed.UI.IKeyboardHandling;
        if( keyboardHandling != null )
          return keyboardHandling.IsInputKey( keyData );
      }

      return base.IsInputKey( keyData );
    }

    /// <summary>
    /// If we have a drop-down, we need to know if it's specific commands 
    /// are being used so that we raise the <see cref="KeyDown"/> or the <see cref="KeyPress"/>
    /// events appropriately.
    /// </summary>
    protected override bool IsInputChar( char charCode )
    {
      WinDatePicker picker = this.ParentWinTextBox;
      if( picker.DroppedDown )
      {
        Xceed.UI.IKeyboardHandling keyboardHandling = picker.DropDownControl as Xceed.UI.IKeyboardHandling;
        if( keyboardHandling != null )
          return keyboardHandling.IsInputChar( charCode );
      }

      return base.IsInputChar( charCode );
    }

    internal new WinDatePicker ParentWinTextBox
    {
      get
      {
        return ( base.ParentWinTextBox as WinDatePicker );
      }
    }

    /// <summary>
    /// Command keys go to the base class even when the drop-down is open. All other keys are
    /// forwarded to the open calendar, and the text box then marks them handled.
    /// </summary>
    internal override void ProcessKeyDown( KeyEventArgs e )
    {
      if( this.IsDropDownCommandKey( e.KeyData ) )
      {
        base.ProcessKeyDown( e );
        return;
      }

      WinDatePicker winTextBox = this.ParentWinTextBox;
      if( winTextBox.DroppedDown )
      {
        // Assumes the drop-down control is always a DropDownCalendar; a different type would throw
        // here.
        DropDownCalendar dropDown = ( DropDownCalendar )winTextBox.DropDownControl;
        dropDown.SimulateKeyDown( e );

        //Set the selected date of the drop-down calendar to the current date if the
        //key has been handled. This may have changed due to Cut/Paste/Delete or any
        //other key that was pressed.
        if( e.Handled )
          dropDown.SelectedDate = dropDown.CurrentDate;

        e.Handled = true;
        return;
      }

      base.ProcessKeyDown( e );
    }

    internal override void ProcessKeyPress( KeyPressEventArgs e )
    {
      WinDatePicker winTextBox = this.ParentWinTextBox;
      if( winTextBox.DroppedDown )
      {
        DropDownCalendar dropDown = ( DropDownCalendar )winTextBox.DropDownControl;
        dropDown.SimulateKeyPress( e );
        e.Handled = true;
        return;
      }

      base.ProcessKeyPress( e );
    }

    /// <summary>
    /// ValidateText throws on an invalid or out-of-range date, so SetValueCore is reached only with
    /// a parsed, accepted date.
    /// </summary>
    internal void SynchControlValue( string rawText )
    {
      string editText = this.FormatToEditText( rawText );
      this.ValidateText( editText, true );

      DateTime date;
      this.ParentWinTextBox.TryParse( editText, out date );

      this.ParentWinTextBox.SetValueCore( date, false );
    }

    internal void SynchDropDownValue( string rawText )
    {
      DateTime date;
      if( !this.ParentWinTextBox.TryParse( this.FormatToEditText( rawText ), out date ) )
        return;

      this.SynchDropDownValue( date );
    }

    /// <summary>
    /// Does nothing until the drop-down exists. Dates outside the picker's range are clamped to the
    /// calendar's own MinValue or MaxValue, and the calendar's current date then follows the
    /// selection.
    /// </summary>
    internal void SynchDropDownValue( DateTime date )
    {
      WinDatePicker winTextBox = this.ParentWinTextBox;
      if( !winTextBox.DropDownInstantiated )
        return;

      DropDownCalendar dropDownCalendar = winTextBox.DropDownControl as DropDownCalendar;

      if( date < winTextBox.MinValue )
        dropDownCalendar.SelectedDate = dropDownCalendar.MinValue;
      else if( date > winTextBox.MaxValue )
        dropDownCalendar.SelectedDate = dropDownCalendar.MaxValue;
      else
        dropDownCalendar.SelectedDate = date;

      dropDownCalendar.CurrentDate = dropDownCalendar.SelectedDate;
    }

    #endregion ICloneable Members

    private bool m_synchValueOnRawTextChanged;
  }
}
