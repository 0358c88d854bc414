/*
 * Builds the border collection that frames one report group: top and bottom margin spacers, a
 * background fill, and top and bottom lines. Each setting is looked up on the current group's own
 * GroupReportStyle first. When the group's style does not define it, the group-level value from
 * the PropertyManager is used. The current group comes from the shared IndexForExpression each
 * time the expression is evaluated, so one instance serves every group in the list. An invisible
 * group, or a group with nothing to draw, yields null instead of a collection.
 */
using System;
using System.Drawing;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  internal class GroupBordersExpression : BorderCollectionExpression
  {
    public GroupBordersExpression( IndexForExpression indexForExpression, ReadOnlyGroupList groupList, BooleanExpression visibleExp, PropertyManager properties )
    {
      m_indexForExpression = indexForExpression;
      m_groupList = groupList;
      m_visibleExp = visibleExp;
      m_properties = properties;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return ExpressionSchedule.OnCreation;
      }
    }

    protected override BorderCollection EvaluateBorderCollectionCore( ElementRenderer elementRenderer, Environment environment )
    {
      // An invisible group gets no borders at all, and returning here skips every lookup below.
      if( !m_visibleExp.EvaluateBoolean( elementRenderer, environment ) )
        return null;

      // Created only when the first item is added, so a group with no margin, color or line yields
      // null rather than an empty collection.
      BorderCollection bordersToAdd = null;

      Color backgroundColor = Color.Empty;

      // The index is read on every call, so this resolves whichever group is current. The as cast
      // leaves the style null when the group's style is not a GroupReportStyle, and then every
      // setting falls back to the PropertyManager.
      GroupReportStyle customGroupReportStyle = m_groupList[m_indexForExpression.Index].GetReportStyleCore() as GroupReportStyle;

      int margin = 0;
      if( ( customGroupReportStyle != null ) && customGroupReportStyle.IsTopMarginDefined )
      {
        margin = customGroupReportStyle.TopMargin;
      }
      else
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.TopMargin );
        if( value != null )
          margin = (int)value;
      }

      // Zero and negative margins add nothing; a margin of 5 becomes a spacer whose size limits
      // are built from 5.
      if( margin > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddTopBorder( new Spacer( new SizeLimits( 0, margin, Double.NaN, margin, 0, 0 ) ), 0, true, true );
      }

      // Reset so that a top margin of 5 is not carried over as the bottom margin when neither
      // source defines a bottom margin.
      margin = 0;
      if( ( customGroupReportStyle != null ) && ( customGroupReportStyle.IsBottomMarginDefined ) )
      {
        margin = customGroupReportStyle.BottomMargin;
      }
      else
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.BottomMargin );
        if( value != null )
          margin = (int)value;
      }

      if( margin > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddBottomBorder( new Spacer( new SizeLimits( 0, margin, Double.NaN, margin, 0, 0 ) ), 0, true, true );
      }

      if( ( customGroupReportStyle != null ) && ( customGroupReportStyle.IsBackColorDefined ) )
      {
        backgroundColor = customGroupReportStyle.BackColor;
      }
      else
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.BackColor );
        if( value != null )
          backgroundColor = (Color)value;
      }

      // Color.Empty and any fully transparent color have alpha 0, so no fill layer is added for
      // them.
      if( backgroundColor.A > 0 )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddLayer( new Fill( backgroundColor ), true );
      }

      ReportLine topBorderDefinition = null;

      if( ( customGroupReportStyle != null ) && customGroupReportStyle.IsTopBorderDefined )
      {
        topBorderDefinition = customGroupReportStyle.TopBorder;
        // A line that is defined on the style but sets no dash style, color or thickness is
        // treated as absent, so the PropertyManager's line is used instead.
        if( !topBorderDefinition.IsDashStyleDefined &&
          !topBorderDefinition.IsForeColorDefined &&
          !topBorderDefinition.IsThicknessDefined )
          topBorderDefinition = null;
      }

      if( topBorderDefinition == null )
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.TopBorder );
        if( value != null )
          topBorderDefinition = (ReportLine)value;
      }

      // A line of thickness None draws nothing and is skipped. GridLine instances come from the
      // weak-reference cache in RowBordersExpression.
      if( ( topBorderDefinition != null ) &&
        ( topBorderDefinition.Thickness != ReportLineThickness.None ) )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddTopBorder( RowBordersExpression.GetGridLine( topBorderDefinition ), 0, true, true );
      }

      ReportLine bottomBorderDefinition = null;

      if( ( customGroupReportStyle != null ) && customGroupReportStyle.IsBottomBorderDefined )
      {
        bottomBorderDefinition = customGroupReportStyle.BottomBorder;
        if( !bottomBorderDefinition.IsDashStyleDefined &&
          !bottomBorderDefinition.IsForeColorDefined &&
          !bottomBorderDefinition.IsThicknessDefined )
          bottomBorderDefinition = null;
      }

      if( bottomBorderDefinition == null )
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.BottomBorder );
        if( value != null )
          bottomBorderDefinition = (ReportLine)value;
      }

      if( ( bottomBorderDefinition != null ) &&
        ( bottomBorderDefinition.Thickness != ReportLineThickness.None ) )
      {
        if( bordersToAdd == null )
          bordersToAdd = new BorderCollection();

        bordersToAdd.AddBottomBorder( RowBordersExpression.GetGridLine( bottomBorderDefinition ), 0, true, true );
      }

      // Null when the group is visible but none of the checks above added anything.
      return bordersToAdd;
    }

    IndexForExpression m_indexForExpression;
    ReadOnlyGroupList m_groupList;
    BooleanExpression m_visibleExp;
    PropertyManager m_properties;
  }
}
