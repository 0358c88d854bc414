using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Rich text: a list of runs, each a text with its own font. Two lists are equal when their runs
  /// are equal in order, so one shared string serves equal texts.
  /// </summary>
  public class FormattedTextList : List<FormattedText>
  {
    public FormattedTextList()
    {
    }

    public FormattedTextList( IEnumerable<FormattedText> formattedTexts )
      : base( formattedTexts )
    {
    }

    public string Text
    {
      get { return string.Concat( this.Select( formattedText => formattedText.Text ) ); }
    }

    /// <summary>
    /// A new list where the characters from startingIndex over length (0: to the end) get
    /// newTextFont; runs are split where the range starts and ends.
    /// </summary>
    public FormattedTextList FormatText( Font newTextFont, int startingIndex, int length = 0 )
    {
      var textLength = this.Text.Length;
      if( startingIndex < 0 || startingIndex > textLength )
        throw new ArgumentOutOfRangeException( "startingIndex" );
      if( length < 0 || startingIndex + length > textLength )
        throw new ArgumentOutOfRangeException( "length" );

      var endIndex = ( length == 0 ) ? textLength : startingIndex + length;
      var result = new FormattedTextList();
      var position = 0;

      foreach( var formattedText in this )
      {
        var text = formattedText.Text ?? string.Empty;
        var runStart = position;
        var runEnd = position + text.Length;
        position = runEnd;

        var start = Math.Max( runStart, startingIndex );
        var end = Math.Min( runEnd, endIndex );
        if( start >= end )
        {
          result.Add( formattedText.Clone() );
          continue;
        }

        if( start > runStart )
          result.Add( new FormattedText( text.Substring( 0, start - runStart ), formattedText.Font ) );

        result.Add( new FormattedText( text.Substring( start - runStart, end - start ), newTextFont ) );

        if( end < runEnd )
          result.Add( new FormattedText( text.Substring( end - runStart ), formattedText.Font ) );
      }

      return result;
    }

    public override bool Equals( object obj )
    {
      var other = obj as FormattedTextList;
      if( other == null || other.Count != this.Count )
        return false;

      for( int i = 0; i < this.Count; i++ )
      {
        if( !object.Equals( this[ i ], other[ i ] ) )
          return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      var hash = 17;
      foreach( var formattedText in this )
      {
        hash = hash * 31 + ( ( formattedText != null ) ? formattedText.GetHashCode() : 0 );
      }
      return hash;
    }
  }
}
