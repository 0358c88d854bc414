/*
 * Supplies a collection that, when WPF asks it for a view, hands back a ListCollectionView
 * subclass whose Refresh and DeferRefresh first close any pending add or edit before calling the
 * base method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Utility
{
	internal class ObservableCollectionImpl<T> : ObservableCollection<T>, ICollectionViewFactory
	{
		/// <summary>
		/// WPF calls this factory method to build the collection's view, so bindings get the
		/// wrapper below.
		/// </summary>
		public System.ComponentModel.ICollectionView CreateView()
		{
			return new ListCollectionViewEx_AvDock(this);
		}
	}

	// ICollectionView wrapper that ends a pending edit or add before Refresh() or DeferRefresh()
	internal class ListCollectionViewEx_AvDock : ListCollectionView
	{
		public ListCollectionViewEx_AvDock(IList list)
			: base(list)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Refresh()
		{
			// The base ListCollectionView refuses to refresh while an add or edit is still open,
			// so it is committed first.
			if (IsAddingNew)
			{
				this.CommitNew();
			}
			if (IsEditingItem)
			{
				this.CommitEdit();
				this.CancelEdit();
			}

			base.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IDisposable DeferRefresh()
		{
			if (IsAddingNew)
			{
				this.CommitNew();
			}
			if (IsEditingItem)
			{
				this.CommitEdit();
				this.CancelEdit();
			}

			return base.DeferRefresh();
		}
	}
}
