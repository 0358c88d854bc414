using System;
using System.Collections;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel;

using Xceed.Grid;
using Xceed.Grid.Viewers;
using Xceed.UI;
using Xceed.Utils;

using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;


namespace Xceed.Grid.Reporting
{
   internal class RowCreatorExpression : ElementCollectionExpression
   {
      public RowCreatorExpression( IndexForExpression indexForExpression, IList rowList, Report report, 
         RowLocation rowLocation, PropertyManager properties )
      {
         m_indexForExpression = indexForExpression;
         m_rowList = rowList;
         m_report = report;
         m_rowLocation = rowLocation;
         m_inheritedProperties = properties;
      }


      public override ExpressionSchedule EvaluationSchedule
      {
         get { return ExpressionSchedule.OnSetup; }
      }


      protected override ElementCollection EvaluateElementCollectionCore( ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
      {
         if( ! elementRenderer.Visible )
            return null;
         
         ElementCollection elements = new ElementCollection();
         Xceed.Grid.Row row = null;
         PageBreak pageBreak;
         RowReportStyle rowReportStyle;

         if( m_indexForExpression.Index > 0 )
         {
            pageBreak = PageBreak.None;
            row = ( Xceed.Grid.Row )m_rowList[ m_indexForExpression.Index - 1 ];
            rowReportStyle = ( ( Xceed.Grid.GridElement )row ).IsReportStyleDefined ? row.ReportStyle : null;
            m_inheritedProperties.UseColumnManagerRow = row is ColumnManagerRow;
            m_inheritedProperties.UseGroupManagerRow = row is GroupManagerRow;
            m_inheritedProperties.UseSummaryRow = row is SummaryRow;

            if( rowReportStyle != null && rowReportStyle.IsPageBreakDefined )
            {
               pageBreak = rowReportStyle.PageBreak;
            }
            else
            {
               object val = m_inheritedProperties.GetValue( m_rowLocation, PropertyManager.PageBreak );

               if( val != null )
                  pageBreak = ( PageBreak )val;
            }

            if( pageBreak == PageBreak.After || pageBreak == PageBreak.BeforeAndAfter )
               elements.Add( new Xceed.Reporting.Paper.PageBreak() );
         }

         pageBreak = PageBreak.None;
         row = ( Xceed.Grid.Row )m_rowList[ m_indexForExpression.Index ];
         rowReportStyle = ( ( Xceed.Grid.GridElement )row ).IsReportStyleDefined ? row.ReportStyle : null;
         m_inheritedProperties.UseColumnManagerRow = row is ColumnManagerRow;
         m_inheritedProperties.UseGroupManagerRow = row is GroupManagerRow;
         m_inheritedProperties.UseSummaryRow = row is SummaryRow;

         if( rowReportStyle != null && rowReportStyle.IsPageBreakDefined )
         {
            pageBreak = rowReportStyle.PageBreak;
         }
         else
         {
            object val = m_inheritedProperties.GetValue( m_rowLocation, PropertyManager.PageBreak );

            if( val != null )
               pageBreak = ( PageBreak )val;
         }

         if( pageBreak == PageBreak.Before || pageBreak == PageBreak.BeforeAndAfter )
            elements.Add( new Xceed.Reporting.Paper.PageBreak() );

         m_currentRowProperties = m_inheritedProperties.Clone();

         // be sure correct rowStyles are applied before creating the cells !
         CellRow cellRow = row as CellRow;

         if( cellRow != null && cellRow is DataRow )
         {
            DetailGrid grid = ( ( Xceed.Grid.GridElement )row ).ParentGrid;
            GridReportStyle gridReportStyle = 
               ( ( Xceed.Grid.GridElement )grid ).IsReportStyleDefined 
               ? grid.ReportStyle 
               : null;

            if( gridReportStyle == null || gridReportStyle.DataRowCount == 0 )
               gridReportStyle = m_currentRowProperties.GridReportStyle;

            if( gridReportStyle != null && gridReportStyle.DataRowCount > 0 )
            {
               PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow,
                  gridReportStyle.DataRows[ m_currentRowProperties.DataRowIndex % gridReportStyle.DataRows.Count ] );

               m_currentRowProperties.RemoveNonAmbientProperties( m_rowLocation );
            }

            m_currentRowProperties.DataRowIndex++;
         }

         if( ( ( Xceed.Grid.GridElement )row ).IsReportStyleDefined )
         {
            if( m_currentRowProperties.UseColumnManagerRow )
               PropertyManager.UpdatePropertyTable( m_currentRowProperties.ColumnManagerRow, 
                  row.ReportStyle );
            else if( m_currentRowProperties.UseGroupManagerRow )
               PropertyManager.UpdatePropertyTable( m_currentRowProperties.GroupManagerRow, 
                  row.ReportStyle );
            else if( m_currentRowProperties.UseSummaryRow )
               PropertyManager.UpdatePropertyTable( m_currentRowProperties.SummaryRow, 
                  row.ReportStyle );
            else
            {
               switch( m_rowLocation )
               {
                  case RowLocation.Header :
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.HeaderRow, 
                        row.ReportStyle );
                     break;
                  case RowLocation.Footer :
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.FooterRow, 
                        row.ReportStyle );
                     break;
                  default :
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow, 
                        row.ReportStyle );
                     break;
               }
            }
         }

         m_currentRowProperties.RemoveNonAmbientProperties( m_rowLocation );

         if( cellRow != null )
         {
            SummaryRow summaryRow = cellRow as SummaryRow;

            if( summaryRow == null )
            {
               if( cellRow is InsertionRow )
               {
                  // InsertionRows are not rendered in reports.
               }
               else
                  AddCellRow( elements, cellRow );
            }
            else
            {
               if( summaryRow.TextFormat.Length > 0 )
               {
                  ElementCollection type2Summary = new ElementCollection();

                  Border topMargin, bottomMargin;
				      
                  bool foundColumn = AddSummaryRow( type2Summary, summaryRow, (ReportRowRenderer) elementRenderer,
                                             out topMargin, out bottomMargin );

                  Xceed.Reporting.Paper.Label summaryText = CreateLabel( summaryRow.Text, StringType );
                 
                  if( topMargin != null )
                  {
                     summaryText.Borders.Add( topMargin );
                  }

                  if( bottomMargin != null )
                  {
                     summaryText.Borders.Add( bottomMargin );
                  }

                  elements.Add( summaryText );

                  if( foundColumn )
                  { 
                     elementRenderer.Layouter = Layouters.LayeredLayouter;

                     ReportRow summaryRowDetails = new ReportRow( this.m_report, type2Summary );

                     elements.Add( summaryRowDetails );
                  }
               }
               else if( !AddSummaryRow( elements, summaryRow, (ReportRowRenderer) elementRenderer, out  _, out _ ) )
               {
                  // This row does not have anything that should be visible,
                  // Hide it.
                  elementRenderer.Height = 0.0;
               }
            }
         }
         else
         {
            Element lastElement = null;

            TextRow textRow = row as TextRow;
            Xceed.Grid.GroupManagerRow groupManagerRow = row as Xceed.Grid.GroupManagerRow;

            if( textRow != null )
            {
               CreateTextRowElements( textRow, elements ); 
            }
            else if( groupManagerRow != null )
            {
               lastElement = CreateLabel( groupManagerRow.Title, StringType );
            }
            else
            {
               SpacerRow spacerRow = row as SpacerRow;

               if( spacerRow != null )
                  CreateSpacerRowElements( spacerRow, elements );
            }
				
            if( lastElement != null )
            {
               elements.Add( lastElement );
            }
         }

         return elements;
      }


      private Xceed.Reporting.Paper.Element CreateCell( Xceed.Grid.Cell cell, Xceed.Grid.Row row, bool visible, bool first )
      {
         Xceed.Reporting.Paper.Element reportCell;

         Xceed.Grid.Viewers.CellViewerManager cellViewer = cell.CellViewerManager;

         Xceed.Grid.HorizontalAlignment defaultHorAlign = 
            this.GetHorizontalAlignment( cell.ParentColumn.DataType );

         Xceed.Grid.VerticalAlignment defaultVerAlign = 
            this.GetVerticalAlignment( cell.ParentColumn.DataType );

         if( visible )
         {
            reportCell = CreateLabel( cell.GetDisplayText(), cell.ParentColumn.DataType, 
               defaultHorAlign, defaultVerAlign ); 
         }
         else
         {
            reportCell = new Xceed.Reporting.Paper.Label( "" );
         }

         Xceed.Grid.Column column = cell.ParentColumn;

         float width = CalculateColumnWidth( column, row, first );
         ColumnReportStyle columnReportStyle = 
            ( ( GridElement )column ).IsReportStyleDefined 
            ? column.ReportStyle 
            : null;

         if( visible && cellViewer != null )
         {
            CreateElementFromCellViewer( ref reportCell, cell, cellViewer, defaultVerAlign, defaultHorAlign ); 
         }

         reportCell.Width = width;

         if( visible )
         {
	         Layer bkgImageLayer = CreateBackgroundImageLayer( cell, ( ( Xceed.Grid.GridElement )row ).IsReportStyleDefined ? row.ReportStyle : null );
            Layer bkgLayer = CreateBackColorLayer( cell );

            if( bkgLayer == null && columnReportStyle != null 
                && columnReportStyle.IsBackColorDefined 
                && ( columnReportStyle.BackColor.A > 0 ) )
            {
               bkgLayer = new Layer( new Fill( columnReportStyle.BackColor ) );
            }

            if( bkgImageLayer != null )
            {
               reportCell.Borders.Add( bkgImageLayer );
               bkgImageLayer.Element.Width = width;
            }

            if( bkgLayer != null )
            {
               reportCell.Borders.Add( bkgLayer );
            }
         }

         return reportCell;
      }


      private float CalculateCellWidth( Xceed.Grid.Cell cell, Xceed.Grid.Row row, bool first )
      {
         Xceed.Grid.Column column = cell.ParentColumn;

         return CalculateColumnWidth( column, row, first );
      }


      private float CalculateColumnWidth( Xceed.Grid.Column column, Xceed.Grid.Row row, bool first )
      {
         ColumnReportStyle columnReportStyle =
            ( ( GridElement )column ).IsReportStyleDefined
            ? column.ReportStyle
            : null;

         float width;

         if( columnReportStyle != null && columnReportStyle.IsWidthDefined )
            width = columnReportStyle.Width;
         else
            width = Report.ConvertWidth( column.Width );

         if( m_currentRowProperties.AutoFit )
         {
            width = ( float )( width * m_currentRowProperties.AutoFitRatio );
         }

         if( first )
         {
            Xceed.Grid.GroupBase parentGroup = row.ParentGroup;
            Xceed.Grid.GroupBase currentGroup = parentGroup;

            int groupSideMarginWidth = Report.GroupReportStyleDefaults.SideMarginWidth;

            if( m_currentRowProperties.GridReportStyle.IsSideMarginWidthDefined )
               groupSideMarginWidth = m_currentRowProperties.GridReportStyle.SideMarginWidth;

            while( parentGroup != null )
            {
               GroupReportStyle currentGroupReportStyle =
                  ( ( GridElement )parentGroup ).IsReportStyleDefined
                  ? parentGroup.ReportStyle
                  : null;

               if( currentGroupReportStyle != null && currentGroupReportStyle.IsSideMarginWidthDefined )
               {
                  groupSideMarginWidth = currentGroupReportStyle.SideMarginWidth;
                  break;
               }
               else
               {
                  if( ( parentGroup.Level >= 0 ) && ( m_currentRowProperties.GridReportStyle.GroupLevelCount > parentGroup.Level ) )
                  {
                     GroupReportStyle lvlGroupReportStyle = m_currentRowProperties.GridReportStyle.GroupLevels[ parentGroup.Level ];

                     if( lvlGroupReportStyle.IsSideMarginWidthDefined )
                     {
                        groupSideMarginWidth = lvlGroupReportStyle.SideMarginWidth;
                        break;
                     }
                  }
               }

               parentGroup = parentGroup.ParentGroup;
            }

            currentGroup = currentGroup.Groups.Count > 0 ? currentGroup.Groups[ 0 ] : null;

            while( currentGroup != null )
            {
               GroupReportStyle currentGroupReportStyle =
                  ( ( GridElement )currentGroup ).IsReportStyleDefined
                  ? currentGroup.ReportStyle
                  : null;

               if( currentGroupReportStyle != null && currentGroupReportStyle.IsSideMarginWidthDefined )
               {
                  groupSideMarginWidth = currentGroupReportStyle.SideMarginWidth;
               }
               else
               {
                  if( m_currentRowProperties.GridReportStyle.GroupLevelCount > currentGroup.Level )
                  {
                     GroupReportStyle lvlGroupReportStyle = m_currentRowProperties.GridReportStyle.GroupLevels[ currentGroup.Level ];

                     if( lvlGroupReportStyle.IsSideMarginWidthDefined )
                        groupSideMarginWidth = lvlGroupReportStyle.SideMarginWidth;
                  }
               }
              
               width += ( float )groupSideMarginWidth;

               currentGroup = currentGroup.Groups.Count > 0 ? currentGroup.Groups[ 0 ] : null;
            }
         }
      
         return width;
      }


      private void CreateElementFromCellViewer( ref Xceed.Reporting.Paper.Element reportCell, 
         Xceed.Grid.Cell cell, Xceed.Grid.Viewers.CellViewerManager cellViewer, 
         Xceed.Grid.VerticalAlignment verAlign, 
         Xceed.Grid.HorizontalAlignment horAlign )
      {
         CellViewerManagerReportStyle cellViewerReportStyle = cellViewer.IsReportStyleDefined ? cellViewer.ReportStyle : null;

         Margins padding = cellViewer.TextPadding;
         Xceed.Grid.ImageArea imageArea = cellViewer.ImageArea;

         Xceed.Grid.Viewers.ViewerImageAlignment imageAlignment = cellViewer.ImageAlignment;
         Xceed.Reporting.Paper.SizeD reportImageSize = Xceed.Reporting.Paper.SizeD.Empty;

         Xceed.Grid.ImageStyle imageStyle = cellViewer.ImageStyle;
         bool preserveImageAspectRatio = cellViewer.PreserveImageAspectRatio;

         bool isCheckBoxViewer = cellViewer.GetType() == CheckBoxViewerType;

         if( cellViewerReportStyle != null )
         {
            if( cellViewerReportStyle.IsImageAlignmentDefined )
            {
               imageAlignment = cellViewerReportStyle.ImageAlignment;
            }

            if( cellViewerReportStyle.IsImageAreaDefined )
            {
               imageArea = cellViewerReportStyle.ImageArea;
            }

            if( cellViewerReportStyle.IsImageStyleDefined )
            {
               imageStyle = cellViewerReportStyle.ImageStyle;
            }

            if( cellViewerReportStyle.IsPreserveImageAspectRatioDefined )
            {
               preserveImageAspectRatio = cellViewerReportStyle.PreserveImageAspectRatio;
            }
         }

         bool cellViewerPaddingDefined = ( cellViewerReportStyle != null ? cellViewerReportStyle.IsTextPaddingDefined : false );
         AddPaddingToCellElement( cellViewer.TextPadding, cellViewerPaddingDefined ? cellViewerReportStyle.TextPadding : Margins.Empty,
                                       cellViewerPaddingDefined, reportCell );
         
         if(isCheckBoxViewer )
         {
            imageArea = ImageArea.Overlay;
         }

         if( imageArea != ImageArea.None )
         {
            ContentAlignment cellImageAlignment = ContentAlignment.TopLeft;
            System.Drawing.Image image = null;

            if( imageAlignment != ViewerImageAlignment.FromHorVerAlignment )
            {
               cellImageAlignment = ( ContentAlignment )imageAlignment;
            }
            else
            {
               switch( verAlign )
               {
                  case Xceed.Grid.VerticalAlignment.Top :
                     switch( horAlign )
                     {
                        case Xceed.Grid.HorizontalAlignment.Left :
                           cellImageAlignment = ContentAlignment.TopLeft;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Center :
                           cellImageAlignment = ContentAlignment.TopCenter;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Right :
                           cellImageAlignment = ContentAlignment.TopRight;
                           break;
                     }
                     break;
                  case Xceed.Grid.VerticalAlignment.Middle :
                     switch( horAlign )
                     {
                        case Xceed.Grid.HorizontalAlignment.Left :
                           cellImageAlignment = ContentAlignment.MiddleLeft;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Center :
                           cellImageAlignment = ContentAlignment.MiddleCenter;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Right :
                           cellImageAlignment = ContentAlignment.MiddleRight;
                           break;
                     }
                     break;
                  case Xceed.Grid.VerticalAlignment.Bottom :
                     switch( horAlign )
                     {
                        case Xceed.Grid.HorizontalAlignment.Left :
                           cellImageAlignment = ContentAlignment.BottomLeft;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Center :
                           cellImageAlignment = ContentAlignment.BottomCenter;
                           break;
                        case Xceed.Grid.HorizontalAlignment.Right :
                           cellImageAlignment = ContentAlignment.BottomRight;
                           break;
                     }
                     break;
               }
            }

            if( isCheckBoxViewer )
            {
               object value = cell.Value;

               IFormatProvider provider = cell.FormatProvider;

               if( ( value != null )
                  && ( value != System.DBNull.Value ) 
                  && ( bool )XceedConvert.ChangeType( value, typeof( bool ), provider ) )
               {
                  if( s_checkedImage == null )
                  {
                     s_checkedImage = new Bitmap( typeof( Report ), "CheckboxChecked.png" );
                  }

                  image = s_checkedImage;
               }
               else
               {
                  if( s_uncheckedImage == null )
                  {
                     s_uncheckedImage = new Bitmap( typeof( Report ), "CheckboxUnchecked.png" );
                  }

                  image = s_uncheckedImage;
               }

               padding = Margins.Empty;
            }
            else
            {
               image = cellViewer.GetImage( cell.Value );
               padding = cellViewer.ImagePadding;

               if( ( cellViewerReportStyle != null ) && cellViewerReportStyle.IsImageSizeDefined )
               {
                  reportImageSize = cellViewerReportStyle.ImageSize;
               }
               else
               {
                  Size cellImageSize = Size.Empty;
                  ImageAutoSize autoSizing = CellViewerManagerReportStyleDefaults.ImageAutoSize;

                  if( cellViewer.ImageSize.IsEmpty )
                  {
                     if( image != null )
                     {
                        cellImageSize.Width = image.Width;
                        cellImageSize.Height = image.Height;
                     }
                  }
                  else
                  {
                     cellImageSize.Width = cellViewer.ImageSize.Width;
                     cellImageSize.Height = cellViewer.ImageSize.Height;
                  }

                  if( cellViewerReportStyle != null && cellViewerReportStyle.IsImageAutoSizeDefined )
                  {
                     autoSizing = cellViewerReportStyle.ImageAutoSize;
                  }

                  if( autoSizing == ImageAutoSize.FromPixelSize )
                  {
                     reportImageSize = new SizeD(
                        Report.ConvertWidth( cellImageSize.Width ),
                        Report.ConvertHeight( cellImageSize.Height ) );
                  }
                  else if( image != null )
                  {
                     // autoSizing == ImageAutoSize.FromImageResolution

                     reportImageSize = new SizeD( 
                        cellImageSize.Width * 100.0 / ( image.HorizontalResolution ),
                        cellImageSize.Height * 100.0 / ( image.VerticalResolution ) );
                  }
               }
            }

            if( image != null )
            {
               Xceed.Reporting.Paper.Image reportImage = new Xceed.Reporting.Paper.Image( image );

               bool reportImageStylePaddingDefined = ( ( cellViewerReportStyle != null ) && cellViewerReportStyle.IsImagePaddingDefined ? !isCheckBoxViewer : false );
               AddPaddingToCellElement( padding, reportImageStylePaddingDefined ? cellViewerReportStyle.ImagePadding : Margins.Empty,
                                             reportImageStylePaddingDefined, reportImage );

               if( imageArea == ImageArea.Overlay )
               {
                  reportCell = reportImage;
               }
               else
               {
                  Xceed.Reporting.Paper.Element previousReportCell = reportCell;
                  Xceed.Reporting.Paper.Group group = new Xceed.Reporting.Paper.HorizontalGroup();
               
	               reportImage.Weight = 0;

	               reportCell = group;

                  group.Spacing = 0;
#if !VSPRO90
                  group.FavorPhysicalHeight = true;
#endif
                  if( imageArea == ImageArea.Left )
                     group.Elements.Add( reportImage );

                  group.Elements.Add( previousReportCell );

                  if( imageArea == ImageArea.Right )
                     group.Elements.Add( reportImage );
               }

               if( ! reportImageSize.IsEmpty() )
               {
                  reportImage.ImageSize = reportImageSize;
               }

               reportImage.AutoOffset = cellImageAlignment;
               reportImage.MinImageAreaWidth = ImageAreaSizing.ImageSize;
               reportImage.MinImageAreaHeight = ImageAreaSizing.ImageSize;
               reportImage.DefaultImageAreaWidth = ImageAreaSizing.ImageSize;
               reportImage.DefaultImageAreaHeight = ImageAreaSizing.ImageSize;
               reportImage.MaxImageAreaWidth = ImageAreaSizing.ImageSize;
               reportImage.MaxImageAreaHeight = ImageAreaSizing.ImageSize;
               reportImage.FavorPhysicalHeight = true;

               switch( imageStyle )
               {
                  case ImageStyle.ZoomImage :
                     reportImage.AutoOffset = ContentAlignment.MiddleCenter;
                     reportImage.ImageSizing = ImageSizing.Flexible;
                     reportImage.PreserveAspectRatio = preserveImageAspectRatio;
                     break;
                  case ImageStyle.Tile :
                     reportImage.AutoOffset = ContentAlignment.TopLeft;
                     reportImage.ImageSizing = ImageSizing.Flexible;
                     reportImage.WrapMode = WrapMode.Tile;
#if !VSPRO90
                     reportImage.FavorPhysicalHeight = true;
#endif
                     break;
                  default :
                     reportImage.ImageSizing = ImageSizing.Fixed;
                     reportImage.WrapMode = WrapMode.Clamp;
                     break;
               }
            }
         }
      }


      private void AddPaddingToCellElement( Margins viewerPadding, Margins stylePadding, bool stylePaddingDefined, Xceed.Reporting.Paper.Element element )
      {
         Margins viewerMargin;

         if( stylePaddingDefined )
         {
            viewerMargin = stylePadding;
         }
         else
         {
            viewerMargin = new Margins(
               ( int )Report.ConvertWidth( viewerPadding.Left ),
               ( int )Report.ConvertWidth( viewerPadding.Right ),
               ( int )Report.ConvertHeight( viewerPadding.Top ),
               ( int )Report.ConvertHeight( viewerPadding.Bottom ) );
         }

         if( ! viewerMargin.IsEmpty )
         {
            if( viewerMargin.Top > 1 )
               element.Borders.AddTopBorder( new Spacer( new SizeLimits( 0.0, ( double )viewerMargin.Top ) ), 0, true );

            if( viewerMargin.Bottom > 1 )
               element.Borders.AddBottomBorder( new Spacer( new SizeLimits( 0.0, ( double )viewerMargin.Bottom ) ), 0, true );

            if( viewerMargin.Left > 1 )
               element.Borders.AddLeftBorder( new Spacer( new SizeLimits( ( double )viewerMargin.Left, 0.0 ) ), 0, true );

            if( viewerMargin.Right > 1 )
               element.Borders.AddRightBorder( new Spacer( new SizeLimits( ( double )viewerMargin.Right, 0.0 ) ), 0, true );
         }
      }


      private Xceed.Grid.HorizontalAlignment GetHorizontalAlignment( System.Type dataType )
      {
         Xceed.Grid.HorizontalAlignment result = Xceed.Grid.HorizontalAlignment.Default;

         object alignment = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.HorizontalAlignment );

         if( alignment != null )
            result = ( Xceed.Grid.HorizontalAlignment )alignment;

         if( result == Xceed.Grid.HorizontalAlignment.Default )
            result = GetDefaultHorizontalAlignment( dataType );

         return result;
      }


      private Xceed.Grid.VerticalAlignment GetVerticalAlignment( Type dataType )
      {
         Xceed.Grid.VerticalAlignment result = Xceed.Grid.VerticalAlignment.Default;

         object alignment = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.VerticalAlignment );

         if( alignment != null )
            result = ( Xceed.Grid.VerticalAlignment )alignment;

         if( result == Xceed.Grid.VerticalAlignment.Default )
            result = GetDefaultVerticalAlignment( dataType );

         return result;
      }


      private Xceed.Reporting.Paper.Label CreateLabel( string text, Type dataType )
      {
         return this.CreateLabel( text, dataType, this.GetHorizontalAlignment( dataType ), this.GetVerticalAlignment( dataType ) );
      }


      private Xceed.Reporting.Paper.Label CreateLabel( string text, Type dataType, Xceed.Grid.HorizontalAlignment forcedHorAlign )
      {
         return this.CreateLabel( text, dataType,
            forcedHorAlign == Xceed.Grid.HorizontalAlignment.Default
            ? this.GetHorizontalAlignment( dataType )
            : forcedHorAlign,
            this.GetVerticalAlignment( dataType ) );
      }


      private Xceed.Reporting.Paper.Label CreateLabel( string text, Type dataType, Xceed.Grid.HorizontalAlignment horAlign, Xceed.Grid.VerticalAlignment verAlign )
      {
         Xceed.Reporting.Paper.Label label = null;

         bool wordWrap = Report.RowReportStyleDefaults.WordWrap;
         bool clipPartialLine = Report.RowReportStyleDefaults.ClipPartialLine;
         RowHeightExpansion rowHeightExpansion = Report.RowReportStyleDefaults.RowHeightExpansion;


         object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.WordWrap );

         if( val != null )
            wordWrap = ( val == PropertyManager.TrueValue );

         val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansion );

         if( val != null )
            rowHeightExpansion = ( RowHeightExpansion )val;

         if( rowHeightExpansion > 0 )
         {
            label = new MultiLineLabel( text );
            label.RendererType = typeof( Report.MultiLineLabelRenderer );
         }
         else
         {
            label = new Xceed.Reporting.Paper.Label( text );
            label.RendererType = typeof( Report.LabelRenderer );
         }

#if !VSPRO90
         label.FavorPhysicalHeight = true;  
#endif
         label.WordWrap = wordWrap;

         val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.ClipPartialLine );

         if( val != null )
            clipPartialLine = ( val == PropertyManager.TrueValue );

         label.ClipPartialLine = clipPartialLine;

         val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.ForeColor );

         if( val != null )
            label.Color = ( Color )val;

         val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.Font );

         if( val != null )
            label.Font = ( Font )val;
         else
            label.Font = Report.DefaultFont;

         val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.Trimming );

         if( val != null )
            label.Trimming = ( StringTrimming )val;
		
         switch( horAlign )
         {
            case Xceed.Grid.HorizontalAlignment.Left :
               label.HorizontalAlignment = StringAlignment.Near;
               break;
            case Xceed.Grid.HorizontalAlignment.Center :
               label.HorizontalAlignment = StringAlignment.Center;
               break;
            case Xceed.Grid.HorizontalAlignment.Right :
               label.HorizontalAlignment = StringAlignment.Far;
               break;
         }
			
         switch( verAlign )
         {
            case Xceed.Grid.VerticalAlignment.Top :
               label.VerticalAlignment = StringAlignment.Near;
               break;
            case Xceed.Grid.VerticalAlignment.Middle :
               label.VerticalAlignment = StringAlignment.Center;
               break;
            case Xceed.Grid.VerticalAlignment.Bottom :
               label.VerticalAlignment = StringAlignment.Far;
               break;
         }

         return label;
      }


      private void CreateTextRowElements( TextRow row, ElementCollection elements )
      {
         Xceed.Reporting.Paper.Label label = CreateLabel( row.Text, StringType );

         ElementCollection topLabelList = new ElementCollection();
         
         topLabelList.Add( label );

         double accumWidth = - ReportRow.DefaultSpacing;

         StepRuleCollection accumStepRules = new StepRuleCollection();

         int firstVisibleColIndex = -1;

         Xceed.Grid.Collections.ColumnList collist = row.ParentGrid.Columns;

         int nbCols = collist.Count;

         for( int i = 0; i < nbCols; ++i )
         {
            Column col = collist.GetColumnAtVisibleIndex( i );
            bool visible = col.Visible;

            ColumnReportStyle crs =
               ( ( GridElement )col ).IsReportStyleDefined
               ? col.ReportStyle
               : null;

            if( crs != null && crs.IsVisibleDefined )
               visible = crs.Visible;

            if( visible )
            {
               firstVisibleColIndex++;

               double width = CalculateColumnWidth( col, row, ( firstVisibleColIndex == 0 ) );

               double fromWidth = accumWidth;

               width += ReportRow.DefaultSpacing;

               accumWidth = accumWidth + width;

               if( accumStepRules.Count > 0 )
               {
                  accumStepRules.Add( fromWidth, accumWidth, width );
               }
               else
               {
                  accumStepRules.Add( accumWidth, accumWidth, accumWidth );
               }
            }
         }

         HorizontalGroup group = CreateTitleGroup( topLabelList, accumWidth, accumStepRules );
         elements.Add( group );
      }


      private void CreateSpacerRowElements( SpacerRow row, ElementCollection elements )
      {
         int firstVisibleColIndex = -1;
         Xceed.Grid.Collections.ColumnList collist = row.ParentGrid.Columns;
         int nbCols = collist.Count;

         for( int i = 0; i < nbCols; ++i )
         {
            Column col = collist.GetColumnAtVisibleIndex( i );
            bool visible = col.Visible;

            GridElementReportStyle crs =
               ( ( GridElement )col ).IsReportStyleDefined
               ? col.ReportStyle
               : null;

            if( crs != null && crs.IsVisibleDefined )
               visible = crs.Visible;

            if( visible )
            {
               firstVisibleColIndex++;

               float width = CalculateColumnWidth( col, row, ( firstVisibleColIndex == 0 ) );
               
               Spacer spacer = new Spacer();
               spacer.SizeLimits.FixedWidth = width;
               spacer.SizeLimits.FixedHeight = Report.ConvertHeight( row.Height );

               elements.Add( spacer );
            }
         }
      }


      private bool AddSummaryRow( ElementCollection elements, SummaryRow summaryRow, ReportRowRenderer elementRenderer,
                                 out Border topMargin, out Border bottomMargin )
      {
         Collections.ColumnList collist = ( ( GridElement )summaryRow ).ParentGrid.Columns;
       
         SummaryCell cell = null;

         int nbCols = collist.Count;

         Column col = null;

         bool visible = true;

         PropertyManager myRowPropertiesBackup = m_currentRowProperties;
         
         int firstVisibleColumnIdx = -1;
         bool foundAnyColumns = false;

         firstVisibleColumnIdx = -1;

         Xceed.Reporting.Paper.Element element = null;

         GridLine topGridLine = null;
         GridLine bottomGridLine = null;

         double accumWidth = - ReportRow.DefaultSpacing;

         ElementCollection titles = null;
         HorizontalGroup titleGroup = null;
         HorizontalGroup lastTitleGroup = null;
         Xceed.Reporting.Paper.Label lastSelectedTitle = null;

         StepRuleCollection accumStepRules = new StepRuleCollection();

         topMargin = null;
         bottomMargin = null;

         cell = null;
         col = null;
         visible = true;
         element = null;
         topGridLine = null;
         bottomGridLine = null;
         accumWidth = - ReportRow.DefaultSpacing;
         titleGroup = null;
         lastTitleGroup = null;
         accumStepRules = new StepRuleCollection();

         if( elementRenderer.IsTopBorderEmpty )
         {
            ReportLine borderLine = null;

            if( summaryRow.ReportStyle != null 
               && summaryRow.ReportStyle.IsStatFieldTopBorderDefined )
            {
               borderLine = summaryRow.ReportStyle.StatFieldTopBorder;
            }
            else
            {
               object borderStyle = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.StatFieldTopBorder );

               if( borderStyle != null )
                  borderLine = ( ReportLine )borderStyle;
            }

            if( borderLine != null && borderLine.Thickness != ReportLineThickness.None )
            {
               topGridLine = RowBordersExpression.GetGridLine( borderLine );

               if( topMargin == null )
                  topMargin = new TopBorder( new Spacer( new SizeLimits( double.NaN, topGridLine.Height ) ), 0, true );
            }
         }

         if( elementRenderer.IsBottomBorderEmpty )
         {
            ReportLine borderLine = null;

            if( summaryRow.ReportStyle != null 
               && summaryRow.ReportStyle.IsStatFieldBottomBorderDefined )
            {
               borderLine = summaryRow.ReportStyle.StatFieldBottomBorder;
            }
            else
            {
               object borderStyle = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.StatFieldBottomBorder );

               if( borderStyle != null )
                  borderLine = ( ReportLine )borderStyle;
            }

            if( borderLine != null && borderLine.Thickness != ReportLineThickness.None )
            {
               bottomGridLine = RowBordersExpression.GetGridLine( borderLine );

               if( bottomMargin == null )
                  bottomMargin = new BottomBorder( new Spacer( new SizeLimits( double.NaN, bottomGridLine.Height ) ), 0, true );
            }
         }

         // Determine if there is any horizontal space available
         // to the left and top of the cell, and insert the
         // cell summary title within that space.

         for( int i = 0; i < nbCols; ++i )
         {
            col = collist.GetColumnAtVisibleIndex( i );
            visible = col.Visible;

            GridElementReportStyle crs =
               ( ( GridElement )col ).IsReportStyleDefined
               ? col.ReportStyle
               : null;

            if( crs != null && crs.IsVisibleDefined )
               visible = crs.Visible;

            if( visible )
            {
               cell = ( SummaryCell )summaryRow.Cells[ col.Index ];

               visible = ( cell.StatFunction != Xceed.Grid.StatFunction.None );
               firstVisibleColumnIdx++;

               // Restore original "Stat Template" matching the current report column
               // before applying the ReportStyles of the Column and SummaryCell, 
               // which are ovverriden by each SummaryCell, and do apply to the cell
               // containing the stat's result.

               m_currentRowProperties = myRowPropertiesBackup;

               if( col.IsReportStyleDefined )
               {
                  // If the column report style overrides the grid body row style, 
                  // apply it on a "clone" of the original property manager.

                  if( m_currentRowProperties == myRowPropertiesBackup )
                  {
                     m_currentRowProperties = myRowPropertiesBackup.Clone();
                  }

                  PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow, col.ReportStyle );
               }

               if( cell.IsReportStyleDefined )
               {
                  // If the cell report style overrides the grid body row style, 
                  // apply it on a "clone" of the original property manager.

                  if( m_currentRowProperties == myRowPropertiesBackup )
                  {
                     m_currentRowProperties = myRowPropertiesBackup.Clone();
                  }

                  PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow, cell.ReportStyle );
               }

               object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.Visible );

               if( val != null )
                  visible = ( val == PropertyManager.TrueValue );

               element = CreateCell( cell, summaryRow, visible, ( firstVisibleColumnIdx == 0 ) );
               // Tag the cell so that other methods can find it.
               element.Tag = cell;

               if( !visible )
               {
                  double fromWidth = accumWidth;

                  double width = ( element.Width + ReportRow.DefaultSpacing );

                  accumWidth = accumWidth + width;

                  if( accumStepRules.Count > 0 )
                  {
                     accumStepRules.Add( fromWidth, accumWidth, width );
                  }
                  else
                  {
                     accumStepRules.Add( accumWidth, accumWidth, accumWidth );
                  }
               }

               if( visible )
               {
                  foundAnyColumns = true;

                  if( titles == null )
                  {
                     titles = new ElementCollection();
                  }

                  TitlePosition position = cell.TitlePosition;

                  if( cell.TitleFormat.Length > 0 )
                  {
                     if( firstVisibleColumnIdx == 0 
                        && position == TitlePosition.LeftOverflow )
                     {
                        position = TitlePosition.InlineLeft;
                     }

                     if( position == TitlePosition.LeftOverflow 
                        && accumWidth <= 0 )
                     {
                        position = TitlePosition.InlineLeft;
                     }

                     if( firstVisibleColumnIdx > 0 )
                     {
                        if( position == TitlePosition.Auto 
                           || position == TitlePosition.LeftOverflow )
                        {
                           lastSelectedTitle = AddSummaryRowCreateTitleLabel( cell,
                              Xceed.Grid.HorizontalAlignment.Right, topMargin, bottomMargin );
                           titles.Add( lastSelectedTitle );
                        }
                     }
                  }
                  
                  AddSummaryRowEmptyTitleListToTheLeft( accumWidth, accumStepRules, ref titles, ref titleGroup, lastTitleGroup, elements );

                  if( cell.TitleFormat.Length > 0 )
                  {
                     if( position == TitlePosition.InlineLeft 
                        || position == TitlePosition.RightOverflow )
                     {
                        lastSelectedTitle = AddSummaryRowCreateTitleLabel( cell,
                           Xceed.Grid.HorizontalAlignment.Left,
                           topMargin, bottomMargin );
                        titles.Add( lastSelectedTitle );
                     }
                  }

                  if( titleGroup == null && accumWidth > 0 )
                  {
                     titleGroup = AddSummaryRowCreateTitleGroup( null, accumWidth, accumStepRules );
                     elements.Add( titleGroup );
                  }
                  
                  lastTitleGroup = titleGroup;
                  titleGroup = null;

                  accumWidth = - ReportRow.DefaultSpacing;
                  accumStepRules.Clear();

                  if( topGridLine != null )
                  {
                     element.Borders.AddTopBorder( topGridLine, 0, true, true );
                  }

                  if( bottomGridLine != null )
                  {
                     element.Borders.AddBottomBorder( bottomGridLine, 0, true, true );
                  }

                  elements.Add( element );
               }
            }
         }

         // Flush the remaining titles, or fill the remaining width.
         if( titles != null && ! titles.IsEmpty )
            AddSummaryRowEmptyTitleListToTheLeft( accumWidth, accumStepRules, ref titles, ref titleGroup, lastTitleGroup, elements );
         else if( accumWidth > 0 )
         {
            titleGroup = AddSummaryRowCreateTitleGroup( null, accumWidth, accumStepRules );
            elements.Add( titleGroup );
         }

         m_currentRowProperties = myRowPropertiesBackup;
         
         return foundAnyColumns;
      }


      private void AddSummaryRowEmptyTitleListToTheLeft( double accumulatedWidth, 
         StepRuleCollection accumulatedWidths, 
         ref ElementCollection titles,
         ref HorizontalGroup titleGroup,
         HorizontalGroup oldTitleGroup,
         IList elements )
      {
         // If there is unclaimed width, the queued titles are put
         // into a new title group occupying that width.
         // Otherwise, the right-overflowing titles are added to the
         // old title group and the queued titles are cleared.

         if( accumulatedWidth > 0 )
         {
            if( titles != null && titles.Count > 0 )
            {
               titleGroup = AddSummaryRowCreateTitleGroup( titles,
                  accumulatedWidth, accumulatedWidths );
               titles = new ElementCollection();
               elements.Add( titleGroup );
            }
         }
         else
         {
            if( titles != null
               && oldTitleGroup != null && oldTitleGroup.Width > 0 )
            {
               Xceed.Reporting.Paper.Label item;

               foreach( Xceed.Reporting.Paper.Element element in titles )
               {
                  if( ( ( SummaryCell )element.Tag ).TitlePosition == TitlePosition.RightOverflow )
                  {
                     oldTitleGroup.Elements.Add( element );
                     item = element as Xceed.Reporting.Paper.Label;

                     if( item != null )
                     {
                        item.HorizontalAlignment = StringAlignment.Far;
                     }
                  }
               }
            }

            titles.Clear();
         }
      }


      private HorizontalGroup AddSummaryRowCreateTitleGroup( ElementCollection elements, 
         double accumulatedWidth, StepRuleCollection accumulatedWidths )
      {
         return CreateTitleGroup( elements, accumulatedWidth, accumulatedWidths );
      }


      private HorizontalGroup CreateTitleGroup( ElementCollection elements, 
         double accumulatedWidth, StepRuleCollection accumulatedWidths )
      {
         // This HorizontalGroup's renderer overrides protected methods
         // OnInadequateSizeLimitsPosted and OnAllChildrenCutOff respectively
         // to protect resizing against the main stepRules, and to always print the overflowing tags.
         // See also SummaryRowTitleGroup.
         
         HorizontalGroup titleGroup = new HorizontalGroup( elements );

         titleGroup.Spacing = ReportRow.DefaultSpacingList;
         titleGroup.KeepTogether = false;

         // Always force this to be drawn. If not, a blank summary may
         // cut off all the titles to the left even if the row still has titles
         // to show
         titleGroup.RenderEvenWhenEmpty = true;

         // This consumes the Sizelimits of the removed children,
         // for the purpose of remembering how wide they were,
         // but to re-add the overflow children at the end
         
         titleGroup.UseRemovedChildrenSizeLimits = true;
         titleGroup.HorizontalSizeLimitsInterpretation = SizeLimitsInterpretation.Box;

         titleGroup.RendererType = typeof( SummaryRowTitleGroup );

         // Expand to fit all remaining space
         titleGroup.Width = accumulatedWidth;
         titleGroup.HorizontalStepRules = new StepRuleCollection( accumulatedWidths );

         titleGroup.FavorPhysicalHeight = true;

         return titleGroup;
      }


      private Xceed.Reporting.Paper.Label AddSummaryRowCreateTitleLabel( SummaryCell cell, 
         Xceed.Grid.HorizontalAlignment horizontalAlignment, Border topMargin, Border bottomMargin )
      {
         return CreateTitleLabel( cell.Title, cell, horizontalAlignment,
            topMargin, bottomMargin );
      }


      private Xceed.Reporting.Paper.Label CreateTitleLabel( string text, object tag, Xceed.Grid.HorizontalAlignment horizontalAlignment, Border topMargin, Border bottomMargin )
      {
         Xceed.Reporting.Paper.Label label = CreateLabel( text, StringType, horizontalAlignment );

         label.Tag = tag;
         label.MinWidth = 0;
         label.Trimming = StringTrimming.EllipsisCharacter;
         label.Weight = label.Text.Length;

         if( topMargin != null )
            label.Borders.Add( topMargin );

         if( bottomMargin != null )
            label.Borders.Add( bottomMargin );

         return label;
      }


      private class SummaryRowTitleGroup : GroupRenderer
      {
         public SummaryRowTitleGroup( Xceed.Reporting.Paper.Group group ) : base( group )
         {
         }


         // Override GroupRenderer functionalities that
         // are unsuited for summary row titles
         protected override void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
         {
            if( ( eventArgs.NeededSpaceAxes & Axis.Horizontal ) != 0 )
            {
               // This custom group may not be squeezed to less in-width
               // than the width of the main stepRuleCollection.

               System.Collections.IList layoutables = this.GroupArea.Layoutables;

               eventArgs.SizeLimits.ForceFit(
                  sender.Constraints,
                  eventArgs.NeededSpaceAxes );

               // Respect restrictions from the rule collection
               double stepRuleStart;

               if( this.HorizontalStepRules.Count > 0 )
               {
                  stepRuleStart = HorizontalStepRules[ 0 ].From;
                  if( stepRuleStart > sender.Constraints.MaxSize.Width )
                     stepRuleStart = sender.Constraints.MaxSize.Width;
               }
               else
                  stepRuleStart = 0.0;

               int index;

               this.HorizontalStepRules.Snap(
                  ref eventArgs.SizeLimits.MinSize.Width,
                  out index,
                  stepRuleStart,
                  eventArgs.SizeLimits.MaxSize.Width );


               // Any extra horizontal constraints do not affect the
               // max sizeLimits this element wants - they affect the
               // min sizeLimits as well and prevent the local
               // stepRuleCollection from doing what it is meant to do.
               eventArgs.SizeLimits.FixedWidth =
                  eventArgs.SizeLimits.MinSize.Width;

               int childCount = layoutables.Count;

               if( childCount > 0 )
               {
                  // Allow another column to take clipValue size
                  // if present as the trailing empty column.
                  if( childCount == 1 )
                  {
                     eventArgs.NeededSpace.Width = 0.0;
                  }

                  // Adjust flush-left orientation to accomodate
                  // displaying the titles to the left overflow correctly.
                  ILayoutable childLayoutable =
                     ( ILayoutable )layoutables[ 0 ];

                  Xceed.Reporting.Paper.Label childLabel;

                  Xceed.Reporting.Paper.Render.BorderRootRenderer renderController =
                     childLayoutable as Xceed.Reporting.Paper.Render.BorderRootRenderer;

                  if( renderController != null )
                  {
                     Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer =
                        renderController.MainElementRenderer as
                        Xceed.Reporting.Paper.Render.ElementRenderer;

                     childLabel = elementRenderer == null
                        ? null
                        : ( Xceed.Reporting.Paper.Label )elementRenderer.Element;
                  }
                  else
                  {
                     Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer =
                        childLayoutable as Xceed.Reporting.Paper.Render.ElementRenderer;

                     childLabel = elementRenderer == null
                        ? null
                        : ( Xceed.Reporting.Paper.Label )elementRenderer.Element;
                  }

                  int maxWidth;

                  if( childLabel == null )
                  {
                     maxWidth = -1;
                  }
                  else
                  {
                     maxWidth = -1;

                     if( childLabel.HorizontalAlignment == StringAlignment.Near )
                     {
                        if( index == 0 )
                           maxWidth = 0;
                        else
                           maxWidth = 1;
                     }
                     else
                        maxWidth = 0;
                  }

                  MaxItemsList maxWidths = this.GroupArea.MaxPrimaryAxisItemsList;

                  if( maxWidths == null )
                  {
                     this.GroupArea.MaxPrimaryAxisItemsList =
                     maxWidths = new MaxItemsList( false );
                  }
                  else
                  {
                     maxWidths.ClearAll();
                  }

                  maxWidths.AddNewSequence( 1, new int[] { maxWidth } );
                  maxWidths.AddNewSequence( -1, new int[] { -1 } );

                  this.GroupArea.MaxPrimaryAxisItemsPosition = null;
               }

               for( int i = 0; i < index; i++ )
               {
                  this.RemoveFirstWidth();
               }

               eventArgs.Fit = eventArgs.SizeLimits.DoesFit( sender.Constraints );
               eventArgs.FailureCount = 0;
            }
         }


         protected override void OnAllChildrenCutOff( 
            GroupAreaResults sender, Xceed.Reporting.Paper.LayoutEventArgs eventArgs )
         {
            if( ! sender.AreaUsedAsConstraints )
            {
               base.OnAllChildrenCutOff( sender, eventArgs );
            }
         }


         private void RemoveFirstWidth()
         {
            StepRuleCollection stepRules = this.HorizontalStepRules;

            if( stepRules.Count > 0 )
            {
               Xceed.Reporting.Paper.Element groupElement = this.Element;

               double removedWidth = stepRules[ 0 ].Step;

               groupElement.Width = groupElement.Width - removedWidth;               

               stepRules.RemoveAt( 0 );

               foreach( StepRule stepRule in stepRules )
               {
                  stepRule.From = stepRule.From - removedWidth;
                  stepRule.To = stepRule.To - removedWidth;

                  if( stepRule.From <= 0 )
                     stepRule.From = stepRule.Step;

                  if( stepRule.To <= 0 )
                     stepRule.To = stepRule.Step;
               }
            }
         }
      }


      private void AddCellRow( ElementCollection elements, CellRow cellRow )
      {
         Collections.ColumnList collist = ( ( GridElement )cellRow ).ParentGrid.Columns;
         int firstCellIndex = elements.Count;
         Cell cell = null;
         int nbCols = collist.Count;

         Column col = null;

         bool visible = true;

         PropertyManager myRowPropertiesBackup = m_currentRowProperties;
         
         for( int i = 0; i < nbCols; ++i )
         {
            col = collist.GetColumnAtVisibleIndex( i );
            visible = col.Visible;

            GridElementReportStyle crs =
               ( ( GridElement )col ).IsReportStyleDefined
               ? col.ReportStyle
               : null;

            if( crs != null && crs.IsVisibleDefined )
               visible = crs.Visible;

            if( visible )
            {
               cell = cellRow.Cells[ col.Index ];

               m_currentRowProperties = myRowPropertiesBackup;

               if( col.IsReportStyleDefined )
               {
                  if( m_currentRowProperties == myRowPropertiesBackup )
                  {
                     m_currentRowProperties = myRowPropertiesBackup.Clone();
                  }

                  if( m_currentRowProperties.UseColumnManagerRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.ColumnManagerRow, 
                        col.ReportStyle );
                  else if( m_currentRowProperties.UseGroupManagerRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.GroupManagerRow, 
                        col.ReportStyle );
                  else if( m_currentRowProperties.UseSummaryRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.SummaryRow, 
                        col.ReportStyle );
                  else
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow,
                        col.ReportStyle );
               }

               if( ( ( Xceed.Grid.GridElement )cell ).IsReportStyleDefined )
               {
                  if( m_currentRowProperties == myRowPropertiesBackup )
                  {
                     m_currentRowProperties = myRowPropertiesBackup.Clone();
                  }

                  if( m_currentRowProperties.UseColumnManagerRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.ColumnManagerRow, 
                        cell.ReportStyle );
                  else if( m_currentRowProperties.UseGroupManagerRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.GroupManagerRow, 
                        cell.ReportStyle );
                  else if( m_currentRowProperties.UseSummaryRow )
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.SummaryRow, 
                        cell.ReportStyle );
                  else
                     PropertyManager.UpdatePropertyTable( m_currentRowProperties.BodyRow,
                        cell.ReportStyle );
               }

               object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.Visible );

               if( val != null )
                  visible = ( val == PropertyManager.TrueValue );

               elements.Add( CreateCell( cell, cellRow, visible, ( elements.Count == firstCellIndex ) ) );
            }
         }

         m_currentRowProperties = myRowPropertiesBackup;
      }        


      private Xceed.Reporting.Paper.Layer CreateBackColorLayer( Xceed.Grid.GridElement source )
      {
         GridElementReportStyle reportStyle =
            source.IsReportStyleDefined
            ? source.ReportStyle
            : null;

         Xceed.Reporting.Paper.Layer newLayer = null;

         if( reportStyle != null
            && reportStyle.IsBackColorDefined
            && ( reportStyle.BackColor.A > 0 ) )
         {
            newLayer =
               new Xceed.Reporting.Paper.Layer( new Xceed.Reporting.Paper.Fill( reportStyle.BackColor ), true );
         }

         return newLayer;
      }


      private Xceed.Reporting.Paper.Layer CreateBackgroundImageLayer( Xceed.Grid.VisualGridElement source, RowReportStyle rowReportStyle )
      {
         VisualGridElementReportStyle visualGridElementReportStyle = ( ( Xceed.Grid.GridElement )source ).IsReportStyleDefined ? source.ReportStyle : null;

         Xceed.Reporting.Paper.Layer newLayer = null;

         if( ( visualGridElementReportStyle != null )
            && visualGridElementReportStyle.IsBackgroundImageDefined )
         {
            System.Drawing.Image backImage = visualGridElementReportStyle.BackgroundImage;

            if( backImage != null )
            {
               RowHeightExpansion rowHeightExpansion = Report.RowReportStyleDefaults.RowHeightExpansion;
               int rowHeightExpansionLimit = 0;

               if( rowReportStyle != null && rowReportStyle.IsRowHeightExpansionDefined )
                  rowHeightExpansion = rowReportStyle.RowHeightExpansion;
               else
               {
                  object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansion );

                  if( val != null )
                     rowHeightExpansion = ( RowHeightExpansion )val;
               }

               if( rowHeightExpansion == RowHeightExpansion.Fixed )
               {
                  if( rowReportStyle != null && rowReportStyle.IsRowHeightDefined )
                     rowHeightExpansionLimit = rowReportStyle.RowHeight;
                  else
                  {
                     object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.RowHeight );

                     if( val != null )
                        rowHeightExpansionLimit = ( Int32 )val;
                  }
               }
               else if( rowHeightExpansion == RowHeightExpansion.UpToLimit )
               {
                  if( rowReportStyle != null && rowReportStyle.IsRowHeightExpansionLimitDefined )
                     rowHeightExpansionLimit = rowReportStyle.RowHeightExpansionLimit;
                  else
                  {
                     object val = m_currentRowProperties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansionLimit );

                     if( val != null )
                        rowHeightExpansionLimit = ( Int32 )val;
                  }
               }

               newLayer = Report.CreateImageLayer( backImage, visualGridElementReportStyle.BackgroundImageStyle,
                  visualGridElementReportStyle.BackgroundImageAlignment, -1, rowHeightExpansionLimit, false );
            }
         }

         return newLayer;
      }


      private Xceed.Grid.HorizontalAlignment GetDefaultHorizontalAlignment( Type dataType )
      {
         if( dataType == typeof( Int16 )
            || dataType == typeof( Int32 )
            || dataType == typeof( Int64 )
            || dataType == typeof( Byte )
            || dataType == typeof( Decimal )
            || dataType == typeof( Double )
            || dataType == typeof( SByte )
            || dataType == typeof( Single )
            || dataType == typeof( UInt16 )
            || dataType == typeof( UInt32 )
            || dataType == typeof( UInt64 )
            || dataType == typeof( System.Data.SqlTypes.SqlInt16 )
            || dataType == typeof( System.Data.SqlTypes.SqlInt32 )
            || dataType == typeof( System.Data.SqlTypes.SqlInt64 )
            || dataType == typeof( System.Data.SqlTypes.SqlByte )
            || dataType == typeof( System.Data.SqlTypes.SqlDecimal )
            || dataType == typeof( System.Data.SqlTypes.SqlDouble )
            || dataType == typeof( System.Data.SqlTypes.SqlSingle ) )
         {
            return Xceed.Grid.HorizontalAlignment.Right;
         }
         if( dataType == typeof( Boolean ) )
         {
            return Xceed.Grid.HorizontalAlignment.Center;
         }
         else
         {
            return Xceed.Grid.HorizontalAlignment.Left;
         }
      }


      private Xceed.Grid.VerticalAlignment GetDefaultVerticalAlignment( Type dataType )
      {
         return Xceed.Grid.VerticalAlignment.Top;
      }


      private static readonly CellViewerManagerReportStyle CellViewerManagerReportStyleDefaults 
         = new CellViewerManagerReportStyle();

      private static readonly Type IListType = typeof( IList );
      private static readonly Type ByteArrayType = typeof( Byte[] );
      private static readonly Type StringType = typeof( string );
      private static readonly Type CheckBoxViewerType = typeof( CheckBoxViewer );

      private IList m_rowList;
      private IndexForExpression m_indexForExpression;
      private Report m_report;
      private Xceed.Grid.RowLocation m_rowLocation;
      private PropertyManager m_inheritedProperties;
      private PropertyManager m_currentRowProperties;
      private static System.Drawing.Image s_checkedImage = null;
      private static System.Drawing.Image s_uncheckedImage = null;
   }
}
