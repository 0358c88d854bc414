/*
 * Lays out a grid report row as a horizontal group with a spacing of 4 between its children and
 * KeepTogether set, and renders it through a renderer that reports row progress to the owning
 * Report. Layout (GetMinMax), Render and Export each cast their context to GridReportEnvironment
 * and call Report.ReportRowProgression with a status, the page number and whether the page is
 * infinite. Each of them stores the returned value in the shared Cancel flag. The two border flags
 * live in the renderer's PropertyTable and read as true until they are set.
 */
using System;
using System.Drawing.Printing;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  [DefaultRenderer( typeof( ReportRowRenderer ) )]
  internal class ReportRow : HorizontalGroup
  {
    /// <summary>
    /// DefaultSpacingList is built from this value by a cast to float and then SpacingList's
    /// explicit conversion; both fields are static, so every row is given the same list instance.
    /// </summary>
    internal static readonly int DefaultSpacing = 4;
    internal static readonly SpacingList DefaultSpacingList = 
      ( SpacingList )( float )ReportRow.DefaultSpacing;

    public ReportRow( Report report )
    {
      this.Initialize( report );
    }

    public ReportRow( Report report, ElementCollection elements ) : base( elements )
    {
      this.Initialize( report );
    }

    /// <summary>
    /// The report argument is only checked for null, never stored.
    /// </summary>
    private void Initialize( Report report )
    {
      if( report == null )
        throw new ArgumentNullException( "report" );

      this.HorizontalSpacing = ReportRow.DefaultSpacingList;
      this.KeepTogether = true;
      this.UseRemovedChildrenSizeLimits = true;
    }
  }

  internal class ReportRowRenderer : GroupRenderer
  {
    static private readonly object IsTopBorderEmptyPropertyKey = new object();
    static private readonly object IsBottomBorderEmptyPropertyKey = new object();

    public ReportRowRenderer( ReportRow row ) : base( row )
    {
    }

    public ReportRow ReportRow
    {
      get
      {
        return ( ReportRow )this.Element;
      }
    }

    public bool IsTopBorderEmpty
    {
      get
      {
        // A missing key counts as empty; otherwise the stored object is compared by reference with
        // PropertyManager.TrueValue, so only the values this setter writes give a reliable answer.
        return
          ( ! this.PropertyTable.Contains( ReportRowRenderer.IsTopBorderEmptyPropertyKey ) )
          || ( this.PropertyTable[ ReportRowRenderer.IsTopBorderEmptyPropertyKey ] == PropertyManager.TrueValue );
      }
      set
      {
        this.PropertyTable[ ReportRowRenderer.IsTopBorderEmptyPropertyKey ] =
          ( value ) ? PropertyManager.TrueValue : PropertyManager.FalseValue;
      }
    }

    public bool IsBottomBorderEmpty
    {
      get
      {
        return
          ( ! this.PropertyTable.Contains( ReportRowRenderer.IsBottomBorderEmptyPropertyKey ) )
          || ( this.PropertyTable[ ReportRowRenderer.IsBottomBorderEmptyPropertyKey ] == PropertyManager.TrueValue );
      }
      set
      {
        this.PropertyTable[ ReportRowRenderer.IsBottomBorderEmptyPropertyKey ] =
          ( value ) ? PropertyManager.TrueValue : PropertyManager.FalseValue;
      }
    }

    public override void GetMinMax(
      MinMax minmax,
      MinMax constraints,
      LayoutableCollection parentList,
      object context )
    {
      // A context that is not a GridReportEnvironment throws InvalidCastException here.
      GridReportEnvironment reportEnvironment = ( GridReportEnvironment )context;
      Report report = reportEnvironment.GridReport;

      // GetMinMax is called before Render. Use this opportunity to report the preparing progression.
      reportEnvironment.Cancel = report.ReportRowProgression(
        GenerateReportStatus.Preparing,
        reportEnvironment.PageNumber,
        reportEnvironment.IsCurrentPageInfinite() );

      // Base measurement still runs when Cancel is set; the maximal size is added only after it.
      base.GetMinMax( minmax, constraints, parentList, context );

      if( reportEnvironment.Cancel )
      {
        // The MinMax must reserve the remaining space of the current page.
        minmax.Add( double.MaxValue, double.MaxValue );
      }
    }

    public override bool Render( Environment environment )
    {
      GridReportEnvironment reportEnvironment = ( GridReportEnvironment )environment;
      Report report = reportEnvironment.GridReport;

      GenerateReportStatus state =
        ( reportEnvironment.IsExport )
        ? GenerateReportStatus.Exporting
        : GenerateReportStatus.Rendering;

      bool isCurrentPageInfinite = reportEnvironment.IsCurrentPageInfinite();
      // Cancel is assigned, not combined, so each rendered row replaces the flag with the latest
      // answer from ReportRowProgression.
      reportEnvironment.Cancel = report.ReportRowProgression(
        state,
        reportEnvironment.PageNumber,
        isCurrentPageInfinite );

      return base.Render( environment );
    }

    public override bool Export( Exporter exporter, Environment environment )
    {
      // With a NullExporter no progress is reported and Cancel keeps its previous value, but
      // base.Export still runs.
      if( !( exporter is NullExporter ) )
      {
        GridReportEnvironment reportEnvironment = ( GridReportEnvironment )environment;
        Report report = reportEnvironment.GridReport;

        reportEnvironment.Cancel = report.ReportRowProgression(
          GenerateReportStatus.Exporting,
          reportEnvironment.PageNumber,
          reportEnvironment.IsCurrentPageInfinite() );
      }

      return base.Export( exporter, environment );
    }
  }
}
