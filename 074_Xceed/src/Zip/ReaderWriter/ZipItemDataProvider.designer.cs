using Xceed.Zip.ReaderWriter;



namespace Xceed.Zip.ReaderWriter
{
	public delegate bool ZipItemDataProvider( ZipItemLocalHeader zipItemLocalHeader, ref object userData, IMultiThreadWriteItemData multiThreadWriteItemData );
}
