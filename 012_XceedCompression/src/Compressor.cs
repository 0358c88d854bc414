using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  ///	 Represents the base class for all implementations of a compressor.
  /// </summary>
  /// <remarks>
  ///	 <para>Compressors must derive from and implement the Compressor class. </para>
  ///	 <para>You must create concrete compressors using the CompressorFactory class.</para>
  ///  
  /// </remarks>
	public abstract class Compressor
	{
    /// <summary>
    ///   Initializes a new instance of the compressor.
    /// </summary>
    /// <remarks>Must be called in the subclass constructor.</remarks>
		protected Compressor()
		{
			// Check if the product is registered before compression.
			Licenser.VerifyLicense();
		}

    /// <summary>
    ///   Compresses the buffer from the specified offset.
    /// </summary>
    /// <param name="buffer">The data to compress.</param>
    /// <param name="offset">The offset from the buffer start. Not currently supported (must be zero).</param>
    /// <param name="count">The number of bytes to compress, must be zero or positive.</param>
    /// <param name="endOfData">If true, indicates that all data has been compressed.</param>
    /// <param name="compressed">the compressed buffer.</param>
    /// <returns>The compressed data size.</returns>
    /// <remarks>
    /// <para> The offset parameter is not currently supported and must be zero.
    /// If after any call to this method some unprocessed output exists, then this
    /// method will return Int32.MaxValue. If Int32.MaxValue is returned from a call
    /// to this method, then this method must be called again (with a count of zero and
    /// endOfData set to false) until the actual number of bytes is returned. Care
    /// should be taken to ensure Int32.MaxValue is handled properly because a single call to
    /// this method may actually try to return more than Int32.MaxValue (more than 2GB).
    /// For example, when processing a file larger than 4GB, the implicit 4GB boundary
    /// will prevent normal processing for the file.
    /// After all data has been processed it is necessary to call this method
    /// one last time with the endOfData parameter true.
    /// </para>
    /// </remarks>
		public abstract int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed );

    /// <summary>
    ///   Returns a stream configured to automatically compress output data.
    /// </summary>
    /// <param name="stream">A stream to wrap.</param>
    /// <returns>A stream.</returns>
    /// <remarks>
    ///   <para>
    ///   If a stream is returned, data written to the returned stream is first
    ///   compressed and then written to the supplied stream. Compressors that
    ///   do not implement this method return null.
    ///   </para>
    /// </remarks>
    public virtual Stream CreateCompressorStream( Stream stream )
    {
      // The base returns null, so callers must check for null before wrapping a stream.
      return null;
    }
  }
}
