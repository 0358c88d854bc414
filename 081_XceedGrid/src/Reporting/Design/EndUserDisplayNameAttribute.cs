/*
 * Attaches an end-user display name to a member; a null name is stored as an empty string, and
 * equality and hashing use that stored name.
 */
using System;

namespace Xceed.Grid.Reporting.Design
{
	[AttributeUsage( AttributeTargets.All )]
	public class EndUserDisplayNameAttribute : Attribute
	{
		public EndUserDisplayNameAttribute( string displayName )
		{
			// Normalising null to empty lets GetHashCode and IsDefaultAttribute read the string
			// without null checks.
			m_displayName = ( displayName == null ) ? String.Empty : displayName;
		}

		public override bool Equals( object obj )
		{
			if( obj == this )
				return true;

			EndUserDisplayNameAttribute attrib = ( obj as EndUserDisplayNameAttribute );

			return ( attrib != null && attrib.DisplayName == m_displayName );
		}

		public override int GetHashCode()
		{
			return m_displayName.GetHashCode();
		}

		public override bool IsDefaultAttribute()
		{
			// An empty name is the default state, so [EndUserDisplayName(null)] and
			// [EndUserDisplayName("")] both count as default.
			return ( m_displayName.Length == 0 );
		}

		public string DisplayName
		{
			get
			{
				return m_displayName;
			}
		}

		private string m_displayName;
	}
}
