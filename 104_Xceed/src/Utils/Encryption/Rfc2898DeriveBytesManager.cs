/*
 * Caches records of derived keys so that a password and salt pair is only processed once. All
 * records live in one list, sorted by the full comparer: first by ordinal password, then by salt
 * presence, salt length and salt bytes. Every insert goes at the complement of a failed binary
 * search, which keeps that order. Every search and insert holds m_lock. Find returns a match or a
 * fresh uncached record, Cache adds a record if it is absent, and Obtain does both. Dispose drops
 * the list, so all calls must come before it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Xceed.Utils.Encryption
{
    internal class Rfc2898DeriveBytesManager : IDisposable
    {
        /// <summary>
        /// Orders records by ordinal password, then by salt; with full compare off, salts of equal
        /// length count as equal.
        /// </summary>
        protected class RecordComparer : IComparer<Rfc2898DeriveBytesRecord>
        {
            private bool m_saltFullCompare;

            public RecordComparer( bool saltFullCompare )
            {
                m_saltFullCompare = saltFullCompare;
            }

            public int Compare( Rfc2898DeriveBytesRecord x, Rfc2898DeriveBytesRecord y )
            {
                int retValue;

                // Salt is checked only when the passwords are equal; a null salt sorts before any
                // non-null salt.
                if( ( retValue = StringComparer.Ordinal.Compare( x.Password, y.Password ) ) == 0 )
                {
                    byte[] xSalt = x.Salt;
                    byte[] ySalt = y.Salt;

                    if( xSalt != null )
                    {
                        if( ySalt == null )
                        {
                            retValue = 1;
                        }
                        else
                        {
                            int xSaltLength = xSalt.Length;
                            int firstSaltCount = xSaltLength;

                            // Shorter salts sort first; for example, lengths 8 and 16 give -8.
                            // Bytes are compared only in full mode, so partial mode returns 0 here
                            // for equal lengths.
                            if( ( retValue = checked( xSaltLength - ySalt.Length ) ) == 0 && m_saltFullCompare )
                            {
                                for( int loop = 0; loop < firstSaltCount; loop = checked( loop + 1 ) )
                                {
                                    // Bytes are unsigned, so each difference lies in -255..255,
                                    // and the first differing byte decides.
                                    if( ( retValue = checked( xSalt[ loop ] - ySalt[ loop ] ) ) != 0 )
                                        break;
                                }
                            }
                        }
                    }
                    else if( ySalt != null )
                    {
                        retValue = -1;
                    }
                }

                return retValue;
            }
        }

        protected static RecordComparer m_recordComparer = new RecordComparer( true );
        /// <summary>
        /// The partial order is coarser than the full one, so a binary search with either comparer
        /// works on the list sorted by the full one.
        /// </summary>
        protected static RecordComparer m_partialRecordComparer = new RecordComparer( false );


        private List<Rfc2898DeriveBytesRecord> m_data;
        private object m_lock;

        #region constructor and destructor
        public Rfc2898DeriveBytesManager()
        {
            m_lock = new object();
            m_data = new List<Rfc2898DeriveBytesRecord>();
        }

        ~Rfc2898DeriveBytesManager()
        {
            this.Dispose( false );
        }

        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// From the finalizer only the reference is dropped; an explicit call zeroes each
        /// encryption key under the lock before it clears the list.
        /// </summary>
        protected virtual void Dispose( bool explicitDispose )
        {
            if( m_data != null )
            {
                if( explicitDispose )
                {
                    lock( m_lock )
                    {
                        foreach( Rfc2898DeriveBytesRecord record in m_data )
                        {
                            if( record.EncryptionKey != null )
                                Array.Clear( record.EncryptionKey, 0, record.EncryptionKey.Length );
                        }

                        m_data.Clear();
                    }
                }

                m_data = null;
            }
        }
        #endregion constructor and destructor

        /// <summary>
        /// Matches on password and salt length only, returning whichever such record the binary
        /// search lands on; the zero-filled salt is only a search key. On a miss, record is a new
        /// uncached record with that blank salt.
        /// </summary>
        public bool FindRfc2898DeriveBytesData( string password, int saltLength, out Rfc2898DeriveBytesRecord record )
        {
            byte[] salt = new byte[ saltLength ];
            int result = this.FindRfc2898DeriveBytesData( password, salt, m_partialRecordComparer, out record );

            return result >= 0;
        }

        public bool FindRfc2898DeriveBytesData( string password, byte[] salt, out Rfc2898DeriveBytesRecord record )
        {
            int result = this.FindRfc2898DeriveBytesData( password, salt, m_recordComparer, out record );

            return result >= 0;
        }

        /// <summary>
        /// Returns the search index, which is negative on a miss; record then stays the new key
        /// record built from the arguments and is not added.
        /// </summary>
        protected int FindRfc2898DeriveBytesData( string password, byte[] salt, IComparer<Rfc2898DeriveBytesRecord> comparer, out Rfc2898DeriveBytesRecord record )
        {
            record = new Rfc2898DeriveBytesRecord( password, salt );

            int recordIndex;
            lock( m_lock )
            {
                recordIndex = m_data.BinarySearch( record, comparer );

                if( recordIndex >= 0 )
                    record = m_data[ recordIndex ];
            }

            return recordIndex;
        }

        /// <summary>
        /// A record equal under the full comparer is left in place and the new one is not stored.
        /// </summary>
        public void CacheRfc2898DeriveBytesData( Rfc2898DeriveBytesRecord record )
        {
            int crtRecordIndex;

            lock( m_lock )
            {
                crtRecordIndex = m_data.BinarySearch( record, m_recordComparer );

                if( crtRecordIndex < 0 )
                {
                    crtRecordIndex = ~crtRecordIndex;
                    m_data.Insert( crtRecordIndex, record );
                }
            }
        }

        /// <summary>
        /// Works like Find followed by Cache, but under one lock, so two threads cannot both insert
        /// the same password and salt.
        /// </summary>
        public bool ObtainRfc2898DeriveBytesData( string password, byte[] salt, out Rfc2898DeriveBytesRecord record )
        {
            //The following condition means that the objectfound
            //was retrieved from the list.
            //If it is false, the object was created and added to the list.

            record = new Rfc2898DeriveBytesRecord( password, salt );

            bool result;
            int crtRecordIndex;

            lock( m_lock )
            {
                crtRecordIndex = m_data.BinarySearch( record, m_recordComparer );

                if( result = ( crtRecordIndex >= 0 ) )
                {
                    record = m_data[ crtRecordIndex ];
                }
                else
                {
                    crtRecordIndex = ~crtRecordIndex;
                    m_data.Insert( crtRecordIndex, record );
                }
            }

            return result;
        }
    }
}
