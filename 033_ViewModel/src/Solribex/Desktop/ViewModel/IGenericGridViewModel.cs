using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Solribex.Desktop.Controls;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Interface of a generic grid IView handled by a GenericListViewModel where transaction logic from a model view is managed.
    /// </summary>
    public interface IGenericGridViewModel : IGenericSelectorViewModel
    {
        /// <summary>
        /// Columns shown by the data grid; an implementation can build them in InitializeGrid.
        /// </summary>
        List<DataGridColumn> DataGridColumns { get; set; }

        /// <summary>
        /// Initializes the datagrid columns.
        /// </summary>
        void InitializeGrid();

        /// <summary>
        /// Handles the grid view Load event and initialize variables.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void GridViewModel_Loaded(object sender, RoutedEventArgs e);

        /// <summary>
        /// Gets and sets the grid that hosts the data grid in the user interface XAML.
        /// </summary>
        Grid ModelGrid { get; set; }

        /// <summary>
        /// Gets the model grid datagrid control used at user interface XAML.
        /// </summary>
        DataGrid ModelDataGrid { get; set; }

        /// <summary>
        /// Gets the model grid select view actions buttons.
        /// </summary>
        SelectorViewActions ModelSelectorViewActions { get; set; }
    }
}
