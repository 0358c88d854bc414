using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Solribex.Controller;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Interface of a generic editable viewmodel implementation, where bussiness logic from a model view transactions is handled.
    /// </summary>
    public interface IEditableViewModel : IBaseViewModel, ISpecializedNotifyPropertyChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles the Edit button being released; selector view-models warn and stop when no row
        /// is selected, otherwise they raise an edit request.
        /// </summary>
        void Edit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
        /// <summary>
        /// Handles the Cancel button being released while a model is being edited.
        /// </summary>
        void Cancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
        /// <summary>
        /// Handles the Confirm button being released while a model is being edited.
        /// </summary>
        void Confirm_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);

        /// <summary>
        /// Raises a new event with the OnCancelOrConfirmEditModelEventArgs() and informs that the Edit/Cancel Button has been clicked on the View Visual Tree.
        /// </summary>
        /// <param name="sender">BaseModelViewModel</param>
        void OnCancelOrConfirmEditModel(object sender);

        /// <summary>
        /// Registers a method on the handler when the OnCancelOrConfirmEditModel() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void RegisterOnCancelOrConfirmEditModel(CancelOrConfirmEditModelEventHandler handler);

        /// <summary>
        /// Unregisters a method on the handler when the OnCancelOrConfirmEditModel() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void UnregisterOnCancelOrConfirmEditModel(CancelOrConfirmEditModelEventHandler handler);

        /// <summary>
        /// States if a method is not registered on the handler when the OnCancelOrConfirmEditModel() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        bool IsNotCancelOrConfirmEditModelHandlerRegistered(CancelOrConfirmEditModelEventHandler handler);

        /// <summary>
        /// Gets the editable model.
        /// </summary>
        IEditableItemWrapper EditableModel { get; }
    }
}
