/*
 * Turns a themed check box into a grid cell editor and also a cell viewer that paints a cell's
 * value without activating a control. Cell values convert to bool, and null and DBNull are shown
 * as indeterminate. The nested CheckBoxCellEditor maps Checked and Unchecked back to bool and
 * indeterminate back to DBNull or null. Before painting or editing, ApplyCellStyle copies the
 * cell's merged back color, fore color and alignment onto the control, except for properties set
 * on the control itself. GetEditorDisplayRectangle places the control either over the whole cell
 * minus a one-pixel margin or, when FitToCell is false, as a 13-pixel box placed by the cell's
 * alignment.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Xceed.UI;
using System.ComponentModel;
using Xceed.Utils;
using Xceed.Grid.Controls;

namespace Xceed.Grid.Editors
{
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridCheckBox : ThemedCheckBox, ICellEditor, ICellViewer, ICellEditorPositioning
  {
    /// <summary>
    /// The probe of which properties were set on the control runs once, on the first
    /// ApplyCellStyle.
    /// </summary>
    private bool m_ambientnessChecked;
    /// <summary>
    /// Each flag starts true and is cleared when the matching property was set on the control, so
    /// that value wins over the cell style.
    /// </summary>
    private bool m_useCellBackColor = true;
    private bool m_useCellForeColor = true;
    private bool m_useCellAlignment = true;

    private CheckBoxCellEditor m_cellEditor;

    /// <summary>
    /// True stretches the control over the whole cell; false uses a fixed 13 by 13 box placed by
    /// alignment.
    /// </summary>
    private bool m_fitToCell = true;

    public GridCheckBox()
      : base()
    {
      this.FlatStyle = FlatStyle.Flat;

      m_cellEditor = new CheckBoxCellEditor( this );
    }

    public bool FitToCell
    {
      get
      {
        return m_fitToCell;
      }
      set
      {
        m_fitToCell = value;
      }
    }

    /// <summary>
    /// Lets the nested editor reuse the check box's own key and character filtering.
    /// </summary>
    internal bool InternalIsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    #region ICellEditor Implementation

    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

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

    #endregion

    #region ICellEditorPositioning Implementation
    /// <summary>
    /// Replaces the grid's proposed editor bounds with the margin- and alignment-adjusted
    /// rectangle, so the editor lines up with the painted viewer.
    /// </summary>
    void ICellEditorPositioning.CalculateEditorBounds( Cell cell, ref Rectangle bounds )
    {
      bounds = this.GetEditorDisplayRectangle( bounds, cell.Alignment );
    }
    #endregion

    private Rectangle GetEditorDisplayRectangle( Rectangle cellDisplayRectangle, ContentAlignment cellAlignment )
    {
      // We want a one-pixel margin around the control.
      cellDisplayRectangle.Inflate( -1, -1 );

      if( m_fitToCell )
        return cellDisplayRectangle;

      // Example: a 100 by 20 cell at the origin is inflated to (1,1,98,18); MiddleCenter then
      // gives X = 1 + (98 - 13) / 2 = 43 and Y = 1 + (18 - 13) / 2 = 3.
      Rectangle editorRect = new Rectangle( cellDisplayRectangle.X, cellDisplayRectangle.Y, 13, 13 );

      switch( cellAlignment )
      {
        case ContentAlignment.MiddleCenter:
        {
          editorRect.X = cellDisplayRectangle.X + ( ( cellDisplayRectangle.Width - editorRect.Width ) / 2 );
          editorRect.Y = cellDisplayRectangle.Y + ( ( cellDisplayRectangle.Height - editorRect.Height ) / 2 );

          break;
        }
        case ContentAlignment.MiddleLeft:
        {
          editorRect.Y = cellDisplayRectangle.Y + ( ( cellDisplayRectangle.Height - editorRect.Height ) / 2 );
          break;
        }
        case ContentAlignment.MiddleRight:
        {
          editorRect.X = cellDisplayRectangle.Right - editorRect.Width;
          editorRect.Y = cellDisplayRectangle.Y + ( ( cellDisplayRectangle.Height - editorRect.Height ) / 2 );
          break;
        }
        case ContentAlignment.TopCenter:
        {
          editorRect.X = cellDisplayRectangle.X + ( ( cellDisplayRectangle.Width - editorRect.Width ) / 2 );
          break;
        }
        case ContentAlignment.TopLeft:
        {
          // The box keeps the inflated rectangle's top-left corner.
          break;
        }
        case ContentAlignment.TopRight:
        {
          editorRect.X = cellDisplayRectangle.Right - editorRect.Width;
          break;
        }
        case ContentAlignment.BottomCenter:
        {
          editorRect.X = cellDisplayRectangle.X + ( ( cellDisplayRectangle.Width - editorRect.Width ) / 2 );
          editorRect.Y = cellDisplayRectangle.Bottom - editorRect.Height;
          break;
        }
        case ContentAlignment.BottomLeft:
        {
          editorRect.Y = cellDisplayRectangle.Bottom - editorRect.Height;
          break;
        }
        case ContentAlignment.BottomRight:
        {
          editorRect.X = cellDisplayRectangle.Right - editorRect.Width;
          editorRect.Y = cellDisplayRectangle.Bottom - editorRect.Height;
          break;
        }
      }

      return editorRect;
    }

    #region ICellViewer Implementation

    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Cell cell )
    {
      // Paints through the control itself: loads the cell's value and style, resizes the control
      // to the target rectangle and shifts the origin there. Any exception yields false.
      try
      {
        ( ( ICellEditor )this ).SetControlValue( cell.Value, cell.FormatProvider );

        this.ApplyCellStyle( cell );

        Rectangle newDisplayRectangle = this.GetEditorDisplayRectangle( e.DisplayRectangle, cell.Alignment );
        this.Size = newDisplayRectangle.Size;

        e.Graphics.TranslateTransform( newDisplayRectangle.X, newDisplayRectangle.Y );

        try
        {
          this.PaintCheckBox( e.Graphics, true, this.Theme );
        }
        finally
        {
          // The translation is undone in finally, so later painting on the shared Graphics is not
          // offset even when PaintCheckBox throws.
          e.Graphics.TranslateTransform( -newDisplayRectangle.X, -newDisplayRectangle.Y );
        }

        return true;
      }
      catch
      {
        return false;
      }
    }

    int ICellViewer.GetFittedWidth( Cell cell )
    {
      return -1;
    }

    int ICellViewer.GetFittedHeight( Cell cell, AutoHeightMode mode )
    {
      return -1;
    }

    #endregion

    #region CellEditor

    private void ApplyCellStyle( Cell cell )
    {
      if( !m_ambientnessChecked )
      {
        m_ambientnessChecked = true;
        // ShouldSerializeValue is true when the property holds a value set on the control rather
        // than an inherited default, so that property opts out of the cell style.
        PropertyDescriptor ambientProp = TypeDescriptor.GetProperties( this )[ "BackColor" ];
        if( ( ambientProp != null ) && ( ambientProp.ShouldSerializeValue( this ) ) )
        { m_useCellBackColor = false; }

        ambientProp = TypeDescriptor.GetProperties( this )[ "ForeColor" ];
        if( ( ambientProp != null ) && ( ambientProp.ShouldSerializeValue( this ) ) )
        { m_useCellForeColor = false; }

        ambientProp = TypeDescriptor.GetProperties( this )[ "CheckAlign" ];
        if( ( ambientProp != null ) && ( ambientProp.ShouldSerializeValue( this ) ) )
        { m_useCellAlignment = false; }
      }

      // With all three opted out, the merged style is not fetched at all.
      if( ( !m_useCellBackColor ) && ( !m_useCellForeColor ) && ( !m_useCellAlignment ) )
        return;

      StatelessVisualGridElementStyle style = cell.GetMergedDisplayVisualStyle();

      // An ArgumentException from any assignment below ends styling early, keeping whatever was
      // already applied.
      try
      {
        if( m_useCellBackColor )
        {
          Color backColor = style.BackColor;
          try
          {
            this.BackColor = backColor;
          }
          catch( ArgumentException )
          {
            // When the control rejects the cell's color, for example a translucent one, the same
            // color is retried fully opaque.
            this.BackColor = Color.FromArgb( 255, backColor );
          }
        }

        if( m_useCellForeColor )
        {
          Color foreColor = style.ForeColor;
          try
          {
            this.ForeColor = foreColor;
          }
          catch( ArgumentException )
          {
            this.ForeColor = Color.FromArgb( 255, foreColor );
          }
        }

        // build ContentAlignment out of HorizontalAlignment and VerticalAlignment

        ContentAlignment alignment = ContentAlignment.MiddleCenter;
        // Combines the two style axes into one ContentAlignment, treating Default as center on
        // both. Example: Left with Bottom gives BottomLeft.
        switch( style.HorizontalAlignment )
        {
          case HorizontalAlignment.Default:
          case HorizontalAlignment.Center:
          {
            switch( style.VerticalAlignment )
            {
              case VerticalAlignment.Top:
              {
                alignment = ContentAlignment.TopCenter;
                break;
              }
              case VerticalAlignment.Default:
              case VerticalAlignment.Center:
              {
                alignment = ContentAlignment.MiddleCenter;
                break;
              }
              case VerticalAlignment.Bottom:
              {
                alignment = ContentAlignment.BottomCenter;
                break;
              }
            }
            break;
          }
          case HorizontalAlignment.Left:
          {
            switch( style.VerticalAlignment )
            {
              case VerticalAlignment.Top:
              {
                alignment = ContentAlignment.TopLeft;
                break;
              }
              case VerticalAlignment.Default:
              case VerticalAlignment.Center:
              {
                alignment = ContentAlignment.MiddleLeft;
                break;
              }
              case VerticalAlignment.Bottom:
              {
                alignment = ContentAlignment.BottomLeft;
                break;
              }
            }
            break;
          }

          case HorizontalAlignment.Right:
          {
            switch( style.VerticalAlignment )
            {
              case VerticalAlignment.Top:
              {
                alignment = ContentAlignment.TopRight;
                break;
              }
              case VerticalAlignment.Default:
              case VerticalAlignment.Center:
              {
                alignment = ContentAlignment.MiddleRight;
                break;
              }
              case VerticalAlignment.Bottom:
              {
                alignment = ContentAlignment.BottomRight;
                break;
              }
            }
            break;
          }
        }

        this.CheckAlign = alignment;
      }
      catch( ArgumentException )
      { }
    }

    private class CheckBoxCellEditor : ICellEditor
    {
      private GridCheckBox m_gridCheckBox;
      /// <summary>
      /// Only DBNull is remembered, so an indeterminate state without this flag goes back to the
      /// cell as null.
      /// </summary>
      private bool m_valueWasDBNull;

      public CheckBoxCellEditor( GridCheckBox gridCheckBox )
      {
        m_gridCheckBox = gridCheckBox;
      }

      #region ICellEditor Implementation Members

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_gridCheckBox.CheckState = CheckState.Indeterminate;
          return;
        }

        if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridCheckBox.CheckState = CheckState.Indeterminate;
          return;
        }

        // Non-null values go through XceedConvert with the cell's format provider, and the
        // resulting bool picks Checked or Unchecked.
        bool convertedValue = ( bool )XceedConvert.ChangeType( value, SystemTypes.BooleanType,
          customFormatProvider );

        m_gridCheckBox.CheckState = ( convertedValue == true ) ? CheckState.Checked : CheckState.Unchecked;
      }

      public object GetControlValue()
      {
        // Checked and Unchecked always give a bool; only the indeterminate state reaches the null
        // or DBNull choice below.
        switch( m_gridCheckBox.CheckState )
        {
          case CheckState.Unchecked:
          {
            return false;
          }
          case CheckState.Checked:
          {
            return true;
          }
        }

        if( m_valueWasDBNull == true )
          return DBNull.Value;

        return null;
      }

      public void ActivateControl( Cell cell )
      {
        // Styles the editor like the cell before editing, matching what the viewer painted.
        m_gridCheckBox.ApplyCellStyle( cell );
      }

      public bool IsActivationKey( Keys keyData )
      {
        // Only Space starts editing from the keyboard; no character does.
        return ( keyData == Keys.Space );
      }

      public bool IsActivationChar( char charCode )
      {
        // No char triggers activation.
        return false;
      }

      public bool IsInputKey( Keys keyData )
      {
        return m_gridCheckBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridCheckBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_gridCheckBox;
        }
      }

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
        // Matches the 13-pixel box used when FitToCell is false.
        return 13;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return 13;
      }

      #endregion
    }
    #endregion CellEditor
  }
}
