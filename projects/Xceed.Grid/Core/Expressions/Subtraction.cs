// Ported from 009_XceedEditors/src/Subtraction.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
namespace Xceed.Grid.Editors.Expressions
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
		protected override double Evaluate( double left , double right )
		{
			return left - right;
		}
	}
}
