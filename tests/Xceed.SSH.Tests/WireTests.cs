using System;
using System.IO;
using System.Text;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  /// <summary>
  /// The encodings the key exchange hashes: a byte off and the server refuses the signature.
  /// </summary>
  public class WireTests
  {
    [Fact]
    public void MPIntFollowsTheExamplesOfRfc4251()
    {
      // Zero is written as length 0 with no data bytes.
      Assert.Equal( "00000000", WireTests.Hex( stream => SSHMPInt.Write( new byte[] { 0 }, stream ) ) );
      // The leading zero is dropped because 0x09 has its top bit clear: nine input bytes become
      // length 8.
      Assert.Equal( "0000000809a378f9b2e332a7", WireTests.Hex( stream => SSHMPInt.Write( new byte[] { 0x00, 0x09, 0xa3, 0x78, 0xf9, 0xb2, 0xe3, 0x32, 0xa7 }, stream ) ) );
      // 0x80 has its top bit set, so a zero byte is put in front to keep it positive, giving
      // length 2 and bytes 00 80.
      Assert.Equal( "000000020080", WireTests.Hex( stream => SSHMPInt.Write( new byte[] { 0x80 }, stream ) ) );
    }

    [Fact]
    public void KeyExchangeInitializationIsHashedAsItWasReceived()
    {
      MemoryStream received = new MemoryStream();
      // Message number 20 opens a key exchange initialization, followed by a 16-byte cookie, here
      // all zero.
      received.WriteByte( 20 );
      received.Write( new byte[ 16 ], 0, 16 );

      // Ten name-lists in protocol order; the last two are the empty language lists.
      foreach( string list in new string[] { "diffie-hellman-group14-sha1,kex-strict-s-v00@openssh.com", "rsa-sha2-256,ssh-rsa", "aes128-ctr", "aes128-ctr", "hmac-sha1", "hmac-sha1", "none,zlib@openssh.com", "none", "", "" } )
        SSHString.Write( list, Encoding.ASCII, received );

      // The first-packet-follows flag plus four reserved bytes: 1 + 4 = 5.
      received.Write( new byte[] { 0, 0, 0, 0, 0 }, 0, 5 );
      byte[] bytes = received.ToArray();

      KeyExchangeInitializationPayload payload = new KeyExchangeInitializationPayload();
      int count = 0;
      payload.Read( new MemoryStream( bytes ), ref count );

      Assert.Equal( new string[] { "diffie-hellman-group14-sha1", "kex-strict-s-v00@openssh.com" }, payload.KeyExchangeAlgorithms );
      Assert.Empty( payload.LanguagesClientToServer );
      // RawData must be the received bytes unchanged, since they go into the exchange hash.
      Assert.Equal( bytes, payload.RawData );
    }

    [Fact]
    public void IdentificationLineIsFoundAfterOtherLines()
    {
      SSHIdentificationStringByteReader reader = new SSHIdentificationStringByteReader();
      MemoryStream stream = new MemoryStream( Encoding.ASCII.GetBytes( "Welcome\r\nSSH-2.0-OpenSSH_9.2p1 Debian-2\r\nNEXT" ) );
      reader.ProcessStream( stream );

      Assert.Equal( SSHIdentificationStringByteReader.ReaderState.Ended, reader.State );
      Assert.Equal( "2.0", reader.ProtocolVersion );
      Assert.Equal( "OpenSSH_9.2p1", reader.SoftwareVersion );
      Assert.Equal( "Debian-2", reader.Comments );
      Assert.Equal( "SSH-2.0-OpenSSH_9.2p1 Debian-2", Encoding.ASCII.GetString( reader.GetRawIDString( false ) ) );
      // The reader stops right after the CRLF of the SSH- line, leaving the next byte unread.
      Assert.Equal( 'N', (char)stream.ReadByte() );

      // A stream that ends with no SSH- line must throw, not return a half-read state.
      Assert.Throws<EndOfStreamException>( () => new SSHIdentificationStringByteReader().ProcessStream( new MemoryStream( Encoding.ASCII.GetBytes( "HTTP/1.1 400\r\n" ) ) ) );
    }

    private static string Hex( Action<Stream> write )
    {
      MemoryStream stream = new MemoryStream();
      write( stream );
      // For example bytes 00 0A become "000a": no separators, lower case, to match the expected
      // strings.
      return BitConverter.ToString( stream.ToArray() ).Replace( "-", string.Empty ).ToLowerInvariant();
    }
  }
}
