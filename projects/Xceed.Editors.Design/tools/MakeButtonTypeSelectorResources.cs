// Writes projects/Xceed.Editors.Design/Resources/ButtonTypeSelector.resources: ButtonTypeSelector's three image
// lists (its .resx is in no folder), as blank 16x16 placeholders in the image-list stream format ("MSFt", run-length
// coded image-list header and one bitmap strip), one image per name the dialog lists.
// Mono cannot serialize an ImageListStreamer itself; the stream is written under its type.
// Build and run from the worktree root:
//   mcs -r:System.Drawing -r:System.Windows.Forms projects/Xceed.Editors.Design/tools/MakeButtonTypeSelectorResources.cs -out:/tmp/bts.exe && mono /tmp/bts.exe projects/Xceed.Editors.Design/Resources/ButtonTypeSelector.resources
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

[Serializable]
sealed class ImageListData : ISerializable
{
  public byte[] Data;

  public void GetObjectData( SerializationInfo info, StreamingContext context )
  {
    info.SetType( typeof( ImageListStreamer ) );
    info.AddValue( "Data", this.Data );
  }
}

static class MakeButtonTypeSelectorResources
{
  static void Main( string[] args )
  {
    using( ResourceWriter writer = new ResourceWriter( args[ 0 ] ) )
    {
      Add( writer, "imageListBackgrounds.ImageStream", 11 );
      Add( writer, "imageListImages.ImageStream", 48 );
      Add( writer, "imageListPredefined.ImageStream", 21 );
      writer.Generate();
    }
  }

  static void Add( ResourceWriter writer, string name, int count )
  {
    MemoryStream serialized = new MemoryStream();
    new BinaryFormatter().Serialize( serialized, new ImageListData() { Data = Stream( count, 16 ) } );
    writer.AddResourceData( name, typeof( ImageListStreamer ).AssemblyQualifiedName, serialized.ToArray() );
  }

  // "MSFt" + run-length coded (count, byte) pairs of: the 28-byte header ("IL", version, image count, capacity,
  // images per row, width, height, background colour, flags, 4 overlays) and a 24 bpp strip of count blank images.
  static byte[] Stream( int count, int size )
  {
    MemoryStream plain = new MemoryStream();
    BinaryWriter header = new BinaryWriter( plain );
    header.Write( ( ushort )0x4C49 );
    header.Write( ( ushort )0x101 );
    header.Write( ( ushort )count );
    header.Write( ( ushort )count );
    header.Write( ( ushort )count );
    header.Write( ( ushort )size );
    header.Write( ( ushort )size );
    header.Write( unchecked( ( int )0xFFFFFFFF ) );
    header.Write( ( ushort )0 );
    for( int i = 0; i < 4; i++ )
      header.Write( ( short )-1 );

    using( Bitmap strip = new Bitmap( count * size, size, PixelFormat.Format24bppRgb ) )
    {
      using( Graphics graphics = Graphics.FromImage( strip ) )
        graphics.Clear( Color.White );
      strip.Save( plain, ImageFormat.Bmp );
    }

    byte[] bytes = plain.ToArray();
    MemoryStream coded = new MemoryStream();
    coded.Write( new byte[] { ( byte )'M', ( byte )'S', ( byte )'F', ( byte )'t' }, 0, 4 );
    for( int i = 0; i < bytes.Length; )
    {
      int run = 1;
      while( ( i + run < bytes.Length ) && ( run < 255 ) && ( bytes[ i + run ] == bytes[ i ] ) )
        run++;
      coded.WriteByte( ( byte )run );
      coded.WriteByte( bytes[ i ] );
      i += run;
    }

    return coded.ToArray();
  }
}
