/*
 * Holds the state that each SSH cipher shares: the configured SymmetricAlgorithm, the transform in
 * current use, and the block size in bytes that each subclass constructor sets. CurrentTransform
 * reads and replaces the transform. Dispose, whether explicit or from the finalizer, disposes that
 * transform, clears the algorithm and nulls both references.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public abstract class SymmetricEncryptionAlgorithm : ISSHEncryptionAlgorithm
  {
    protected SymmetricAlgorithm SymmetricAlgorithmInternal;
    protected ICryptoTransform TransformInternal;
    protected int CipherBlockSizeInternal;

    ~SymmetricEncryptionAlgorithm()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool explicitDispose )
    {
      if( SymmetricAlgorithmInternal != null )
      {
        if( TransformInternal != null )
        {
          TransformInternal.Dispose();
        }
        SymmetricAlgorithmInternal.Clear();
      }

      TransformInternal = null;
      SymmetricAlgorithmInternal = null;
    }

    public SymmetricAlgorithm EncryptionAlgorithm
    {
      get { return SymmetricAlgorithmInternal; }
    }

    public ICryptoTransform CurrentTransform
    {
      get { return TransformInternal; }
      set { TransformInternal = value; }
    }

    public int CipherBlockSize
    {
      get { return CipherBlockSizeInternal; }
    }

    public int IVSize
    {
      // IVSize is in bits while CipherBlockSize is in bytes, so for AES the two read 128 and 16.
      get { return SymmetricAlgorithmInternal.BlockSize; }
    }
  }
}
