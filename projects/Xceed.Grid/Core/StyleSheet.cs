using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// A look for a whole grid: the styles of the grid, its row selector pane, column headers,
  /// data rows (applied in turn), header and footer rows, group-by row, group manager rows and
  /// group margins. Style sheets are saved and loaded as XML; Default, Office2007Blue and
  /// Office2007Gray are predefined.
  /// </summary>
  [XmlRoot( "StyleSheet" )]
  public class StyleSheet
  {
    public StyleSheet()
    {
    }

    #region Styles

    public GridStyle Grid
    {
      get { return m_grid; }
      // Null is replaced by a fresh empty style, so the style fields are never null; ApplyTo and
      // the predefined sheets use them without checks.
      set { m_grid = value ?? new GridStyle(); }
    }

    public VisualGridElementStyle RowSelectorPane
    {
      get { return m_rowSelectorPane; }
      set { m_rowSelectorPane = value ?? new VisualGridElementStyle(); }
    }

    public VisualGridElementStyle ColumnManagerRow
    {
      get { return m_columnManagerRow; }
      set { m_columnManagerRow = value ?? new VisualGridElementStyle(); }
    }

    /// <summary>
    /// Styles applied in turn to the data rows (alternating rows with two styles).
    /// </summary>
    [XmlArrayItem( "Style" )]
    public VisualGridElementStyleList DataRows
    {
      // There is no setter: XmlSerializer fills the existing list by adding each Style element it
      // reads.
      get { return m_dataRows; }
    }

    public VisualGridElementStyle FixedHeader
    {
      get { return m_fixedHeader; }
      set { m_fixedHeader = value ?? new VisualGridElementStyle(); }
    }

    public VisualGridElementStyle FixedFooter
    {
      get { return m_fixedFooter; }
      set { m_fixedFooter = value ?? new VisualGridElementStyle(); }
    }

    public VisualGridElementStyle GridHeader
    {
      get { return m_gridHeader; }
      set { m_gridHeader = value ?? new VisualGridElementStyle(); }
    }

    public VisualGridElementStyle GridFooter
    {
      get { return m_gridFooter; }
      set { m_gridFooter = value ?? new VisualGridElementStyle(); }
    }

    public GroupByRowStyle GroupByRow
    {
      get { return m_groupByRow; }
      set { m_groupByRow = value ?? new GroupByRowStyle(); }
    }

    public VisualGridElementStyle GroupManagerRow
    {
      get { return m_groupManagerRow; }
      set { m_groupManagerRow = value ?? new VisualGridElementStyle(); }
    }

    public VisualGridElementStyle GroupMargin
    {
      get { return m_groupMargin; }
      set { m_groupMargin = value ?? new VisualGridElementStyle(); }
    }

    #endregion

    #region Applying

    /// <summary>
    /// Applies the parts the root grid holds: data row styles, header and footer rows (column
    /// header rows, group-by rows) and the group templates' rows and margins.
    /// </summary>
    internal void ApplyTo( DetailGrid grid )
    {
      VisualGridElementStyleList dataRowStyles = grid.DataRowTemplateStyles;
      // The list is cleared first so that applying a sheet again replaces the data row styles
      // instead of adding to them.
      dataRowStyles.Clear();

      // The grid's list receives the Clone results, not the sheet's own style objects.
      foreach( VisualGridElementStyle style in m_dataRows )
        dataRowStyles.Add( ( VisualGridElementStyle )style.Clone() );

      // With no data row styles, the list stays empty and the template keeps its look. Otherwise
      // the first style also goes to the template itself.
      if( m_dataRows.Count > 0 )
        m_dataRows[ 0 ].Apply( grid.DataRowTemplate );

      MasterGrid masterGrid = grid as MasterGrid;

      // Only a MasterGrid has fixed header and footer sections. A detail grid gets only its header
      // and footer rows styled.
      if( masterGrid != null )
      {
        this.ApplyToRows( masterGrid.FixedHeaderRows, m_fixedHeader );
        this.ApplyToRows( masterGrid.FixedFooterRows, m_fixedFooter );
      }
      this.ApplyToRows( grid.HeaderRows, m_gridHeader );
      this.ApplyToRows( grid.FooterRows, m_gridFooter );

      foreach( Group group in grid.GroupTemplates )
      {
        m_groupMargin.Apply( group.SideMargin );

        foreach( Row row in group.HeaderRows )
        {
          // Only group manager rows take a style here; other rows in a group header keep theirs.
          if( row is GroupManagerRow )
            m_groupManagerRow.Apply( row );
        }
      }
    }

    /// <summary>
    /// Column manager rows and group-by rows take their own style in whichever section they sit.
    /// Every other row takes that section's style.
    /// </summary>
    private void ApplyToRows( RowList rows, VisualGridElementStyle sectionStyle )
    {
      foreach( Row row in rows )
      {
        if( row is ColumnManagerRow )
          m_columnManagerRow.Apply( row );
        else if( row is GroupByRow )
          m_groupByRow.Apply( row );
        else
          sectionStyle.Apply( row );
      }
    }

    #endregion

    #region Loading and saving

    public static StyleSheet Load( string fileName )
    {
      // The file is closed even when deserializing throws.
      using( Stream stream = File.OpenRead( fileName ) )
        return StyleSheet.Load( stream );
    }

    public static StyleSheet Load( Stream stream )
    {
      XmlSerializer serializer = new XmlSerializer( typeof( StyleSheet ) );
      // Malformed XML makes Deserialize throw InvalidOperationException.
      return ( StyleSheet )serializer.Deserialize( stream );
    }

    public void Save( string fileName )
    {
      // File.Create overwrites an existing file.
      using( Stream stream = File.Create( fileName ) )
        this.Save( stream );
    }

    public void Save( Stream stream )
    {
      XmlSerializer serializer = new XmlSerializer( typeof( StyleSheet ) );
      serializer.Serialize( stream, this );
    }

    #endregion

    #region Predefined style sheets

    /// <summary>
    /// The grid's default look: system colours.
    /// </summary>
    public static StyleSheet Default
    {
      // A new sheet is built on every get, so changing the returned sheet does not affect later
      // callers.
      get
      {
        StyleSheet sheet = new StyleSheet();
        sheet.Grid.BackColor = SystemColors.Window;
        sheet.Grid.ForeColor = SystemColors.WindowText;
        sheet.Grid.SelectionBackColor = SystemColors.Highlight;
        sheet.Grid.SelectionForeColor = SystemColors.HighlightText;
        sheet.RowSelectorPane.BackColor = SystemColors.Control;
        sheet.ColumnManagerRow.BackColor = SystemColors.Control;
        sheet.GroupManagerRow.BackColor = SystemColors.Control;
        sheet.GroupMargin.BackColor = SystemColors.Control;
        return sheet;
      }
    }

    /// <summary>
    /// Blue: light blue headers and margins, alternating white and pale blue data rows.
    /// </summary>
    public static StyleSheet Office2007Blue
    {
      // Like Default, each get returns a new sheet.
      get
      {
        return StyleSheet.CreateOffice2007(
          Color.FromArgb( 227, 239, 255 ), Color.FromArgb( 191, 219, 255 ), Color.FromArgb( 21, 66, 139 ),
          Color.FromArgb( 255, 213, 141 ), Color.FromArgb( 241, 247, 255 ) );
      }
    }

    /// <summary>
    /// Gray: silver headers and margins, alternating white and light gray data rows.
    /// </summary>
    public static StyleSheet Office2007Gray
    {
      get
      {
        return StyleSheet.CreateOffice2007(
          Color.FromArgb( 235, 235, 235 ), Color.FromArgb( 208, 212, 221 ), Color.FromArgb( 76, 83, 92 ),
          Color.FromArgb( 255, 213, 141 ), Color.FromArgb( 245, 245, 245 ) );
      }
    }

    /// <summary>
    /// paneColor colours the row selector pane, the header and footer sections, group-by cells,
    /// group manager rows and group margins. headerColor colours the column header row, the
    /// group-by row and the grid lines. textColor is the foreground of those header parts.
    /// </summary>
    private static StyleSheet CreateOffice2007( Color paneColor, Color headerColor, Color textColor, Color selectionColor, Color alternateRowColor )
    {
      StyleSheet sheet = new StyleSheet();

      sheet.Grid.BackColor = Color.White;
      sheet.Grid.ForeColor = Color.Black;
      sheet.Grid.SelectionBackColor = selectionColor;
      sheet.Grid.SelectionForeColor = Color.Black;
      sheet.Grid.GridLineColor = headerColor;

      sheet.RowSelectorPane.BackColor = paneColor;
      sheet.RowSelectorPane.ForeColor = textColor;

      sheet.ColumnManagerRow.BackColor = headerColor;
      sheet.ColumnManagerRow.ForeColor = textColor;

      // Data rows alternate in list order: index 0 (white) is also the template's style, and index
      // 1 takes alternateRowColor.
      VisualGridElementStyle even = new VisualGridElementStyle();
      even.BackColor = Color.White;
      VisualGridElementStyle odd = new VisualGridElementStyle();
      odd.BackColor = alternateRowColor;
      sheet.DataRows.Add( even );
      sheet.DataRows.Add( odd );

      sheet.GridHeader.BackColor = paneColor;
      sheet.GridFooter.BackColor = paneColor;
      sheet.FixedHeader.BackColor = paneColor;
      sheet.FixedFooter.BackColor = paneColor;

      sheet.GroupByRow.BackColor = headerColor;
      sheet.GroupByRow.CellBackColor = paneColor;
      sheet.GroupByRow.CellForeColor = textColor;

      sheet.GroupManagerRow.BackColor = paneColor;
      sheet.GroupManagerRow.ForeColor = textColor;
      sheet.GroupMargin.BackColor = paneColor;

      return sheet;
    }

    #endregion

    private GridStyle m_grid = new GridStyle();
    private VisualGridElementStyle m_rowSelectorPane = new VisualGridElementStyle();
    private VisualGridElementStyle m_columnManagerRow = new VisualGridElementStyle();
    private VisualGridElementStyleList m_dataRows = new VisualGridElementStyleList();
    private VisualGridElementStyle m_fixedHeader = new VisualGridElementStyle();
    private VisualGridElementStyle m_fixedFooter = new VisualGridElementStyle();
    private VisualGridElementStyle m_gridHeader = new VisualGridElementStyle();
    private VisualGridElementStyle m_gridFooter = new VisualGridElementStyle();
    private GroupByRowStyle m_groupByRow = new GroupByRowStyle();
    private VisualGridElementStyle m_groupManagerRow = new VisualGridElementStyle();
    private VisualGridElementStyle m_groupMargin = new VisualGridElementStyle();
  }
}
