/*
 * Binary operator node computing left minus right; it shares precedence 12 with addition, so
 * chains group left to right and 5-2+1 gives 4.
 */
namespace Xceed.Editors
{
	internal class Subtraction : BinaryOperator
	{
		// Constructors.
		public Subtraction()
		{
		}
		
		public Subtraction( Subtraction template )
			: base ( template )
		{
		}
		
		// Precedence.
		public override int Precedence
		{
			get
			{
				return 12;
			}
		}
		
		// Symbol.
		public override string Symbol
		{
			get
			{
				return "-";
			}
		}
		
		// Cloning.
		public override object Clone()
		{
			return new Subtraction( this );
		}
		
		// Evaluate.
		protected override BigDouble Evaluate( BigDouble left , BigDouble right )
		{
			return left - right;
		}
	}
}
