// Stand-in: the Toolkit core's input controls (InputBase, TimeSpanUpDown, DateTimePicker, DropDownButton,
// WatermarkTextBox, ColorItem). Plain: Text and Value kept in step through the overridable conversions,
// increment/decrement from the Up/Down keys, the text box found as PART_TextBox, DateTimePickerCommands.TodayCommand
// handled by the date picker. No spinner or calendar chrome.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Primitives
{
  public abstract class InputBase : Control
  {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register( "Text", typeof( string ), typeof( InputBase ),
      new FrameworkPropertyMetadata( string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ( d, e ) => ( ( InputBase )d ).OnTextChanged( ( string )e.OldValue, ( string )e.NewValue ) ) );

    public string Text
    {
      get { return ( string )this.GetValue( TextProperty ); }
      set { this.SetValue( TextProperty, value ); }
    }

    protected virtual void OnTextChanged( string previousValue, string currentValue )
    {
    }
  }
}

namespace Xceed.Wpf.Toolkit
{
  using Xceed.Wpf.Toolkit.Primitives;

  public enum DateTimePart
  {
    Day,
    DayName,
    AmPmDesignator,
    Millisecond,
    Hour12,
    Hour24,
    Minute,
    Other,
    Second
  }

  /// <summary>One part of a formatted time text: its kind, format, and place in the text.</summary>
  public class DateTimeInfo
  {
    public string Content { get; set; }

    public string Format { get; set; }

    public bool IsReadOnly { get; set; }

    public int Length { get; set; }

    public int StartPosition { get; set; }

    public DateTimePart Type { get; set; }
  }

  public class TimeSpanUpDown : InputBase
  {
    static TimeSpanUpDown()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( TimeSpanUpDown ), new FrameworkPropertyMetadata( typeof( TimeSpanUpDown ) ) );
    }

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( TimeSpan? ), typeof( TimeSpanUpDown ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ( d, e ) => ( ( TimeSpanUpDown )d ).SyncTextAndValueProperties( false, null ) ) );

    internal List<DateTimeInfo> _dateTimeInfoList = new List<DateTimeInfo>();
    internal DateTimeInfo _selectedDateTimeInfo;
    internal bool _fireSelectionChangedEvent = true;
    internal bool _processTextChanged = true;
    private bool m_isSyncing;

    public TimeSpanUpDown()
    {
      this.Loaded += ( s, e ) => this.InitializeDateTimeInfoList();
    }

    public TimeSpan? Value
    {
      get { return ( TimeSpan? )this.GetValue( ValueProperty ); }
      set { this.SetValue( ValueProperty, value ); }
    }

    public TimeSpan? DefaultValue { get; set; }

    public TimeSpan? Minimum { get; set; }

    public TimeSpan? Maximum { get; set; }

    public bool ClipValueToMinMax { get; set; }

    protected TextBox TextBox { get; private set; }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      this.TextBox = this.GetTemplateChild( "PART_TextBox" ) as TextBox;
      if( this.TextBox != null )
        this.TextBox.SelectionChanged += ( s, e ) => this.OnTextBoxSelectionChanged();
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      base.OnPreviewKeyDown( e );
      if( e.Key == Key.Up )
      {
        this.OnIncrement();
        e.Handled = true;
      }
      else if( e.Key == Key.Down )
      {
        this.OnDecrement();
        e.Handled = true;
      }
    }

    protected virtual void OnIncrement()
    {
    }

    protected virtual void OnDecrement()
    {
    }

    protected virtual TimeSpan? ConvertTextToValue( string text )
    {
      TimeSpan value;
      return TimeSpan.TryParse( text, out value ) ? value : ( TimeSpan? )null;
    }

    protected virtual string ConvertValueToText()
    {
      return this.Value.HasValue ? this.Value.Value.ToString() : string.Empty;
    }

    protected virtual void InitializeDateTimeInfoList()
    {
    }

    protected override void OnTextChanged( string previousValue, string currentValue )
    {
      if( !_processTextChanged )
        return;

      this.SyncTextAndValueProperties( true, currentValue );
    }

    internal TimeSpan? CoerceValueMinMax( TimeSpan? value )
    {
      if( !value.HasValue )
        return value;

      if( this.Minimum.HasValue && value.Value < this.Minimum.Value )
        return this.Minimum;

      if( this.Maximum.HasValue && value.Value > this.Maximum.Value )
        return this.Maximum;

      return value;
    }

    internal TimeSpan? GetClippedMinMaxValue( TimeSpan? value )
    {
      return this.CoerceValueMinMax( value );
    }

    internal void ValidateDefaultMinMax( TimeSpan? value )
    {
      if( value.HasValue && value != this.CoerceValueMinMax( value ) )
        throw new ArgumentOutOfRangeException( "value", "Value must be between Minimum and Maximum." );
    }

    /// <summary>From the text to Value (updateValueFromText) or from Value to the text.</summary>
    internal void SyncTextAndValueProperties( bool updateValueFromText, string text )
    {
      if( m_isSyncing )
        return;

      m_isSyncing = true;
      try
      {
        if( updateValueFromText )
          this.Value = this.ConvertTextToValue( text );

        _processTextChanged = false;
        this.Text = this.ConvertValueToText();
        _processTextChanged = true;
      }
      finally
      {
        m_isSyncing = false;
      }
    }

    private void OnTextBoxSelectionChanged()
    {
      if( !_fireSelectionChangedEvent || this.TextBox == null )
        return;

      int caret = this.TextBox.SelectionStart;
      foreach( DateTimeInfo info in _dateTimeInfoList )
      {
        if( !info.IsReadOnly && caret >= info.StartPosition && caret <= info.StartPosition + info.Length )
        {
          _selectedDateTimeInfo = info;
          break;
        }
      }
    }
  }

  /// <summary>A date and time in a text box; DateTimePickerCommands.TodayCommand sets today's date.</summary>
  public class DateTimePicker : Control
  {
    static DateTimePicker()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( DateTimePicker ), new FrameworkPropertyMetadata( typeof( DateTimePicker ) ) );
    }

    public DateTimePicker()
    {
      this.CommandBindings.Add( new CommandBinding( DateTimePickerCommands.TodayCommand, ( s, e ) => this.Value = DateTime.Today ) );
    }

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( DateTime? ), typeof( DateTimePicker ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ( d, e ) => ( ( DateTimePicker )d ).OnValueChanged( ( DateTime? )e.OldValue, ( DateTime? )e.NewValue ) ) );

    public DateTime? Value
    {
      get { return ( DateTime? )this.GetValue( ValueProperty ); }
      set { this.SetValue( ValueProperty, value ); }
    }

    protected virtual void OnValueChanged( DateTime? oldValue, DateTime? newValue )
    {
    }
  }

  /// <summary>A button whose DropDownContent opens in a popup (IsOpen) when clicked.</summary>
  public class DropDownButton : ContentControl
  {
    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register( "IsOpen", typeof( bool ), typeof( DropDownButton ),
      new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

    public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register( "DropDownContent", typeof( object ), typeof( DropDownButton ) );

    public bool IsOpen
    {
      get { return ( bool )this.GetValue( IsOpenProperty ); }
      set { this.SetValue( IsOpenProperty, value ); }
    }

    public object DropDownContent
    {
      get { return this.GetValue( DropDownContentProperty ); }
      set { this.SetValue( DropDownContentProperty, value ); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      ButtonBase button = this.GetTemplateChild( "PART_DropDownButton" ) as ButtonBase;
      if( button != null )
        button.Click += ( s, e ) => this.IsOpen = !this.IsOpen;
    }
  }

  public class WatermarkTextBox : TextBox
  {
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register( "Watermark", typeof( object ), typeof( WatermarkTextBox ) );

    public object Watermark
    {
      get { return this.GetValue( WatermarkProperty ); }
      set { this.SetValue( WatermarkProperty, value ); }
    }
  }

  /// <summary>A named colour of a colour picker's palette.</summary>
  public class ColorItem
  {
    public ColorItem( Color? color, string name )
    {
      this.Color = color;
      this.Name = name;
    }

    public Color? Color { get; set; }

    public string Name { get; set; }
  }
}
