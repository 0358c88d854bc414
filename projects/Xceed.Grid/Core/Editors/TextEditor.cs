using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Edits cells in a text box (WinTextBox): the value goes through the box's Text, a mask and a
  /// password character apply to what is typed, and the box takes the cell's font, colours and
  /// alignment.
  /// </summary>
  public class TextEditor : CellEditorManager
  {
    /// <summary>
    /// Passed to every default-built template box.
    /// </summary>
    internal static readonly Type TextEditorType = typeof( TextEditor );

    /// <summary>
    /// The default template is a box with no border, which binds the cell value through "Text" and
    /// handles the activation click.
    /// </summary>
    public TextEditor()
      : this( new WinTextBox( TextEditorType, EnhancedBorderStyle.None ) )
    {
    }

    public TextEditor( WinTextBox template )
      : this( template, "Text", true )
    {
    }

    /// <summary>
    /// A text box whose typed text follows the mask (as TextViewer(string) shows it).
    /// </summary>
    public TextEditor( string mask )
      : this()
    {
      // The setter runs after this(), so the template box already exists. A null mask is stored as
      // empty.
      this.Mask = mask;
    }

    protected TextEditor( WinTextBoxBase templateControl, string propertyName, bool handleActivationClick )
      : base( templateControl, propertyName, true, handleActivationClick )
    {
    }

    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public new WinTextBoxBase TemplateControl
    {
      get { return base.TemplateControl as WinTextBoxBase; }
    }

    #region Mask, MaskPromptChar, PasswordChar

    [Category( "Behavior" )]
    [Description( "The mask the text must follow (empty: none)." )]
    public string Mask
    {
      get
      {
        // Nothing stored reads as empty, and the setter turns null into empty, so Mask is never
        // null.
        object value = this.GetPropertyValue( TextEditor.MaskPropertyKey );
        return ( value == null ) ? string.Empty : ( string )value;
      }
      set
      {
        if( value == null )
          value = string.Empty;

        // Setting the same mask again raises no MaskChanged.
        if( value == this.Mask )
          return;

        this.Properties[ TextEditor.MaskPropertyKey ] = value;
        this.RaiseEvent( TextEditor.MaskChangedEventKey, EventArgs.Empty );
      }
    }

    public event EventHandler MaskChanged
    {
      add { this.Events.AddHandler( TextEditor.MaskChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( TextEditor.MaskChangedEventKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "The character shown for the positions of the mask not yet typed." )]
    public char MaskPromptChar
    {
      get
      {
        object value = this.GetPropertyValue( TextEditor.MaskPromptCharPropertyKey );
        // '_' until a prompt character is set.
        return ( value == null ) ? '_' : ( char )value;
      }
      set
      {
        if( value == this.MaskPromptChar )
          return;

        this.Properties[ TextEditor.MaskPromptCharPropertyKey ] = value;
        this.RaiseEvent( TextEditor.MaskPromptCharChangedEventKey, EventArgs.Empty );
      }
    }

    public event EventHandler MaskPromptCharChanged
    {
      add { this.Events.AddHandler( TextEditor.MaskPromptCharChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( TextEditor.MaskPromptCharChangedEventKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "The character shown instead of each typed one ('\\0': the text itself)." )]
    public char PasswordChar
    {
      get
      {
        object value = this.GetPropertyValue( TextEditor.PasswordCharPropertyKey );
        return ( value == null ) ? '\0' : ( char )value;
      }
      // Unlike Mask and MaskPromptChar, this setter always stores the value and never raises an
      // event.
      set { this.Properties[ TextEditor.PasswordCharPropertyKey ] = value; }
    }

    #endregion

    protected override void SetControlAppearanceCore( Control control, Cell cell )
    {
      WinTextBoxBase textBox = control as WinTextBoxBase;

      // A control that is not a WinTextBoxBase gets only the base appearance; the mask, prompt and
      // password characters are not applied to it.
      if( textBox == null )
      {
        base.SetControlAppearanceCore( control, cell );
        return;
      }

      // Font, colours and alignment come from the cell first, then the mask settings from this
      // editor.
      TextEditor.CommonSetControlAppearance( textBox, cell );

      TextBoxArea area = textBox.TextBoxArea;
      area.Mask = this.Mask;
      area.MaskPromptChar = this.MaskPromptChar;
      area.PasswordChar = this.PasswordChar;
    }

    /// <summary>
    /// The text box takes the font, colours and horizontal alignment the cell shows.
    /// </summary>
    internal static void CommonSetControlAppearance( WinTextBoxBase control, Cell cell )
    {
      if( control == null )
        throw new ArgumentNullException( "control" );

      StatelessVisualGridElementStyle style = cell.GetMergedDisplayVisualStyle();
      control.Font = style.Font;

      Color backColor = style.BackColor;
      // The box always gets an opaque colour: the cell colour's alpha is replaced by 255 and its
      // RGB is kept, e.g. (128, 10, 20, 30) becomes (255, 10, 20, 30).
      control.BackColor = ( backColor.A == 255 ) ? backColor : Color.FromArgb( 255, backColor );

      Color foreColor = style.ForeColor;
      control.ForeColor = ( foreColor.A == 255 ) ? foreColor : Color.FromArgb( 255, foreColor );

      HorizontalAlignment alignment = style.HorizontalAlignment;

      // Default and Inherit carry no alignment of their own, so the cell's default one is used.
      if( ( alignment == HorizontalAlignment.Default ) || ( alignment == HorizontalAlignment.Inherit ) )
        alignment = cell.GetDefaultHorizontalAlignment();

      switch( alignment )
      {
        case HorizontalAlignment.Center:
          control.TextBoxArea.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
          break;
        case HorizontalAlignment.Right:
          control.TextBoxArea.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
          break;
        // Left, and any value not matched above, aligns left.
        default:
          control.TextBoxArea.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
          break;
      }
    }

    /// <summary>
    /// The grid's activation keys (F2, Enter, Space) and the characters the text box takes open it.
    /// </summary>
    protected override bool IsActivationKeyCore( Cell cell, Keys keyData )
    {
      return ( Array.IndexOf( GridControl.ActivationKeys, keyData ) != -1 ) || base.IsActivationKeyCore( cell, keyData );
    }

    protected override bool IsActivationCharCore( Cell cell, char charCode )
    {
      Xceed.UI.IKeyboardHandling keyboard = this.TemplateControl as Xceed.UI.IKeyboardHandling;
      // Control characters never activate the editor. A printable character does when the template
      // has no keyboard handling or when that handling takes it as input.
      return !char.IsControl( charCode ) && ( ( keyboard == null ) || keyboard.IsInputChar( charCode ) );
    }

    protected override bool IsInputKeyCore( Control control, Cell cell, Keys keyData )
    {
      // The modifiers are masked off, so Shift+Left or Ctrl+End are also kept by the box to move
      // the caret.
      switch( keyData & Keys.KeyCode )
      {
        case Keys.Left:
        case Keys.Right:
        case Keys.Home:
        case Keys.End:
          return true;
      }

      return base.IsInputKeyCore( control, cell, keyData );
    }

    /// <summary>
    /// Each key is a distinct object, matched by reference in Properties and Events.
    /// </summary>
    private static readonly object MaskPropertyKey = new object();
    private static readonly object MaskChangedEventKey = new object();
    private static readonly object MaskPromptCharPropertyKey = new object();
    private static readonly object MaskPromptCharChangedEventKey = new object();
    private static readonly object PasswordCharPropertyKey = new object();
  }
}
