/*
 * Keeps a worksheet's validation rules in a HashSet, so rules that are equal under
 * DataValidation.Equals are stored once. A list copy of the set is rebuilt lazily for index
 * access. Adding a rule subscribes to its range builder's empty-range event, whose handler drops
 * the rule; Remove and Clear unsubscribe. Read builds each rule from the type and operator
 * attributes before the rule reads its own sqref and formulas, and Write emits all rules with a
 * count attribute.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
	public class DataValidationCollection : WorksheetElement, IEnumerable<DataValidation>
	{
		/// <summary>
		/// Cleared to null on every change and rebuilt on the next index access, in the HashSet's
		/// enumeration order.
		/// </summary>
		private List<DataValidation> m_list; // For easily getting index
		private HashSet<DataValidation> m_dataValidations = new HashSet<DataValidation>( );

		internal DataValidationCollection( Worksheet worksheet ) : base( worksheet )
		{
		}

		public DataValidation this[int index]
		{
			get
			{
				if( m_list == null )
				{
					m_list = m_dataValidations.ToList( );
				}
				return m_list[ index ];
			}
		}

		public void Add( DataValidation dataValidation )
		{
			if( dataValidation != null )
			{
				// For a duplicate, Add returns false, so the handler is not attached twice and the
				// stored instance is kept instead of the new one.
				if( m_dataValidations.Add( dataValidation ) )
				{
					dataValidation.RangeBuilder.OnRangeEmptyEvent += RemoveEmptyDataValidation;
				}
				m_list = null;
			}
		}

		public void Clear( )
		{

			foreach( DataValidation dataValidation in m_dataValidations )
			{
				dataValidation.RangeBuilder.OnRangeEmptyEvent -= RemoveEmptyDataValidation;
			}
			m_dataValidations.Clear( );
			m_list = null;
		}

		public void Remove( DataValidation dataValidation )
		{
			if( dataValidation != null )
			{
				if( m_dataValidations.Contains( dataValidation ) )
				{
					dataValidation.RangeBuilder.OnRangeEmptyEvent -= RemoveEmptyDataValidation;
					m_dataValidations.Remove( dataValidation );
					m_list = null;
				}
			}
		}

		public void RemoveValidationsOnRange( string range )
		{
			if( string.IsNullOrEmpty( range ) )
				return;

			CellAddressObject fromCell;
			CellAddressObject toCell;
			// The range is parsed only to reject unreadable notation; RemoveRange receives the
			// original string.
			ExcelNotationHelper.RangeNotationToCellAdresses( range, out fromCell, out toCell, ':' );
			if( ( fromCell == null ) || ( toCell == null ) )
			{
				return;
			}

			List<DataValidation> changedValidations = new List<DataValidation>( );
			//can't remove element from a hashset while we're iterating thru it, so we store changed validations in separate list
			foreach( DataValidation dataValidation in m_dataValidations )
			{
				if( dataValidation.RangeBuilder.RemoveRange( range ) )
				{
					changedValidations.Add( dataValidation );
				}
			}

			// CheckIfEmpty may raise the empty-range event, whose handler removes the rule from
			// the set, so it runs only after the loop above has finished.
			foreach( DataValidation dataValidation in changedValidations )
			{
				dataValidation.RangeBuilder.CheckIfEmpty( );
			}
		}

		/// <summary>
		/// Collects every worksheet cell whose validation check fails, and returns null rather than
		/// an empty list when none fail.
		/// </summary>
		public List<Cell> GetValidationResults( )
		{
			List<Cell> results = new List<Cell>( );
			foreach( Cell cell in this.Worksheet.Cells )
			{
				{
					if( !cell.GetValidationResult( ) )
					{
						results.Add( cell );
					}
				}
			}
			if( results.Count > 0 )
			{
				return results;
			}
			return null;
		}

		#region Internal Methods

		internal void AddFromCell( DataValidation dataValidation, Cell cell )
		{
			dataValidation.RangeBuilder.Add( cell.Address );
			Add( dataValidation );
		}

		internal void AddFromRange( DataValidation dataValidation, CellRange cellRange )
		{
			dataValidation.RangeBuilder.Add( cellRange.ToString( ) );
			Add( dataValidation );
		}

		/// <summary>
		/// The clones are added through Add, so each gets the empty-range handler.
		/// </summary>
		internal DataValidationCollection Clone( Worksheet worksheet )
		{
			DataValidationCollection result = new DataValidationCollection( worksheet );
			foreach( DataValidation dataValidation in m_dataValidations )
			{
				DataValidation clone = dataValidation.Clone( );
				result.Add( clone );
			}
			return result;
		}

		internal void Read( XmlReader xmlReader )
		{
			while( xmlReader.Read( ) )
			{
				if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "dataValidation" ) )
				{
					string type = xmlReader.GetAttribute( "type" );
					string comparisonTypeString = xmlReader.GetAttribute( "operator" );
					// The operator attribute's first letter is capitalized before Enum.Parse, so
					// "greaterThan" becomes GreaterThan. A missing operator means Between.
					DataComparisonType comparisonType = ( string.IsNullOrEmpty( comparisonTypeString ) ) ? DataComparisonType.Between : (DataComparisonType)( DataComparisonType.Parse( typeof( DataComparisonType ), ( comparisonTypeString[ 0 ].ToString( ).ToUpper( ) + comparisonTypeString.Substring( 1 ) ) ) );
					DataValidation dataValidation = new DataValidation( GetValidationType( type ), comparisonType )
					{
						IgnoreBlank = ( xmlReader.GetAttribute( "allowBlank" ) == "1" ) ? true : false,
						InCellDropdown = ( xmlReader.GetAttribute( "showDropDown" ) == "1" ) ? false : true
					};

					string promptMessage = xmlReader.GetAttribute( "prompt" );
					string promptTitle = xmlReader.GetAttribute( "promptTitle" );
					// An input message is created only when the prompt or its title is non-empty;
					// otherwise InputMessage stays null.
					if( !string.IsNullOrEmpty( promptMessage ) || !string.IsNullOrEmpty( promptTitle ) )
					{
						bool show = ( xmlReader.GetAttribute( "showInputMessage" ) == "1" ) ? true : false;
						dataValidation.SetInputMessage( promptTitle, promptMessage, show );
					}

					string errorMessage = xmlReader.GetAttribute( "error" );
					string errorTitle = xmlReader.GetAttribute( "errorTitle" );
					if( !string.IsNullOrEmpty( errorMessage ) || !string.IsNullOrEmpty( errorTitle ) )
					{
						bool show = ( xmlReader.GetAttribute( "showErrorMessage" ) == "1" ) ? true : false;
						string errorStyleString = xmlReader.GetAttribute( "errorStyle" );
						// Capitalized like the operator; when errorStyle is missing the style
						// defaults to Stop.
						DataValidationErrorStyle errorStyle = ( string.IsNullOrEmpty( errorStyleString ) ) ? DataValidationErrorStyle.Stop : (DataValidationErrorStyle)( DataValidationErrorStyle.Parse( typeof( DataValidationErrorStyle ), ( errorStyleString[ 0 ].ToString( ).ToUpper( ) + errorStyleString.Substring( 1 ) ) ) );
						dataValidation.SetError( errorTitle, errorMessage, errorStyle, show );
					}

					// The rule's Read consumes through its own end element, so this loop resumes
					// after that rule.
					dataValidation.Read( xmlReader );
					Add( dataValidation );
				}

				if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "dataValidations" ) )
				{
					break;
				}
			}
		}

		internal void Write( XmlWriter xmlWriter )
		{
			if( Count( ) > 0 )
			{
				xmlWriter.WriteStartElement( "dataValidations" );
				// count is the number of distinct rules in the set.
				xmlWriter.WriteAttributeString( "count", Count( ).ToString( ) );
				foreach( DataValidation dataValidation in this )
				{
					dataValidation.Write( xmlWriter );
				}
				xmlWriter.WriteEndElement( );
			}
		}

		#endregion

		#region Private Methods

		private void RemoveEmptyDataValidation( object sender, System.EventArgs e )
		{
			// Finds the rule whose range builder raised the event by reference comparison, then
			// invalidates the index cache.
			m_dataValidations.Remove( m_dataValidations.First( validation => validation.RangeBuilder == (ExcelRangeBuilder)sender ) );
			m_list = null;
		}

		/// <summary>
		/// Case-sensitive inverse of the type names Write produces; a missing or unknown type
		/// becomes AnyValue.
		/// </summary>
		private ValidationType GetValidationType( string type )
		{
			if( string.IsNullOrEmpty( type ) )
			{
				return ValidationType.AnyValue;
			}
			switch( type )
			{
				case ( "whole" ):
				{
					return ValidationType.WholeNumber;
				}
				case ( "decimal" ):
				{
					return ValidationType.Decimal;
				}
				case ( "list" ):
				{
					return ValidationType.List;
				}
				case ( "date" ):
				{
					return ValidationType.Date;
				}
				case ( "time" ):
				{
					return ValidationType.Time;
				}
				case ( "textLength" ):
				{
					return ValidationType.TextLength;
				}
				case ( "custom" ):
				{
					return ValidationType.Custom;
				}
				default:
				{
					return ValidationType.AnyValue;
				}
			}
		}
		#endregion

		#region IEnumerable<DataValidation> Members

		public IEnumerator<DataValidation> GetEnumerator( )
		{
			return m_dataValidations.GetEnumerator( );
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator( )
		{
			return GetEnumerator( );
		}

		#endregion

		public int Count( )
		{
			return m_dataValidations.Count;
		}
	}
}
