/*
 * Specialises the generic selector view model to a ListView whose containers are ListViewItems; it
 * adds no state, forwards every constructor to the base and filters three property names out of
 * change handling.
 */
using System;
using System.Windows.Controls;

using Solribex.Data;
using Solribex.Controller;
using Solribex.Desktop.Controls.Helpers;

using Solribex.VirtualizingCollection;

namespace Solribex.Desktop.ViewModel
{
    public class GenericListViewModel<TModel, TModelKey> : GenericSelectorViewModel<TModel, TModelKey, ListViewItem, ListView>
        where TModel : class, TModelKey, new()
        where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, DbReadable, new()
    {
        public GenericListViewModel()
            : base()
        {
        }

        public GenericListViewModel(ModelInfo selectedModelInfo)
            : base(selectedModelInfo)
        {
        }

        public GenericListViewModel(ModelInfo selectedModelInfo, TModel selectedModel)
            : base(selectedModelInfo, selectedModel)
        {
        }

        public GenericListViewModel(bool isNew, bool isEdit)
            : base(isNew, isEdit)
        {
        }

        /// <summary>
        /// Only this overload reaches the selector constructor that calls RefreshVirtualItems
        /// during construction.
        /// </summary>
        public GenericListViewModel(ModelInfo selectedModelInfo, TModel selectedModel, bool isNew, bool isEdit)
            : base(selectedModelInfo, selectedModel, isNew, isEdit)
        {
        }

        public override void EnableEditMode(object sender)
        {
            base.EnableEditMode(sender);
        }

        public override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // VirtualItems registers this handler on its collection, so the collection's change
            // notifications pass this filter too; HasParents, Parents and SelectedIndex stop here
            // and never reach the base handling.
            if (e.PropertyName == "HasParents" || e.PropertyName == "Parents" || e.PropertyName == "SelectedIndex")
                return;

            base.ViewModel_PropertyChanged(sender, e);
        }
    }
}
