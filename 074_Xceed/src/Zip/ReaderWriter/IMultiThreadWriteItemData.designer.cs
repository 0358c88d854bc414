using System.IO;


namespace Xceed.Zip.ReaderWriter
{
	public interface IMultiThreadWriteItemData
	{
		long WriteItemData( Stream itemData );
		long WriteItemData( Stream itemData, int bufferSize );
		long WriteItemData( Stream itemData, byte[] buffer );
		long WriteItemData( Stream itemData, byte[] buffer, int offset, int count );
		void WriteItemData( byte[] itemData );
		void WriteItemData( byte[] buffer, int offset, int count );
	}
}
