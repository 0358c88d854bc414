/*
 * Hosts a data-grid list screen whose content and behaviour come from a grid view model created at
 * run time by reflection. It uses the same naming scheme as FieldView, with a "GridViewModel"
 * suffix. Initialize creates the view model and binds the data grid's selected index two-way to
 * the view model's SelectedItemIndex, and on the first Loaded this view takes over the view
 * model's Content. GotFocus and Unloaded take turns. Focus restores property-change forwarding and
 * arms the Unloaded handler, while unloading removes the forwarding and arms GotFocus again. The
 * Edit, Insert and Details members only forward to events kept by the view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Solribex;
using Solribex.Controller;
using Solribex.Desktop.Controls;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Desktop.ViewModel;

namespace Solribex.Desktop.View
{
    /// <summary>
    /// Interaction logic for GridView.xaml
    /// </summary>
    public partial class GridView : BaseView, IGenericGridViewModel
    {
        /// <summary>
        /// Typed view of the shared _oViewModel field. It is null until Initialize succeeds and
        /// stays null when the type lookup fails.
        /// </summary>
        public IGenericGridViewModel GridViewModel
        {
            get
            {
                return (IGenericGridViewModel)_oViewModel;
            }
        }

        #region Properties

        /// <summary>
        /// This property and the three below store their values in the view model, so a set here
        /// replaces the view model's column list, grid, action bar or data grid. A view model must
        /// already exist.
        /// </summary>
        public List<DataGridColumn> DataGridColumns
        {
            get
            {
                return GridViewModel.DataGridColumns;
            }
            set
            {
                GridViewModel.DataGridColumns = value;
            }
        }

        public Grid ModelGrid
        {
            get
            {
                return GridViewModel.ModelGrid;
            }
            set
            {
                GridViewModel.ModelGrid = value;
            }
        }

        public SelectorViewActions ModelSelectorViewActions
        {
            get
            {
                return GridViewModel.ModelSelectorViewActions;
            }
            set
            {
                GridViewModel.ModelSelectorViewActions = value;
            }
        }

        public DataGrid ModelDataGrid
        {
            get
            {
                return GridViewModel.ModelDataGrid;
            }
            set
            {
                GridViewModel.ModelDataGrid = value;
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Follows the same reflection path as FieldView, but looks for a GridViewModel type. A
        /// null selectedModelInfo leaves the bare "GridViewModel" type name, and the four arguments
        /// go in order to a (ModelInfo, object, bool, bool) constructor on the found type.
        /// </summary>
        private void Initialize(ModelInfo selectedModelInfo = null, object selectedModel = null, bool isNew = false, bool isEdit = false)
        {
            // Without a project name neither the module name nor the type name can be built, so
            // construction stops with an exception.
            if (string.IsNullOrEmpty(PROJECT_NAME))
            {
                throw new System.Exception(Desktop.View.StringTable.GridView_Exception);
            }

            // The module name is derived from this type's namespace. With PROJECT_NAME "P1",
            // "Solribex.Desktop.View" becomes "Solribex.Desktop.ViewModel.P1". Assembly.Load
            // throws when no such module can be found, so that failure surfaces as an exception,
            // not as the message box below.
            System.Reflection.Assembly oAssembly = System.Reflection.Assembly.Load(this.GetType().Namespace.Replace(".View", string.Format(".ViewModel.{0}", PROJECT_NAME)));
            if (oAssembly != null)
            {
                // Same rewrite for the type: model name "Order" gives
                // "Solribex.Desktop.ViewModel.P1.OrderGridViewModel". Replace rewrites every
                // ".View" in the string, including one at the start of the model name.
                string sViewModelTypeName = string.Format("{0}.{1}GridViewModel", this.GetType().Namespace, selectedModelInfo == null ? string.Empty : selectedModelInfo.ModelName).Replace(".View", string.Format(".ViewModel.{0}", PROJECT_NAME));
                System.Type oType = oAssembly.GetType(sViewModelTypeName);

                // A missing type is reported in a message box. The constructor then continues with
                // no view model, no Loaded handler and no selection binding.
                if (oType == null)
                {
                    MessageBox.Show(string.Format(Desktop.View.StringTable.TypeNotFoundMessage_Caption, sViewModelTypeName), Desktop.View.StringTable.TypeNotFoundMessage_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Tag on the created view model control points back at this view.
                _oViewModel = System.Activator.CreateInstance(oType, new object[] { selectedModelInfo, selectedModel, isNew, isEdit }) as IGenericGridViewModel;
                ((UserControl)GridViewModel).Tag = this;

                // GridView_Loaded finishes the setup once the control is loaded.
                this.Loaded += new System.Windows.RoutedEventHandler(GridView_Loaded);

                // Two-way binding with the PropertyChanged trigger: selecting row 3 in the grid
                // writes 3 to SelectedItemIndex at once, and a change notified on
                // SelectedItemIndex moves the grid selection. A value of -1 means no row is
                // selected. The path is resolved on the nearest UserControl ancestor of the data
                // grid.
                GridViewModel.ModelDataGrid.SetBinding(DataGrid.SelectedIndexProperty, new Binding("GridViewModel.SelectedItemIndex")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    RelativeSource = new RelativeSource
                    {
                        AncestorType = typeof(UserControl)
                    }
                });
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize runs before InitializeComponent, so the view model already exists when the
        /// XAML content is loaded.
        /// </summary>
        public GridView()
        {
            Initialize();

            this.InitializeComponent();

            // Starts forwarding property changes to the view model. Because BaseView ignores
            // duplicate handlers, the later re-registration in GridView_GotFocus never stacks a
            // second copy.
            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));
        }

        public GridView(ModelInfo selectedModelInfo)
        {
            Initialize(selectedModelInfo);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));
        }

        public GridView(ModelInfo selectedModelInfo, object selectedModel)
        {
            Initialize(selectedModelInfo, selectedModel);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));
        }

        public GridView(bool isNew, bool isEdit)
        {
            Initialize(null, null, isNew, isEdit);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));
        }

        public GridView(ModelInfo selectedModelInfo, object selectedModel, bool isNew, bool isEdit)
        {
            Initialize(selectedModelInfo, selectedModel, isNew, isEdit);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Ativa o evento de Loaded na ViewModel.
        /// </summary>
        public void GridView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this setup run only once. A new delegate for the same target
            // and method compares equal, so the removal works.
            this.Loaded -= new RoutedEventHandler(GridView_Loaded);

            // Skips all setup when no view model was created.
            if (_oViewModel != null)
            {
                // The grid-specific Loaded hook runs before the general one.
                GridViewModel.GridViewModel_Loaded(sender, e);
                GridViewModel.ViewModel_Loaded(sender, e);

                // From here on the view shows the view model's Content instead of its own.
                this.Content = ((UserControl)GridViewModel).Content;
            }
        }

        /// <summary>
        /// Ativa o evento de GotFocus na ViewModel.
        /// </summary>
        public void GridView_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles up from any focused child. For that reason this handler detaches
            // itself after its first call below and arms GridView_Unloaded instead.
            GridViewModel.ViewModel_GotFocus(sender, e);

            // Restores the forwarding that GridView_Unloaded removes. If the handler is still
            // registered, BaseView's duplicate check makes this call do nothing.
            RegisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));

            this.GotFocus -= new RoutedEventHandler(GridView_GotFocus);
            this.Unloaded += new RoutedEventHandler(GridView_Unloaded);
        }

        /// <summary>
        /// Ativa o evento de Unloaded na ViewModel.
        /// </summary>
        public void GridView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Tells the view model the view has been unloaded, then stops relaying property
            // changes until focus returns.
            GridViewModel.ViewModel_Unloaded(sender, e);

            // A fresh delegate for the same method and target compares equal, so this removes the
            // handler registered earlier.
            UnregisterOnPropertyChanged(new PropertyChangedEventHandler(GridView_PropertyChanged));

            // Re-arms the focus handler so a later focus repeats the cycle. Unloaded detaches
            // itself, so each handler runs at most once per cycle.
            this.GotFocus += new RoutedEventHandler(GridView_GotFocus);
            this.Unloaded -= new RoutedEventHandler(GridView_Unloaded);
        }

        /// <summary>
        /// Evento que será ativado quando uma propriedade desta UC for modificada.
        /// </summary>
        public void GridView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays the property name to the view model's SetChanged, so the view model's
            // listeners see changes raised on this view.
            GridViewModel.SetChanged(e.PropertyName);
        }

        #endregion

        #region GridViewModel

        /// <summary>
        /// Método que inicializa os campos da interface.
        /// </summary>
        public void InitializeGrid()
        {
            GridViewModel.InitializeGrid();
        }

        /// <summary>
        /// Evento disparado quando a UI é carregada.
        /// </summary>
        public void GridViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling this directly repeats the hook that GridView_Loaded has already run once.
            GridViewModel.GridViewModel_Loaded(sender, e);
        }

        #region Edit

        /// <summary>
        /// Raises the view model's Edit action for the given model info and model. gridViewAcion
        /// defaults to Edit but accepts any action type, and the Insert and Details variants below
        /// work the same way with their own defaults.
        /// </summary>
        public void OnGenericGridViewModelEdit(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Edit)
        {
            GridViewModel.OnGenericGridViewModelEdit(selectedModelInfo, selectedModel, gridViewAcion);
        }

        /// <summary>
        /// Edit handlers are stored by the view model, so registering here is the same as
        /// registering on the view model itself.
        /// </summary>
        public void RegisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler)
        {
            GridViewModel.RegisterOnGenericGridViewModelEdit(handler);
        }

        public void UnregisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler)
        {
            GridViewModel.UnregisterOnGenericGridViewModelEdit(handler);
        }

        /// <summary>
        /// Indica se determinado SelectorViewModelActionHandler não está registrado.
        /// </summary>
        public bool IsNotGenericGridViewModelEditHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            return GridViewModel.IsNotGenericGridViewModelEditHandlerRegistered(handler);
        }

        #endregion

        #region Insert

        /// <summary>
        /// The Insert event and its handler list are kept by the view model. Every member in this
        /// region forwards unchanged.
        /// </summary>
        public void OnGenericGridViewModelInsert(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Insert)
        {
            GridViewModel.OnGenericGridViewModelInsert(selectedModelInfo, selectedModel, gridViewAcion);
        }

        public void RegisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler)
        {
            GridViewModel.RegisterOnGenericGridViewModelInsert(handler);
        }

        public void UnregisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler)
        {
            GridViewModel.UnregisterOnGenericGridViewModelInsert(handler);
        }

        /// <summary>
        /// Indica se determinado SelectorViewModelActionHandler não está registrado.
        /// </summary>
        public bool IsNotGenericGridViewModelInsertHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            return GridViewModel.IsNotGenericGridViewModelInsertHandlerRegistered(handler);
        }

        #endregion

        #region Details

        /// <summary>
        /// The Details event is also held by the view model. Raising it here reaches the handlers
        /// registered through either object.
        /// </summary>
        public void OnGenericGridViewModelDetails(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Details)
        {
            GridViewModel.OnGenericGridViewModelDetails(selectedModelInfo, selectedModel, gridViewAcion);
        }

        public void RegisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler)
        {
            GridViewModel.RegisterOnGenericGridViewModelDetails(handler);
        }

        public void UnregisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler)
        {
            GridViewModel.UnregisterOnGenericGridViewModelDetails(handler);
        }

        /// <summary>
        /// Indica se determinado SelectorViewModelActionHandler não está registrado.
        /// </summary>
        public bool IsNotGenericGridViewModelDetailsHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            return GridViewModel.IsNotGenericGridViewModelDetailsHandlerRegistered(handler);
        }

        /// <summary>
        /// Ativa o evento de Details na ViewModel.
        /// </summary>
        public void Details_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up on a Details control is passed to the view model, alongside the Edit,
            // Insert, Delete, Cancel and Confirm handlers inherited from BaseView.
            GridViewModel.Details_PreviewMouseLeftButtonUp(sender, e);
        }

        #endregion

        #endregion
    }
}
