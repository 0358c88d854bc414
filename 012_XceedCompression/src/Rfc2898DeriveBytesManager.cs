/*
 * Caches derived key records in a list kept sorted by password, then salt length, then salt bytes,
 * so lookups and inserts use binary search. Obtain searches and inserts a fresh record when it is
 * absent, Cache inserts a filled record, and Find only looks, either by exact salt or by salt
 * length alone. Every list access holds m_lock, and an explicit Dispose zeroes the stored
 * encryption keys before dropping the list.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Compression
{
    public class Rfc2898DeriveBytesManager : IDisposable
    {
        #region Nested Types

        /// <summary>
        /// Orders records by password bytes first; the salt then decides by null-ness, by length
        /// and, when full comparison is on, by byte values.
        /// </summary>
        protected class RecordComparer : IComparer<Rfc2898DeriveBytesRecord>
        {
            private bool m_saltFullCompare;

            public RecordComparer( bool saltFullCompare )
            {
                m_saltFullCompare = saltFullCompare;
            }

            /// <summary>
            /// Shorter arrays sort first; equal lengths compare byte by byte, so {1,2} against
            /// {1,5} gives 2 - 5 = -3. The same reference, including two nulls, gives 0.
            /// </summary>
            private static int CompareArrays( byte[] a1, byte[] a2 )
            {
                if( a1 == ( a2 ) ) return 0;
                if( ( a1 == null ) || ( a2 == null ) ) return -1;
                int diff;
                if( ( diff = a1.Length - a2.Length ) != 0 ) return diff;
                for( var i = 0; i < a1.Length; ++i )
                {
                    if( ( diff = a1[ i ] - a2[ i ] ) != 0 ) return diff;
                }
                return 0;
            }

            public int Compare( Rfc2898DeriveBytesRecord x, Rfc2898DeriveBytesRecord y )
            {
                int diff;

                if( ( diff = CompareArrays( x.Password, y.Password ) ) == 0 )
                {
                    var salt1 = x.Salt;
                    var salt2 = y.Salt;
                    // A null salt sorts before any non-null salt, and two null salts are equal.
                    if( salt1 != null )
                    {
                        if( salt2 == null )
                        {
                            diff = 1;
                        }
                        else
                        {
                            int salt1Length = salt1.Length;
                            if( ( diff = salt1Length - salt2.Length ) == 0 )
                            {
                                // With full comparison off, equal-length salts are equal whatever
                                // their bytes.
                                if( m_saltFullCompare )
                                {
                                    for( var i = 0; i < salt1Length; ++i )
                                    {
                                        if( ( diff = salt1[ i ] - salt2[ i ] ) != 0 )
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if( salt2 != null )
                    {
                        diff = -1;
                    }
                }

                return diff;
            }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// The full comparer defines the list order; the partial one ignores salt bytes, which
        /// still agrees with that order because records with one password and one salt length are
        /// contiguous in it.
        /// </summary>
        protected static RecordComparer m_recordComparer = new RecordComparer( true );
        protected static RecordComparer m_partialRecordComparer = new RecordComparer( false );

        #endregion

        #region Private Members

        private List<Rfc2898DeriveBytesRecord> m_data = null;
        private object m_lock;

        #endregion

        #region Constructors

        public Rfc2898DeriveBytesManager()
        {
            // Note that based on the usage of this class, we should never encounter a race/lock contention,
            // where we need to lock an exclusive access object like m_lock.
            m_lock = new object();
            m_data = new List<Rfc2898DeriveBytesRecord>();
        }

        ~Rfc2898DeriveBytesManager()
        {
            Dispose( false );
        }

        #endregion

        #region Dispose Methods

        public void Dispose()
        {
            Dispose( true );

            // Take object off the finalization queue to prevent finalization code
            // for this object from executing a second time.
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Only an explicit dispose touches the records; the finalizer path just drops the list
        /// reference.
        /// </summary>
        protected virtual void Dispose( bool explicitDispose )
        {
            if( m_data != null )
            {
                if( explicitDispose == true )
                {
                    lock( m_lock )
                    {
                        foreach( var record in m_data )
                        {
                            // Clear the encryption key bytes from memory (this is private information).
                            Array.Clear( record.EncryptionKey, 0, record.EncryptionKey.Length );
                        }

                        m_data.Clear();
                    }
                }

                // A second Dispose finds m_data null and does nothing.
                m_data = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches any record with this password and salt length, for instance to find stored keys
        /// before the salt is known; the zeroed salt only sets the length to compare.
        /// </summary>
        public bool FindRfc2898DeriveBytesData( byte[] password, int saltLength, out Rfc2898DeriveBytesRecord record )
        {
            var salt = new byte[ saltLength ];

            return ( FindRfc2898DeriveBytesData( password, salt, m_partialRecordComparer, out record ) >= 0 );
        }

        public bool FindRfc2898DeriveBytesData( byte[] password, byte[] salt, out Rfc2898DeriveBytesRecord record )
        {
            return ( FindRfc2898DeriveBytesData( password, salt, m_recordComparer, out record ) >= 0 );
        }

        /// <summary>
        /// On a hit, record is replaced by the stored instance; on a miss it stays a new unstored
        /// record holding the given password and salt, and the negative index is returned.
        /// </summary>
        protected int FindRfc2898DeriveBytesData( byte[] password, byte[] salt, IComparer<Rfc2898DeriveBytesRecord> comparer, out Rfc2898DeriveBytesRecord record )
        {
            record = new Rfc2898DeriveBytesRecord( password, salt );
            int index;

            lock( m_lock )
            {
                index = m_data.BinarySearch( record, comparer );

                if( index >= 0 )
                    record = m_data[ index ];
            }

            return index;
        }

        /// <summary>
        /// Inserts at the sorted position; a record equal to one already stored is ignored, and the
        /// older one is kept.
        /// </summary>
        public void CacheRfc2898DeriveBytesData( Rfc2898DeriveBytesRecord record )
        {
            lock( m_lock )
            {
                int index = m_data.BinarySearch( record, m_recordComparer );

                if( index < 0 )
                {
                    index = ~index;
                    m_data.Insert( index, record );
                }
            }
        }

        /// <summary>
        /// On a miss the empty record is stored at once and returned with false, so the caller
        /// fills its key fields on that same instance and later searches return it.
        /// </summary>
        public bool ObtainRfc2898DeriveBytesData( byte[] password, byte[] salt, out Rfc2898DeriveBytesRecord record )
        {
            record = new Rfc2898DeriveBytesRecord( password, salt );
            bool found;

            lock( m_lock )
            {
                // Search a record by password and salt.
                int index = m_data.BinarySearch( record, m_recordComparer );

                if( ( found = ( index >= 0 ) ) == true )
                {
                    // Found, so return the values.
                    record = m_data[ index ];
                }
                else
                {
                    // Not found, insert a new record to use later on.
                    index = ~index;
                    m_data.Insert( index, record );
                }
            }

            return found;
        }

        #endregion
    }
}
