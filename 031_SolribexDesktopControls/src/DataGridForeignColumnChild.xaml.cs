/*
 * Presents a list of selectable foreign columns, built by reflection once both the wrapper type
 * and the foreign type are set, and gathers the user's check and uncheck choices into pending
 * insert and remove lists. Each created child reports its changes back to this control, which
 * keeps every child in at most one of the two lists. Clicking Update raises the update event with
 * both lists and then closes. Cancel, Escape, or focus moving outside the control closes without
 * raising it. Closing shuts the parent popup, if there is one, and empties both pending lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Reflection;
using Solribex.UI;

namespace Solribex.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for DataGridForeignColumnChild.xaml
    /// </summary>
    public partial class DataGridForeignColumnChild : UserControl, ISpecializedNotifyPropertyChanged, INotifyPropertyChanged
    {
        #region Dependency Properties
        /// <summary>
        /// The properties of this type that carry DisplayAttribute become the selectable children.
        /// Nothing is built until ForeignType is also set.
        /// </summary>
        public Type ForeignItemWrapperType
        {
            get { return (Type)GetValue(ForeignItemWrapperTypeProperty); }
            set { SetValue(ForeignItemWrapperTypeProperty, value); }
        }
        public static readonly DependencyProperty ForeignItemWrapperTypeProperty =
            DependencyProperty.Register("ForeignItemWrapperType", typeof(Type), typeof(DataGridForeignColumnChild), 
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ForeignTypeChanged), new CoerceValueCallback(CoerceForeignItemWrapperType)));
        /// <summary>
        /// Both type properties share this change callback, so the children are built whichever of
        /// the two is assigned last. When either type is null the call does nothing.
        /// </summary>
        public static void ForeignTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as DataGridForeignColumnChild is DataGridForeignColumnChild f)
            {
                if (f.ForeignType != null && f.ForeignItemWrapperType != null)
                {
                    IEnumerable<PropertyInfoAndAttribute<DisplayAttribute>> lpropAttrib = AttributeExplorer.QueryProperties<DisplayAttribute>(f.ForeignItemWrapperType, Reflection.RequiredAttribute.MustMatch);
                    // Each matching property becomes one child paired with the foreign type. The
                    // child is subscribed to the check tracking below before it is added, so its
                    // first change is already recorded.
                    foreach (var p in lpropAttrib)
                    {
                        ForeignColumnChild column = new ForeignColumnChild(p, f.ForeignType);
                        column.RegisterOnPropertyChanged(f.ForeignColumnChild_PropertyChanged);
                        f.ForeignColumnChildren.Add(column);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the assigned value unchanged, so no coercion takes place.
        /// </summary>
        public static object CoerceForeignItemWrapperType(DependencyObject d, object baseValue)
        {
            return baseValue;
        }
        /// <summary>
        /// This type is passed to every created child together with its property. Building waits
        /// until the wrapper type is also set.
        /// </summary>
        public Type ForeignType
        {
            get { return (Type)GetValue(ForeignTypeProperty); }
            set { SetValue(ForeignTypeProperty, value); }
        }
        public static readonly DependencyProperty ForeignTypeProperty =
            DependencyProperty.Register("ForeignType", typeof(Type), typeof(DataGridForeignColumnChild), 
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ForeignTypeChanged), new CoerceValueCallback(CoerceForeignType)));
        /// <summary>
        /// Passes the value through unchanged, the same as the wrapper type coercion.
        /// </summary>
        public static object CoerceForeignType(DependencyObject d, object baseValue)
        {
            return baseValue;
        }
        #endregion
        #region Properties
        private ObservableCollection<ForeignColumnChild> _lForeignColumnChildren;
        /// <summary>
        /// Created on first access, so callers never see null. It holds every child built by the
        /// type change callback.
        /// </summary>
        public ObservableCollection<ForeignColumnChild> ForeignColumnChildren
        {
            get
            {
                if (_lForeignColumnChildren == null)
                {
                    _lForeignColumnChildren = new ObservableCollection<ForeignColumnChild>();
                }
                return _lForeignColumnChildren;
            }
        }
        private ObservableCollection<ForeignColumnChild> _lForeignColumnChildrenToInsert;
        /// <summary>
        /// Children checked since the control last closed. The check tracking fills it, and every
        /// close empties it.
        /// </summary>
        public ObservableCollection<ForeignColumnChild> ForeignColumnChildrenToInsert
        {
            get
            {
                if (_lForeignColumnChildrenToInsert == null)
                {
                    _lForeignColumnChildrenToInsert = new ObservableCollection<ForeignColumnChild>();
                }
                return _lForeignColumnChildrenToInsert;
            }
        }
        private ObservableCollection<ForeignColumnChild> _lForeignColumnChildrenToRemove;
        /// <summary>
        /// Children unchecked since the control last closed. The check tracking keeps it disjoint
        /// from the insert list.
        /// </summary>
        public ObservableCollection<ForeignColumnChild> ForeignColumnChildrenToRemove
        {
            get
            {
                if (_lForeignColumnChildrenToRemove == null)
                {
                    _lForeignColumnChildrenToRemove = new ObservableCollection<ForeignColumnChild>();
                }
                return _lForeignColumnChildrenToRemove;
            }
        }
        #endregion
        #region On Update Foreign Children
        /// <summary>
        /// Raised only from the Update click. It passes the sender and both pending lists.
        /// </summary>
        private event UpdateForeignChildrenEventHandler UpdateForeignChildrenEvent; 
        protected void OnUpdateForeignChildren()
        {
            // With no handler registered, the pending changes are simply dropped when the control
            // closes.
            if (UpdateForeignChildrenEvent != null)
            {
                UpdateForeignChildrenEvent(this, ForeignColumnChildrenToInsert, ForeignColumnChildrenToRemove);
            }
        }
        /// <summary>
        /// Adds the handler unless one with the same method and target is already present, so
        /// registering twice from the same object does not produce duplicate calls.
        /// </summary>
        public void RegisterOnOnUpdateForeignChildren(UpdateForeignChildrenEventHandler handler)
        {
            if (UpdateForeignChildrenEvent == null)
            {
                UpdateForeignChildrenEvent += handler;
                return;
            }
            if (IsNotUpdateForeignChildrenEventHandlerRegistered(handler))
            {
                UpdateForeignChildrenEvent += handler;
            }
        }
        /// <summary>
        /// Matches a registered handler by the same Target and the same ToString text.
        /// </summary>
        public void UnregisterOnOnUpdateForeignChildren(UpdateForeignChildrenEventHandler handler)
        {
            // When no handler is registered the call does nothing.
            if (UpdateForeignChildrenEvent != null)
            {
                foreach (UpdateForeignChildrenEventHandler temp in UpdateForeignChildrenEvent.GetInvocationList())
                {
                    if (temp.ToString() == handler.ToString() && temp.Target == handler.Target)
                    {
                        UpdateForeignChildrenEvent -= handler;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when no registered handler has both the same method and the same target as
        /// the given one, and also when the event has no handlers at all.
        /// </summary>
        public bool IsNotUpdateForeignChildrenEventHandlerRegistered(UpdateForeignChildrenEventHandler handler)
        {
            if (UpdateForeignChildrenEvent != null)
            {
                foreach (UpdateForeignChildrenEventHandler temp in UpdateForeignChildrenEvent.GetInvocationList())
                {
                    if (temp.Method == handler.Method && temp.Target == handler.Target)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
        #region On Property Changed
        private PropertyChangedEventHandler _ePropertyChanged;
        /// <summary>
        /// The custom accessors route every subscription through the duplicate check, so adding an
        /// equal delegate a second time leaves a single subscription.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (IsNotPropertyChangedHandlerRegistered(value))
                {
                    _ePropertyChanged += value;
                }
            }
            remove
            {
                if (_ePropertyChanged != null)
                {
                    _ePropertyChanged -= value;
                }
            }
        }
        /// <summary>
        /// While true, SetChanged raises nothing at all.
        /// </summary>
        protected bool _bSupressChangedEvent = false;
        public bool SupressChangedEvent
        {
            get { return _bSupressChangedEvent; }
        }
        /// <summary>
        /// Raises PropertyChanged with the given name, unless notifications are suppressed or
        /// nobody has subscribed.
        /// </summary>
        public void SetChanged(string propertyName)
        {
            if (_bSupressChangedEvent)
            { return; }
            if (_ePropertyChanged != null)
            {
                _ePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged -= handler;
        }
        /// <summary>
        /// Compares each entry of the invocation list with the handler using delegate equality.
        /// Returns true when none matches or when there are no subscribers.
        /// </summary>
        public bool IsNotPropertyChangedHandlerRegistered(PropertyChangedEventHandler handler)
        {
            if (_ePropertyChanged != null)
            {
                foreach (PropertyChangedEventHandler temp in _ePropertyChanged.GetInvocationList())
                {
                    if (temp == handler)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// After loading the XAML, wires the handlers that make the control behave like a popup:
        /// focus on load, close on Escape, close when focus leaves.
        /// </summary>
        public DataGridForeignColumnChild()
        {
            InitializeComponent();
            this.LostFocus += DataGridForeignColumnChild_LostFocus;
            this.Loaded += DataGridForeignColumnChild_Loaded;
            this.PreviewKeyDown += DataGridForeignColumnChild_PreviewKeyDown;
        }
        private void DataGridForeignColumnChild_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        private void DataGridForeignColumnChild_Loaded(object sender, RoutedEventArgs e)
        {
            SetFocus();
        }
        /// <summary>
        /// Closes only when VisualHelpers.FindParent finds no DataGridForeignColumnChild above the
        /// newly focused element. Moving focus between elements inside this control therefore keeps
        /// it open.
        /// </summary>
        private void DataGridForeignColumnChild_LostFocus(object sender, RoutedEventArgs e)
        {
            DependencyObject uiEle = Keyboard.FocusedElement as DependencyObject;
            if (VisualHelpers.FindParent<DataGridForeignColumnChild>(uiEle) == null)
            {
                Close();
            }
        }
        #endregion
        /// <summary>
        /// Sets both logical and keyboard focus on the list box, so keyboard input, including
        /// Escape, starts inside this control.
        /// </summary>
        public void SetFocus()
        {
            this.lBoxForeignChildren.Focus();
            Keyboard.Focus(this.lBoxForeignChildren);
        }
        /// <summary>
        /// The order matters here. Handlers receive the pending lists before Close clears them, so
        /// a handler that needs the contents later must copy them during the call.
        /// </summary>
        private void Update_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnUpdateForeignChildren();
            Close();
        }
        private void Cancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Because the lists are cleared on close, each opening starts with no pending changes.
        /// When the parent is not a Popup, only the lists are cleared.
        /// </summary>
        private void Close()
        {
            if (this.Parent is Popup popup)
            {
                popup.IsOpen = false;
            }
            ForeignColumnChildrenToInsert.Clear();
            ForeignColumnChildrenToRemove.Clear();
        }
        /// <summary>
        /// Any property change on a child triggers a fresh read of IsChecked. A checked child is
        /// moved into the insert list and an unchecked child into the remove list, never both. For
        /// example, checking, unchecking and then checking a child again leaves it only in the
        /// insert list, and a child that ends unchecked sits only in the remove list.
        /// </summary>
        private void ForeignColumnChild_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ForeignColumnChild child)
            {
                if (child.IsChecked)
                {
                    if (!ForeignColumnChildrenToInsert.Contains(child))
                    {
                        ForeignColumnChildrenToInsert.Add(child);
                    }
                    if (ForeignColumnChildrenToRemove.Contains(child))
                    {
                        ForeignColumnChildrenToRemove.Remove(child);
                    }
                    return;
                }
                // Unchecked path, the mirror of the checked branch: record the removal and
                // withdraw any pending insert.
                if (!ForeignColumnChildrenToRemove.Contains(child))
                {
                    ForeignColumnChildrenToRemove.Add(child);
                }
                if (ForeignColumnChildrenToInsert.Contains(child))
                {
                    ForeignColumnChildrenToInsert.Remove(child);
                }                
            }
        }
    }
}
