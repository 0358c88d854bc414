// Ported from 009_XceedEditors/src/ForwardExpression.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Wraps an already evaluable expression, optionally shown in parentheses; value and
	/// evaluability pass straight through from the inner expression.
	/// </summary>
	internal class ForwardExpression : Expression
	{
		// Private members.
		private Expression         m_inner;
		private bool               m_parenthesis;
		
		// Constructors.
		public ForwardExpression( Expression inner , bool parenthesis )
		{
			if( inner == null )
				throw new ArgumentNullException( "inner" );
			
			// The constructor refuses an inner expression that cannot be evaluated, so a wrapped
			// partial operator is rejected at construction.
			if( !inner.CanEvaluate )
				throw new ArgumentException( "The inner expression cannot be evaluated." , "inner" );
			
			m_inner = inner;
			m_parenthesis = parenthesis;
		}
		
		public ForwardExpression( Expression inner )
			: this( inner , false )
		{
		}
		
		public ForwardExpression( ForwardExpression template )
			: base ( template )
		{
			// Cloning the expressions.
			if( template.m_inner != null )
				m_inner = template.m_inner.Clone() as Expression;
			
			// Cloning the rest.
			m_parenthesis = template.m_parenthesis;
		}

		// Value.
		public override bool
							CanEvaluate
		{
			get
			{
				return m_inner.CanEvaluate;
			}
		}
		
		public override double
							Value
		{
			get
			{
				return m_inner.Value;
			}
		}
		
		// Public ~ Common.
		public bool
							Parenthesis
		{
			get
			{
				return m_parenthesis;
			}
		}
		
		// Cloning.
		public override object Clone()
		{
			return new ForwardExpression( this );
		}
		
		// String ~ Formatting.
		public override string
							ToString( IFormatProvider provider )
		{
			if( m_parenthesis )
				return "(" + m_inner.ToString( provider ) + ")";
			else
				return m_inner.ToString( provider );
		}
	}
}
