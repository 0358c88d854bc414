/*
 * Writes a DateTime as a PDF date string: "D:" followed by year, month, day, hour, minute and
 * second, each zero-padded, with no time-zone part. When the output stream has an encryptor, the
 * text is RC4-encrypted and written as a hex string in angle brackets. Otherwise it is written as
 * a literal string in parentheses.
 */
using System;

using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Encryption;

namespace Xceed.Pdf.Atoms
{
  internal class Date : Atom
  {
    /// <summary>
    /// Uses the local current time from DateTime.Now.
    /// </summary>
    internal Date() : this( DateTime.Now )
    {
    }

    internal Date( DateTime value ) : base()
    {
      _value = value;
    }

    #region Internal Properties

    internal DateTime Value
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

    /// <summary>
    /// The encrypted path builds the plain text in a separate OutputStream so it can be encrypted
    /// as one buffer with the encryptor's key. The stream is switched to Hex only while the
    /// encrypted bytes are written and is set to Default before the closing bracket. Month 3
    /// becomes "03", and a single-digit hour gets a leading zero.
    /// </summary>
    internal override void Write( IOutputStream stream )
    {
      Encryptor encryptor = stream.Encryptor;
      if( encryptor != null )
      {
        stream.Write( "<" );
        stream.Format = StreamFormat.Hex;

        RC4Encryptor rc4Encryptor = encryptor.RC4Encryptor;

        OutputStream unencryptedStream = new OutputStream();
        unencryptedStream.Write( "D:" );

        string temp;

        temp = _value.Year.ToString( "0000" );
        unencryptedStream.Write( temp );
        temp = _value.Month.ToString( "00" );
        unencryptedStream.Write( temp );
        temp = _value.Day.ToString( "00" );
        unencryptedStream.Write( temp );

        temp = _value.Hour.ToString( "00" );
        unencryptedStream.Write( temp );
        temp = _value.Minute.ToString( "00" );
        unencryptedStream.Write( temp );
        temp = _value.Second.ToString( "00" );
        unencryptedStream.Write( temp );

        Byte[] encrypted = rc4Encryptor.Encrypt( unencryptedStream.Buffer, unencryptedStream.Size,
          encryptor.Key, Encryptor.KeyLength );

        stream.Write( encrypted );
        stream.Format = StreamFormat.Default;
        stream.Write( ">" );
      }
      else
      {
        stream.Write( "(D:" );

        string temp;

        temp = _value.Year.ToString( "0000" );
        stream.Write( temp );
        temp = _value.Month.ToString( "00" );
        stream.Write( temp );
        temp = _value.Day.ToString( "00" );
        stream.Write( temp );

        temp = _value.Hour.ToString( "00" );
        stream.Write( temp );
        temp = _value.Minute.ToString( "00" );
        stream.Write( temp );
        temp = _value.Second.ToString( "00" );
        stream.Write( temp );

        stream.Write( ")" );
      }
    }

    #endregion

    #region Private Members

    private DateTime _value;

    #endregion
  }
}
