/*
 * Supplies, once per page evaluation, either the shared report Group element or a page break
 * element, so that the groups in the list can be separated by breaks. The group's PageBreak
 * setting (its own style first, then the PropertyManager) can ask for a break before, after or
 * both. Two flags and a step back of the shared index make a single group produce up to three
 * elements in a row. Reset clears the flags before reuse.
 */
#region USING DIRECTIVES

using Xceed.Grid.Collections;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

#endregion USING DIRECTIVES

namespace Xceed.Grid.Reporting
{
    internal class GroupListExpression : ElementExpression
    {
        public GroupListExpression(IndexForExpression indexForExpression, ReadOnlyGroupList groupList, Xceed.Reporting.Paper.Group group, PropertyManager groupProperties)
        {
            m_indexForExpression = indexForExpression;
            m_groupList = groupList;
            m_group = group;
            m_groupProperties = groupProperties;
        }

        /// <summary>
        /// Clears any pending break state so that a new pass does not start with a leftover before
        /// or after break.
        /// </summary>
        public void Reset()
        {
            m_addPageBreak = false;
            m_beforePageBreakSent = false;
        }

        public override ExpressionSchedule EvaluationSchedule
        {
            get { return ExpressionSchedule.EveryPage; }
        }

        /// <summary>
        /// Trace for a group at index i with PageBreak.Both: the first call moves the index to i-1
        /// and returns a break. After the index advances back to i, the second call returns the
        /// group and arms the after break. After the index advances to i+1, the third call moves it
        /// back to i and returns a break, so the next advance reaches group i+1.
        /// </summary>
        protected override Element EvaluateElementCore(ElementRenderer elementRenderer, Environment environment)
        {
            if (m_addPageBreak)
            {
                m_addPageBreak = false;
                // Undoes the coming index advance, so the group after the break is not skipped.
                m_indexForExpression.Index -= 1;
                return PageBreakElement;
            }

            Xceed.Grid.GroupBase groupBase = m_groupList[m_indexForExpression.Index];

            GroupReportStyle customGroupReportStyle = groupBase.GetReportStyleCore() as GroupReportStyle;

            // The before break is sent only once per group; otherwise stepping the index back
            // would revisit this group and produce breaks forever.
            if (!m_beforePageBreakSent)
            {
                PageBreak pageBreak = PageBreak.None;

                if ((customGroupReportStyle != null) && (customGroupReportStyle.IsPageBreakDefined))
                {
                    pageBreak = customGroupReportStyle.PageBreak;
                }
                else
                {
                    object value = m_groupProperties.GetValue(RowLocation.Group, PropertyManager.PageBreak);
                    if (value != null)
                        pageBreak = (PageBreak)value;
                }

                if ((pageBreak == PageBreak.Before) || (pageBreak == PageBreak.Both))
                {
                    m_indexForExpression.Index -= 1;
                    m_beforePageBreakSent = true;
                    return PageBreakElement;
                }
            }

            // The setting is resolved a second time here because a before break returns early, and
            // this lookup then runs on the revisit.
            PageBreak afterPageBreak = PageBreak.None;

            if ((customGroupReportStyle != null) && (customGroupReportStyle.IsPageBreakDefined))
            {
                afterPageBreak = customGroupReportStyle.PageBreak;
            }
            else
            {
                object value = m_groupProperties.GetValue(RowLocation.Group, PropertyManager.PageBreak);
                if (value != null)
                    afterPageBreak = (PageBreak)value;
            }

            if ((afterPageBreak == PageBreak.After) || (afterPageBreak == PageBreak.Both))
            {
                m_addPageBreak = true;
            }

            // Cleared so that the next group gets its own before-break check.
            m_beforePageBreakSent = false;

            return m_group;
        }

        /// <summary>
        /// One PageBreak instance is created lazily on first use and returned for every break this
        /// expression produces.
        /// </summary>
        Xceed.Reporting.Paper.PageBreak PageBreakElement
        {
            get
            {
                if (m_pageBreakElement == null)
                    m_pageBreakElement = new Xceed.Reporting.Paper.PageBreak();

                return m_pageBreakElement;
            }
        }

        Xceed.Reporting.Paper.PageBreak m_pageBreakElement;
        IndexForExpression m_indexForExpression;
        Xceed.Reporting.Paper.Group m_group;
        ReadOnlyGroupList m_groupList;
        PropertyManager m_groupProperties;
        bool m_beforePageBreakSent;
        bool m_addPageBreak;
    }
}
