/*
 * A grid cell editor built on a WinComboBox template: constructors create or accept a template and
 * pass it, with the property name "SelectedValue", to the TextEditor base, and most public members
 * simply forward to that template so designer and code settings land on it. The inherited mask and
 * password members are re-declared only to hide them from designers and IntelliSense; they still
 * forward to the base. The Core overrides move data between a cell and an editing combo box.
 * SetControlValueCore loads cell.Value into the control, GetControlValueCore converts the
 * selection or typed text back to the requested type, and IsInputKeyCore decides which arrow keys
 * the control keeps. In both value directions, AllowFreeText and an empty ValueMember select a
 * text-based path instead of the SelectedValue path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils;
using Xceed.Editors;
using System.Drawing.Design;
using Xceed.UI;

namespace Xceed.Grid.Editors
{
  public class ComboBoxEditor : TextEditor
  {
    /// <summary>
    /// Applies a cell's appearance to a combo box through the same shared routine TextEditor uses;
    /// SetControlAppearanceCore calls it for each editing control.
    /// </summary>
    internal static void CommonSetControlAppearance( Xceed.Editors.WinComboBox control,
      Cell cell )
    {
      TextEditor.CommonSetControlAppearance( control, cell );
    }
    /// <summary>
    /// Cached type handed to every WinComboBox that the parameterless and data-source constructors
    /// create.
    /// </summary>
    internal static readonly Type ComboBoxEditorType = typeof( ComboBoxEditor );

    /// <summary>
    /// Creates a borderless template, then applies the default editing behaviour through
    /// InitializeTemplateControl.
    /// </summary>
    public ComboBoxEditor()
      : this( new Xceed.Editors.WinComboBox( ComboBoxEditorType, Xceed.Editors.EnhancedBorderStyle.None ) )
    {
      this.InitializeTemplateControl();
    }

    /// <summary>
    /// The template is passed to the base as a WinTextBox. A borderless template gets an image
    /// padding of Margins(0, 1, 0, 0); a template with a border keeps its own padding.
    /// InitializeTemplateControl is not called here, so a caller-supplied template keeps its own
    /// AllowFreeText and SelectOnFocus settings.
    /// </summary>
    public ComboBoxEditor( Xceed.Editors.WinComboBox template )
      : base( ( Xceed.Editors.WinTextBox )template, "SelectedValue", true )
    {
      if( this.TemplateControl.BorderStyle == Xceed.Editors.EnhancedBorderStyle.None )
      {
        this.TemplateControl.ImagePadding = new Xceed.Editors.Margins( 0, 1, 0, 0 );
      }
    }

    /// <summary>
    /// Builds a borderless template already bound to the data source, data member and value member,
    /// then restricts it to list values.
    /// </summary>
    public ComboBoxEditor( object dataSource, string dataMember, string valueMember )
      : this( new Xceed.Editors.WinComboBox( ComboBoxEditorType, Xceed.Editors.EnhancedBorderStyle.None, dataSource, dataMember, valueMember ) )
    {
      InitializeTemplateControl();
    }

    /// <summary>
    /// Same as the three-argument overload, with a display format also given to the template.
    /// </summary>
    public ComboBoxEditor( object dataSource, string dataMember, string valueMember, string displayFormat )
      : this( new Xceed.Editors.WinComboBox( ComboBoxEditorType, Xceed.Editors.EnhancedBorderStyle.None, dataSource, dataMember, valueMember, displayFormat ) )
    {
      InitializeTemplateControl();
    }

    /// <summary>
    /// Same as the other data-bound overloads, but the template also draws an image per item from
    /// imageMember, placed and sized by imagePosition and imageSize.
    /// </summary>
    public ComboBoxEditor( object dataSource, string dataMember, string valueMember, string imageMember, ImagePosition imagePosition, Size imageSize, string displayFormat )
      : this( new Xceed.Editors.WinComboBox( ComboBoxEditorType, Xceed.Editors.EnhancedBorderStyle.None, dataSource, dataMember, valueMember, imageMember, imagePosition, imageSize, displayFormat ) )
    {
      this.InitializeTemplateControl();
    }

    /// <summary>
    /// SelectOnFocus is set on the template's text area. Turning AllowFreeText off means that,
    /// whenever ValueMember is non-empty, the value methods go through SelectedValue. It also means
    /// IsInputKeyCore leaves Left and Right to the grid.
    /// </summary>
    private void InitializeTemplateControl()
    {
      this.TemplateControl.TextBoxArea.SelectOnFocus = true;
      this.TemplateControl.AllowFreeText = false;
    }

    /// <summary>
    /// Masks have no role in a combo box editor, so this member is hidden from the property grid,
    /// IntelliSense and designer serialization while still reading and writing the base value.
    /// </summary>
    [Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    [Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never )]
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

    [Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )]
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

    [Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never )]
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

    [Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )]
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

    /// <summary>
    /// Returns the base template viewed as a WinComboBox. Every constructor passes a WinComboBox,
    /// so the cast matches the object the base received. Content serialization here is how the
    /// forwarded properties below get persisted, since they are themselves marked Hidden.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
    Category( "Data" ),
    Description( "The Control that will be used as a template to create the controls that will edit the content of cells." )]
    public new Xceed.Editors.WinComboBox TemplateControl
    {
      get
      {
        return base.TemplateControl as Xceed.Editors.WinComboBox;
      }
    }

    /// <summary>
    /// Stored only on the template. It is marked Hidden so the designer persists it once, through
    /// TemplateControl, rather than twice.
    /// </summary>
    [DefaultValue( ( string )null ),
    TypeConverter( "System.Windows.Forms.Design.DataSourceConverter, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" ),
    Category( "Data" ),
    Description( "The data source used to populate the ComboBoxEditor." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) ),
    Category( "Data" ),
    DefaultValue( "" ),
    Description( "The table to bind to within the object returned by the DataSource property." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    /// <summary>
    /// Sets the data source and data member on the template together in a single call.
    /// </summary>
    public void SetDataBinding( object dataSource, string dataMember )
    {
      this.TemplateControl.SetDataBinding( dataSource, dataMember );
    }

    /// <summary>
    /// Chooses which data source field becomes SelectedValue. An empty value switches both value
    /// methods to the text path.
    /// </summary>
    [TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
    Category( "Data" ),
    Description( "Specifies the field of the data source from which to draw the value." ),
    MergableProperty( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    /// <summary>
    /// Private ShouldSerialize and public Reset pairs are found by the designer through their
    /// naming pattern. Each pair defers to the template's matching method, so default detection
    /// lives in one place.
    /// </summary>
    private bool ShouldSerializeValueMember()
    {
      return this.TemplateControl.ShouldSerializeValueMember();
    }

    public void ResetValueMember()
    {
      this.TemplateControl.ResetValueMember();
    }

    [Category( "Appearance" ),
    Description( "The format with which the selected item is displayed in the ComboBoxEditor." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    private bool ShouldSerializeDisplayFormat()
    {
      return this.TemplateControl.ShouldSerializeDisplayFormat();
    }

    public void ResetDisplayFormat()
    {
      this.TemplateControl.ResetDisplayFormat();
    }

    [Category( "Data" ),
    TypeConverter( "Xceed.Editors.Design.ImageMemberConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
    Description( "Specifies the field of the data source from which to draw the image." ),
    MergableProperty( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    private bool ShouldSerializeImageMember()
    {
      return this.TemplateControl.ShouldSerializeImageMember();
    }

    public void ResetImageMember()
    {
      this.TemplateControl.ResetImageMember();
    }

    [Category( "Appearance" ),
    Description( "The alignment of the image." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Localizable( true )]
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

    private bool ShouldSerializeImageAlignment()
    {
      return this.TemplateControl.ShouldSerializeImageAlignment();
    }

    public void ResetImageAlignment()
    {
      this.TemplateControl.ResetImageAlignment();
    }

    [Category( "Appearance" ),
    Description( "The style with which the image is displayed." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Localizable( true )]
    public ImageStyle ImageStyle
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

    private bool ShouldSerializeImageStyle()
    {
      return this.TemplateControl.ShouldSerializeImageStyle();
    }

    public void ResetImageStyle()
    {
      this.TemplateControl.ResetImageStyle();
    }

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

    private bool ShouldSerializeImagePadding()
    {
      return this.TemplateControl.ShouldSerializeImagePadding();
    }

    public void ResetImagePadding()
    {
      this.TemplateControl.ResetImagePadding();
    }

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

    private bool ShouldSerializeImagePosition()
    {
      return this.TemplateControl.ShouldSerializeImagePosition();
    }

    public void ResetImagePosition()
    {
      this.TemplateControl.ResetImagePosition();
    }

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

    private bool ShouldSerializeImageSize()
    {
      return this.TemplateControl.ShouldSerializeImageSize();
    }

    public void ResetImageSize()
    {
      this.TemplateControl.ResetImageSize();
    }

    [Category( "Appearance" ),
    Description( "Indicates if the image should preserve its aspect ratio." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    private bool ShouldSerializePreserveImageAspectRatio()
    {
      return this.TemplateControl.ShouldSerializePreserveImageAspectRatio();
    }

    public void ResetPreserveImageAspectRatio()
    {
      this.TemplateControl.ResetPreserveImageAspectRatio();
    }

    /// <summary>
    /// Returns the template's own live item list, so changes made through it alter the template
    /// directly.
    /// </summary>
    [Category( "Data" ),
    Description( "The collection of the items contained in the ComboBoxEditor." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    public ComboBoxItemList Items
    {
      get
      {
        return this.TemplateControl.Items;
      }
    }

    /// <summary>
    /// Returns the template's live column list, in the same way as Items.
    /// </summary>
    [Category( "Data" ),
    Description( "The collection of the columns contained in the ComboBoxEditor." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    public ColumnInfoList Columns
    {
      get
      {
        return this.TemplateControl.Columns;
      }
    }

    /// <summary>
    /// The control is expected to be a WinComboBox. Left and Right are refused when free text is
    /// disallowed, leaving them to the grid rather than the control. Up and Down are always claimed
    /// by the control. Every other key defers to TextEditor.
    /// </summary>
    protected override bool IsInputKeyCore( Control control, Cell cell, Keys keyData )
    {
      Xceed.Editors.WinComboBox comboBox = control as Xceed.Editors.WinComboBox;

      if( keyData == Keys.Right || keyData == Keys.Left )
      {
        if( !comboBox.AllowFreeText )
        {
          return false;
        }
      }

      if( keyData == Keys.Up || keyData == Keys.Down )
      {
        return true;
      }

      return base.IsInputKeyCore( control, cell, keyData );
    }

    /// <summary>
    /// Order matters here. An empty selection with empty text returns cell.NullValue first, so an
    /// empty string is never handed to Convert.ChangeType, which throws when parsing "" into a type
    /// such as int. Nullable targets are unwrapped: for int?, the target becomes int.
    /// </summary>
    protected override object GetControlValueCore( Control control, Cell cell, Type returnDataType )
    {
      Xceed.Editors.WinComboBox comboBox = control as Xceed.Editors.WinComboBox;

      if( ( comboBox.SelectedItem == null ) && ( comboBox.TextBoxArea.RawText == string.Empty ) )
      {
        return cell.NullValue;
      }

      Type nullableReturnDataType = Nullable.GetUnderlyingType( returnDataType );
      if( nullableReturnDataType != null )
      {
        returnDataType = nullableReturnDataType;
      }

      // On the text path, RawText is parsed with the cell's format provider. For example, "42"
      // with an int? target yields 42.
      if( comboBox.ValueMember == string.Empty || comboBox.AllowFreeText )
      {
        return Convert.ChangeType( comboBox.TextBoxArea.RawText, returnDataType, cell.FormatProvider );
      }

      // With a value member in use, no selected value means the list held no match, so the cell's
      // null value is returned.
      if( comboBox.SelectedValue == null )
      {
        return cell.NullValue;
      }

      // An object target returns SelectedValue unchanged and skips Convert.ChangeType. That method
      // needs an IConvertible value unless the types already match.
      bool isObjectReturnDataType = ( returnDataType == SystemTypes.ObjectType );

      if( !isObjectReturnDataType )
      {
        return Convert.ChangeType( comboBox.SelectedValue, returnDataType, cell.FormatProvider );
      }

      return comboBox.SelectedValue;
    }

    /// <summary>
    /// The null test comes first so Equals is never called on a null value. A null, DBNull or
    /// cell.NullValue clears both the selection and the text.
    /// </summary>
    protected override void SetControlValueCore( Control control, Cell cell )
    {
      Xceed.Editors.WinComboBox comboBox = control as Xceed.Editors.WinComboBox;

      object v = cell.Value;

      if( v == null || v == DBNull.Value || v.Equals( cell.NullValue ) )
      {
        comboBox.SelectedItem = null;
        comboBox.TextBoxArea.RawText = string.Empty;
        return;
      }

      // The text path clears any previous selection, then shows the value formatted with the
      // cell's format provider. For example, 3.5 under a provider that uses a comma decimal
      // separator shows as "3,5".
      if( comboBox.ValueMember == string.Empty || comboBox.AllowFreeText )
      {
        comboBox.SelectedItem = null;
        comboBox.TextBoxArea.RawText = ( string )Convert.ChangeType( v, SystemTypes.StringType, cell.FormatProvider );
        return;
      }

      // The type of the value may not correspond to 
      // the type of the SelectedValue property
      Column valueMemberColumn = comboBox.DropDownControl.Columns[ comboBox.ValueMember ];

      // When the dropdown has a typed column for the value member, the cell value is converted to
      // that type, unwrapped if nullable, before selection. For example, int 5 in a cell bound to
      // a decimal column becomes 5m. Untyped or missing columns receive the raw value.
      if( ( valueMemberColumn != null ) && ( valueMemberColumn.DataType != SystemTypes.ObjectType ) )
      {
        Type nullableColumnDataType = Nullable.GetUnderlyingType( valueMemberColumn.DataType );

        Type columnDataType = valueMemberColumn.DataType;

        if( nullableColumnDataType != null )
        {
          columnDataType = nullableColumnDataType;
        }

        comboBox.SelectedValue = Convert.ChangeType( v, columnDataType, cell.FormatProvider );
      }
      else
      {
        comboBox.SelectedValue = v;
      }

      if( ( comboBox.SelectedValue == null ) && comboBox.AllowFreeText )
      {
        comboBox.TextBoxArea.RawText = ( string )Convert.ChangeType( v, SystemTypes.StringType, cell.FormatProvider );
      }
    }

    /// <summary>
    /// Shares the appearance routine with the static helper above.
    /// </summary>
    protected override void SetControlAppearanceCore( Control control, Cell cell )
    {
      CommonSetControlAppearance( control as Xceed.Editors.WinComboBox, cell );
    }
  }
}
