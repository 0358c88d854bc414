using System;

namespace Xceed.Zip.ReaderWriter
{
   /// <summary>
   /// Provides data for the <see cref="Xceed.Zip.ZipReader.ZipReaderByteProgression"/> event.
   /// </summary>
   public class ZipReaderByteProgressionEventArgs : EventArgs
   {
      /// <summary>
      /// Without a total, the size is stored as -1, which makes Percent return -1 instead of
      /// dividing.
      /// </summary>
      public ZipReaderByteProgressionEventArgs( ZipItemLocalHeader zipItemLocalHeader, Int64 bytesProcessed )
         : this( zipItemLocalHeader, bytesProcessed, -1 )
      {
      }

      public ZipReaderByteProgressionEventArgs( ZipItemLocalHeader zipItemLocalHeader, Int64 bytesProcessed, Int64 totalBytesCount )
      {
         m_bytesProcessed = bytesProcessed;
         m_uncompressedSize = totalBytesCount;
         m_zipItemLocalHeader = zipItemLocalHeader;
      }

      /// <summary>
      /// Gets the count of bytes of the current file that have been processed.
      /// </summary>
      public Int64 BytesProcessed
      {
         get
         {
            return m_bytesProcessed;
         }
      }

      /// <summary>
      /// Gets the total count of bytes of the current file.
      /// </summary>
      public Int64 UncompressedSize
      {
         get
         {
            return m_uncompressedSize;
         }
      }

      /// <summary>
      /// Gets the percentage (from 0 to 100) of the file that has been processed.
      /// If the count of bytes of the file is unknown, -1 will be returned.
      /// </summary>
      public Int16 Percent
      {
         get
         {
            // Only the exact value -1 marks an unknown size; other negative totals go on to the
            // division.
            if( m_uncompressedSize == -1 )
               return -1;

            if( m_uncompressedSize == 0 )
               return 100;

            // For example, 50 processed of 200 gives 25; more bytes than the total give 100. A
            // total of 0 is reported as fully processed above.
            return checked( (Byte)Math.Min( 100, ( m_bytesProcessed * 100 ) / m_uncompressedSize ) );
         }
      }

      /// <summary>
      /// Gets the zip item local header associated with the current file.
      /// </summary>
      /// <exception cref="System.NullReferenceException">
      /// The ZipItemLocalHeader is null.
      /// </exception>
      public Xceed.Zip.ZipItemLocalHeader ZipItemLocalHeader
      {
         get
         {
            if( m_zipItemLocalHeader == null )
               throw new System.NullReferenceException( "ZipItemLocalHeader is null." );
            return m_zipItemLocalHeader;
         }
      }

      private Int64 m_bytesProcessed;
      private Int64 m_uncompressedSize;
      private ZipItemLocalHeader m_zipItemLocalHeader;
   }

   public class ZipReaderInvalidPasswordEventArgs : EventArgs
   {
      public ZipReaderInvalidPasswordEventArgs( ZipItemLocalHeader zipItemLocalHeader )
      {
         m_zipItemLocalHeader = zipItemLocalHeader;
         // NewPassword starts empty rather than null, so a handler that sets nothing yields an
         // empty string.
         m_newPassword = String.Empty;
      }

      /// <summary>
      /// Gets the ZipItemHeader associated with the current file.
      /// </summary>
      /// <exception cref="System.NullReferenceException">
      /// The ZipItemLocalHeader is null.
      /// </exception>
      public Xceed.Zip.ZipItemLocalHeader ZipItemLocalHeader
      {
         get
         {
            if( m_zipItemLocalHeader == null )
               throw new System.NullReferenceException( "ZipItemLocalHeader is null." );
            return m_zipItemLocalHeader;
         }
      }

      /// <summary>
      /// The handler sets Abort to stop processing instead of retrying with NewPassword.
      /// </summary>
      public Boolean Abort
      {
         get
         {
            return m_abort;
         }
         set
         {
            m_abort = value;
         }
      }

      public String NewPassword
      {
         get
         {
            return m_newPassword;
         }
         set
         {
            m_newPassword = value;
         }
      }

      public String OldPassword
      {
         get
         {
            // This reads the header field directly, without the null check used by
            // ZipItemLocalHeader. A null header therefore fails here with a plain null
            // dereference.
            return m_zipItemLocalHeader.EncryptionPassword;
         }
      }

      private ZipItemLocalHeader m_zipItemLocalHeader;
      private String m_newPassword;
      private Boolean m_abort;
   }

   /// <summary>
   /// Provides data for the <see cref="Xceed.Zip.ZipWriter.ZipWriterByteProgression"/> event.
   /// </summary>
   public class ZipWriterByteProgressionEventArgs : EventArgs
   {
      /// <summary>
      /// Writer progress carries no total byte count, so there is no percentage to compute.
      /// </summary>
      public ZipWriterByteProgressionEventArgs( ZipItemLocalHeader zipItemLocalHeader, Int64 bytesProcessed )
      {
         m_bytesProcessed = bytesProcessed;
         m_zipItemLocalHeader = zipItemLocalHeader;
      }

      /// <summary>
      /// Gets the count of bytes that have been processed: Added to the zip file for an archive operation.
      /// </summary>
      public Int64 BytesProcessed
      {
         get
         {
            return m_bytesProcessed;
         }
      }

      /// <summary>
      /// Gets the ZipItemHeader associated with the current file.
      /// </summary>
      /// <exception cref="System.NullReferenceException">
      /// The ZipItemLocalHeader is null.
      /// </exception>
      public Xceed.Zip.ZipItemLocalHeader ZipItemLocalHeader
      {
         get
         {
            if( m_zipItemLocalHeader == null )
               throw new System.NullReferenceException( "ZipItemLocalHeader is null." );
            return m_zipItemLocalHeader;
         }
      }

      private Int64 m_bytesProcessed;
      private ZipItemLocalHeader m_zipItemLocalHeader;
   }
}

namespace Xceed.Zip.ReaderWriter
{
   /// <summary>
   /// The exception that is thrown when the structure of a zip file is invalid or cannot match the default specification.
   /// </summary>
   public class InvalidZipStructureException : ZipReaderException
   {
      private const string m_defaultMessage = "The internal structure of the zip file is invalid. The file may be corrupted, or it may not be a zip file.";

      public InvalidZipStructureException()
          : base( InvalidZipStructureException.m_defaultMessage )
      {
      }

      public InvalidZipStructureException( String message )
          : base( message )
      {
      }
   }
}

namespace Xceed.Zip.ReaderWriter
{
   public class ZipReaderException : System.Exception
   {
      #region Constructor

      /// <summary>
      /// The null is cast so that the call binds to the two-argument constructor.
      /// </summary>
      public ZipReaderException( System.String message )
          : this( message, (System.Exception)null )
      {
      }

      public ZipReaderException( System.String message, System.Exception innerException )
          : base( message, innerException )
      {
         // Null and empty messages are both stored as String.Empty, so m_message is never null.
         if( String.IsNullOrEmpty( message ) )
            m_message = String.Empty;
         else
            m_message = message;

         m_innerException = innerException;
      }
      #endregion

      private System.Exception m_innerException;

      private string m_message;
   }

   public class ZipWriterException : System.Exception
   {
      #region Constructor

      /// <summary>
      /// The null is cast so that the call binds to the two-argument constructor.
      /// </summary>
      public ZipWriterException( System.String message )
          : this( message, (System.Exception)null )
      {
      }

      public ZipWriterException( System.String message, System.Exception innerException )
          : base( message, innerException )
      {
         // Null and empty messages are both stored as String.Empty, so m_message is never null.
         if( String.IsNullOrEmpty( message ) )
            m_message = String.Empty;
         else
            m_message = message;

         m_innerException = innerException;
      }
      #endregion

      private System.Exception m_innerException;
      private string m_message;
   }
}
