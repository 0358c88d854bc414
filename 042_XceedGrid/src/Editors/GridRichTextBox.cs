/*
 * Turns a RichTextBox into a grid cell editor. The constructor fixes a multiline, word-wrapping,
 * scrolling box of 250 by 125. Every ICellEditor member is implemented explicitly and forwarded to
 * a private nested RichTextBoxCellEditor, which keeps a back-reference to this control. That
 * helper turns cell values into text on the way in, and gives back text, null or DBNull.Value on
 * the way out. SelectOnFocus decides on each focus gain whether all text is selected or the
 * selection is cleared.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Utils.Data;
using Xceed.Utils.Drawing;
using Xceed.Utils.Win32;
using Xceed.Utils;


namespace Xceed.Grid.Editors
{
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridRichTextBox : RichTextBox, ICellEditor
  {
    public GridRichTextBox()
    {
      BorderStyle = BorderStyle.FixedSingle;
      AutoSize = true;

      this.WordWrap = true;
      this.Multiline = true;
      this.ScrollBars = RichTextBoxScrollBars.Both;

      this.Width = 250;
      this.Height = 125;

      m_cellEditor = new RichTextBoxCellEditor( this );
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    [Description( "Indicates if the entire content of the GridRichTextBox should be selected when it gets focus." )]
    public bool SelectOnFocus
    {
      get
      {
        return m_selectOnFocus;
      }
      set
      {
        // Assigning the current value does nothing, so SelectOnFocusChanged fires only when the
        // flag actually flips.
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

    /// <summary>
    /// Exposes the control's own protected input rules so the nested editor's IsInputKey and
    /// IsInputChar answer with them unchanged.
    /// </summary>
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

    /// <summary>
    /// The two flags record whether the last value given to SetControlValue was null or
    /// DBNull.Value, so an untouched empty box can hand back the same null form.
    /// </summary>
    private class RichTextBoxCellEditor : ICellEditor
    {
      public RichTextBoxCellEditor( GridRichTextBox gridRichTextBox )
      {
        m_gridRichTextBox = gridRichTextBox;
      }

      #region ICellEditor Members

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        // Both flags are cleared first so they describe only the most recent value, never one left
        // from an earlier cell.
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_valueWasNull = true;
          m_gridRichTextBox.Text = string.Empty;
        }
        else if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridRichTextBox.Text = string.Empty;
        }
        else
        {
          m_gridRichTextBox.Text = XceedConvert.ChangeType( value, SystemTypes.StringType, customFormatProvider ) as string;
        }
      }

      public object GetControlValue()
      {
        // Example: load DBNull.Value and leave the box empty, and DBNull.Value comes back; load
        // null, and null comes back; load 'abc' and clear it, and an empty string comes back.
        if( m_gridRichTextBox.Text == string.Empty )
        {
          if( m_valueWasNull || m_valueWasDBNull )
          {
            if( m_valueWasDBNull )
              return DBNull.Value;

            return null;
          }
        }

        return m_gridRichTextBox.Text;
      }

      public void ActivateControl( Cell cell )
      {
      }

      public bool IsActivationKey( Keys keyData )
      {
        return false;
      }

      public bool IsActivationChar( char charCode )
      {
        // Any printable character, such as a letter or digit, activates the editor, while control
        // characters like backspace or tab do not; IsActivationKey never accepts a key.
        return !char.IsControl( charCode );
      }

      public bool IsInputKey( Keys keyData )
      {
        return m_gridRichTextBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridRichTextBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_gridRichTextBox;
        }
      }

      /// <summary>
      /// This editor reports InPlace and HandleActivationClick as false, and both fitted sizes as
      /// the fixed value -1 whatever the text.
      /// </summary>
      public bool InPlace
      {
        get
        {
          return false;
        }
      }

      public bool HandleActivationClick
      {
        get
        {
          return false;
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

      private GridRichTextBox m_gridRichTextBox;
      private bool m_valueWasNull;
      private bool m_valueWasDBNull;
    }

    private bool m_selectOnFocus;
    private RichTextBoxCellEditor m_cellEditor;
  }
}
