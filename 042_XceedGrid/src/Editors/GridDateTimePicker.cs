/*
 * Provides a Windows Forms date picker that the grid uses as an in-place cell editor, with every
 * ICellEditor member forwarded to a private nested editor object. That object shows a null or
 * DBNull cell value as a forced-visible, unchecked check box and records which of the two it was.
 * SetControlValue must run before GetControlValue: it saves the check-box visibility the picker
 * had, and GetControlValue puts that visibility back after reading the user's choice.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Utils;
using Xceed.Validation;
using Xceed.Grid;


namespace Xceed.Grid.Editors
{
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridDateTimePicker : System.Windows.Forms.DateTimePicker, ICellEditor
  {
    private DateTimePickerCellEditor m_cellEditor;

    public GridDateTimePicker()
      : base()
    {
      m_cellEditor = new DateTimePickerCellEditor( this );
    }

    /// <summary>
    /// Exposes the protected IsInputKey and IsInputChar, so the nested editor can fall back to the
    /// stock date picker behaviour.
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
      get { return m_cellEditor; }
    }

    void ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
    {
      m_cellEditor.SetControlValue( value, customFormatProvider );
    }

    object ICellEditor.GetControlValue()
    {
      return m_cellEditor.GetControlValue();
    }

    void ICellEditor.ActivateControl( Xceed.Grid.Cell cell )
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
      get { return m_cellEditor.Control; }
    }

    bool ICellEditor.InPlace
    {
      get { return m_cellEditor.InPlace; }
    }

    bool ICellEditor.HandleActivationClick
    {
      get { return m_cellEditor.HandleActivationClick; }
    }

    int ICellEditor.GetFittedWidth()
    {
      return m_cellEditor.GetFittedWidth();
    }

    int ICellEditor.GetFittedHeight( AutoHeightMode mode )
    {
      return m_cellEditor.GetFittedHeight( mode );
    }


    /// <summary>
    /// Keeps the check-box visibility the picker had before editing, plus whether the incoming
    /// value was DBNull.
    /// </summary>
    private class DateTimePickerCellEditor : ICellEditor
    {
      public DateTimePickerCellEditor( GridDateTimePicker gridDateTimePicker )
      {
        m_gridDateTimePicker = gridDateTimePicker;
        // The visibility is captured here as well, so GetControlValue has a value to restore even
        // before any SetControlValue.
        m_showCheckBox = m_gridDateTimePicker.ShowCheckBox;
      }

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        // Saves the visibility before the null branches force the check box on.
        m_showCheckBox = m_gridDateTimePicker.ShowCheckBox;
        m_valueWasDBNull = false;

        // Null and DBNull are both shown as an unchecked check box; only the DBNull flag tells
        // them apart for GetControlValue.
        if( value == null )
        {
          m_gridDateTimePicker.ShowCheckBox = true;
          m_gridDateTimePicker.Checked = false;
          return;
        }

        if( value == System.DBNull.Value )
        {
          m_gridDateTimePicker.ShowCheckBox = true;
          m_gridDateTimePicker.Checked = false;
          m_valueWasDBNull = true;
          return;
        }

        // Checking the box first clears any unchecked state left by an earlier null value before
        // the converted date is applied with the caller's format provider.
        m_gridDateTimePicker.Checked = true;

        m_gridDateTimePicker.Value = (DateTime)XceedConvert.ChangeType( value,
          SystemTypes.DateTimeType, customFormatProvider );
      }

      public object GetControlValue()
      {
        // The current visibility is read before the saved one is restored, so the unchecked test
        // uses the state the user saw. For example, a null value forced the box on, so unchecked
        // still means null even if the picker normally hides the box.
        bool showCheckBox = m_gridDateTimePicker.ShowCheckBox;
        m_gridDateTimePicker.ShowCheckBox = m_showCheckBox;

        if( showCheckBox && ( !m_gridDateTimePicker.Checked ) )
        {
          if( m_valueWasDBNull )
            return System.DBNull.Value; //DBNull
          else
            return null;
        }

        // Otherwise the displayed date is returned, whether or not a check box was visible.
        return m_gridDateTimePicker.Value;
      }

      public void ActivateControl( Xceed.Grid.Cell cell )
      {
      }

      /// <summary>
      /// Only Alt+Down and Space start editing, matched exactly including modifiers;
      /// IsActivationChar rejects every character.
      /// </summary>
      public bool IsActivationKey( Keys keyData )
      {
        return ( Array.IndexOf( ActivationKeys, keyData ) != -1 );
      }

      public bool IsActivationChar( char charCode )
      {
        return false;
      }

      public bool IsInputKey( Keys keyData )
      {
        return m_gridDateTimePicker.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridDateTimePicker.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get { return m_gridDateTimePicker; }
      }

      public bool InPlace
      {
        get { return true; }
      }

      public bool HandleActivationClick
      {
        get { return true; }
      }

      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return m_gridDateTimePicker.PreferredHeight;
      }

      private GridDateTimePicker m_gridDateTimePicker;
      private bool m_showCheckBox;
      private bool m_valueWasDBNull;

      static private readonly Keys[] ActivationKeys = new Keys[]
      {
        Keys.Down | Keys.Alt,
        Keys.Space
      };
    }
  }
}
