/*
 * A line of text built from units such as words and separators, with a settable indent, active
 * width, active count and wrapped flag. GetTexts pulls the words' text out in order.
 */
using System.Collections.Generic;

namespace Xceed.Pdf.Layout.Text.Blocks
{
  public class Line : Block
  {
    private UnitCollection _units;
    private float _indent;
    private float _activeWidth;
    private int _activeCount;
    private bool _wrapped;

    internal Line()
    {
      _units = new UnitCollection();
      _indent = 0;
      _activeWidth = 0;
      _activeCount = 0;
      _wrapped = false;
    }



    #region Internal Properties

    internal UnitCollection Units
    {
      get
      {
        return _units;
      }
    }

    internal float Indent
    {
      get
      {
        return _indent;
      }

      set
      {
        _indent = value;
      }
    }

    internal float ActiveWidth
    {
      get
      {
        return _activeWidth;
      }

      set
      {
        _activeWidth = value;
      }
    }

    internal int ActiveCount
    {
      get
      {
        return _activeCount;
      }

      set
      {
        _activeCount = value;
      }
    }

    internal bool Wrapped
    {
      get
      {
        return _wrapped;
      }

      set
      {
        _wrapped = value;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Only Word units contribute, one string per word, taken from that word's first brick.
    /// Separators add nothing, and a word whose text spans several bricks yields only its first
    /// brick's text. A line with no words gives an empty list.
    /// </summary>
    public List<string> GetTexts()
    {
      List<string> lines = new List<string>();

      if( Units == null )
        return lines;

      for( int i = 0; i < Units.Size; i++ )
      {
        Word word = Units[ i ] as Word;
        if( word != null )
          lines.Add( word.Bricks[ 0 ].Text.ToString() );
      }

      return lines;
    }

    #endregion
  }
}
