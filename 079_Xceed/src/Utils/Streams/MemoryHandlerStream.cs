/*
 * Wraps another stream and limits reading, writing and seeking to what flags passed at
 * construction allow; each Can* property reports its flag combined with the inner stream's own
 * capability. Every member first checks that the wrapper has not been disposed, then either throws
 * NotSupportedException for a disallowed operation or forwards the call unchanged. Disposing
 * explicitly raises ClosingStream once and drops the reference to the inner stream without closing
 * it.
 */
using System;
using System.IO;

namespace Xceed.Utils.Streams
{
    internal class MemoryHandlerStream : Stream
    {
        private MemoryHandlerStream()
        {
        }

        public MemoryHandlerStream( Stream innerStream, bool allowRead, bool allowWrite )
            : this( innerStream, allowRead, allowWrite, true )
        {
        }

        /// <summary>
        /// The three-argument constructor forwards here with allowSeek true; the flags cannot be
        /// changed after construction.
        /// </summary>
        public MemoryHandlerStream( Stream innerStream, bool allowRead, bool allowWrite, bool allowSeek )
        {
            if( innerStream == null )
                throw new ArgumentNullException( "innerStream" );

            m_innerStream = innerStream;

            m_allowRead = allowRead;
            m_allowWrite = allowWrite;
            m_allowSeek = allowSeek;
        }

        #region Finalization/disposal

        /// <summary>
        /// Passing false means the ClosingStream event is not raised when the object is finalized
        /// rather than disposed.
        /// </summary>
        ~MemoryHandlerStream()
        {
            Dispose( false );
        }

        protected override void Dispose( bool disposing )
        {
            if( !m_disposed )
            {
                // The m_disposed guard ensures subscribers are notified at most once, even if
                // Dispose is called repeatedly.
                if( disposing && ( this.ClosingStream != null ) )
                    this.ClosingStream( this, new NotifyStreamArgs( null ) );

                // The inner stream is only released, not closed or disposed here, so whoever
                // created it must close it.
                m_innerStream = null;
                m_disposed = true;
            }
        }

        /// <summary>
        /// Must run before any use of m_innerStream, which is null once disposed.
        /// </summary>
        private void CheckIfDisposed()
        {
            if( m_disposed )
                throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );
        }

        #endregion

        #region Public properties

        public override bool CanRead
        {
            get
            {
                this.CheckIfDisposed();

                // For example, allowRead true over an inner stream that cannot read yields false,
                // and Read still forwards to the inner stream.
                return ( m_allowRead && m_innerStream.CanRead );
            }
        }

        public override bool CanSeek
        {
            get
            {
                this.CheckIfDisposed();

                return ( m_allowSeek && m_innerStream.CanSeek );
            }
        }

        public override bool CanWrite
        {
            get
            {
                this.CheckIfDisposed();

                return ( m_allowWrite && m_innerStream.CanWrite );
            }
        }

        /// <summary>
        /// Length is not gated by the seek flag, so it is forwarded even when seeking is
        /// disallowed.
        /// </summary>
        public override long Length
        {
            get
            {
                this.CheckIfDisposed();

                return m_innerStream.Length;
            }
        }

        public override long Position
        {
            // Reading the position is allowed regardless of the seek flag; only the setter is
            // restricted.
            get
            {
                this.CheckIfDisposed();

                return m_innerStream.Position;
            }
            set
            {
                this.CheckIfDisposed();

                if( !m_allowSeek )
                    throw new NotSupportedException( "This transient stream does not permit seeking." );

                m_innerStream.Position = value;
            }
        }

        #endregion

        #region Public methods

        public override void Flush()
        {
            this.CheckIfDisposed();

            m_innerStream.Flush();
        }

        public override long Seek( long offset, SeekOrigin origin )
        {
            this.CheckIfDisposed();

            if( !m_allowSeek )
                throw new NotSupportedException( "This transient stream does not permit seeking." );

            return m_innerStream.Seek( offset, origin );
        }

        /// <summary>
        /// Changing the length is governed by the seek flag, not the write flag.
        /// </summary>
        public override void SetLength( long value )
        {
            this.CheckIfDisposed();

            if( !m_allowSeek )
                throw new NotSupportedException( "This transient stream does not permit seeking." );

            m_innerStream.SetLength( value );
        }

        public override int Read( byte[] buffer, int offset, int count )
        {
            this.CheckIfDisposed();

            if( !m_allowRead )
                throw new NotSupportedException( "This transient stream does not permit reading." );

            return m_innerStream.Read( buffer, offset, count );
        }

        public override void Write( byte[] buffer, int offset, int count )
        {
            this.CheckIfDisposed();

            if( !m_allowWrite )
                throw new NotSupportedException( "This transient stream does not permit writing." );

            m_innerStream.Write( buffer, offset, count );
        }

        public override int ReadByte()
        {
            this.CheckIfDisposed();

            if( !m_allowRead )
                throw new NotSupportedException( "This transient stream does not permit reading." );

            return m_innerStream.ReadByte();
        }

        public override void WriteByte( byte value )
        {
            this.CheckIfDisposed();

            if( !m_allowWrite )
                throw new NotSupportedException( "This transient stream does not permit writing." );

            m_innerStream.WriteByte( value );
        }

        #endregion

        #region Public events

        /// <summary>
        /// Raised from Dispose(true) with this wrapper as sender.
        /// </summary>
        public event ClosingStreamEventHandler ClosingStream;

        #endregion

        #region Private information

        private bool m_disposed = false;
        private Stream m_innerStream;

        private bool m_allowRead;
        private bool m_allowWrite;
        private bool m_allowSeek;

        #endregion
    }
}
