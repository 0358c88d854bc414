namespace Xceed.Pdf.Utils.RTF.Keywords
{
  /// <summary>
  /// DestinationKeyword represents an RTF keyword that requires
  /// the RTFEngine to stop processing characters.
  /// 
  /// An example of this might be that we've found the header of the
  /// document and it is not one of the specific header keywords we're
  /// specifically trying to set.  Then in this case, we want the RTF Engine
  /// to stop processing characters until we've gotten past the all of the
  /// header rtf and words can be displayed again.
  /// </summary>
  internal class DestinationKeyword : Keyword
  {
    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal DestinationKeyword( int symbol, Target target )
    {
      // A destination keyword carries only its symbol and target; the symbol is the value that
      // would go into State.Destination.
      _symbol = symbol;
      _target = target;
    }

  } // DestinationKeyword


  /// <summary>
  /// FlagKeyword represents an RTF keyword that simply "turns on/off" a flag.
  /// </summary>
  internal class FlagKeyword : Keyword
  {
    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal FlagKeyword( int symbol, Target target )
    {
      _symbol = symbol;
      _target = target;
    }


  } // FlagKeyword

  /// <summary>
  /// Keyword is the base class for all RTF keywords to derive from.
  /// </summary>
  internal class Keyword
  {
    /// <summary>
    /// Protected so that derived keyword constructors can set the symbol and target fields
    /// directly.
    /// </summary>
    protected int _symbol;
    protected Target _target;

    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    internal Keyword()
    {
      // Symbol 0 matches no code in Symbols, so a keyword built with this constructor looks up
      // nothing until Symbol is assigned.
      _symbol = 0;
      _target = Target.Default;
    }

    /// <summary>
    /// The symbol for this keyword.  This symbol is used to look up this keyword.
    /// </summary>
    internal int Symbol
    {
      get
      {
        return _symbol;
      }

      set
      {
        _symbol = value;
      }
    }

    internal Target Target
    {
      get
      {
        return _target;
      }

      set
      {
        _target = value;
      }
    }


  } // Keyword

  /// <summary>
  /// SymbolKeyword represents an RTF keyword that must simply append character
  /// text to the StringBuffer using that character strings value.  An example of
  /// this is the reverse solidus 'rquote' keyword.  When you reach a keyword like
  /// this append the right quotation character value to the StringBuffer.
  /// </summary>
  internal class SymbolKeyword : Keyword
  {
    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal SymbolKeyword( int symbol, Target target )
    {
      _symbol = symbol;
      _target = target;
    }

  } // SymbolKeyword

  /// <summary>
  /// ToggleKeyword represents an RTF keyword that must simply "turns on/off" a character or 
  /// paragraph property. An example of this is the bold keyword.
  /// </summary>
  internal class ToggleKeyword : Keyword
  {
    private bool _active;

    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal ToggleKeyword( int symbol, Target target )
      : this( symbol, target, false )
    {
    }

    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal ToggleKeyword( int symbol, Target target, bool active )
    {
      // Active defaults to false through the shorter constructor, so a toggle is off unless it is
      // built with true.
      _symbol = symbol;
      _target = target;
      _active = active;
    }

    /// <summary>
    /// Current action of..whether we are turning an action flag on or off.
    /// </summary>
    internal bool Active
    {
      get
      {
        return _active;
      }

      set
      {
        _active = value;
      }
    }

  } // ToggleKeyword

  /// <summary>
  /// ValueKeyword represents an RTF keyword that must simply "set" a property to
  /// a value. An example of this is the paper width keyword.
  /// </summary>
  internal class ValueKeyword : Keyword
  {
    private int _value;

    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal ValueKeyword( int symbol, Target target )
    {
      // A value keyword built without a value starts at 0.
      InitData( symbol, target, 0 );
    }

    /// <summary>
    /// Initializes internal keyword data.
    /// </summary>
    /// <param name="symbol">The symbol that this keyword represents.</param>
    /// <param name="target">The area to target, whether an RTF state change or
    /// and RTF document info.
    /// </param>
    internal ValueKeyword( int symbol, Target target, int value )
    {
      InitData( symbol, target, value );
    }

    private void InitData( int symbol, Target target, int value )
    {
      _symbol = symbol;
      _target = target;
      _value = value;
    }

    /// <summary>
    /// Value of the keyword.
    /// </summary>
    internal int Value
    {
      get
      {
        return _value;
      }

      set
      {
        _value = value;
      }
    }

  } // ValueKeyword
}
