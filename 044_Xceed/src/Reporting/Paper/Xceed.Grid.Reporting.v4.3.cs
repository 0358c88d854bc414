/*
 * Provides the pieces that paper reports use to pull values from a database and describe rendering
 * work: right and top borders with default spacings, an ADO.NET data source wrapper,
 * event-argument carriers for renderers, marker attributes, and a family of typed expression
 * bases. A DataSource opens its connection and runs its command in SetupDataReader, then
 * ReaderReadNext moves through the rows and closes everything once the rows run out. Expressions
 * share that DataSource and read its Reader field directly, resolving a column by index or by name
 * against the current row. StringFieldExpression builds on this to return a column's text, or a
 * readable error message when the column cannot be resolved. Each typed expression exposes a
 * public evaluate method that forwards to one abstract core method.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Text;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Right border whose constructors pass 8.0F as the spacing whenever no spacing is supplied; the
  /// overloads differ only in which Border base constructor receives the element, keep-together
  /// flag and spacing.
  /// </summary>
  internal class RightBorder : Border, IHorizontalBorder
  {
    public RightBorder() : base( 8.0F )
    {
    }

    /// <summary>
    /// Copies through the Border copy constructor; the cast picks that overload rather than an
    /// Element overload.
    /// </summary>
    public RightBorder( RightBorder border ) : base( ( Border )border )
    {
    }

    public RightBorder( Element element, bool keepTogether )
      : base( element, keepTogether, 8.0F )
    {
    }

    public RightBorder( Element element, float spacing ) : base( element, spacing )
    {
    }

    // The RightBorder is created after the elements is added to the
    // container so we must specify the spacing since we are not
    // sure it will be the default.
    public RightBorder( Element element, float spacing, bool keepTogether )
      : base( element, keepTogether, spacing )
    {
    }

    public RightBorder( Element element ) : base( element, 8.0F )
    {
    }
  }// RightBorder



  /// <summary>
  /// Top border that uses 4.0F as its default spacing, half the right border's 8.0F; it also has
  /// overloads that forward a span-with-main-element flag to Border.
  /// </summary>
  internal class TopBorder : Border, IVerticalBorder
  {
    public TopBorder() : base( 4.0F )
    {
    }

    public TopBorder( TopBorder border ) : base( ( Border )border )
    {
    }

    public TopBorder( Element element, bool keepTogether )
      : base( element, keepTogether, 4.0F )
    {
    }

    /// <summary>
    /// Same as the keep-together overload, but also passes spanWithMainElement on to Border with
    /// the default 4.0F spacing.
    /// </summary>
    public TopBorder( Element element, bool keepTogether, bool spanWithMainElement )
      : base( element, keepTogether, spanWithMainElement, 4.0F )
    {
    }

    public TopBorder( Element element, float spacing ) : base( element, spacing )
    {
    }

    // The TopBorder is created after the elements is added to the
    // container so we must specify the spacing since we are not
    // sure it will be the default.
    public TopBorder( Element element, float spacing, bool keepTogether )
      : base( element, keepTogether, spacing )
    {
    }

    public TopBorder( Element element, float spacing, bool keepTogether, bool spanWithMainElement )
      : base( element, keepTogether, spanWithMainElement, spacing )
    {
    }

    public TopBorder( Element element ) : base( element, 4.0F )
    {
    }
  }// TopBorder
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\DataSource.cs'
{
  /// <summary>
  /// Wraps a connection, a command and the reader that command produces; all three are public
  /// fields, so expressions holding the same instance see the reader move row by row. Call
  /// SetupDataReader first, then ReaderReadNext for each row.
  /// </summary>
  internal class DataSource
  {
    /// <summary>
    /// Takes the adapter's SelectCommand, and that command's own Connection, as the source; a null
    /// adapter or SelectCommand throws NullReferenceException before any field is set.
    /// </summary>
    public DataSource( IDbDataAdapter dbDataAdapter )
                    : this( dbDataAdapter.SelectCommand )
    {
    }

    public DataSource( IDbCommand command )
                    : this( command.Connection, command )
    {
    }

    /// <summary>
    /// Stores the pair with no reader yet; a reader is created only when SetupDataReader runs.
    /// </summary>
    public DataSource( IDbConnection connection, IDbCommand command )
    {
      Connection = connection;
      Command    = command;
      Reader     = null;

      // Ensure the connection is associated with the command                    
      command.Connection = connection;
    }

    /// <summary>
    /// Leaves every field null for subclasses that build their connection and command themselves
    /// and then assign them.
    /// </summary>
    protected DataSource()
    {
      Connection = null;
      Command    = null;
      Reader     = null;
    }

    /// <summary>
    /// True only when a reader exists and has not been closed; a reader whose rows have all been
    /// read by ReaderReadNext is closed there, so this turns false after the last row.
    /// </summary>
    public bool IsReaderReady()
    {
      IDataReader reader = Reader;
      return ( reader != null ) && ( ! reader.IsClosed );
    }

    /// <summary>
    /// Returns false when it had to create a new reader and true when an open one was already
    /// there. A fresh reader sits before the first row, so ReaderReadNext must run before any field
    /// is read.
    /// </summary>
    public bool SetupDataReader()
    {
      bool dataReady;

      IDataReader reader = Reader;
      if( ( reader == null ) || reader.IsClosed )
      {
        // We must setup the data reader.
        IDbConnection connection = Connection;
        // Opens the connection only when it is not already open, so a caller may open it
        // beforehand.
        if( connection.State != ConnectionState.Open )
        {
          connection.Open();
        }
        // if( connection.State != ConnectionState.Open )

        Reader    = Command.ExecuteReader();
        
        dataReady = false;
      }
      else
      {
        dataReady = true;
      }

      return( dataReady );
    }

    /// <summary>
    /// Moves to the next row and returns true while a row is there. When no reader is ready it
    /// returns false without touching anything.
    /// </summary>
    public bool ReaderReadNext()
    {
      bool dataAvailable = IsReaderReady();

      if( dataAvailable )
      {
        IDataReader reader = Reader;
        dataAvailable = reader.Read();

        // Once the rows run out, both the reader and the connection are closed, so the next
        // SetupDataReader reopens the connection and runs the query again.
        if( ! dataAvailable )
        {
          IDbConnection connection = Connection;
          reader.Close();
          connection.Close();
        }
        // if( ! dataAvailable )
      }
      // if( dataAvailable )

      return( dataAvailable );
    }

    public IDbConnection Connection;
    
    public IDbCommand    Command;
    
    public IDataReader   Reader;
  }// class DataSource




  /// <summary>
  /// Builds an OLE DB connection and command from strings and stores them through the protected
  /// base constructor and Initialize; unlike the base constructor with two arguments, it does not
  /// reassign command.Connection, because the OleDbCommand is already created on that connection.
  /// </summary>
  internal class OleDbDataSource : DataSource
  {
    /// <summary>
    /// A public, writable static string holding the provider clause of an OLE DB connection string
    /// for Jet.
    /// </summary>
    public static string MicrosoftJetProvider = "Provider=Microsoft.Jet.OLEDB.4.0;";

    /// <summary>
    /// Runs sqlQuery as plain SQL text on a new connection built from connectionString.
    /// </summary>
    public OleDbDataSource( string connectionString, string sqlQuery )
    {
      System.Data.OleDb.OleDbConnection connection =
        new System.Data.OleDb.OleDbConnection( connectionString );
      
      System.Data.OleDb.OleDbCommand command =
        new System.Data.OleDb.OleDbCommand( sqlQuery, connection );
      
      command.CommandType = CommandType.Text;
      Initialize( connection, command );
    }

    /// <summary>
    /// Lets the caller choose the command type, for example StoredProcedure or TableDirect, with
    /// name as the command text.
    /// </summary>
    public OleDbDataSource
    (
      string      connectionString,
      CommandType commandType,
      string      name
    )
    {
      System.Data.OleDb.OleDbConnection connection =
        new System.Data.OleDb.OleDbConnection( connectionString );

      System.Data.OleDb.OleDbCommand command =
        new System.Data.OleDb.OleDbCommand( name, connection );
      
      command.CommandType = commandType;
      Initialize( connection, command );
    }

    /// <summary>
    /// Creates only the connection; Command stays null, so a command has to be assigned before
    /// SetupDataReader can run it.
    /// </summary>
    public OleDbDataSource( string connectionString )
    {
      System.Data.OleDb.OleDbConnection connection =
        new System.Data.OleDb.OleDbConnection( connectionString );

      Initialize( connection, null );
    }

    /// <summary>
    /// Sets the two fields; Reader keeps the null that the protected base constructor gave it.
    /// </summary>
    private void Initialize( IDbConnection connection, IDbCommand command )
    {
      Connection = connection;
      Command    = command;
    }
  }// OleDbDataSource
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\BorderRenderersEventArgs.cs'
{
  /// <summary>
  /// Carries a renderer and its environment to border-renderer events. Element and Borders are read
  /// from the renderer once, when the args are built, so later changes to the renderer are not
  /// reflected; a null renderer throws NullReferenceException.
  /// </summary>
  internal class BorderRenderersEventArgs : EventArgs
  {
    public BorderRenderersEventArgs
    (
      ElementRenderer elementRenderer, 
      Xceed.Reporting.Paper.Render.Environment environment
    )
    {
      ElementRenderer = elementRenderer;
      Element = elementRenderer.Element;
      Borders = elementRenderer.Borders;
      Environment = environment;
      // The two constructors differ only here: this one leaves RootRenderer null, and the other
      // stores the supplied root layout renderer.
      RootRenderer = null;
    }

    public BorderRenderersEventArgs
    (
      ElementRenderer elementRenderer, 
      ILayoutableRenderer rootRenderer,
      Xceed.Reporting.Paper.Render.Environment environment
    )
    {
      ElementRenderer = elementRenderer;
      Element = elementRenderer.Element;
      Borders = elementRenderer.Borders;
      Environment = environment;
      RootRenderer = rootRenderer;
    }

    public ElementRenderer ElementRenderer;
    public Environment Environment;
    public Element Element;
    public BorderCollection Borders;
    public ILayoutableRenderer RootRenderer;
  }// BorderRenderersEventArgs
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\ElementRendererEventArgs.cs'
{
  /// <summary>
  /// Event arguments with a renderer and an environment; the environment-only constructor leaves
  /// ElementRenderer null.
  /// </summary>
  internal class ElementRendererEventArgs : EventArgs
  {
    public ElementRendererEventArgs( Environment environment )
      : this( null, environment )
    {
    }

    public ElementRendererEventArgs
    (
      ElementRenderer elementRenderer, 
      Environment environment
    )
    {
      ElementRenderer = elementRenderer;
      Environment = environment;
    }

    public ElementRenderer ElementRenderer;
    public Environment Environment;
  }// ElementRendererEventArgs
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\PageBorderRenderersEventArgs.cs'
{
  /// <summary>
  /// Page counterpart of BorderRenderersEventArgs: Page and Borders are taken from
  /// pageRenderer.Page when the args are built, so a renderer without a page throws
  /// NullReferenceException.
  /// </summary>
  internal class PageBorderRenderersEventArgs : EventArgs
  {
    public PageBorderRenderersEventArgs
    (
      PageRenderer  pageRenderer,
      Environment   environment
    )
    {
      PageRenderer = pageRenderer;
      Page         = pageRenderer.Page;
      Borders      = pageRenderer.Page.Borders;
      Environment  = environment;
      RootRenderer = null;
    }

    public PageBorderRenderersEventArgs
    (
      PageRenderer  pageRenderer, 
      ILayoutableRenderer rootRenderer,
      Environment   environment
    )
    {
      PageRenderer = pageRenderer;
      Page         = pageRenderer.Page;
      Borders      = pageRenderer.Page.Borders;
      Environment  = environment;
      RootRenderer = rootRenderer;
    }

    public PageRenderer PageRenderer;
    public Environment Environment;
    public Page Page;
    public PageBorderCollection Borders;
    public ILayoutableRenderer RootRenderer;
  }// PageBorderRenderersEventArgs
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\ExpressionEvaluationEventAttribute.cs'
{
  /// <summary>
  /// Tags an event with the EventArgs type it raises; only one may be placed on an event, and
  /// derived declarations inherit it.
  /// </summary>
  [AttributeUsage( AttributeTargets.Event, Inherited = true, AllowMultiple = false )]
  internal class ExpressionEvaluationEventAttribute : Attribute
  {
    /// <summary>
    /// The type is stored as given and is not checked to derive from EventArgs.
    /// </summary>
    public ExpressionEvaluationEventAttribute( Type eventArgsType )
    {
      m_eventArgsType = eventArgsType;
    }

    public  Type EventArgsType
    {
      get
      {
        return m_eventArgsType;
      }
      set
      {
        m_eventArgsType = value;
      }
    }

    private Type m_eventArgsType;
  }// ExpressionEvaluationEventAttribute
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\ExpressionEvaluationMethodAttribute.cs'
{
  /// <summary>
  /// Tags the public evaluate methods of the typed expression classes below; it carries no data.
  /// </summary>
  [AttributeUsage( AttributeTargets.Method, Inherited = true, AllowMultiple = false )]
  internal class ExpressionEvaluationMethodAttribute : Attribute
  {
    public ExpressionEvaluationMethodAttribute()
    {
    }
  }// ExpressionEvaluationMethodAttribute
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\ExpressionEventArgs.cs'
{
  /// <summary>
  /// Base for event args that carry an evaluation result through the abstract ResultObject
  /// property, whose storage is chosen by each subclass.
  /// </summary>
  internal abstract class ExpressionEventArgs : EventArgs
  {
    public ExpressionEventArgs
    (
      ElementRenderer elementRenderer, 
      Environment     environment
    )
    {
      ElementRenderer = elementRenderer;
      Environment = environment;
    }

    public ExpressionEventArgs
    (
      ElementRenderer elementRenderer, 
      Environment     environment,
      object          result 
    )
    {
      ElementRenderer = elementRenderer;
      Environment     = environment;
      // This assigns the abstract property from the base constructor, so the subclass setter runs
      // before the subclass constructor body; that setter may rely only on field initializers, not
      // on state set in the subclass constructor.
      ResultObject    = result;
    }

    public ElementRenderer ElementRenderer;
    public Environment Environment;
    public abstract object ResultObject { get; set; }
  }// ExpressionEventArgs
}


namespace Xceed.Reporting.Paper  // From file: 'Paper\Render\ExpressionTypes.cs'
{
  /// <summary>
  /// Each typed expression class in this file follows the same pattern: a public tagged EvaluateX
  /// method that forwards the renderer and environment to a protected abstract EvaluateXCore, which
  /// subclasses implement to produce a value of one type.
  /// </summary>
  internal abstract class AxisExpression : TypedExpression
  {
    protected AxisExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Axis EvaluateAxis
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      // Adds no behavior of its own, so everything the result depends on is in the override of the
      // core method.
      return EvaluateAxisCore( renderer, environment );
    }
    protected abstract Axis EvaluateAxisCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// AxisExpression
  
  
  /// <summary>
  /// Typed expression that yields a bool through EvaluateBooleanCore.
  /// </summary>
  internal abstract class BooleanExpression : TypedExpression
  {
    protected BooleanExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public bool EvaluateBoolean
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateBooleanCore( renderer, environment );
    }
    protected abstract bool EvaluateBooleanCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// BooleanExpression

 
  /// <summary>
  /// Typed expression that yields a BorderCollection; subclasses decide whether a new collection or
  /// an existing one is returned.
  /// </summary>
  internal abstract class BorderCollectionExpression : TypedExpression
  {
    protected BorderCollectionExpression()
      : base()
    {
    }

    [ExpressionEvaluationMethodAttribute()]
    public BorderCollection EvaluateBorderCollection
    (
      ElementRenderer renderer,
      Environment environment
    )
    {
      return EvaluateBorderCollectionCore( renderer, environment );
    }
    protected abstract BorderCollection EvaluateBorderCollectionCore
    (
      ElementRenderer renderer,
      Environment environment
    );
  }// BorderCollectionExpression
  
  
  /// <summary>
  /// Typed expression that yields a Brush; whether the caller or the subclass disposes it depends
  /// on the override.
  /// </summary>
  internal abstract class BrushExpression : TypedExpression
  {
    protected BrushExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Brush EvaluateBrush
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateBrushCore( renderer, environment );
    }
    protected abstract Brush EvaluateBrushCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// BrushExpression

  
  internal abstract class ColorExpression : TypedExpression
  {
    protected ColorExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Color EvaluateColor
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateColorCore( renderer, environment );
    }
    protected abstract Color EvaluateColorCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ColorExpression


  internal abstract class ContentAlignmentExpression : TypedExpression
  {
    protected ContentAlignmentExpression() : base()
    {
    }

    [ExpressionEvaluationMethodAttribute()]
    public ContentAlignment EvaluateContentAlignment
    (
      ElementRenderer renderer,
      Environment environment
    )
    {
      return EvaluateContentAlignmentCore( renderer, environment );
    }
    protected abstract ContentAlignment EvaluateContentAlignmentCore
    (
      ElementRenderer renderer,
      Environment environment
    );
  }// ContentAlignmentExpression


  internal abstract class DoubleExpression : TypedExpression
  {
    protected DoubleExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public double EvaluateDouble
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateDoubleCore( renderer, environment );
    }
    protected abstract double EvaluateDoubleCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// DoubleExpression

 
  /// <summary>
  /// Typed expression that yields an ElementCollection through its core method.
  /// </summary>
  internal abstract class ElementCollectionExpression : TypedExpression
  {
    protected ElementCollectionExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public ElementCollection EvaluateElementCollection
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateElementCollectionCore( renderer, environment );
    }
    protected abstract ElementCollection EvaluateElementCollectionCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ElementCollectionExpression

  
  internal abstract class ElementContainerListExpression : TypedExpression
  {
    protected ElementContainerListExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public ElementContainerList EvaluateElementContainerList
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateElementContainerListCore( renderer, environment );
    }
    protected abstract ElementContainerList EvaluateElementContainerListCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ElementContainerListExpression

  
  internal abstract class ElementExpression : TypedExpression
  {
    protected ElementExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Element EvaluateElement
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateElementCore( renderer, environment );
    }
    protected abstract Element EvaluateElementCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ElementExpression

  
  /// <summary>
  /// Root of all expressions. It gives shallow cloning, direct evaluation through Engine, and
  /// helpers that turn a field name or index into a column ordinal on a DataSource's current
  /// reader.
  /// </summary>
  internal abstract class Expression : ICloneable
  {
    public Expression()
    {
    }

    object ICloneable.Clone()
    {
      return( Clone() );
    }

    /// <summary>
    /// MemberwiseClone copies fields by reference, so a clone shares reference members, such as a
    /// DataSource, with the original; subclasses that need deep copies override this.
    /// </summary>
    public virtual Expression Clone()
    {
      return( (Expression) this.MemberwiseClone() );
    }

    /// <summary>
    /// Passes this expression to Engine.EvaluateExpression and returns the untyped result, so the
    /// caller casts it to the type the subclass produces.
    /// </summary>
    public object ManualEvaluate
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return( Engine.EvaluateExpression( this, renderer, environment ) );
    }

    // This code was designed to provided better fault tolerance with regards to 
    // the priority of Field Name vs Field Index.  If the caller sets the 
    // to FieldIndex=-1 then the assumption is that she/he wants to use FieldName
    // to perform the lookup.  In both cases we check to see if the values are 
    // out-of-range for the datasource.  There are two possible errors that may
    // occur (see 'Errors' enum).  The code here only goes as far as checking
    // the datasource validity.  If the data source is present we pass it along
    // to a more model: 'GetFieldError(,,)' that isolates the error causes and
    // what to do next.

    protected int GetFieldIndex( string fieldName, DataSource dataSource )
    {
      // Stays -1 unless a name is given, a data source exists and its reader is open.
      int fieldIndex = -1;

      if( ( fieldName != null ) && ( dataSource != null ) && dataSource.IsReaderReady() )
      {
        IDataReader reader = dataSource.Reader;

        try
        {
          // IDataReader.GetOrdinal throws IndexOutOfRangeException for an unknown name; that
          // exception is swallowed and leaves -1.
          fieldIndex = reader.GetOrdinal( fieldName );
        }
        catch( IndexOutOfRangeException )
        {
          // Ignore!!!
        }

        // Repeats the range check on whatever GetOrdinal returned. Example: with three columns and
        // "Total" at ordinal 2 the result is 2, and an unknown name gives -1.
        if( ( fieldIndex < 0 ) || ( fieldIndex >= reader.FieldCount ) )
        {
          fieldIndex = -1;
        }
      }
      // if( ( fieldName != null ) && ( dataSource != null ) && ( dataSource.IsReaderReady() ) )

      return( fieldIndex );
    }

    /// <summary>
    /// Only rejects indexes at or past FieldCount when a ready reader is there; with no data source
    /// or a closed reader, a non-negative index comes back unchanged, and -1 stays -1.
    /// </summary>
    protected int GetFieldIndex( int fieldIndex, DataSource dataSource )
    {
      if( ( fieldIndex >= 0 ) && ( dataSource != null ) && dataSource.IsReaderReady() )
      {
        IDataReader reader = dataSource.Reader;

        if( fieldIndex >= reader.FieldCount )
        {
          fieldIndex = -1;
        }
      }
      // if( ( fieldIndex >= 0 ) && ( dataSource != null ) && dataSource.IsReaderReady() )

      return( fieldIndex );
    }

    /// <summary>
    /// A non-negative index always wins over the name. Example: ("Total", 1, source) checks only
    /// column 1, while ("Total", -1, source) looks the name up.
    /// </summary>
    protected int GetFieldIndex( string fieldName, int fieldIndex, DataSource dataSource )
    {
      if( fieldIndex >= 0 )
      {
        fieldIndex = GetFieldIndex( fieldIndex, dataSource );
      }
      else
      {
        fieldIndex = GetFieldIndex( fieldName, dataSource );
      }
      // if( fieldIndex >= 0 )

      return( fieldIndex );
    }

    /// <summary>
    /// Returns the current row's value, which for a database null is whatever the reader's GetValue
    /// gives (DBNull.Value under IDataReader); null means the field could not be resolved.
    /// </summary>
    protected object GetFieldValue( string fieldName, int fieldIndex, DataSource dataSource )
    {
      object fieldValue = null;

      fieldIndex = GetFieldIndex( fieldName, fieldIndex, dataSource );

      if( fieldIndex >= 0 )
      {
        // Relies on the reader being on a row, which needs a ReaderReadNext that returned true.
        fieldValue = dataSource.Reader.GetValue( fieldIndex );
      }
      // if( fieldIndex >= 0 )

      return( fieldValue );
    }

    // Do not reorder this list.  It represents the desired priority
    // when errors are encountered.

    [Flags()]
    protected enum Errors
    {
      /// <summary>
      /// GetFieldError sets at most one of these per call, and callers compare the result with
      /// single values rather than testing bits.
      /// </summary>
      NoError            = 0,
      BadFieldIndex      = 1,
      BadFieldName       = 2,
      NoDataSource       = 3,
      DataReaderNotReady = 4
    }

    /// <summary>
    /// Repeats the resolution done by GetFieldIndex, but reports which step failed instead of
    /// giving -1. The checks run in this order: a missing data source, then a closed reader, then
    /// the index or the name.
    /// </summary>
    protected Errors GetFieldError
    (
      string     fieldName,
      int        fieldIndex,
      DataSource dataSource
    )
    {
      Errors error = Errors.NoError;

      if( ( dataSource != null ) && ( dataSource.IsReaderReady() ) )
      {
        IDataReader reader = dataSource.Reader;

        if( fieldIndex < 0 )
        {
          try
          {
            // A null name is treated like a lookup that failed, so it is reported as BadFieldName
            // rather than throwing from GetOrdinal.
            fieldIndex = ( fieldName != null ) ? reader.GetOrdinal( fieldName ) : -1;
          }
          catch( IndexOutOfRangeException )
          {
            // Ignore!!!
          }

          if( ( fieldIndex < 0 ) || ( fieldIndex >= reader.FieldCount ) )
          {
            fieldIndex = -1;
            error |= Errors.BadFieldName;
          }
        }
        // if( fieldIndex < 0 )
        else if( fieldIndex >= reader.FieldCount )
        {
          fieldIndex = -1;
          error |= Errors.BadFieldIndex;
        }
      }
      else if( dataSource == null )
      {
        error |= Errors.NoDataSource;
      }
      else
      {
        error |= Errors.DataReaderNotReady;
      }
      // if( ( dataSource != null ) && ( dataSource.IsReaderReady() ) )

      return( error );
    }

    /// <summary>
    /// Tells callers when the expression wants to be evaluated; the base returns DontCare, and
    /// subclasses such as StringFieldExpression override it.
    /// </summary>
    public virtual ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return( ExpressionSchedule.DontCare );
      }
    } // EvaluationSchedule
  }// Expression
  

  /// <summary>
  /// Exception that also carries a Type in ExceptionType; the parameterless base constructor
  /// supplies the default message when none is given.
  /// </summary>
  internal class ExpressionException : Exception
  {
    public ExpressionException( Type exceptionType )
    {
      ExceptionType = exceptionType;
    }

    public ExpressionException( Type exceptionType, string message ) : base( message )
    {
      ExceptionType = exceptionType;
    }

    public Type ExceptionType;
  }

  
  internal abstract class FontExpression : TypedExpression
  {
    protected FontExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Font EvaluateFont
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateFontCore( renderer, environment );
    }
    protected abstract Font EvaluateFontCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// FontExpression

  
  internal abstract class FontStyleExpression : TypedExpression
  {
    protected FontStyleExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public FontStyle EvaluateFontStyle
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateFontStyleCore( renderer, environment );
    }
    protected abstract FontStyle EvaluateFontStyleCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// FontStyleExpression
 

  internal abstract class ImageExpression : TypedExpression
  {
    protected ImageExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public System.Drawing.Image EvaluateImage
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateImageCore( renderer, environment );
    }
    protected abstract System.Drawing.Image EvaluateImageCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ImageExpression

  
  internal abstract class ImageSizingExpression : TypedExpression
  {
    protected ImageSizingExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public ImageSizing EvaluateImageSizing
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateImageSizingCore( renderer, environment );
    }
    protected abstract ImageSizing EvaluateImageSizingCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// ImageSizingExpression

  
  /// <summary>
  /// Typed expression that yields an int through EvaluateInt32Core.
  /// </summary>
  internal abstract class Int32Expression : TypedExpression
  {
    protected Int32Expression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public int EvaluateInt32
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateInt32Core( renderer, environment );
    }
    protected abstract int EvaluateInt32Core
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// Int32Expression

  
  /// <summary>
  /// Typed expression that yields a Layouter through its core method.
  /// </summary>
  internal abstract class LayouterExpression : TypedExpression
  {
    protected LayouterExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Layouter EvaluateLayouter
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateLayouterCore( renderer, environment );
    }
    protected abstract Layouter EvaluateLayouterCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// LayouterExpression

  
  internal abstract class PenExpression : TypedExpression
  {
    protected PenExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public Pen EvaluatePen
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluatePenCore( renderer, environment );
    }
    protected abstract Pen EvaluatePenCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// PenExpression

  
  /// <summary>
  /// Typed expression for PointD, the double-precision point type used alongside the System.Drawing
  /// PointF variant below.
  /// </summary>
  internal abstract class PointDExpression : TypedExpression
  {
    protected PointDExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public PointD EvaluatePointD
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluatePointDCore( renderer, environment );
    }
    protected abstract PointD EvaluatePointDCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// PointDExpression

  
  internal abstract class PointFExpression : TypedExpression
  {
    protected PointFExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public PointF EvaluatePointF
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluatePointFCore( renderer, environment );
    }
    protected abstract PointF EvaluatePointFCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// PointFExpression

  
  /// <summary>
  /// Typed expression for RectangleD, the double-precision counterpart of RectangleFExpression.
  /// </summary>
  internal abstract class RectangleDExpression : TypedExpression
  {
    protected RectangleDExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public RectangleD EvaluateRectangleD
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateRectangleDCore( renderer, environment );
    }
    protected abstract RectangleD EvaluateRectangleDCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// RectangleDExpression

  
  internal abstract class RectangleFExpression : TypedExpression
  {
    protected RectangleFExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public RectangleF EvaluateRectangleF
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateRectangleFCore( renderer, environment );
    }
    protected abstract RectangleF EvaluateRectangleFCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// RectangleFExpression

  
  internal abstract class RectangleFlagsExpression : TypedExpression
  {
    protected RectangleFlagsExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public RectangleFlags EvaluateRectangleFlags
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateRectangleFlagsCore( renderer, environment );
    }
    protected abstract RectangleFlags EvaluateRectangleFlagsCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// RectangleFlagsExpression

  
  /// <summary>
  /// Typed expression that yields a float through EvaluateSingleCore.
  /// </summary>
  internal abstract class SingleExpression : TypedExpression
  {
    protected SingleExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public float EvaluateSingle
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateSingleCore( renderer, environment );
    }
    protected abstract float EvaluateSingleCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// SingleExpression

  
  internal abstract class SizeDExpression : TypedExpression
  {
    protected SizeDExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public SizeD EvaluateSizeD
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateSizeDCore( renderer, environment );
    }
    protected abstract SizeD EvaluateSizeDCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// SizeDExpression

  
  internal abstract class SizeFExpression : TypedExpression
  {
    protected SizeFExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public SizeF EvaluateSizeF
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateSizeFCore( renderer, environment );
    }
    protected abstract SizeF EvaluateSizeFCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// SizeFExpression

  
  internal abstract class SizeLimitsExpression : TypedExpression
  {
    protected SizeLimitsExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public SizeLimits EvaluateSizeLimits
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateSizeLimitsCore( renderer, environment );
    }
    protected abstract SizeLimits EvaluateSizeLimitsCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// SizeLimitsExpression

  
  internal abstract class SpacingListExpression : TypedExpression
  {
    protected SpacingListExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public SpacingList EvaluateSpacingList
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateSpacingListCore( renderer, environment );
    }
    protected abstract SpacingList EvaluateSpacingListCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// SpacingListExpression


  /// <summary>
  /// Typed expression that yields a StepRuleCollection through its core method.
  /// </summary>
  internal abstract class StepRuleCollectionExpression : TypedExpression
  {
    protected StepRuleCollectionExpression()
      : base()
    {
    }

    [ExpressionEvaluationMethodAttribute()]
    public StepRuleCollection EvaluateStepRuleCollection
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateStepRuleCollectionCore( renderer, environment );
    }
    protected abstract StepRuleCollection EvaluateStepRuleCollectionCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// StepRuleCollectionExpression

  
  internal abstract class StringAlignmentExpression : TypedExpression
  {
    protected StringAlignmentExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public StringAlignment EvaluateStringAlignment
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateStringAlignmentCore( renderer, environment );
    }
    protected abstract StringAlignment EvaluateStringAlignmentCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// StringAlignmentExpression

  
  /// <summary>
  /// Typed expression that yields a string; StringFieldExpression below is a concrete subclass that
  /// reads it from a data column.
  /// </summary>
  internal abstract class StringExpression : TypedExpression
  {
    protected StringExpression() : base()
    { }

    [ExpressionEvaluationMethodAttribute()]
    public String EvaluateString
    (
      ElementRenderer renderer,
      Environment environment 
    )
    {
      return EvaluateStringCore( renderer, environment );
    }
    protected abstract String EvaluateStringCore
    ( 
      ElementRenderer renderer,
      Environment environment 
    );
  }// StringExpression
  

  /// <summary>
  /// Reads the current row's column from a DataSource as a string, and can cut out part of it.
  /// Resolution errors become readable text instead of exceptions, so they show up as the rendered
  /// value.
  /// </summary>
  internal class StringFieldExpression : StringExpression
  {
    public StringFieldExpression( string fieldName, DataSource dataSource ) :
                   this( fieldName, -1, dataSource )
    {
    }

    public StringFieldExpression( int fieldIndex, DataSource dataSource ) :
                   this( null, fieldIndex, dataSource )
    {
    }

    /// <summary>
    /// With neither name nor index set, evaluating against a ready reader ends on the BadFieldName
    /// branch and yields "Bad field name: " with nothing after it, because a null argument formats
    /// as empty text.
    /// </summary>
    public StringFieldExpression( DataSource dataSource ) :
                   this( null, -1, dataSource )
    {
    }

    protected StringFieldExpression( string fieldName, int fieldIndex, DataSource dataSource )
    {
      FieldName   = fieldName;
      FieldIndex  = fieldIndex;
      DataSource  = dataSource;
    }

    protected override string EvaluateStringCore
    (
      Xceed.Reporting.Paper.Render.ElementRenderer renderer,
      Environment                                  environment
    )
    {
      string fieldValue;

      // Index first, name second, as decided in the base GetFieldIndex overload that takes both.
      int fieldIndex = GetFieldIndex( FieldName, FieldIndex, DataSource );
      if( fieldIndex >= 0 )
      {
        // Caches the resolved ordinal, so later evaluations skip the name lookup and take the
        // index path. This assumes the column order stays the same across readers.
        FieldIndex = fieldIndex;
        IDataReader reader = DataSource.Reader;
        
        // A database null gives a null string rather than text, and the substring settings are
        // skipped.
        if( ! reader.IsDBNull( fieldIndex ) )
        {
          fieldValue = reader.GetString( fieldIndex );

          // A negative value means that setting is unused. For "ABCDEFG": index 2 with length 3
          // gives "CDE", index 2 alone gives "CDEFG", and length 3 alone gives "ABC".
          // String.Substring throws ArgumentOutOfRangeException when the requested range goes past
          // the end of the value.
          if( ( SubStringIndex >= 0 ) || ( SubStringLength >= 0 ) )
          {
            if( SubStringIndex >= 0 )
            {
              if( SubStringLength >= 0 )
              {
                fieldValue = fieldValue.Substring( SubStringIndex, SubStringLength );
              }
              else
              {
                fieldValue = fieldValue.Substring( SubStringIndex );
              }
            }
            else
            {
              fieldValue = fieldValue.Substring( 0, SubStringLength );
            }
          }
          // if( ( SubStringIndex >= 0 ) || ( SubStringLength >= 0 ) )
        }
        else
        {
          fieldValue = null;
        }
        // if( ! reader.IsDBNull( fieldIndex ) )
      }
      else
      {
        // The resolution runs again only to learn why it failed; the failure is then turned into
        // the text shown in place of the field.
        Errors error = GetFieldError( FieldName, FieldIndex, DataSource );

        switch( error )
        {
          case Errors.NoDataSource       : fieldValue = "No data source";  break;
          // Reached when the data source exists but SetupDataReader has not run or the rows are
          // exhausted; the data source's ToString output goes into the message.
          case Errors.DataReaderNotReady : fieldValue = "Not ready: " + DataSource.ToString();  break;
          case Errors.BadFieldName       : fieldValue = string.Format( "Bad field name: {0}", FieldName );  break;
          case Errors.BadFieldIndex      : fieldValue = string.Format( "Bad field index: {0}", FieldIndex );  break;
          // Covers NoError and any value without its own case.
          default                        : fieldValue = "Unknown error";  break;
        }
      }
      // if( fieldIndex >= 0 )

      return( fieldValue );
    }

    /// <summary>
    /// Asks for evaluation at setup time, unlike the DontCare default in Expression.
    /// </summary>
    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return( ExpressionSchedule.OnSetup );
      }
    } // EvaluationSchedule

    public string FieldName;
    /// <summary>
    /// Holds -1 to mean lookup by name; after a successful lookup it holds the resolved ordinal.
    /// </summary>
    public int FieldIndex;
    /// <summary>
    /// Start position of the substring, or -1 to start at the beginning; used together with
    /// SubStringLength as traced in EvaluateStringCore.
    /// </summary>
    public int SubStringIndex = -1;
    public int SubStringLength = -1;
    /// <summary>
    /// Shared by reference with clones and with any other expression given the same instance, so
    /// they all read the same reader position.
    /// </summary>
    public DataSource DataSource;
  }// StringFieldExpression
}
