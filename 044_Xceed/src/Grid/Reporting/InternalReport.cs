/*
 * Pairs a paper report with a PropertyManager and supplies the renderer that the DefaultRenderer
 * attribute binds to it. On each SetupRender, that renderer sets the manager's DataRowIndex to 0
 * before the base setup runs.
 */
using System;

using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  [DefaultRenderer( typeof( InternalReportRenderer ) )]
  internal class InternalReport : Xceed.Reporting.Paper.Report
  {
    public InternalReport( PropertyManager properties, Page page )
      : base( page )
    {
      m_properties = properties;
    }

    public PropertyManager Properties
    {
      get
      {
        return m_properties;
      }
    }

    private PropertyManager m_properties;
  }

  internal class InternalReportRenderer : Xceed.Reporting.Paper.Render.ReportRenderer
  {
    public InternalReportRenderer( InternalReport internalReport )
      : base( internalReport )
    {
    }

    public override bool SetupRender( Xceed.Reporting.Paper.Render.Environment environment )
    {
      // Reset the DataRowIndex property before rendering the report.
      ( (InternalReport)this.Report ).Properties.DataRowIndex = 0;
      return base.SetupRender(environment);
    }
  }
}
