using System;
using System.Windows.Forms;

namespace Xceed.Grid.Editors
{
  public delegate void CellEditorEventHandler( object sender, CellEditorEventArgs e );
  public delegate void GettingEditorControlValueEventHandler( object sender, GettingEditorControlValueEventArgs e );
  public delegate void ValidatingEditorEventHandler( object sender, ValidatingEditorEventArgs e );
  public delegate void QueryEditorActivationCharEventHandler( object sender, QueryEditorActivationCharEventArgs e );
  public delegate void QueryEditorActivationKeyEventHandler( object sender, QueryEditorActivationKeyEventArgs e );
  public delegate void QueryEditorBoundsEventHandler( object sender, QueryEditorBoundsEventArgs e );
  public delegate void QueryEditorFittedHeightEventHandler( object sender, QueryEditorFittedHeightEventArgs e );
  public delegate void QueryEditorFittedWidthEventHandler( object sender, QueryEditorFittedWidthEventArgs e );
  public delegate void QueryEditorInputCharEventHandler( object sender, QueryEditorInputCharEventArgs e );
  public delegate void QueryEditorInputKeyEventHandler( object sender, QueryEditorInputKeyEventArgs e );
  public delegate void SettingControlValueEventHandler( object sender, SettingControlValueEventArgs e );

  /// <summary>
  /// The value an editor control holds, converted for the cell; a handler may replace CellValue.
  /// </summary>
  public class GettingEditorControlValueEventArgs : CellEditorEventArgs
  {
    /// <summary>
    /// ReturnDataType is fixed at construction; only CellValue can be changed afterwards.
    /// </summary>
    public GettingEditorControlValueEventArgs( Control control, Cell cell, Type returnDataType, object cellValue )
      : base( control, cell )
    {
      m_returnDataType = returnDataType;
      m_cellValue = cellValue;
    }

    public Type ReturnDataType
    {
      get { return m_returnDataType; }
    }

    public object CellValue
    {
      // Holds the value converted for the cell; a handler may replace it.
      get { return m_cellValue; }
      set { m_cellValue = value; }
    }

    private Type m_returnDataType;
    private object m_cellValue;
  }

  /// <summary>
  /// Asks whether the editor's value may be assigned to its cell.
  /// </summary>
  public class ValidatingEditorEventArgs : CellEditorEventArgs
  {
    public ValidatingEditorEventArgs( Control control, Cell cell, bool valid )
      : base( control, cell )
    {
      m_valid = valid;
    }

    /// <summary>
    /// Starts at the value passed to the constructor; a handler may set it either way.
    /// </summary>
    public bool Valid
    {
      get { return m_valid; }
      set { m_valid = value; }
    }

    private bool m_valid;
  }

  /// <summary>
  /// An editor that places its control itself rather than over the whole cell.
  /// </summary>
  public interface ICellEditorPositioning
  {
    /// <summary>
    /// The rectangle is passed by ref, so an implementation adjusts it in place instead of
    /// returning a new one.
    /// </summary>
    void CalculateEditorBounds( Cell cell, ref System.Drawing.Rectangle bounds );
  }
}
