/*
 * Models a contiguous run of worksheet elements addressed by integer Ids, stored as a starting and
 * an ending element. Subclasses turn an Id into an element through GetWorksheetElement and handle
 * border styling through UpdateChildrenBorderStyleProperty. Everything else is derived from the
 * two bound Ids or applied to each element in turn. The constructor sets both bounds through
 * SetElements, and Count, GetElements and the bound checks read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public abstract class LinearRange<T> : StyledRange<T> where T : LinearWorksheetElement
  {
    internal LinearRange( Worksheet worksheet, int startId, int endId )
      : base( worksheet )
    {
      // Reversed input is normalized so the loop in GetElements runs upward; for example (7, 3)
      // becomes elements 3 through 7.
      if( startId > endId )
      {
        int temp = startId;
        startId = endId;
        endId = temp;
      }

      this.SetElements( this.GetWorksheetElement( startId ), this.GetWorksheetElement( endId ) );
    }

    #region Public Properties

    public override int Count
    {
      get
      {
        // The span of Ids is inclusive: a range from 3 to 7 gives 7 - 3 + 1 = 5.
        return this.EndingElement.Id - this.StartingElement.Id + 1;
      }
    }

    public bool IsHidden
    {
      get
      {
        // True only when every element is hidden; a mix of hidden and visible elements reads as
        // false, the same as all visible.
        var first = this.StartingElement.IsHidden;

        if( this.Elements.TrueForAll( element => element.IsHidden == first ) == false )
          return false;

        return first;
      }

      set
      {
        foreach( var element in this.Elements )
        {
          element.IsHidden = value;
        }
      }
    }

    #endregion

    #region Public Methods

    public virtual void AutoFit( double minimum, double maximum, int startId, int endId )
    {
      // Elements whose CanAutoFit returns false are left untouched; startId and endId are passed
      // to each element unchanged.
      foreach( var element in this.Elements )
      {
        if( element.CanAutoFit() )
          element.AutoFit( minimum, maximum, startId, endId );
      }
    }

    public override void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      // The modification check runs before the loop, so it comes ahead of any change to an
      // element.
      this.ValidateCanModify( null );

      foreach( var element in this.Elements )
      {
        element.Clear( clearOptions );
      }
    }

    public override int ReplaceContent( object searchValue, object newValue )
    {
      this.ValidateCanModify( null );

      var replaceCount = 0;

      // Iterates a fresh list from GetElements and sums the replacement counts returned for each
      // element's cells.
      foreach( var element in this.GetElements() )
      {
        replaceCount += HelperFunctions.ReplaceContent( searchValue, newValue, element.GetCells() );
      }

      return replaceCount;
    }

    public override int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      this.ValidateCanModify( null );

      var replaceCount = 0;

      foreach( var element in this.GetElements() )
      {
        replaceCount += HelperFunctions.ReplaceContents( searchValues, newValues, element.GetCells() );
      }

      return replaceCount;
    }

    #endregion

    #region Overrides Methods

    public override bool Equals( object obj )
    {
      // Equality depends only on the bound Ids, not on the worksheet or the element contents.
      var range = obj as LinearRange<T>;
      if( range == null )
        return false;

      if( this.Count != range.Count )
        return false;

      if( this.m_startingElement.Id.Equals( range.StartingElement.Id ) )
        return this.m_endingElement.Id.Equals( range.EndingElement.Id );

      return false;
    }

    public override int GetHashCode()
    {
      // Combines the same values that Equals compares, so equal ranges hash alike; bounds 2 and 4
      // give 3 ^ 2 ^ 4 = 5.
      return this.Count.GetHashCode() ^ this.m_startingElement.Id.GetHashCode() ^ this.m_endingElement.Id.GetHashCode();
    }

    public override string ToString()
    {
      // Produces the bound Ids joined by a colon, e.g. "3:7".
      return this.StartingElement.Id.ToString() + ":" + this.EndingElement.Id.ToString();
    }

    #endregion

    protected internal abstract T GetWorksheetElement( int id );

    protected internal override bool IsStartingBoundElement( T element )
    {
      // Bounds are matched by Id alone, so any element instance with the same Id counts as the
      // bound.
      if( element == null )
        return false;

      return this.StartingElement.Id == element.Id;
    }

    protected internal override bool IsEndingBoundElement( T element )
    {
      if( element == null )
        return false;

      return this.EndingElement.Id == element.Id;
    }

    protected internal override void SetElements( T startWorksheetElement, T endWorksheetElement )
    {
      // Swaps only when both are present and the start has the larger Id; if either is null, both
      // are stored as given.
      if( startWorksheetElement != null && endWorksheetElement != null && this.CompareWorksheetElement( startWorksheetElement, endWorksheetElement ) > 0 )
      {
        this.m_startingElement = endWorksheetElement;
        this.m_endingElement = startWorksheetElement;
      }
      else
      {
        this.m_startingElement = startWorksheetElement;
        this.m_endingElement = endWorksheetElement;
      }

      // Clears m_elements whenever the bounds change, so nothing held for the previous bounds
      // remains.
      this.m_elements = null;
    }

    protected internal override List<T> GetElements()
    {
      var elements = new List<T>();

      // Inclusive loop that yields one element per Id, Count entries in all.
      for( var i = this.StartingElement.Id; i <= this.EndingElement.Id; i++ )
      {
        elements.Add( this.GetWorksheetElement( i ) );
      }

      return elements;
    }

    protected internal override void UpdateChildrenStyleProperty( string propertyName, object newPropertyValue )
    {
      // A null lookup means the property is not a border property. Such a property goes to each
      // element and its cells; border properties go to the subclass.
      if( BorderCollection.GetBorderProperty( propertyName ) == null )
      {
        foreach( var element in this.Elements )
        {
          //do not trigger a CellFormat change if the property is a Border property.
          //CellFormat does not hold border properties, BorderCollection does
          element.SetStyleProperty( propertyName, newPropertyValue );
          HelperFunctions.UpdateCellsStyleProperty( element.GetCells(), propertyName, newPropertyValue );
        }
      }
      else //is a border property.
      {
        this.UpdateChildrenBorderStyleProperty( propertyName, newPropertyValue );
      }
    }

    protected internal abstract void UpdateChildrenBorderStyleProperty( string propertyName, object newPropertyValue );

    /// <summary>
    /// Orders by Id only and dereferences both arguments, which is why SetElements checks for null
    /// first.
    /// </summary>
    protected internal int CompareWorksheetElement( T first, T second )
    {
      if( first.Id < second.Id )
        return -1;

      if( first.Id > second.Id )
        return 1;

      return 0;
    }
  }
}
