using System.Collections;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>
  /// A collection view that refuses grouping, sorting and filtering, and reports every source
  /// change through Changed.
  /// </summary>
  internal class ItemsCollectionView : CollectionView
  {
    public event NotifyCollectionChangedEventHandler Changed;

    // Summary:
    //     Gets a value that indicates whether this view supports grouping.
    //
    // Returns:
    //     true if this view supports grouping; otherwise, false. The .NET Framework
    //     implementation of this member returns false. However, a derived class can
    //     return true.
    public override bool CanGroup
    {
      get
      {
        return false;
      }
    }
    //
    // Summary:
    //     Gets a value that indicates whether this view supports sorting.
    //
    // Returns:
    //     true if this view supports sorting; otherwise, false. The .NET Framework
    //     implementation of this member returns false. However, a derived class can
    //     return true.
    public override bool CanSort
    {
      get
      {
        return false;
      }
    }
    //
    // Summary:
    //     Gets a value that tells whether this view supports filtering through the
    //     System.Windows.Data.CollectionView.Filter property.
    //
    // Returns:
    //     true if this view supports filtering; otherwise, false. The .NET Framework
    //     implementation of this member returns false if the source collection does
    //     not implement System.Collections.IList. However, derived classes can return
    //     true.
    public override bool CanFilter
    {
      get
      {
        return false;
      }
    }

    public ItemsCollectionView(IEnumerable list)
      : base(list)
    {
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
      // The base runs first, so the view is up to date before Changed listeners read it.
      base.OnCollectionChanged(args);

      if (this.Changed != null)
      {
        this.Changed(this, args);
      }
    }
  }
}
