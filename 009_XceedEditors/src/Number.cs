/*
 * Leaf node holding a fixed BigDouble; it can always be evaluated, and its text is the value
 * formatted with the given provider.
 */
using System;

namespace Xceed.Editors
{
	internal class Number : Expression
	{
		private BigDouble          m_value;
	
		public Number( BigDouble value )
		{
			m_value = value;
		}

		public Number( Number template )
		{
			m_value = template.m_value;
		}

		// Value.
		public override bool
							CanEvaluate
		{
			get
			{
				return true;
			}
		}
		
		public override BigDouble
							Value
		{
			get
			{
				return m_value;
			}
		}

		public override object Clone()
		{
			return new Number( this );
		}
	
		public override string
							ToString( IFormatProvider provider )
		{
			return Value.ToString( provider );
		}
	}
}
