/*
 * Copies a two-dimensional array into a worksheet so that element [r, c] lands r rows below and c
 * columns right of the destination cell, whatever IsLinearDataVertical says. Scalars keep their
 * type and other objects become text.
 */
#region NameSpaces

using System;

#endregion NameSpaces

namespace Xceed.Workbooks.NET
{
  internal class TwoDimensionsArrayImporter : BaseImporter
  {
    #region Members

    internal Array m_array;
    
    #endregion Members

    #region Constructor

    internal TwoDimensionsArrayImporter( Array array )
      : base()
    {
      this.m_array = array;
    }

    #endregion Constructor

    #region Internal methods

    internal override int Import( Worksheet worksheet, ImportOptions options )
    {
      int rowId = options.DestinationRowId;
      int columnId = options.DestinationColumnId;

      // The array must have exactly two dimensions: GetLength(1) throws for a one-dimensional
      // array and GetValue(r, c) throws for more dimensions.
      int nbRow = this.m_array.GetLength( 0 );
      int nbColumn = this.m_array.GetLength( 1 );

      int nbRowSet = 0;

      // First, we set the initial column count in worksheet cells cache.
      worksheet.InitialColumnCount = (ushort)nbColumn;

      for( int rowCount = 0; rowCount < nbRow; rowCount++ )
      {
        for( int columnCount = 0; columnCount < nbColumn; columnCount++ )
        {
          worksheet.Cells[ rowId + rowCount, columnId + columnCount ].Value = GetDataToDisplay( m_array.GetValue( rowCount, columnCount ) );
          // Counts cells, not rows, so a 3 by 4 array returns 12.
          nbRowSet++;
        }
      }

      return nbRowSet;
    }

    #endregion Internal methods
  }
}
