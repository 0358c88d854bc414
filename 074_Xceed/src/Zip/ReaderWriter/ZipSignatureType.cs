/*
 * Kinds of zip record signature, numbered from 0 in the order listed.
 */
namespace Xceed.Zip.ReaderWriter
{
  internal enum ZipSignatureType : int
  {
    LocalHeader = 0,
    DataDescriptor,
    CentralHeader,
    Zip64EndHeader,
    Zip64EndHeaderLocator,
    EndHeader
  }
}
