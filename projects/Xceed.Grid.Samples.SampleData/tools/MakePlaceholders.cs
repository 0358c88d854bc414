// Writes the blank placeholder art of the grid sample programs (images, icons, cursor, the
// designer .resources) and Arkanoid's level files into projects/<Program>/Resources/.
// Build and run from /work/main:
//   mcs -r:System.Drawing -r:System.Windows.Forms projects/Xceed.Grid.Samples.SampleData/tools/MakePlaceholders.cs -out:/tmp/mp.exe && mono /tmp/mp.exe projects
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;

static class MakePlaceholders
{
  static string s_root;

  static void Main( string[] args )
  {
    // The first argument is the root all paths are relative to; without it, this throws.
    s_root = args[ 0 ];

    Image( "Extensibility/Resources/user.png", 24, 24, Color.LightSteelBlue, ImageFormat.Png );

    foreach( string name in new string[] { "Drive", "ClosedFolder", "OpenFolder", "File" } )
      Write( "MasterDetail/Resources/" + name + ".ico", IconBytes( 16, Color.Khaki, false, 0, 0 ) );

    Image( "CustomUI/Resources/CenterButton.png", 16, 16, Color.SteelBlue, ImageFormat.Png );
    Image( "CustomUI/Resources/Star.gif", 16, 16, Color.Gold, ImageFormat.Gif );
    Image( "CustomUI/Resources/Header.png", 64, 20, Color.LightSteelBlue, ImageFormat.Png );
    Image( "CustomUI/Resources/World.png", 16, 16, Color.CornflowerBlue, ImageFormat.Png );
    Image( "CustomUI/Resources/GridBackground.jpg", 64, 64, Color.WhiteSmoke, ImageFormat.Jpeg );
    Image( "CustomUI/Resources/Expand.png", 9, 9, Color.Gray, ImageFormat.Png );
    Image( "CustomUI/Resources/Collapse.png", 9, 9, Color.DimGray, ImageFormat.Png );

    Write( "LiveExplorer/Resources/App.ico", IconBytes( 32, Color.SteelBlue, false, 0, 0 ) );
    foreach( string name in new string[] { "ErrorDisplay", "Extensibility", "MasterDetail", "GridReporting", "RichCellEditors",
      "SolidFoundation", "StandardPrinting", "UnboundMode", "Validation", "Arkanoid", "CustomUI", "DataBinding",
      "DynamicEditorDisplay", "GridRegions" } )
      Image( "LiveExplorer/Resources/Thumbnails/" + name + ".png", 105, 79, Color.Gainsboro, ImageFormat.Png );

    Resources( "UnboundMode/Resources/UnboundMode.resources",
      "btnAddItem.Image", Blank( 16, 16 ), "btnDelete.Image", Blank( 16, 16 ), "btnMinus.Image", Blank( 16, 16 ),
      "btnMoveDown.Image", Blank( 16, 16 ), "btnMoveUp.Image", Blank( 16, 16 ), "btnPlus.Image", Blank( 16, 16 ) );

    Resources( "Validation/Resources/ValidationControl.resources",
      "validationProvider1.Icon", new Icon( new MemoryStream( IconBytes( 16, Color.Red, false, 0, 0 ) ) ) );

    // Arkanoid: block, ball and paddle images, the grid cursor, the forms' designer resources and the levels.
    string[] blocks = { "BlockBlue", "BlockGreen", "BlockOrange", "BlockRed", "BlockWhite", "BlockYellow", "BlockNone" };
    // Parallel to blocks: same length and order.
    Color[] blockColors = { Color.RoyalBlue, Color.SeaGreen, Color.DarkOrange, Color.Firebrick, Color.WhiteSmoke, Color.Gold, Color.Black };
    for( int i = 0; i < blocks.Length; i++ )
      Image( "Arkanoid/Resources/Images/" + blocks[ i ] + ".png", 40, 20, blockColors[ i ], ImageFormat.Png );
    string[] balls = { "BallBlue", "BallGold", "BallGreen", "BallRed" };
    // Parallel to balls: same length and order.
    Color[] ballColors = { Color.RoyalBlue, Color.Gold, Color.SeaGreen, Color.Firebrick };
    for( int i = 0; i < balls.Length; i++ )
      Image( "Arkanoid/Resources/Images/" + balls[ i ] + ".png", 12, 12, ballColors[ i ], ImageFormat.Png );
    Image( "Arkanoid/Resources/Images/Paddle.png", 80, 12, Color.Silver, ImageFormat.Png );
    Write( "Arkanoid/Resources/Images/GridCursor.cur", IconBytes( 32, Color.Transparent, true, 16, 16 ) );

    // One icon instance is shared by the three form resource files.
    Icon gameIcon = new Icon( new MemoryStream( IconBytes( 32, Color.SteelBlue, false, 0, 0 ) ) );
    Resources( "Arkanoid/Resources/Arkanoid.resources",
      "$this.Icon", gameIcon, "$this.BackgroundImage", Blank( 64, 64 ), "exitImageBox.BackgroundImage", Blank( 16, 16 ) );
    Resources( "Arkanoid/Resources/AboutBox.resources", "$this.Icon", gameIcon, "$this.BackgroundImage", Blank( 64, 64 ) );
    // imgEditor.ImageStream is left out: Mono cannot serialize an ImageListStreamer.
    Resources( "Arkanoid/Resources/LevelEditor.resources", "$this.Icon", gameIcon );

    // Level -1 fills nothing, since a block needs level > 0, so every BlockInfo is empty.
    Write( "Arkanoid/Resources/Levels/LevelEmpty.xml", Encoding.UTF8.GetBytes( Level( -1 ) ) );
    for( int level = 1; level <= 10; level++ )
      Write( "Arkanoid/Resources/Levels/Level" + level + ".xml", Encoding.UTF8.GetBytes( Level( level ) ) );
  }

  const int LevelColumns = 15;
  const int LevelLines = 15;

  // A level: LevelLines lines of LevelColumns blocks in the XmlSerializer form of LevelData;
  // level -1 is the empty level of the editor. Higher levels have more lines, harder and unbreakable blocks.
  static string Level( int level )
  {
    string[] pictures = { "BlockBlue", "BlockGreen", "BlockOrange", "BlockRed", "BlockWhite", "BlockYellow" };
    StringBuilder xml = new StringBuilder();
    xml.Append( "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" );
    xml.Append( "<LevelData xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n  <Lines>\n" );
    for( int line = 0; line < LevelLines; line++ )
    {
      xml.Append( "    <Line>\n" );
      for( int column = 0; column < LevelColumns; column++ )
      {
        bool filled = level > 0 && line >= 2 && line < 2 + Math.Min( 3 + level / 2, 8 )
          && ( ( column + line + level ) % ( level % 3 + 2 ) != 0 || level < 3 );
        if( !filled )
        {
          xml.Append( "      <BlockInfo />\n" );
          continue;
        }
        bool unbreakable = level >= 5 && line == 2 && column % 4 == 1;
        int hits = unbreakable ? 0 : 1 + ( level >= 4 && line == 2 ? 1 : 0 ) + ( level >= 8 && line == 3 ? 1 : 0 );
        string picture = unbreakable ? "BlockWhite" : pictures[ ( line + level ) % pictures.Length ];
        xml.AppendFormat( "      <BlockInfo nbHit=\"{0}\" blockPicture=\"{1}\"{2} blockPointValue=\"{3}\" />\n", hits, picture,
          unbreakable ? " blockType=\"UnbreakableBlock\"" : "", unbreakable ? 0 : 10 * hits + 5 * ( level - 1 ) );
      }
      xml.Append( "    </Line>\n" );
    }
    xml.Append( "  </Lines>\n</LevelData>\n" );
    return xml.ToString();
  }

  /// <summary>
  /// The bitmap is returned undisposed because ResourceWriter serializes it only at Generate.
  /// </summary>
  static Bitmap Blank( int width, int height )
  {
    Bitmap bitmap = new Bitmap( width, height );
    using( Graphics graphics = Graphics.FromImage( bitmap ) )
      graphics.Clear( Color.LightGray );
    return bitmap;
  }

  static void Image( string path, int width, int height, Color color, ImageFormat format )
  {
    using( Bitmap bitmap = new Bitmap( width, height ) )
    {
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
        graphics.Clear( color );
      MemoryStream stream = new MemoryStream();
      bitmap.Save( stream, format );
      Write( path, stream.ToArray() );
    }
  }

  static void Resources( string path, params object[] entries )
  {
    MemoryStream stream = new MemoryStream();
    ResourceWriter writer = new ResourceWriter( stream );
    // Entries come as name/value pairs; an odd count runs past the end of the array.
    for( int i = 0; i < entries.Length; i += 2 )
      writer.AddResource( ( string )entries[ i ], entries[ i + 1 ] );
    // Generate writes the whole resource file into the stream, so it must run before ToArray.
    writer.Generate();
    Write( path, stream.ToArray() );
    writer.Close();
  }

  // An .ico (or .cur when cursor is true, with its hot spot) holding one 32 bpp square image of one colour.
  static byte[] IconBytes( int size, Color color, bool cursor, int hotX, int hotY )
  {
    MemoryStream stream = new MemoryStream();
    BinaryWriter writer = new BinaryWriter( stream );
    // Each AND-mask row is one bit per pixel, padded to a multiple of 4 bytes; 16 or 32 px both
    // give 4 bytes a row.
    int maskStride = ( ( size + 31 ) / 32 ) * 4;
    // The size of one image entry: a 40-byte info header, 4 bytes per pixel and the AND mask; 16
    // px gives 40 + 1024 + 64 = 1128 bytes, 32 px gives 40 + 4096 + 128 = 4264.
    int imageSize = 40 + size * size * 4 + maskStride * size;
    writer.Write( ( short )0 );
    writer.Write( ( short )( cursor ? 2 : 1 ) );
    writer.Write( ( short )1 );
    // Width and height are single bytes; a size over 255 would be truncated by the cast.
    writer.Write( ( byte )size );
    writer.Write( ( byte )size );
    writer.Write( ( byte )0 );
    writer.Write( ( byte )0 );
    // In an icon these two fields are the planes (1) and bits per pixel (32); in a cursor they
    // hold the hot spot instead.
    writer.Write( ( short )( cursor ? hotX : 1 ) );
    writer.Write( ( short )( cursor ? hotY : 32 ) );
    writer.Write( imageSize );
    // The image data starts after the 6-byte header and the single 16-byte directory entry, at
    // offset 22.
    writer.Write( 6 + 16 );
    writer.Write( 40 );
    writer.Write( size );
    // The height counts the colour image and the mask together, so it is twice the real height.
    writer.Write( size * 2 );
    writer.Write( ( short )1 );
    writer.Write( ( short )32 );
    writer.Write( 0 );
    writer.Write( size * size * 4 + maskStride * size );
    writer.Write( 0 );
    writer.Write( 0 );
    writer.Write( 0 );
    writer.Write( 0 );
    // Pixels are written as B, G, R, A; with one colour throughout, row order does not matter.
    for( int i = 0; i < size * size; i++ )
    {
      writer.Write( color.B );
      writer.Write( color.G );
      writer.Write( color.R );
      writer.Write( color.A );
    }
    // The mask is all zeros, so transparency comes only from the colour's alpha.
    writer.Write( new byte[ maskStride * size ] );
    // Flush must come before ToArray, or bytes still buffered in the BinaryWriter would be
    // missing.
    writer.Flush();
    return stream.ToArray();
  }

  static void Write( string path, byte[] bytes )
  {
    string fullPath = Path.Combine( s_root, path );
    // Missing folders are created; an existing file is overwritten.
    Directory.CreateDirectory( Path.GetDirectoryName( fullPath ) );
    File.WriteAllBytes( fullPath, bytes );
  }
}
