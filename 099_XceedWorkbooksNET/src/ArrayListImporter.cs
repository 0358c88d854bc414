#region NameSpaces

using System;
using System.Collections;

#endregion NameSpaces

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Writes each ArrayList item to one cell, advancing down a column or along a row according to
  /// IsLinearDataVertical.
  /// </summary>
  internal class ArrayListImporter : BaseImporter
  {
    #region Members

    private ArrayList m_arrayList;

    #endregion Members

    #region Constructor

    internal ArrayListImporter( ArrayList arrayList )
      : base()
    {
      m_arrayList = arrayList;
    }

    #endregion Constructor

    #region Private methods

    /// <summary>
    /// Returns the number of items written, which equals the number of cells set in either
    /// direction.
    /// </summary>
    internal override int Import( Worksheet worksheet, ImportOptions options )
    {
      int rowId = options.DestinationRowId;
      int columnId = options.DestinationColumnId;

      int nbRowSet = 0;

      // First, we set the initial column count in worksheet cells cache.
      if( !options.IsLinearDataVertical )
        worksheet.InitialColumnCount = (ushort)m_arrayList.Count;

      // We loop in the ArrayList items to set their value in cells.
      foreach( object item in m_arrayList )
      {
        // A null item has no type and is stored as a null value.
        Type itemType = ( item != null ) ? item.GetType( ) : null;
        // Value types and strings are stored as-is; any other object is stored as its ToString
        // text.
        bool isValueType = ( item == null ) || ( itemType.IsValueType || ( itemType == typeof( System.String ) ) );

        worksheet.Cells[ rowId, columnId ].Value = isValueType ? item : item.ToString( );
        nbRowSet++;

        if( options.IsLinearDataVertical )
          rowId++;
        else
          columnId++;
      }

      return nbRowSet;
    }

    #endregion Private methods
  }
}
