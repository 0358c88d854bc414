using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Salted, iterated SHA-512 password hash in the form used for sheet protection, with a Base64
  /// hash and salt.
  /// </summary>
  internal class Encryption
  {
    internal int Iterations
    {
      get; private set;
    }

    internal string Hash
    {
      get; private set;
    }

    internal string Salt
    {
      get; private set;
    }

    internal static Encryption Encrypt( string password )
    {
      // Excel Spin count must be 100,000.
      return EncryptOrDecrypt( password );
    }

    /// <summary>
    /// Recomputes the hash from a stored salt and spin count so it can be compared against the
    /// stored hash.
    /// </summary>
    internal static string Decrypt( string password, string salt, int spinCount )
    {
      return EncryptOrDecrypt( password, salt, spinCount ).Hash;
    }

    #region Private Methods

    private static Encryption EncryptOrDecrypt( string password, string salt = "", int spinCount = 100000 )
    {
      // An empty salt means a new 16-byte salt is generated; an all-zero decoded salt is also
      // replaced with random bytes.
      byte[] saltByteArray = ( !string.IsNullOrEmpty( salt ) ) ? Convert.FromBase64String( salt ) : new byte[ 16 ];

      // Populate salt with random value that has no nulls
      if( saltByteArray.All( item => item == 0 ) )
      {
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetNonZeroBytes( saltByteArray );
      }

      // Turn password into byte array
      byte[] passwordByteArray = ( !string.IsNullOrEmpty( password ) ) ? Encoding.Unicode.GetBytes( password ) : new byte[ 16 ];

      // Combine the Salt and Password bytes
      byte[] saltPasswordBytes = saltByteArray.Concat( passwordByteArray ).ToArray();

      // Hash the combined bytes
      byte[] hashedBytes;
      using( SHA512Managed sha512 = new SHA512Managed() )
      {
        // Compute Intial hash
        hashedBytes = sha512.ComputeHash( saltPasswordBytes );

        // create an byte array to hold the hashed password and iteration number iteration number, 4 bytes long
        var iteratePasswordBytes = new byte[ hashedBytes.Length + 4 ];

        // Create the iteration in 4 bytes
        var iteration = new byte[ 4 ];

        // Run the hashing process enough iterations
        for( int i = 0; i < spinCount ; i++ )
        {
          // Create new iteration byte array
          iteration[ 0 ] = Convert.ToByte( i & 0xff );

          iteration[ 1 ] = Convert.ToByte( ( i & 0xff00 ) >> 8 );

          iteration[ 2 ] = Convert.ToByte( ( i & 0xff0000 ) >> 16 );

          iteration[ 3 ] = Convert.ToByte( ( i & 0xff000000 ) >> 24 );

          // Append the hashedPassword to iterationBytes
          iteratePasswordBytes = MergeArrays( iteration, hashedBytes );

          // Rehash the iterated bytes
          hashedBytes = sha512.ComputeHash( iteratePasswordBytes );
        }
      }

      // Create prefix, hash and salt
      return new Encryption
      {
        Iterations = spinCount,
        Hash = Convert.ToBase64String( hashedBytes ),
        Salt = Convert.ToBase64String( saltByteArray )
      };
    }

    private static byte[] MergeArrays( byte[] array1, byte[] array2 )
    {
      // Concat does the job but copies everything
      byte[] merged = new byte[ array1.Length + array2.Length ];

      // The second array is placed first: the result is array2 followed by array1.
      Buffer.BlockCopy( array2, 0, merged, 0, array2.Length );
      Buffer.BlockCopy( array1, 0, merged, array2.Length, array1.Length );

      return merged;
    }

    #endregion
  }
}
