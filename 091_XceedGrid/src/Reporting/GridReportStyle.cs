/*
 * Holds report styling for a grid: background image settings, sub-styles for column manager rows,
 * data rows, detail grids and group levels, typed lists for those styles, and a list of property
 * descriptors keyed by name. Scalar settings and the row sub-styles live in the inherited
 * Properties bag under private static key objects; a key that is present means the value is
 * defined, and a missing key makes the getter return a default. Setters store a value and raise
 * the matching Changed event unless the same value is already stored, while a sentinel (null or
 * -1) removes the key instead. Paired Xml* properties and ShouldSerialize* methods decide what XML
 * and designer serialization write, so settings that were never set stay out of the output.
 * GridControlReportStyle adds fixed header and footer row styles in the same pattern, and hides or
 * retires several inherited members.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Drawing;

using Xceed.Utils.XmlSerialization;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// Grid-level style on top of GroupReportStyle. Background settings and the column manager row
  /// style go into the Properties bag. The three style lists are plain fields, created the first
  /// time their getter is read.
  /// </summary>
  public class GridReportStyle : GroupReportStyle
  {
    #region Public Events
    [Description( "Raised when the value of the BackgroundImage property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageChanged;

    [Description( "Raised when the value of the BackgroundImageAlignment property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageAlignmentChanged;

    [Description( "Raised when the value of the BackgroundImageStyle property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageStyleChanged;
    #endregion

    /// <summary>
    /// Starts with nothing defined: no Properties keys are set and all three list fields are null
    /// until first read.
    /// </summary>
    public GridReportStyle()
      : base()
    {
    }

    /// <summary>
    /// The source's lists are copied only if they exist, so a null list in the source stays null
    /// here and its Count property still reports 0.
    /// </summary>
    protected GridReportStyle( GridReportStyle gridReportStyle ) : base( gridReportStyle )
    {
			// DataRows
      if( gridReportStyle.m_dataRows != null )
      {
        // Each item is passed to Add unchanged, not cloned, so both styles refer to the same item
        // objects while holding separate lists. Adding to or removing from one list does not
        // change the other.
        m_dataRows = new RowReportStyleList();
        for( int i = 0; i < gridReportStyle.m_dataRows.Count; i++ )
          m_dataRows.Add( gridReportStyle.m_dataRows[ i ] );
      }

      // DetailGrids
      if( gridReportStyle.m_detailGrids != null )
      {
        m_detailGrids = new GridReportStyleList();
        for( int i = 0; i < gridReportStyle.m_detailGrids.Count; i++ )
          m_detailGrids.Add( gridReportStyle.m_detailGrids[ i ] );
      }

      // GroupLevels
      if( gridReportStyle.m_groupLevels != null )
      {
        m_groupLevels = new GroupReportStyleList();
        for( int i = 0; i < gridReportStyle.m_groupLevels.Count; i++ )
          m_groupLevels.Add( gridReportStyle.m_groupLevels[ i ] );
      }
    }

    public override object Clone()
    {
      // Clone goes through the protected copy constructor, so the clone gets its own copies of
      // the three style lists.
      return new GridReportStyle( this );
    }

    #region BackgroundImage Property 
    /// <summary>
    /// XmlIgnore keeps XmlSerializer away from the Image itself. The image travels through
    /// XmlBackgroundImage instead.
    /// </summary>
    [
    EndUserDisplayName( "Background Image" ),
    XmlIgnore(),
    Localizable( true ),
    Description( "The background image of the report." ),
    Category( "Appearance" )
    ]
    public Image BackgroundImage
    {
			get
			{
        // A missing key means the property was never set or was reset. The getter reports null in
        // that case.
        if( Properties.Contains( BackgroundImagePropertyKey ) )
          return (Image)Properties[ BackgroundImagePropertyKey ];

        return null;
			}
      set
      {
        // Assigning null does not store a null. It removes the key through ResetBackgroundImage,
        // which raises BackgroundImageChanged only if an image had been set.
        if( value == null )
				{
					this.ResetBackgroundImage();
					return;
				}

        // Image does not overload ==, so this is a reference check. Assigning the same Image
        // object again returns without raising an event, but an equal copy counts as a change.
        if( Properties.Contains( BackgroundImagePropertyKey ) && ( (Image)Properties[ BackgroundImagePropertyKey ] == value ) )
          return;

        Properties[ BackgroundImagePropertyKey ] = value;
        this.OnBackgroundImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// True only while a value is stored. A value that was reset, or never assigned, reads as false
    /// even though the getter still returns its default.
    /// </summary>
    [Browsable( false )]
    public bool IsBackgroundImageDefined
		{
      get
      {
        return Properties.Contains( BackgroundImagePropertyKey );
      }
    }

    /// <summary>
    /// Removing the key is what sends the getter back to its default. The event fires only when
    /// something was actually removed, so a repeated reset is silent.
    /// </summary>
    public void ResetBackgroundImage()
    {
      if( Properties.Contains( BackgroundImagePropertyKey ) )
      {
        Properties.Remove( BackgroundImagePropertyKey );
        this.OnBackgroundImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Found by name through the ShouldSerialize pattern, so designer serialization writes the
    /// image only after it has been set.
    /// </summary>
    private bool ShouldSerializeBackgroundImage()
    {
      return this.IsBackgroundImageDefined;
    }

    /// <summary>
    /// Subclasses can override this to react to the change. An override should still call the base
    /// method, or subscribers are not notified.
    /// </summary>
    protected virtual void OnBackgroundImageChanged( EventArgs e )
    {
      if( this.BackgroundImageChanged != null )
        this.BackgroundImageChanged( this, e );
    }

    /// <summary>
    /// XML form of BackgroundImage. It is hidden from the designer and from IntelliSense, and it
    /// reads and writes through the public property, so the Properties bag stays the only storage.
    /// </summary>
    [
    XmlElement( "BackgroundImage", IsNullable = true ),
	  DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public XmlImage XmlBackgroundImage
		{
			get
			{
        // A new XmlImage wrapper is built on each read. When no image is set, null is returned,
        // which IsNullable on the element allows.
        if( this.BackgroundImage != null )
					return new XmlImage( this.BackgroundImage );

				return null;
			}
      set
      {
        // A null from XML goes through the public setter, so it resets the image and raises the
        // event just as a null assignment does.
        this.BackgroundImage = ( value == null ) ? null : value.ToImage();
      }
		}

    /// <summary>
    /// XmlSerializer looks up ShouldSerialize plus the member name, so this method keeps the
    /// BackgroundImage element out of the XML while no image is defined.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlBackgroundImage()
    {
      return this.ShouldSerializeBackgroundImage();
    }
    #endregion

    #region BackgroundImageAlignment Property 
    /// <summary>
    /// Same defined/default pattern as BackgroundImage, with ContentAlignment.MiddleCenter as the
    /// value when nothing is stored.
    /// </summary>
    [
    EndUserDisplayName( "Background Image Alignment" ),
    Localizable( true ),
    Description( "The alignment of the report's background image." ),
    Category( "Appearance" )
    ]
    public ContentAlignment BackgroundImageAlignment
    {
      get
      {
        if( Properties.Contains( BackgroundImageAlignmentPropertyKey ) )
          return (ContentAlignment)Properties[ BackgroundImageAlignmentPropertyKey ];

        return ContentAlignment.MiddleCenter;
      }
      set
      {
        // -1 is not a ContentAlignment member, so it serves as the reset request. Example:
        // assigning (ContentAlignment)(-1) removes the key, and the getter then returns
        // MiddleCenter again.
        if( value == (ContentAlignment)(-1) )
        {
          this.ResetBackgroundImageAlignment();
          return;
        }

        // Equality is checked only against a stored value. Example: on a fresh style, assigning
        // MiddleCenter stores it and raises the event, even though the getter returned
        // MiddleCenter before the assignment.
        if( Properties.Contains( BackgroundImageAlignmentPropertyKey ) && ( (ContentAlignment)Properties[ BackgroundImageAlignmentPropertyKey ] == value ) )
          return;

        Properties[ BackgroundImageAlignmentPropertyKey ] = value;
        this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBackgroundImageAlignmentDefined
    {
      get
      {
        return Properties.Contains( BackgroundImageAlignmentPropertyKey );
      }
    }

    public void ResetBackgroundImageAlignment()
    {
      if( Properties.Contains( BackgroundImageAlignmentPropertyKey ) )
      {
        Properties.Remove( BackgroundImageAlignmentPropertyKey );
        this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBackgroundImageAlignment()
    {
      return this.IsBackgroundImageAlignmentDefined;
    }

    protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
    {
      if( this.BackgroundImageAlignmentChanged != null )
        this.BackgroundImageAlignmentChanged( this, e );
    }
    #endregion

    #region BackgroundImageStyle Property 
    /// <summary>
    /// Same pattern again, with ImageStyle.Align returned when no value is stored and
    /// (ImageStyle)(-1) acting as the reset request in the setter.
    /// </summary>
    [
    EndUserDisplayName( "Background Image Style" ),
    Localizable( true ),
    Description( "The style of the report's background image." ),
    Category( "Appearance" )
    ]
    public ImageStyle BackgroundImageStyle
    {
      get
      {
        if( Properties.Contains( BackgroundImageStylePropertyKey ) )
          return (ImageStyle)Properties[ BackgroundImageStylePropertyKey ];

        return ImageStyle.Align;
      }
      set
      {
        if( value == (ImageStyle)(-1) )
        {
          this.ResetBackgroundImageStyle();
          return;
        }

        if( Properties.Contains( BackgroundImageStylePropertyKey ) && ( (ImageStyle)Properties[ BackgroundImageStylePropertyKey ] == value ) )
          return;

        Properties[ BackgroundImageStylePropertyKey ] = value;
        this.OnBackgroundImageStyleChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBackgroundImageStyleDefined
    {
      get
      {
        return Properties.Contains( BackgroundImageStylePropertyKey );
      }
    }

    public void ResetBackgroundImageStyle()
    {
      if( Properties.Contains( BackgroundImageStylePropertyKey ) )
      {
        Properties.Remove( BackgroundImageStylePropertyKey );
        this.OnBackgroundImageStyleChanged( EventArgs.Empty );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBackgroundImageStyle()
    {
      return this.IsBackgroundImageStyleDefined;
    }

    protected virtual void OnBackgroundImageStyleChanged( EventArgs e )
    {
      if( this.BackgroundImageStyleChanged != null )
        this.BackgroundImageStyleChanged( this, e );
    }
    #endregion

    #region ColumnManagerRow Public Property 
    /// <summary>
    /// There is no setter. Callers change the returned RowReportStyle in place, and
    /// DesignerSerializationVisibility.Content makes the designer serialize its contents rather
    /// than replace it.
    /// </summary>
    [
    EndUserBrowsable( false ),
    TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
    Description( "The report style of the ColumnManagerRows contained in the report." ),
    Category( "Appearance" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
    XmlIgnore()
    ]
    public RowReportStyle ColumnManagerRow
    {
      get
      {
        if( Properties.Contains( ColumnManagerRowPropertyKey ) )
          return (RowReportStyle)Properties[ ColumnManagerRowPropertyKey ];

        // Reading the property creates and stores an empty style, so any read makes
        // IsColumnManagerRowDefined true. Code that only wants to check for a style should test
        // IsColumnManagerRowDefined instead.
        RowReportStyle columnManagerRow = new RowReportStyle();
        Properties[ ColumnManagerRowPropertyKey ] = columnManagerRow;

        return columnManagerRow;
      }
    }

    [Browsable( false )]
    public bool IsColumnManagerRowDefined
    {
      get
      {
        return Properties.Contains( ColumnManagerRowPropertyKey );
      }
    }

    /// <summary>
    /// Unlike the background resets, no event is raised here, because this property has no Changed
    /// event.
    /// </summary>
    public void ResetColumnManagerRow()
    {
      if( Properties.Contains( ColumnManagerRowPropertyKey ) )
        Properties.Remove( ColumnManagerRowPropertyKey );
    }

    /// <summary>
    /// XML form of ColumnManagerRow. Returning null while nothing is defined keeps the element out
    /// of the XML and avoids the side effect of reading ColumnManagerRow, which would store a new
    /// style.
    /// </summary>
    [
    Browsable( false ),
    XmlElement( "ColumnManagerRow" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public RowReportStyle XmlColumnManagerRow
    {
      get
      {
        if( !this.IsColumnManagerRowDefined )
          return null;

        return this.ColumnManagerRow;
      }
      set
      {
        if( value == null )
        {
          this.ResetColumnManagerRow();
          return;
        }

        // The deserialized object is stored as is and replaces any earlier instance. References
        // obtained from ColumnManagerRow before this point no longer belong to this style.
        Properties[ ColumnManagerRowPropertyKey ] = value;
      }
    }
    #endregion ColumnManagerRow Public Property 

    #region DataRows Property 
    /// <summary>
    /// Read-only list with no setter. The list is created on first read and kept from then on, so
    /// callers always receive the same instance to add items to.
    /// </summary>
    [
    Browsable( false ),
    Category( "Appearance" ),
    Description( "The report styles of the DataRows contained in the report." )
    ]
    public RowReportStyleList DataRows
		{
      get
      {
        if( m_dataRows == null )
          m_dataRows = new RowReportStyleList();

        return m_dataRows;
			}
		}

    /// <summary>
    /// Reads the field directly, so asking for the count never creates an empty list the way the
    /// DataRows getter does.
    /// </summary>
    [Browsable( false )]
    public int DataRowCount
		{
      get
      {
        if( m_dataRows != null )
          return m_dataRows.Count;

        return 0;
      }
    }

    /// <summary>
    /// Serialization is skipped both when the list was never created and when it exists but is
    /// empty.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeDataRows()
    {
      return this.DataRowCount > 0;
    }
    #endregion DataRows Property 

    #region DetailGrids Property 
    /// <summary>
    /// Detail grid styles use the same lazily created list pattern as DataRows. The list drops an
    /// item that is already present instead of storing it twice.
    /// </summary>
    [
    Browsable( false ),
    Category( "Appearance" ),
    Description( "The report styles of the DetailGrids contained in the report." )
    ]
    public GridReportStyleList DetailGrids
		{
      get
      {
        if( m_detailGrids == null )
          m_detailGrids = new GridReportStyleList();

        return m_detailGrids;
			}
		}

    [Browsable( false )]
    public int DetailGridCount
		{
      get
      {
        if( m_detailGrids != null )
          return m_detailGrids.Count;
				
        return 0;
      }
		}

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeDetailGrids()
    {
      return this.DetailGridCount > 0;
    }
    #endregion DetailGrids Property 

    #region GroupLevels Property 
    /// <summary>
    /// The same lazily created list pattern applies to group level styles.
    /// </summary>
    [
    Browsable( false ),
    Category( "Appearance" ),
    Description( "The report styles of the same level groups contained in the report." )
    ]
    public GroupReportStyleList GroupLevels
		{
      get
      {
        if( m_groupLevels == null )
          m_groupLevels = new GroupReportStyleList();

        return m_groupLevels;
			}
		}

    [Browsable( false )]
    public int GroupLevelCount
		{
			get
			{
        if( m_groupLevels != null )
          return m_groupLevels.Count;

				return 0;
			}
		}

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeGroupLevels()
		{
      return this.GroupLevelCount > 0;
		}
    #endregion GroupLevels Property

    #region Properties Override

    /// <summary>
    /// The new modifier hides the base property only so this class can carry its own designer
    /// attributes. Reads and writes still go to the base storage.
    /// </summary>
    [
    Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( UITypeEditor ) ),
    Category( "Appearance" ),
    Description( "The height of the grid's top margin, in hundredths of an inch." ),
    EndUserDisplayName( "Margin Above" ),
    EndUserGlobalBrowsable( false )
    ]
    new public int TopMargin
    {
      get { return base.TopMargin; }
      set { base.TopMargin = value; }
    }

    /// <summary>
    /// Lowers the base default margin for grids. With the unit given in the description, 5 means
    /// five hundredths of an inch.
    /// </summary>
    protected override int DefaultTopMargin
    {
      get { return 5; }
    }

    [
    Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( UITypeEditor ) ),
    Category( "Appearance" ),
    Description( "The height of the grid's bottom margin, in hundredths of an inch." ),
    EndUserDisplayName( "Margin Below" ),
    EndUserGlobalBrowsable( false )
    ]
    new public int BottomMargin
    {
      get { return base.BottomMargin; }
      set { base.BottomMargin = value; }
    }

    protected override int DefaultBottomMargin
    {
      get { return 5; }
    }

    /// <summary>
    /// Hides Collapsed from the property grid, IntelliSense and designer serialization. The value
    /// is still stored by the base class.
    /// </summary>
    [
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    new public bool Collapsed
    {
      get
      {
        return base.Collapsed;
      }
      set
      {
        base.Collapsed = value;
      }
		}

    #endregion

    #region Private Fields
    /// <summary>
    /// Each new object() is a distinct identity key into Properties, so these keys cannot collide
    /// with keys that other classes define in the same bag.
    /// </summary>
    private static readonly object BackgroundImagePropertyKey            = new object();
    private static readonly object BackgroundImageAlignmentPropertyKey = new object();
    private static readonly object BackgroundImageStylePropertyKey     = new object();
    private static readonly object ColumnManagerRowPropertyKey           = new object();

    /// <summary>
    /// These fields stay null until the matching public getter is first read. The count properties
    /// and the copy constructor treat null as an empty list.
    /// </summary>
    private RowReportStyleList    m_dataRows;
    private GridReportStyleList   m_detailGrids;
    private GroupReportStyleList  m_groupLevels;
    #endregion Private Fields

  }

  /// <summary>
  /// Style for a whole GridControl. It adds fixed header and footer row styles, and it hides or
  /// retires several inherited members.
  /// </summary>
  public class GridControlReportStyle : GridReportStyle
  {
    #region Public Events
    [
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never ),
    Description( "Raised when the value of the RowLayout property is changed" ),
    Obsolete( "The RowLayoutChanged event is obsolete." ),
    Category( "Property Changed" )
    ]
    public event EventHandler RowLayoutChanged;
    #endregion

    public GridControlReportStyle()
      : base()
    {
    }

    /// <summary>
    /// Adds no state of its own: the fixed row styles live in Properties, which the base copy
    /// constructor handles.
    /// </summary>
    protected GridControlReportStyle( GridControlReportStyle gridControlReportStyle ) : base( gridControlReportStyle )
    {
    }

    public override object Clone()
    {
      return new GridControlReportStyle( this );
    }

    #region FixedFooterRow Public Property 
    /// <summary>
    /// Same lazily created pattern as ColumnManagerRow: reading the property creates and stores an
    /// empty style, which makes IsFixedFooterRowDefined true.
    /// </summary>
    [
    EndUserBrowsable( false ),
    TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
    Description( "The report style of the rows contained in a GridControl's FixedFooterRows section." ),
    Category( "Appearance" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
    XmlIgnore()
    ]
    public RowReportStyle FixedFooterRow
    {
      get
      {
        if( Properties.Contains( FixedFooterRowPropertyKey ) )
          return (RowReportStyle)Properties[ FixedFooterRowPropertyKey ];

        RowReportStyle fixedFooterRow = new RowReportStyle();
        Properties[ FixedFooterRowPropertyKey ] = fixedFooterRow;

        return fixedFooterRow;
      }
    }

    [Browsable( false )]
    public bool IsFixedFooterRowDefined
    {
      get
      {
        return Properties.Contains( FixedFooterRowPropertyKey );
      }
    }

    public void ResetFixedFooterRow()
    {
      if( Properties.Contains( FixedFooterRowPropertyKey ) )
        Properties.Remove( FixedFooterRowPropertyKey );
    }

    /// <summary>
    /// Returns null while nothing is defined, so the element is omitted. A null read from XML
    /// resets the style, and a non-null one replaces the stored instance.
    /// </summary>
    [
    Browsable( false ),
    XmlElement( "FixedFooterRow" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public RowReportStyle XmlFixedFooterRow
    {
      get
      {
        if( !this.IsFixedFooterRowDefined )
          return null;

        return this.FixedFooterRow;
      }
      set
      {
        if( value == null )
        {
          this.ResetFixedFooterRow();
          return;
        }

        Properties[ FixedFooterRowPropertyKey ] = value;
      }
    }
    #endregion FixedFooterRow Public Property 

    #region FixedHeaderRow Public Property 
    /// <summary>
    /// Header counterpart of FixedFooterRow. Reading it creates and stores an empty style if none
    /// exists.
    /// </summary>
    [
    EndUserBrowsable( false ),
    TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
    Description( "The report style of the rows contained in a GridControl's FixedHeaderRows section." ),
    Category( "Appearance" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
    XmlIgnore()
    ]
    public RowReportStyle FixedHeaderRow
		{
      get
      {
        if( Properties.Contains( FixedHeaderRowPropertyKey ) )
          return (RowReportStyle)Properties[ FixedHeaderRowPropertyKey ];

        RowReportStyle fixedHeaderRow = new RowReportStyle();
        Properties[ FixedHeaderRowPropertyKey ] = fixedHeaderRow;

        return fixedHeaderRow;
      }
    }

    [Browsable( false )]
    public bool IsFixedHeaderRowDefined
    {
      get
      {
        return Properties.Contains( FixedHeaderRowPropertyKey );
      }
    }

    public void ResetFixedHeaderRow()
    {
      if( Properties.Contains( FixedHeaderRowPropertyKey ) )
        Properties.Remove( FixedHeaderRowPropertyKey );
    }

    /// <summary>
    /// XML form of FixedHeaderRow, with the same null rules as XmlFixedFooterRow.
    /// </summary>
    [
    Browsable( false ),
    XmlElement( "FixedHeaderRow" ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public RowReportStyle XmlFixedHeaderRow
		{
			get
			{
        if( !this.IsFixedHeaderRowDefined )
					return null;

        return this.FixedHeaderRow;
			}
      set
      {
        if( value == null )
        {
          this.ResetFixedHeaderRow();
          return;
        }

        Properties[ FixedHeaderRowPropertyKey ] = value;
      }
		}
    #endregion FixedHeaderRow Public Property

    #region RowLayout Public Property 
    /// <summary>
    /// Obsolete with error set to true, so any code compiled against this property fails to build.
    /// It stays only so that the member keeps existing on the type.
    /// </summary>
    [
    Category( "Appearance" ),
    Browsable( false ),
    XmlIgnore(),
    EditorBrowsable( EditorBrowsableState.Never ),
    Description( "Indicates how rows which surpass the available page width are printed." ),
    Obsolete( "The RowLayout property is obsolete and has been replaced by the ReportSettings.ColumnLayout property.", true )
    ]
    public RowLayout RowLayout
    {
      // Always reports PageSpanning, and any value assigned is discarded.
      get { return Xceed.Grid.Reporting.RowLayout.PageSpanning; }
      set { }
    }

    /// <summary>
    /// The retired RowLayout members keep fixed answers: IsRowLayoutDefined is false,
    /// ResetRowLayout does nothing and ShouldSerializeRowLayout is false.
    /// </summary>
    [
    Browsable( false ),
    Obsolete( "The IsRowLayoutDefined property is obsolete and has been replaced by the ReportSettings.IsColumnLayoutDefined property.", true ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public bool IsRowLayoutDefined
    {
      get { return false; }
    }

    [
    EditorBrowsable( EditorBrowsableState.Never ),
    Obsolete( "The ResetRowLayout method is obsolete and has been replaced by the ReportSettings.ResetColumnLayout method.", true )
    ]
    public void ResetRowLayout()
    {
    }

    [
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never ),
    Obsolete( "The ShouldSerializeRowLayout property is obsolete and has been replaced by the ReportSettings.ShouldSerializeColumnLayout property.", true )
    ]
    public bool ShouldSerializeRowLayout()
    {
      return false;
    }
    #endregion RowLayout Public Property 

    #region KeepTogether Public Property

    /// <summary>
    /// Hidden from designers and serialization at grid-control level. The value is still forwarded
    /// to the base class.
    /// </summary>
    [
    EditorBrowsable( EditorBrowsableState.Never ),
    Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    new public bool KeepTogether
    {
      get
      {
        return base.KeepTogether;
      }
      set
      {
        base.KeepTogether = value;
      }
    }
    #endregion KeepTogether Public Property

    #region PageBreak Public Property

    /// <summary>
    /// Also hidden and forwarded unchanged. The designer neither shows nor writes a page break
    /// setting for a grid control.
    /// </summary>
    [
    EditorBrowsable( EditorBrowsableState.Never ),
    Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    new public PageBreak PageBreak
    {
      get
      {
        return base.PageBreak;
      }
      set
      {
        base.PageBreak = value;
      }
    }

    #endregion PageBreak Public Property

    #region Protected OnRowLayoutChanged Method 

    /// <summary>
    /// Kept only so the obsolete member exists. Overriding or calling it is a build error because
    /// the Obsolete attribute sets error to true.
    /// </summary>
    [
    Obsolete( "The OnRowLayoutChanged method is obsolete.", true ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    protected virtual void OnRowLayoutChanged( EventArgs e )
    {
    }
    #endregion Protected OnRowLayoutChanged Method 

    #region Private Fields
    /// <summary>
    /// Identity keys for the fixed row styles. They are separate from the keys declared in
    /// GridReportStyle.
    /// </summary>
    private static readonly object FixedFooterRowPropertyKey = new object();
    private static readonly object FixedHeaderRowPropertyKey = new object();
    #endregion Private Fields

  }

  /// <summary>
  /// Typed wrapper over ListBase for GridReportStyle items. Each public method forwards to the
  /// matching protected List* method with the item typed as GridReportStyle.
  /// </summary>
  public class GridReportStyleList : ListBase
  {
    public GridReportStyleList()
      : base()
    {
    }

    protected GridReportStyleList( int initialCapacity )
      : base( initialCapacity )
    {
    }

    public bool Contains( GridReportStyle value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( GridReportStyle value )
    {
      return this.ListIndexOf( value );
    }

    public GridReportStyle this[ int index ]
    {
      get { return (GridReportStyle)this.ListGetItem( index ); }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, GridReportStyle value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( GridReportStyle value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( GridReportStyle value )
    {
      return this.ListAdd( value );
    }
     
    /// <summary>
    /// Throws before adding anything when the array is null. Otherwise it adds the items in order
    /// through ListAdd, the same path Add uses, so the duplicate check in OnInsert applies to each
    /// one.
    /// </summary>
    public void AddRange( GridReportStyle[] values )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );

      foreach( GridReportStyle item in values )
        this.ListAdd( item );
    }

    /// <summary>
    /// An item that is already in the list cancels the insert, so duplicates are dropped without an
    /// exception. Example: adding the same style twice leaves a single entry.
    /// </summary>
    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      if( this.ListContains( value ) )
        cancel = true;

      if( !cancel )
        base.OnInsert( ref index, value, ref cancel );
    }
  }

  /// <summary>
  /// GroupReportStyle counterpart of GridReportStyleList, with the same forwarding and duplicate
  /// handling.
  /// </summary>
  public class GroupReportStyleList : ListBase
  {
    public GroupReportStyleList()
      : base()
    {
    }

    protected GroupReportStyleList( int initialCapacity )
      : base( initialCapacity )
    {
    }

    public bool Contains( GroupReportStyle value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( GroupReportStyle value )
    {
      return this.ListIndexOf( value );
    }

    public GroupReportStyle this[ int index ]
    {
      get { return (GroupReportStyle)this.ListGetItem( index ); }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, GroupReportStyle value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( GroupReportStyle value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( GroupReportStyle value )
    {
      return this.ListAdd( value );
    }

    public void AddRange( GroupReportStyle[] values )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );

      foreach( GroupReportStyle item in values )
        this.ListAdd( item );
    }

    /// <summary>
    /// An insert is cancelled if the item is already present, just as in GridReportStyleList.
    /// </summary>
    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      if( this.ListContains( value ) )
        cancel = true;

      if( !cancel )
        base.OnInsert( ref index, value, ref cancel );
    }
  }

  /// <summary>
  /// Stores PropertyDescriptor objects for properties of a single type while exposing only their
  /// names. Every name a caller passes in is turned into a descriptor before the list is searched
  /// or changed.
  /// </summary>
  public class PropertyNameCollection : ListBase
  {
    public void Remove( string value )
    {
      this.ListRemove( this.GetDescriptor( value ) );
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public bool Contains( string value )
    {
      return this.ListContains( this.GetDescriptor( value ) );
    }

    public int IndexOf( string value )
    {
      return this.ListIndexOf( this.GetDescriptor( value ) );
    }

    /// <summary>
    /// The descriptor is looked up before the duplicate check, so an unknown name throws
    /// ArgumentException, while a known name that is already in the list throws
    /// InvalidOperationException.
    /// </summary>
    public int Add( string value )
    {
      PropertyDescriptor descriptor = this.GetDescriptor( value );

      if( this.ListContains( descriptor ) )
        throw new InvalidOperationException( "The specified property name already exists in the collection." );

      return this.ListAdd( descriptor );
    }

    /// <summary>
    /// Returns the Name of the stored descriptor, so names read back from the list are the ones
    /// TypeDescriptor reports for the type.
    /// </summary>
    public string this[ int index ]
    {
      get { return ( (PropertyDescriptor)this.ListGetItem( index ) ).Name; }
    }

    public void Clear()
    {
      this.ListClear();
    }

    #region Internal Constructor

    /// <summary>
    /// Internal, so only code in this assembly can create the collection and choose the type whose
    /// property names it accepts.
    /// </summary>
    internal PropertyNameCollection( Type type )
    {
      m_objectType = type;
    }

    #endregion Internal Constructor

    #region Private Methods

    /// <summary>
    /// Used by Remove, Contains, IndexOf and Add, so each of them throws ArgumentException for a
    /// name the type does not have. Contains does not return false in that case.
    /// </summary>
    private PropertyDescriptor GetDescriptor( string propertyName )
    {
      PropertyDescriptor value = TypeDescriptor.GetProperties( m_objectType )[ propertyName ];
      if( value == null )
        throw new ArgumentException( "The specified property (" + propertyName + ") does not exist in the " + m_objectType.Name + " class.", propertyName );

      return value;
    }

    #endregion Private Methods

    /// <summary>
    /// Fixed at construction. It sets the scope for every name lookup through GetDescriptor.
    /// </summary>
    private Type m_objectType;
  }
}
