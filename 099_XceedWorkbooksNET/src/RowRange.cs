/*
 * Treats a contiguous block of worksheet rows as one unit for height, auto-fit and border styling.
 * Height reads one shared value from the rows, or 0 when they differ, and writes the same value to
 * every row. Row lookups map either a one-based textual address or an index into the worksheet's
 * Rows collection. Border changes are spread over the rows by border type, and the same change is
 * then passed to each row's cells within the range's bounds.
 */
using System;
using System.IO;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class RowRange : LinearRange<Row>
  {
    internal RowRange( Worksheet worksheet, int startRowId, int endRowId )
      : base( worksheet, startRowId, endRowId )
    {
    }

    public double Height
    {
      get
      {
        // The first row decides which comparison is used: whether heights are set at all, or the
        // actual height values.
        bool isFirstHeightSet = StartingElement.HeightIsSet;

        if( isFirstHeightSet == false )
        {
          // With the first row unset, a single row that has a height set makes the result 0.
          if( !Elements.TrueForAll( delegate ( Row row )
          {
            return ( row.HeightIsSet == isFirstHeightSet );
          } ) )
          {
            //multiple values
            return 0;
          }

          // All rows unset share the default height, so that default is reported rather than 0.
          return Row.DefaultRowHeight;
        }

        double firstHeight = StartingElement.Height;

        // Heights are compared with exact double equality, so 15 and 15.0001 count as different
        // and give 0.
        if( !Elements.TrueForAll( delegate ( Row row )
        {
          return ( row.Height == firstHeight );
        } ) )
        {
          //multiple values
          return 0;
        }

        return firstHeight;
      }

      set
      {
        // Assigning 0 here sets every row to 0, even though 0 is also what the getter returns for
        // mixed heights.
        foreach( Row row in Elements )
        {
          row.Height = value;
        }
      }
    }


    public override void AutoFit( double minimumHeight = 0, double maximumHeight = 409, int startColumnId = 0, int endColumnId = 16384 )
    {
      base.AutoFit( minimumHeight, maximumHeight, startColumnId, endColumnId );
    }

    public void AutoFit( double minimumHeight = 0, double maximumHeight = 409, string startColumnId = "A", string endColumnId = "XFD" )
    {
      // Both letter bounds are converted and then sent to the integer overload, which forwards to
      // the base implementation.
      int startColId = CellHelper.ConvertLetterToNumber( startColumnId );
      int endColId = CellHelper.ConvertLetterToNumber( endColumnId );
      this.AutoFit( minimumHeight, maximumHeight, startColId, endColId );
    }

    protected internal override Row GetWorksheetElement( string address )
    {
      // Addresses are one-based while the index is not, so "5" resolves to Rows[4]. Non-numeric
      // text makes int.Parse throw.
      return this.Worksheet.Rows[ int.Parse( address ) - 1 ];
    }

    protected internal override Row GetWorksheetElement( int id )
    {
      return this.Worksheet.Rows[ id ];
    }

    protected internal override void UpdateChildrenBorderStyleProperty( string propertyName, object newPropertyValue )
    {
      Tuple<BorderType, string> borderProperty = BorderCollection.GetBorderProperty( propertyName );

      //if this method is called we always should find a attribute
      if( borderProperty == null )
      {
        throw new InvalidDataException( "Can't get border property to update borders in RowRange " + this.ToString() + "." );
      }

      BorderType borderType = borderProperty.Item1;
      // The corners span every column from 0 to Column.MaxColumnCount and the range's first to
      // last row ids.
      Point topLeft = new Point( 0, this.StartingElement.Id );
      Point bottomRight = new Point( ( int )Column.MaxColumnCount, this.EndingElement.Id );
      foreach( Row row in Elements )
      {
        bool applyProp = false;

        // Within a row range, a Top border belongs only to the first row and a Bottom border only
        // to the last row.
        if( borderType == BorderType.Top && ( row.Id == this.StartingElement.Id ) )
        {
          //only the first row
          applyProp = true;
        }

        if( borderType == BorderType.Bottom && ( row.Id == this.EndingElement.Id ) )
        {
          //only the last row
          applyProp = true;
        }

        // Border types not handled here, such as Left or Right, leave applyProp false, but the
        // cells are still updated below.
        if( borderType == BorderType.Horizontal || borderType == BorderType.Vertical
          || borderType == BorderType.DiagonalDown || borderType == BorderType.DiagonalUp )
        {
          //border applies to whole range
          applyProp = true;
        }

        if( applyProp == true )
        {
          if( borderType == BorderType.Horizontal )
          {
            // A Horizontal border becomes inner edges. Over three rows, the first gets Bottom, the
            // middle gets Top and Bottom, and the last gets Top.
            if( row.Id != this.EndingElement.Id )
            {
              //modify the name of the property
              string modifiedPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Bottom );
              row.SetStyleProperty( modifiedPropertyName, newPropertyValue );
            }

            if( row.Id != this.StartingElement.Id )
            {
              //modify the name of the property
              string modifiedPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Top );
              row.SetStyleProperty( modifiedPropertyName, newPropertyValue );
            }
          }
          else
          {
            row.SetStyleProperty( propertyName, newPropertyValue );
          }
        }

        //update borders for cells that are in the row range
        HelperFunctions.UpdateCellsStyleBorderProperty( row.GetCells(), topLeft, bottomRight, propertyName, newPropertyValue );
      }
    }
  }
}
