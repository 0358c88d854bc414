// Ported from 009_XceedEditors/src/Operator.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Adds the Symbol string used when operators are printed.
	/// </summary>
	internal abstract class Operator : Expression
	{
		// Constructors.
		public Operator()
		{
		}
		
		public Operator( Operator template )
			: base ( template )
		{
		}
		
		// Public ~ Common.
		public abstract string
							Symbol
		{
			get;
		}
	}
}
