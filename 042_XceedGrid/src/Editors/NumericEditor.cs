/*
 * Edits numeric cells through a WinNumericTextBox template bound on its Value property.
 * SetControlValueCore resets the box, picks a data type with GetDataType and loads the cell value.
 * GetControlValueCore converts the box value back to the requested type.
 * CommonSetControlAppearance copies the cell's number format, null value and null text onto the
 * box. The base editor's mask and password members still work but are hidden from the designer.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Editors;

using Xceed.Utils;
using Xceed.Utils.Drawing;
using Xceed.Utils.Data;



namespace Xceed.Grid.Editors
{
  public class NumericEditor : TextEditor
  {
    internal static readonly Type NumericEditorType = typeof( NumericEditor );

    /// <summary>
    /// Both convenience constructors build a new template and turn on SelectOnFocus for its text
    /// area; a template passed in by the caller keeps its own setting.
    /// </summary>
    public NumericEditor()
        : this( new WinNumericTextBox( NumericEditorType, 0, false ) )
    {
      this.TemplateControl.TextBoxArea.SelectOnFocus = true;
    }

    public NumericEditor( Boolean allowDropDown )
        : this( new WinNumericTextBox( NumericEditorType, 0, allowDropDown ) )
    {
      this.TemplateControl.TextBoxArea.SelectOnFocus = true;
    }

    public NumericEditor( WinNumericTextBox template )
        : base( template, "Value", true )
    {
    }

    [Description( "The WinNumericTextBox control that will be used as a template to create the controls that will edit the content of cells which have a numeric datatype." )]
    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public new WinNumericTextBox TemplateControl
    {
      get
      {
        // The cast uses as, so a template of any other type reads as null.
        return base.TemplateControl as WinNumericTextBox;
      }
    }

    /// <summary>
    /// Hidden from the property grid, code completion and designer serialization, but still
    /// forwarded to the base editor; MaskPromptChar, PasswordChar and the two change events below
    /// follow the same pattern.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new String Mask
    {
      get
      {
        return base.Mask;
      }
      set
      {
        base.Mask = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler MaskChanged
    {
      add
      {
        base.MaskChanged += value;
      }
      remove
      {
        base.MaskChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new Char MaskPromptChar
    {
      get
      {
        return base.MaskPromptChar;
      }
      set
      {
        base.MaskPromptChar = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler MaskPromptCharChanged
    {
      add
      {
        base.MaskPromptCharChanged += value;
      }
      remove
      {
        base.MaskPromptCharChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new Char PasswordChar
    {
      get
      {
        return base.PasswordChar;
      }
      set
      {
        base.PasswordChar = value;
      }
    }

    protected override object GetControlValueCore( Control control, Cell cell, Type returnDataType )
    {
      WinNumericTextBox winNumericTextBox = control as WinNumericTextBox;
      object controlValue = winNumericTextBox.Value;

      // The == compares object references, so this branch is taken when Value hands back the very
      // NullValue object; the cell's own NullValue is then returned.
      if( controlValue == winNumericTextBox.NullValue )
        return cell.NullValue;

      // Nullable targets are unwrapped first: a request for int? against a box whose DataType is
      // Int32 returns the box value untouched, as does a request for object. A string request gets
      // the cell's display formatting, and any other type goes through XceedConvert.ChangeType
      // with the cell's FormatProvider.
      var underlyingReturnDataType = Nullable.GetUnderlyingType( returnDataType );
      if( underlyingReturnDataType != null )
        returnDataType = underlyingReturnDataType;

      if( ( returnDataType == winNumericTextBox.DataType ) || ( returnDataType == SystemTypes.ObjectType ) )
        return controlValue;

      if( returnDataType == SystemTypes.StringType )
        return VisualGridElement.FormatValue( controlValue, CellTextFormatInfo.CreateFromCell( cell ) );

      return Xceed.Utils.XceedConvert.ChangeType( controlValue, returnDataType, cell.FormatProvider );
    }

    protected override void SetControlValueCore( Control control, Cell cell )
    {
      WinNumericTextBox winNumericTextBox = control as WinNumericTextBox;
      object value = cell.Value;

      //Note: Reset the TextBox Value to the NullValue because it is keeping the old Value if the cells
      // are in edit mode and the datatype changes (like when we need to edit
      // a column with a different datatype).
      winNumericTextBox.ResetValue();

      // Example: with an Object column or no enforced type, a string value '12.5' resolves to
      // Double, so the branch below parses it into 12.5 with the cell's FormatProvider.
      Type dataType = GetDataType( cell, value, cell.NullValue );

      var underlyingDataType = Nullable.GetUnderlyingType( dataType );
      if( underlyingDataType != null )
        dataType = underlyingDataType;

      // Null, DBNull.Value, an empty string and a value equal to the cell's NullValue all load the
      // box's NullValue. In every branch DataType is assigned before Value.
      if( ( value == null ) || ( value == DBNull.Value ) || value.Equals( cell.NullValue ) )
      {
        winNumericTextBox.DataType = dataType;
        winNumericTextBox.Value = winNumericTextBox.NullValue;
      }
      else
      {
        String stringValue = value as String;

        if( stringValue != null )
        {
          if( stringValue.Length == 0 )
          {
            winNumericTextBox.DataType = dataType;
            winNumericTextBox.Value = winNumericTextBox.NullValue;
          }
          else
          {
            winNumericTextBox.DataType = dataType;
            winNumericTextBox.Value = XceedConvert.ChangeType( stringValue, dataType, cell.FormatProvider );
          }
        }
        else
        {
          // A non-string value sets DataType from its own runtime type, not from the type resolved
          // above.
          Type valueType = value.GetType();

          var underlyingValueType = Nullable.GetUnderlyingType( valueType );
          if( underlyingValueType != null )
            valueType = underlyingValueType;

          winNumericTextBox.DataType = valueType;
          winNumericTextBox.Value = value;
        }
      }
    }

    protected override void SetControlAppearanceCore( Control control, Cell cell )
    {
      NumericEditor.CommonSetControlAppearance( control as WinNumericTextBox, cell );
    }

    // This method helps the Setup of the TextBox
    private Type GetDataType( Cell cell, object value, object nullValue )
    {
      // Resolution order: the column's DataType when the row enforces cell data types; if there is
      // none or it is Object, the value's type, then the null value's type. String, Object or no
      // type at all falls back to Double. Example: with no enforcement, value 5 gives Int32, and
      // null with a null NullValue gives Double.
      Type dataType = null;

      if( cell == null )
        throw new ArgumentNullException( "cell" );

      CellRow row = cell.ParentRow;

      if( ( row != null ) && row.EnforceCellDataTypes )
      {
        Column column = cell.ParentColumn;

        if( column != null )
        {
          dataType = column.DataType;
        }
      }

      if( ( dataType == null ) || ( dataType == SystemTypes.ObjectType ) )
      {
        if( value != null )
        {
          dataType = value.GetType();
        }
        else if( nullValue != null )
        {
          dataType = nullValue.GetType();
        }
      }

      if( ( dataType == SystemTypes.StringType ) || ( dataType == SystemTypes.ObjectType ) || ( dataType == null ) )
      {
        dataType = SystemTypes.DoubleType;
      }

      return dataType;
    }

    internal static void CommonSetControlAppearance( WinNumericTextBox control, Cell cell )
    {
      TextEditor.CommonSetControlAppearance( control, cell );

      // GetInstance falls back to the current culture's number format when the provider is null or
      // offers none. One instance serves both editing and display, while the format specifier
      // applies to display only.
      NumberFormatInfo numberFormatInfo = NumberFormatInfo.GetInstance( cell.FormatProvider );
      String format = cell.FormatSpecifier;

      control.EditFormatProvider = numberFormatInfo;
      control.DisplayFormatProvider = numberFormatInfo;
      control.DisplayFormatSpecifier = format;
      control.NullValue = cell.NullValue;
      control.DisplayNullText = cell.NullText;
    }
  }
}
