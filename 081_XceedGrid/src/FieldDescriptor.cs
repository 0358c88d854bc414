using System;
using Xceed.Grid;

namespace Xceed.Grid
{
	internal class FieldDescriptor
	{
		/// <summary>
		/// Throws ArgumentNullException for a null name, displayName or dataType, so these fields
		/// are never null afterwards and GetHashCode can call them without checks.
		/// </summary>
		public FieldDescriptor( string name, string displayName, Type dataType, bool readOnly )
		{
			if( name == null )
				throw new ArgumentNullException( "name" );

			if( displayName == null )
				throw new ArgumentNullException( "displayName" );

			if( dataType == null )
				throw new ArgumentNullException( "dataType" );

			m_readOnly = readOnly;
			m_name = name;
			m_displayName = displayName;
			m_dataType = dataType;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public string DisplayName
		{
			get
			{
				return m_displayName;
			}
		}

		public Type DataType
		{
			get
			{
				return m_dataType;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return m_readOnly;
			}
		}

		private bool m_readOnly;
		private Type m_dataType;
		private string m_name;
		private string m_displayName;

		/// <summary>
		/// XORs the hashes of all four fields, with read-only descriptors flipping bit 30 (2^30).
		/// Equal descriptors therefore always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;

			if( m_readOnly )
				hash ^= 1073741824;

			hash ^= m_name.GetHashCode();
			hash ^= m_displayName.GetHashCode();
			hash ^= m_dataType.GetHashCode();

			return hash;
		}

		/// <summary>
		/// Null or non-FieldDescriptor arguments return false. Otherwise all four fields must
		/// match, and the strings compare by value.
		/// </summary>
		public override bool Equals( object obj )
		{
			FieldDescriptor other = obj as FieldDescriptor;

			if( other == null )
				return false;

			return ( m_readOnly == other.m_readOnly )
				&& ( m_name == other.Name )
				&& ( m_displayName == other.m_displayName )
				&& ( m_dataType == other.m_dataType );
		}
	}
}
