/*
 * Implements the text entry strip of a chat control, a templated control whose template supplies a
 * text box named PART_InputTextBox. OnApplyTemplate moves a PreviewKeyDown handler from any
 * previous text box to the new one. That handler turns a plain Enter into the SendMessage routed
 * command, raised from this control, while Shift+Enter inserts a newline at the caret. The typed
 * text, watermark, send button content and template, background and corner radius are dependency
 * properties for the template and for bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Represents the input control area for the chat control, allowing users to type and send messages.
  /// </summary>
  [TemplatePart( Name = PART_InputTextBox, Type = typeof( TextBox ) )]
  public class ChatInputAreaControl : Control
  {
    #region Template Parts

    /// <summary>
    /// Name the control template must give its text box; without that part, keys get no special
    /// handling.
    /// </summary>
    private const string PART_InputTextBox = "PART_InputTextBox";

    #endregion

    #region Fields

    /// <summary>
    /// The templated text box that currently carries the key handler, kept so a later template
    /// change can unhook it before hooking the new one.
    /// </summary>
    private TextBox m_inputTextBox;

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Two-way by default, so a binding on InputText writes typed text back to its source without
    /// Mode=TwoWay.
    /// </summary>
    public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register(
      "InputText",
      typeof( string ),
      typeof( ChatInputAreaControl ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInputTextChanged ) );

    public static readonly DependencyProperty InputWatermarkProperty = DependencyProperty.Register(
      "InputWatermark",
      typeof( object ),
      typeof( ChatInputAreaControl ),
      new UIPropertyMetadata( "Type a message..." ) );

    public static readonly DependencyProperty SendButtonContentProperty = DependencyProperty.Register(
      "SendButtonContent",
      typeof( object ),
      typeof( ChatInputAreaControl ),
      new UIPropertyMetadata( "Send" ) );

    public static readonly DependencyProperty SendButtonContentTemplateProperty = DependencyProperty.Register(
      "SendButtonContentTemplate",
      typeof( DataTemplate ),
      typeof( ChatInputAreaControl ),
      new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty InputAreaBackgroundProperty = DependencyProperty.Register(
      "InputAreaBackground",
      typeof( Brush ),
      typeof( ChatInputAreaControl ),
      new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
      "CornerRadius",
      typeof( CornerRadius ),
      typeof( ChatInputAreaControl ),
      new UIPropertyMetadata( new CornerRadius() ) );

    public string InputText
    {
      get
      {
        return ( string )GetValue( InputTextProperty );
      }
      set
      {
        SetValue( InputTextProperty, value );
      }
    }

    /// <summary>
    /// Static change callback required by the metadata; it forwards the old and new values to the
    /// virtual instance method, cast with as so that a non-string value arrives as null.
    /// </summary>
    private static void OnInputTextChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      if( o is ChatInputAreaControl chatInputAreaControl )
      {
        chatInputAreaControl.OnInputTextChanged( e.OldValue as string, e.NewValue as string );
      }
    }

    /// <summary>
    /// Empty hook for derived classes; the base control does nothing when the text changes.
    /// </summary>
    protected virtual void OnInputTextChanged( string oldValue, string newValue )
    {
    }

    public object InputWatermark
    {
      get
      {
        return GetValue( InputWatermarkProperty );
      }
      set
      {
        SetValue( InputWatermarkProperty, value );
      }
    }

    public object SendButtonContent
    {
      get
      {
        return GetValue( SendButtonContentProperty );
      }
      set
      {
        SetValue( SendButtonContentProperty, value );
      }
    }

    public DataTemplate SendButtonContentTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( SendButtonContentTemplateProperty );
      }
      set
      {
        SetValue( SendButtonContentTemplateProperty, value );
      }
    }

    public Brush InputAreaBackground
    {
      get
      {
        return ( Brush )GetValue( InputAreaBackgroundProperty );
      }
      set
      {
        SetValue( InputAreaBackgroundProperty, value );
      }
    }

    public CornerRadius CornerRadius
    {
      get
      {
        return ( CornerRadius )GetValue( CornerRadiusProperty );
      }
      set
      {
        SetValue( CornerRadiusProperty, value );
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Points the default style key at this type, so the theme's style and template for
    /// ChatInputAreaControl are applied rather than Control's.
    /// </summary>
    static ChatInputAreaControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatInputAreaControl ), new FrameworkPropertyMetadata( typeof( ChatInputAreaControl ) ) );
    }

    public ChatInputAreaControl()
    {
      Licenser.VerifyLicense();
    }

    #endregion

    #region Base Class Overrides

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Remove the PreviewKeyDown event from the old control, if any.
      if( m_inputTextBox != null )
      {
        // Unhooking stops the discarded text box from keeping a delegate that references this
        // control.
        m_inputTextBox.PreviewKeyDown -= new KeyEventHandler( InputTextBox_PreviewKeyDown );
      }

      // The as cast yields null if the part is missing or is not a WatermarkTextBox, and then
      // Enter and Shift+Enter keep the text box's own behaviour.
      m_inputTextBox = GetTemplateChild( PART_InputTextBox ) as WatermarkTextBox;

      // Hook-up the PreviewKeyDown event to the new control.
      if( m_inputTextBox != null )
      {
        m_inputTextBox.PreviewKeyDown += new KeyEventHandler( InputTextBox_PreviewKeyDown );
      }
    }

    #endregion

    #region Private Methods

    private void InputTextBox_PreviewKeyDown( object sender, KeyEventArgs e )
    {
      // Only Enter is handled here; every other key passes through to the text box untouched.
      if( e.Key == Key.Enter )
      {
        // This is an exact comparison, so Ctrl+Shift+Enter matches neither branch, is left
        // unhandled and reaches the text box.
        if( Keyboard.Modifiers == ModifierKeys.Shift )
        {
          // Shift+Enter - inserts a newline.
          var caretIndex = m_inputTextBox.CaretIndex;
          // Example: for the text ab with the caret at 1, the text becomes a, a newline, then b.
          m_inputTextBox.Text = m_inputTextBox.Text.Insert( caretIndex, Environment.NewLine );
          // Text is replaced as a whole, so the caret is set again to 1 + NewLine.Length, just
          // after the inserted break.
          m_inputTextBox.CaretIndex = caretIndex + Environment.NewLine.Length;

          e.Handled = true;
        }
        else if( Keyboard.Modifiers == ModifierKeys.None )
        {
          // Enter - submits the prompt.
          if( ChatControlCommands.SendMessage.CanExecute( null, this ) )
          {
            // Raised with this control as target, so it routes upward from here to a
            // CommandBinding held by an ancestor; the parameter is null.
            ChatControlCommands.SendMessage.Execute( null, this );
          }

          // Marked handled even when the command cannot run, so a plain Enter never reaches the
          // text box as a newline.
          e.Handled = true;
        }
      }
    }

    #endregion
  }
}
