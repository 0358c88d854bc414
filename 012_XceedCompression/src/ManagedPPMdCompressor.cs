/*
 * Compresses data with a PPMd model whose allocator size and maximum order are checked against the
 * public limits and fixed at construction. The same encoding model receives every Compress call.
 * The array overload collects the stream overload's output in a memory stream and returns it.
 * Static helpers map a compression level to model settings and write those settings as a two-byte
 * Zip header, which ManagedPPMdDecompressor.ReadPPMdZipHeader unpacks.
 */
using System;
using System.IO;
using Xceed.Compression.PPMd;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	/// <summary>
	/// Handles the compression using the PPMd algorithm.
	/// </summary>
	public class ManagedPPMdCompressor : Compressor, IDisposable
	{
		#region Fields

		public const byte MinModelOrder = 2;
		public const byte DefaultModelOrder = 8;
		public const byte MaxModelOrder = 16;
		public const int MinAllocatorSize = 1;
		public const int MaxAllocatorSize = 256;
		public const byte DefaultAllocatorSize = 50;
		public const ModelRestorationMethod DefaultModelRestorationMethod = ModelRestorationMethod.Restart;
		public const int Signature = -2069057649;
		public const char Variant = 'I';

		Model m_ppmd;

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new <see cref="ManagedPPMdCompressor"/> object.
		/// </summary>
		public ManagedPPMdCompressor()
			: this( DefaultAllocatorSize, DefaultModelOrder, DefaultModelRestorationMethod )
		{
		}

		/// <summary>
		/// Instantiates a new <see cref="ManagedPPMdCompressor"/> object.
		/// </summary>
		/// <param name="allocatorSize">
		/// The size of the memory allocator for the PPM model.
		/// </param>
		/// <param name="modelOrder">
		/// The maximum order of the context correlations.
		/// </param>
		/// <param name="method">
		/// The PPM model restoration method.
		/// </param>
		public ManagedPPMdCompressor( int allocatorSize, byte modelOrder, ModelRestorationMethod method )
		{
			Licenser.VerifyLicense( FeatureID.PPMd );
			if( ( modelOrder < MinModelOrder ) || ( modelOrder > MaxModelOrder ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "modelOrder", modelOrder, string.Format(
					"Model order ({2}) must be between {0} and {1} inclusively",
					MinModelOrder, MaxModelOrder, modelOrder ) );
			}
			if( ( allocatorSize < MinAllocatorSize ) || ( allocatorSize > MaxAllocatorSize ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "allocatorSize", allocatorSize, string.Format(
					"Allocator size ({2}) must be between {0} and {1} inclusively",
					MinAllocatorSize, MaxAllocatorSize, allocatorSize ) );
			}
			// The model is set up for encoding once, here, with the order and restoration method.
			// Only the allocator size goes to its constructor.
			m_ppmd = new Model( allocatorSize );
			m_ppmd.InitializeEncode( modelOrder, method );
		}

		#endregion

		#region Public Methods

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Only a disposing call releases the model. Both paths drop the reference, so a second
		/// Dispose does nothing.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if( m_ppmd != null )
			{
				if( disposing )
				{
					m_ppmd.Dispose();
				}
				m_ppmd = null;
			}
		}

		#endregion

		#region Public Methods

		public static void ComputePPMdOptions( CompressionLevel level, out int allocatorSize, out byte modelOrder, out ModelRestorationMethod method )
		{
			method = Xceed.Compression.PPMd.ModelRestorationMethod.Restart;
			// Level 0 or below maps to the smallest allocator (1) and order (2).
			if( ( ( int )level ) <= 0 )
			{
				allocatorSize = MinAllocatorSize;
				modelOrder = MinModelOrder;
			}
			else
			{
				if( ( ( int )level ) > 9 )
				{
					level = CompressionLevel.Highest;
				}
				double coefficient = ( ( int )level ) - 1;
				int factor;
				int term;
				byte modelOrderFactor;
				byte modelOrderTerm;
				double divisor;
				// Levels 1 to 6 scale linearly from the minimums up to the defaults. For level 3,
				// 2/5 = 0.4, so the allocator is 0.4*49+1 = 20.6, truncated to 20, and the order
				// is 0.4*6+2 = 4.4, truncated to 4. Level 6 gives exactly 50 and 8.
				if( ( ( int )level ) <= 6 )
				{
					divisor = 5.0;
					factor = DefaultAllocatorSize - MinAllocatorSize;
					term = MinAllocatorSize;
					modelOrderFactor = 6;
					modelOrderTerm = MinModelOrder;
				}
				else
				{
					// Levels 7 and up scale from the minimums to the maximums. For level 7, 6/8 =
					// 0.75, so the allocator is 0.75*255+1 = 192 and the order is 0.75*14+2 =
					// 12.5, truncated to 12. Level 9 gives 256 and 16.
					divisor = 8.0;
					factor = MaxAllocatorSize - MinAllocatorSize;
					term = MinAllocatorSize;
					modelOrderFactor = 14;
					modelOrderTerm = MinModelOrder;
				}

				double result = coefficient / divisor;
				allocatorSize = ( int )( ( result * factor ) + term );
				modelOrder = ( byte )( ( result * modelOrderFactor ) + modelOrderTerm );
			}
		}

		public static void WritePPMdZipHeader( Stream stream, int allocatorSize, byte modelOrder, ModelRestorationMethod method )
		{
			// Both values are stored minus one, so order 16 fits a nibble and allocator 256 fits
			// the 8 bits split across the two bytes.
			modelOrder--;
			allocatorSize--;
			// The first byte holds the low nibble of allocator-1 in its high nibble and order-1 in
			// its low nibble. The second byte holds the method in its high nibble and the high
			// nibble of allocator-1 in its low nibble. The defaults 50 and 8 give 0x17, then
			// (method << 4) | 3.
			byte b = ( byte )( ( allocatorSize << 4 ) | modelOrder );
			stream.WriteByte( b );
			b = ( byte )( ( ( byte )method ) << 4 | ( allocatorSize >> 4 ) );
			stream.WriteByte( b );
		}

		public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
			}
			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );
			}
			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
			}
			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
			}

			MemoryStream stream = new MemoryStream();
			this.Compress( buffer, offset, count, endOfData, stream );
			// The array overload reports the length as an int, so output past int.MaxValue is
			// refused rather than truncated.
			long length = stream.Length;
			if( length > 0x7fffffff )
			{
				throw new OverflowException( "compressed size " + length.ToString() + " > int.MaxValue" );
			}

			stream.Dispose();
			compressed = stream.ToArray();
			return ( int )length;
		}

		public virtual void Compress( byte[] buffer, int offset, int count, bool endOfData, Stream compressed )
		{
			try
			{
				// CompressionException passes through unchanged, and exceptions that
				// ExceptionFilter.IsPublicException accepts are rethrown. Any other exception is
				// wrapped in CompressionInternalException.
				m_ppmd.Encode( compressed, buffer, offset, count, endOfData );
			}
			catch( CompressionException )
			{
				throw;
			}
			catch( Exception exception )
			{
				if( ExceptionFilter.IsPublicException( exception ) )
				{
					throw;
				}
				throw new CompressionInternalException( exception );
			}
		}

		#endregion
	}
}
