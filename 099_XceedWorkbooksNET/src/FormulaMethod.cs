/*
 * A formula function receives its argument values as one list and returns a single result object.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
	internal delegate Object FormulaFunction( IList<Object> values );
}
