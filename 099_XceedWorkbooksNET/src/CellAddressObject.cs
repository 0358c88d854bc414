/*
 * Parses an A1-style cell reference into zero-based row and column ids and a `$`-free address, and
 * remembers which parts carried a `$` so ToString can put them back. Create checks the text and
 * returns null for anything it cannot split into one letter run and one digit run. The private
 * constructor then reads the absolute flags from the raw text. Update shifts the ids, checks them
 * again and rebuilds Address and ColumnIdString from the numbers. Equality and hashing use only
 * RowId and ColumnId, so references that differ only in `$` markers are equal dictionary keys.
 */
using System;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  internal class CellAddressObject : IEquatable<CellAddressObject>
  {
    /// <summary>
    /// Set once from the raw text; Update uses them to decide whether a part may move, and ToString
    /// uses them to decide where `$` goes back in.
    /// </summary>
    readonly bool m_absoluteColumn;
    readonly bool m_absoluteRow;

    private CellAddressObject( string cellAddress, int rowId, string columnIdString )
    {
      HelperFunctions.ValidateRowID( rowId );

      // The flags must come from the original text, because Address below has its `$` signs
      // stripped.
      bool[] absoluteInfo = ExtractAbsolutesPositions( cellAddress );
      m_absoluteColumn = absoluteInfo[ 0 ];
      m_absoluteRow = absoluteInfo[ 1 ];

      Address = cellAddress.Replace( "$", "" );
      RowId = rowId;
      ColumnIdString = columnIdString;
      ColumnId = CellHelper.ConvertLetterToNumber( columnIdString );
    }

    internal string Address
    {
      get;
      set;
    }

    internal int ColumnId
    {
      get;
      set;
    }

    internal string ColumnIdString
    {
      get;
      set;
    }

    internal int RowId
    {
      get;
      set;
    }

    /// <summary>
    /// Returns null rather than throwing for blank, malformed or unparsable input; the
    /// CellCollection indexers turn that null into an exception.
    /// </summary>
    internal static CellAddressObject Create( string cellAddress )
    {
      if( string.IsNullOrWhiteSpace( cellAddress ) )
        return null;

      string cleanAddress = cellAddress.Replace( "$", "" );

      // Flagging scheme for unusual addresses like 3A2B
      string rowIdResult = "";
      string columnIdResult = "";
      int count = cleanAddress.Length;
      bool rowFinish = false;
      bool colFinish = false;

      // Each character joins the digit run or the letter run. Once one run has ended after the
      // other started, another character of the ended kind rejects the input. So A1 passes, A1B
      // and 3A2B return null, and a digits-first form such as 1A is split into row 1 and column A.
      for( int i = 0; i < count; i++ )
      {
        char character = cleanAddress[ i ];

        if( char.IsDigit( character ) )
        {
          if( colFinish )
            return null;

          rowIdResult += character.ToString();

          if( !rowFinish && !string.IsNullOrEmpty( columnIdResult ) )
            rowFinish = true;
        }
        else
        {
          if( rowFinish )
            return null;

          columnIdResult += character.ToString();
          if( !colFinish && !string.IsNullOrEmpty( rowIdResult ) )
            colFinish = true;
        }
      }

      int rowId;

      // An empty digit run, as in "A", or one too large for int fails here.
      if( !int.TryParse( rowIdResult, out rowId ) )
        return null;

      // Address can only contain letters
      if( string.IsNullOrEmpty( columnIdResult ) ||
          columnIdResult.Any( c => !char.IsLetter(c)))
      {
        return null;
      }

      // The stored RowId is zero-based, so "C5" becomes RowId 4. The raw address, `$` included,
      // goes to the constructor for the absolute flags.
      return new CellAddressObject( cellAddress, rowId - 1, columnIdResult );
    }

    /// <summary>
    /// Applies the offsets, runs the ids through the row and column validation, then rebuilds the
    /// text. For example, RowId 2 with rowIncrement 2 gives RowId 4 and a row part of 5 in Address.
    /// </summary>
    public void Update( int columnIncrement, int rowIncrement, UpdateFormulaInfo info )
    {
      // Absolute parts stay fixed only for copies (type None); every other update type moves them
      // too.
      if( !m_absoluteRow || info.Type != UpdateFormulaInfoType.None )
      {
        RowId = RowId + rowIncrement;
      }

      if( !m_absoluteColumn || info.Type != UpdateFormulaInfoType.None )
      {
        ColumnId = ColumnId + columnIncrement;
      }

      HelperFunctions.ValidateColumnID( ColumnId );
      HelperFunctions.ValidateRowID( RowId );

      ColumnIdString = CellHelper.ConvertNumberToLetter( ColumnId );
      // Turns the zero-based RowId back into the one-based row number shown in the address.
      Address = ColumnIdString + ( RowId + 1 ).ToString();
    }

    /// <summary>
    /// Returns two booleans that indicate if the cellRef contains an absolute position, in order of column then row.
    /// </summary>
    private bool[] ExtractAbsolutesPositions( string cellRef )
    {
      string formularef = cellRef;
      var results = new bool[ 2 ];

      // A `$` counts for whichever part follows it. In "$A$1", index 0 marks the column and index
      // 2 marks the row; a trailing `$` marks nothing.
      for( int i = 0; i < formularef.Length; i++ )
      {
        if( formularef[ i ] == '$' )
        {
          if( i + 1 < formularef.Length ) //bounds check
          {
            if( char.IsLetter( formularef[ i + 1 ] ) )
            {
              results[ 0 ] = true;
            }

            if( char.IsDigit( formularef[ i + 1 ] ) )
            {
              results[ 1 ] = true;
            }
          }
        }
      }

      return results;
    }

    /// <summary>
    /// Rebuilds the `$`-marked form. The column marker goes in front and the row marker goes before
    /// the first digit, so Address "A1" with both flags gives "$A$1".
    /// </summary>
    public override string ToString()
    {
      string cellRef = this.Address;

      if( m_absoluteColumn )
        cellRef = "$" + cellRef;

      if( m_absoluteRow )
      {
        for( int i = 0; i < cellRef.Length; i++ )
        {
          if( char.IsDigit( cellRef[ i ] ) )
          {
            cellRef = cellRef.Substring( 0, i ) + "$" + cellRef.Substring( i );
            break;
          }
        }
      }

      return cellRef;
    }

    #region IEquatable Implemenation for Dictionary access

    /// <summary>
    /// Address text and absolute flags are ignored, so "$A$1" and "A1" compare equal. GetHashCode
    /// below mixes the same two ids so it agrees with this.
    /// </summary>
    public bool Equals( CellAddressObject other )
    {
      return other != null && ( other.RowId == this.RowId ) && ( other.ColumnId == this.ColumnId );
    }

    public override bool Equals( object obj )
    {
      var item = obj as CellAddressObject;

      return item != null && this.Equals( item );
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        hash = hash * 31 + this.RowId.GetHashCode();
        return hash * 31 + this.ColumnId.GetHashCode();
      }
    }

    #endregion
  }
}
