/*
 * Wraps a ModelInfo for the tree, giving it a localized display name and a virtualized list of its
 * items, loaded through the model's own items provider. The wrapper is its own clone and reports
 * itself as cloned, while its original and cloned instances both return the wrapped ModelInfo.
 */
using System;
using System.ComponentModel;

using Solribex.Controller;
using Solribex.VirtualizingCollection;
using Solribex.VirtualizingCollection.CollectionFilter;

namespace Solribex.Desktop.View.Helpers
{
    public class TreeViewModelInfo : SpecializedNotifyPropertyChanged, ICloneable, IItemWrapper
    {
        public TreeViewModelInfo(ModelInfo modelInfo)
        {
            // The handler is registered on this wrapper and on the wrapped model, so a
            // "VirtualItems" change from either, including one raised by RefreshVirtualItems, is
            // passed on as a "ModelInfo" change for bindings on that property.
            RegisterOnPropertyChanged(new PropertyChangedEventHandler(ModelInfo_PropertyChanged));

            this._oModelInfo = modelInfo;
            if (_oModelInfo != null)
            {
                _oModelInfo.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ModelInfo_PropertyChanged));
            }
        }

        private void ModelInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VirtualItems")
            {
                SetChanged("ModelInfo");
            }
        }

        private Solribex.Controller.ModelInfo _oModelInfo;
        private Solribex.UI.DisplayAttribute _oDisplayAttrib = null;

        public Solribex.Controller.ModelInfo ModelInfo
        {
            get
            {
                return this._oModelInfo;
            }
        }

        public String DisplayName
        {
            get
            {
                // The attribute is cached once found; when none is found, the lookup repeats on
                // every read and the model name is returned.
                if (this._oDisplayAttrib == null)
                {
                    this._oDisplayAttrib = Solribex.Reflection.AttributeExplorer.QueryFirstOrNullByTarget<Solribex.UI.DisplayAttribute>(_oModelInfo.ModelType, ModelInfo.DeviceTarget);
                }

                if (this._oDisplayAttrib == null)
                {
                    return _oModelInfo.ModelName;
                }

                return Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(this._oDisplayAttrib);
            }
        }

        protected AsyncVirtualizingCollection<TreeViewModel> _lVirtualItems;

        public AsyncVirtualizingCollection<TreeViewModel> VirtualItems
        {
            get
            {
                if (this._lVirtualItems == null)
                {
                    // Created on first read; the model's provider must implement
                    // IItemsProvider<TreeViewModel>, or the cast throws an InvalidCastException.
                    this._lVirtualItems = new AsyncVirtualizingCollection<TreeViewModel>((IItemsProvider<TreeViewModel>)this._oModelInfo.GetItemsProvider());
                }

                return this._lVirtualItems;
            }
        }

        public void RefreshVirtualItems()
        {
            SetChanged("VirtualItems");
        }

        // From Clonable - Clone item from item.
        public object Clone()
        {
            // Returns the same instance, so the clone and the original share state.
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
            get { return this._oModelInfo; }
        }

        // From CloneCacheManager<T>
        public object ClonedInstance
        {
            get { return this._oModelInfo; }
        }

        // From CloneCacheManager<T>
        public bool IsCloned
        {
            get { return true; }
        }
    }
}
