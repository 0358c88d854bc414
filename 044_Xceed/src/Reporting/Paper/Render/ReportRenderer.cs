/*
 * Renders a report page by page. It holds an enumerator over Report.Pages and at most one
 * PageRenderer at a time, created through Engine and published as environment.PageRenderer.
 * PrepareRender creates the renderer for the current page, skipping pages whose setup fails.
 * EndRender keeps the page while its renderer wants another pass, and otherwise cleans it up and
 * moves on, returning false once the pages run out.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class ReportRenderer : IRenderer
  {
    public ReportRenderer( Report report )
    {
      this.ReportInternal = report;
      // -1 marks the total page count as not yet known.
      this.TotalNumberOfPages = -1;
    }

    #region IRenderer Members

    public virtual bool SetupRender( Environment environment )
    {
      environment.ReportRenderer = this;

      // Positions on the first page; returns false when the report has no pages.
      m_pages = this.ReportInternal.Pages.GetEnumerator();
      m_pages.Reset();

      return m_pages.MoveNext();
    }

    /// <summary>
    /// Discards any page renderer in progress and rewinds to the first page, so rendering can start
    /// over.
    /// </summary>
    public virtual void ResetRender( Environment environment )
    {
      if( m_renderer != null )
        Engine.CleanupRender( environment, m_renderer );
      m_renderer = null;

      m_pages.Reset();
      m_pages.MoveNext();
    }

    public virtual bool PrepareRender( Environment environment )
    {
      bool prepare;
      if( m_renderer == null )
      {
        // Tries each page in turn until one sets up. A failed attempt may still have produced a
        // renderer, which is cleaned up before moving on. The loop returns false when no page is
        // left.
        for( ; ; )
        {
          Page page = m_pages.Current as Page;
          if( prepare = Engine.SetupRender( environment, page, out m_renderer ) )
          {
            environment.PageRenderer = m_renderer;

            Engine.ResetRender( environment, m_renderer );
            prepare = Engine.PrepareRender( environment, m_renderer );
            break;
          }

          if( m_renderer != null )
          {
            Engine.CleanupRender( environment, m_renderer );
            m_renderer = null;
          }
          environment.PageRenderer = null;

          if( !( prepare = m_pages.MoveNext() ) )
            break;
        }
      }
      else
        prepare = Engine.PrepareRender( environment, m_renderer );

      return prepare;
    }

    public virtual bool Render( Environment environment )
    {
      return Engine.Render( environment, m_renderer );
    }

    public virtual bool Export( Exporter exporter, Environment environment )
    {
      return Engine.Export( exporter, environment, m_renderer );
    }

    /// <summary>
    /// When the current page's renderer reports it is done, it is cleaned up and the next page
    /// becomes current; the result is whether such a page exists.
    /// </summary>
    public virtual bool EndRender( Environment environment, ref bool inconclusive )
    {
      bool end;
      if( m_renderer != null )
      {
        if( !( end = Engine.EndRender( environment, m_renderer, ref inconclusive ) ) )
        {
          Engine.CleanupRender( environment, m_renderer );

          m_renderer = null;

          end = m_pages.MoveNext();
        }
      }
      else
        end = m_pages.MoveNext();

      return end;
    }

    /// <summary>
    /// Rewinds and cleans up like ResetRender, then drops the enumerator, so CurrentPage returns
    /// null afterwards.
    /// </summary>
    public virtual void CleanupRender( Environment environment )
    {
      this.ResetRender( environment );
      m_pages = null;
    }

    #endregion


    public Report Report
    {
      get { return this.ReportInternal; }
    }

    public PageRenderer CurrentPageRenderer
    {
      get { return m_renderer; }
    }

    public Page CurrentPage
    {
      get
      {
        if( m_pages != null )
          return (Page)this.m_pages.Current;

        return null;
      }
    }

    public bool CalculateTotalNumberOfPages
    {
      get { return this.Report.CalculateTotalNumberOfPages; }
    }

    protected Report ReportInternal;
    public int TotalNumberOfPages;

    protected IEnumerator m_pages;

    protected PageRenderer m_renderer;
  }
}
