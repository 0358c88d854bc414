/*
 * A named tree category holding TreeViewModelInfo wrappers for its models, sorted when the
 * category is built. It implements the item-wrapper contract trivially: it acts as its own clone,
 * original and cloned instance, and it reports itself as always cloned, so no copying or disposal
 * takes place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Solribex.Controller;
using Solribex.VirtualizingCollection;
using Solribex.VirtualizingCollection.CollectionFilter;

namespace Solribex.Desktop.View.Helpers
{
    public class TreeViewCategory : SpecializedNotifyPropertyChanged, IItemWrapper
    {
        #region TreeViewModelInfoSortComparer

        /// <summary>
        /// Sorts by display attribute Order when both model types have one; if either lacks it,
        /// falls back to a culture-sensitive string comparison of ModelName. Example: Orders 2 and
        /// 5 give a negative result, so the Order 2 model comes first.
        /// </summary>
        class TreeViewModelInfoSortComparer : IComparer<TreeViewModelInfo>
        {
            public int Compare(TreeViewModelInfo x, TreeViewModelInfo y)
            {
                Solribex.UI.DisplayAttribute xAttrDisplay = Solribex.Reflection.AttributeExplorer.QueryFirstOrNull<Solribex.UI.DisplayAttribute>(x.ModelInfo.ModelType);
                Solribex.UI.DisplayAttribute yAttrDisplay = Solribex.Reflection.AttributeExplorer.QueryFirstOrNull<Solribex.UI.DisplayAttribute>(y.ModelInfo.ModelType);

                if (xAttrDisplay != null && yAttrDisplay != null)
                {
                    return xAttrDisplay.Order.CompareTo(yAttrDisplay.Order);
                }

                return x.ModelInfo.ModelName.CompareTo(y.ModelInfo.ModelName);
            }
        }
        #endregion TreeViewModelInfoSortComparer

        #region Consctructors

        public TreeViewCategory()
            : base()
        {
        }

        /// <summary>
        /// Leaves the items null; CategoryItems creates an empty collection on first read.
        /// </summary>
        public TreeViewCategory(string categoryName)
        {
            this._sCategoryName = categoryName;
        }

        public TreeViewCategory(string categoryName, List<ModelInfo> modelInfos)
            : this(categoryName)
        {
            List<TreeViewModelInfo> treeViewModelInfos = new List<TreeViewModelInfo>();

            // Each model gets a fresh wrapper, so a model listed twice appears twice.
            for (int iModelInfo = 0; iModelInfo < modelInfos.Count; iModelInfo++)
            {
                treeViewModelInfos.Add(new TreeViewModelInfo(modelInfos[iModelInfo]));
            }

            //Sort list!
            treeViewModelInfos.Sort(new TreeViewModelInfoSortComparer());

            // The collection is built once from the sorted list; items added to it later are not
            // sorted again.
            this._lCategoryItems = new ObservableCollection<TreeViewModelInfo>(treeViewModelInfos);
        }

        #endregion Constructors

        #region Properties

        private String _sCategoryName;

        protected ObservableCollection<TreeViewModelInfo> _lCategoryItems;

        public string CategoryName
        {
            get { return this._sCategoryName; }
        }

        public ObservableCollection<TreeViewModelInfo> CategoryItems
        {
            get
            {
                // Because the list is created lazily, categories made with the parameterless or
                // name-only constructor still give bindings a non-null, empty list.
                if (this._lCategoryItems == null)
                {
                    this._lCategoryItems = new ObservableCollection<TreeViewModelInfo>();
                }

                return this._lCategoryItems;
            }
        }
        #endregion Properties

        #region IItemWrapper implementation

        // From Clonable - Clone item from item.
        public object Clone()
        {
            // Returns the same instance, so anything holding the clone shares state with the
            // original.
            return this;
        }

        // From CloneCacheManager<T> - clone instance members from specialized object type.
        public void CloneInstance()
        {
            //Do nothing...
        }

        // From CloneCacheManager<T> - disposes ClonedInstance from specialized object type.
        public void DisposeClone()
        {
            //Do nothing...
        }

        // From CloneCacheManager<T>
        public object OriginalInstance
        {
            get { return this; }
        }

        // From CloneCacheManager<T>
        public object ClonedInstance
        {
            get { return this; }
        }

        // From CloneCacheManager<T>
        public bool IsCloned
        {
            get { return true; }
        }

        #endregion IItemWrapper implementation
    }
}
