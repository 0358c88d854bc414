/*
 * Ordered collection of FtpListingParser objects that turns a whole directory listing into a
 * frozen FtpItemInfoList. ParseListing wraps each parser in a ParserSelector that counts its null
 * results. It feeds every line to all surviving parsers, last added first, and keeps the first
 * usable entry. Once parsing has started, it drops parsers that keep failing. A ParsingListingLine
 * event lets callers accept, reject or fill in each item before it is added.
 */
using System;
using System.Collections;

using Xceed.Utils.Collections;

namespace Xceed.Ftp
{
  public class FtpListingParserList : ListBase
  {
    #region ParserSelector Class

    /// <summary>
    /// Pairs a parser with a running count of the lines it returned null for; nothing ever resets
    /// the count.
    /// </summary>
    private class ParserSelector
    {
      public ParserSelector( FtpListingParser parser )
      {
        if( parser == null )
          throw new ArgumentNullException( "parser" );

        m_parser = parser;
      }

      public FtpItemInfo ParseLine( string line )
      {
        FtpItemInfo entry = m_parser.ParseLine( line );

        // Only null counts as a failure; an Empty entry does not.
        if( entry == null )
          m_failureCount++;

        return entry;
      }

      public int FailureCount
      {
        get
        {
          return m_failureCount;
        }
      }

      private FtpListingParser m_parser;
      private int m_failureCount;
    }

    #endregion

    // Private Fields

    bool m_fixedSize;
    bool m_readOnly;

    // Internal Constructors

    internal FtpListingParserList()
    {
    }

    internal FtpListingParserList( bool fixedSize, bool readOnly )
    {
      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    internal FtpListingParserList( FtpListingParser[] values, bool fixedSize, bool readOnly )
    {
      this.AddRange( values );
      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    internal FtpListingParserList( FtpListingParserList template )
      : base( template )
    {
    }

    // Public Properties

    public override bool IsFixedSize
    {
      get
      {
        return m_fixedSize;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }

    // Public Methods

    public bool Contains( FtpListingParser value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( FtpListingParser value )
    {
      return this.ListIndexOf( value );
    }

    public FtpListingParser this[ int index ]
    {
      get
      {
        return ( FtpListingParser )this.ListGetItem( index );
      }
      set
      {
        this.ListSetItem( index, value );
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, FtpListingParser value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( FtpListingParser value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( FtpListingParser value )
    {
      return this.ListAdd( value );
    }

    public void AddRange( FtpListingParser[] values )
    {
      foreach( FtpListingParser value in values )
      {
        this.Add( value );
      }
    }

    public FtpItemInfoList ParseListing( string[] lines )
    {
      StringList stringList = new StringList( lines, true, true );

      return ParseListing( stringList );
    }

    public FtpItemInfoList ParseListing( StringList lines )
    {
      //The parsers work from the outer most to the innermost.
      ArrayList parsers = new ArrayList();
      // Fresh selectors are built on every call, so failure counts start at zero for each listing.
      foreach( FtpListingParser p in this )
      {
        parsers.Add( new ParserSelector( p ) );
      }

      FtpItemInfoList info = new FtpItemInfoList();
      // Becomes true at the first non-empty entry from any parser, and only after that can parsers
      // be dropped.
      bool started = false;

      // We're going one line beyond the last index to allow the parser to emit the accumultated item that might be pending.
      int linesCount = lines.Count;
      for( int i = 0; i <= linesCount; i++ )
      {
        // The extra final pass hands every parser a null line.
        string line = ( i == linesCount ) ? null : lines[ i ];

        FtpItemInfo item = null;

        // Counting down lets RemoveAt drop the current selector without shifting the ones still to
        // be visited.
        for( int index = parsers.Count - 1; index >= 0; index-- )
        {
          ParserSelector p = ( ParserSelector )parsers[ index ];
          FtpItemInfo entry = p.ParseLine( line );

          if( entry == null )
          {
            // Once started, a parser is dropped on its fifth or later null, counting nulls from
            // before the start too. The last remaining parser is never dropped.
            if( started && ( parsers.Count > 1 ) && ( p.FailureCount > 4 ) )
            {
              p = null;
              parsers.RemoveAt( index );
            }
          }
          else
          {
            if( !entry.IsEmpty )
              started = true;
          }

          // The first non-null entry wins, but an Empty one can still be replaced by a later
          // parser's real entry. When two parsers both match a line, the one later in the list
          // supplies the item.
          if( ( entry != null ) && ( ( item == null ) || item.IsEmpty ) )
            item = entry;
        }

        bool itemValid = ( ( item != null ) && ( !item.IsEmpty ) );

        // A real line that no parser understood gets a blank item, still marked invalid, so an
        // event handler can fill it in and set Valid to accept it.
        if( ( !itemValid ) && ( line != null ) )
          item = new FtpItemInfo();

        // Empty items, and the final null pass with nothing pending, raise no event.
        if( item != null && !item.IsEmpty )
        {
          OnParsingListingLine( item, ( line == null ) ? string.Empty : line, ref itemValid );
        }

        // Only items that are non-empty and still valid after the event reach the result.
        if( itemValid )
          info.Add( item );
      }

      info.Freeze();
      return info;
    }

    public event ParsingListingLineEventHandler ParsingListingLine;

    protected virtual void OnParsingListingLine( FtpItemInfo item, string line, ref bool valid )
    {
      if( ParsingListingLine != null )
      {
        ParsingListingLineEventArgs e = new ParsingListingLineEventArgs( item, line, valid );
        ParsingListingLine( this, e );
        // A handler's change to Valid flows back to the caller through the ref parameter.
        valid = e.Valid;
      }
    }

    // Overrides

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      if( !( value is FtpListingParser ) )
        throw new ArgumentException( "Only FtpListingParser types can be added to an FtpListingParserList.", "value" );
    }
  }
}
