/*
 * Wraps a single CalculatorFunctions value, set once by the constructor and exposed read-only
 * through Function.
 */
using System;

namespace Xceed.Editors
{
	public class CalculatorFunctionEventArgs : EventArgs
	{
		public CalculatorFunctionEventArgs( CalculatorFunctions function )
		{
			m_function = function;
		}
		
		public CalculatorFunctions Function
		{
			get
			{
				return m_function;
			}
		}

		CalculatorFunctions m_function;
	}
}
