/*
 * States of the zip reader: idle, initializing, reading item data, and one state for each header
 * or descriptor record it reads.
 */
namespace Xceed.Zip.ReaderWriter
{
  internal enum ZipReaderState : int
  {
    IDLE                        = 0x0,
    READ_ENDHEADER              = 0x1,
    READ_ZIP64_ENDHEADER_LOCATOR = 0x2,
    READ_ZIP64_ENDHEADER        = 0x3,
    READ_CENTRAL_HEADER         = 0x4,
    READ_DATA_DESCRIPTOR        = 0x5,
    READ_LOCAL_HEADER           = 0x6,
    INTIALIZE_ZIP_READER        = 0x7,
    READING_DATA                = 0x8
  }
}
