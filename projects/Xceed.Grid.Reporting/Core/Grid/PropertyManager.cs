using System;
using System.Collections;
using System.Reflection;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// Resolves the effective report-style values of the element being reported, through the levels
  /// of styles that apply to it: the grid (body rows), its header/footer rows, column manager,
  /// group manager and summary rows, and the group it belongs to. Each level is a table keyed by
  /// the style property name; only defined style values are put in the tables, booleans as the
  /// shared TrueValue/FalseValue objects.
  /// </summary>
  internal class PropertyManager
  {
    #region Keys

    public static readonly object TrueValue = true;
    public static readonly object FalseValue = false;

    public const string BackColor = "BackColor";
    public const string BackgroundImage = "BackgroundImage";
    public const string BackgroundImageAlignment = "BackgroundImageAlignment";
    public const string BackgroundImageStyle = "BackgroundImageStyle";
    public const string BottomBorder = "BottomBorder";
    public const string BottomMargin = "BottomMargin";
    public const string ClipPartialLine = "ClipPartialLine";
    public const string Collapsed = "Collapsed";
    public const string Font = "Font";
    public const string ForeColor = "ForeColor";
    public const string HorizontalAlignment = "HorizontalAlignment";
    public const string Indented = "Indented";
    public const string KeepTogether = "KeepTogether";
    public const string PageBreak = "PageBreak";
    public const string RepeatOnEachPage = "RepeatOnEachPage";
    public const string RowHeight = "RowHeight";
    public const string RowHeightExpansion = "RowHeightExpansion";
    public const string RowHeightExpansionLimit = "RowHeightExpansionLimit";
    public const string SideMarginWidth = "SideMarginWidth";
    public const string StatFieldBottomBorder = "StatFieldBottomBorder";
    public const string StatFieldTopBorder = "StatFieldTopBorder";
    public const string TopBorder = "TopBorder";
    public const string TopMargin = "TopMargin";
    public const string Trimming = "Trimming";
    public const string VerticalAlignment = "VerticalAlignment";
    public const string Visible = "Visible";
    public const string VisibleWhenCollapsed = "VisibleWhenCollapsed";
    public const string WordWrap = "WordWrap";

    /// <summary>
    /// Properties of a row or group itself, which its cells and inner rows do not inherit.
    /// </summary>
    private static readonly string[] NonAmbientKeys = new string[]
    {
      BackColor, BackgroundImage, BackgroundImageAlignment, BackgroundImageStyle,
      TopBorder, BottomBorder, TopMargin, BottomMargin, StatFieldTopBorder, StatFieldBottomBorder,
      RowHeight, RowHeightExpansion, RowHeightExpansionLimit, PageBreak, KeepTogether, RepeatOnEachPage,
    };

    #endregion

    #region Constructors

    public PropertyManager( GridReportStyle gridReportStyle )
    {
      m_shared = new SharedState();
      m_gridReportStyle = gridReportStyle;
      m_groupLevel = -1;

      if( gridReportStyle != null )
        this.ApplyGridReportStyle( gridReportStyle );
    }

    private PropertyManager( PropertyManager source )
    {
      m_shared = source.m_shared;
      m_gridReportStyle = source.m_gridReportStyle;
      m_grid = source.m_grid;
      m_groupLevel = source.m_groupLevel;

      m_bodyRow = new LightHashtableCopy( source.m_bodyRow );
      m_headerRow = new LightHashtableCopy( source.m_headerRow );
      m_footerRow = new LightHashtableCopy( source.m_footerRow );
      m_columnManagerRow = new LightHashtableCopy( source.m_columnManagerRow );
      m_groupManagerRow = new LightHashtableCopy( source.m_groupManagerRow );
      m_summaryRow = new LightHashtableCopy( source.m_summaryRow );
      m_group = new LightHashtableCopy( source.m_group );

      this.UseColumnManagerRow = source.UseColumnManagerRow;
      this.UseGroupManagerRow = source.UseGroupManagerRow;
      this.UseSummaryRow = source.UseSummaryRow;
    }

    #endregion

    #region Tables

    public IDictionary BodyRow { get { return m_bodyRow; } }
    public IDictionary HeaderRow { get { return m_headerRow; } }
    public IDictionary FooterRow { get { return m_footerRow; } }
    public IDictionary ColumnManagerRow { get { return m_columnManagerRow; } }
    public IDictionary GroupManagerRow { get { return m_groupManagerRow; } }
    public IDictionary SummaryRow { get { return m_summaryRow; } }
    public IDictionary Group { get { return m_group; } }

    public bool UseColumnManagerRow;
    public bool UseGroupManagerRow;
    public bool UseSummaryRow;

    /// <summary>
    /// The report style of the grid (or detail grid) being reported.
    /// </summary>
    public GridReportStyle GridReportStyle
    {
      get { return m_gridReportStyle; }
    }

    #endregion

    #region Report-wide state (shared by every copy)

    /// <summary>
    /// Index of the next data row, which picks its alternating DataRows style.
    /// </summary>
    public int DataRowIndex
    {
      get { return m_shared.DataRowIndex; }
      set { m_shared.DataRowIndex = value; }
    }

    public bool AutoFit
    {
      get { return m_shared.AutoFit; }
      set { m_shared.AutoFit = value; }
    }

    public int AutoFitMargin
    {
      get { return m_shared.AutoFitMargin; }
      set { m_shared.AutoFitMargin = value; }
    }

    public double AutoFitRatio
    {
      get { return m_shared.AutoFitRatio; }
      set { m_shared.AutoFitRatio = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The value of a property for an element at the given location: the most specific level that
    /// defines it wins (the row kind, then header/footer rows, then body rows); group properties
    /// are read from the group level only. Null when no level defines it.
    /// </summary>
    public object GetValue( RowLocation location, object key )
    {
      if( location == RowLocation.Group )
        return m_group[ key ];

      if( this.UseColumnManagerRow && m_columnManagerRow.Contains( key ) )
        return m_columnManagerRow[ key ];

      if( this.UseGroupManagerRow && m_groupManagerRow.Contains( key ) )
        return m_groupManagerRow[ key ];

      if( this.UseSummaryRow && m_summaryRow.Contains( key ) )
        return m_summaryRow[ key ];

      if( PropertyManager.IsHeader( location ) && m_headerRow.Contains( key ) )
        return m_headerRow[ key ];

      if( PropertyManager.IsFooter( location ) && m_footerRow.Contains( key ) )
        return m_footerRow[ key ];

      if( location == RowLocation.NotRow && m_group.Contains( key ) )
        return m_group[ key ];

      return m_bodyRow[ key ];
    }

    /// <summary>
    /// The header rows of a group read the HeaderRow style, its footer rows the FooterRow style.
    /// </summary>
    private static bool IsHeader( RowLocation location )
    {
      return ( location == RowLocation.Header ) || ( location == RowLocation.GroupsFirst );
    }

    private static bool IsFooter( RowLocation location )
    {
      return ( location == RowLocation.Footer ) || ( location == RowLocation.GroupsLast );
    }

    public PropertyManager Clone()
    {
      return new PropertyManager( this );
    }

    /// <summary>
    /// Removes from the table of the location the properties its inner elements do not inherit.
    /// </summary>
    public void RemoveNonAmbientProperties( RowLocation location )
    {
      IDictionary table;

      if( this.UseColumnManagerRow )
        table = m_columnManagerRow;
      else if( this.UseGroupManagerRow )
        table = m_groupManagerRow;
      else if( this.UseSummaryRow )
        table = m_summaryRow;
      else if( PropertyManager.IsHeader( location ) )
        table = m_headerRow;
      else if( PropertyManager.IsFooter( location ) )
        table = m_footerRow;
      else if( location == RowLocation.Group )
        table = m_group;
      else
        table = m_bodyRow;

      foreach( string key in PropertyManager.NonAmbientKeys )
        table.Remove( key );
    }

    /// <summary>
    /// The properties for the groups of the next level under the given grid: a copy whose group
    /// level holds the grid's GroupLevels style of that level (level 0 when entering another grid).
    /// </summary>
    public PropertyManager CreateNextGroupPropertyManager( DetailGrid grid )
    {
      PropertyManager next = this.Clone();

      if( grid != m_grid )
      {
        next = this.CreateDetailGridPropertyManager( grid );
        next.m_groupLevel = 0;
      }
      else
      {
        next.m_groupLevel = m_groupLevel + 1;
      }

      next.m_group.Clear();

      GridReportStyle style = next.m_gridReportStyle;

      if( ( style != null ) && ( next.m_groupLevel < style.GroupLevelCount ) )
      {
        GroupReportStyle levelStyle = style.GroupLevels[ next.m_groupLevel ];

        PropertyManager.UpdatePropertyTable( next.m_group, levelStyle );

        if( levelStyle.IsHeaderRowDefined )
          PropertyManager.UpdatePropertyTable( next.m_headerRow, levelStyle.HeaderRow );

        if( levelStyle.IsFooterRowDefined )
          PropertyManager.UpdatePropertyTable( next.m_footerRow, levelStyle.FooterRow );

        if( levelStyle.IsGroupManagerRowDefined )
          PropertyManager.UpdatePropertyTable( next.m_groupManagerRow, levelStyle.GroupManagerRow );

        if( levelStyle.IsSummaryRowDefined )
          PropertyManager.UpdatePropertyTable( next.m_summaryRow, levelStyle.SummaryRow );
      }

      return next;
    }

    /// <summary>
    /// The properties for the content of a (detail) grid: its own report style, when it has one,
    /// is laid over the inherited values.
    /// </summary>
    public PropertyManager CreateDetailGridPropertyManager( DetailGrid grid )
    {
      PropertyManager next = this.Clone();
      next.m_grid = grid;

      if( ( grid != null ) && ( (GridElement)grid ).IsReportStyleDefined )
      {
        GridReportStyle style = ( (GridElement)grid ).ReportStyle as GridReportStyle;

        if( style != null )
        {
          next.m_gridReportStyle = style;
          next.ApplyGridReportStyle( style );
        }
      }

      return next;
    }

    private void ApplyGridReportStyle( GridReportStyle style )
    {
      PropertyManager.UpdatePropertyTable( m_bodyRow, style );

      if( style.IsHeaderRowDefined )
        PropertyManager.UpdatePropertyTable( m_headerRow, style.HeaderRow );

      if( style.IsFooterRowDefined )
        PropertyManager.UpdatePropertyTable( m_footerRow, style.FooterRow );

      if( style.IsGroupManagerRowDefined )
        PropertyManager.UpdatePropertyTable( m_groupManagerRow, style.GroupManagerRow );

      if( style.IsSummaryRowDefined )
        PropertyManager.UpdatePropertyTable( m_summaryRow, style.SummaryRow );

      if( style.IsColumnManagerRowDefined )
        PropertyManager.UpdatePropertyTable( m_columnManagerRow, style.ColumnManagerRow );
    }

    /// <summary>
    /// Copies the defined values of a report style into a table: each public property P whose
    /// IsPDefined is true, except the nested styles and lists.
    /// </summary>
    public static void UpdatePropertyTable( IDictionary table, object reportStyle )
    {
      if( ( table == null ) || ( reportStyle == null ) )
        return;

      foreach( StylePropertyInfo info in PropertyManager.GetStyleProperties( reportStyle.GetType() ) )
      {
        if( !(bool)info.IsDefined.GetValue( reportStyle, null ) )
          continue;

        object value = info.Property.GetValue( reportStyle, null );

        if( value is bool )
          value = (bool)value ? PropertyManager.TrueValue : PropertyManager.FalseValue;

        table[ info.Property.Name ] = value;
      }
    }

    private class StylePropertyInfo
    {
      public PropertyInfo Property;
      public PropertyInfo IsDefined;
    }

    private static StylePropertyInfo[] GetStyleProperties( Type styleType )
    {
      lock( s_styleProperties )
      {
        StylePropertyInfo[] infos = (StylePropertyInfo[])s_styleProperties[ styleType ];

        if( infos == null )
        {
          ArrayList list = new ArrayList();

          foreach( PropertyInfo property in styleType.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
          {
            if( !property.CanRead || property.GetIndexParameters().Length > 0 )
              continue;

            Type type = property.PropertyType;

            // Nested styles and lists have their own level; Xml* twins repeat the values.
            if( typeof( GridElementReportStyle ).IsAssignableFrom( type ) || typeof( ICollection ).IsAssignableFrom( type ) || property.Name.StartsWith( "Xml" ) )
              continue;

            PropertyInfo isDefined = styleType.GetProperty( "Is" + property.Name + "Defined", BindingFlags.Public | BindingFlags.Instance );

            if( ( isDefined == null ) || ( isDefined.PropertyType != typeof( bool ) ) )
              continue;

            StylePropertyInfo info = new StylePropertyInfo();
            info.Property = property;
            info.IsDefined = isDefined;
            list.Add( info );
          }

          infos = (StylePropertyInfo[])list.ToArray( typeof( StylePropertyInfo ) );
          s_styleProperties[ styleType ] = infos;
        }

        return infos;
      }
    }

    #endregion

    #region Private

    private class SharedState
    {
      public int DataRowIndex;
      public bool AutoFit;
      public int AutoFitMargin;
      public double AutoFitRatio = 1.0;
    }

    private class LightHashtableCopy : Hashtable
    {
      public LightHashtableCopy()
      {
      }

      public LightHashtableCopy( IDictionary source )
        : base( source )
      {
      }
    }

    private static readonly Hashtable s_styleProperties = new Hashtable();

    private SharedState m_shared;
    private GridReportStyle m_gridReportStyle;
    private DetailGrid m_grid;
    private int m_groupLevel;

    private Hashtable m_bodyRow = new LightHashtableCopy();
    private Hashtable m_headerRow = new LightHashtableCopy();
    private Hashtable m_footerRow = new LightHashtableCopy();
    private Hashtable m_columnManagerRow = new LightHashtableCopy();
    private Hashtable m_groupManagerRow = new LightHashtableCopy();
    private Hashtable m_summaryRow = new LightHashtableCopy();
    private Hashtable m_group = new LightHashtableCopy();

    #endregion
  }
}
