/*
 * Edits cells through a WinComboBox template, building on TextEditor and passing "SelectedValue"
 * to its constructor. Most public properties and their Reset and ShouldSerialize methods forward
 * straight to the template control. The mask and password members inherited from TextEditor are
 * hidden from the designer and from IntelliSense, but they still forward to the base. Cell values
 * move between the cell and the control in one of two modes. When ValueMember is empty or
 * AllowFreeText is true, the value travels as the text box's raw text. Otherwise it travels as
 * SelectedValue, converted to the type of the drop-down column named by ValueMember.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Utils;

namespace Xceed.Grid.Editors
{
  [Description( "A combo box editor control, which is applied to columns." )]
  public class ComboBoxEditor : TextEditor
  {
    /// <summary>
    /// Cached type handed to every WinComboBox this class builds itself.
    /// </summary>
    internal static readonly Type ComboBoxEditorType = typeof( ComboBoxEditor );

    #region Constructors

    /// <summary>
    /// The chained template constructor runs first, then InitializeTemplateControl adjusts the
    /// combo box built here.
    /// </summary>
    public ComboBoxEditor()
      : this( new WinComboBox( ComboBoxEditorType, EnhancedBorderStyle.None ) )
    {
      this.InitializeTemplateControl();
    }

    /// <summary>
    /// InitializeTemplateControl is not called on this path, so a caller-supplied template keeps
    /// its own AllowFreeText and SelectOnFocus settings.
    /// </summary>
    public ComboBoxEditor( WinComboBox template )
      : base( template, "SelectedValue", true )
    {
      // The Margins(0, 1, 0, 0) padding is applied only to borderless templates.
      if( this.TemplateControl.BorderStyle == EnhancedBorderStyle.None )
        this.TemplateControl.ImagePadding = new Margins( 0, 1, 0, 0 );
    }

    /// <summary>
    /// Builds a borderless combo box bound to the data source, then applies the same list-only
    /// defaults as the parameterless constructor.
    /// </summary>
    public ComboBoxEditor( object dataSource, string dataMember, string valueMember )
      : this( new WinComboBox( ComboBoxEditorType, EnhancedBorderStyle.None, dataSource, dataMember, valueMember ) )
    {
      this.InitializeTemplateControl();
    }

    public ComboBoxEditor( object dataSource, string dataMember, string valueMember, string displayFormat )
      : this( new WinComboBox( ComboBoxEditorType, EnhancedBorderStyle.None, dataSource, dataMember, valueMember, displayFormat ) )
    {
      this.InitializeTemplateControl();
    }

    public ComboBoxEditor( object dataSource
                         , string dataMember
                         , string valueMember
                         , string imageMember
                         , ImagePosition imagePosition
                         , Size imageSize
                         , string displayFormat )
      : this( new WinComboBox( ComboBoxEditorType, EnhancedBorderStyle.None, dataSource, dataMember, valueMember, imageMember, imagePosition, imageSize, displayFormat ) )
    {
      this.InitializeTemplateControl();
    }

    /// <summary>
    /// With AllowFreeText false, Left and Right go to the grid in IsInputKeyCore, and values move
    /// through SelectedValue whenever ValueMember is set.
    /// </summary>
    private void InitializeTemplateControl()
    {
      this.TemplateControl.TextBoxArea.SelectOnFocus = true;
      this.TemplateControl.AllowFreeText = false;
    }

    #endregion

    #region Mask Property ***************

    /// <summary>
    /// Hides the inherited member from the property grid and IntelliSense and keeps it out of
    /// designer code, while get and set still reach the base unchanged.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new string Mask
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

    /// <summary>
    /// Hidden like Mask; subscriptions are passed to the base event, so handlers still fire.
    /// </summary>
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

    #endregion MASK Property

    #region MaskPromptChar
    /// <summary>
    /// Hidden the same way as Mask, forwarding to the base.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new char MaskPromptChar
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

    #endregion MaskPromptChar

    #region PasswordChar Property

    /// <summary>
    /// Hidden the same way as Mask, forwarding to the base.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new char PasswordChar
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

    #endregion PasswordChar

    #region TemplateControl Property

    [Description( "The Control that will be used as a template to create the controls that will edit the content of cells." )]
    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public WinComboBox TemplateControl
    {
      get
      {
        // Uses an as cast, so it yields null if the base template were of another type.
        return base.TemplateControl as WinComboBox;
      }
    }

    #endregion

    #region DataSource Property

    /// <summary>
    /// These forwarding properties are Hidden from serialization, while TemplateControl is marked
    /// Content, so designer code records the settings through the template object.
    /// </summary>
    [Description( "The data source used to populate the ComboBoxEditor." )]
    [Category( "Data" )]
    [DefaultValue( null )]
    [TypeConverter( "System.Windows.Forms.Design.DataSourceConverter, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public object DataSource
    {
      get
      {
        return this.TemplateControl.DataSource;
      }
      set
      {
        this.TemplateControl.DataSource = value;
      }
    }

    #endregion DataSource Property

    #region DataMember Property

    [Description( "The table to bind to within the object returned by the DataSource property." )]
    [Category( "Data" )]
    [DefaultValue( "" )]
    [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public string DataMember
    {
      get
      {
        return this.TemplateControl.DataMember;
      }
      set
      {
        this.TemplateControl.DataMember = value;
      }
    }

    #endregion DataMember Property

    #region SetDataBinding method

    /// <summary>
    /// Forwards so the data source and member are set on the template in one call.
    /// </summary>
    public void SetDataBinding( object dataSource, string dataMember )
    {
      this.TemplateControl.SetDataBinding( dataSource, dataMember );
    }

    #endregion SetDataBinding method

    #region ValueMember Property

    [Description( "Specifies the field of the data source from which to draw the value." )]
    [Category( "Data" )]
    [TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [MergableProperty( false )]
    public string ValueMember
    {
      get
      {
        return this.TemplateControl.ValueMember;
      }
      set
      {
        this.TemplateControl.ValueMember = value;
      }
    }

    #region ResetValueMember method

    /// <summary>
    /// The Reset and ShouldSerialize pairs all delegate to the template, so the designer reports
    /// the template's own default state.
    /// </summary>
    public void ResetValueMember()
    {
      this.TemplateControl.ResetValueMember();
    }

    #endregion

    #region ShouldSerializeValueMember method

    private bool ShouldSerializeValueMember()
    {
      return this.TemplateControl.ShouldSerializeValueMember();
    }

    #endregion

    #endregion ValueMember Property

    #region DisplayFormat Property

    /// <summary>
    /// Forwards the format used to show the selected item.
    /// </summary>
    [Description( "The format with which the selected item is displayed in the ComboBoxEditor." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public string DisplayFormat
    {
      get
      {
        return this.TemplateControl.DisplayFormat;
      }
      set
      {
        this.TemplateControl.DisplayFormat = value;
      }
    }

    #region ResetDisplayFormat method

    public void ResetDisplayFormat()
    {
      this.TemplateControl.ResetDisplayFormat();
    }

    #endregion

    #region ShouldSerializeDisplayFormat method

    private bool ShouldSerializeDisplayFormat()
    {
      return this.TemplateControl.ShouldSerializeDisplayFormat();
    }

    #endregion

    #endregion DisplayFormat Property

    #region ImageMember Property

    /// <summary>
    /// Forwards the data source field used for item images.
    /// </summary>
    [Description( "Specifies the field of the data source from which to draw the image." )]
    [Category( "Data" )]
    [TypeConverter( "Xceed.Editors.Design.ImageMemberConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [MergableProperty( false )]
    public string ImageMember
    {
      get
      {
        return this.TemplateControl.ImageMember;
      }
      set
      {
        this.TemplateControl.ImageMember = value;
      }
    }

    #region ResetImageMember method

    public void ResetImageMember()
    {
      this.TemplateControl.ResetImageMember();
    }

    #endregion

    #region ShouldSerializeImageMember method

    private bool ShouldSerializeImageMember()
    {
      return this.TemplateControl.ShouldSerializeImageMember();
    }

    #endregion

    #endregion ImageMember Property

    #region ImageAlignment Property

    /// <summary>
    /// Image properties from here down forward each get, set, reset and serialization check to the
    /// template control.
    /// </summary>
    [Description( "The alignment of the image." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ContentAlignment ImageAlignment
    {
      get
      {
        return this.TemplateControl.ImageAlignment;
      }
      set
      {
        this.TemplateControl.ImageAlignment = value;
      }
    }

    #region ResetImageAlignment method

    public void ResetImageAlignment()
    {
      this.TemplateControl.ResetImageAlignment();
    }

    #endregion

    #region ShouldSerializeImageAlignment method

    private bool ShouldSerializeImageAlignment()
    {
      return this.TemplateControl.ShouldSerializeImageAlignment();
    }

    #endregion

    #endregion ImageAlignment Property

    #region ImageStyle Property

    [Description( "The style with which the image is displayed." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.UI.ImageStyle ImageStyle
    {
      get
      {
        return this.TemplateControl.ImageStyle;
      }
      set
      {
        this.TemplateControl.ImageStyle = value;
      }
    }

    #region ResetImageStyle method

    public void ResetImageStyle()
    {
      this.TemplateControl.ResetImageStyle();
    }

    #endregion

    #region ShouldSerializeImageStyle method

    private bool ShouldSerializeImageStyle()
    {
      return this.TemplateControl.ShouldSerializeImageStyle();
    }

    #endregion

    #endregion ImageStyle Property

    #region ImagePadding Property

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Margins ImagePadding
    {
      get
      {
        return this.TemplateControl.ImagePadding;
      }
      set
      {
        this.TemplateControl.ImagePadding = value;
      }
    }

    #region ResetImagePadding method

    public void ResetImagePadding()
    {
      this.TemplateControl.ResetImagePadding();
    }

    #endregion

    #region ShouldSerializeImagePadding method

    private bool ShouldSerializeImagePadding()
    {
      return this.TemplateControl.ShouldSerializeImagePadding();
    }

    #endregion

    #endregion ImagePadding Property

    #region ImagePosition Property

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ImagePosition ImagePosition
    {
      get
      {
        return this.TemplateControl.ImagePosition;
      }
      set
      {
        this.TemplateControl.ImagePosition = value;
      }
    }

    #region ResetImagePosition method

    public void ResetImagePosition()
    {
      this.TemplateControl.ResetImagePosition();
    }

    #endregion

    #region ShouldSerializeImagePosition method

    private bool ShouldSerializeImagePosition()
    {
      return this.TemplateControl.ShouldSerializeImagePosition();
    }

    #endregion

    #endregion ImagePosition Property

    #region ImageSize Property

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Size ImageSize
    {
      get
      {
        return this.TemplateControl.ImageSize;
      }
      set
      {
        this.TemplateControl.ImageSize = value;
      }
    }

    #region ResetImageSize method

    public void ResetImageSize()
    {
      this.TemplateControl.ResetImageSize();
    }

    #endregion

    #region ShouldSerializeImageSize method

    private bool ShouldSerializeImageSize()
    {
      return this.TemplateControl.ShouldSerializeImageSize();
    }

    #endregion

    #endregion ImageSize Property

    #region PreserveImageAspectRatio Property

    [Description( "Indicates if the image should preserve its aspect ratio." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool PreserveImageAspectRatio
    {
      get
      {
        return this.TemplateControl.PreserveImageAspectRatio;
      }
      set
      {
        this.TemplateControl.PreserveImageAspectRatio = value;
      }
    }

    #region ResetPreserveImageAspectRatio method

    public void ResetPreserveImageAspectRatio()
    {
      this.TemplateControl.ResetPreserveImageAspectRatio();
    }

    #endregion

    #region ShouldSerializePreserveImageAspectRatio method

    private bool ShouldSerializePreserveImageAspectRatio()
    {
      return this.TemplateControl.ShouldSerializePreserveImageAspectRatio();
    }

    #endregion

    #endregion PreserveImageAspectRatio Property

    #region Items Property

    /// <summary>
    /// Returns the template's own list, so items added here are added to the template.
    /// </summary>
    [Description( "The collection of the items contained in the ComboBoxEditor." )]
    [Category( "Data" )]
    [Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ComboBoxItemList Items
    {
      get
      {
        return this.TemplateControl.Items;
      }
    }

    #endregion Items Property

    #region Columns Property

    /// <summary>
    /// Returns the template's own column list; SetControlValueCore looks up the ValueMember column
    /// by name in the drop-down control's Columns.
    /// </summary>
    [Description( "The collection of the columns contained in the ComboBoxEditor." )]
    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    public ColumnInfoList Columns
    {
      get
      {
        return this.TemplateControl.Columns;
      }
    }

    #endregion Columns Property

    #region OVERRIDES

    /// <summary>
    /// Example: with AllowFreeText false, Left returns false so the grid navigates cells; with it
    /// true, Left falls through to the base. Up and Down are always claimed by the combo box.
    /// </summary>
    protected override bool IsInputKeyCore( Control control, Cell cell, Keys keyData )
    {
      WinComboBox thisControl = control as WinComboBox;

      if( keyData == Keys.Left || keyData == Keys.Right )
      {
        // We only want arrow keys if we're in FreeText mode.
        // Otherwise, we want to go to the parent table to navigate within the grid.
        if( !thisControl.AllowFreeText )
        {
          return false;
        }

      }

      if( keyData == Keys.Up || keyData == Keys.Down )
        return true;

      return base.IsInputKeyCore( control, cell, keyData );
    }

    /// <summary>
    /// Returns NullValue only when no item is selected and the text is empty; otherwise the result
    /// depends on the same mode test used in SetControlValueCore.
    /// </summary>
    protected override object GetControlValueCore( Control control, Cell cell, Type returnDataType )
    {
      WinComboBox thisControl = control as WinComboBox;

      if( ( thisControl.SelectedItem == null ) && ( thisControl.TextBoxArea.RawText == string.Empty ) )
        return cell.NullValue;

      // Nullable<T> is unwrapped so conversions target T.
      Type uType = Nullable.GetUnderlyingType( returnDataType );
      if( uType != null )
      {
        returnDataType = uType;
      }

      // Text mode converts the raw text itself. Example: text "12" with an int target passes "12"
      // to XceedConvert for Int32.
      if( ( thisControl.ValueMember == string.Empty ) || ( thisControl.AllowFreeText == true ) )
      {
        return XceedConvert.ChangeType( thisControl.TextBoxArea.RawText, returnDataType, cell.FormatProvider );
      }

      // An entry that matches no item maps back to the cell's null value.
      if( thisControl.SelectedValue == null )
        return cell.NullValue;

      // Example: SelectedValue 5 with a long? target is converted for Int64; an Object target
      // returns SelectedValue as is, without conversion.
      if( returnDataType != SystemTypes.ObjectType )
      {
        return XceedConvert.ChangeType( thisControl.SelectedValue, returnDataType, cell.FormatProvider );
      }

      return thisControl.SelectedValue;
    }

    protected override void SetControlValueCore( Control control, Cell cell )
    {
      WinComboBox thisControl = control as WinComboBox;
      object thisValue = cell.Value;

      // Null is tested first so Equals is never called on null; unlike the check box editor, an
      // empty string is not treated as null here.
      if( ( thisValue == null ) ||
          ( thisValue == DBNull.Value ) ||
          ( thisValue.Equals( cell.NullValue ) ) )
      {
        // Clears both the selection and the text, so GetControlValueCore reports NullValue for
        // this control.
        thisControl.SelectedItem = null;
        thisControl.TextBoxArea.RawText = string.Empty;
      }
      else
      {
        // Text mode shows the value as a string and drops any selection, so SelectedValue plays no
        // part in GetControlValueCore.
        if( ( thisControl.ValueMember == string.Empty ) || ( thisControl.AllowFreeText == true ) )
        {
          thisControl.SelectedItem = null;
          thisControl.TextBoxArea.RawText = ( string )XceedConvert.ChangeType( thisValue, SystemTypes.StringType, cell.FormatProvider );
        }
        else // thisControl.ValueMember != string.Empty
        {
          // The drop-down column named by ValueMember gives the type the cell value must have to
          // match the items' values.
          Column boundColumn = thisControl.DropDownControl.Columns[ thisControl.ValueMember ];

          // Example: the cell holds the string "5" and the column type is Int32, so "5" is
          // converted for Int32 before being assigned; Object or unknown columns take the raw cell
          // value.
          if( ( boundColumn != null ) && ( boundColumn.DataType != SystemTypes.ObjectType ) )
          {
            Type returnDataType = boundColumn.DataType;

            Type uType = Nullable.GetUnderlyingType( returnDataType );
            if( uType != null )
            {
              returnDataType = uType;
            }

            thisControl.SelectedValue = XceedConvert.ChangeType( thisValue, returnDataType, cell.FormatProvider );
          }
          else
          {
            thisControl.SelectedValue = thisValue;
          }

          if( ( thisControl.SelectedValue == null ) && ( thisControl.AllowFreeText == true ) )
          {
            thisControl.TextBoxArea.RawText = ( string )XceedConvert.ChangeType( thisValue, SystemTypes.StringType, cell.FormatProvider );
          }
        }
      }
    }

    protected override void SetControlAppearanceCore( Control control, Cell cell )
    {
      CommonSetControlAppearance( control as WinComboBox, cell );
    }

    #endregion OVERRIDES

    #region INTERNALS

    /// <summary>
    /// Combo boxes get exactly the TextEditor appearance logic; kept internal and static so other
    /// code in the assembly can reuse it.
    /// </summary>
    internal static void CommonSetControlAppearance( WinComboBox control, Cell cell )
    {
      TextEditor.CommonSetControlAppearance( control, cell );
    }

    #endregion INTERNALS
  }
}
