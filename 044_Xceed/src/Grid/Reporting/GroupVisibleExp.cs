/*
 * Decides whether the current report group is shown. The group's own report style is used when it
 * defines Visible. Otherwise the group-level PropertyManager value is used, and the default is
 * visible.
 */
using Xceed.Grid.Collections;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  internal class GroupVisibleExp : BooleanExpression
  {
    public GroupVisibleExp( IndexForExpression indexForExpression, ReadOnlyGroupList groupList, PropertyManager properties )
    {
      m_indexForExpression = indexForExpression;
      m_groupList = groupList;
      m_properties = properties;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return ExpressionSchedule.OnSetup;
      }
    }

    protected override bool EvaluateBooleanCore( ElementRenderer elementRenderer, Environment environment )
    {
      bool isVisible = true;

      // The style is taken as the base GridElementReportStyle with no cast, so any style type can
      // set Visible.
      GridElementReportStyle customGridElementReportStyle = m_groupList[m_indexForExpression.Index].GetReportStyleCore();

      if( ( customGridElementReportStyle != null ) && ( customGridElementReportStyle.IsVisibleDefined ) )
      {
        isVisible = customGridElementReportStyle.Visible;
      }
      else
      {
        object value = m_properties.GetValue( RowLocation.Group, PropertyManager.Visible );
        // Only the exact PropertyManager.TrueValue object, compared by reference, means visible;
        // any other non-null value hides the group.
        if( value != null )
          isVisible = ( value == PropertyManager.TrueValue ) ? true : false;
      }

      return isVisible;
    }

    IndexForExpression m_indexForExpression;
    ReadOnlyGroupList m_groupList;
    PropertyManager m_properties;
  }
}
