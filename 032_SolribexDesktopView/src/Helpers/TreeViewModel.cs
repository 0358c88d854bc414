/*
 * Wraps any cloneable model as a tree entry, exposing its text as a header and a lazily made clone
 * for the wrapper contract. The clone is created on the first read of ClonedInstance and cached
 * until DisposeClone, which releases it only when the clone is disposable.
 */
using System;

using Solribex.VirtualizingCollection;
using Solribex.VirtualizingCollection.CollectionFilter;

namespace Solribex.Desktop.View.Helpers
{
    /// <summary>
    /// Class used to bypass binding type between ObservableCollection and AsyncVirtualizingCollection.
    /// </summary>
    public class TreeViewModel : SpecializedNotifyPropertyChanged, IItemWrapper
    {
        public TreeViewModel()
            : base()
        {
        }

        public TreeViewModel(ICloneable model)
            : base()
        {
            _oModel = model;
        }

        private ICloneable _oModel;
        public System.ICloneable Model
        {
            get { return this._oModel; }
        }

        public string ModelHeader
        {
            get
            {
                if (this._oModel != null)
                {
                    return this._oModel.ToString();
                }

                // Shown as the header when the wrapper has no model, for example when
                // TreeViewModelItemsWrapperProvider received an item that is not ICloneable.
                return "NullableObject";
            }
        }

        #region CloneCacheManager<T> Method Members Implementation

        // From CloneCacheManager<T> - clone instance members from specialized object type.
        public void CloneInstance()
        {
            if (this._oModel != null)
            {
                this._oClonedModelInstance = this._oModel.Clone() as ICloneable;
            }
            else
            {
                this._oClonedModelInstance = null;
            }

            // Marks the clone as made even when there is no model, so a null clone is cached
            // rather than retried.
            this._bIsCloned = true;
        }

        // From CloneCacheManager<T> - disposes ClonedInstance from specialized object type.
        public void DisposeClone()
        {
            // A clone that is not IDisposable is kept and IsCloned stays true, so later reads of
            // ClonedInstance return the same copy.
            if (this._oClonedModelInstance is IDisposable)
            {
                ((IDisposable)this._oClonedModelInstance).Dispose();
                this._oClonedModelInstance = null;
                this._bIsCloned = false;
            }
        }
        #endregion CloneCacheManager<T> Method Members Implementation

        #region CloneCacheManager<T> Members Implementation

        // From CloneCacheManager<T>
        public object OriginalInstance
        {
            get { return this._oModel; }
        }

        ICloneable _oClonedModelInstance;

        // From CloneCacheManager<T>
        public object ClonedInstance
        {
            get
            {
                if (!this.IsCloned)
                {
                    this.CloneInstance();
                }

                return this._oClonedModelInstance;
            }
        }

        bool _bIsCloned;

        // From CloneCacheManager<T>
        public bool IsCloned
        {
            get { return this._bIsCloned; }
        }
        #endregion CloneCacheManager<T> Members Implementation
    }
}
