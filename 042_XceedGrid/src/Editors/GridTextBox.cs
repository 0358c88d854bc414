/*
 * Turns a single-line TextBox into an in-place grid cell editor whose ICellEditor members are
 * implemented explicitly and forwarded to a private nested TextBoxCellEditor. That helper converts
 * cell values to text and back, keeping null and DBNull.Value apart. On activation it copies the
 * cell's merged font and colors onto the box, unless those properties were already set on the box.
 * Its IsInputKey hands Up and Down, and Left or Right at either end of the text, back to the grid.
 * ICellEditorPositioning shrinks the bounds of a borderless box, and SelectOnFocus, on by default,
 * sets the selection on focus and after each load.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Xceed.Editors;
using Xceed.Utils.Data;
using Xceed.Utils.Drawing;
using Xceed.Utils.Win32;
using Xceed.Utils;


namespace Xceed.Grid.Editors
{
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridTextBox : TextBox, ICellEditor, ICellEditorPositioning
  {
    public GridTextBox()
    {
      this.BorderStyle = GridTextBox.DefaultBorderStyle;

      // With AutoSize off, the box height is not tied to the font height; Return and Tab are not
      // accepted as text.
      this.AutoSize = false;

      this.WordWrap = true;
      this.ScrollBars = ScrollBars.None;
      this.AcceptsReturn = false;
      this.AcceptsTab = false;

      m_cellEditor = new TextBoxCellEditor( this );
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    [Description( "Indicates if the entire content of the GridTextBox should be selected when it gets focus." )]
    public bool SelectOnFocus
    {
      get
      {
        return m_selectOnFocus;
      }
      set
      {
        if( m_selectOnFocus == value )
          return;

        m_selectOnFocus = value;

        this.OnSelectOnFocusChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectOnFocus property is changed." )]
    public event EventHandler SelectOnFocusChanged;

    protected virtual void OnSelectOnFocusChanged( EventArgs e )
    {
      if( SelectOnFocusChanged != null )
        SelectOnFocusChanged( this, e );
    }

    /// <summary>
    /// Hides the base property only to declare None, the value the constructor assigns, as the
    /// designer default; get and set pass straight to the base.
    /// </summary>
    [DefaultValue( GridTextBox.DefaultBorderStyle )]
    public new BorderStyle BorderStyle
    {
      get
      {
        return base.BorderStyle;
      }
      set
      {
        base.BorderStyle = value;
      }
    }

    protected override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );

      // Runs after the base focus handling; when the flag is off, a zero length collapses any
      // selection to the caret at SelectionStart.
      if( m_selectOnFocus )
        this.SelectAll();
      else
        this.SelectionLength = 0;
    }

    internal bool InternalIsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    #region ICellEditor Members

    void ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
    {
      m_cellEditor.SetControlValue( value, customFormatProvider );
    }

    object ICellEditor.GetControlValue()
    {
      return m_cellEditor.GetControlValue();
    }

    void ICellEditor.ActivateControl( Cell cell )
    {
      m_cellEditor.ActivateControl( cell );
    }

    bool ICellEditor.IsActivationKey( Keys keyData )
    {
      return m_cellEditor.IsActivationKey( keyData );
    }

    bool ICellEditor.IsActivationChar( char charCode )
    {
      return m_cellEditor.IsActivationChar( charCode );
    }

    bool ICellEditor.IsInputKey( Keys keyData )
    {
      return m_cellEditor.IsInputKey( keyData );
    }

    bool ICellEditor.IsInputChar( char charCode )
    {
      return m_cellEditor.IsInputChar( charCode );
    }

    Control ICellEditor.Control
    {
      get
      {
        return m_cellEditor.Control;
      }
    }

    bool ICellEditor.InPlace
    {
      get
      {
        return m_cellEditor.InPlace;
      }
    }

    bool ICellEditor.HandleActivationClick
    {
      get
      {
        return m_cellEditor.HandleActivationClick;
      }
    }

    int ICellEditor.GetFittedWidth()
    {
      return m_cellEditor.GetFittedWidth();
    }

    int ICellEditor.GetFittedHeight( AutoHeightMode mode )
    {
      return m_cellEditor.GetFittedHeight( mode );
    }

    #endregion ICellEditor Members

    #region ICellEditorPositioning Members

    void ICellEditorPositioning.CalculateEditorBounds( Cell cell, ref Rectangle bounds )
    {
      // Example with no border: bounds (10, 20, 100, 18) become (13, 21, 93, 16). That is 3 pixels
      // in from the left, 4 from the right and 1 from the top and bottom. With any other
      // BorderStyle the bounds are left unchanged.
      if( this.BorderStyle == BorderStyle.None )
      {
        // Normally, the TextBox adds an internal spacing inside. However, if its BorderStyle is set to None,
        // it must be done manually.
        bounds.Y += 1;
        bounds.Height -= 2;
        bounds.X += 3;
        bounds.Width -= 7;
      }
    }

    #endregion

    /// <summary>
    /// Holds per-control state: the null flags used by the value round trip, and the once-only
    /// decision about which appearance properties follow the cell.
    /// </summary>
    private class TextBoxCellEditor : ICellEditor
    {
      public TextBoxCellEditor( GridTextBox textBox )
      {
        m_textBox = textBox;
      }

      #region ICellEditor Members

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        // Both flags are reset first so they reflect only the value being loaded now.
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_valueWasNull = true;
          m_textBox.Text = String.Empty;
        }
        else if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_textBox.Text = String.Empty;
        }
        else
        {
           // The cast throws InvalidCastException if the conversion returns anything other than a
           // string or null.
           m_textBox.Text = ( string )XceedConvert.ChangeType( value, SystemTypes.StringType, customFormatProvider );
        }

        // Setting Text changes the selection, so the SelectOnFocus rule is applied again after
        // every load, not only on focus.
        if( m_textBox.SelectOnFocus )
          m_textBox.SelectAll();
        else
          m_textBox.SelectionLength = 0;
      }

      public object GetControlValue()
      {
        // An empty box yields DBNull.Value or null when that was the value loaded, and
        // DBNull.Value is checked first. Any other text is returned as is, including an empty
        // string from a cleared non-null value.
        if( m_textBox.Text == String.Empty )
        {
          if( m_valueWasDBNull || m_valueWasNull )
          {
            if( m_valueWasDBNull )
              return DBNull.Value;

            return null;
          }
        }

        return m_textBox.Text;
      }

      public void ActivateControl( Cell cell )
      {
        // Decided only on the first activation: a property for which ShouldSerializeValue reports
        // a locally set value keeps that value for good. Checking again later would see the font
        // and colors this method assigns itself, and the box would stop following the cell.
        if( !m_ambientnessChecked )
        {
          m_ambientnessChecked = true;

          PropertyDescriptor propertyDescriptor;

          propertyDescriptor = TypeDescriptor.GetProperties( m_textBox )[ "BackColor" ];

          if( ( propertyDescriptor != null ) && ( propertyDescriptor.ShouldSerializeValue( m_textBox ) ) )
            m_useCellBackColor = false;

          propertyDescriptor = TypeDescriptor.GetProperties( m_textBox )[ "ForeColor" ];

          if( ( propertyDescriptor != null ) && ( propertyDescriptor.ShouldSerializeValue( m_textBox ) ) )
            m_useCellForeColor = false;


          propertyDescriptor = TypeDescriptor.GetProperties( m_textBox )[ "Font" ];

          if( ( propertyDescriptor != null ) && ( propertyDescriptor.ShouldSerializeValue( m_textBox ) ) )
            m_useCellFont = false;
        }

        // When none of the three properties follows the cell, the merged style is not even
        // fetched.
        if( !m_useCellBackColor && !m_useCellForeColor && !m_useCellFont )
          return;

        var mergedVisualStyle = cell.GetMergedDisplayVisualStyle();

        try
        {
          // A null merged font leaves the current font in place; an ArgumentException from the
          // assignment is swallowed and also leaves it.
          if( m_useCellFont && ( mergedVisualStyle.Font != null ) )
            m_textBox.Font = mergedVisualStyle.Font;
        }
        catch( ArgumentException )
        {
          // If the font is not supported by this setup, the exception is ignored and
          // the default font is used instead.
        }

        try
        {
          if( m_useCellBackColor )
          {
            var backColor = mergedVisualStyle.BackColor;

            try
            {
              // Example: a back color with alpha 128 and RGB (255, 0, 0) that the box rejects is
              // retried as the opaque (255, 255, 0, 0). The outer catch absorbs a throw from that
              // retry too.
              m_textBox.BackColor = backColor;
            }
            catch( ArgumentException )
            {
              // The control may not support a transparent BackColor: use the opaque equivalent.
              m_textBox.BackColor = Color.FromArgb( 255, backColor );
            }
          }

          if( m_useCellForeColor )
          {
            var foreColor = mergedVisualStyle.ForeColor;

            try
            {
              m_textBox.ForeColor = foreColor;
            }
            catch( ArgumentException )
            {
              m_textBox.ForeColor = Color.FromArgb( 255, foreColor );
            }
          }
        }
        catch( ArgumentException )
        {
          // Some controls may not allow transparent color. It is harmless here, so just ignore this.
        }
      }

      public bool IsActivationKey( Keys keyData )
      {
        return false;
      }

      public bool IsActivationChar( char charCode )
      {
        return !char.IsControl( charCode );
      }

      public bool IsInputKey( Keys keyData )
      {
        // Only the bare keys without modifiers are caught here, so Shift+Left goes straight to the
        // base rules. Example: with text 'abc', the caret at 3 and nothing selected, Right returns
        // false for the grid; with one character selected, Right stays with the box.
        if( ( keyData == Keys.Left ) || ( keyData == Keys.Right ) || ( keyData == Keys.Up ) || ( keyData == Keys.Down ) )
        {
          // Let the grid handle these 2 keys.
          if( ( keyData == Keys.Up ) || ( keyData == Keys.Down ) )
            return false;

          // Ask the grid to handle navigation from one cell to another if the
          // cursor is at the beginning/end of the text.

          if( m_textBox.SelectionLength == 0 )
          {
            if( ( keyData == Keys.Left ) && ( m_textBox.SelectionStart == 0 ) )
              return false;

            if( ( keyData == Keys.Right ) && ( m_textBox.SelectionStart >= m_textBox.TextLength ) )
              return false;
          }
        }

        return m_textBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_textBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_textBox;
        }
      }

      /// <summary>
      /// This editor is in place and handles the activation click, while both fitted sizes are the
      /// fixed value -1.
      /// </summary>
      public bool InPlace
      {
        get
        {
          return true;
        }
      }

      public bool HandleActivationClick
      {
        get
        {
          return true;
        }
      }

      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return -1;
      }

      #endregion ICellEditor Members

      private bool m_ambientnessChecked = false;
      private GridTextBox m_textBox;
      private bool m_valueWasNull;
      private bool m_valueWasDBNull;
      /// <summary>
      /// The three m_useCell flags start true and can only turn false, once, inside
      /// ActivateControl.
      /// </summary>
      private bool m_useCellBackColor = true;
      private bool m_useCellForeColor = true;
      private bool m_useCellFont = true;
    }

    private const BorderStyle DefaultBorderStyle = BorderStyle.None;

    private TextBoxCellEditor m_cellEditor;
    private Boolean m_selectOnFocus = true;
  }
}
