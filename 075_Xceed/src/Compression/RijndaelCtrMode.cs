using System;
using System.Security.Cryptography;

namespace Xceed.Compression
{

/// <summary>
/// Counter mode: XOR with an encrypted counter. The same call both encrypts and decrypts.
/// </summary>
internal class RijndaelCtrMode : IDisposable

{

    /// <summary>

    /// Initializes a new instance of the <see cref="Xceed.Compression.RijndaelCtrMode"/> class.

    /// </summary>

    /// <param name="key">The key.</param>

    /// <param name="blockSize">Size of the block.</param>

    public RijndaelCtrMode( byte[] key, int blockSize )

	: this( null, key, blockSize )

    {

    }



    /// <summary>

    /// Initializes a new instance of the <see cref="Xceed.Compression.RijndaelCtrMode"/> class.

    /// </summary>

    /// <param name="algorithm">The algorithm.</param>

    /// <param name="key">The key.</param>

    /// <param name="blockSize">Size of the block.</param>

    public RijndaelCtrMode( SymmetricAlgorithm algorithm, byte[] key, int blockSize )

    {

	if ( key == null )

	{

	    throw( new System.ArgumentNullException( "key" ) );

	}



	m_blockSize = 16;



	if ( algorithm == null )

	{

	    algorithm = new RijndaelManaged();

	}



	m_rijndael = algorithm;

	// BlockSize is in bits: 16 bytes gives 128.
	m_rijndael.BlockSize = ( blockSize * 8 );

	// we set Mode to ECB because we will do the encryption, but in a CTR way

	m_rijndael.Mode = CipherMode.ECB;

	// In ECB the IV is unused; each counter block is encrypted on its own.
	m_rijndaelTransform = m_rijndael.CreateEncryptor( key, null );

	m_blockSize = blockSize;

	m_encryptionBlock = new byte[m_blockSize];

	m_nonce = new byte[m_blockSize];

	// Starting at the block end forces a refresh on the first byte, so the first keystream comes
	// from counter 1.
	m_position = blockSize;

    }



    /// <summary>

    /// Encrypts the data in the array

    /// </summary>

    /// <param name="data">The data.</param>

    /// <param name="offset">The offset.</param>

    /// <param name="count">The count.</param>

    public void Encrypt( byte[] data, int offset, int count )

    {

	// count becomes the exclusive end index.
	count += offset;



	for ( int i = offset; i < count; i++ )

	{

	    if ( m_position == m_blockSize )

	    {

		UpdateNonce();

		m_position = 0;

	    }



	    // m_position carries over between calls, so data may be split across calls at any byte.
	    data[i] = (byte)( data[i] ^ m_encryptionBlock[ m_position++ ] );

	}

    }



    /// <summary>

    /// Updates the nonce.

    /// </summary>

    void UpdateNonce()

    {

	// Little-endian increment over the first 8 bytes only. For example, ff 00 becomes 00 01.
	for ( int i = 0; i < 8; i++ )

	{

	    if ( m_nonce[ i ] < (byte)0xff )

	    {

		m_nonce[ i ]++;

		break;

	    }

	    else

	    {

		m_nonce[ i ] = 0;

	    }

	}



	m_rijndaelTransform.TransformBlock( m_nonce, 0, m_nonce.Length, m_encryptionBlock, 0 );

    }



    /// <summary>

    /// Finalizes an instance of the <see cref="RijndaelCtrMode"/> class.

    /// </summary>

    ~RijndaelCtrMode()

    {

	this.Dispose( false );

    }



    #region IDisposable Members



    /// <summary>

    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.

    /// </summary>

    public void Dispose()

    {

	this.Dispose( true );

	GC.SuppressFinalize( this );

    }



    /// <summary>

    /// Releases the encryption transform and the underlying algorithm.

    /// </summary>

    /// <param name="explicitDispose">if set to <c>true</c> the call comes from <see cref="Dispose()"/>.</param>

    protected virtual void Dispose( bool explicitDispose )

    {

	if ( m_rijndaelTransform != null )

	{

	    m_rijndaelTransform.Dispose();

	    m_rijndaelTransform = null;

	}



	if ( m_rijndael != null )

	{

            m_rijndael.Clear();

            (m_rijndael as IDisposable).Dispose();

	    m_rijndael = null;

	}

    }



    #endregion



    int m_blockSize;

    byte[] m_nonce;

    byte[] m_encryptionBlock;

    int m_position;



    SymmetricAlgorithm m_rijndael;

    ICryptoTransform m_rijndaelTransform;

}

}
