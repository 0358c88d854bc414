/*
 * Holds the state shared by every renderer during one rendering pass. This includes the drawing
 * and measuring graphics, page geometry, the current report and page renderers, run flags, and the
 * lists used to track layout and spanning. Each constructor picks or creates a renderer factory
 * and dictionary, then Initialize builds the layout lists once and calls Reset to bring everything
 * to a starting state. Because Reset clears the lists instead of replacing them, it can run again
 * between passes while the list objects stay the same. The copy constructor reuses the same
 * factory and dictionary objects as its source but gets its own fresh lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;

namespace Xceed.Reporting.Paper.Render
{

  internal class Environment
  {
    #region Constructors

    public Environment()
    {
      // Default constructor: renderer factory and dictionary are automatically created
      this.Initialize( null, null );
    }

    public Environment( RendererFactory factory )
    {
      // Create environment with a specific factory
      this.Initialize( factory, null );
    }

    public Environment( Environment environment )
    {
      // Copy constructor: preserve any custom renderer factory and
      // dictionary settings.
      this.Initialize( environment.RendererFactory, environment.RendererDictionary );
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Order matters here: the factory, dictionary and every list must be assigned before Reset
    /// runs, because Reset calls Clear on each of them and would fail on a null reference. A
    /// default factory or dictionary is built with this environment passed to its constructor.
    /// </summary>
    private void Initialize( RendererFactory factory, RendererDictionary dictionary )
    {
      // Create default renderer factory, if NULL
      if( factory == null )
        factory = new RendererFactory( this );

      // Create default renderer dictionary, if NULL
      if( dictionary == null )
        dictionary = new RendererDictionary( this );

      // Set user properties to predetermined states
      this.RendererFactory    = factory;
      this.RendererDictionary = dictionary;

      // Create layout lists
      this.ParentList = new RendererCollection();
      // Each list is allocated only here; Reset later empties these same objects rather than
      // creating new ones.
      this.InconclusiveRenderers = new RendererCollection();
      this.SpanningList = new SpanningLayoutableRendererCollection();
      this.SpanningRootList = new ArrayList();
      this.RemovedSpanningRootRenderers = new ArrayList();
      this.SecondarySpanningList = new SpanningLayoutableRendererCollection();
      this.SpannedList = new SpanningLayoutableRendererCollection();
      this.SpanningBorderRendererGroups = new ArrayList();

      // Reset state, variables and system renderers
      this.Reset();
    }

    /// <summary>
    /// Returns every field to its starting value: renderers, graphics and page settings to null,
    /// both bounds to Rectangle.Empty, PageNumber to 0, all three flags to false, and
    /// SpanningDirection to Axis.None. It also clears the factory, the dictionary and all eight
    /// lists.
    /// </summary>
    public virtual void Reset()
    {
      // Reset state, variables and renderers to a predetermined state
      this.ReportRenderer = null;
      this.PageRenderer = null;
      this.PageNumber = 0;

      this.MeasurementGraphics = null;
      this.Graphics = null;

      this.MarginBounds = Rectangle.Empty;
      this.PageBounds = Rectangle.Empty;
      this.PageSettings = null;

      this.Cancel = false;
      this.SimulatingRender = false;
      this.ResolvingAspects = false;

      // The factory and dictionary are cleared in place, so a copy-constructed environment that
      // shares them sees the same cleared contents.
      this.RendererFactory.Clear();
      this.RendererDictionary.Clear();

      this.ParentList.Clear();
      this.InconclusiveRenderers.Clear();
      this.SpanningList.Clear();
      this.SecondarySpanningList.Clear();
      this.SpanningRootList.Clear();
      this.RemovedSpanningRootRenderers.Clear();
      this.SpannedList.Clear();
      this.SpanningBorderRendererGroups.Clear();
      this.SpanningDirection = Axis.None;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Both dimensions must reach Int32.MaxValue; because Rectangle sizes are ints, this means both
    /// equal it exactly. A page 1000 wide and Int32.MaxValue high returns false.
    /// </summary>
    public bool IsCurrentPageInfinite()
    {
      // Return true if current page bounds are infinite
      return ( ( this.PageBounds.Width >= Int32.MaxValue ) && ( this.PageBounds.Height >= Int32.MaxValue ) );
    }

    /// <summary>
    /// A page counts as spanned as soon as SpannedList holds any entry.
    /// </summary>
    public bool IsCurrentPageSpanned()
    {
      // Return true if current page is spanned
      return ( !this.SpannedList.IsEmpty );
    }

    #endregion

    #region Variables

    /// <summary>
    /// Run flags cleared by Reset; this class only reads and resets them.
    /// </summary>
    public bool     Cancel;
    public bool     SimulatingRender;
    public bool     ResolvingAspects;

    public Graphics MeasurementGraphics;
    public Graphics Graphics;

    /// <summary>
    /// Page geometry of the current page, set back to Rectangle.Empty and null by Reset.
    /// </summary>
    public Rectangle MarginBounds;
    public Rectangle PageBounds;
    public PageSettings PageSettings;

    public ReportRenderer ReportRenderer;
    public PageRenderer PageRenderer;

    /// <summary>
    /// Starts at 0 after Reset.
    /// </summary>
    public int PageNumber;

    /// <summary>
    /// Per-pass layout and spanning bookkeeping; every list here is emptied by Reset.
    /// </summary>
    public RendererCollection ParentList;
    public RendererCollection InconclusiveRenderers;

    public SpanningLayoutableRendererCollection SpanningList;
    public SpanningLayoutableRendererCollection SecondarySpanningList;
    public ArrayList SpanningRootList;
    public ArrayList RemovedSpanningRootRenderers;
    public ArrayList SpanningBorderRendererGroups;
    public SpanningLayoutableRendererCollection SpannedList;
    public Axis SpanningDirection;

    /// <summary>
    /// Supplied by a constructor or created with this environment; cleared but never replaced by
    /// Reset.
    /// </summary>
    public RendererFactory RendererFactory;
    public RendererDictionary RendererDictionary;

    #endregion
  }
}
