using System.Windows.Input;

using Solribex.Desktop.Controls.Helpers;
using Solribex.Controller;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Signature shared by the edit, insert and details events; selectedModel is the model
    /// instance, or a new one for insert, and gridViewAcion tells which action was requested.
    /// </summary>
    public delegate void SelectorViewModelActionHandler(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion);

    /// <summary>
    /// Interface of a generic grid IView handled by a GenericListViewModel where transaction logic from a model view is managed.
    /// </summary>
    public interface IGenericSelectorViewModel : IEditableViewModel
    {
        #region Handled Events

        /// <summary>
        /// Raises a new event with the OnSelectedModelChangedRNLEventArgs() and informs that a row has been selected on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        void OnGenericGridViewModelEdit(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Update);

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void RegisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void UnregisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler);

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        bool IsNotGenericGridViewModelEditHandlerRegistered(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Raises a new event with the OnGenericGridViewModelInsert() and informs that a row has been inserted on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        void OnGenericGridViewModelInsert(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Insert);

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void RegisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void UnregisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler);

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        bool IsNotGenericGridViewModelInsertHandlerRegistered(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Raises a new event with the OnGenericGridViewModelDetails() and informs that the details of a row have been requested on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        void OnGenericGridViewModelDetails(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Details);

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void RegisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void UnregisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler);

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        bool IsNotGenericGridViewModelDetailsHandlerRegistered(SelectorViewModelActionHandler handler);

        /// <summary>
        /// Handles the Details button being released; the selector view-model warns and stops when
        /// no row is selected, otherwise it raises a details request with the selected model.
        /// </summary>
        void Details_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);

        #endregion
    }
}
