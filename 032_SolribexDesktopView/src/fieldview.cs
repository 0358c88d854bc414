/*
 * Hosts a field-editing screen whose content and logic live in a view model control that is found
 * and created at run time by reflection. Initialize builds the view model's type name from this
 * namespace, PROJECT_NAME and the model name. It creates the view model with the model info,
 * selected model and new/edit flags, then wires the scroll viewer and action bar to the edited
 * data. Each constructor runs Initialize, then InitializeComponent, then registers the
 * property-change relay, so PROJECT_NAME must be set first. On the first Loaded this view takes
 * over the view model's Content, and the remaining members forward to the view model.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Solribex;
using Solribex.Controller;
using Solribex.Desktop.Controls;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Desktop.ViewModel;
using Solribex.UI;

namespace Solribex.Desktop.View
{
    /// <summary>
    /// Interaction logic for FieldView.xaml
    /// </summary>
    public partial class FieldView : BaseView, IGenericFieldViewModel
    {
        /// <summary>
        /// Typed view of the shared _oViewModel field. It is null until Initialize creates the view
        /// model, and stays null if the type lookup fails.
        /// </summary>
        public IGenericFieldViewModel FieldViewModel
        {
            get
            {
                return (IGenericFieldViewModel)_oViewModel;
            }
        }

        #region Properties

        /// <summary>
        /// The grid, scroll viewer and action bar belong to the view model. These properties read
        /// them there, and ModelGrid also writes there, so they only work once Initialize has
        /// created the view model.
        /// </summary>
        public Grid ModelGrid
        {
            get
            {
                return FieldViewModel.ModelGrid;
            }
            set
            {
                FieldViewModel.ModelGrid = value;
            }
        }

        public ScrollViewer ModelScrollViewer
        {
            get
            {
                return FieldViewModel.ModelScrollViewer;
            }
        }

        public FieldViewActions ModelActions
        {
            get
            {
                return FieldViewModel.ModelActions;
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// The optional parameters let every constructor share this path. A null selectedModelInfo
        /// contributes an empty model name, which gives the bare "FieldViewModel" type. The four
        /// values are passed in this order to the found type's constructor, so that type needs a
        /// constructor taking (ModelInfo, object, bool, bool).
        /// </summary>
        private void Initialize(ModelInfo selectedModelInfo = null, object selectedModel = null, bool isNew = false, bool isEdit = false)
        {
            // Without a project name neither the module name nor the type name can be built, so
            // construction stops with an exception.
            if (String.IsNullOrEmpty(PROJECT_NAME))
            {
                throw new Exception(Solribex.Desktop.View.StringTable.FieldView_Exception);
            }

            // The module name is derived from this type's namespace. With PROJECT_NAME "P1",
            // "Solribex.Desktop.View" becomes "Solribex.Desktop.ViewModel.P1". Assembly.Load
            // throws when no such module can be found, so that failure leaves the constructor with
            // an exception rather than a message box.
            Assembly oAssembly = Assembly.Load(this.GetType().Namespace.Replace(".View", String.Format(".ViewModel.{0}", PROJECT_NAME)));
            if (oAssembly != null)
            {
                // The type name follows the same rewrite. Model name "Order" gives
                // "Solribex.Desktop.ViewModel.P1.OrderFieldViewModel". Replace rewrites every
                // ".View" in the string, including one at the start of the model name.
                string sViewModelTypeName = String.Format("{0}.{1}FieldViewModel", this.GetType().Namespace, selectedModelInfo != null ? selectedModelInfo.ModelName : String.Empty).Replace(".View", String.Format(".ViewModel.{0}", PROJECT_NAME));
                Type oType = oAssembly.GetType(sViewModelTypeName);

                // A missing type is reported in a message box, and the constructor then carries on
                // with no view model, no bindings and no Loaded handler.
                if (oType == null)
                {
                    MessageBox.Show(String.Format(Solribex.Desktop.View.StringTable.TypeNotFoundMessage_Caption, sViewModelTypeName), Solribex.Desktop.View.StringTable.TypeNotFoundMessage_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Tag gives the view model control a reference back to this view.
                _oViewModel = Activator.CreateInstance(oType, new object[] { selectedModelInfo, selectedModel, isNew, isEdit }) as IGenericFieldViewModel;
                ((UserControl)FieldViewModel).Tag = this;

                // Bindings inside the scroll viewer that have no explicit source resolve against
                // the editable wrapper.
                FieldViewModel.ModelScrollViewer.DataContext = FieldViewModel.EditableModel;

                // The action bar's ItemWrapper follows the FieldViewModel.SelectedModel path,
                // resolved on the nearest UserControl ancestor of the action bar.
                FieldViewModel.ModelActions.SetBinding(FieldViewActions.ItemWrapperProperty, new Binding("FieldViewModel.SelectedModel")
                {
                    RelativeSource = new RelativeSource
                    {
                        AncestorType = typeof(UserControl)
                    }
                });

                // Loaded is subscribed only when a view model exists, and FieldView_Loaded
                // completes the setup.
                this.Loaded += new RoutedEventHandler(FieldView_Loaded);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize runs before InitializeComponent, so the view model already exists when the
        /// XAML content is loaded.
        /// </summary>
        public FieldView()
        {
            Initialize();

            this.InitializeComponent();

            // Property changes raised on this view through SetChanged are relayed to the view
            // model. BaseView ignores a second registration of the same handler.
            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(FieldView_PropertyChanged));
        }

        public FieldView(ModelInfo selectedModelInfo)
        {
            Initialize(selectedModelInfo);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(FieldView_PropertyChanged));
        }

        public FieldView(ModelInfo selectedModelInfo, object selectedModel)
        {
            Initialize(selectedModelInfo, selectedModel);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(FieldView_PropertyChanged));
        }

        public FieldView(bool isNew, bool isEdit)
        {
            Initialize(null, null, isNew, isEdit);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(FieldView_PropertyChanged));
        }

        public FieldView(ModelInfo selectedModelInfo, object selectedModel, bool isNew, bool isEdit)
        {
            Initialize(selectedModelInfo, selectedModel, isNew, isEdit);

            this.InitializeComponent();

            this.RegisterOnPropertyChanged(new PropertyChangedEventHandler(FieldView_PropertyChanged));
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Ativa o evento de Loaded na ViewModel.
        /// </summary>
        private void FieldView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this setup run only once, even if the control is loaded again.
            // A new delegate for the same target and method compares equal, so the removal takes
            // effect.
            this.Loaded -= new RoutedEventHandler(FieldView_Loaded);

            if (FieldViewModel != null)
            {
                // The field-specific Loaded hook runs before the general one.
                FieldViewModel.FieldViewModel_Loaded(sender, e);
                FieldViewModel.ViewModel_Loaded(sender, e);

                // From here on the view shows the view model's Content instead of its own.
                this.Content = ((UserControl)FieldViewModel).Content;
            }
        }

        public void FieldView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays the property name to the view model's SetChanged, so the view model's
            // listeners see changes raised on this view.
            FieldViewModel.SetChanged(e.PropertyName);
        }

        #endregion

        #region FieldViewModel

        /// <summary>
        /// Método que inicializa os campos da interface
        /// </summary>
        public void InitializeFields(bool addForeignKeys = true)
        {
            FieldViewModel.InitializeFields(addForeignKeys);
        }

        /// <summary>
        /// Evento disparado quando a UI é carregada
        /// </summary>
        public void FieldViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling this by hand repeats the hook that FieldView_Loaded has already run once.
            FieldViewModel.FieldViewModel_Loaded(sender, e);
        }

        #region SelectedModelRemoved

        /// <summary>
        /// Ativa o evento EventSelectedModelRemoved.
        /// </summary>
        public void OnSelectedModelRemoved(object sender)
        {
            // The SelectedModelRemoved event is kept by the view model. Raising it, registering or
            // removing handlers, and checking registration here all act on the view model's list.
            FieldViewModel.OnSelectedModelRemoved(sender);
        }

        /// <summary>
        /// Registra um SelectedModelRemovedEventHandler no evento EventSelectedModelRemoved.
        /// </summary>
        public void RegisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler)
        {
            FieldViewModel.RegisterOnSelectedModelRemoved(handler);
        }

        /// <summary>
        /// Remove um SelectedModelRemovedEventHandler do evento EventSelectedModelRemoved.
        /// </summary>
        public void UnregisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler)
        {
            FieldViewModel.UnregisterOnSelectedModelRemoved(handler);
        }

        /// <summary>
        /// Indica se determinado SelectedModelRemovedEventHandler não está registrado.
        /// </summary>
        public bool IsNotSelectedModelRemovedHandlerRegistered(SelectedModelRemovedEventHandler handler)
        {
            return FieldViewModel.IsNotSelectedModelRemovedHandlerRegistered(handler);
        }

        #endregion

        #endregion
    }
}
