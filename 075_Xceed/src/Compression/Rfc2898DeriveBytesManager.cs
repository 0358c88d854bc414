/*
 * Keeps a sorted cache of key-derivation records, ordered by password and then salt, guarded by
 * one lock so several threads can share it. Lookups and inserts binary-search the list with one of
 * two comparers. The full comparer orders salts by length and then by bytes. The partial comparer
 * stops at salt length, so a search by length finds any record with that password and salt size.
 * Dispose wipes each record's EncryptionKey and then drops the list.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Compression
{

public class Rfc2898DeriveBytesManager : IDisposable

{

    /// <summary>
    /// Full ordering: password, then salt length, then salt bytes; the list is kept sorted by this
    /// comparer.
    /// </summary>
    protected static RecordComparer m_recordComparer = new RecordComparer (true);

    /// <summary>
    /// Coarser ordering that only looks at salt length. Its order agrees with the full one, so
    /// binary search over the same list stays valid.
    /// </summary>
    protected static RecordComparer m_partialRecordComparer = new RecordComparer (false);

    protected class RecordComparer : IComparer<Rfc2898DeriveBytesRecord>

    {

	private bool m_saltFullCompare;

	public RecordComparer( bool saltFullCompare )

	{

	    m_saltFullCompare = saltFullCompare;

	}

	/// <summary>
	/// Same reference gives 0, and only one null gives -1. Otherwise the length difference decides
	/// (lengths 3 and 5 give -2), then the first differing byte.
	/// </summary>
	private static int CompareArrays( byte [] a1, byte [] a2 )

	{

	    if ( a1 == a2 )

	    {

		return 0;

	    }



	    if ( a1 == null || a2 == null )

	    {

		return -1;

	    }



	    int length = a1.Length - a2.Length;



	    if ( length != 0 )

	    {

		return length;

	    }



	    for ( int i = 0; i < a1.Length; ++i )

	    {

		length = ( a1 [i] - a2 [i] );



		if ( length != 0 )

		{

		    return length;

		}

	    }



	    return 0;

	}



	/// <summary>
	/// A null salt sorts before a non-null one.
	/// </summary>
	public int Compare( Rfc2898DeriveBytesRecord x, Rfc2898DeriveBytesRecord y )

	{

	    // fast compare on password

	    int result = CompareArrays( x.Password, y.Password );

	    if ( result == 0 )

	    {

  		// compare on salt

	        byte [] salt1 = x.Salt;

		byte [] salt2 = y.Salt;

		if ( salt1 == null )

		{

		    if ( salt2 != null )

		    {

			result = -1;

		    }

		}

		else if ( salt2 == null )

		{

		    result = 1;

		}

		else

		{

		    int salt1Length = salt1.Length;

		    result = ( salt1Length - salt2.Length );

		    if ( ( result == 0 ) && m_saltFullCompare )

		    {

			for ( int i = 0; i < salt1Length; ++i )

			{

			    result = ( salt1 [i] - salt2 [i] );

			    if ( result != 0 )

			    {

				break;

			    }

			}

		    }

		}

	    }



	    return result;

	}

    }



    private List<Rfc2898DeriveBytesRecord> m_data;

    private Object m_lock;



    public Rfc2898DeriveBytesManager()

    {

	m_lock = (new Object ());

	m_data = ( new List<Rfc2898DeriveBytesRecord>() );

    }



    ~Rfc2898DeriveBytesManager()

    {

        this.Dispose(false);

    }



    public void Dispose()

    {

        this.Dispose(true);

	GC.SuppressFinalize(this);

    }



    protected virtual void Dispose(Boolean explicitDispose)

    {

	if ( m_data != null )

	{

 	    if ( explicitDispose )

	    {

		lock ( m_lock )

		{

		    foreach ( Rfc2898DeriveBytesRecord rec in m_data )

		    {

			// Zeroes key bytes before the records are released.
			Array.Clear( (Array) rec.EncryptionKey, 0, rec.EncryptionKey.Length );

		    }



		    m_data.Clear();

		}

	    }



	    m_data = null;

	}

    }



    public Boolean FindRfc2898DeriveBytesData( byte[] password, int saltLength, out Rfc2898DeriveBytesRecord record )

    {

	// The zero-filled salt only carries its length; the partial comparer never reads its bytes.
	byte [] salt = new byte[ saltLength ];

	return ( FindRfc2898DeriveBytesData( password, salt, m_partialRecordComparer, out record ) >= 0 );

    }



    public Boolean FindRfc2898DeriveBytesData( byte[] password, byte[] salt, out Rfc2898DeriveBytesRecord record )

    {

	return ( FindRfc2898DeriveBytesData( password, salt, m_recordComparer, out record ) >= 0 );

    }



    protected int FindRfc2898DeriveBytesData( byte[] password, byte[] salt, IComparer<Rfc2898DeriveBytesRecord> comparer, out Rfc2898DeriveBytesRecord record )

    {

	record = new Rfc2898DeriveBytesRecord( password, salt );



	int index;

	lock ( m_lock )

	{

	    index = m_data.BinarySearch( record, comparer );

	    if ( index >= 0 )

	    {

		record = m_data[ index ];

	    }

	}



	return index;

    }



    public void CacheRfc2898DeriveBytesData( Rfc2898DeriveBytesRecord record )

    {

	lock ( m_lock )

	{

	    int index = m_data.BinarySearch( record, m_recordComparer );

	    if ( index < 0 )

	    {

		// A miss returns the complement of the insertion point, e.g. -3 becomes 2. Inserting there
		// keeps the order, and matches are never duplicated.
		index = ~index;



		m_data.Insert( index, record );

	    }

	}

    }



    /// <summary>
    /// On a hit, returns true with the cached record. On a miss, the new record is inserted and
    /// returned, and the result is false.
    /// </summary>
    public Boolean ObtainRfc2898DeriveBytesData( byte[] password, byte[] salt, out Rfc2898DeriveBytesRecord record )

    {

	record = new Rfc2898DeriveBytesRecord( password, salt );



	lock ( m_lock )

	{

	    int index = m_data.BinarySearch( record, m_recordComparer );

	    if ( index >= 0 )

	    {

		record = m_data[ index ];



		return true;

	    }



	    index = ~index;



	    m_data.Insert( index, record );

	}

	

	return false;

    }

}

}
