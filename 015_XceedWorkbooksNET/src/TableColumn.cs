/*
 * Models one column of a worksheet table and keeps the column's bottom cell in step with its
 * total-row settings. Setting TotalRowFunction writes one of three things into EndCell: a SUBTOTAL
 * formula over the column, the custom TotalRowFormula, or the TotalRowLabel. The formula and label
 * setters update EndCell only when the current function selects them. Read loads a tableColumn XML
 * element and Write emits one, using two private switch maps to convert between the enum and the
 * attribute strings.
 */
using System;
using System.IO;
using System.Xml;

namespace Xceed.Workbooks.NET
{
    /// <summary> Represents a TableColumn in a Table</summary>
    public class TableColumn
    {
        private TotalRowFunction _totalRowFunction;
        private string _totalRowLabel;
        private string _totalRowFormula;
        /// <summary>
        /// The parent table supplies the table name used in the SUBTOTAL structured reference built
        /// by the TotalRowFunction setter.
        /// </summary>
        private readonly Table m_parentTable;

        internal TableColumn( Table parentTable, Cell startCell, Cell endCell )
        {
            Licenser.VerifyLicense();

            m_parentTable = parentTable;
            this.StartCell = startCell;
            this.EndCell = endCell;
        }

        /// <summary> The Cell used for the end of the range corresponding to the bottom cell of this column.</summary>
        public Cell EndCell
        {
            get;
            internal set;
        }

        /// <summary> The name of the column.</summary>
        public string Name
        {
            get;
            internal set;
        }

        /// <summary> The Cell used for the start of the range corresponding to the top cell of this column.</summary>
        public Cell StartCell
        {
            get;
            internal set;
        }

        /// <summary> The function used for the TotalRow calculation.</summary>
        public TotalRowFunction TotalRowFunction
        {
            get
            {
                return _totalRowFunction;
            }
            set
            {
                // Assigning the current value is a no-op, so EndCell is not rewritten.
                if( _totalRowFunction != value )
                {
                    _totalRowFunction = value;
                    // CustomFormula copies the stored TotalRowFormula, any other non-None function
                    // builds a SUBTOTAL call, and None clears the formula. For example, Sum on
                    // table Table1 and column Amount gives "=SUBTOTAL(" + (int)Sum +
                    // ",Table1[Amount])". A '#' in the name is prefixed with an apostrophe, so a
                    // column named No# becomes Table1[No'#].
                    EndCell.Formula = _totalRowFunction == TotalRowFunction.CustomFormula
                        ? this.TotalRowFormula
                        : _totalRowFunction != TotalRowFunction.None ? "=SUBTOTAL(" + (int)_totalRowFunction + "," + m_parentTable.Name + "[" + this.Name.Replace( "#", "'#" ) + "])" : string.Empty;
                    // The label is shown only when no function is set; otherwise the value is
                    // cleared so the formula alone drives the cell.
                    EndCell.Value = _totalRowFunction == TotalRowFunction.None ? this.TotalRowLabel : null;
                }
            }
        }

        /// <summary> The formula for the TotalRow calculation.</summary>
        public string TotalRowFormula
        {
            get
            {
                return _totalRowFormula;
            }
            set
            {
                if( _totalRowFormula != value )
                {
                    _totalRowFormula = value;
                    // The formula is stored even when the function is not CustomFormula, and it is
                    // applied later if the function switches to CustomFormula.
                    if( _totalRowFunction == TotalRowFunction.CustomFormula )
                        EndCell.Formula = _totalRowFormula;
                }
            }
        }

        /// <summary> Label of the column.</summary>
        public string TotalRowLabel
        {
            get
            {
                return _totalRowLabel;
            }
            set
            {
                if( _totalRowLabel != value )
                {
                    _totalRowLabel = value;
                    // Same rule as the TotalRowFunction setter: the label reaches EndCell only
                    // while the function is None.
                    EndCell.Value = _totalRowFunction == TotalRowFunction.None ? _totalRowLabel : null;
                }
            }
        }

        /// <summary>INTERNAL USE ONLY</summary>
        internal void Read( XmlReader xmlReader )
        {
            var name = xmlReader.GetAttribute( "name" );
            if( !string.IsNullOrEmpty( name ) )
            {
                this.Name = name;
            }

            // The function is read before the label and the formula, so their setters see the
            // chosen function. An unrecognised string throws InvalidDataException.
            var totalRowFunction = xmlReader.GetAttribute( "totalsRowFunction" );
            if( !string.IsNullOrEmpty( totalRowFunction ) )
            {
                this.TotalRowFunction = GetTotalRowFunctionFromString( totalRowFunction );
            }

            var totalRowLabel = xmlReader.GetAttribute( "totalsRowLabel" );
            // A label is ignored when a function is present, which mirrors what Write emits.
            if( !string.IsNullOrEmpty( totalRowLabel ) && this.TotalRowFunction == TotalRowFunction.None )
            {
                this.TotalRowLabel = totalRowLabel;
            }

            // An empty element has no end tag, so reading on would consume the nodes that follow
            // the column.
            if( !xmlReader.IsEmptyElement )
            {
                while( xmlReader.Read() )
                {
                    if( xmlReader.Name.Equals( "totalsRowFormula" ) )
                    {
                        // ReadElementContentAsString leaves the reader on the node after the
                        // formula element. The end-tag test below is therefore a separate check,
                        // so a closing tableColumn that comes right after the formula still stops
                        // the loop.
                        this.TotalRowFormula = xmlReader.ReadElementContentAsString();
                    }

                    if( xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.Equals( "tableColumn" ) )
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>INTERNAL USE ONLY</summary>
        internal void Write( XmlWriter xmlWriter, int columnId )
        {
            if( xmlWriter == null )
            {
                return;
            }

            xmlWriter.WriteStartElement( "tableColumn", Workbook.MainNamespace.NamespaceName );

            // The id comes from the caller and is not stored on the column.
            xmlWriter.WriteAttributeString( "id", columnId.ToString() );

            if( !string.IsNullOrEmpty( this.Name ) )
            {
                xmlWriter.WriteAttributeString( "name", this.Name );
            }

            // None writes only a non-empty label. CustomFormula writes the function attribute and
            // a child formula element only when the formula is non-empty, so an empty custom
            // formula writes neither. Every other function writes just the function attribute.
            if( this.TotalRowFunction == TotalRowFunction.None )
            {
                if( !string.IsNullOrEmpty( this.TotalRowLabel ) )
                {
                    xmlWriter.WriteAttributeString( "totalsRowLabel", this.TotalRowLabel );
                }
            }
            else if( this.TotalRowFunction == TotalRowFunction.CustomFormula )
            {
                if( !string.IsNullOrEmpty( this.TotalRowFormula ) )
                {
                    xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
                    xmlWriter.WriteStartElement( "totalsRowFormula", Workbook.MainNamespace.NamespaceName );
                    xmlWriter.WriteValue( this.TotalRowFormula );
                    xmlWriter.WriteEndElement();
                }
            }
            else
            {
                xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Only the cell is cleared; the stored function, label and formula keep their values.
        /// </summary>
        internal void ClearEndCellContent()
        {
            this.EndCell.Value = null;
            this.EndCell.Formula = null;
        }

        private static TotalRowFunction GetTotalRowFunctionFromString( string input )
        {
            switch( input )
            {
                case "none":
                    return TotalRowFunction.None;
                case "average":
                    return TotalRowFunction.Average;
                case "count":
                    return TotalRowFunction.Count;
                case "countNums":
                    return TotalRowFunction.CountNumbers;
                case "max":
                    return TotalRowFunction.Maximum;
                case "min":
                    return TotalRowFunction.Minimum;
                case "stdDev":
                // Both spellings map to StandardDeviation when read, while Write emits only
                // "stdDev".
                case "sdtDev":
                    return TotalRowFunction.StandardDeviation;
                case "sum":
                    return TotalRowFunction.Sum;
                case "var":
                    return TotalRowFunction.Variance;
                case "custom":
                    return TotalRowFunction.CustomFormula;
                default:
                    // Any other attribute value fails the whole Read call.
                    throw new InvalidDataException( "Unknown tableColumn TotalRowFunction." );
            }
        }

        private static string GetStringFromTotalRowFunction( TotalRowFunction input )
        {
            switch( input )
            {
                case TotalRowFunction.None:
                    return "none";
                case TotalRowFunction.Average:
                    return "average";
                case TotalRowFunction.Count:
                    return "count";
                case TotalRowFunction.CountNumbers:
                    return "countNums";
                case TotalRowFunction.Maximum:
                    return "max";
                case TotalRowFunction.Minimum:
                    return "min";
                case TotalRowFunction.StandardDeviation:
                    return "stdDev";
                case TotalRowFunction.Sum:
                    return "sum";
                case TotalRowFunction.Variance:
                    return "var";
                case TotalRowFunction.CustomFormula:
                    return "custom";
                default:
                    // This is reached only for enum values outside the listed members, such as an
                    // unnamed cast integer.
                    throw new InvalidDataException( "Unknown tableColumn TotalRowFunction." );
            }
        }
    }
}
