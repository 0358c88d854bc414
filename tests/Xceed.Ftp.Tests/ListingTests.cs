using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class ListingTests
  {
    [Fact]
    public void NavigatesFoldersAndListsThemWithListAndMlsd()
    {
      string folder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "listing" );
      Directory.CreateDirectory( Path.Combine( folder, "sub" ) );
      File.WriteAllBytes( Path.Combine( folder, "data.bin" ), new byte[ 1234 ] );
      File.WriteAllText( Path.Combine( folder, "sub", "inner.txt" ), "inner" );

      FtpClient client = FtpTestServer.Connect( null );

      try
      {
        client.ChangeCurrentFolder( "/listing/sub" );
        Assert.Equal( "/listing/sub", client.GetCurrentFolder() );
        client.ChangeToParentFolder();
        Assert.Equal( "/listing", client.GetCurrentFolder() );

        // LIST, read by the Unix parser.
        FtpItemInfoList items = client.GetFolderContents();
        FtpItemInfo[] all = items.Cast<FtpItemInfo>().OrderBy( i => i.Name ).ToArray();
        Assert.Equal( new[] { "data.bin", "sub" }, all.Select( i => i.Name ).ToArray() );
        Assert.Equal( FtpItemType.File, all[ 0 ].Type );
        Assert.Equal( 1234, all[ 0 ].Size );
        Assert.Equal( FtpItemType.Folder, all[ 1 ].Type );
        Assert.Equal( DateTime.Now.Year, all[ 0 ].DateTime.Year );

        // MLSD, after OPTS MLST.
        client.ChangeListingMethod( ListingMethod.MachineFormat );
        Assert.Equal( ListingMethod.MachineFormat, client.ListingMethod );
        FtpItemInfo[] machine = client.GetFolderContents().Cast<FtpItemInfo>()
          .Where( i => i.Name != "." && i.Name != ".." ).OrderBy( i => i.Name ).ToArray();
        Assert.Equal( new[] { "data.bin", "sub" }, machine.Select( i => i.Name ).ToArray() );
        Assert.Equal( 1234, machine[ 0 ].Size );
        Assert.Equal( FtpItemType.Folder, machine[ 1 ].Type );

        // A folder that does not exist: the server's error reply.
        FtpReplyException exception = Assert.Throws<FtpReplyException>( () => client.ChangeCurrentFolder( "/no-such-folder" ) );
        Assert.Equal( 550, exception.Reply.ReplyCode );
      }
      finally
      {
        client.Disconnect();
      }
    }

    [Fact]
    public void ParsesDosVmsAndAS400ListingLines()
    {
      FtpListingParserList dos = NewList( new FtpDosListingParser() );
      FtpItemInfo[] dosItems = dos.ParseListing( new[]
      {
        "01-15-21  03:04PM       <DIR>          docs",
        "12-31-2020  11:59AM                 1234 read me.txt",
      } ).Cast<FtpItemInfo>().ToArray();

      Assert.Equal( 2, dosItems.Length );
      Assert.Equal( "docs", dosItems[ 0 ].Name );
      Assert.Equal( FtpItemType.Folder, dosItems[ 0 ].Type );
      Assert.Equal( "read me.txt", dosItems[ 1 ].Name );
      Assert.Equal( 1234, dosItems[ 1 ].Size );
      Assert.Equal( new DateTime( 2020, 12, 31, 11, 59, 0 ), dosItems[ 1 ].DateTime );

      FtpListingParserList vms = NewList( new FtpVmsListingParser() );
      FtpItemInfo[] vmsItems = vms.ParseListing( new[]
      {
        "FILE44.FDF;9 49/49  22-JUN-2013 09:31:40 [DISK$USER001] (RWED,RWED,RWED,RE)",
        "AFILE44.DCL;15",
        "  5/5  7-JUN-2010 09:16:18 [DISK$USER] (RWED,RWED,RWED,RE)",
      } ).Cast<FtpItemInfo>().ToArray();

      Assert.Equal( 2, vmsItems.Length );
      Assert.Equal( "FILE44.FDF", vmsItems[ 0 ].Name );
      Assert.Equal( 49 * 512, vmsItems[ 0 ].Size );
      Assert.Equal( new DateTime( 2013, 6, 22, 9, 31, 40 ), vmsItems[ 0 ].DateTime );
      Assert.Equal( "AFILE44.DCL", vmsItems[ 1 ].Name );
      Assert.Equal( 5 * 512, vmsItems[ 1 ].Size );

      FtpListingParserList as400 = NewList( new FtpAS400ListingParser() );
      FtpItemInfo[] as400Items = as400.ParseListing( new[]
      {
        "QSYS           77824 02/23/11 11:59:28 *DIR       QOpenSys/",
        "QPGMR          20480 09/02/14 15:01:04 *FILE      MYLIB.FILE",
        "QPGMR                                  *MEM       MYLIB.FILE/MEMBER.MBR",
      } ).Cast<FtpItemInfo>().ToArray();

      Assert.Equal( new[] { "QOpenSys", "MYLIB.FILE/MEMBER.MBR" }, as400Items.Select( i => i.Name ).ToArray() );
      Assert.Equal( FtpItemType.Folder, as400Items[ 0 ].Type );
      Assert.Equal( 77824, as400Items[ 0 ].Size );
      Assert.Equal( 20480, as400Items[ 1 ].Size );
      Assert.Equal( new DateTime( 2014, 9, 2, 15, 1, 4 ), as400Items[ 1 ].DateTime );
    }

    [Fact]
    public void KeepsAnUndatedAS400EntryThatFollowsAHeldOne()
    {
      FtpListingParserList as400 = NewList( new FtpAS400ListingParser() );
      FtpItemInfo[] items = as400.ParseListing( new[]
      {
        "J8D9I023  454  9/25/08 10:29:08 *STMF    OS400_DEPOSIT/CM0058080915A.072",
        "FLR                               *FLR     D9R0022",
        "DSPF                74  9/22/08 16:51:57 *FILE    D9R0022/PMTEMLT",
      } ).Cast<FtpItemInfo>().ToArray();

      Assert.Equal( new[] { "OS400_DEPOSIT/CM0058080915A.072", "D9R0022", "D9R0022/PMTEMLT" }, items.Select( i => i.Name ).ToArray() );
      Assert.Equal( FtpItemType.Folder, items[ 1 ].Type );
    }

    [Fact]
    public void ListingEventCanRejectOrAcceptLines()
    {
      FtpListingParserList parsers = NewList( new FtpUnixListingParser() );
      parsers.ParsingListingLine += delegate( object sender, ParsingListingLineEventArgs e )
      {
        // Drop the hidden file, keep the line no parser understood.
        if( e.Item.Name == ".hidden" )
          e.Valid = false;
        else if( !e.Valid )
        {
          e.Item.Name = e.Line;
          e.Valid = true;
        }
      };

      FtpItemInfo[] items = parsers.ParseListing( new[]
      {
        "-rw-r--r--   1 owner group     42 Jan  5  2020 .hidden",
        "-rw-r--r--   1 owner group     42 Jan  5  2020 visible.txt",
        "garbage line",
      } ).Cast<FtpItemInfo>().ToArray();

      Assert.Equal( new[] { "visible.txt", "garbage line" }, items.Select( i => i.Name ).ToArray() );
    }

    private static FtpListingParserList NewList( FtpListingParser parser )
    {
      FtpClient client = NewClient();
      FtpListingParserList list = client.ListingParsers;
      list.Clear();
      list.Add( parser );
      return list;
    }

    private static FtpClient NewClient()
    {
      Xceed.Tests.DesignTimeLicence.Enter();
      return new FtpClient();
    }
  }
}
