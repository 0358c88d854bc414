using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  ///	 Represents the base class for all implementations of a decompressor.
  /// </summary>
  /// <remarks>
  ///	 <para>Decompressors must derive from and implement the Decompressor class. </para>
  ///	 <para>You must create concrete decompressors using the DecompressorFactory class.</para>
  /// </remarks>
  public abstract class Decompressor
  {
    /// <summary>
    ///   Initializes a new instance of the decompressor.
    /// </summary>
    /// <remarks>Must be called in the subclass constructor.</remarks>
    protected Decompressor()
    {
      // Check if the product is registered before compression.
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Decompress the buffer from the specified offset.
    /// </summary>
    /// <param name="buffer">The data to decompress.</param>
    /// <param name="offset">The offset from the start (not currently supported and must be 0).</param>
    /// <param name="count">The number of bytes to decompress (must be positive or zero).</param>
    /// <param name="endOfData">
    /// This parameter can be set to true and after the method returns a value indicating 
    /// whether or not all the data in the underlying stream has been processed.
    /// </param>
    /// <param name="decompressed">The decompressed buffer.</param>
    /// <param name="remaining">The number of bytes remaining after processing.</param>
    /// <returns>The number of decompressed bytes.</returns>
    /// <remarks>
    /// <para> The offset parameter is not currently supported and must be zero.
    /// The count parameter can be zero only when the endOfData input parameter is true.
    /// If after any call to this method some unprocessed input exists, then this
    /// method will return Int32.MaxValue. If Int32.MaxValue is returned from a call
    /// to this method, then this method must be called again (with a count of zero and
    /// endOfData set to false) until the actual number of bytes is returned. Care
    /// should be taken to ensure Int32.MaxValue is handled properly because a single call to
    /// this method may actually try to return more than Int32.MaxValue (more than 2GB).
    /// For example, when processing a file larger than 4GB, the implicit 4GB boundary
    /// will prevent normal processing for the file.
    /// </para>
    /// <para>
    /// A null entry in the input buffer is allowed when endOfData is false, count is
    /// not zero and this decompressor supports having inputs with extra data 
    /// (for example when the buffered data and the start of another data stream are in
    /// the same buffer); in that case, the decompressed value represents the amount
    /// of bytes remaining in the decompressor's buffer (when any are left).
    /// </para>
    /// </remarks>
		public abstract int Decompress( byte[] buffer, int offset, int count, ref bool endOfData,
										out byte[] decompressed, out int remaining );

		/// <summary>
		/// Returns a stream configured to automatically decompress data as it is read.
		/// </summary>
		/// <param name="stream">A stream to wrap.</param>
		/// <returns>A stream.</returns>
		/// <remarks>
		///   <para>If a stream is returned, data read from the returned stream is first
		///   read from the supplied stream and then decompressed.
		///   Decompressors that
		///   do not implement this method return null.
		///   </para>
		/// </remarks>
		public virtual Stream CreateDecompressorStream( Stream stream )
		{
			// The base returns null, so callers must check for null before wrapping a stream.
			return null;
		}
  }
}
