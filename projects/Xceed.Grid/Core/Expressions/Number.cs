// Ported from 009_XceedEditors/src/Number.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Leaf holding a fixed value; it can always be evaluated.
	/// </summary>
	internal class Number : Expression
	{
		private double          m_value;
	
		public Number( double value )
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
		
		public override double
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
