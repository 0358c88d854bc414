/*
 * Wraps a bool as a PDF boolean atom; Write hands the value to the stream's bool overload, so the
 * text written is whatever that overload produces.
 */
using System;

using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Atoms
{
  internal class Boolean : Atom
  {
    internal Boolean() : this( false )
    {
    }

    internal Boolean( bool value ) : base()
    {
      _value = value;
    }

    #region Internal Properties

    internal bool Value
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

    #endregion

    #region Internal Methods

    internal override void Write( IOutputStream stream )
    {
      stream.Write( _value );
    }

    #endregion

    #region Private Members

    private bool _value;

    #endregion
  }
}
