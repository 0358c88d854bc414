/*
 * Adds a vertical report group whose renderer, after the base handling, passes every keep-together
 * failure, whether of the content or of the border, on to the static Report.OnKeepTogetherFailed
 * with the same sender and arguments.
 */
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  [DefaultRenderer( typeof( ReportVerticalGroupRenderer ) )]
  internal class ReportVerticalGroup : VerticalGroup
  {
    public ReportVerticalGroup()
    {
    }
  }

  internal class ReportVerticalGroupRenderer : GroupRenderer
  {
    public ReportVerticalGroupRenderer( ReportVerticalGroup ReportVerticalGroup )
      : base( ReportVerticalGroup )
    {
    }

    public ReportVerticalGroup ReportVerticalGroup
    {
      get
      {
        return ( ReportVerticalGroup )this.Element;
      }
    }

    protected override void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      // Base handling runs first, so Report sees the event only after the group's own response.
      base.OnKeepTogetherFailed( sender, eventArgs );

      Report.OnKeepTogetherFailed( sender, eventArgs );
    }

    protected override void OnBorderKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      base.OnBorderKeepTogetherFailed( sender, eventArgs );

      Report.OnKeepTogetherFailed( sender, eventArgs );
    }
  }
}
