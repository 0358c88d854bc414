/*
 * Holds one worksheet's view settings (active and top-left cells, frozen or split panes, view type
 * and three zoom levels) and moves them to and from a sheetView XML element. Read takes the
 * element's attributes first, then its pane and selection children, from an XmlReader. Split pane
 * sizes arrive in twips and are kept raw until UpdateSplitColumnsRows turns them into column and
 * row counts, using the worksheet's current column widths and row heights. Write emits the element
 * again in one of four layouts: frozen with split, frozen only, split only, or no pane. Public
 * setters validate each value, and Clone copies through them.
 */
using System;
using System.IO;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// View state tied to a Worksheet through the WorksheetElement base. Its Worksheet property
  /// supplies the sheet name used in zoom errors, and the columns and rows measured for split
  /// panes.
  /// </summary>
  public class SheetView : WorksheetElement
  {
    internal SheetView( Worksheet worksheet )
      : base( worksheet )
    {
      // All three zoom levels start at 100, the value Write treats as default and leaves out. They
      // are set through the setters, whose 10 to 400 range check 100 passes.
      this.ZoomScale = SheetView.DefaultZoomScale;
      this.ZoomScalePageBreakPreview = SheetView.DefaultZoomScale;
      this.ZoomScalePageLayout = SheetView.DefaultZoomScale;
    }

    public string ActiveCellAddress
    {
      get
      {
        return this.m_activeCellAddress;
      }
      set
      {
        // Assigning the current value does nothing, so that value is neither parsed again nor able
        // to throw.
        if( this.m_activeCellAddress != value )
        {
          var cellAddress = CellAddressObject.Create( value );

          if( cellAddress == null )
            throw new InvalidDataException( "Can't create ActiveCellAddress with address " + value );

          // The address is stored as CellAddressObject renders it, not as the raw input string.
          this.m_activeCellAddress = cellAddress.Address;
        }
      }
    }

    public int FrozenColumns
    {
      get
      {
        return this.m_frozenColumns;
      }
      set
      {
        // The column limit is checked first. Convert.ToUInt16 then throws OverflowException for
        // anything below 0 or above 65535, because the backing field is 16-bit.
        HelperFunctions.ValidateColumnID( value );
        this.m_frozenColumns = Convert.ToUInt16( value );
      }
    }

    public int FrozenRows
    {
      get
      {
        return this.m_frozenRows;
      }
      set
      {
        // Rows are checked against the row limit and kept as int, unlike columns, which are
        // narrowed to UInt16.
        HelperFunctions.ValidateRowID( value );
        this.m_frozenRows = value;
      }
    }

    public int SplitColumns
    {
      get
      {
        return this.m_splitColumns;
      }
      set
      {
        // Same checks as FrozenColumns: column validation, then narrowing to 16 bits.
        HelperFunctions.ValidateColumnID( value );
        this.m_splitColumns = Convert.ToUInt16( value );
      }
    }

    public int SplitRows
    {
      get
      {
        return this.m_splitRows;
      }
      set
      {
        HelperFunctions.ValidateRowID( value );
        this.m_splitRows = value;
      }
    }

    public string TopLeftCellAddress
    {
      get
      {
        return this.m_topLeftCellAddress;
      }
      set
      {
        if( this.m_topLeftCellAddress != value )
        {
          var cellAddress = CellAddressObject.Create( value );

          if( cellAddress == null )
            throw new InvalidDataException( "Can't create TopLeftCellAddress with address " + value );

          // Unlike ActiveCellAddress, the string is stored exactly as given once it parses, not in
          // its rendered form.
          this.m_topLeftCellAddress = value;
        }
      }
    }

    /// <summary>
    /// Decides the view attribute and which zoom Write also emits as zoomScale. Read resets it to
    /// Normal when the view attribute is missing.
    /// </summary>
    public WorksheetViewType ViewType { get; set; }

    public UInt16 ZoomScale
    {
      get
      {
        return this.m_zoomScale;
      }
      set
      {
        if( this.m_zoomScale != value )
        {
          // The accepted range is 10 to 400 inclusive. A value equal to the current one skips the
          // check entirely.
          if( ( value < SheetView.MinValidZoomScale ) || value > SheetView.MaxValidZoomScale )
            throw new InvalidDataException( "The SheetView ZoomScale of Worksheet " + this.Worksheet.Name + " must be between " + SheetView.MinValidZoomScale + " and " + SheetView.MaxValidZoomScale + " %." );

          this.m_zoomScale = value;
        }
      }
    }

    public UInt16 ZoomScalePageBreakPreview
    {
      get
      {
        return this.m_zoomScalePageBreakPreview;
      }
      set
      {
        if( this.m_zoomScalePageBreakPreview != value )
        {
          if( ( value < SheetView.MinValidZoomScale ) || value > SheetView.MaxValidZoomScale )
            throw new InvalidDataException( "The SheetView ZoomScalePageBreakPreview of Worksheet " + this.Worksheet.Name + " must be between " + SheetView.MinValidZoomScale + " and " + SheetView.MaxValidZoomScale + " %." );

          this.m_zoomScalePageBreakPreview = value;
        }
      }
    }

    public UInt16 ZoomScalePageLayout
    {
      get
      {
        return this.m_zoomScalePageLayout;
      }
      set
      {
        if( this.m_zoomScalePageLayout != value )
        {
          if( ( value < SheetView.MinValidZoomScale ) || value > SheetView.MaxValidZoomScale )
            throw new InvalidDataException( "The SheetView ZoomScalePageLayout of Worksheet " + this.Worksheet.Name + " must be between " + SheetView.MinValidZoomScale + " and " + SheetView.MaxValidZoomScale + " %." );

          this.m_zoomScalePageLayout = value;
        }
      }
    }

    /// <summary>
    /// Expects the reader on the sheetView start element: attributes are read first, then Read
    /// advances through the descendants until the end tag of sheetView or sheetViews. A pane
    /// element should come before the selections, because its activePane decides which selection
    /// supplies ActiveCellAddress.
    /// </summary>
    internal void Read( System.Xml.XmlReader xmlReader )
    {
      var topLeftCellAttribute = xmlReader.GetAttribute( "topLeftCell" );
      // An absent or empty attribute leaves the current value in place, so the constructor's
      // defaults survive.
      if( !string.IsNullOrEmpty( topLeftCellAttribute ) )
        this.TopLeftCellAddress = topLeftCellAttribute;

      var viewTypeAttribute = xmlReader.GetAttribute( "view" );
      // Assigned unconditionally; a missing view attribute yields Normal.
      this.ViewType = GetViewTypeFromString( viewTypeAttribute );

      var zoomScaleNormalAttribute = xmlReader.GetAttribute( "zoomScaleNormal" );
      if( !string.IsNullOrEmpty( zoomScaleNormalAttribute ) )
        this.ZoomScale = System.Xml.XmlConvert.ToUInt16( zoomScaleNormalAttribute );

      var zoomScalePageLayoutViewAttribute = xmlReader.GetAttribute( "zoomScalePageLayoutView" );
      if( !string.IsNullOrEmpty( zoomScalePageLayoutViewAttribute ) )
        this.ZoomScalePageLayout = System.Xml.XmlConvert.ToUInt16( zoomScalePageLayoutViewAttribute );

      var zoomScaleSheetLayoutViewAttribute = xmlReader.GetAttribute( "zoomScaleSheetLayoutView" );
      // zoomScaleSheetLayoutView feeds ZoomScalePageBreakPreview, and Write maps it back under the
      // same attribute name.
      if( !string.IsNullOrEmpty( zoomScaleSheetLayoutViewAttribute ) )
        this.ZoomScalePageBreakPreview = System.Xml.XmlConvert.ToUInt16( zoomScaleSheetLayoutViewAttribute );

      // Holds the activePane of the last pane element seen. It stays null until a pane is read, so
      // earlier selections that name a pane are ignored.
      string panePosition = null;

      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "selection" ) // x:selection
        {
          var activeCellAttribute = xmlReader.GetAttribute( "activeCell" );
          if( !string.IsNullOrEmpty( activeCellAttribute ) )
          {
            var paneAttribute = xmlReader.GetAttribute( "pane" );
            // A selection with no pane attribute, or one naming the active pane, sets
            // ActiveCellAddress. With three frozen panes and activePane bottomRight, only the
            // bottomRight selection passes. Later matching selections overwrite earlier ones.
            if( string.IsNullOrEmpty( paneAttribute ) || ( paneAttribute == panePosition ) )
              this.ActiveCellAddress = activeCellAttribute;
          }
        }
        else if( xmlReader.Name == "pane" ) // x:pane
        {
          var frozenColumnsAttribute = xmlReader.GetAttribute( "xSplit" );
          var frozenRowsAttribute = xmlReader.GetAttribute( "ySplit" );
          var stateAttribute = xmlReader.GetAttribute( "state" );

          if( !string.IsNullOrEmpty( frozenColumnsAttribute ) )
          {
            // States frozen and frozenSplit carry plain counts, which go straight to FrozenColumns
            // or FrozenRows through their validating setters.
            if( ( stateAttribute == "frozen" ) || ( stateAttribute == "frozenSplit" ) )
              this.FrozenColumns = Convert.ToInt32( frozenColumnsAttribute );

            // State split, or no state at all, means the value is a twip distance. It is kept raw
            // until UpdateSplitColumnsRows converts it.
            if( ( stateAttribute == "split" ) || string.IsNullOrEmpty( stateAttribute ) )
              this.m_readSplitColumnsInTwip = Convert.ToInt32( frozenColumnsAttribute );
          }

          if( !string.IsNullOrEmpty( frozenRowsAttribute ) )
          {
            if( ( stateAttribute == "frozen" ) || ( stateAttribute == "frozenSplit" ) )
              this.FrozenRows = Convert.ToInt32( frozenRowsAttribute );

            if( ( stateAttribute == "split" ) || string.IsNullOrEmpty( stateAttribute ) )
              this.m_readSplitRowsInTwip = Convert.ToInt32( frozenRowsAttribute );
          }

          var paneTopRightCellAttribute = xmlReader.GetAttribute( "topLeftCell" );
          if( !string.IsNullOrEmpty( paneTopRightCellAttribute ) )
          {
            // When panes exist in both directions, the pane's topLeftCell replaces the sheet's
            // outright.
            if( ( this.FrozenRows > 0 && this.FrozenColumns > 0 ) || ( this.m_readSplitRowsInTwip > 0 && this.m_readSplitColumnsInTwip > 0 ) )
            {
              this.TopLeftCellAddress = paneTopRightCellAttribute;
            }
            else if( !string.IsNullOrEmpty( this.TopLeftCellAddress ) )
            {
              // A one-way pane merges the two addresses: the frozen or split axis takes its
              // coordinate from the pane cell, the other from the sheet's topLeftCell. Example:
              // sheet topLeftCell C5, pane topLeftCell A20, frozen rows only, gives C plus the
              // pane RowId plus 1, which is C20 when RowId counts from zero. This step is skipped
              // when the sheet has no topLeftCell.
              var topLeftCellAddressObject = CellAddressObject.Create( this.TopLeftCellAddress );
              var paneCellAddressObject = CellAddressObject.Create( paneTopRightCellAttribute );
              if( ( this.FrozenRows > 0 ) || ( this.m_readSplitRowsInTwip > 0 ) )
                this.TopLeftCellAddress = topLeftCellAddressObject.ColumnIdString + ( paneCellAddressObject.RowId + 1 ).ToString();
              else if( ( this.FrozenColumns > 0 ) || ( this.m_readSplitColumnsInTwip > 0 ) )
                this.TopLeftCellAddress = paneCellAddressObject.ColumnIdString + ( topLeftCellAddressObject.RowId + 1 ).ToString();
            }
          }

          // Recorded after the pane is handled, so it governs the selection elements that follow
          // it.
          panePosition = xmlReader.GetAttribute( "activePane" );
        }

        // Stops at the end tag of sheetView, or of sheetViews when no sheetView end tag comes
        // first, leaving the reader there for the caller.
        if( ( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement ) && ( ( xmlReader.Name == "sheetView" ) || ( xmlReader.Name == "sheetViews" ) ) )
          break;
      }
    }

    /// <summary>
    /// Emits one sheetView element with its pane and selection children. A null writer writes
    /// nothing.
    /// </summary>
    internal void Write( System.Xml.XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetView", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
      // The workbook view id is always written as 0.
      xmlWriter.WriteAttributeString( "workbookViewId", "0" );

      if (this.ViewType != WorksheetViewType.Normal)
        xmlWriter.WriteAttributeString("view", SheetView.GetStringFromViewType(this.ViewType));

      // Each zoom is written only when it differs from 100, and the one matching ViewType is also
      // written as zoomScale. Example: PageLayout at 150 with Normal at 100 gives
      // zoomScalePageLayoutView and zoomScale both 150, and no zoomScaleNormal.
      if (this.ZoomScale != SheetView.DefaultZoomScale)
      {
          xmlWriter.WriteAttributeString("zoomScaleNormal", this.ZoomScale.ToString());
          if (this.ViewType == WorksheetViewType.Normal)
              xmlWriter.WriteAttributeString("zoomScale", this.ZoomScale.ToString());
      }

      if (ZoomScalePageBreakPreview != SheetView.DefaultZoomScale)
      {
          xmlWriter.WriteAttributeString("zoomScaleSheetLayoutView", this.ZoomScalePageBreakPreview.ToString());
          if (this.ViewType == WorksheetViewType.PageBreakPreview)
              xmlWriter.WriteAttributeString("zoomScale", this.ZoomScalePageBreakPreview.ToString());
      }

      if (this.ZoomScalePageLayout != SheetView.DefaultZoomScale)
      {
          xmlWriter.WriteAttributeString("zoomScalePageLayoutView", this.ZoomScalePageLayout.ToString());
          if (this.ViewType == WorksheetViewType.PageLayout)
              xmlWriter.WriteAttributeString("zoomScale", this.ZoomScalePageLayout.ToString());
      }

      // Frozen settings take priority: when both frozen and split values exist, the frozen pane is
      // written with state frozenSplit and the split counts are not written. Only when neither
      // exists are the sheet's topLeftCell and a single selection written here; the pane writers
      // emit those attributes themselves.
      if (this.HasSplitColumnsRows() && this.HasFrozenColumnsRows())
      {
        WriteFrozenColumnsRows(xmlWriter, true);
      }
      else if (this.HasFrozenColumnsRows())
      {
        this.WriteFrozenColumnsRows(xmlWriter, false);
      }
      else if (this.HasSplitColumnsRows())
      {
        this.WriteSplitColumnsRows(xmlWriter);
      }
      else
      {
        // Attributes must be written before any child element starts, while sheetView is still the
        // open element.
        if (!string.IsNullOrEmpty(this.TopLeftCellAddress))
          xmlWriter.WriteAttributeString("topLeftCell", this.TopLeftCellAddress);

        if (!string.IsNullOrEmpty(this.ActiveCellAddress))
        {
          // First selection node. 
          xmlWriter.WriteStartElement("selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName);
          xmlWriter.WriteAttributeString("activeCell", this.ActiveCellAddress);
          xmlWriter.WriteAttributeString("sqref", this.ActiveCellAddress);
          xmlWriter.WriteEndElement();
        }
      }

      xmlWriter.WriteEndElement(); //sheetView
    }

    internal SheetView Clone( Worksheet worksheet )
    {
      // Builds a view for the given worksheet by copying each public property through its setter,
      // so every value is validated again. The raw twip values captured by Read are not part of
      // the copy.
      return new SheetView( worksheet )
      {
        ActiveCellAddress = this.ActiveCellAddress,
        FrozenColumns = this.FrozenColumns,
        FrozenRows = this.FrozenRows,
        SplitColumns = this.SplitColumns,
        SplitRows = this.SplitRows,
        TopLeftCellAddress = this.TopLeftCellAddress,
        ViewType = this.ViewType,
        ZoomScale = this.ZoomScale,
        ZoomScalePageBreakPreview = this.ZoomScalePageBreakPreview,
        ZoomScalePageLayout = this.ZoomScalePageLayout
      };
    }

    internal void UpdateSplitColumnsRows()
    {
      // Converts the twip distances captured by Read into counts using the worksheet's column
      // widths and row heights as they stand at call time. Zero twips gives zero, which clears
      // that split.
      this.SplitColumns = this.GetSplitColumnsFromTwip( this.m_readSplitColumnsInTwip );
      this.SplitRows = this.GetSplitRowsFromTwip( this.m_readSplitRowsInTwip );
    }

    private static WorksheetViewType GetViewTypeFromString( string view )
    {
      //val = normal, pageBreakPreview, or  pageLayout (Page Layout View).
      if( view == "pageBreakPreview" )
        return WorksheetViewType.PageBreakPreview;
      // Any other value, including null and normal, falls back to Normal.
      if( view == "pageLayout" )
        return WorksheetViewType.PageLayout;
      return WorksheetViewType.Normal;
    }

    private static string GetStringFromViewType( WorksheetViewType viewType )
    {
      // Inverse of GetViewTypeFromString. Write only calls it for non-Normal types.
      if( viewType == WorksheetViewType.PageLayout )
        return "pageLayout";
      if( viewType == WorksheetViewType.PageBreakPreview )
        return "pageBreakPreview";
      return "normal";
    }

    private bool HasFrozenColumnsRows()
    {
      // True when either direction has a frozen count above zero.
      return ( ( this.FrozenColumns > 0 ) || ( this.FrozenRows > 0 ) );
    }

    private bool HasSplitColumnsRows()
    {
      // True when either direction has a split count above zero.
      return ( ( this.SplitColumns > 0 ) || ( this.SplitRows > 0 ) );
    }

    /// <summary>
    /// Writes the pane and selection children for frozen panes, with state frozenSplit when isSplit
    /// is true. Both directions give a bottomRight active pane with three selections; rows only
    /// give a bottomLeft pane; columns only give a topRight pane. ActiveCellAddress goes only into
    /// the active pane's selection.
    /// </summary>
    private void WriteFrozenColumnsRows( System.Xml.XmlWriter xmlWriter, bool isSplit = false )
    {
      if( xmlWriter == null )
        return;

      if( ( this.FrozenColumns > 0 ) && ( this.FrozenRows > 0 ) )
      {
        // Default selections for the two panes that do not hold the active cell: the FrozenColumns
        // letter on row 1, and column A on the first row below the frozen rows. Example:
        // FrozenRows 2 gives A3 for bottomLeft.
        var firstSelectionReference = CellHelper.ConvertNumberToLetter( this.FrozenColumns ) + "1";
        var thirdSelectionReference = "A" + ( this.FrozenRows + 1 ).ToString();

        //create a single Pane on the bottom right.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        xmlWriter.WriteAttributeString( "ySplit", this.FrozenRows.ToString() );
        xmlWriter.WriteAttributeString( "xSplit", this.FrozenColumns.ToString() );
        // With no stored topLeftCell, the scrolling pane starts just past the frozen block: the
        // FrozenColumns letter on row FrozenRows plus 1.
        xmlWriter.WriteAttributeString( "topLeftCell", string.IsNullOrEmpty( this.TopLeftCellAddress ) ? CellHelper.ConvertNumberToLetter( this.FrozenColumns ) + ( this.FrozenRows + 1 ).ToString() : this.TopLeftCellAddress );
        xmlWriter.WriteAttributeString( "activePane", "bottomRight" );
        xmlWriter.WriteAttributeString( "state", isSplit ? "frozenSplit" : "frozen" );

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "topRight" );
        xmlWriter.WriteAttributeString( "activeCell", firstSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", firstSelectionReference );
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomLeft" );
        xmlWriter.WriteAttributeString( "activeCell", thirdSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", thirdSelectionReference );
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomRight" );
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
        {
          xmlWriter.WriteAttributeString( "activeCell", this.ActiveCellAddress );
          xmlWriter.WriteAttributeString( "sqref", this.ActiveCellAddress );
        }
        //else - activeCell and cqref are optional.
        xmlWriter.WriteEndElement();
      }
      else if( this.FrozenRows > 0 )
      {
        CellAddressObject topLeftCellAddressObject = null;
        // Rows only: the sheet's topLeftCell keeps just its column on row 1, and the pane's keeps
        // just its row in column A. Example: D10 with zero-based RowId 9 gives sheetView
        // topLeftCell D1 and pane topLeftCell A10. It is written before the pane element starts,
        // so it lands on sheetView.
        if( !string.IsNullOrEmpty( this.TopLeftCellAddress ) )
        {
          topLeftCellAddressObject = CellAddressObject.Create( this.TopLeftCellAddress );
          xmlWriter.WriteAttributeString( "topLeftCell", topLeftCellAddressObject.ColumnIdString + "1" );
        }

        //Add a single Pane on the bottom left.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        xmlWriter.WriteAttributeString( "ySplit", this.FrozenRows.ToString() );
        xmlWriter.WriteAttributeString( "topLeftCell", ( topLeftCellAddressObject != null ) ? "A" + ( topLeftCellAddressObject.RowId + 1 ).ToString() : "A" + ( this.FrozenRows + 1 ).ToString() );
        xmlWriter.WriteAttributeString( "activePane", "bottomLeft" );
        xmlWriter.WriteAttributeString( "state", isSplit ? "frozenSplit" : "frozen" );

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomLeft" );
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
        {
          xmlWriter.WriteAttributeString( "activeCell", this.ActiveCellAddress );
          xmlWriter.WriteAttributeString( "sqref", this.ActiveCellAddress );
        }
        //else - activeCell and cqref are optional.
        xmlWriter.WriteEndElement();
      }
      else if( this.FrozenColumns > 0 )
      {
        CellAddressObject topLeftCellAddressObject = null;
        // Columns only mirrors the rows case: sheetView gets column A with the stored row, and the
        // pane gets the stored column on row 1.
        if( !string.IsNullOrEmpty( this.TopLeftCellAddress ) )
        {
          topLeftCellAddressObject = CellAddressObject.Create( this.TopLeftCellAddress );
          xmlWriter.WriteAttributeString( "topLeftCell", "A" + ( topLeftCellAddressObject.RowId + 1 ).ToString() );
        }

        //Add a single Pane on the top right.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        xmlWriter.WriteAttributeString( "xSplit", this.FrozenColumns.ToString() );
        xmlWriter.WriteAttributeString( "topLeftCell", ( topLeftCellAddressObject != null ) ? topLeftCellAddressObject.ColumnIdString + "1" : CellHelper.ConvertNumberToLetter( this.FrozenColumns ) + "1" );
        xmlWriter.WriteAttributeString( "activePane", "topRight" );
        xmlWriter.WriteAttributeString( "state", isSplit ? "frozenSplit" : "frozen" );

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "topRight" );
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
        {
          xmlWriter.WriteAttributeString( "activeCell", this.ActiveCellAddress );
          xmlWriter.WriteAttributeString( "sqref", this.ActiveCellAddress );
        }
        //else - activeCell and cqref are optional.
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// Writes the pane and selection children for split panes. Here xSplit and ySplit are twip
    /// distances computed from current column widths and row heights, not counts. No state
    /// attribute is written, which Read treats as split.
    /// </summary>
    private void WriteSplitColumnsRows( System.Xml.XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( ( this.SplitColumns > 0 ) && ( this.SplitRows > 0 ) )
      {
        // Parsed once, so the active cell's row and column can choose the active pane.
        CellAddressObject currentSelectedCell = null;
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
          currentSelectedCell = CellAddressObject.Create( this.ActiveCellAddress );

        // Fallback selections for each pane when there is no active cell; the fourth is also the
        // pane's topLeftCell fallback.
        var firstSelectionReference = CellHelper.ConvertNumberToLetter( this.SplitColumns ) + "1";
        var thirdSelectionReference = "A" + ( this.SplitRows + 1 ).ToString();
        var fourthSelectionReference = CellHelper.ConvertNumberToLetter( this.SplitColumns ) + ( this.SplitRows + 1 ).ToString();

        //Add multiple Panes.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        var ySplit = this.GetRowsHeightInTwip( this.SplitRows );
        xmlWriter.WriteAttributeString( "ySplit", ySplit.ToString() );

        var xSplit = this.GetColumnsWidthInTwip( this.SplitColumns );
        xmlWriter.WriteAttributeString( "xSplit", xSplit.ToString() );

        xmlWriter.WriteAttributeString( "topLeftCell", string.IsNullOrEmpty( this.TopLeftCellAddress ) ? fourthSelectionReference : this.TopLeftCellAddress );

        // The active pane follows the active cell. Example: with SplitRows 3 and SplitColumns 2, a
        // cell with RowId 5 and ColumnId 1 gives bottomLeft; RowId 0 and ColumnId 4 gives
        // topRight; a cell inside the top-left block writes no activePane.
        if( currentSelectedCell != null )
        {
          //If the current selection is on the 2nd, 3rd or 4th pane, we need to declare the active pane.
          if( currentSelectedCell.RowId >= this.SplitRows )
            xmlWriter.WriteAttributeString( "activePane", ( currentSelectedCell.ColumnId >= this.SplitColumns ) ? "bottomRight" : "bottomLeft" );
          else if( currentSelectedCell.ColumnId >= this.SplitColumns )
            xmlWriter.WriteAttributeString( "activePane", "topRight" );
        }

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "topRight" );
        // When there is an active cell, every pane's selection uses that same address.
        xmlWriter.WriteAttributeString( "activeCell", ( currentSelectedCell != null ) ? currentSelectedCell.Address : firstSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", ( currentSelectedCell != null ) ? currentSelectedCell.Address : firstSelectionReference );
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomLeft" );
        xmlWriter.WriteAttributeString( "activeCell", ( currentSelectedCell != null ) ? currentSelectedCell.Address : thirdSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", ( currentSelectedCell != null ) ? currentSelectedCell.Address : thirdSelectionReference );
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomRight" );

        xmlWriter.WriteAttributeString( "activeCell", ( currentSelectedCell != null ) ? currentSelectedCell.Address : fourthSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", ( currentSelectedCell != null ) ? currentSelectedCell.Address : fourthSelectionReference );
        xmlWriter.WriteEndElement();

        //Check if the current selection is in the top-left pane, which is not specified in splitted Pane section.
        if( ( currentSelectedCell != null ) && ( currentSelectedCell.RowId < this.SplitRows ) && ( currentSelectedCell.ColumnId < this.SplitColumns ) )
        {
          // A selection with no pane attribute stands for the top-left pane, and Read accepts it
          // whatever the activePane is.
          xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
          xmlWriter.WriteAttributeString( "activeCell", currentSelectedCell.Address );
          xmlWriter.WriteAttributeString( "sqref", currentSelectedCell.Address );
          xmlWriter.WriteEndElement();
        }
      }
      else if( this.SplitRows > 0 )
      {
        CellAddressObject topLeftCellAddressObject = null;

        if( !string.IsNullOrEmpty( this.TopLeftCellAddress ) )
        {
          topLeftCellAddressObject = CellAddressObject.Create( this.TopLeftCellAddress );
          // As with frozen rows, the sheet's topLeftCell keeps its column on row 1 and the pane's
          // keeps the stored row in column A. It is written while sheetView is still the open
          // element.
          xmlWriter.WriteAttributeString( "topLeftCell", topLeftCellAddressObject.ColumnIdString + "1" );
        }

        CellAddressObject currentSelectedCell = null;
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
          currentSelectedCell = CellAddressObject.Create( this.ActiveCellAddress );

        var mainSelectionReference = "A" + ( this.SplitRows + 1 ).ToString();

        //Add a single Pane on the bottom left.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        var ySplit = this.GetRowsHeightInTwip( this.SplitRows );
        xmlWriter.WriteAttributeString( "ySplit", ySplit.ToString() );
        xmlWriter.WriteAttributeString( "topLeftCell", ( topLeftCellAddressObject != null ) ? "A" + ( topLeftCellAddressObject.RowId + 1 ).ToString() : mainSelectionReference );
        // activePane is declared only when the active cell lies at or below SplitRows; otherwise
        // the top pane stays active and gets its own selection below.
        if( ( currentSelectedCell != null ) && ( currentSelectedCell.RowId >= this.SplitRows ) )
          xmlWriter.WriteAttributeString( "activePane", "bottomLeft" );

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "bottomLeft" );
        xmlWriter.WriteAttributeString( "activeCell", ( currentSelectedCell != null ) ? currentSelectedCell.Address : mainSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", ( currentSelectedCell != null ) ? currentSelectedCell.Address : mainSelectionReference );
        xmlWriter.WriteEndElement();

        //Check if the current selection is on the top Pane
        if( ( currentSelectedCell != null ) && ( currentSelectedCell.RowId < this.SplitRows ) )
        {
          // Active cell in the top pane: an extra selection with no pane attribute carries it.
          xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
          xmlWriter.WriteAttributeString( "activeCell", currentSelectedCell.Address );
          xmlWriter.WriteAttributeString( "sqref", currentSelectedCell.Address );
          xmlWriter.WriteEndElement();
        }
      }
      else if( this.SplitColumns > 0 )
      {
        CellAddressObject topLeftCellAddressObject = null;

        if( !string.IsNullOrEmpty( this.TopLeftCellAddress ) )
        {
          topLeftCellAddressObject = CellAddressObject.Create( this.TopLeftCellAddress );
          // The sheet's topLeftCell keeps its row in column A, and the pane's keeps its column on
          // row 1.
          xmlWriter.WriteAttributeString( "topLeftCell", "A" + ( topLeftCellAddressObject.RowId + 1 ).ToString() );
        }

        CellAddressObject currentSelectedCell = null;
        if( !string.IsNullOrEmpty( this.ActiveCellAddress ) )
          currentSelectedCell = CellAddressObject.Create( this.ActiveCellAddress );

        var mainSelectionReference = CellHelper.ConvertNumberToLetter( this.SplitColumns ) + "1";

        //Add a single Pane on the top right.
        xmlWriter.WriteStartElement( "pane", Xceed.Workbooks.NET.Workbook.d.NamespaceName );

        var xSplit = this.GetColumnsWidthInTwip( this.SplitColumns );
        xmlWriter.WriteAttributeString( "xSplit", xSplit.ToString() );
        xmlWriter.WriteAttributeString( "topLeftCell", ( topLeftCellAddressObject != null ) ? topLeftCellAddressObject.ColumnIdString + "1" : mainSelectionReference );
        // activePane is declared only when the active cell is at or right of SplitColumns;
        // otherwise the left pane gets its own selection below.
        if( ( currentSelectedCell != null ) && ( currentSelectedCell.ColumnId >= this.SplitColumns ) )
          xmlWriter.WriteAttributeString( "activePane", "topRight" );

        xmlWriter.WriteEndElement(); // pane

        //pane selections.
        xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "pane", "topRight" );
        xmlWriter.WriteAttributeString( "activeCell", ( currentSelectedCell != null ) ? currentSelectedCell.Address : mainSelectionReference );
        xmlWriter.WriteAttributeString( "sqref", ( currentSelectedCell != null ) ? currentSelectedCell.Address : mainSelectionReference );
        xmlWriter.WriteEndElement();

        //Check if the current selection is on the left Pane
        if( ( currentSelectedCell != null ) && ( currentSelectedCell.ColumnId < this.SplitColumns ) )
        {
          // Active cell in the left pane: an extra selection with no pane attribute carries it.
          xmlWriter.WriteStartElement( "selection", Xceed.Workbooks.NET.Workbook.d.NamespaceName );
          xmlWriter.WriteAttributeString( "activeCell", currentSelectedCell.Address );
          xmlWriter.WriteAttributeString( "sqref", currentSelectedCell.Address );
          xmlWriter.WriteEndElement();
        }
      }
    }

    // Returns twip value of a certain amount of columns.
    private int GetColumnsWidthInTwip( int columnCount )
    {
      // Each column's Width times Character0WidthInt is rounded to a whole number, then padded up
      // to a multiple of 8 by (w + 7) & ~7. The sum is scaled by 0.75 and by 20, a twip being a
      // twentieth of a point, and 408 is added, so zero columns still return 408. Example: two
      // columns of width 8.43 with Character0WidthInt 7 give 59 each, padded to 64, total 128,
      // then 1920 plus 408 equals 2328.
      int widthInTwip = 0;

      // The character width is measured on first use, while it is still zero.
      if( Cell.Character0Width == 0 )
        Cell.MeasureCharacter0Width();

      for( int i = 0; i < columnCount; i++ )
      {
        var widthInPixelFromColumn = ( int )Math.Round( this.Worksheet.Columns[ i ].Width * Cell.Character0WidthInt );
        widthInTwip += ( widthInPixelFromColumn + 7 ) & ~7;
      }

      return ( int )( widthInTwip * 0.75f * 20f ) + 408;
    }

    // Returns column count from twip value.
    private int GetSplitColumnsFromTwip( int twipColumnsValue )
    {
      // Returns the smallest column count whose GetColumnsWidthInTwip result reaches the given
      // twips, recomputing from column 0 at each step. Because even one column includes the 408
      // offset, any value up to one column's result yields 1. Zero returns 0 here, and a negative
      // value also returns 0 because the loop never runs.
      if( twipColumnsValue == 0 )
        return 0;

      int counter = 0;
      int columnsWidth = 0;

      while( columnsWidth < twipColumnsValue )
        columnsWidth = this.GetColumnsWidthInTwip( ++counter );

      return counter;
    }

    // Returns twip value of a certain amount of rows.
    private int GetRowsHeightInTwip( int rowCount )
    {
      // Row heights are summed, DefaultRowHeight is added once, and the total is multiplied by 20
      // and truncated. Example: two rows of 15 with a DefaultRowHeight of 15 give (30 + 15) * 20 =
      // 900; zero rows give DefaultRowHeight * 20.
      double rowHeight = 0;
      for( int i = 0; i < rowCount; i++ )
        rowHeight += this.Worksheet.Rows[ i ].Height;

      return ( int )Math.Truncate( ( rowHeight * 20f ) + ( Row.DefaultRowHeight * 20f ) );
    }

    // Returns row count from twip value.
    private int GetSplitRowsFromTwip( int twipRowsValue )
    {
      // Smallest row count whose GetRowsHeightInTwip result reaches the value. Zero or negative
      // input gives 0.
      if( twipRowsValue == 0 )
        return 0;

      int counter = 0;
      int rowsHeight = 0;

      while( rowsHeight < twipRowsValue )
        rowsHeight = this.GetRowsHeightInTwip( ++counter );

      return counter;
    }

    /// <summary>
    /// 100 is both the starting zoom and the value Write leaves out. 10 and 400 bound every zoom
    /// setter inclusively.
    /// </summary>
    private const UInt16 DefaultZoomScale = 100;
    private const UInt16 MinValidZoomScale = 10;
    private const UInt16 MaxValidZoomScale = 400;

    private string m_activeCellAddress;
    private string m_topLeftCellAddress;

    private UInt16 m_zoomScale;
    private UInt16 m_zoomScalePageBreakPreview;
    private UInt16 m_zoomScalePageLayout;

    /// <summary>
    /// Column counts are stored in 16 bits and row counts in int; the int-typed properties convert
    /// on the way in.
    /// </summary>
    private UInt16 m_frozenColumns;
    private int m_frozenRows;
    private UInt16 m_splitColumns;
    private int m_splitRows;

    /// <summary>
    /// The pane's xSplit and ySplit read for split or missing state, still in twips. Read's
    /// topLeftCell merge tests them, and UpdateSplitColumnsRows turns them into SplitColumns and
    /// SplitRows.
    /// </summary>
    private int m_readSplitColumnsInTwip;
    private int m_readSplitRowsInTwip;
  }
}
