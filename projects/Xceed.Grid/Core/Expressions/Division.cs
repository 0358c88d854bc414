// Ported from 009_XceedEditors/src/Division.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Same precedence as Multiplication, so x and ÷ chain left to right: 8÷4x2 gives 4.
	/// </summary>
	internal class Division : BinaryOperator
	{
		// Constructors.
		public Division()
		{
		}
		
		public Division( Division template )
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
				return "÷";
			}
		}
		
		// Cloning.
		public override object Clone()
		{
			return new Division( this );
		}
		
		// Evaluate.
		protected override double Evaluate( double left , double right )
		{
			return left / right;
		}
	}
}
