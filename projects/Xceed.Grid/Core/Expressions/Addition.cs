// Ported from 009_XceedEditors/src/Addition.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Shares precedence 12 with Subtraction, below Multiplication and Division (13).
	/// </summary>
	internal class Addition : BinaryOperator
	{
		// Constructors.
		public Addition()
		{
		}
		
		public Addition( Addition template )
			: base ( template )
		{
		}
		
		// Precedence.
		public override int Precedence
		{
			get
			{
				// Lower than the 13 of multiplication and division, so 2+3x4 gives 14.
				return 12;
			}
		}
		
		// Symbol.
		public override string Symbol
		{
			get
			{
				return "+";
			}
		}
		
		// Cloning.
		public override object Clone()
		{
			return new Addition( this );
		}
		
		// Evaluate.
		protected override double Evaluate( double left , double right )
		{
			return left + right;
		}
	}
}
