using System;

namespace Xceed.Grid.Editors.Expressions

{
	internal class Factorial : UnaryOperator
	{
		public override string Symbol
		{
			get
			{
				return "!";
			}
		}

		public override bool FunctionStyle
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Rejects negative and fractional operands before recursing, so the recursion always
		/// reaches the base case.
		/// </summary>
		protected override double Evaluate( double operand )
		{
			if( operand < 0
			 || Math.Floor( operand ) != operand )
			{
				throw new ArgumentOutOfRangeException( "operand", operand, "The operand must be a whole number greater than or equal to 0." );
			}

			// Above 170 the product overflows to infinity, so deep recursion is not needed; this also
			// covers infinity and operands too large to step down by one in double precision.
			if( operand > 170 )
			{
				return double.PositiveInfinity;
			}

			// Both 0! and 1! are 1, which ends the recursion; for example 4 gives 4 * 3 * 2 * 1 =
			// 24.
			if( operand <= 1 )
			{
				return 1;
			}

			return operand * Evaluate( operand - 1 );
		}
	}
}
