/*
 * Decides whether the current report group should be kept together. The group's own
 * GroupReportStyle takes precedence when it defines KeepTogether. Otherwise the group-level
 * PropertyManager value is used, and the result defaults to false.
 */
#region USING DIRECTIVES

using Xceed.Grid.Collections;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

#endregion USING DIRECTIVES

namespace Xceed.Grid.Reporting
{
    internal class GroupKeepTogetherExpression : BooleanExpression
    {
        public GroupKeepTogetherExpression(IndexForExpression indexForExpression, ReadOnlyGroupList groupList, PropertyManager properties)
        {
            m_indexForExpression = indexForExpression;
            m_groupList = groupList;
            m_properties = properties;
        }

        public override ExpressionSchedule EvaluationSchedule
        {
            get { return ExpressionSchedule.OnSetup; }
        }

        protected override bool EvaluateBooleanCore(ElementRenderer elementRenderer, Environment environment)
        {
            bool keepTogether = false;

            GroupReportStyle customGroupReportStyle = m_groupList[m_indexForExpression.Index].GetReportStyleCore() as GroupReportStyle;

            if ((customGroupReportStyle != null) && (customGroupReportStyle.IsKeepTogetherDefined))
            {
                keepTogether = customGroupReportStyle.KeepTogether;
            }
            else
            {
                object value = m_properties.GetValue(RowLocation.Group, PropertyManager.KeepTogether);
                // The comparison is by reference against PropertyManager.TrueValue, so only that
                // exact object means true. Any other non-null value yields false.
                if (value != null)
                    keepTogether = ((value == PropertyManager.TrueValue) ? true : false);
            }

            return keepTogether;
        }

        IndexForExpression m_indexForExpression;
        ReadOnlyGroupList m_groupList;
        PropertyManager m_properties;
    }
}
