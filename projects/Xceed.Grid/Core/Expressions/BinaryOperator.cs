// Ported from 009_XceedEditors/src/BinaryOperator.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Operator with a left and right operand; the left must always be set before the right, and
	/// each can be set only once.
	/// </summary>
	internal abstract class BinaryOperator : Operator
	{
		// Protected Members.
		protected Expression         m_leftOperand;
		protected Expression         m_rightOperand;
		
		// Constructors.
		public BinaryOperator()
		{
		}
		
		/// <summary>
		/// Deep copy: both operands are cloned, so the copy and the template share no subtree.
		/// </summary>
		public BinaryOperator( BinaryOperator template )
		{
			// Cloning the expressions.
			if( template.m_leftOperand != null )
				m_leftOperand = template.m_leftOperand.Clone() as Expression;
			if( template.m_rightOperand != null )
				m_rightOperand = template.m_rightOperand.Clone() as Expression;
		}
		
		// Public Members.
		public abstract int
							Precedence
		{
			// Criterion to attribute a precedence value to binary operators ~ operations.
			get;
		}
		
		// Value.
		public override bool
							CanEvaluate
		{
			get
			{
				// False until both sides are set, which is how the builder's pending operators are
				// recognised as unfinished.
				return m_leftOperand != null && m_rightOperand != null && m_leftOperand.CanEvaluate && m_rightOperand.CanEvaluate;
			}
		}
		
		public override double
							Value
		{
			get
			{
				if( !CanEvaluate )
					throw new InvalidOperationException( "An attempt was made to evaluate an expression that cannot be evaluated." );
				else
					return Evaluate( m_leftOperand.Value , m_rightOperand.Value );
			}
		}
		
		protected abstract double
							Evaluate( double left , double right );
		
		// Operands.
		public Expression
							LeftOperand
		{
			get
			{
				return m_leftOperand;
			}
		}
		
		public void
							SetLeftOperand( Expression left )
		{
			if( left == null )
				throw new ArgumentNullException( "left" );
			
			if( m_leftOperand != null )
				throw new InvalidOperationException( "An attempt was made to set the left side of an operand which was already set. The left side of an operand can not be set more than once." );
			else
				m_leftOperand = left;
		}
		
		public void
							SetRightOperand( Expression right )
		{
			if( right == null )
				throw new ArgumentNullException( "right" );
			
			// The right operand is refused until the left is set, so operators can only be
			// completed in left-to-right order.
			if( m_leftOperand == null )
				throw new InvalidOperationException( "An attempt was made to set the right side of an operand before the left. The left side of an operand must be set before the right." );
			else if( m_rightOperand != null )
				throw new InvalidOperationException( "An attempt was made to set the right side of an operand which was already set. The right side of an operand can not be set more than once." );
			else
				m_rightOperand = right;
		}
		
		// String ~ Formatting.
		public override string
							ToString( IFormatProvider provider )
		{
			// A missing side prints as nothing, so a pending 5+ displays as "5+".
			return ( m_leftOperand == null ? "" : m_leftOperand.ToString( provider ) ) + Symbol + ( m_rightOperand == null ? "" : m_rightOperand.ToString( provider ) );
		}
	}
}
