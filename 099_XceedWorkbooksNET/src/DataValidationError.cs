/*
 * Extends a validation message with an error style, which defaults to Stop and takes part in
 * equality, hashing and cloning.
 */
using System;

namespace Xceed.Workbooks.NET
{
	public class DataValidationError : DataValidationMessage, IEquatable<DataValidationError>
	{
		public DataValidationError( ) { }

		public DataValidationError( string title, string text, DataValidationErrorStyle style = DataValidationErrorStyle.Stop, bool show = true ) : base( title, text, show )
		{
			Style = style;
		}

		public DataValidationErrorStyle Style { get; set; }

		public bool Equals( DataValidationError other )
		{
			return ( other != null
				&& other.Show == Show
				&& other.Title == Title
				&& other.Text == Text
				&& other.Style == Style );
		}

		public override bool Equals( object obj )
		{
			DataValidationError other = obj as DataValidationError;
			return other != null && Equals( other );
		}

		public override int GetHashCode( )
		{
			// Folds the style into the message hash: base hash times 31 plus the style's hash.
			return ( ( base.GetHashCode( ) * 31 ) + Style.GetHashCode( ) );
		}

		/// <summary>
		/// Typed as the base class for the override, so callers such as DataValidation.Clone cast
		/// the result back.
		/// </summary>
		public override DataValidationMessage Clone( )
		{
			return new DataValidationError( Title, Text, Style, Show );
		}
	}
}
