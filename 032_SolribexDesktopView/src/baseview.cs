using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solribex.Controller;
using Solribex.Desktop.ViewModel;
using Solribex.Desktop.Controls.Helpers;

namespace Solribex.Desktop.View
{
    /// <summary>
    /// Base for screens whose behavior lives in a separately loaded view model. Every interface
    /// member is forwarded to _oViewModel, which stays null until a derived class assigns it. Any
    /// forwarded call made before then throws NullReferenceException.
    /// </summary>
    public class BaseView : UserControl, IEditableViewModel, IBaseViewModel, ISpecializedNotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every FieldView and GridView. It must hold the project name before any of them
        /// is constructed, because it names the module and namespace the view models are loaded
        /// from. An empty value makes construction throw.
        /// </summary>
        public static string PROJECT_NAME = "";

        /// <summary>
        /// O ViewModel desta UC.
        /// </summary>
        protected IEditableViewModel _oViewModel;

        /// <summary>
        /// O ViewModel desta UC.
        /// </summary>
        public IEditableViewModel ViewModel
        {
            get
            {
                return _oViewModel;
            }
        }

        /// <summary>
        /// A instância de EditableItemWrapper que está sendo utilizada pelo Model em edição.
        /// </summary>
        public IEditableItemWrapper EditableModel
        {
            get
            {
                return this.ViewModel.EditableModel;
            }
        }

        /// <summary>
        /// O DisplayAttribute do Model do ViewModel desta UC.
        /// </summary>
        public Solribex.UI.DisplayAttribute ModelDisplayAttribute
        {
            get
            {
                return _oViewModel.ModelDisplayAttribute;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the view model, so the view keeps no edit state of its
        /// own.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return ViewModel.HasChanged;
            }
            set
            {
                ViewModel.HasChanged = value;
            }
        }

        /// <summary>
        /// Evento que será ativado quando uma propriedade desta UC for modificada
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Duplicates are dropped. Delegates compare equal when target and method match, so
                // adding the same method of the same instance twice leaves one entry, and that
                // handler runs at most once per change.
                if (IsNotPropertyChangedHandlerRegistered(value))
                {
                    _ePropertyChanged += value;
                }
            }
            remove
            {
                // Removing a handler that was never added leaves the list unchanged.
                if (_ePropertyChanged != null)
                {
                    _ePropertyChanged -= value;
                }
            }
        }
        private PropertyChangedEventHandler _ePropertyChanged;

        /// <summary>
        /// Atributo que indica se o evento PropertyChanged está inibido
        /// </summary>
        protected bool _bSupressChangedEvent;

        /// <summary>
        /// Atributo que indica se o evento PropertyChanged está inibido
        /// </summary>
        public bool SupressChangedEvent
        {
            get
            {
                return _bSupressChangedEvent;
            }
        }

        /// <summary>
        /// Ativa o evento PropertyChanged para esta UC.
        /// </summary>
        public void SetChanged(string propertyName)
        {
            // Nothing is raised while suppressed or when no handler is attached.
            if (_bSupressChangedEvent || _ePropertyChanged == null)
            {
                return;
            }

            // The view itself is the sender, not the view model.
            _ePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Registra um PropertyChangedEventHandler no evento PropertyChanged.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged += handler;
        }

        /// <summary>
        /// Remove um PropertyChangedEventHandler do evento PropertyChanged.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged -= handler;
        }

        /// <summary>
        /// Indica se determinado PropertyChangedEventHandler não está registrado.
        /// </summary>
        public bool IsNotPropertyChangedHandlerRegistered(PropertyChangedEventHandler handler)
        {
            // Walks the current invocation list. A null event means nothing is registered, so the
            // answer is true.
            if (_ePropertyChanged != null)
            {
                foreach (PropertyChangedEventHandler oHandler in _ePropertyChanged.GetInvocationList())
                {
                    if (oHandler == handler)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #region EventHandlers

        /// <summary>
        /// Ativa o evento de edit na ViewModel.
        /// </summary>
        public void Edit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.Edit_PreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Ativa o evento de cancel na ViewModel.
        /// </summary>
        public void Cancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.Cancel_PreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Ativa o evento de confirm na ViewModel.
        /// </summary>
        public void Confirm_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.Confirm_PreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Ativa o evento de CancelOrConfirmEditModel na ViewModel.
        /// </summary>
        public void OnCancelOrConfirmEditModel(object sender)
        {
            ViewModel.OnCancelOrConfirmEditModel(sender);
        }

        /// <summary>
        /// Registra um CancelOrConfirmEditModelEventHandler no evento CancelOrConfirmEditModel.
        /// </summary>
        public void RegisterOnCancelOrConfirmEditModel(CancelOrConfirmEditModelEventHandler handler)
        {
            ViewModel.RegisterOnCancelOrConfirmEditModel(handler);
        }

        /// <summary>
        /// Remove um CancelOrConfirmEditModelEventHandler do evento CancelOrConfirmEditModel.
        /// </summary>
        public void UnregisterOnCancelOrConfirmEditModel(CancelOrConfirmEditModelEventHandler handler)
        {
            ViewModel.UnregisterOnCancelOrConfirmEditModel(handler);
        }

        /// <summary>
        /// Indica se determinado CancelOrConfirmEditModelEventHandler não está registrado.
        /// </summary>
        public bool IsNotCancelOrConfirmEditModelHandlerRegistered(CancelOrConfirmEditModelEventHandler handler)
        {
            return ViewModel.IsNotCancelOrConfirmEditModelHandlerRegistered(handler);
        }

        /// <summary>
        /// Ativa o evento de insert na ViewModel.
        /// </summary>
        public void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.Insert_PreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Ativa o evento de delete na ViewModel.
        /// </summary>
        public void Delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.Delete_PreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Ativa o evento de Loaded na ViewModel.
        /// </summary>
        public void ViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModel_Loaded(sender, e);
        }

        /// <summary>
        /// Ativa o evento de GotFocus na ViewModel.
        /// </summary>
        public void ViewModel_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModel_GotFocus(sender, e);
        }

        /// <summary>
        /// Ativa o evento de Unloaded na ViewModel.
        /// </summary>
        public void ViewModel_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModel_Unloaded(sender, e);
        }

        #endregion

    }
}
