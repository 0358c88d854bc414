using System;

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Edits dates with the grid's date picker (GridDateTimePicker) in the short date format; the
  /// editor the grid gives DateTime columns.
  /// </summary>
  public class DateEditor : CellEditorManager
  {
    public DateEditor()
      : base( new GridDateTimePicker() { Format = System.Windows.Forms.DateTimePickerFormat.Short } )
    {
    }
  }
}
