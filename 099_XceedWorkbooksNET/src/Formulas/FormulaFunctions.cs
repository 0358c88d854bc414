/*
 * Gives the shape of a formula function: a list of argument values in, one result object out.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET.Formulas
{
	internal delegate object FormulaFunction( IList<object> values );
}
