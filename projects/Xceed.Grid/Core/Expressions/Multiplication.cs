// Ported from 009_XceedEditors/src/Multiplication.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Precedence 13 binds tighter than + and - (12); the symbol is the letter x, the same as the
	/// button caption.
	/// </summary>
	internal class Multiplication : BinaryOperator
	{
		// Constructors.
		public Multiplication()
		{
		}
		
		public Multiplication( Multiplication template )
			: base ( template )
		{
		}
		
		// Precedence.
		public override int Precedence
		{
			get
			{
				return 13;
			}
		}
		
		// Symbol.
		public override string Symbol
		{
			get
			{
				return "x";
			}
		}
		
		// Cloning.
		public override object Clone()
		{
			return new Multiplication( this );
		}
		
		// Evaluate.
		protected override double Evaluate( double left , double right )
		{
			return left * right;
		}
	}
}
