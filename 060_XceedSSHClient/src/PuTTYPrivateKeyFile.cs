/*
 * Loads a PuTTY version-2 private key file from a stream or AbstractFile into SSH public and
 * private key payloads. Read parses the "Header: value" lines and decodes the base64 public and
 * private blobs. It decrypts the private blob in place with a key derived from the passphrase and
 * checks the file's HMAC-SHA1 over all fields; only then does CreateKeyData build DSS or RSA
 * payloads. Each stream Read starts with Reset, which wipes the previous private bytes, so one
 * instance holds one key at a time; Dispose and the finalizer run the same Reset.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

using Xceed.FileSystem;

namespace Xceed.SSH.Client
{
  public class PuTTYPrivateKeyFile
    : ISSHPublicKeyAuthenticationData, ISSHPublicKeyAuthenticationDataSource, IDisposable
  {
    /// <summary>
    /// Header names are compared case-insensitively in Read. The first line must carry
    /// KeyTypeHeaderString, and its value becomes the public key algorithm string.
    /// </summary>
    public const string KeyTypeHeaderString = "PuTTY-User-Key-File-2";
    public const string EncryptionHeaderString = "Encryption";
    public const string CommentHeaderString = "Comment";
    public const string PublicLinesHeaderString = "Public-Lines";
    public const string PrivateLinesHeaderString = "Private-Lines";
    public const string PrivateMacHeaderString = "Private-MAC";

    public const char HeaderTagDelimiterChar = ':';

    public const int Base64DecoderBufferSize = (8 * 1024); // 8K buffer size

    /// <summary>
    /// This prefix is hashed together with the passphrase in VerifyPrivateMac, and the digest
    /// becomes the HMAC key.
    /// </summary>
    protected const string MacKeyHeader = "putty-private-key-file-mac-key";

    protected ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactoryInternal;
    protected SshPublicKeyPayload PublicKeyDataInternal;
    protected SshPrivateKeyPayload PrivateKeyDataInternal;
    protected string EncryptionStringInternal;
    protected string PublicKeyAlgorithmStringInternal;
    protected string CommentStringInternal;
    /// <summary>
    /// These hold the decoded base64 blobs. RawPrivateKeyInternal is decrypted in place, so after
    /// Read it holds plaintext key bytes until Reset clears it.
    /// </summary>
    protected byte[] RawPublicKeyInternal;
    protected byte[] RawPrivateKeyInternal;
    protected string RawPrivateMacInternal;

    public PuTTYPrivateKeyFile()
    {
      this.Reset();
    }

    /// <summary>
    /// Each reading constructor runs the matching Read, so a parse, MAC or password failure
    /// surfaces as an exception from the constructor itself.
    /// </summary>
    public PuTTYPrivateKeyFile( AbstractFile file )
    {
      Read( file );
    }

    public PuTTYPrivateKeyFile( AbstractFile file, string passphrase )
    {
      Read( file, passphrase );
    }

    public PuTTYPrivateKeyFile( AbstractFile file, byte[] passphrase )
    {
      Read( file, passphrase );
    }

    public PuTTYPrivateKeyFile( Stream stream )
    {
      Read( stream );
    }

    public PuTTYPrivateKeyFile( Stream stream, string passphrase )
    {
      Read( stream, passphrase );
    }

    public PuTTYPrivateKeyFile( Stream stream, byte[] passphrase )
    {
      Read( stream, passphrase );
    }

    private void Initialize()
    {
      this.Reset();
    }

    ~PuTTYPrivateKeyFile()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    /// <summary>
    /// The explicit and finalizer paths both reset, which zeroes the private bytes and disposes the
    /// private payload.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      this.Reset();
    }
    #region ISSHPublicKeyAuthenticationData Members

    /// <summary>
    /// Zeroes the raw private key bytes and disposes the private payload before dropping the
    /// references, so the key material is overwritten rather than left in an abandoned array. The
    /// remaining fields go back to null or empty strings.
    /// </summary>
    public void Reset()
    {
      if( RawPrivateKeyInternal != null )
      {
        Array.Clear( RawPrivateKeyInternal, 0, RawPrivateKeyInternal.Length );
      }
      if( PrivateKeyDataInternal != null )
      {
        PrivateKeyDataInternal.Dispose();
      }

      RawPrivateKeyInternal = null;
      PrivateKeyDataInternal = null;

      this.EncryptionAlgorithmFactoryInternal = null;
      this.PublicKeyDataInternal = null;
      EncryptionStringInternal = String.Empty;
      PublicKeyAlgorithmStringInternal = String.Empty;
      CommentStringInternal = String.Empty;
      RawPublicKeyInternal = null;
      RawPrivateMacInternal = null;
    }

    public ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory
    {
      get
      {
        return this.EncryptionAlgorithmFactoryInternal;
      }
      set
      {
        this.EncryptionAlgorithmFactoryInternal = value;
      }
    }

    public string PublicKeyAlgorithmString
    {
      get
      {
        return this.PublicKeyAlgorithmStringInternal;
      }
    }

    public string EncryptionString
    {
      get
      {
        return this.EncryptionStringInternal;
      }
    }

    public string CommentString
    {
      get
      {
        return this.CommentStringInternal;
      }
    }

    public SshPublicKeyPayload PublicKeyPayload
    {
      get
      {
        return this.PublicKeyDataInternal;
      }
    }

    public SshPrivateKeyPayload PrivateKeyPayload
    {
      get
      {
        return this.PrivateKeyDataInternal;
      }
    }

    public string PrivateMac
    {
      get
      {
        return this.RawPrivateMacInternal;
      }
    }

    #endregion
    #region Protected Virtual Functions
    /// <summary>
    /// Splits a line at its first colon and trims both sides; "Comment: my key" gives header
    /// "Comment" and data "my key", and "Private-MAC:" gives empty data. Returns false with a null
    /// header for null, empty, colon-less or colon-first lines, which is how Read finds the end of
    /// the header section.
    /// </summary>
    protected bool ParseLine( string line, out string header, out string data )
    {
      bool result = false;

      header = null;
      data = null;

      if( String.IsNullOrEmpty( line ) )
      {
        return false;
      }

      int delimIndex = line.IndexOf( HeaderTagDelimiterChar );
      if( delimIndex > 0 )
      {
        // Separate the header and data strings.
        header = line.Substring( 0, delimIndex ).Trim();
        if( ( delimIndex = delimIndex + 1 ) < line.Length )
        {
          data = line.Substring( delimIndex ).Trim();
        }
        else
        {
          data = String.Empty;
        }

        result = true;
      }

      return result;
    }
    #endregion Protected Virtual Functions

    /// <summary>
    /// A null file is a no-op. The opened stream is disposed once Read returns or throws.
    /// </summary>
    public void Read( AbstractFile file )
    {
      if( file != null )
      {
        using( Stream stream = file.OpenRead() )
        {
          this.Read( stream );
        }
      }
    }

    public void Read( AbstractFile file, string passphrase )
    {
      if( file != null )
      {
        using( Stream stream = file.OpenRead() )
        {
          this.Read( stream, passphrase );
        }
      }
    }

    public void Read( AbstractFile file, byte[] passphrase )
    {
      if( file != null )
      {
        using( Stream stream = file.OpenRead() )
        {
          this.Read( stream, passphrase );
        }
      }
    }

    public void Read( Stream stream )
    {
      byte[] passphrase = null;

      this.Read( stream, passphrase );
    }

    /// <summary>
    /// The passphrase is encoded as ASCII. Null or empty becomes a null byte array, which is
    /// treated exactly like no passphrase.
    /// </summary>
    public void Read( Stream stream, string passphrase )
    {
      byte[] passphraseBytes = null;
      if( !string.IsNullOrEmpty( passphrase ) )
      {
        passphraseBytes = Encoding.ASCII.GetBytes( passphrase );
      }

      this.Read( stream, passphraseBytes );
    }

    public void Read( Stream stream, byte[] passphrase )
    {
      // Resetting first means a read that throws part-way leaves no fields from a previously
      // loaded key.
      this.Reset();

      if( stream == null )
        return;

      StreamReader reader = new StreamReader( stream, Encoding.UTF8 );

      // First read the Key file type header
      string line;
      // If the first line is missing or is not a header, ParseLine leaves header null, the
      // comparison below fails and the missing-header exception is thrown.
      line = reader.ReadLine();

      string header;
      string data;
      bool validHeaderLine;
      validHeaderLine = this.ParseLine( line, out header, out data );

      bool keyFileHeaderFound = ( StringComparer.OrdinalIgnoreCase.Compare( header, KeyTypeHeaderString ) == 0 );
      if( !keyFileHeaderFound )
        throw new SSHPublicKeyAuthenticationDataException( "PuTTY-User-Key-File-2 header missing. The data does not represent a PuTTY SSH-2 private key" );

      // The value after the type header names the key algorithm. CreateKeyData later uses it, and
      // the MAC covers it.
      this.PublicKeyAlgorithmStringInternal = data;

      int numBytesNextChunk;

      StringBuilder base64String = new StringBuilder();

      bool isPrivateKeyPresent = false;

      // Reads header lines until ParseLine fails on a blank line, a non-header line or the end of
      // the stream; unknown headers are ignored. Encryption must come before Private-Lines,
      // because DecryptData reads EncryptionStringInternal at that point.
      do
      {
        line = reader.ReadLine();
        validHeaderLine = this.ParseLine( line, out header, out data );
        if( StringComparer.OrdinalIgnoreCase.Compare( header, PuTTYPrivateKeyFile.EncryptionHeaderString ) == 0 )
        {
          this.EncryptionStringInternal = data;
        }
        else if( StringComparer.OrdinalIgnoreCase.Compare( header, PuTTYPrivateKeyFile.CommentHeaderString ) == 0 )
        {
          this.CommentStringInternal = data;
        }
        else if( StringComparer.OrdinalIgnoreCase.Compare( header, PuTTYPrivateKeyFile.PublicLinesHeaderString ) == 0 )
        {
          // The data is a count of base64 lines that follow; they are joined without separators
          // and decoded. If the count does not parse, TryParse yields zero, no lines are read, an
          // empty blob is stored and the loop ends.
          validHeaderLine = Int32.TryParse( data, out numBytesNextChunk );

          // Read the associated Lines.
          base64String.Length = 0;
          for( int index = 0; index < numBytesNextChunk; index++ )
          {
            line = reader.ReadLine();
            base64String.Append( line );
          }

          this.RawPublicKeyInternal = Convert.FromBase64String( base64String.ToString() );
        }
        else if( StringComparer.OrdinalIgnoreCase.Compare( header, PuTTYPrivateKeyFile.PrivateLinesHeaderString ) == 0 )
        {
          // Read the associated Lines.
          validHeaderLine = Int32.TryParse( data, out numBytesNextChunk );

          base64String.Length = 0;
          for( int index = 0; index < numBytesNextChunk; index++ )
          {
            line = reader.ReadLine();
            base64String.Append( line );
          }

          this.RawPrivateKeyInternal = Convert.FromBase64String( base64String.ToString() );
          // Decryption overwrites the blob in place. The result is true unless the encryption
          // identifier is "none".
          isPrivateKeyPresent = DecryptData( RawPrivateKeyInternal, this.EncryptionStringInternal, passphrase );
        }
        else if( StringComparer.OrdinalIgnoreCase.Compare( header, PuTTYPrivateKeyFile.PrivateMacHeaderString ) == 0 )
        {
          this.RawPrivateMacInternal = data;
        }
      } while( validHeaderLine );

      // For an unencrypted key the MAC is computed with no passphrase, whatever the caller
      // supplied.
      if( !isPrivateKeyPresent )
        passphrase = null;

      bool isValidCheckSum = VerifyPrivateMac( this.RawPrivateMacInternal, passphrase );
      // For an encrypted key, a wrong passphrase yields both a wrong decryption and a wrong MAC
      // key, so a mismatch is reported as an incorrect password. Otherwise the file data itself is
      // reported as bad.
      if( !isValidCheckSum )
      {
        // Some issue with private key, incorrect password, or corrupted data
        if( isPrivateKeyPresent )
          throw new SSHIncorrectPasswordException( "Computed MAC does not match the file's PrivateMAC data" );
        else
          throw new SSHPublicKeyAuthenticationDataException( "Computed MAC does not match the file's PrivateMAC data" );
      }

      // Payloads are built only after the MAC check has passed.
      this.CreateKeyData();
    }

    /// <summary>
    /// Derives the cipher key from consecutive SHA-1 digests, each over a counter written with
    /// SSHUInt32.Write followed by the passphrase, then decrypts data in place. For a 256-bit key,
    /// 32 bytes are needed: counter 0 supplies 20 bytes and counter 1 the remaining 12. For a
    /// 128-bit key, the first digest is cut to 16 bytes.
    /// </summary>
    protected bool DecryptData( byte[] data, string encryptionAlgorithmString, byte[] passphrase )
    {
      bool isThereAPrivateKey;

      // Get the default EncryptionAlgorithmFactory if need be.
      ISSHEncryptionAlgorithmFactory encryptionAlgorithmFactory = this.EncryptionAlgorithmFactoryInternal;
      // Falls back to the default factory when EncryptionAlgorithmFactoryInternal is null.
      if( encryptionAlgorithmFactory == null )
        encryptionAlgorithmFactory = new DefaultSSHEncryptionAlgorithmFactory();

      // Whether a key is encrypted depends only on the identifier. The factory is still asked for
      // an algorithm for "none", and a null result throws.
      isThereAPrivateKey = ( StringComparer.OrdinalIgnoreCase.Compare( this.EncryptionStringInternal, "none" ) != 0 );

      ISSHEncryptionAlgorithm sshEncryptionAlgorithm;
      sshEncryptionAlgorithm = encryptionAlgorithmFactory.Create( this.EncryptionStringInternal );
      if( sshEncryptionAlgorithm == null )
        throw new SSHPublicKeyAuthenticationDataException( "Could not create a encryption algorithm from identifier '{0}'", this.EncryptionStringInternal );

      // Get the encryption algorithm.
      SymmetricAlgorithm encryptionAlgorithm;
      encryptionAlgorithm = sshEncryptionAlgorithm.EncryptionAlgorithm;

      // Create a Key based on the passphras + IV.
      int keyBytesLength;
      keyBytesLength = ( encryptionAlgorithm.KeySize / 8 );

      byte[] keyBytes;
      keyBytes = new byte[ keyBytesLength ];

      int keyCount;
      int bytesToCopy;
      int remainingKeyBytes;
      int currentCounter;

      keyCount = 0;
      remainingKeyBytes = keyBytesLength;
      currentCounter = 0;

      using( HashAlgorithm hashFunc = new SHA1CryptoServiceProvider() )
      {
        while( remainingKeyBytes > 0 )
        {
          hashFunc.Initialize();

          using( CryptoStream csStream = new CryptoStream( Stream.Null, hashFunc, CryptoStreamMode.Write ) )
          {
            SSHUInt32.Write( currentCounter, csStream );

            if( passphrase != null )
            {
              csStream.Write( passphrase, 0, passphrase.Length );
            }
          }

          byte[] shaData = hashFunc.Hash;
          int shaDataLen = shaData.Length;

          bytesToCopy = Math.Min( remainingKeyBytes, shaDataLen );
          System.Buffer.BlockCopy( shaData, 0, keyBytes, keyCount, bytesToCopy );

          // Adjust counters.
          keyCount += bytesToCopy;
          remainingKeyBytes -= bytesToCopy;
          currentCounter++;
        }
      }

      byte[] initializationVector;
      // The IV is a new IVSize/8-byte array and is not read from the file.
      initializationVector = new byte[ ( sshEncryptionAlgorithm.IVSize / 8 ) ];

      using( ICryptoTransform cryptoTransform = encryptionAlgorithm.CreateDecryptor( keyBytes, initializationVector ) )
      {
        // TransformBlock writes the plaintext back into the same array, and the zero-length final
        // call completes the transform.
        cryptoTransform.TransformBlock( data, 0, data.Length, data, 0 );
        cryptoTransform.TransformFinalBlock( data, 0, 0 );
      }

      return isThereAPrivateKey;
    }

    /// <summary>
    /// Computes an HMAC-SHA1 whose key is the SHA-1 of MacKeyHeader followed by the passphrase. The
    /// HMAC covers the algorithm, encryption and comment strings and the public and
    /// already-decrypted private blobs, each written as an SSH string. Its hex form is then
    /// compared case-insensitively with the Private-MAC value.
    /// </summary>
    protected bool VerifyPrivateMac( string targetMac, byte[] passphrase )
    {
      if( ( targetMac == null ) || ( targetMac.Length == 0 ) )
      {
        return true;
      }

      byte[] mac;
      using( SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider() )
      {
        using( CryptoStream stream = new CryptoStream( Stream.Null, sha, CryptoStreamMode.Write ) )
        {
          byte[] macKeyHeader;
          macKeyHeader = Encoding.ASCII.GetBytes( MacKeyHeader );
          stream.Write( macKeyHeader, 0, macKeyHeader.Length );

          if( passphrase != null )
          {
            stream.Write( passphrase, 0, passphrase.Length );
          }
        }
        mac = sha.Hash;
      }


      byte[] data;
      using( HMacSha1DataIntegrityAlgorithm hmacSha1 = new HMacSha1DataIntegrityAlgorithm() )
      {
        KeyedHashAlgorithm hmac;
        hmac = hmacSha1.DataIntegrityAlgorithm;
        hmac.Key = mac;

        using( CryptoStream stream = new CryptoStream( Stream.Null, hmac, CryptoStreamMode.Write ) )
        {
          // The field order and encodings must stay exactly as written, or the computed MAC will
          // no longer match any file's Private-MAC value.
          SSHString.Write( this.PublicKeyAlgorithmStringInternal, Encoding.ASCII, stream );
          SSHString.Write( this.EncryptionStringInternal, Encoding.ASCII, stream );
          SSHString.Write( this.CommentStringInternal, Encoding.ASCII, stream );
          SSHString.Write( this.RawPublicKeyInternal, stream );
          SSHString.Write( this.RawPrivateKeyInternal, stream );
        }
        data = hmac.Hash;
      }

      // The derived MAC key is zeroed once the HMAC has used it.
      Array.Clear( mac, 0, mac.Length );

      // Check if the MAC are equal.
      string targetMacFingerPrint;
      // BitConverter produces dash-separated pairs such as "0A-1B"; stripping the dashes yields
      // plain hex for comparison with the file's value.
      targetMacFingerPrint = BitConverter.ToString( data );

      // remove any '-'.
      targetMacFingerPrint = targetMacFingerPrint.Replace( "-", String.Empty );

      return StringComparer.OrdinalIgnoreCase.Compare( targetMacFingerPrint, targetMac ) == 0;
    }

    /// <summary>
    /// Only an exact, case-sensitive "ssh-dss" or "ssh-rsa" produces payloads. Any other algorithm
    /// string leaves both payload properties null.
    /// </summary>
    protected void CreateKeyData()
    {
      if( StringComparer.Ordinal.Compare( PublicKeyAlgorithmStringInternal, "ssh-dss" ) == 0 )
      {
        // Create a DSS Key.
        PublicKeyDataInternal = new SshDssPublicKeyPayload();
        PublicKeyDataInternal.ReadPayload( RawPublicKeyInternal );

        PrivateKeyDataInternal = new SshDssPrivateKeyPayload();
        PrivateKeyDataInternal.ReadPayload( RawPrivateKeyInternal );

        return;
      }

      if( StringComparer.Ordinal.Compare( PublicKeyAlgorithmStringInternal, "ssh-rsa" ) == 0 )
      {
        // Create an RSA Key.
        PublicKeyDataInternal = new SshRsaPublicKeyPayload();
        PublicKeyDataInternal.ReadPayload( RawPublicKeyInternal );

        PrivateKeyDataInternal = new SshRsaPrivateKeyPayload();
        PrivateKeyDataInternal.ReadPayload( RawPrivateKeyInternal );

        return;
      }
    }
  }
}
