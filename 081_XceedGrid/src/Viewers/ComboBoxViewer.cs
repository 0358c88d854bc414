using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Security.Permissions;
using Xceed.Utils;
using Xceed.Utils.Data;
using Xceed.Editors;
using Xceed.Grid.Editors;
using Xceed.UI;
using VS = System.Windows.Forms.VisualStyles;
using Margins = Xceed.UI.Margins;

namespace Xceed.Grid.Viewers
{
  public class ComboBoxViewer : TextViewer
  {
    public ComboBoxViewer()
    {
      Initialize();
    }

    /// <summary>
    /// ValueMember is stored before the binding so that the value field is known by name when the
    /// bound list is first read.
    /// </summary>
    public ComboBoxViewer( object dataSource, string dataMember, string valueMember )
      : this()
    {
      this.ValueMember = valueMember;
      this.SetDataBinding( dataSource, dataMember );
    }

    public ComboBoxViewer( object dataSource, string dataMember, string valueMember, string displayFormat )
      : this( dataSource, dataMember, valueMember )
    {
      this.DisplayFormat = displayFormat;
    }

    /// <summary>
    /// ImageMember must name a field of the bound list for any image to be shown.
    /// </summary>
    public ComboBoxViewer( object dataSource, string dataMember, string valueMember, string imageMember, ImageArea imageArea, Size imageSize, string displayFormat )
      : this( dataSource, dataMember, valueMember, displayFormat )
    {
      this.ImageMember = imageMember;
      this.ImageSize = imageSize;
      this.ImageArea = imageArea;
    }

    public ComboBoxViewer( WinComboBox control )
      : base( control )
    {
      // DisplayFormat and ValueMember are copied from the control before Initialize, so the
      // ValueMember setter finds no manager and skips its rebuild; the binding is applied after
      // Initialize.
      this.DisplayFormat = control.DisplayFormat;
      this.ValueMember = control.ValueMember;
      Initialize();
      m_dataBindingManager.SetDataBinding( control.DataSource, control.DataMember );
    }

    /// <summary>
    /// Called by every constructor; each viewer owns its own manager and BindingContext, so it does
    /// not share a currency position with any form.
    /// </summary>
    private void Initialize()
    {
      m_dataBindingManager = new DataBindingManager();
      m_dataBindingManager.BindingContext = new BindingContext();
      m_dataBindingManager.DataChanged += new DataChangedEventHandler( DataBindingManager_DataChanged );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( m_dataBindingManager != null )
        {
          // The manager is released and cleared only when disposing from code.
          m_dataBindingManager.Dispose();
          m_dataBindingManager = null;
        }
      }

      base.Dispose( disposing );
    }

    // Hide Mask and PasswordChar properties since these should not be advertised. 
    [EditorBrowsable( EditorBrowsableState.Never ), Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new string Mask
    {
      get { return base.Mask; }
      set { base.Mask = value; }
    }
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new void ResetMask()
    {
      base.ResetMask();
    }

    [EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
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

    [EditorBrowsable( EditorBrowsableState.Never ), Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new char PasswordChar
    {
      get { return base.PasswordChar; }
      set { base.PasswordChar = value; }
    }
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new void ResetPasswordChar()
    {
      base.ResetPasswordChar();
    }

    [EditorBrowsable( EditorBrowsableState.Never ), Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new event EventHandler PasswordCharChanged
    {
      add
      {
        base.PasswordCharChanged += value;
      }
      remove
      {
        base.PasswordCharChanged -= value;
      }
    }

    [Description( "The data source used to populate the ComboBoxViewer." )]
    [DefaultValue( null ), RefreshProperties( RefreshProperties.Repaint ), TypeConverter( "System.Windows.Forms.Design.DataSourceConverter, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" ), Category( "Data" )]
    public object DataSource
    {
      get
      {
        return m_dataBindingManager.DataSource;
      }
      set
      {
        if( this.Control != null )
          this.Control.DataSource = value;

        // Only the source changes; the current DataMember is kept.
        m_dataBindingManager.SetDataBinding( value, m_dataBindingManager.DataMember );
        this.OnDataSourceChanged( EventArgs.Empty );
      }
    }


    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DataSource property is changed." )]
    public event EventHandler DataSourceChanged
    {
      add
      {
        Events.AddHandler( DataSourceChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( DataSourceChangedEventKey, value );
      }
    }

    protected internal virtual void OnDataSourceChanged( EventArgs e )
    {
      this.RaiseEvent( DataSourceChangedEventKey, e );
    }

    private readonly static object DataSourceChangedEventKey = new object();



		[Description( "The specific table in the data source." ),
		Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor" ), RefreshProperties( RefreshProperties.Repaint ), DefaultValue( "" ), Category( "Data" )]
    public string DataMember
    {
      get
      {
        return m_dataBindingManager.DataMember;
      }
      set
      {
        if( this.Control != null )
          this.Control.DataMember = value;

        // Only the member changes; the current DataSource is kept.
        m_dataBindingManager.SetDataBinding( m_dataBindingManager.DataSource, value );
        this.OnDataMemberChanged( EventArgs.Empty );
      }
    }


    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DataMember property is changed." )]
		public event EventHandler DataMemberChanged
		{
			add
			{
				Events.AddHandler( DataMemberChangedEventKey, value );
			}
			remove
			{
				Events.RemoveHandler( DataMemberChangedEventKey, value );
			}
		}

		protected internal virtual void OnDataMemberChanged( EventArgs e )
		{
			this.RaiseEvent( DataMemberChangedEventKey, e );
		}

		private readonly static object DataMemberChangedEventKey = new object();


		#region Viewer-Specific Properties

    [Description( "Specifies the field of the data source from which to draw the value." ), MergableProperty( false )]
    [TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ), Category( "Data" )]
    public string ValueMember
    {
      get
      {
        object value = this.GetPropertyValue( ValueMemberPropertyKey );
        if( value != null )
          return (string)value;
        return this.DefaultValueMember;
      }
      set
      {
        if( this.Control != null )
          this.Control.ValueMember = value;

        // ValueMember may be empty but never null; ResetValueMember returns it to the default,
        // which is empty.
        if( value == null )
          throw new ArgumentNullException( "ValueMember" );

        // Assigning the same name again skips the rebuild and the change event.
        if( value.Equals( GetPropertyValue( ValueMemberPropertyKey ) ) )
          return;

        this.Properties[ ValueMemberPropertyKey ] = value;

        // The constructor that takes a WinComboBox sets ValueMember before Initialize creates the
        // manager, so the index rebuild is skipped there. Otherwise the index is rebuilt at once
        // from the new field, which also clears both caches.
        if( m_dataBindingManager != null )
          this.DataBindingManager_DataChanged( m_dataBindingManager, new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
        OnValueMemberChanged( EventArgs.Empty );
      }
    }
    protected virtual string DefaultValueMember
    {
      get
      {
        return String.Empty;
      }
    }
    public void ResetValueMember()
    {
      if( this.Control != null )
        this.Control.ResetValueMember();

      if( this.IsPropertyDefined( ValueMemberPropertyKey ) )
      {
        this.RemovePropertyValue( ValueMemberPropertyKey );
        if( m_dataBindingManager != null )
          this.DataBindingManager_DataChanged( m_dataBindingManager, new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
        this.OnValueMemberChanged( EventArgs.Empty );
      }
    }
    internal bool ShouldSerializeValueMember()
    {
      return this.IsPropertyDefined( ValueMemberPropertyKey );
    }


    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ValueMember property is changed." )]
    public event EventHandler ValueMemberChanged
    {
      add
      {
        Events.AddHandler( ValueMemberChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ValueMemberChangedEventKey, value );
      }
    }

    protected virtual void OnValueMemberChanged( EventArgs e )
    {
      this.RaiseEvent( ValueMemberChangedEventKey, e );
    }

    private readonly static object ValueMemberPropertyKey = new object();
    private readonly static object ValueMemberChangedEventKey = new object();

    #endregion

    #region DisplayFormat Property

    [Description( "The format with which the selected item is displayed in the ComboBoxViewer." ), Category( "Appearance" ), AmbientValue( null )]
    public string DisplayFormat
    {
      get
      {
        object value = this.GetPropertyValue( DisplayFormatPropertyKey );
        if( value != null )
          return (string)value;
        return this.DefaultDisplayFormat;
      }
      set
      {
        if( this.Control != null )
          this.Control.DisplayFormat = value;

        // Null is not stored; it clears the assigned format so the getter falls back to the one
        // built from field names.
        if( value == null )
        {
          ResetDisplayFormat();
          return;
        }

        if( value.Equals( GetPropertyValue( DisplayFormatPropertyKey ) ) )
          return;

        //count of % chars should be an even number
        int count = 0;
        foreach( char ch in value.ToCharArray() )
          if( ch == '%' )
            count++;

        // Each field name is wrapped in a pair of '%' and "%%" stands for a single '%', so a valid
        // format always has an even count; "%Name% (100%%)" has four.
        if( count % 2 != 0 )
          throw new ArgumentException( "The DisplayFormat property must contain an even number of percent (%) characters.", "DisplayFormat" );

        Properties[ DisplayFormatPropertyKey ] = value;
        // Only the text cache depends on the format, so the image cache is kept.
        m_displayTextDictionary = null;
        OnDisplayFormatChanged( EventArgs.Empty );
      }
    }

    protected virtual string DefaultDisplayFormat
    {
      get
      {
        // With fields Id and Name this gives "%Id%, %Name%"; with no fields it is empty, and the
        // text shown is then empty for every row.
        StringBuilder sb = new StringBuilder();

        DataBindingManager.FieldDescriptor[] fields = m_dataBindingManager.Fields;
        for( int i = 0; i < fields.Length; i++ )
        {
          if( sb.Length > 0 )
            sb.Append( ", " );
          sb.Append( '%' );
          sb.Append( fields[ i ].Name );
          sb.Append( '%' );
        }
        return sb.ToString();
      }
    }

    public void ResetDisplayFormat()
    {
      if( this.Control != null )
        this.Control.ResetDisplayFormat();

      if( this.IsPropertyDefined( DisplayFormatPropertyKey ) )
      {
        this.RemovePropertyValue( DisplayFormatPropertyKey );
        this.m_displayTextDictionary = null;
        this.OnDisplayFormatChanged( EventArgs.Empty );
      }
    }
    private bool ShouldSerializeDisplayFormat()
    {
      return this.IsPropertyDefined( DisplayFormatPropertyKey );
    }


    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DisplayFormat property is changed." )]
    public event EventHandler DisplayFormatChanged
    {
      add
      {
        Events.AddHandler( DisplayFormatChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( DisplayFormatChangedEventKey, value );
      }
    }

    protected virtual void OnDisplayFormatChanged( EventArgs e )
    {
      this.RaiseEvent( DisplayFormatChangedEventKey, e );
    }

    private readonly static object DisplayFormatPropertyKey = new object();
    private readonly static object DisplayFormatChangedEventKey = new object();

    #endregion

    #region ImageMember Property

    [MergableProperty( false )]
    [TypeConverter( "Xceed.Grid.Design.ImageMemberConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    public string ImageMember
    {
      get
      {
        object value = this.GetPropertyValue( ImageMemberPropertyKey );
        if( value != null )
          return (string)value;
        return this.DefaultImageMember;
      }
      set
      {
        // An empty string, not null, means no image member; it is also the default.
        if( value == null )
          throw new ArgumentNullException( "ImageMember" );

        if( value.Equals( this.GetPropertyValue( ImageMemberPropertyKey ) ) )
          return;

        this.Properties[ ImageMemberPropertyKey ] = value;
        // Only the image cache depends on ImageMember, so the text cache is kept.
        this.m_displayImageDictionary = null;
        this.OnImageMemberChanged( EventArgs.Empty );
      }
    }

    protected virtual string DefaultImageMember
    {
      get
      {
        return String.Empty;
      }
    }

    public void ResetImageMember()
    {
      if( this.IsPropertyDefined( ImageMemberPropertyKey ) )
      {
        this.RemovePropertyValue( ImageMemberPropertyKey );
        this.m_displayImageDictionary = null;
        this.OnImageMemberChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeImageMember()
    {
      return this.IsPropertyDefined( ImageMemberPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ImageMember property is changed." )]
    public event EventHandler ImageMemberChanged
    {
      add
      {
        Events.AddHandler( ImageMemberChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ImageMemberChangedEventKey, value );
      }
    }

    protected virtual void OnImageMemberChanged( EventArgs e )
    {
      this.RaiseEvent( ImageMemberChangedEventKey, e );
    }

    private readonly static object ImageMemberPropertyKey = new object();
    private readonly static object ImageMemberChangedEventKey = new object();

		#endregion ImageMember Property

		/// <include file='../XmlDoc/ViewerImageAlignmentProps.xml' path='Viewer/ViewerImageAlignmentProps/*' />
		[Browsable( true ), Localizable( true ), Category( "Appearance" ), Description( "The alignment of the image in the ImageArea." )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		new public ViewerImageAlignment ImageAlignment
		{
			get
			{
				return base.ImageAlignment;
			}
			set
			{
				base.ImageAlignment = value;
			}
		}

    /// <include file='../XmlDoc/ViewerImageAlignmentProps.xml' path='Viewer/ViewerImageAlignmentProps/Reset/*' />
    new public void ResetImageAlignment()
    {
      base.ResetImageAlignment();
    }

    /// <summary>
    /// Gets a value indicating whether the value of the <see cref="ImageArea" /> property has been changed and must be persisted.
    /// </summary>
    /// <value>
    /// <b>true</b> if the value of the <see cref="ImageArea" /> property has been changed and must be persisted; otherwise, <b>false</b>.
    /// </value>
    private bool ShouldSerializeImageArea()
    {
      // Persisted only when it differs from the default.
      return ( this.ImageArea != DefaultImageArea );
    }

    /// <include file='../XmlDoc/ViewerImageAlignmentProps.xml' path='Viewer/ViewerImageAlignmentProps/DefaultValue/*' />
    new private bool ShouldSerializeImageAlignment()
    {
      return ( this.ImageAlignment != DefaultImageAlignment );
    }


    /// <include file='../XmlDoc/ViewerImageAlignmentProps.xml' path='Viewer/ViewerImageAlignmentProps/Changed/*' />
    [Category( "Property Changed" ), Browsable( true ), Description( "Raised when the value of the ImageAlignment property is changed." )]
    new public event EventHandler ImageAlignmentChanged
    {
			add
			{
				base.ImageAlignmentChanged += value;
      }
      remove
      {
        base.ImageAlignmentChanged -= value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageAreaProps.xml' path='Viewer/ViewerImageAreaProps/*' />
    [Browsable( true ), Category( "Appearance" ), Description( "The area where the viewer's image is displayed." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    new public ImageArea ImageArea
    {
      get
      {
        return base.ImageArea;
      }
      set
      {
        base.ImageArea = value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageAreaProps.xml' path='Viewer/ViewerImageAreaProps/Reset/*' />
    new public void ResetImageArea()
    {
      base.ResetImageArea();
    }


    /// <include file='../XmlDoc/ViewerImageAreaProps.xml' path='Viewer/ViewerImageAreaProps/Changed/*' />
    [Description( "Raised when the value of the ImageArea property is changed." )]
    [Browsable( true ), Category( "Property Changed" )]
    new public event EventHandler ImageAreaChanged
    {
      add
      {
        base.ImageAreaChanged += value;
      }
      remove
      {
        base.ImageAreaChanged -= value;
      }
    }

    /// <include file='../XmlDoc/ViewerImagePaddingProps.xml' path='Viewer/ViewerImagePaddingProps/*' />
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Category( "Appearance" ), Browsable( true ), Description( "The padding surrounding the viewer's image." )]
    new public Margins ImagePadding
    {
      get
      {
        return base.ImagePadding;
      }
      set
      {
        base.ImagePadding = value;
      }
    }


    /// <include file='../XmlDoc/ViewerImagePaddingProps.xml' path='Viewer/ViewerImagePaddingProps/Reset/*' />
    new public void ResetImagePadding()
    {
      base.ResetImagePadding();
    }

    /// <summary>
    /// Gets a value indicating whether the value of the <see cref="ImagePadding" /> property has been changed and must be persisted.
    /// </summary>
    /// <value>
    /// <b>true</b> if the value of the <see cref="ImagePadding" /> property has been changed and must be persisted; otherwise, <b>false</b>.
    /// </value>
    private bool ShouldSerializeImagePadding()
    {
      return ( this.ImagePadding != DefaultImagePadding );
    }


    /// <include file='../XmlDoc/ViewerImagePaddingProps.xml' path='Viewer/ViewerImagePaddingProps/Changed/*' />
    [Category( "Property Changed" ), Browsable( true ), Description( "Raised when the value of the ImagePadding property is changed." )]
    new public event EventHandler ImagePaddingChanged
    {
      add
      {
        base.ImagePaddingChanged += value;
      }
      remove
      {
        base.ImagePaddingChanged -= value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageSizeProps.xml' path='Viewer/ViewerImageSizeProps/*' />
    [Browsable( true ), Category( "Appearance" ), Description( "The size of the viewer's image." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    new public Size ImageSize
    {
      get
      {
        return base.ImageSize;
      }
      set
      {
        base.ImageSize = value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageSizeProps.xml' path='Viewer/ViewerImageSizeProps/Reset/*' />
    new public void ResetImageSize()
    {
      base.ResetImageSize();
    }

    /// <summary>
    /// Gets a value indicating whether the value of the <see cref="ImageSize" /> property has been changed and must be persisted.
    /// </summary>
    /// <value>
    /// <b>true</b> if the value of the <see cref="ImageSize" /> property has been changed and must be persisted; otherwise, <b>false</b>.
    /// </value>
    private bool ShouldSerializeImageSize()
    {
      return ( this.ImageSize != DefaultImageSize );
    }


    /// <include file='../XmlDoc/ViewerImageSizeProps.xml' path='Viewer/ViewerImageSizeProps/Changed/*' />
    [Browsable( true ), Category( "Property Changed" ), Description( "Raised when the value of the ImageSize property is changed." )]
    new public event EventHandler ImageSizeChanged
    {
      add
      {
        base.ImageSizeChanged += value;
      }
      remove
      {
        base.ImageSizeChanged -= value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageStyleProps.xml' path='Viewer/ViewerImageStyleProps/*' />
    [Browsable( true ), Localizable( true ), Category( "Appearance" ), Description( "Indicates the style with which the image is displayed." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    new public ImageStyle ImageStyle
    {
      get
      {
        return base.ImageStyle;
      }
      set
      {
        base.ImageStyle = value;
      }
    }


    /// <include file='../XmlDoc/ViewerImageStyleProps.xml' path='Viewer/ViewerImageStyleProps/Reset/*' />
    new public void ResetImageStyle()
    {
      base.ResetImageStyle();
    }

    /// <summary>
    /// Gets a value indicating whether the value of the <see cref="ImageStyle" /> property has been changed and must be persisted.
    /// </summary>
    /// <value>
    /// <b>true</b> if the value of the <see cref="ImageStyle" /> property has been changed and must be persisted; otherwise, <b>false</b>.
    /// </value>
    private bool ShouldSerializeImageStyle()
    {
      return ( this.ImageStyle != DefaultImageStyle );
    }


    /// <include file='../XmlDoc/ViewerImageStyleProps.xml' path='Viewer/ViewerImageStyleProps/Changed/*' />
    [Browsable( true ), Category( "Property Changed" ), Description( "Raised when the value of the ImageStyle property is changed." )]
    new public event EventHandler ImageStyleChanged
    {
      add
      {
        base.ImageStyleChanged += value;
      }
      remove
      {
        base.ImageStyleChanged -= value;
      }
    }


    /// <include file='../XmlDoc/ViewerPreserveImageAspectRatioProps.xml' path='Viewer/ViewerPreserveImageAspectRatioProps/*' />
    [Browsable( true ), Category( "Appearance" ), Description( "Indicates if the image should preserve its aspect ratio." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    new public bool PreserveImageAspectRatio
    {
      get
      {
        return base.PreserveImageAspectRatio;
      }
      set
      {
        base.PreserveImageAspectRatio = value;
      }
    }


    /// <include file='../XmlDoc/ViewerPreserveImageAspectRatioProps.xml' path='Viewer/ViewerPreserveImageAspectRatioProps/Reset/*' />
    new public void ResetPreserveImageAspectRatio()
    {
      base.ResetPreserveImageAspectRatio();
    }

    /// <summary>
    /// Gets a value indicating whether the value of the <see cref="PreserveImageAspectRatio" /> property has been changed and must be persisted.
    /// </summary>
    /// <value>
    /// <b>true</b> if the value of the <see cref="PreserveImageAspectRatio" /> property has been changed and must be persisted; otherwise, <b>false</b>.
    /// </value>
    private bool ShouldSerializePreserveImageAspectRatio()
    {
      return ( this.PreserveImageAspectRatio != DefaultPreserveImageAspectRatio );
    }


    /// <include file='../XmlDoc/ViewerPreserveImageAspectRatioProps.xml' path='Viewer/ViewerPreserveImageAspectRatioProps/Changed/*' />
    [Browsable( true ), Category( "Property Changed" ), Description( "Raised when the value of the PreserveImageAspectRatio property is changed." )]
    new public event EventHandler PreserveImageAspectRatioChanged
    {
      add
      {
        base.PreserveImageAspectRatioChanged += value;
      }
      remove
      {
        base.PreserveImageAspectRatioChanged -= value;
      }
    }


		/// <summary>
		/// Gets a reference to the control associated with this <see cref="ComboBoxViewer"/>.
		/// </summary>
		[Browsable( false )]
		public new WinComboBox Control
		{
			get
			{
				// Null when the attached control is not a WinComboBox.
				return base.Control as WinComboBox;
			}
		}

		/// <summary>
		/// Sets the data source and data member of the <see cref="ComboBoxViewer"/>.
		/// </summary>
		public void SetDataBinding( object dataSource, string dataMember )
		{
			if( this.Control != null )
				this.Control.SetDataBinding( dataSource, dataMember );

			// The control and this viewer's own manager are bound separately, so both must receive
			// the same source and member.
			m_dataBindingManager.SetDataBinding( dataSource, dataMember );
			// Both change events are raised even when only one of the two values differs.
			this.OnDataSourceChanged( EventArgs.Empty );
			this.OnDataMemberChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Returns the names of the selectable columns in the associated datasource.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never ), StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		public ArrayList GetColumnNames()
		{
			ArrayList names = new ArrayList();

      // When a control is attached its columns are listed; otherwise the field names of the bound
      // list are used.
      WinComboBox control = this.Control;
      if( control != null )
      {
        foreach( ColumnInfo columnInfo in control.Columns )
        {
          names.Add( columnInfo.Name );
        }
      }
      else
      {
        foreach( DataBindingManager.FieldDescriptor field in m_dataBindingManager.Fields )
        {
          names.Add( field.Name );
        }
      }

      return names;
    }
    protected override ViewerImageAlignment DefaultImageAlignment
    {
      get
      {
        // Images in this viewer default to the top-left corner.
        return ViewerImageAlignment.TopLeft;
      }
    }

		protected override void SetControlValueCore( Cell cell )
		{
			WinComboBox control = this.Control;
			object o = cell.Value;

      // A null, DBNull or NullValue cell clears both the selection and the text.
      if( ( o == null ) || ( o == System.DBNull.Value ) || ( o.Equals( cell.NullValue ) ) )
			{
        control.SelectedItem = null;
        control.TextBoxArea.RawText = string.Empty;
        return;
			}

			// Without a ValueMember there is nothing to match against, and with free text allowed
			// the value is shown as typed rather than being selected from the list.
			if( ( control.ValueMember == string.Empty ) || ( control.AllowFreeText ) )
			{
        control.SelectedItem = null;
        control.TextBoxArea.RawText = (string)System.Convert.ChangeType( o, SystemTypes.StringType, cell.FormatProvider );
				return;
			}

      // Set the value to the associated selected item 
      // or set the free text value
      Column column = control.DropDownControl.Columns[ control.ValueMember ];
      if( column != null )
        control.SelectedValue = System.Convert.ChangeType( o, column.DataType, cell.FormatProvider );
      else
        control.SelectedValue = o;     

			if( ( control.SelectedValue == null ) && ( control.AllowFreeText ) )
        control.TextBoxArea.RawText = (string)System.Convert.ChangeType( o, SystemTypes.StringType, cell.FormatProvider );
		}
		protected override void SetControlAppearanceCore( Cell cell )
		{
      ComboBoxEditor.CommonSetControlAppearance( this.Control, cell );
		}

		protected override string GetTextCore( object value, CellTextFormatInfo formatInfo, GridElement gridElement )
		{
			// Unbound text is returned without being cached, so nothing stale remains once a list
			// is bound.
			if( !m_dataBindingManager.Bound )
      {
        return string.Empty;
			}

			string result;

			// We need to special handle a value of null so that it can be used to successfully
			// key into the Hashtable that may be created below.
			object keyValue = value ?? NullKey;

			// Lookup the display value using the specified value into the cache,
			// if it is there, then we are done.
			if( m_displayTextDictionary != null )
			{
				// A stored string is returned at once; only a miss goes on to format and store the
				// text.
				if( m_displayTextDictionary.Contains( keyValue ) )
					return m_displayTextDictionary[ keyValue ] as string;
			}

			// The display value doesn't exist yet, so create it now...
			if( m_displayTextDictionary == null )
			{
				m_displayTextDictionary = new Hashtable();
			}

			result = FormatValueToDisplayText( value, formatInfo );

			// Cache this new display string using a key value that is a singleton
			// in the case where value is null, otherwise use it as is. GetTextCore will
			// use the same logic to calclulate the key and use it to lookup the hashtable.
			m_displayTextDictionary.Add( keyValue, result );

			return result;
		}

		protected override Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
		{
			if( !m_dataBindingManager.Bound )
				return null;

			Image result;

			// We need to special handle a value of null so that it can be used to successfully
			// key into the Hashtable that may be created below.
			object keyValue = value ?? NullKey;

			// Lookup the display value using the specified value into the cache,
			// if it is there, then we are done.
			if( ( m_displayImageDictionary != null ) && ( m_displayImageDictionary.Contains( keyValue ) ) )
			{
				return m_displayImageDictionary[ keyValue ] as Image;
			}

			// The display value doesn't exist yet, so create it now...
			if( m_displayImageDictionary == null )
			{
				m_displayImageDictionary = new Hashtable();
			}

			result = FormatValueToDisplayImage( value, formatInfo );

			// Cache this new display string using a key value that is a singleton
			// in the case where value is null, otherwise use it as is. GetImageCore will
			// use the same logic to calclulate the key and use it to lookup the hashtable.
			m_displayImageDictionary.Add( keyValue, result );

			return result;
		}
		#region private methods

    /// <summary>
    /// Event handler for DataBindingManager.DataChanged
    /// Regenerate the hashtables whenever the data changes.
    /// </summary>
    private void DataBindingManager_DataChanged( object sender, DataChangedEventArgs e )
    {
      // Runs on every change to the bound list and when ValueMember changes: both caches are
      // dropped and the value-to-row index is rebuilt from scratch.
      int dataRowCount = m_dataBindingManager.RowCount;
      DataBindingManager.FieldDescriptor valueField = m_dataBindingManager.GetField( this.ValueMember );

      m_displayTextDictionary = null;
      m_displayImageDictionary = null;

      // With no matching value field the index is null, so every value then shows as empty text
      // and no image until a field is found.
      if( valueField == null )
      {
        m_indexDictionary = null;
        m_indexDataType = null;
        return;
      }

      // The index maps each value of the value field to its row number, sized to the row count.
      m_indexDictionary = new Hashtable( dataRowCount );

      Type type = valueField.DataType;
      Type underlyingType = Nullable.GetUnderlyingType( type );
      // The lookup key is converted to the non-nullable type, since Convert.ChangeType rejects
      // Nullable targets; an int? field gives int here.
      m_indexDataType = underlyingType ?? type;

      DataStore valueDataStore = valueField.DataStore;

      for( int dataRow = 0; dataRow < dataRowCount; dataRow++ )
      {
        object value = valueDataStore.GetData( dataRow );

        // If the value is null then we need to use the NullKey singleton
        // to successfully store and retrieve a null value into the Hashtable.
        if( value == null )
          value = NullKey;

        // When several rows hold the same value in the value field (null rows sharing one key),
        // the first of them is kept, as a combo box selects the first matching row.
        if( !m_indexDictionary.Contains( value ) )
          m_indexDictionary.Add( value, dataRow );
      }
    }

		private Image FormatValueToDisplayImage( object value, CellImageFormatInfo formatInfo )
		{
			string imageMemberName = this.ImageMember;
			// No image is looked up when there is no index or no ImageMember has been set.
			if( ( m_indexDictionary == null ) || ( imageMemberName == string.Empty ) )
				return null;

			// The value can be null, dbnull or the same instance as formatInfo.NullValue, since the value reference
			// passed in is from Cell.Value, which is not converted to the formatInfo.NullValue.
			object key;
			if( ( value == null ) || ( value == System.DBNull.Value ) || ( value.Equals( formatInfo.NullValue ) ) )
			{
				key = NullKey;
			}
			else if( m_indexDataType != SystemTypes.ObjectType )
			{
				key = System.Convert.ChangeType( value, m_indexDataType, formatInfo.FormatProvider );
			}
			else
			{
				key = value;
			}

			object indexObject = m_indexDictionary[ key ];
			if( indexObject == null )
				return null;

			int index = (int)indexObject;

			// The image field is looked up by name on each miss, so an ImageMember naming no field
			// yields a cached null image.
			DataBindingManager.FieldDescriptor imageMemberField = m_dataBindingManager.GetField( imageMemberName );
			if( imageMemberField == null )
			{
				return null;
			}

			object imageMemberValue = imageMemberField.DataStore.GetData( index );

			return ImageViewer.GetImageFromObject( imageMemberValue );
		}


		private string FormatValueToDisplayText( object value, CellTextFormatInfo formatInfo )
		{
			if( m_indexDictionary == null )
				return string.Empty;

			// The value can be null, dbnull or the same instance as formatInfo.NullValue, since the value reference
			// passed in is from Cell.Value, which is not converted to the formatInfo.NullValue.
			object key;
			// NullValue is compared here, and not in GetTextCore, so null, DBNull and NullValue
			// all share the NullKey row but are cached under their own raw keys.
			if( ( value == null ) || ( value == System.DBNull.Value ) || ( value.Equals( formatInfo.NullValue ) ) )
			{
				key = NullKey;
			}
			else if( m_indexDataType != SystemTypes.ObjectType )
			{
				key = System.Convert.ChangeType( value, m_indexDataType, formatInfo.FormatProvider );
			}
			else
			{
				key = value;
			}

			object indexObject = m_indexDictionary[ key ];
			if( indexObject == null )
			{
				// A null value with no null row in the list shows NullText; any other value
				// missing from the list shows nothing.
				if( key == NullKey )
					return formatInfo.NullText;

				return string.Empty;
			}

			int index = (int)indexObject;


			string displayFormat = this.DisplayFormat;
			if( displayFormat == null )
				displayFormat = string.Empty;


			// If '%' is found, we replace the text between the '%'s with the value of the 
			// field with that name. For example if the format was "%column1% - %column2%"
			// it would show as previously. If we found that the variable between the '%'s
			// could not be found, we revert to showing the '%' and the variable.

			StringBuilder outputString = new StringBuilder( displayFormat.Length * 4 );

			int start = 0;
			int percentPos = displayFormat.IndexOf( '%' );
			while( percentPos != -1 )
			{
				// add the stuff before the %
				outputString.Append( displayFormat.Substring( start, percentPos - start ) );

				// Skips past the opening '%'; the next '%' found closes the name.
				start = percentPos + 1;
				percentPos = displayFormat.IndexOf( '%', start );

				// An opening '%' with no closing one cannot be expanded. The setter's even-count
				// rule prevents this for an assigned format, but not for the format built from
				// field names.
				if( percentPos == -1 )
					throw new InvalidExpressionException( "The value of the DisplayFormat property is invalid : " + this.DisplayFormat + "." );

				if( percentPos == start )
				{ // %% -> we display a single %
					outputString.Append( '%' );
				}
				else
				{
					string variableText = displayFormat.Substring( start, percentPos - start );

					string variableValue = GetVariableText( variableText, index );

					if( variableValue == null )
					{ // variable not found - show variable with the %s
						outputString.Append( '%' );
						outputString.Append( variableText );
						outputString.Append( '%' );
					}
					else
					{
						outputString.Append( variableValue );
					}
				}
				// Resume scanning after the closing '%', so a '%' is never used both to close one
				// name and to open the next.
				start = percentPos + 1;
				percentPos = displayFormat.IndexOf( '%', start );
			}
			outputString.Append( displayFormat.Substring( start ) );

			return outputString.ToString();
		}

		private string GetVariableText( string variableName, int index )
		{
			// Null here means no field has this name; the caller then writes the name back out
			// between '%' signs.
			DataBindingManager.FieldDescriptor field = m_dataBindingManager.GetField( variableName );

			if( field == null )
				return null;

			// A null field value shows as "(null)", which tells it apart from an unknown field
			// name, for which null is returned and the name is kept.
			object fieldValue = field.DataStore.GetData( index );
			if( fieldValue == null )
				return "(null)";

			return fieldValue.ToString();
		}

		#endregion private

		/// <summary>
		/// Hashtable throws on a null key, so this one shared object is used in place of null as a
		/// key in the index and in both caches.
		/// </summary>
		private static readonly object NullKey = new object();

		/// <summary>
		/// Maps each value of the value field, with NullKey for null, to its row number; null when
		/// no value field is found.
		/// </summary>
		private Hashtable m_indexDictionary;
		/// <summary>
		/// The non-nullable type of the value field, used to convert cell values before lookup.
		/// </summary>
		private Type m_indexDataType;
		/// <summary>
		/// Raw cell value, or NullKey, mapped to its display text; null means it is rebuilt on the
		/// next lookup.
		/// </summary>
		private Hashtable m_displayTextDictionary;
		/// <summary>
		/// Raw cell value, or NullKey, mapped to its image, which may be null; null means it is
		/// rebuilt on the next lookup.
		/// </summary>
		private Hashtable m_displayImageDictionary;
		private DataBindingManager m_dataBindingManager;
	}
}
