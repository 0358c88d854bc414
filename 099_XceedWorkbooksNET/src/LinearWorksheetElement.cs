/*
 * Shared base for worksheet rows and columns: an element with an id and a hidden flag that acts on
 * the cells it holds. Derived classes supply those cells through GetCells, AddCell and RemoveCell.
 * Clearing, content replacement and style updates all work through those cells, and XML reading
 * and writing here handle only the hidden attribute.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public abstract class LinearWorksheetElement : StyledWorksheetElement
  {
    #region Private Members

    private bool m_isHidden;

    #endregion

    #region Constructors

    internal LinearWorksheetElement( Worksheet worksheet, int id )
      : base(worksheet)
    {
      this.Id = id;
    }

    #endregion

    #region Public Properties

    public int Id
    {
      get;
      internal set;
    }

    public bool IsHidden
    {
      get
      {
        return m_isHidden;
      }

      set
      {
        this.ValidateCanModify( );

        m_isHidden = value;
      }
    }

    #endregion Public Properties

    #region Public Methods

    public void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      this.ValidateCanModify( );

      // No need to resync here because syncing the cells' cache will lazyload the cells.
      var cells = this.GetCells( ).ToList( );

      // ClearOptions is a set of flags; the style is reset only when Styles is included and this
      // element has a style of its own.
      if( ( clearOptions & ClearOptions.Styles ) != 0 )
      {
        if( !this.IsUsingDefaultStyle( ) )
          this.Style.Reset( );
      }

      // The loop runs over the list taken above, so RemoveCell can drop cells without disturbing
      // the enumeration; a cell is removed only when, once cleared, it reports that it can be
      // removed.
      foreach( var cell in cells )
      {
        cell.Clear( clearOptions );

        if( cell.CanRemove( ) )
          this.RemoveCell( cell );
      }

      // Check if we can reset the row/column since it holds no cells.
      if( !cells.Any( ) && !this.CanWrite( ) )
      {
        // Reached only when the element held no cells and is not hidden, since CanWrite is false;
        // after the reset its Id is -1.
        this.Reset( );
      }
    }

    public int ReplaceContent( object searchValue, object newValue )
    {
      this.ValidateCanModify( );

      return HelperFunctions.ReplaceContent( searchValue, newValue, this.GetCells( ) );
    }

    public int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      this.ValidateCanModify( );

      return HelperFunctions.ReplaceContents( searchValues, newValues, this.GetCells( ) );
    }

    #endregion Public Methods

    #region Protected Internal Methods

    protected internal override void UpdateChildrenStyleProperty( string propertyName, object newPropertyValue )
    {
      HelperFunctions.UpdateCellsStyleProperty( this.GetCells( ), propertyName, newPropertyValue );
    }

    protected internal override void Reset( )
    {
      base.Reset( );

      this.Id = -1;
    }

    protected internal virtual void Read( XmlReader xmlReader )
    {
      // Only the exact attribute value "1" counts as hidden; a missing attribute or any other
      // value leaves the element visible. Reading goes through the IsHidden setter, so
      // ValidateCanModify runs here too.
      this.IsHidden = ( xmlReader.GetAttribute( "hidden" ) == "1" );
    }

    protected internal virtual bool CanWrite( )
    {
      // At this level an element needs writing only when it is hidden; derived classes can add
      // more reasons.
      return this.IsHidden;
    }

    protected internal virtual void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( this.IsHidden )
        xmlWriter.WriteAttributeString( "hidden", "1" );
    }

    #endregion

    #region Internal Methods

    internal bool CanAutoFit( )
    {
      // True when the element holds at least one cell.
      return ( this.GetCells( ).ToList( ).Count > 0 );
    }

    public abstract void AutoFit( double minimum, double maximum, int startId, int endId );
    protected internal abstract IEnumerable<Cell> GetCells( );
    protected internal abstract void AddCell( Cell cell );
    protected internal abstract void RemoveCell( Cell cell, bool resetCell = true );

    #endregion Internal Methods
  }
}
