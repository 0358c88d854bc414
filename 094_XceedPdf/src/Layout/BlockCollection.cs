/*
 * Holds an ordered, growable array of Block references whose first Size slots are in use, with
 * append, insert and remove operations that keep the items contiguous. Appends and inserts call
 * Grow before writing past capacity, and ShiftRight and ShiftLeft move the items after a position
 * to open or close a gap. Buffer exposes the raw array, so its length is the capacity, not the
 * count.
 */
using System;
namespace Xceed.Pdf.Layout
{

    public class BlockCollection
    {
        private Block[] m_buffer;
        private int m_size;
        private int m_capacity;
        private int m_growCapacity;

        internal BlockCollection() :
            this( 10 )
        {
        }

        internal BlockCollection( int capacity )
        {
            m_capacity = capacity;
            m_growCapacity = 0;

            m_buffer = new Block[ capacity ];

            m_size = 0;
        }

        public Block[] Buffer
        {
            get
            {
                return m_buffer;
            }
        }

        public int Size
        {
            get
            {
                return m_size;
            }
        }

		/// <summary>
		/// Reads and writes the raw array, so slots from Size up to capacity are reachable and only
		/// the array length bounds the index.
		/// </summary>
		public Block this[ int index ]
		{
			get
			{
				return m_buffer[ index ];
			}
			set
			{
				m_buffer[ index ] = value;
			}
		}

		internal int GrowCapacity
		{
			get
			{
				return m_growCapacity;
			}
			set
			{
				m_growCapacity = value;
			}
		}

        /// <summary>
        /// With GrowCapacity 0 the capacity doubles, and Math.Max lets a zero capacity become 1;
        /// otherwise it adds GrowCapacity. Example: 10 becomes 20, or 14 with GrowCapacity 4.
        /// </summary>
        private void Grow()
        {
            if ( m_growCapacity == 0 )
                m_capacity += Math.Max( m_capacity, 1 );
            else
            {
                m_capacity += m_growCapacity;
            }


            Block [] buffer = new Block[ m_capacity ];
            for( int index = 0; index < m_size; index++ )
                buffer[ index ] = m_buffer[ index ];

            m_buffer = buffer;
        }

        private void ShiftRight( int index, int shift )
        {
            int count = 0;
            while ( ( m_size - count ) > index )
            {
                count++;
                m_buffer[ m_size + shift - count ] = m_buffer[ m_size - count ];
                m_buffer[ m_size - count ] = null;
            }

            m_size += shift;
        }

        /// <summary>
        /// Example: size 6, Remove(1, 2) calls ShiftLeft(3, 2), copying slots 3..5 into 1..3 and
        /// giving size 3 - 2 + 3 = 4.
        /// </summary>
        private void ShiftLeft( int index, int shift )
        {
            int write = index - shift;
            int read = index;
            
            int scan = write;
            int valid = 0;
            while( scan < m_size )
            {
                if ( ( write < m_size ) && ( write >= 0 )
                    && ( read < m_size ) && ( read >= 0 ) )
                {
                    m_buffer[ write ] = m_buffer[ read ];
                    valid++;
                }

                write++;
                read++;
                scan++;
            }

            m_size = index - shift + valid;
			if ( m_size < 0 )
				m_size = 0;
        }
		
		/// <summary>
		/// Returns the index the value was stored at.
		/// </summary>
		internal int Add( Block value )
		{
			if ( m_size >= m_capacity )
				Grow();
			
			m_buffer[ m_size ] = value;
			m_size++;
	
            return ( m_size - 1 );
		}

		internal void Add( Block[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		internal void Add( Block[] buffer, int size )
		{
			Add( buffer, 0, size );
		}

		/// <summary>
		/// Copies at most size items starting at offset, stopping early at the end of buffer and
		/// growing one step at a time as needed.
		/// </summary>
		internal void Add( Block[] buffer, int offset, int size )
		{
			for ( int scan = offset, max = buffer.Length; 
				( scan < max ) && ( scan < ( offset + size ) ); 
				scan++ ) 
			{
				if ( m_size >= m_capacity )
					Grow();

				m_buffer[ m_size ] = buffer[ scan ];
				m_size++;
			}
		}

		internal void Insert( Block value, int index )
		{
			if ( index < m_size )
			{
				if ( m_size >= m_capacity )
					Grow();

				ShiftRight( index, 1 );

				m_buffer[ index ] = value;
			}
			else
			{
				Add( value );
			}
		}

		internal void Insert( Block[] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		internal void Insert( Block[] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}

		/// <summary>
		/// Example: buffer length 4, offset 1, size 10 gives max 4 and count 3. All growth happens
		/// before the shift because ShiftRight writes up to slot m_size + count - 1.
		/// </summary>
		internal void Insert( Block[] buffer, int offset, int size, int index )
		{
			if ( index < m_size )
			{
				int max = buffer.Length;
				if ( max > ( offset + size ) )
					max = offset + size;

				int count = max - offset;
				if ( count < 0 )
					count = 0;

				while ( ( m_size + count ) > m_capacity )
					Grow();
				
				ShiftRight( index, count );

				for ( int scan = offset; scan < max; scan++ ) 
				{
					m_buffer[ index ] = buffer[ scan ];
					index++;
				}
			}
			else
			{
				// At or past Size the range is appended, so it lands at Size rather than at index.
				Add( buffer, offset, size );
			}
		}
		
		public void Remove( int index )
		{
			ShiftLeft( index + 1, 1 );
		}

		public void Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

        internal void Clear()
        {
            // Set all item to null to release memeory Garbage collection
            for( int index = 0; index < m_size; index++ )
                m_buffer[ index ] = null;

            m_size = 0;
        }
	}	
}
