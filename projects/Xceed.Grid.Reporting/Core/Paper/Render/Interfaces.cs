using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  internal delegate void ElementRendererEventHandler( object sender, ElementRendererEventArgs eventArgs );
  internal delegate void BorderRenderersEventHandler( object sender, BorderRenderersEventArgs eventArgs );
}

namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// The render stages of a renderer, run by the Engine: SetupRender, PrepareRender once per page,
  /// Render or Export, EndRender, and CleanupRender; ResetRender when a simulation is undone.
  /// </summary>
  internal interface IRenderer
  {
    bool SetupRender( Environment environment );
    void ResetRender( Environment environment );
    bool PrepareRender( Environment environment );
    bool Render( Environment environment );
    bool Export( Exporter exporter, Environment environment );
    bool EndRender( Environment environment, ref bool inconclusive );
    void CleanupRender( Environment environment );
  }

  /// <summary>
  /// Notifications the Engine raises around each render stage of a renderer.
  /// </summary>
  internal interface IRendererEvents
  {
    void OnSetupRenderInvoked( RendererEventArgs eventArgs );
    void OnSetupRenderCompleted( ResultRendererEventArgs eventArgs );
    void OnResetRenderInvoked( RendererEventArgs eventArgs );
    void OnResetRenderCompleted( RendererEventArgs eventArgs );
    void OnPrepareRenderInvoked( RendererEventArgs eventArgs );
    void OnPrepareRenderCompleted( ResultRendererEventArgs eventArgs );
    void OnRenderInvoked( RendererRenderEventArgs eventArgs );
    void OnRenderCompleted( ResultRendererRenderEventArgs eventArgs );
    void OnExportInvoked( RendererRenderEventArgs eventArgs );
    void OnExportCompleted( ResultRendererRenderEventArgs eventArgs );
    void OnEndRenderInvoked( RendererEventArgs eventArgs );
    void OnEndRenderCompleted( ResultResetRendererEventArgs eventArgs );
    void OnCleanupRenderInvoked( RendererEventArgs eventArgs );
    void OnCleanupRenderCompleted( RendererEventArgs eventArgs );
  }

  /// <summary>
  /// Results of the last run of each render stage (null: not run since the last reset).
  /// </summary>
  internal interface IRendererResults
  {
    BooleanObject SetupRenderResult { get; set; }
    BooleanObject PrepareRenderResult { get; set; }
    BooleanObject RenderResult { get; set; }
    bool ExportResult { get; set; }
    BooleanObject EndRenderResult { get; set; }
    bool EndRenderResultInconclusive { get; set; }
  }

  /// <summary>
  /// A renderer that is also a layoutable.
  /// </summary>
  internal interface ILayoutableRenderer : ILayoutable, IRenderer
  {
  }

  /// <summary>
  /// A renderer that can be repeated together with another one (its master) on each page.
  /// </summary>
  internal interface IRepeatWithRenderer : ILayoutableRenderer, IRendererResults
  {
    IRepeatWithRenderer RepeatWith { get; set; }
  }

  /// <summary>
  /// The main renderer of an element that has borders.
  /// </summary>
  internal interface IBorderMainRenderer
  {
    BorderRootRenderer BorderRootRenderer { get; set; }
    IList BorderElementRenderers { get; }
    void OnBorderKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs );
  }

  internal delegate void RendererEventHandler( object sender, RendererEventArgs eventArgs );
  internal delegate void ResultRendererEventHandler( object sender, ResultRendererEventArgs eventArgs );
  internal delegate void RendererRenderEventHandler( object sender, RendererRenderEventArgs eventArgs );
  internal delegate void ResultRendererRenderEventHandler( object sender, ResultRendererRenderEventArgs eventArgs );
  internal delegate void ResultResetRendererEventHandler( object sender, ResultResetRendererEventArgs eventArgs );
}
