/*
 * Holds a validation prompt's title, text and show flag, with value equality over all three fields
 * and a copying Clone that DataValidationError overrides.
 */
using System;

namespace Xceed.Workbooks.NET
{
	public class DataValidationMessage : IEquatable<DataValidationMessage>
	{
		public DataValidationMessage( ) { }

		public DataValidationMessage( string title, string text, bool show = true )
		{
			Show = show;
			Title = title;
			Text = text;
		}

		public bool Show { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }

		/// <summary>
		/// Titles and texts are compared with string ==, so two null titles match.
		/// </summary>
		public bool Equals( DataValidationMessage other )
		{
			return ( other != null
				&& other.Show == Show
				&& other.Title == Title
				&& other.Text == Text );
		}

		public override bool Equals( object obj )
		{
			DataValidationMessage other = obj as DataValidationMessage;
			return other != null && Equals( other );
		}

		public override int GetHashCode( )
		{
			// A null title or text is skipped rather than hashed; Show is always folded in last.
			int result = 17;
			if( Title != null )
			{
				result = ( result * 31 ) + Title.GetHashCode( );
			}
			if( Text != null )
			{
				result = ( result * 31 ) + Text.GetHashCode( );
			}

			result = ( result * 31 ) + Show.GetHashCode( );

			return result;
		}

		public virtual DataValidationMessage Clone( )
		{
			return new DataValidationMessage( Title, Text, Show );
		}
	}
}
