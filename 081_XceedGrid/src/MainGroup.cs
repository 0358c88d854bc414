/*
 * Top-level group tied to a grid. It owns three structured row lists (fixed headers, fixed footers
 * and the data row template) and answers its ambient appearance queries from that grid. Back
 * color, fore color, font and background image are cached at construction and refreshed by grid
 * change handlers; the other ambient values are read from the grid on each access. Change
 * notifications for these properties on the group itself throw. Navigation helpers step through
 * paintable rows in display order: fixed headers, then the group's own sections, then fixed
 * footers.
 */
using System;
using System.ComponentModel;
using Xceed.Grid.Collections;
using System.Drawing;
using System.Drawing.Design;

namespace Xceed.Grid
{
  internal class MainGroup : Group
  {
    /// <summary>
    /// Created once in the constructor and exposed only through the read-only RowList properties
    /// below; none of them is replaced afterwards.
    /// </summary>
    private StructuredRowList m_fixedHeaderRows = null;
    private StructuredRowList m_fixedFooterRows = null;
    private StructuredRowList m_dataRowTemplate = null;

    /// <summary>
    /// Cached copies of grid appearance, kept current by the Grid_*Changed handlers wired in the
    /// constructor.
    /// </summary>
    private Color m_gridBackColor;
    private Color m_gridForeColor;
    private Font  m_gridFont;
    private Image m_gridBackgroundImage;

    public MainGroup( GridControl grid )
    {
      // A null grid is rejected before any list is built or any handler is attached.
      if( grid == null )
        throw new ArgumentNullException( "grid" );

      this.m_fixedHeaderRows = new StructuredRowList( StructuredListType.FixedHeader, this );
      this.m_fixedFooterRows = new StructuredRowList( StructuredListType.FixedFooter, this );
      this.m_dataRowTemplate = new StructuredRowList( StructuredListType.Template, this );

      this.m_gridBackColor = grid.BackColor;
      this.m_gridForeColor = grid.ForeColor;
      this.m_gridBackgroundImage = grid.BackgroundImage;
      this.m_gridFont = grid.Font;

      // The handlers read ParentGrid rather than the sender, which is why SetParentGrid must still
      // run at the end of the constructor.
      grid.BackColorChanged += new EventHandler( this.Grid_BackColorChanged );
      grid.ForeColorChanged += new EventHandler( this.Grid_ForeColorChanged );
      grid.BackgroundImageChanged += new EventHandler( this.Grid_BackgroundImageChanged );
      grid.FontChanged += new EventHandler( this.Grid_FontChanged );

      // Set the ParentGrid after the StructuredRows, so that the fixed rows
      // and the template are already initialized when the grid is assigned.
      this.SetParentGrid( grid );
    }

    #region FixedHeaderRows Property

    public RowList FixedHeaderRows
    {
      get
      {
        return m_fixedHeaderRows;
      }
    }

    #endregion

    #region FixedFooterRows Property

    public RowList FixedFooterRows
    {
      get
      {
        return m_fixedFooterRows;
      }
    }

    #endregion

    #region DataRowTemplate Property

    public RowList DataRowTemplate
    {
      get
      {
        return m_dataRowTemplate;
      }
    }

    #endregion

    /// <summary>
    /// Notification order is grid first, then each fixed header row, then the base group handling,
    /// then each fixed footer row, so header rows hear of the change before footer rows.
    /// </summary>
    protected override void OnDataRowsChanged( EventArgs e )
    {
      this.ParentGrid.OnDataRowsChanged( e );

      foreach( Row row in this.FixedHeaderRows )
        row.OnSiblingDataRowsChanged( e );

      base.OnDataRowsChanged (e);

      foreach( Row row in this.FixedFooterRows )
        row.OnSiblingDataRowsChanged( e );
    }

    #region Ambient properties internal implementation

    protected override Font AmbientFont
    {
      get
      {
        return m_gridFont;
      }
    }

    protected override Color AmbientBackColor
    {
      get
      {
        // A background image forces a transparent ambient back color. For example, a grid with a
        // White BackColor and an image set yields Color.Transparent, and clearing the image brings
        // White back.
        if( m_gridBackgroundImage == null )
          return m_gridBackColor;

        return Color.Transparent;
      }
    }

    protected override Color AmbientForeColor
    {
      get
      {
        return m_gridForeColor;
      }
    }
    
    /// <summary>
    /// Unlike the cached colors and font, this and the following ambient values are read from the
    /// grid on every access.
    /// </summary>
    protected override bool AmbientClipPartialLine
    {
      get
      {
        return this.ParentGrid.ClipPartialLine;
      }
    }

    protected override bool AmbientWordWrap
    {
      get
      {
        return this.ParentGrid.WordWrap;
      }
    }

    protected override HorizontalAlignment AmbientHorizontalAlignment
    {
      get
      {
        return this.ParentGrid.HorizontalAlignment;
      }
    }

    protected override VerticalAlignment AmbientVerticalAlignment
    {
      get
      {
        return this.ParentGrid.VerticalAlignment;
      }
    }

    protected override StringTrimming AmbientTrimming
    {
      get
      {
        return this.ParentGrid.Trimming;
      }
    }

    protected override bool AmbientReadOnly
    {
      get
      {
        return this.ParentGrid.ReadOnly;
      }
    }

    #endregion

    /// <summary>
    /// The font comes only from the grid through AmbientFont, so a font change raised on this group
    /// is treated as misuse and throws. The eight handlers below do the same for their properties.
    /// </summary>
    protected override void OnFontChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set Font directly on the main group." );
    }

    protected override void OnBackColorChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set BackColor directly on the main group." );
    }

    protected override void OnForeColorChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set ForeColor directly on the main group." );
    }

    protected override void OnClipPartialLineChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set ClipPartialLine directly on the main group." );
    }

    protected override void OnWordWrapChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set WordWrap directly on the main group." );
    }

    protected override void OnHorizontalAlignmentChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set HorizontalAlignment directly on the main group." );
    }

    protected override void OnVerticalAlignmentChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set VerticalAlignment directly on the main group." );
    }

    protected override void OnTrimmingChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set Timming directly on the main group." );
    }

    protected override void OnReadOnlyChanged( EventArgs e )
    {
      // shouldn't happen
      throw new InvalidOperationException( "An attempt was made to set ReadOnly directly on the main group." );
    }

    /// <summary>
    /// Linear scan returning the first row whose Paintable is true. It returns null when none is
    /// paintable or the list is empty; the three helpers below work the same way, forward or
    /// backward.
    /// </summary>
    internal Row GetFirstPaintableFixedHeaderRow()
    {
      foreach( Row row in m_fixedHeaderRows )
      {
        if( row.Paintable )
          return row;
      }

      return null;
    }

    internal Row GetFirstPaintableFixedFooterRow()
    {
      foreach( Row row in m_fixedFooterRows )
      {
        if( row.Paintable )
          return row;
      }

      return null;
    }

    internal Row GetLastPaintableFixedFooterRow()
    {
      // Scanning starts at Count - 1, so an empty list skips the loop and returns null.
      for( int i = m_fixedFooterRows.Count - 1; i >= 0; i-- )
      {
        if( m_fixedFooterRows[ i ].Paintable )
          return m_fixedFooterRows[ i ];
      }

      return null;
    }

    internal Row GetLastPaintableFixedHeaderRow()
    {
      for( int i = m_fixedHeaderRows.Count - 1; i >= 0; i-- )
      {
        if( m_fixedHeaderRows[ i ].Paintable )
          return m_fixedHeaderRows[ i ];
      }

      return null;
    }

    /// <summary>
    /// Returns the row at the next index in the same fixed list. For example, with header rows [A,
    /// B, C], A gives B and C gives null. Rows in lists that are not fixed also give null.
    /// </summary>
    internal Row GetNextPaintableFixedRow( Row currentFixedRow )
    {
      switch( currentFixedRow.ContainingList.ListType )
      {
        case StructuredListType.FixedHeader:
        {
          int index = m_fixedHeaderRows.IndexOf( currentFixedRow );

          // A row not found in this group's list yields null rather than an index error.
          if( index == -1 )
          {
            return null;
          }

          if( index < ( m_fixedHeaderRows.Count - 1 ) )
            return m_fixedHeaderRows[ index + 1 ];

          return null;
        }

        case StructuredListType.FixedFooter:
        {
          int index = m_fixedFooterRows.IndexOf( currentFixedRow );

          if( index == -1 )
          {
            return null;
          }

          if( index < ( m_fixedFooterRows.Count - 1 ) )
            return m_fixedFooterRows[ index + 1 ];

          return null;
        }
      }

      return null;
    }

    /// <summary>
    /// Counterpart of GetNextPaintableFixedRow that steps to the previous index. It gives null at
    /// index 0, when the row is absent, or for lists that are not fixed.
    /// </summary>
    internal Row GetPreviousPaintableFixedRow( Row currentFixedRow )
    {
      switch( currentFixedRow.ContainingList.ListType )
      {
        case StructuredListType.FixedHeader:
        {
          int index = m_fixedHeaderRows.IndexOf( currentFixedRow );

          if( index == -1 )
            return null;

          if( index > 0 )
            return m_fixedHeaderRows[ index - 1 ];

          return null;
        }

        case StructuredListType.FixedFooter:
        {
          int index = m_fixedFooterRows.IndexOf( currentFixedRow );

          if( index == -1 )
            return null;

          if( index > 0 )
            return m_fixedFooterRows[ index - 1 ];

          return null;
        }
      }

      return null;
    }

    /// <summary>
    /// Moves one row forward in display order. It stays within the row's own list while possible.
    /// From fixed headers it goes to the group's header section, or to fixed footers if that
    /// section has nothing paintable. From any other list it goes to the first fixed footer. Past
    /// the last fixed footer it returns null.
    /// </summary>
    internal Row GetNextGridPaintableRow( Row currentRow )
    {
      // if currentRow == null => FIXED_? list is empty
      if( currentRow == null )
        throw new ArgumentNullException("currentRow");

      // The list type is captured before currentRow is overwritten, because the switch needs the
      // list the row started in.
      StructuredListType currentRowListType = currentRow.ContainingList.ListType;
      currentRow = currentRow.GetNextPaintableRow();

      if( currentRow == null )
      {
        // Go to next structured row list
        switch( currentRowListType )
        {
          case StructuredListType.FixedHeader:
            currentRow = this.GetFirstPaintableRow( GroupSection.Header );
            if( currentRow == null )
              currentRow = this.GetFirstPaintableFixedFooterRow();
            break;

          // Fixed footers are the last list, so running off their end leaves the null result.
          case StructuredListType.FixedFooter:
            break;

          default:
            currentRow = this.GetFirstPaintableFixedFooterRow();
            break;
        }
      }

      return currentRow;
    }

    /// <summary>
    /// Backward counterpart. From fixed footers it goes to the last paintable row of the group's
    /// footer section, or to the last fixed header if that section has none. From any other list it
    /// goes to the last fixed header. Before the first fixed header it returns null.
    /// </summary>
    internal Row GetPreviousGridPaintableRow( Row currentRow )
    {
      // if currentRow == null => FIXED_? list is empty
      if( currentRow == null )
        throw new ArgumentNullException("currentRow");

      StructuredListType currentRowListType = currentRow.ContainingList.ListType;
      currentRow = currentRow.GetPreviousPaintableRow();

      if( currentRow == null )
      {
        switch( currentRowListType )
        {
          // Fixed headers are the first list, so stepping back past them returns null.
          case StructuredListType.FixedHeader:
            break;

          case StructuredListType.FixedFooter:

            currentRow = this.GetLastPaintableRow( GroupSection.Footer );
            if( currentRow == null )
              currentRow = this.GetLastPaintableFixedHeaderRow();
            break;

          default:
            currentRow = this.GetLastPaintableFixedHeaderRow();
            break;
        }
      }

      return currentRow;
    }

    /// <summary>
    /// Each handler re-reads the value from ParentGrid, so after every change event the cache
    /// matches the grid's current setting.
    /// </summary>
    private void Grid_BackColorChanged( object sender, EventArgs e )
    {
      m_gridBackColor = this.ParentGrid.BackColor;
    }

    private void Grid_ForeColorChanged( object sender, EventArgs e )
    {
      m_gridForeColor = this.ParentGrid.ForeColor;
    }

    private void Grid_BackgroundImageChanged( object sender, EventArgs e )
    {
      m_gridBackgroundImage = this.ParentGrid.BackgroundImage;
    }

    private void Grid_FontChanged( object sender, EventArgs e )
    {
      m_gridFont = this.ParentGrid.Font;
    }
  }
}
