/*
 * Sends LIST, NLST or MLSD with an optional path and reads the whole listing from the data channel
 * into memory. The listing is decoded with the engine's encoding, split into lines and published
 * as a frozen StringList. Errors while buffering or decoding complete the command's AsyncResult
 * with an FtpException. Errors outside that block are rethrown in wrapped form. The data stream is
 * always closed and TransferEnd always runs.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Sockets;
using Xceed.Utils.Streams;
using Xceed.Utils.Threading;

namespace Xceed.Ftp.Engine
{
  internal class ListFtpCommand : FtpDataConsumerCommand
  {
    public ListFtpCommand( string pathName, ListingMethod listingMethod, bool namesOnly )
    {
      // Names-only listing maps only to NLST, so it cannot be combined with MLSD.
      if( namesOnly == true && listingMethod == ListingMethod.MachineFormat )
        throw new FtpInternalException( "Name only listing is not supported with MachineListing method" );

      // A null path becomes empty, and ToString then sends the command without an argument.
      m_pathName = ( pathName == null ) ? string.Empty : pathName;

      m_listingMethod = listingMethod;
      m_namesOnly = namesOnly;
    }

    protected ListFtpCommand( ListFtpCommand template )
      : base( template )
    {
      m_listingMethod = template.m_listingMethod;
      m_namesOnly = template.m_namesOnly;
      m_pathName = template.m_pathName;
    }

    public StringList Lines
    {
      get
      {
        return m_lines;
      }
    }

    private bool m_namesOnly;
    private ListingMethod m_listingMethod;
    private string m_pathName = string.Empty;
    private StringList m_lines = new StringList( true, true );

    public override BaseFtpCommand GetCopy()
    {
      return new ListFtpCommand( this );
    }

    public override string ToString()
    {
      string command;

      switch( m_listingMethod )
      {
        case ListingMethod.Standard:
          command = ( m_namesOnly == true ) ? "NLST" : "LIST";
          break;

        case ListingMethod.MachineFormat:
          command = "MLSD";
          break;

        default:
          // Only Standard and MachineFormat produce a command string. Any other value throws.
          throw new FtpInternalException( "Unexpected listing format" );
      }

      if( m_pathName.Length > 0 )
        command += " " + m_pathName;

      return command;
    }

    protected override bool ProcessData( Stream dataStream )
    {
      try
      {
        FtpCommandAsyncResult commandAsyncResult = this.AsyncResult;

        MemoryStream memoryStream = new MemoryStream();
        // The listing is copied through a TransientStream wrapper, and memoryStream itself is then
        // rewound and read.
        Stream transientStream = new TransientStream( memoryStream );

        try
        {
          // A null progression means no Progression events are raised for a listing.
          this.CopyStream( dataStream, transientStream, null );

          memoryStream.Seek( 0, SeekOrigin.Begin );

          using( StreamReader reader = new StreamReader(
            memoryStream,
            this.CommandChannel.Engine.Encoding ) )
          {
            StringList lines = new StringList();

            string line = null;
            while( ( line = reader.ReadLine() ) != null )
              lines.AddOne( line );

            // m_lines is replaced only after every line is read, so a failure keeps the previous
            // list.
            lines.Freeze();
            m_lines = lines;
          }
        }
        catch( FtpException ex )
        {
          // The error goes to the command result instead of being thrown, and ProcessData still
          // returns true.
          if( commandAsyncResult != null )
            commandAsyncResult.Complete( ex, null );
        }
        catch( Exception ex )
        {
          if( commandAsyncResult != null )
            commandAsyncResult.Complete( new FtpInternalException( "An unexpected error occurred while processing the data.", ex ), null );
        }

        return true;
      }
      catch( FtpException )
      {
        throw;
      }
      catch( IOException ex )
      {
        throw new FtpIOException( "An error occurred while reading from the data channel.", ex );
      }
      catch( Exception ex )
      {
        throw new FtpInternalException( "An unexpected error occurred while processing the data.", ex );
      }
      finally
      {
        dataStream.Close();

        // TransferEnd signals m_transferComplete, which the successful completion path in the base
        // class waits on.
        TransferEnd();
      }
    }
  }
}
