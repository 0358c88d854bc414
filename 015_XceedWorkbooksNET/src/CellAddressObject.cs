/*
 * Parses an address such as "B12" into a zero-based row id, the column letters and the column
 * number computed from those letters. Create returns null for anything it can't parse instead of
 * throwing.
 */
using System.Linq;

namespace Xceed.Workbooks.NET
{
    class CellAddressObject
    {
        internal string Address { get; set; }
        internal int ColumnId { get; set; }
        internal string ColumnIdString { get; set; }
        internal int RowId { get; set; }

        private CellAddressObject(string cellAddress, int rowId, string columnIdString)
        {
            Address = cellAddress;
            RowId = rowId;
            ColumnIdString = columnIdString;
            ColumnId = HelperFunctions.ConvertLetterToNumber(columnIdString);
        }

        internal static CellAddressObject Create(string cellAddress)
        {
            if(string.IsNullOrWhiteSpace(cellAddress))
                return null;
            string rowIdString = "";
            string columnIdString = "";
            int addressLenght = cellAddress.Length;
            bool rowIdFinish = false;
            bool columnIdStart = false;
            // The address may hold one run of digits and one run of other characters; a third run
            // returns null, for example "A1B" or "1A2".
            for(int index = 0; index < addressLenght; ++index)
            {
                char cellAddressChar = cellAddress[index];
                if(char.IsDigit(cellAddressChar))
                {
                    if(columnIdStart)
                        return null;
                    rowIdString += cellAddressChar;
                    if(!rowIdFinish && !string.IsNullOrEmpty(columnIdString))
                        rowIdFinish = true;
                    continue;
                }
                if(rowIdFinish)
                    return null;
                columnIdString += cellAddressChar;
                if(!columnIdStart && !string.IsNullOrEmpty(rowIdString))
                    columnIdStart = true;
            }
            int rowId;
            // An empty, unparsable, overflowing or zero row part returns null, so "A" and "A0"
            // fail; "B12" gives row id 11.
            if(!int.TryParse(rowIdString, out rowId) || rowId < 1)
                return null;
            if(!string.IsNullOrEmpty(columnIdString))
            {
                // The column part must contain letters only, so "$B12" returns null; an empty
                // column part is allowed.
                if(columnIdString.Any(c => !char.IsLetter(c)))
                    return null;
            }
            return new CellAddressObject(cellAddress, rowId - 1, columnIdString);
        }
    }
}
