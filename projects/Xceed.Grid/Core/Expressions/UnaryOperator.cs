// Ported from 009_XceedEditors/src/UnaryOperator.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Operator applied to one operand; the printed form puts the symbol after the operand.
	/// </summary>
	internal abstract class UnaryOperator : Operator
	{
		// Protected Members.
		protected Expression         m_operand;
		
		// Constructors.
		public UnaryOperator()
		{
		}
		
		public UnaryOperator( UnaryOperator template )
			: base ( template )
		{
			// Cloning the expressions.
			if( template.m_operand != null )
				m_operand = template.m_operand.Clone() as Expression;
		}
		
		// Public Members.
		public abstract bool
							FunctionStyle
		{
			get;
		}
		
		// Value.
		public override bool
							CanEvaluate
		{
			get
			{
				return m_operand != null && m_operand.CanEvaluate;
			}
		}
		
		public override double
							Value
		{
			get
			{
				if( !CanEvaluate )
					throw new InvalidOperationException( "An attempt was made to evaulate an expression that does not possess all the necessary arguments." );
				else
					return Evaluate( m_operand.Value );
			}
		}
		
		protected abstract double
							Evaluate( double operand );
		
		// Operand.
		public void
							SetOperand( Expression operand )
		{
			// The operand can be set once only; a second call throws.
			if( operand == null )
				throw new ArgumentNullException( "operand" );
			else if( m_operand != null )
				throw new InvalidOperationException( "An attempt was made to set an operand that is already set. An operand cannot be set more than once." );
			else
				m_operand = operand;
		}
		
		// String ~ Formatting.
		public override string
							ToString()
		{
			// Overrides the parameterless ToString only, so the provider-based ToString is still
			// left to subclasses.
			return ( m_operand == null ? "" : m_operand.ToString() ) + Symbol;
		}
	}
}
