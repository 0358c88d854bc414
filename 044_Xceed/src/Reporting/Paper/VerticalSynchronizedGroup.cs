/*
 * Gives a synchronized group whose base constructor receives false for its horizontal flag.
 */
namespace Xceed.Reporting.Paper {
	internal class VerticalSynchronizedGroup : SynchronizedGroup {
		#region Constructors -----------------------------------------------
		public VerticalSynchronizedGroup()
			: base( false )
		{
		}
		#endregion
	}

}
