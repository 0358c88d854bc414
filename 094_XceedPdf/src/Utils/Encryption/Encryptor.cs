using System;

using Xceed.Pdf.Utils.Encryption;

namespace Xceed.Pdf.Utils
{
  /// <summary>
  /// Keys of the standard security handler, revision 2 (40-bit RC4): the master key made by
  /// Encrypt.CreateKeys, and the key of the object being written, made by UpdateKey.
  /// </summary>
  public class Encryptor
  {
    /// <summary>
    /// Bytes of the master key (40 bits).
    /// </summary>
    internal const int MasterKeyLength = 5;

    /// <summary>
    /// Bytes of an object key: the master key plus three bytes of object number and two of
    /// generation.
    /// </summary>
    internal const int KeyLength = MasterKeyLength + 5;

    internal Encryptor()
    {
      _md5 = new MD5();
      _rc4 = new RC4Encryptor();
      _masterKey = new byte[ MasterKeyLength ];
      _key = new byte[ KeyLength ];
      _ownerKey = null;
      _userKey = null;
    }

    internal MD5 MD5
    {
      get
      {
        return _md5;
      }
    }

    internal RC4Encryptor RC4Encryptor
    {
      get
      {
        return _rc4;
      }
    }

    internal byte[] MasterKey
    {
      get
      {
        return _masterKey;
      }
    }

    internal byte[] Key
    {
      get
      {
        return _key;
      }
    }

    internal byte[] OwnerKey
    {
      get
      {
        return _ownerKey;
      }
      set
      {
        _ownerKey = value;
      }
    }

    internal byte[] UserKey
    {
      get
      {
        return _userKey;
      }
      set
      {
        _userKey = value;
      }
    }

    internal void UpdateKey( int id, int generationId )
    {
      byte[] input = new byte[ MasterKeyLength + 5 ];

      System.Array.Copy( _masterKey, 0, input, 0, MasterKeyLength );
      input[ MasterKeyLength ] = ( byte )id;
      input[ MasterKeyLength + 1 ] = ( byte )( id >> 8 );
      input[ MasterKeyLength + 2 ] = ( byte )( id >> 16 );
      input[ MasterKeyLength + 3 ] = ( byte )generationId;
      input[ MasterKeyLength + 4 ] = ( byte )( generationId >> 8 );

      byte[] hash = _md5.ComputeHash( input );

      System.Array.Copy( hash, 0, _key, 0, KeyLength );
    }

    private MD5 _md5;
    private RC4Encryptor _rc4;
    private byte[] _masterKey;
    private byte[] _key;
    private byte[] _ownerKey;
    private byte[] _userKey;
  }
}

namespace Xceed.Pdf.Utils.Encryption
{
  internal class MD5
  {
    internal MD5()
    {
    }

    internal byte[] ComputeHash( byte[] buffer )
    {
      return ComputeHash( buffer, 0, buffer.Length );
    }

    internal byte[] ComputeHash( byte[] buffer, int offset, int size )
    {
      using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
      {
        return md5.ComputeHash( buffer, offset, size );
      }
    }
  }

  /// <summary>
  /// RC4 with the first keyLength bytes of the key; returns a new array.
  /// </summary>
  internal class RC4Encryptor
  {
    internal RC4Encryptor()
    {
    }

    internal byte[] Encrypt( byte[] buffer, byte[] key, int keyLength )
    {
      return Encrypt( buffer, buffer.Length, key, keyLength );
    }

    internal byte[] Encrypt( byte[] buffer, int size, byte[] key, int keyLength )
    {
      byte[] s = new byte[ 256 ];
      byte[] result = new byte[ size ];

      for( int i = 0; i < 256; i++ )
        s[ i ] = ( byte )i;

      for( int i = 0, j = 0; i < 256; i++ )
      {
        j = ( j + s[ i ] + key[ i % keyLength ] ) & 0xFF;

        byte t = s[ i ];
        s[ i ] = s[ j ];
        s[ j ] = t;
      }

      for( int n = 0, i = 0, j = 0; n < size; n++ )
      {
        i = ( i + 1 ) & 0xFF;
        j = ( j + s[ i ] ) & 0xFF;

        byte t = s[ i ];
        s[ i ] = s[ j ];
        s[ j ] = t;
        result[ n ] = ( byte )( buffer[ n ] ^ s[ ( s[ i ] + s[ j ] ) & 0xFF ] );
      }
      return result;
    }
  }
}
