// Ported from 009_XceedEditors/src/ExpressionBuilder.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;
using System.Globalization;
using System.Collections;

namespace Xceed.Grid.Editors.Expressions
{		
	/// <summary>
	/// Builds an expression from keystrokes. m_incomplete is a stack of operators and open
	/// parentheses still waiting for operands; m_complete holds finished subexpressions. Only the
	/// last entry of each is ever read or removed.
	/// </summary>
	internal class ExpressionBuilder
	{
		// Private Members.
		private ArrayList          m_complete = new ArrayList();
		private ArrayList          m_incomplete = new ArrayList();
		private double          m_lastNumber = 0d;
		/// <summary>
		/// True when the last item on m_complete is a value just keyed in; a following value
		/// replaces it instead of stacking.
		/// </summary>
		private bool               m_lastPushWasValue;
		private int                m_parenthesisCount;
		
		// Constructors.
		public ExpressionBuilder()
		{
		}
		
		/// <summary>
		/// Deep copy of both stacks, so evaluating the copy leaves the template unchanged.
		/// </summary>
		public ExpressionBuilder( ExpressionBuilder template )   
		{
			// Cloning expressions.
			int count = template.m_complete.Count;
			
			m_complete = new ArrayList( count );
			for( int i = 0 ; i < count ; i++ )
			{
				Expression xp = template.m_complete[ i ] as Expression;
				
				if( xp == null )
					m_complete.Add( null );
				else
					m_complete.Add( xp.Clone() );
			}
			
			count = template.m_incomplete.Count;
			
			m_incomplete = new ArrayList( count );
			for( int i = 0 ; i < count ; i++ )
			{
				Expression xp = template.m_incomplete[ i ] as Expression;
				
				if( xp == null )
					m_incomplete.Add( null );
				else
					m_incomplete.Add( xp.Clone() );
			}
			
			// Cloning the rest.
			m_lastNumber = template.m_lastNumber;
			m_lastPushWasValue = template.m_lastPushWasValue;
			m_parenthesisCount = template.m_parenthesisCount;
		}
		
		// Public Members.
		public double
							LastNumber
		{
			get
			{
				return m_lastNumber;
			}
			set
			{
				m_lastNumber = value;
			}
		}
		
		public string
							GetExpression()
		{
			return GetExpression( CultureInfo.CurrentCulture );
		}
		
		/// <summary>
		/// The incomplete stack is printed first: with 2+ pending and 3 complete, the text is
		/// "2+3".
		/// </summary>
		public string Expression
		{
			get
			{
				return this.GetExpression();
			}
		}

		public string
							GetExpression( IFormatProvider provider )
		{
			string expr = string.Empty;
			
			foreach( Expression xp in m_incomplete )
				expr += xp.ToString( provider );
			
			foreach( Expression xp in m_complete )
				expr += xp.ToString( provider );
			
			return expr;
		}

    public int ParenthesisCount
    {
      get
      {
        return m_parenthesisCount;
      }
    }
		
		public bool
							CanReset
		{
			get
			{
				return m_complete.Count > 0 || m_incomplete.Count > 0;
			}
		}
		
		public void
							Reset()
		{
			m_complete.Clear();
			m_incomplete.Clear();
			
			m_lastPushWasValue = false;
			m_lastNumber = 0d;
			
			m_parenthesisCount = 0;
		}
		
		/// <summary>
		/// Closes every pending operator and open parenthesis, then pops the result. With nothing
		/// entered it returns the previous LastNumber, and the parenthesis count is always reset.
		/// </summary>
		public double
							Evaluate()
		{
			while( m_incomplete.Count > 0 )
				CompleteLastExpression();
			
			if( m_complete.Count > 0 )
			{
				Expression xp = (Expression)m_complete[ m_complete.Count - 1 ];
				
				RemoveLast( m_complete );
				
				m_lastPushWasValue = false;
				m_lastNumber = xp.Value;
			}
			
			m_parenthesisCount = 0;
			
			return m_lastNumber;
		}
		
		private void
							CompleteLastExpression()
		{
			System.Diagnostics.Debug.Assert( m_incomplete.Count > 0 );
			
			// Pops one pending item: an open parenthesis only lowers the count, while a binary
			// operator takes its right side from m_complete.
			Expression xp = (Expression)RemoveLast( m_incomplete );
			
			// Decoration
			if( xp is Decoration )
			{
				if( xp is BeginParenthesis )
					m_parenthesisCount--;
			}
			// UnaryOperator
			else if( xp is UnaryOperator )
			{
				throw new NotSupportedException( "The specified expression is not supported." );
			}
			// BinaryOperator
			else if( xp is BinaryOperator )
			{
				BinaryOperator oper = (BinaryOperator)xp;
				
				Expression right = null;
				// With no right operand keyed in, the last number is reused: 5+ then evaluate
				// gives 5+5 = 10.
				if( m_complete.Count == 0 )
					right = new Number( m_lastNumber );
				else
					right = (Expression)RemoveLast( m_complete );
				
				oper.SetRightOperand( right );
				
				m_complete.Add( oper );
				
				m_lastPushWasValue = true;
				m_lastNumber = oper.Value;
			}
			// Unknown
			else
			{
				throw new InvalidOperationException( "An attempt was made to complete an unknown expression." );
			}
		}
		
		public void
							PushValue( Expression expression )
		{
			if( expression == null )
				throw new ArgumentNullException( "expression" );
			
			if( !expression.CanEvaluate )
				throw new ArgumentException( "The pushed value cannot be evaluated.", "expression" );
			
			// Two values in a row: the newer one replaces the older one rather than forming an
			// operand.
			if( m_lastPushWasValue )
				m_complete.RemoveAt( m_complete.Count - 1 );
			
			m_complete.Add( expression );
			
			m_lastPushWasValue = true;
			m_lastNumber = expression.Value;
		}
		
		public void
							PushOperator( UnaryOperator unary )
		{
			if( unary == null )
				throw new ArgumentNullException( "unary" );
			
			Expression right = null;
			// Like binary completion, it falls back to the last number when nothing is complete.
			if( m_complete.Count == 0 )
				right = new Number( m_lastNumber );
			else
				right = (Expression)RemoveLast( m_complete );
			
			unary.SetOperand( right );
			
			m_complete.Add( unary );
			
			m_lastPushWasValue = true;
			m_lastNumber = unary.Value;
		}
		
		public void
							PushOperator( BinaryOperator binary )
		{
			if( binary == null )
				throw new ArgumentNullException( "binary" );
			
			// Is the last push not an expression completion?
			if( m_lastPushWasValue )
			{
				// Extracting the left side.
				Expression left = (Expression)RemoveLast( m_complete );
				
				// Insert the left side at the position indicated by the specified the precedence.
				while( m_incomplete.Count > 0 )
				{
					Expression inc = (Expression)m_incomplete[ m_incomplete.Count - 1 ];
					
				// Decoration.
					if( inc is Decoration )
					{
						// An open parenthesis stops the folding, so operators inside the
						// parentheses do not bind to those outside.
						if( inc is BeginParenthesis )
							break;
						else
							throw new NotSupportedException( "The specified expression is not supported." );
					}
				// BinaryOperator.
					else if( inc is BinaryOperator )
					{
						BinaryOperator sameLevel = (BinaryOperator)inc;
						
						if( sameLevel.Precedence < binary.Precedence )
							break;
						
						// Completing the same precedence level and winning the left.
						sameLevel = (BinaryOperator)RemoveLast( m_incomplete );
						sameLevel.SetRightOperand( left );
						left = sameLevel;
						
						m_lastNumber = sameLevel.Value;
					}
				// Unknown.
					else
					{
						throw new NotSupportedException( "The specified expression is not supported." );
					}
				}
				
				// Setting the left operand.
				binary.SetLeftOperand( left );
				
				// Incompleting the new binary operator.
				m_incomplete.Add( binary );
				
				// Settings for the next push.
				m_lastPushWasValue = false;
			}
			// Two (2) operators are pushed consecutively.
			else
			{
				// Two operators in a row: the new one replaces the pending one and keeps its left
				// side, so 5 + x acts as 5x.
				if( m_incomplete.Count > 0 )
				{
					Expression inc = (Expression)m_incomplete[ m_incomplete.Count - 1 ];
					
					if( inc is BinaryOperator )
					{
						BinaryOperator oper = (BinaryOperator)RemoveLast( m_incomplete );
						
						binary.SetLeftOperand( oper.LeftOperand );
						
						// Enlisting the new binary operator.
						m_incomplete.Add( binary );
						
						// Settings for the next push.
						m_lastPushWasValue = false;
					}
					else
					{
						throw new NotSupportedException( "The specified expression is not supported." );
					}
				}
				else
				{
					// An operator with nothing before it starts from the last number, so a result
					// can be chained directly.
					binary.SetLeftOperand( new Number( m_lastNumber ) );
					
					// Enlisting the new binary operator.
					m_incomplete.Add( binary );
					
					// Settings for the next push.
					m_lastPushWasValue = false;
				}
			}
		}
		
		public void
							PushDecoration( Decoration decoration )
		{
			if( decoration == null )
				throw new ArgumentNullException( "decoration" );
			
			// A close parenthesis completes pending items until it reaches the nearest open
			// parenthesis. With no open parenthesis it empties the stack and the count is
			// unchanged.
			if( decoration is EndParenthesis )
			{
				while( m_incomplete.Count > 0 )
				{
					if( m_incomplete[ m_incomplete.Count - 1 ] is BeginParenthesis )
					{
						RemoveLast( m_incomplete );
						
						m_parenthesisCount--;
						
						// Just in case there is an expression included.
						if( m_complete.Count == 0 )
						{
							m_lastPushWasValue = false;
							break;
						}
						
						// Wraps the inner result so it is printed with parentheses and acts as one
						// value.
						ForwardExpression fwd = new ForwardExpression( (Expression)RemoveLast( m_complete ) , true );
						
						m_complete.Add( fwd );
						
						m_lastPushWasValue = true;
						break;
					}
					else
					{
						CompleteLastExpression();
					}
				}
			}
			else
			{
				if( decoration is BeginParenthesis )
					m_parenthesisCount++;
				
				m_incomplete.Add( decoration );
				
				m_lastPushWasValue = false;
				// A new open parenthesis or other decoration sets LastNumber to zero, so an empty
				// () contributes 0.
				m_lastNumber = 0d;
			}
		}
		
		private static object
							RemoveLast( ArrayList list )
		{
			// Returns null on an empty list instead of throwing; casting callers then get null.
			if( list.Count == 0 )
				return null;
			else
			{
				object last = list[ list.Count - 1 ];
				
				list.RemoveAt( list.Count - 1 );
				
				return last;
			}
		}
		
	}
}
