/*
 * Builds the border collection for one grid row in a report: margin spacers, a background image
 * layer, a background color fill, top and bottom lines, and an optional left indent. Each setting
 * is resolved through up to three levels: the row's own RowReportStyle, then for data rows an
 * alternating data-row style from the grid's report style, then the PropertyManager value for the
 * row's location. The row is picked from the shared index at evaluation time. The PropertyManager
 * is also told what kind of row is current. Lines are shared through a static weak-reference cache
 * of GridLine objects.
 */
using System;
using System.Collections;
using System.Drawing;
using Xceed.Grid;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  internal class RowBordersExpression : BorderCollectionExpression
  {
    public RowBordersExpression( IndexForExpression indexForExpression, IList rowList, RowLocation rowLocation, BooleanExpression visibleExp, PropertyManager properties, bool shouldIndent )
    {
      m_indexForExpression = indexForExpression;
      m_rowList = rowList;
      m_rowLocation = rowLocation;
      m_visibleExp = visibleExp;
      m_properties = properties;
      m_shouldIndent = shouldIndent;

      // The indent width falls back to the group style default unless the body-row properties set
      // SideMarginWidth.
      int sideMarginWidth = Report.GroupReportStyleDefaults.SideMarginWidth;

      if( m_properties.BodyRow.Contains( PropertyManager.SideMarginWidth ) )
      {
        sideMarginWidth = ( int )m_properties.BodyRow[ PropertyManager.SideMarginWidth ];
      }

      // The indent spacer is built only once, here, and the same LeftBorder is added to every
      // indented row. It stays null when the width is zero or less, which turns indenting off.
      if( sideMarginWidth > 0 )
      {
        Spacer spacer = new Spacer();
        spacer.Width = sideMarginWidth;
        m_leftBorder = new LeftBorder( spacer, 0 );
      }
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return ExpressionSchedule.OnCreation;
      }
    }

    /// <summary>
    /// Returns null when the row is hidden or nothing applies. Otherwise it returns a new
    /// collection whose items are added in this order: the top margin, the bottom margin, the image
    /// layer, the color fill, the top line, the bottom line and the indent.
    /// </summary>
    protected override BorderCollection EvaluateBorderCollectionCore( ElementRenderer elementRenderer, Environment environment )
    {
      if( !m_visibleExp.EvaluateBoolean( elementRenderer, environment ) )
        return null;

      BorderCollection bordersToAdd = null;

      // The list entry at the shared index must be a Row, or this cast throws.
      Row row = ( Row )m_rowList[ m_indexForExpression.Index ];

      RowReportStyle customRowReportStyle = row.GetReportStyleCore() as RowReportStyle;

      // These flags on the shared PropertyManager are set for the current row before any lookup
      // below uses the same PropertyManager.
      m_properties.UseColumnManagerRow = ( row is ColumnManagerRow );
      m_properties.UseGroupManagerRow = ( row is GroupManagerRow );
      m_properties.UseSummaryRow = ( row is SummaryRow );

      Color backgroundColor = Color.Empty;
      System.Drawing.Image backgroundImage = null;

      RowReportStyle gridRowReportStyle = null;

      if( row is Xceed.Grid.DataRow )
      {
        GridReportStyle gridReportStyle = ( ( Xceed.Grid.GridElement )row.ParentGrid ).
          GetReportStyleCore() as GridReportStyle;

        // Falls back to the PropertyManager's grid style when the row's parent grid has no style,
        // or has one without data-row styles.
        if( ( gridReportStyle == null ) || ( gridReportStyle.DataRowCount == 0 ) )
          gridReportStyle = m_properties.GridReportStyle;

        if( ( gridReportStyle != null ) && ( gridReportStyle.DataRowCount > 0 ) )
        {
          // Data rows cycle through the styles: with 2 data-row styles, a DataRowIndex of 5 gives
          // 5 % 2 = 1, which selects the second style.
          gridRowReportStyle = gridReportStyle.DataRows[ m_properties.DataRowIndex % gridReportStyle.DataRows.Count ];
        }
      }

      // Top margin precedence: the row's style, then the data-row style, then the PropertyManager.
      // Zero adds nothing.
      int margin = 0;

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsTopMarginDefined ) )
      {
        margin = customRowReportStyle.TopMargin;
      }
      else if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsTopMarginDefined ) )
      {
        margin = gridRowReportStyle.TopMargin;
      }
      else
      {
        object value = m_properties.GetValue( m_rowLocation, PropertyManager.TopMargin );
        if( value != null )
          margin = ( int )value;
      }

      if( margin > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddTopBorder( new Spacer( new SizeLimits( 0, margin, Double.NaN, margin, 0, 0 ) ), 0, true, true );
      }

      // Reset so that the top margin does not carry over when no level defines a bottom margin.
      margin = 0;

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBottomMarginDefined ) )
      {
        margin = customRowReportStyle.BottomMargin;
      }
      else if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBottomMarginDefined ) )
      {
        margin = gridRowReportStyle.BottomMargin;
      }
      else
      {
        object value = m_properties.GetValue( m_rowLocation, PropertyManager.BottomMargin );
        if( value != null )
          margin = ( int )value;
      }

      if( margin > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddBottomBorder( new Spacer( new SizeLimits( 0, margin, Double.NaN, margin, 0, 0 ) ), 0, true, true );
      }

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBackgroundImageDefined ) )
      {
        backgroundImage = customRowReportStyle.BackgroundImage;
      }
      else
      {
        bool defined = false;

        if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBackgroundImageDefined ) )
        {
          backgroundImage = gridRowReportStyle.BackgroundImage;
          defined = true;
        }

        if( !defined )
        {
          object value = m_properties.GetValue( m_rowLocation, PropertyManager.BackgroundImage );
          if( value != null )
            backgroundImage = ( System.Drawing.Image )value;
        }
      }

      // Alignment, image style and height settings are resolved only when an image was found,
      // because they are used for nothing else.
      if( backgroundImage != null )
      {
        ContentAlignment backgroundImageAlignment = ContentAlignment.TopLeft;
        ImageStyle backgroundImageStyle = ImageStyle.Normal;
        RowHeightExpansion rowHeightExpansion = Report.RowReportStyleDefaults.RowHeightExpansion;

        int rowHeight = 0;

        if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBackgroundImageAlignmentDefined ) )
        {
          backgroundImageAlignment = customRowReportStyle.BackgroundImageAlignment;
        }
        else
        {
          bool defined = false;

          if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBackgroundImageAlignmentDefined ) )
          {
            backgroundImageAlignment = gridRowReportStyle.BackgroundImageAlignment;
            defined = true;
          }

          if( !defined )
          {
            object value = m_properties.GetValue( m_rowLocation, PropertyManager.BackgroundImageAlignment );
            if( value != null )
              backgroundImageAlignment = ( ContentAlignment )value;
          }
        }

        if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBackgroundImageStyleDefined ) )
        {
          backgroundImageStyle = customRowReportStyle.BackgroundImageStyle;
        }
        else
        {
          bool defined = false;

          if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBackgroundImageStyleDefined ) )
          {
            backgroundImageStyle = gridRowReportStyle.BackgroundImageStyle;
            defined = true;
          }

          if( !defined )
          {
            object value = m_properties.GetValue( m_rowLocation, PropertyManager.BackgroundImageStyle );
            if( value != null )
              backgroundImageStyle = ( ImageStyle )value;
          }
        }

        if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsRowHeightExpansionDefined ) )
        {
          rowHeightExpansion = customRowReportStyle.RowHeightExpansion;
        }
        else
        {
          bool defined = false;

          if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsRowHeightExpansionDefined ) )
          {
            rowHeightExpansion = gridRowReportStyle.RowHeightExpansion;
            defined = true;
          }

          if( !defined )
          {
            object value = m_properties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansion );
            if( value != null )
              rowHeightExpansion = ( RowHeightExpansion )value;
          }
        }

        // The height passed to the image layer depends on the expansion mode: Fixed uses
        // RowHeight, LimitedExpansion uses the expansion limit, and any other mode leaves it 0.
        if( rowHeightExpansion == RowHeightExpansion.Fixed )
        {
          if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsRowHeightDefined ) )
          {
            rowHeight = customRowReportStyle.RowHeight;
          }
          else
          {
            bool defined = false;

            if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsRowHeightDefined ) )
            {
              rowHeight = gridRowReportStyle.RowHeight;
              defined = true;
            }

            if( !defined )
            {
              object value = m_properties.GetValue( m_rowLocation, PropertyManager.RowHeight );
              if( value != null )
                rowHeight = ( int )value;
            }
          }
        }
        else if( rowHeightExpansion == RowHeightExpansion.LimitedExpansion )
        {
          if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsRowHeightExpansionLimitDefined ) )
          {
            rowHeight = customRowReportStyle.RowHeightExpansionLimit;
          }
          else
          {
            bool defined = false;

            if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsRowHeightExpansionLimitDefined ) )
            {
              rowHeight = gridRowReportStyle.RowHeightExpansionLimit;
              defined = true;
            }

            if( !defined )
            {
              object value = m_properties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansionLimit );
              if( value != null )
                rowHeight = ( int )value;
            }
          }
        }

        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.Add( Report.CreateImageLayer( backgroundImage, backgroundImageStyle, backgroundImageAlignment, -1, rowHeight, false ) );
      }

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBackColorDefined ) )
      {
        backgroundColor = customRowReportStyle.BackColor;
      }
      else
      {
        bool defined = false;

        if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBackColorDefined ) )
        {
          backgroundColor = gridRowReportStyle.BackColor;
          defined = true;
        }

        if( !defined )
        {
          object value = m_properties.GetValue( m_rowLocation, PropertyManager.BackColor );
          if( value != null )
            backgroundColor = ( Color )value;
        }
      }

      // Color.Empty and fully transparent colors have alpha 0 and add no fill.
      if( backgroundColor.A > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.Add( new Xceed.Reporting.Paper.Layer( new Fill( backgroundColor ), true ) );
      }

      ReportLine topBorderDefinition = null;

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsTopBorderDefined ) )
      {
        topBorderDefinition = customRowReportStyle.TopBorder;
        // A line that is defined but has no dash style, color or thickness counts as absent, so
        // the next level is tried.
        if( !topBorderDefinition.IsDashStyleDefined &&
          !topBorderDefinition.IsForeColorDefined &&
          !topBorderDefinition.IsThicknessDefined )
          topBorderDefinition = null;
      }

      if( topBorderDefinition == null )
      {
        if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsTopBorderDefined ) )
        {
          topBorderDefinition = gridRowReportStyle.TopBorder;
          if( !topBorderDefinition.IsDashStyleDefined &&
            !topBorderDefinition.IsForeColorDefined &&
            !topBorderDefinition.IsThicknessDefined )
            topBorderDefinition = null;
        }

        if( topBorderDefinition == null )
        {
          object value = m_properties.GetValue( m_rowLocation, PropertyManager.TopBorder );
          if( value != null )
            topBorderDefinition = ( ReportLine )value;
        }
      }

      // A line of thickness None draws nothing and is skipped.
      if( ( topBorderDefinition != null ) &&
        ( topBorderDefinition.Thickness != ReportLineThickness.None ) )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddTopBorder( GetGridLine( topBorderDefinition ), 0, true, true );

        // For summary rows, the renderer is told that a top line exists. Here elementRenderer must
        // be a ReportRowRenderer, or the cast throws.
        if( row is Xceed.Grid.SummaryRow )
        {
          ( ( ReportRowRenderer )elementRenderer ).IsTopBorderEmpty = false;
        }
      }

      ReportLine bottomBorderDefinition = null;

      if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsBottomBorderDefined ) )
      {
        bottomBorderDefinition = customRowReportStyle.BottomBorder;
        if( !bottomBorderDefinition.IsDashStyleDefined &&
          !bottomBorderDefinition.IsForeColorDefined &&
          !bottomBorderDefinition.IsThicknessDefined )
          bottomBorderDefinition = null;
      }

      if( bottomBorderDefinition == null )
      {
        bool defined = false;

        if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsBottomBorderDefined ) )
        {
          bottomBorderDefinition = gridRowReportStyle.BottomBorder;
          if( !bottomBorderDefinition.IsDashStyleDefined &&
            !bottomBorderDefinition.IsForeColorDefined &&
            !bottomBorderDefinition.IsThicknessDefined )
            bottomBorderDefinition = null;
          defined = true;
        }

        if( !defined )
        {
          object value = m_properties.GetValue( m_rowLocation, PropertyManager.BottomBorder );
          if( value != null )
            bottomBorderDefinition = ( ReportLine )value;
        }
      }

      if( ( bottomBorderDefinition != null ) &&
        ( bottomBorderDefinition.Thickness != ReportLineThickness.None ) )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddBottomBorder( GetGridLine( bottomBorderDefinition ), 0, true, true );

        // Same as the top border: summary rows report a bottom line to their ReportRowRenderer.
        if( row is Xceed.Grid.SummaryRow )
        {
          ( ( ReportRowRenderer )elementRenderer ).IsBottomBorderEmpty = false;
        }
      }

      // Indenting needs both the constructor flag and a positive side margin width.
      if( m_shouldIndent && ( m_leftBorder != null ) )
      {
        bool isIndented = true;

        // Group manager rows default to no indent; the style levels below can still override this.
        if( row is GroupManagerRow )
          isIndented = false;

        if( ( customRowReportStyle != null ) && ( customRowReportStyle.IsIndentedDefined ) )
        {
          isIndented = customRowReportStyle.Indented;
        }
        else
        {
          bool defined = false;

          if( ( gridRowReportStyle != null ) && ( gridRowReportStyle.IsIndentedDefined ) )
          {
            isIndented = gridRowReportStyle.Indented;
            defined = true;
          }

          if( !defined )
          {
            object value = m_properties.GetValue( m_rowLocation, PropertyManager.Indented );
            // Only the exact TrueValue object, compared by reference, means indented.
            if( value != null )
              isIndented = ( value == PropertyManager.TrueValue ) ? true : false;
          }
        }

        if( isIndented )
        {
          if( bordersToAdd == null )
            bordersToAdd = new BorderCollection();

          bordersToAdd.Add( m_leftBorder );
        }
      }

      return bordersToAdd;
    }

    #region GridLine management

    /// <summary>
    /// Returns a GridLine for the given ReportLine, sharing one instance per key while it is still
    /// alive. An entry whose GridLine has been garbage collected gets a new GridLine in the same
    /// WeakReference. A key seen for the first time gets a new entry.
    /// </summary>
    internal static GridLine GetGridLine( ReportLine reportLine )
    {
      GridLine gridLine = null;

      if( s_gridLines.Contains( reportLine ) )
      {
        WeakReference wr = ( WeakReference )s_gridLines[ reportLine ];

        if( wr.Target != null )
        {
          return ( GridLine )wr.Target;
        }
        else
        {
          gridLine = new GridLine( reportLine );
          wr.Target = gridLine;
        }
      }
      else
      {
        gridLine = new GridLine( reportLine );
        s_gridLines.Add( reportLine, new WeakReference( gridLine ) );
      }

      return gridLine;
    }

    /// <summary>
    /// Maps ReportLine keys, compared as the Hashtable compares them, to WeakReference values that
    /// hold GridLine objects. It is shared by every instance and by GroupBordersExpression.
    /// </summary>
    static Hashtable s_gridLines = new Hashtable();

    #endregion GridLine management

    IndexForExpression m_indexForExpression;
    IList m_rowList;
    RowLocation m_rowLocation;
    BooleanExpression m_visibleExp;
    PropertyManager m_properties;
    bool m_shouldIndent;
    /// <summary>
    /// The shared indent border built in the constructor; null when the side margin width is zero
    /// or less.
    /// </summary>
    LeftBorder m_leftBorder;
  }
}
