using System;
using System.Collections;
using Xceed.Reporting.Paper.Render;

// Borders (elements stacked around a main element: top/bottom/left/right borders and layers behind
// or over it), their collections, and the Page a report is laid out on.
namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// An element placed beside (or, for a Layer, over) a main element and laid out with it.
  /// </summary>
  internal abstract class Border
  {
    protected Border( float spacing )
      : this( null, false, false, spacing )
    {
    }

    protected Border( Border border )
    {
      this.Element = border.Element;
      this.Spacing = border.Spacing;
      this.KeepTogether = border.KeepTogether;
      this.SpanWithTreeBranch = border.SpanWithTreeBranch;
      this.FavorPhysicalWidth = border.FavorPhysicalWidth;
      this.FavorPhysicalHeight = border.FavorPhysicalHeight;
      this.RenderCount = border.RenderCount;
      this.RepeatWithMainElement = border.RepeatWithMainElement;
      this.BehaveAsHeader = border.BehaveAsHeader;
    }

    protected Border( Element element, float spacing )
      : this( element, false, false, spacing )
    {
    }

    protected Border( Element element, bool keepTogether, float spacing )
      : this( element, keepTogether, false, spacing )
    {
    }

    protected Border( Element element, bool keepTogether, bool spanWithTreeBranch, float spacing )
    {
      this.Element = element;
      this.Spacing = spacing;
      this.KeepTogether = keepTogether;
      this.SpanWithTreeBranch = spanWithTreeBranch;
      this.FavorPhysicalWidth = false;
      this.FavorPhysicalHeight = false;
      this.RenderCount = -1;
      this.RepeatWithMainElement = true;
      // A layer lies behind its main element: it is not placed as a header, which is drawn after.
      this.BehaveAsHeader = !( this is Layer );
    }

    public Element Element;
    public float Spacing;
    public bool KeepTogether;
    public bool SpanWithTreeBranch;
    public bool FavorPhysicalWidth;
    public bool FavorPhysicalHeight;
    /// <summary>
    /// How many pages the border is rendered on (-1: every page of its main element).
    /// </summary>
    public int RenderCount;
    public bool RepeatWithMainElement;
    public bool BehaveAsHeader;
  }

  /// <summary>
  /// Default spacing for a bottom border is 4.0, like TopBorder.
  /// </summary>
  internal class BottomBorder : Border, IVerticalBorder
  {
    public BottomBorder() : base( 4.0F )
    {
    }

    public BottomBorder( BottomBorder border ) : base( (Border)border )
    {
    }

    public BottomBorder( Element element ) : base( element, 4.0F )
    {
    }

    public BottomBorder( Element element, bool keepTogether )
      : base( element, keepTogether, 4.0F )
    {
    }

    public BottomBorder( Element element, float spacing ) : base( element, spacing )
    {
    }

    public BottomBorder( Element element, float spacing, bool keepTogether )
      : base( element, keepTogether, spacing )
    {
    }

    public BottomBorder( Element element, float spacing, bool keepTogether, bool spanWithMainElement )
      : base( element, keepTogether, spanWithMainElement, spacing )
    {
    }
  }

  /// <summary>
  /// Default spacing for a left border is 8.0, like RightBorder.
  /// </summary>
  internal class LeftBorder : Border, IHorizontalBorder
  {
    public LeftBorder() : base( 8.0F )
    {
    }

    public LeftBorder( LeftBorder border ) : base( (Border)border )
    {
    }

    public LeftBorder( Element element ) : base( element, 8.0F )
    {
    }

    public LeftBorder( Element element, bool keepTogether )
      : base( element, keepTogether, 8.0F )
    {
    }

    public LeftBorder( Element element, float spacing ) : base( element, spacing )
    {
    }

    public LeftBorder( Element element, float spacing, bool keepTogether )
      : base( element, keepTogether, spacing )
    {
    }
  }

  /// <summary>
  /// An element laid over the whole area of its main element (backgrounds, frames).
  /// </summary>
  internal class Layer : Border
  {
    public Layer() : base( 0.0F )
    {
    }

    public Layer( Layer border ) : base( (Border)border )
    {
    }

    public Layer( Element element ) : base( element, 0.0F )
    {
    }

    public Layer( Element element, bool keepTogether )
      : base( element, keepTogether, 0.0F )
    {
    }
  }

  internal class BorderCollection : CollectionBase
  {
    public BorderCollection()
    {
    }

    public BorderCollection( params Border[] borders )
    {
      if( borders != null )
      {
        foreach( Border border in borders )
          this.Add( border );
      }
    }

    public Border this[ int index ]
    {
      get { return (Border)this.List[ index ]; }
      set { this.List[ index ] = value; }
    }

    public int Add( Border border )
    {
      return this.List.Add( border );
    }

    public void Insert( int index, Border border )
    {
      this.List.Insert( index, border );
    }

    public void Remove( Border border )
    {
      this.List.Remove( border );
    }

    public bool Contains( Border border )
    {
      return this.List.Contains( border );
    }

    public TopBorder AddTopBorder( Element element, float spacing, bool keepTogether )
    {
      TopBorder border = new TopBorder( element, spacing, keepTogether );
      this.Add( border );
      return border;
    }

    public TopBorder AddTopBorder( Element element, float spacing, bool keepTogether, bool spanWithMainElement )
    {
      TopBorder border = new TopBorder( element, spacing, keepTogether, spanWithMainElement );
      this.Add( border );
      return border;
    }

    public BottomBorder AddBottomBorder( Element element, float spacing, bool keepTogether )
    {
      BottomBorder border = new BottomBorder( element, spacing, keepTogether );
      this.Add( border );
      return border;
    }

    public BottomBorder AddBottomBorder( Element element, float spacing, bool keepTogether, bool spanWithMainElement )
    {
      BottomBorder border = new BottomBorder( element, spacing, keepTogether, spanWithMainElement );
      this.Add( border );
      return border;
    }

    public LeftBorder AddLeftBorder( Element element, float spacing, bool keepTogether )
    {
      LeftBorder border = new LeftBorder( element, spacing, keepTogether );
      this.Add( border );
      return border;
    }

    public RightBorder AddRightBorder( Element element, float spacing, bool keepTogether )
    {
      RightBorder border = new RightBorder( element, spacing, keepTogether );
      this.Add( border );
      return border;
    }

    public Layer AddLayer( Element element )
    {
      Layer layer = new Layer( element );
      this.Add( layer );
      return layer;
    }

    public Layer AddLayer( Element element, bool keepTogether )
    {
      Layer layer = new Layer( element, keepTogether );
      this.Add( layer );
      return layer;
    }
  }

  /// <summary>
  /// The borders of a page: headers and footers repeated on every page, background layers.
  /// </summary>
  internal class PageBorderCollection : BorderCollection
  {
    /// <summary>
    /// A header on top of every page.
    /// </summary>
    public TopBorder AddVerticalHeader( Element element )
    {
      TopBorder border = new TopBorder( PageBorderCollection.Band( element ), 0.0F, false );
      this.Add( border );
      return border;
    }

    /// <summary>
    /// A footer at the bottom of every page.
    /// </summary>
    public BottomBorder AddVerticalFooter( Element element )
    {
      BottomBorder border = new BottomBorder( PageBorderCollection.Band( element ), 0.0F, false );
      this.Add( border );
      return border;
    }

    /// <summary>
    /// A page header or footer keeps the height of its element: the room the content leaves on a
    /// page (its last page) is not shared with it, so the content starts under the header.
    /// </summary>
    private static Element Band( Element element )
    {
      VerticalGroup band = new VerticalGroup( element );
      band.Weight = 0.0;
      return band;
    }

    /// <summary>
    /// Background layers go first, so they are drawn behind the page content.
    /// </summary>
    public void AddBackgroundLayer( Layer layer )
    {
      this.Insert( 0, layer );
    }
  }

  /// <summary>
  /// A page of a report: its root element, laid out and continued over as many physical pages as
  /// it needs, and the borders repeated on each of them.
  /// </summary>
  [DefaultRenderer( typeof( PageRenderer ) )]
  internal class Page
  {
    public Page()
      : this( null )
    {
    }

    public Page( Element rootElement )
    {
      this.RootElement = rootElement;
      this.Borders = new PageBorderCollection();
      this.Synchronizers = new SynchronizerCollection();
      this.Continuous = true;
      this.MaxBreaks = -1;
      this.RendererType = null;
    }

    public Element RootElement;
    public PageBorderCollection Borders;
    public SynchronizerCollection Synchronizers;
    public bool Continuous;
    public int MaxBreaks;
    public Type RendererType;
    public object Tag;

    public event PageBorderRenderersEventHandler CreatingBorderRenderers;
    public event PageBorderRenderersEventHandler BorderRenderersCreated;

    public PageBorderCollection TriggerCreatingBorderRenderers( PageRenderer pageRenderer, Render.Environment environment )
    {
      PageBorderRenderersEventArgs eventArgs = new PageBorderRenderersEventArgs( pageRenderer, environment );

      if( this.CreatingBorderRenderers != null )
        this.CreatingBorderRenderers( this, eventArgs );

      return eventArgs.Borders;
    }

    public ILayoutableRenderer TriggerBorderRenderersCreated( PageRenderer pageRenderer, ILayoutableRenderer rootRenderer, Render.Environment environment )
    {
      PageBorderRenderersEventArgs eventArgs = new PageBorderRenderersEventArgs( pageRenderer, rootRenderer, environment );

      if( this.BorderRenderersCreated != null )
        this.BorderRenderersCreated( this, eventArgs );

      return eventArgs.RootRenderer;
    }
  }

  internal delegate void PageBorderRenderersEventHandler( object sender, PageBorderRenderersEventArgs eventArgs );

  internal class PageCollection : CollectionBase
  {
    public PageCollection()
    {
    }

    public PageCollection( Page[] pages )
    {
      if( pages != null )
      {
        foreach( Page page in pages )
          this.Add( page );
      }
    }

    public Page this[ int index ]
    {
      get { return (Page)this.List[ index ]; }
    }

    public int Add( Page page )
    {
      return this.List.Add( page );
    }
  }
}
