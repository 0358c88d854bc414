/*
 * Declares an internal class in the compression namespace whose only member is an empty
 * parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Xceed.Utils.Collections;

namespace Xceed.Compression
{
	class ManagedDeflateCompressorCache
	{
		public ManagedDeflateCompressorCache()
		{ }
		
	}
}
