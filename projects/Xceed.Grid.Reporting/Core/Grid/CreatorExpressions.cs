using System;
using System.Collections;
using Xceed.Grid.Collections;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// The elements of a data row that has detail grids: the row itself, then each visible detail
  /// grid with its own rows and groups (with the detail grid's report style over the inherited
  /// one).
  /// </summary>
  internal class DetailGridCreatorExpression : ElementCollectionExpression
  {
    public DetailGridCreatorExpression( IndexForExpression indexForExpression, IList rowList, Report report, BooleanExpression visibleExpression, PropertyManager properties )
    {
      m_indexForExpression = indexForExpression;
      m_rowList = rowList;
      m_report = report;
      m_visibleExpression = visibleExpression;
      m_properties = properties;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get { return ExpressionSchedule.OnSetup; }
    }

    /// <summary>
    /// An invisible renderer contributes no elements and gets null, not an empty collection.
    /// </summary>
    protected override ElementCollection EvaluateElementCollectionCore( ElementRenderer elementRenderer, Environment environment )
    {
      if( !elementRenderer.Visible )
        return null;

      ElementCollection elements = new ElementCollection();
      // Entries of the row list must be DataRow objects. The index is read from the shared index
      // expression at evaluation time.
      DataRow row = (DataRow)m_rowList[ m_indexForExpression.Index ];
      Element containingElement = elementRenderer.Element;

      // The row itself is added before its detail grids, wrapped in a one-item list, so it comes
      // first in the output.
      m_report.AddRowList( elements, containingElement, new ArrayList( new object[] { row } ), RowLocation.BodyItems, m_properties, false );

      foreach( DetailGrid detailGrid in row.DetailGrids )
      {
        // Hidden detail grids are skipped, and no group is added for them.
        if( !detailGrid.Visible )
          continue;

        ReportVerticalGroup detailGroup = new ReportVerticalGroup();
        detailGroup.Spacing = Report.DefaultVerticalSpacingList;

        // Each detail grid gets its own property manager derived from the inherited one. The group
        // is filled through its own Elements and then added as a single element.
        PropertyManager detailProperties = m_properties.CreateDetailGridPropertyManager( detailGrid );
        m_report.PopulateGroup( detailGroup, detailGrid, detailGroup.Elements, detailProperties, false );

        elements.Add( detailGroup );
      }

      return elements;
    }

    private IndexForExpression m_indexForExpression;
    private IList m_rowList;
    private Report m_report;
    private BooleanExpression m_visibleExpression;
    private PropertyManager m_properties;
  }

  /// <summary>
  /// The elements of one group of a group list: its header rows, its child groups or data rows,
  /// and its footer rows.
  /// </summary>
  internal class GroupCreatorExpression : ElementCollectionExpression
  {
    public GroupCreatorExpression( IndexForExpression indexForExpression, ReadOnlyGroupList groupList, Report report, PropertyManager properties )
    {
      m_indexForExpression = indexForExpression;
      m_groupList = groupList;
      m_report = report;
      m_properties = properties;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get { return ExpressionSchedule.OnSetup; }
    }

    protected override ElementCollection EvaluateElementCollectionCore( ElementRenderer elementRenderer, Environment environment )
    {
      if( !elementRenderer.Visible )
        return null;

      ElementCollection elements = new ElementCollection();
      GroupBase group = m_groupList[ m_indexForExpression.Index ];

      // The group is populated against the renderer's element. Its header, child and footer
      // elements all end up in this collection.
      m_report.PopulateGroup( elementRenderer.Element, group, elements, m_properties, false );

      return elements;
    }

    private IndexForExpression m_indexForExpression;
    private ReadOnlyGroupList m_groupList;
    private Report m_report;
    private PropertyManager m_properties;
  }
}
