using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Solribex.UI;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Interface of a generic base viewmodel implementation, where bussiness logic from a model view transactions is handled.
    /// </summary>
    public interface IBaseViewModel : ISpecializedNotifyPropertyChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets/sets property that flags if an object property field has been changed.
        /// </summary>
        bool HasChanged { get; set; }

        /// <summary>
        /// Handles the Insert button being released; selector view-models raise an insert request
        /// with a new model.
        /// </summary>
        void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
        /// <summary>
        /// Handles the Delete button being released; selector view-models warn and stop when no row
        /// is selected.
        /// </summary>
        void Delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e);

        /// <summary>
        /// Handles the model view Loaded event and initialize variables.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void ViewModel_Loaded(object sender, RoutedEventArgs e);

        /// <summary>
        /// Handles the model view GotFocus event and refresh current selected model.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void ViewModel_GotFocus(object sender, RoutedEventArgs e);

        /// <summary>
        /// Handles the model view Unloaded that cleans up any resources used by the page when it is unloaded
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void ViewModel_Unloaded(object sender, RoutedEventArgs e);

        /// <summary>
        /// Gets model DisplayAttribute declared for the selected model.
        /// </summary>
        DisplayAttribute ModelDisplayAttribute { get; }
    }
}
