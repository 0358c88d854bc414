using System.Windows;
using System.Windows.Controls;

using Solribex.Desktop.Controls;
using Solribex.Controller;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Interface of a generic field IView handled by a FieldViewModel where transaction logic from a model view is managed.
    /// </summary>
    public interface IGenericFieldViewModel : IEditableViewModel, IBaseViewModel
    {
        /// <summary>
        /// Raises a new event with the OnModelViewSelectedModelRemovedEventArgs() and informs that the DELETE Button has been clicked on the View Visual Tree. 
        /// </summary>
        /// <param name="sender">BaseModelViewModel</param>
        void OnSelectedModelRemoved(object sender);

        /// <summary>
        /// Registers a method on the handler when the OnSelectedModelRemoved() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void RegisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler);

        /// <summary>
        /// Unregisters a method on the handler when the OnSelectedModelRemoved() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        void UnregisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler);

        /// <summary>
        /// States if a method is not registered on the handler when the OnSelectedModelRemoved() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        bool IsNotSelectedModelRemovedHandlerRegistered(SelectedModelRemovedEventHandler handler);

        /// <summary>
        /// Initializes fields by creating labels and input controls for each property.
        /// </summary>
        void InitializeFields(bool addForeignKeys = true);

        /// <summary>
        /// Handles the field view Load event and initialize variables.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void FieldViewModel_Loaded(object sender, RoutedEventArgs e);

        /// <summary>
        /// Gets and sets the model grid control used at user interface XAML.
        /// </summary>
        Grid ModelGrid { get; set; }

        /// <summary>
        /// Gets the model scrollviewer control used at user interface XAML.
        /// </summary>
        ScrollViewer ModelScrollViewer { get; }

        /// <summary>
        /// Gets the model field view actions buttons.
        /// </summary>
        FieldViewActions ModelActions { get; }
    }
}
