using System;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents a linear range of columns available in a worksheet.
  /// </summary>
  ///
  public class ColumnRange : LinearRange<Column>
  {
    internal ColumnRange( Worksheet worksheet, int startColumnId, int endColumnId )
      : base( worksheet, startColumnId, endColumnId )
    {

    }

    /// <summary>
    /// Gets or sets a value representing the width of the columns in this range. If the columns don't all have the same width, the getter will return zero.
    /// The valid range is 0 through 255. Setting this property to zero will hide the columns in this range.
    /// </summary>
    public double Width
    {
      // An empty Elements list passes TrueForAll, so the getter returns the first column's width
      // instead of 0.
      get
      {
        // If all columns of this range has the same width, the info is fine,
        // otherwise return 0.

        var firstWidth = this.StartingElement.Width;

        if( !this.Elements.TrueForAll( column => column.Width == firstWidth ) )
        {
          return 0;
        }

        return firstWidth;
      }
      // No range check is done here; each Column's Width setter receives the value as given.
      set
      {
        foreach( Column column in this.Elements )
        {
          column.Width = value;
        }
      }
    }

    /// <summary>
    /// Row ids default to 0 through 1048575, which covers every row of a sheet.
    /// </summary>
    public override void AutoFit( double minimumWidth = 0, double maximumWidth = 255d, int startRowId = 0, int endRowId = 1048575 )
    {
      base.AutoFit( minimumWidth, maximumWidth, startRowId, endRowId );
    }

    protected internal override Column GetWorksheetElement( string address )
    {
      return this.Worksheet.Columns[ address ];
    }

    protected internal override Column GetWorksheetElement( int id )
    {
      return this.Worksheet.Columns[ id ];
    }

    /// <summary>
    /// Left and Right borders apply only to the range's outer edge columns. Horizontal and diagonal
    /// borders apply to every column. The cells of every column are always updated, whichever
    /// branch runs.
    /// </summary>
    protected internal override void UpdateChildrenBorderStyleProperty( string propertyName, object newPropertyValue )
    {
      Tuple<BorderType, string> borderProperty = BorderCollection.GetBorderProperty( propertyName );

      // An unknown property name throws here, so no column is partly updated.
      if( borderProperty == null )
        throw new System.IO.InvalidDataException( "Can't get border property to update borders in ColumnRange " + this.ToString( ) + "." );

      BorderType borderType = borderProperty.Item1;

      Point startingPoint = new Point( this.StartingElement.Id, 0 );
      Point endingPoint = new Point( this.EndingElement.Id, Xceed.Workbooks.NET.Row.MaxRowCount );

      foreach( Column column in this.Elements )
      {
        if( ( borderType == BorderType.Left && column.Id == this.StartingElement.Id ) ||
          ( borderType == BorderType.Right && column.Id == this.EndingElement.Id ) ||
          ( borderType == BorderType.Horizontal ||
          borderType == BorderType.Vertical ||
          borderType == BorderType.DiagonalDown ||
          borderType == BorderType.DiagonalUp ) )
        {
          // An inner vertical border becomes the Right border of every column except the last and
          // the Left border of every column except the first. For columns 3 to 5, column 3 gets
          // Right, column 4 gets both, and column 5 gets Left.
          if( borderType == BorderType.Vertical )
          {
            if( column.Id != this.EndingElement.Id )
            {
              var propertyRightName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Right );
              column.SetStyleProperty( propertyRightName, newPropertyValue );
            }

            if( column.Id != this.StartingElement.Id )
            {
              var propertyLeftName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Left );
              column.SetStyleProperty( propertyLeftName, newPropertyValue );
            }
          }
          else
            column.SetStyleProperty( propertyName, newPropertyValue );
        }

        HelperFunctions.UpdateCellsStyleBorderProperty( column.GetCells(), startingPoint, endingPoint, propertyName, newPropertyValue );
      }
    }
  }
}
