/*
 * Holds Synchronizer objects and applies Reset or Synchronize to every one of them in list order.
 */
using System.Collections;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	internal class SynchronizerCollection : CollectionBase
	{
		#region Methods ----------------------------------------------------
		public void Reset()
		{
			foreach( Synchronizer synch in base.List )
			{
				synch.Reset();
			}
		}

		public int Add( Synchronizer item )
		{
			// A null item is not added, and -1 is returned.
			int returnVal = -1;

			if(item != null)
			{
				returnVal = base.List.Add(item);
			}
			
			return returnVal;
		}

		public void Remove( Synchronizer item)
		{
			if(item != null)
			{
				base.List.Remove(item);
			}
		}

		public void Synchronize( PageRenderer pageRenderer, ILayoutableRenderer rootRenderer, Environment environment)
		{
			foreach( Synchronizer synch in base.List )
			{
				// Each Synchronize result is discarded, and a false result does not stop the loop.
				synch.Synchronize(pageRenderer, rootRenderer, environment);
			}
		}
		#endregion
	}
}
