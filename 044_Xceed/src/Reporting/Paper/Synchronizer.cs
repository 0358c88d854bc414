/*
 * Runs the size-synchronization pass for one root group against a page's root renderer.
 */
using System;
namespace Xceed.Reporting.Paper
{
	using Xceed.Reporting.Paper.Render;

	internal class Synchronizer
	{

		public SynchronizedGroup Root;

		#region Constructors -----------------------------------------------
		public Synchronizer()
		{
			Initialize( null );
		}

		public Synchronizer( SynchronizedGroup root )
		{
			Initialize( root );
		}

		private void Initialize( SynchronizedGroup root )
		{
			this.Root = root;
		}
		#endregion	


		#region Methods ----------------------------------------------------
		public void Reset()
		{
			// Root must be set first; the parameterless constructor leaves it null.
			this.Root.Reset();
		}
		
		public bool Synchronize( PageRenderer pageRenderer, ILayoutableRenderer rootRenderer, Environment environment )
		{
			ILayoutable layout = rootRenderer;
			bool result;
			SizeD size;
			// The root renderer is measured first. Only if that succeeds is the synchronized group
			// measured and its limits pushed to the elements.
			result = layout.Area.Layouter.AskMinMax(environment, layout, Limits.InfiniteSize, out size);

			if(result)
			{
				layout = this.Root;
				result = layout.Area.Layouter.AskMinMax(environment, layout, Limits.InfiniteSize, out size);
				// Runs whether or not the group's own AskMinMax succeeded; only that second result
				// is returned.
				this.Root.SetElementSizeLimits();
			}

			return result;
		}
		#endregion
	}
}
