/*
 * Internal feature identifiers, where zero means that no feature was specified.
 */
using System.Runtime.CompilerServices;

namespace Xceed.Compression.Formats
{
    internal enum FeatureID
    {
        NoFeatureSpecified = 0,
        XceedCompressedStreamEncryption = 1
    }
}
