using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
internal class Horizontal2DLayouter : VerticalLayouter, I2DLayouter
{
	protected override ILayoutable
		AskChildrenSizeLimits(
		object context, ILayoutable groupLayoutable, GroupArea groupArea, IEnumerable layoutables,
		GroupAreaResults groupAreaResults, SizeLimits childrenSizeLimits, SizeLimits constraints,
		IPositionedEnumerator maxItemsEnumerator, LayoutableCollection parentList, ref Axis aspectAxis,
		out int count, out SizeD spaceNeeded )
	{
		// Fixed constraints mean a second pass: the rows built by the earlier pass are reused from
		// the results instead of being rebuilt from the source items.
		bool fixedConstraints = constraints.IsFixed();
		MasterList masterList;
		GroupList list;

		if( fixedConstraints )
		{
			list = (GroupList) groupAreaResults.Layoutables;
			masterList = list.MasterList;
			// With no enumerable the master list cannot grow, so this pass only walks the items
			// and rows already collected.
			masterList.Enumerable = null;
			masterList.FixedConstraints = true;
		}
		else
		{
			masterList = new MasterList( groupArea.Layoutables, layoutables, fixedConstraints,
				groupLayoutable, groupArea, groupAreaResults, parentList, context );
			list = new GroupList( masterList );
		}

		IList oldList = groupArea.Layoutables;
		// The base vertical layouter reads the group area's layoutables, so it must see the row
		// list while it runs; the original list is put back right after.
		groupArea.Layoutables = list;

		AskMinMaxEnumerable masterListWrapper = new AskMinMaxEnumerable( list, masterList );

		ILayoutable overflow = base.AskChildrenSizeLimits( context, groupLayoutable, groupArea,
			masterListWrapper, groupAreaResults, childrenSizeLimits, constraints, maxItemsEnumerator,
			parentList, ref aspectAxis, out count, out spaceNeeded );

		groupArea.Layoutables = oldList;
		// Count reports the original children, not the number of rows.
		count = oldList.Count;

		groupAreaResults.Layoutables = list;
		if( masterListWrapper.LastEnumeratorCreated != null )
		{
			// EndIndex of the last row is the master list index of the last item that was placed;
			// every source item past it did not fit.
			SubList lastSubList = masterListWrapper.LastEnumeratorCreated.LastUsedSubList;
			int lastIndex = ( lastSubList != null ) ? lastSubList.EndIndex : -1;

			// Walks backwards so each RemoveAt leaves the indexes still to visit unchanged. If
			// lastIndex is -1 (last row empty), every item is cut off.
			for( int i = oldList.Count - 1; i > lastIndex; i-- )
			{
				ILayoutable layoutable = (ILayoutable) ( oldList[ i ] );
				oldList.RemoveAt( i );
				layoutable.Results.TriggerCutOff(
					layoutable, LayoutPhase.AskSizeLimits, parentList, context );
			}
		}

		return overflow;
	}

	// Because the 2D layouter takes each child more than once to measure it, the dynamic nature of
	// the master list is needed...
	protected class AskMinMaxEnumerable : IEnumerable
	{
		public GroupList Groups;
		public MasterList MasterList;
		public AskMinMaxEnumerator LastEnumeratorCreated;

		public AskMinMaxEnumerable( GroupList groups, MasterList masterList )
		{
			this.Groups = groups;
			this.MasterList = masterList;
			LastEnumeratorCreated = null;
		}

		#region IEnumerable Members

		/// <summary>
		/// Each new enumerator replaces the one recorded here; the caller reads the last row's
		/// extent from the most recently created enumerator only.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			this.LastEnumeratorCreated = new AskMinMaxEnumerator( this.Groups, this.MasterList );
			return LastEnumeratorCreated;
		}
		#endregion

	} // End Class AskMinMaxEnumerable

	// Because the 2D layouter takes each child more than once to measure it, the dynamic nature of
	// the master list is needed...
	protected class AskMinMaxEnumerator : IEnumerator
	{
		public GroupList Groups;
		public MasterList MasterList;

		protected SubList LastSubListInternal;
		protected int IndexInternal;

		public AskMinMaxEnumerator( GroupList groups, MasterList masterList )
		{
			this.Groups = groups;
			this.MasterList = masterList;

			this.Reset();
		}

		#region IEnumerator Members

		public void Reset()
		{
			// Restarting rows keeps the source enumeration already open, so items already in the
			// master list are not pulled again.
			this.MasterList.Reset();

			if( this.Groups.Count > 0 )
			{
				// A reset resumes after the last row already built, because rows kept in Groups
				// are walked again before any new row is made.
				Row lastRow = this.Groups.LastRow;
				LastSubListInternal = (SubList) lastRow.GroupArea.Layoutables;
			}
			else
			{
				LastSubListInternal = null;
			}

			IndexInternal = -1;
		}

		public object Current
		{
			get
			{
				return this.Groups[ IndexInternal ];
			}
		}

		public bool MoveNext()
		{
			bool bGrew;

			int nNextIndex = IndexInternal + 1;

			if( nNextIndex < this.Groups.Count )
			{
				IndexInternal = nNextIndex;
				bGrew = true;
			}
			else
			{
				// A negative limit means unlimited rows; otherwise no row is added once Groups
				// holds that many.
				int groupAreaMaxChildrenIndexedWithSecondaryAxis = MasterList.GroupArea.MaxSecondaryAxisItems;

				if( groupAreaMaxChildrenIndexedWithSecondaryAxis < 0 ||
					this.Groups.Count < groupAreaMaxChildrenIndexedWithSecondaryAxis )
				{
					if( LastSubListInternal != null )
					{
						// The new row starts right after the last item of the previous row; with
						// no previous row this gives index 0.
						nNextIndex = LastSubListInternal.EndIndex;
					}
					else
					{
						nNextIndex = -1;
					}
					nNextIndex += 1;

					// May pull one more item from the source; false means every item is already
					// placed in a row, so no empty row is created.
					bGrew = this.MasterList.HasMoreElements( nNextIndex );

					if( bGrew )
					{
						Row newGroup = new Row( new GroupAreaResultsNonCopying() );
						LastSubListInternal = MasterList.CreateSubList( nNextIndex );

						Groups.LastRow = newGroup;

						ILayoutable response = newGroup;

						GroupArea groupArea = newGroup.GroupArea;
						groupArea.Layouter = Layouters.HorizontalLayouter;
						groupArea.KeepTogether = this.MasterList.GroupArea.KeepTogether;
						groupArea.Layoutables = LastSubListInternal;

						if( MasterList.FixedConstraints )
						{
							// If we are using fixed constraints, the results for our Horizontal
							// (and the child results) need to get the aspect axis we where asked
							// to use.
							// And we keep the results copying the results already asked.
							response.Results.AspectAxis =
								MasterList.GroupAreaResults.AspectAxis;
						}

						// The results may return a layoutable other than newGroup (for example a
						// copy kept from an earlier pass); that response is what goes into the
						// list.
						response = MasterList.GroupAreaResults.PostNewIntermediateLayoutable(
							MasterList.Layoutable, newGroup, Groups,
							LayoutPhase.AskSizeLimits, MasterList.ParentList, MasterList.Context );

						// On a second pass the response may already be in Groups, so it is not
						// added twice.
						if( !Groups.Contains( response ) )
						{
							Groups.Add( response );
						}
					}
				} // if( groupAreaMaxChildrenIndexedWithSecondaryAxis < 0 || Groups.Count < groupAreaMaxChildrenIndexedWithSecondaryAxis )
				else
				{
					bGrew = false;
				}

				if( bGrew )
				{
					// Points at the newest row even when Contains found it already present.
					IndexInternal = Groups.Count - 1;
				}
			}

			return bGrew;
		}

		public SubList LastUsedSubList
		{
			get
			{
				return LastSubListInternal;
			}
		}

		#endregion
	} // End Class AskMinMaxEnumerator

	protected class GroupList : LayoutableCollection
	{
		public MasterList MasterList;
		public Row LastRow;

		public GroupList( MasterList masterList )
		{
			this.MasterList = masterList;
			LastRow = null;
		}
	} // End class GroupList

	// This class wraps the original enumerable and create the master list sharing the list items of the wrapper.
	protected class MasterList : LayoutableCollection
	{
		protected IList SourceInternal;
		protected IEnumerator EnumeratorInternal;

		public IEnumerable Enumerable;
		public bool FixedConstraints;
		public ILayoutable Layoutable;
		public GroupArea GroupArea;
		public GroupAreaResults GroupAreaResults;
		public LayoutableCollection ParentList;
		public object Context;

		public MasterList( IList source, IEnumerable enumerable, bool fixedConstraints, ILayoutable layoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, LayoutableCollection parentList, object context )
		{
			SourceInternal = source;
			Enumerable = enumerable;
			FixedConstraints = fixedConstraints;
			Layoutable = layoutable;
			GroupArea = groupArea;
			GroupAreaResults = groupAreaResults;
			ParentList = parentList;
			Context = context;
		}

		public void Reset()
		{
			if( Enumerable != null )
			{
				if( EnumeratorInternal == null )
				{
					EnumeratorInternal = Enumerable.GetEnumerator();
					EnumeratorInternal.Reset();
				}
			}
			else
			{
				EnumeratorInternal = null;
			}
		}

		public bool GrowList()
		{
			// Only one enumerator over the source exists, so items are added to the master list in
			// order and each at most once.
			bool grew = EnumeratorInternal != null && EnumeratorInternal.MoveNext();

			if( grew )
			{
				// Keep the postion of the enumerator and all the iteration data (only one enumerator is needed).
				this.Add( (ILayoutable) EnumeratorInternal.Current );
			}

			return grew;
		}

		public SubList CreateSubList( int startingIndex )
		{
			return new SubList( this, startingIndex );
		}

		public bool HasMoreElements( int index )
		{
			bool response;

			// Growing by one item is enough because callers ask for the index right after the last
			// known item.
			if( index >= Count )
			{
				response = GrowList();
			}
			else
			{
				response = true;
			}

			return response;
		}
	} // End Class MasterList


	// Every instance of this class is the equivalent of a group.
	// In the context of a 2D layout, this class is almost equivalent to having an unlimited recursive structure as the following example shows.
	// The 2D content layout can be shown as follows:
	// A, B, C, D, E, F, G
	// The recursive structure of the 2D layout is equivalent to:
	// [[A, B], [C, D], [E, F], [G]]
	// Each tentative item needs to be checked in the two axis: primary and secondary.
	// The primary axis will start changing the secondary axis when the group is not growable.
	// In that case, a new row is needed.
	protected class SubList : IList, IDynamicList
	{
		protected int StartIndexInternal;
		protected int EndIndexInternal;

		public MasterList MasterList;

		protected DynamicEnumerable Enumerable;

		public SubList( MasterList masterList, int startIndex )
		{
			this.MasterList = masterList;
			StartIndexInternal = startIndex;
			// A sublist starts empty: EndIndex = StartIndex - 1 gives Count 0. For example, start
			// 4 and end 3.
			EndIndexInternal = startIndex - 1;
			Enumerable = new DynamicEnumerable( this );
		}

		#region IList Members

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[ int index ]
		{
			get
			{
				index = this.ComputeEffectiveIndex( index, true );
				return MasterList[ index ];
			}
			set
			{
				index = this.ComputeEffectiveIndex( index, true );
				MasterList[ index ] = (ILayoutable) value;
			}
		}

		public void RemoveAt( int index )
		{
			index = this.ComputeEffectiveIndex( index, true );

			// Only an item at either end can be removed, by shrinking the range; a middle index
			// leaves the range unchanged and the master list is not touched.
			if( index == StartIndexInternal )
			{
				StartIndexInternal ++;
				return;
			}

			if( index == EndIndexInternal )
			{
				EndIndexInternal --;
				return;
			}
		}

		public void Insert( int index, object value )
		{
			// The use of this method would break the lazy evaluation and the backward compatibility with the old layouter implementation.
			throw new NotSupportedException();
		}

		public void Remove( object value )
		{
			int index = this.IndexOf( value );

			if( index >= 0 )
			{
				// Here IndexOf is relative to the sublist start but is passed to the master list
				// as-is, so it matches the item only when StartIndex is 0.
				this.MasterList.RemoveAt( index );
			}
		}

		public bool Contains( object value )
		{
			int index = MasterList.IndexOf( (ILayoutable) value );

			// The item must both exist in the master list and fall inside this row's range.
			return ( index >= 0 && index >= StartIndexInternal && index <= EndIndexInternal );
		}

		public void Clear()
		{
			// Clears only the range; the items stay in the master list for other rows.
			EndIndexInternal = StartIndexInternal - 1;
		}

		public int IndexOf( object value )
		{
			int index = MasterList.IndexOf( (ILayoutable) value );

			if( index >= 0 )
			{
				if( index < StartIndexInternal || index > EndIndexInternal )
				{
					index = -1;
				}
				else
				{
					index -= StartIndexInternal;
				}
			}

			return index;
		}

		public int Add( object value )
		{
			// SubList should never been used to add an item.
			// When you need to group the items for the horizontal axis, you achieve it by changing the start and/or end index(es) only.
			throw new NotSupportedException();
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public void CopyTo( Array array, int index )
		{
			// If you need to copy the items to an array you should copy them using the master list.
			// This class is supposed to be a wrapper (list manipulator) and an index, no more.
			throw new NotSupportedException();
		}

		// The Count is limiting this subList only!
		public int Count
		{
			get
			{
				return EndIndexInternal - StartIndexInternal + 1;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// This enumerator cannot grow the row; only the one from GetEnumerable extends it.
			return new Enumerator( this, false );
		}

		public IEnumerable GetEnumerable()
		{
			return Enumerable;
		}
		#endregion

		// Part of the IDynamicList interface
		public bool GrowList()
		{
			bool grew;

			int endIndex = EndIndexInternal + 1;

			// Extends the row by one item, pulling a new item from the source only when the row
			// already ends at the master list's end.
			if( endIndex >= MasterList.Count )
			{
				grew = MasterList.GrowList();
			}
			else
			{
				grew = true;
			}

			if( grew )
			{
				EndIndexInternal = endIndex;
			}

			return grew;
		}

		protected int ComputeEffectiveIndex( int index, bool throwExceptions )
		{
			if( index < 0 )
			{
				if( throwExceptions )
				{
					throw new IndexOutOfRangeException();
				}

				return -1;
			}

			index += StartIndexInternal;

			if( index > EndIndexInternal )
			{
				if( throwExceptions )
				{
					throw new IndexOutOfRangeException();
				}

				return - 1;
			}

			return index;
		}

		public int StartIndex
		{
			get
			{
				return StartIndexInternal;
			}
		}

		public int EndIndex
		{
			get
			{
				return EndIndexInternal;
			}
		}

		// This class is needed because we need to protect opened enumerators from changes in the collection, since the 2D Layouter will modify the collection
		// ("The primary axis will start changing the secondary axis when the group is not growable").
		// without this class, every opened enumerator will behave in an non-optimized way (never knowing when the collection has changed) or will break the code due to the changes.
		protected class DynamicEnumerable : IEnumerable
		{
			public SubList SubList;

			public DynamicEnumerable( SubList subList )
			{
				this.SubList = subList;
			}

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new Enumerator( this.SubList, true );
			}
			#endregion
		} // End Class DynamicEnumerable

		protected class Enumerator : IEnumerator
		{
			public SubList SubList;
			public bool CanGrow;

			protected int CurrentIndexInternal;

			public Enumerator( SubList subList, bool canGrow )
			{
				this.SubList = subList;
				CanGrow = canGrow;
				Reset();
			}

			#region IEnumerator Members

			public void Reset()
			{
				CurrentIndexInternal = SubList.StartIndex - 1;
			}

			public object Current
			{
				get
				{
					return SubList.MasterList[ CurrentIndexInternal ];
				}
			}

			public bool MoveNext()
			{
				bool bGrew;
				int nMaxIndexedWithPrimaryAxis = SubList.MasterList.GroupArea.MaxPrimaryAxisItems;

				// Non-growing enumerators ignore the per-row limit, since they only revisit items
				// already in the row. A negative limit means no limit.
				if( ! CanGrow || CurrentIndexInternal + 1 <= SubList.EndIndex ||
					nMaxIndexedWithPrimaryAxis < 0 || SubList.Count < nMaxIndexedWithPrimaryAxis )
				{
					int nNextIndex = CurrentIndexInternal + 1;

					// Past the current end, a growing enumerator extends the row itself, so
					// walking a row is what decides which items belong to it.
					if( nNextIndex > SubList.EndIndex )
					{
						// Try to grow the limit of this subList only.
						if( CanGrow )
						{
							bGrew = SubList.GrowList();
							if( bGrew )
							{
								CurrentIndexInternal = nNextIndex;
							}
						}
						else
						{
							bGrew = false;
						}
					}
					else
					{
						CurrentIndexInternal = nNextIndex;

						bGrew = true;
					}
				}
				else
				{
					// The row has reached the primary axis limit!
					bGrew = false;
				}

				return bGrew;
			}
			#endregion
		} // End Class Enumerator
	} // End Class SubList

	// Note that this contain an unlimited recursive structure like the SubList class.
	protected class Row : GenericGroupLayoutable, GroupAreaResults.IPartialChildrenSizeLimitsPosted
	{
		public Row() : base()
		{
		}

		public Row( GroupArea groupArea, GroupAreaResults groupAreaResults ) : base( groupArea, groupAreaResults )
		{
		}

		public Row( GroupAreaResults groupAreaResults ) : base( groupAreaResults )
		{
		}

		#region GroupAreaResults.IPartialChildrenSizeLimitsPosted Members

		void GroupAreaResults.IPartialChildrenSizeLimitsPosted.OnPartialChildrenSizeLimitsPosted(
			GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
		{
			// This shows that each row may be returned only with one column (in terms of width).
			// This is needed to get with the maximum of the width and to stack the heights of each row.
			// The reason of the code line bellow is that the rows (which are GenericGroupLayoutable) have a group area that may need
			// to behave in different ways If it is keep together or not. The clean way is to always post the correct size limits.
			eventArgs.NeededSpace.Width = 0;

			if( eventArgs.NeededSpace.Height <= 0 )
			{
				// At least one layoutable was added... This is the last call for the current group, which performed no height measuring ...
				// So this layoutable is usualy something like VerticalSpace. It would be illogical to have it starting the new page... Reset the SizeLimitsFailureCount.
				AreaResults results = eventArgs.CutOffPoint.Results;

				// A zero-height item that ended a row had its first size failure cleared, so it
				// does not push itself alone onto the next page; a count above one is left
				// unchanged.
				if( results.SizeLimitsFailureCount <= 1 )
				{
					results.ResetSizeLimitsFailureCount();
				}
			}
		}
		#endregion
	} // End Class Row
} // End Class Horizontal2DLayouter
}
