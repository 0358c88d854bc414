/*
 * Marks members as shown or hidden for end users; equality and hashing go by the flag alone, so
 * two separate instances with the same flag compare equal.
 */
using System;

namespace Xceed.Grid.Reporting.Design
{
	[AttributeUsage( AttributeTargets.All )]
	public class EndUserBrowsableAttribute : Attribute
	{
		public EndUserBrowsableAttribute( bool browsable )
		{
			m_browsable = browsable;
		}

		public override bool Equals( object obj )
		{
			if( obj == this )
				return true;

			EndUserBrowsableAttribute attrib = ( obj as EndUserBrowsableAttribute );

			return ( attrib != null && attrib.Browsable == m_browsable );
		}

		public override int GetHashCode()
		{
			return m_browsable.GetHashCode();
		}

		/// <summary>
		/// The browsable state (true) is the default, so only [EndUserBrowsable(false)] counts as a
		/// non-default marking.
		/// </summary>
		public override bool IsDefaultAttribute()
		{
			return ( m_browsable );
		}

		public bool Browsable
		{
			get
			{
				return m_browsable;
			}
		}

		private bool m_browsable;
	}
}
