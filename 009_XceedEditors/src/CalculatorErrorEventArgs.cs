/*
 * Wraps a single CalculatorErrors value, fixed at construction and exposed read-only through
 * Error.
 */
using System;

namespace Xceed.Editors
{
	public class CalculatorErrorEventArgs : EventArgs
	{

		public CalculatorErrorEventArgs( CalculatorErrors calculatorError )
		{
			m_error = calculatorError;
		}

		public CalculatorErrors Error
		{
			get
			{
				return m_error;
			}
		}

		CalculatorErrors m_error;
	}
}
