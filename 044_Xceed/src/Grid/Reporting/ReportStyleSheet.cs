/*
 * Describes the look of a grid report as three parts (a page header, a page footer and a grid
 * style) and reads and writes that description as XML through XmlSerializer. Each part's setter
 * ignores the same reference, replaces null with a new default object and raises its own changed
 * event, so the getters never return null. Stock sheets come from XML resources embedded in this
 * assembly. Most are loaded once, cached in static fields and given a Name, while Default reloads
 * on every read and Empty is a fresh object with an empty Name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Xceed.Grid;

namespace Xceed.Grid.Reporting
{
  public class ReportStyleSheet
  {
    /// <summary>
    /// Built on the first StockStyleSheets read from the same cached instances that the named
    /// properties return.
    /// </summary>
    private static ReportStyleSheet[] _StockStyleSheets;
    private static ReportStyleSheet _Contemporary;
    private static ReportStyleSheet _CorporateAerated;
    private static ReportStyleSheet _CorporateCompact;
    private static ReportStyleSheet _CorporateConfidential;
    private static ReportStyleSheet _CorporateLined;
    private static ReportStyleSheet _SoftGray;
    private static ReportStyleSheet _SteelBlue;
    private static ReportStyleSheet _Typewriter;

    #region Internal Constructors/Destructor

    /// <summary>
    /// Its Assembly is where LoadStockStyleSheet looks for the embedded sheet resources.
    /// </summary>
    internal static readonly Type StyleSheetType = typeof( ReportStyleSheet );

    #endregion Internal Constructors/Destructor

    #region Public Constructors/Destructor

    public ReportStyleSheet()
      : base()
    {
    }

    #endregion Public Constructors/Destructor

    #region Public Properties

    [Category( "Appearance" )]
    [Description( "The page header of the report." )]
    public HeaderFooter PageHeader
    {
      get
      {
        return m_pageHeader;
      }

      set
      {
        // Assigning the current object again raises no event; assigning null stores a new
        // HeaderFooter and does raise the event.
        if( object.ReferenceEquals( m_pageHeader, value ) )
          return;

        m_pageHeader = ( value != null ) ? value : new HeaderFooter();
        this.OnPageHeaderChanged( EventArgs.Empty );
      }
    }
    private HeaderFooter m_pageHeader = new HeaderFooter();

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the PageHeader property is changed" )]
    public event EventHandler PageHeaderChanged;

    protected virtual void OnPageHeaderChanged( EventArgs e )
    {
      if( this.PageHeaderChanged != null )
        this.PageHeaderChanged( this, e );
    }

    public HeaderFooter PageFooter
    {
      get
      {
        return m_pageFooter;
      }

      set
      {
        // Same rules as PageHeader: the same reference is ignored and null becomes a new
        // HeaderFooter.
        if( object.ReferenceEquals( m_pageFooter, value ) )
          return;

        m_pageFooter = ( value != null ) ? value : new HeaderFooter();
        this.OnPageFooterChanged( EventArgs.Empty );
      }
    }
    private HeaderFooter m_pageFooter = new HeaderFooter();

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the PageFooter property is changed" )]
    public event EventHandler PageFooterChanged;

    protected virtual void OnPageFooterChanged( EventArgs e )
    {
      if( this.PageFooterChanged != null )
        this.PageFooterChanged( this, e );
    }

    public GridControlReportStyle Grid
    {
      get
      {
        return m_grid;
      }

      set
      {
        // A null grid style becomes a new GridControlReportStyle, so Grid is never null.
        if( object.ReferenceEquals( m_grid, value ) )
          return;

        m_grid = ( value != null ) ? value : new GridControlReportStyle();
        this.OnGridChanged( EventArgs.Empty );
      }
    }
    private GridControlReportStyle m_grid = new GridControlReportStyle();

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Grid property is changed" )]
    public event EventHandler GridChanged;

    protected virtual void OnGridChanged( EventArgs e )
    {
      if( this.GridChanged != null )
        this.GridChanged( this, e );
    }

    #endregion Public Properties

    #region Public Methods

    public static ReportStyleSheet Load( string fileName )
    {
      // FileMode.Open throws if the file is missing; that error comes from this constructor,
      // outside the try in Load(Stream), so it is not wrapped in GridException.
      using( FileStream stream = new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.Read ) )
      {
        return ReportStyleSheet.Load( stream );
      }
    }

    public static ReportStyleSheet Load( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      // Any deserialization failure, such as malformed XML or a wrong root element, is rethrown as
      // GridException with the original as its inner exception.
      try
      {
        XmlSerializer serializer = new XmlSerializer( typeof( ReportStyleSheet ) );
        return ( ReportStyleSheet )serializer.Deserialize( stream );
      }
      catch( Exception exception )
      {
        throw new GridException( "The report style sheet could not be loaded.", exception );
      }
    }

    public void Save( string fileName, bool replaceIfExists )
    {
      // With replaceIfExists false, FileMode.CreateNew throws when the file exists, before
      // Save(Stream) is reached, so that error is not wrapped.
      using( FileStream stream = new FileStream(
        fileName,
        ( replaceIfExists ) ? FileMode.Create : FileMode.CreateNew,
        FileAccess.Write,
        FileShare.Read ) )
      {
        this.Save( stream );
      }
    }

    /// <summary>
    /// The stream is written but not closed; the caller keeps ownership of it.
    /// </summary>
    public void Save( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      try
      {
        XmlSerializer serializer = new XmlSerializer( typeof( ReportStyleSheet ) );
        serializer.Serialize( stream, this );
      }
      catch( Exception exception )
      {
        throw new GridException( "The report style sheet could not be saved.", exception );
      }
    }

    #endregion Public Methods

    #region Stock Style Sheets

    private static ReportStyleSheet LoadStockStyleSheet( string name )
    {
      // For "Soft Gray" the resource name is "Xceed.Grid.Reporting.StyleSheets.Soft Gray.xml"; if
      // no such resource exists, GetManifestResourceStream returns null and Load throws
      // ArgumentNullException.
      using( Stream stream = ReportStyleSheet.StyleSheetType.Assembly.GetManifestResourceStream(
        "Xceed.Grid.Reporting.StyleSheets." + name + ".xml" ) )
      {
        return ReportStyleSheet.Load( stream );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public static ReportStyleSheet[] StockStyleSheets
    {
      get
      {
        // The first read touches all eight named properties and so loads every stock sheet;
        // Default is not in the list. The cached array itself is returned, so a caller writing
        // into it changes what later callers see.
        if( ReportStyleSheet._StockStyleSheets == null )
        {
          ReportStyleSheet._StockStyleSheets = new ReportStyleSheet[]
          {
            ReportStyleSheet.Contemporary,
            ReportStyleSheet.CorporateAerated,
            ReportStyleSheet.CorporateCompact,
            ReportStyleSheet.CorporateConfidential,
            ReportStyleSheet.CorporateLined,
            ReportStyleSheet.SoftGray,
            ReportStyleSheet.SteelBlue,
            ReportStyleSheet.Typewriter
          };
        }

        return ReportStyleSheet._StockStyleSheets;
      }
    }

    /// <summary>
    /// Only the stock sheet getters set this. Because Name has no setter, XmlSerializer neither
    /// writes nor reads it, so a saved and reloaded sheet has an empty Name.
    /// </summary>
    private string m_name = string.Empty;

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public string Name
    {
      get
      {
        return m_name;
      }
    }

    public static ReportStyleSheet Empty
    {
      get
      {
        // A new object on each read, with the default parts created by the field initializers and
        // an empty Name.
        return new ReportStyleSheet();
      }
    }

    public static ReportStyleSheet Default
    {
      get
      {
        // Not cached: each read reloads the resource, so edits to one returned sheet never reach
        // another.
        ReportStyleSheet styleSheet = ReportStyleSheet.LoadStockStyleSheet( "Default" );
        styleSheet.m_name = "Default";
        return styleSheet;
      }
    }

    public static ReportStyleSheet Contemporary
    {
      get
      {
        // Loaded once; later reads return the same object, so changes one caller makes to it are
        // seen by all. Name is set after Load because deserialization leaves it empty.
        if( ReportStyleSheet._Contemporary == null )
        {
          ReportStyleSheet._Contemporary = ReportStyleSheet.LoadStockStyleSheet( "Contemporary" );
          ReportStyleSheet._Contemporary.m_name = "Contemporary";
        }

        return ReportStyleSheet._Contemporary;
      }
    }

    public static ReportStyleSheet CorporateAerated
    {
      get
      {
        if( ReportStyleSheet._CorporateAerated == null )
        {
          // Same one-time load as Contemporary; the resource name and the Name both contain a
          // space.
          ReportStyleSheet._CorporateAerated = ReportStyleSheet.LoadStockStyleSheet( "Corporate Aerated" );
          ReportStyleSheet._CorporateAerated.m_name = "Corporate Aerated";
        }

        return ReportStyleSheet._CorporateAerated;
      }
    }

    public static ReportStyleSheet CorporateCompact
    {
      get
      {
        if( ReportStyleSheet._CorporateCompact == null )
        {
          ReportStyleSheet._CorporateCompact = ReportStyleSheet.LoadStockStyleSheet( "Corporate Compact" );
          ReportStyleSheet._CorporateCompact.m_name = "Corporate Compact";
        }

        return ReportStyleSheet._CorporateCompact;
      }
    }

    public static ReportStyleSheet CorporateConfidential
    {
      get
      {
        if( ReportStyleSheet._CorporateConfidential == null )
        {
          ReportStyleSheet._CorporateConfidential = ReportStyleSheet.LoadStockStyleSheet( "Corporate Confidential" );
          ReportStyleSheet._CorporateConfidential.m_name = "Corporate Confidential";
        }

        return ReportStyleSheet._CorporateConfidential;
      }
    }

    public static ReportStyleSheet CorporateLined
    {
      get
      {
        if( ReportStyleSheet._CorporateLined == null )
        {
          ReportStyleSheet._CorporateLined = ReportStyleSheet.LoadStockStyleSheet( "Corporate Lined" );
          ReportStyleSheet._CorporateLined.m_name = "Corporate Lined";
        }

        return ReportStyleSheet._CorporateLined;
      }
    }

    public static ReportStyleSheet SoftGray
    {
      get
      {
        if( ReportStyleSheet._SoftGray == null )
        {
          ReportStyleSheet._SoftGray = ReportStyleSheet.LoadStockStyleSheet( "Soft Gray" );
          ReportStyleSheet._SoftGray.m_name = "Soft Gray";
        }

        return ReportStyleSheet._SoftGray;
      }
    }

    public static ReportStyleSheet SteelBlue
    {
      get
      {
        if( ReportStyleSheet._SteelBlue == null )
        {
          ReportStyleSheet._SteelBlue = ReportStyleSheet.LoadStockStyleSheet( "Steel Blue" );
          ReportStyleSheet._SteelBlue.m_name = "Steel Blue";
        }

        return ReportStyleSheet._SteelBlue;
      }
    }

    public static ReportStyleSheet Typewriter
    {
      get
      {
        // The last of the eight cached sheets, with the same one-time load.
        if( ReportStyleSheet._Typewriter == null )
        {
          ReportStyleSheet._Typewriter = ReportStyleSheet.LoadStockStyleSheet( "Typewriter" );
          ReportStyleSheet._Typewriter.m_name = "Typewriter";
        }

        return ReportStyleSheet._Typewriter;
      }
    }

    #endregion
  }
}
