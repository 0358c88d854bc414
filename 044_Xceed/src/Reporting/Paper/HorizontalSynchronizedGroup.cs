/*
 * Gives a synchronized group whose base constructor receives true for its horizontal flag.
 */
namespace Xceed.Reporting.Paper {
	internal class HorizontalSynchronizedGroup : SynchronizedGroup {
		#region Constructors -----------------------------------------------
		public HorizontalSynchronizedGroup()
			: base( true )
		{
		}
		#endregion
	}
}
