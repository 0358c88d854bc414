/*
 * Provides WPF UserControls that act as their own view models, in three layers. The non-generic
 * base owns a PropertyChanged event and won't add the same method/target pair twice. It subscribes
 * its own handler on Loaded, drops it on Unloaded and restores it on the next GotFocus. The
 * generic layer holds a ModelInfo and a wrapped model as dependency properties, and sends Insert
 * and Delete clicks to the ModelInfo with message boxes. The editable layer builds an editable
 * wrapper, toggles edit mode, checks required fields before insert, and commits the wrapper's
 * clone through Update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;

namespace Solribex.Desktop.ViewModel
{
	/// <summary>
	/// A UserControl that is its own view model. It pairs a WPF dependency property (HasChanged)
	/// with a hand-managed PropertyChanged event whose own handler is attached and detached as the
	/// control loads, unloads and regains focus.
	/// </summary>
	public abstract class BaseViewModel : UserControl, IBaseViewModel, ISpecializedNotifyPropertyChanged
	{
		#region Dependency Property static methods

		/// <summary>
		/// Registered as the HasChanged change callback but empty, so setting HasChanged never
		/// calls SetChanged; bindings see the change only through the dependency property system.
		/// </summary>
		public static void HasChangedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

		}

		/// <summary>
		/// Pass-through coercion: any bool value is accepted unchanged.
		/// </summary>
		public static object CoerceHasChanged(DependencyObject d, object baseValue)
		{
			return baseValue;
		}
		#endregion

		#region Dependency Properties
		public static readonly DependencyProperty HasChangedProperty = DependencyProperty.Register("HasChanged", typeof(bool), typeof(BaseViewModel), new FrameworkPropertyMetadata(false, HasChangedChanged, CoerceHasChanged));

		#endregion

		#region CLR Getters/Setters
		public bool HasChanged
		{
			get { return (bool)GetValue(HasChangedProperty); }
			set { SetValue(HasChangedProperty, value); }
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Read-only from outside; derived classes switch suppression by writing the protected
		/// field directly.
		/// </summary>
		public bool SupressChangedEvent
		{
			get { return _bSupressChangedEvent; }
		}

		/// <summary>
		/// Does nothing while suppression is on; otherwise raises PropertyChanged with the given
		/// name, e.g. SetChanged("SelectedModel") makes bindings to SelectedModel re-read.
		/// </summary>
		public void SetChanged(string propertyName)
		{
			if (_bSupressChangedEvent)
				return;

			// An event with no subscribers is null, so the check avoids a NullReferenceException.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Adds the handler only when no registered delegate has the same method and target.
		/// Loaded, GotFocus and the generic constructor can all call this for the same handler
		/// without it firing twice.
		/// </summary>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged == null)
				this.PropertyChanged += handler;
			else if (IsNotPropertyChangedHandlerRegistered(handler))
				this.PropertyChanged += handler;
		}

		/// <summary>
		/// GetInvocationList returns a snapshot array, so removing the handler inside the loop does
		/// not disturb the iteration.
		/// </summary>
		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
				foreach (Delegate d in PropertyChanged.GetInvocationList())
					if (d.Method == handler.Method && d.Target == handler.Target)
						PropertyChanged -= handler;
		}

		/// <summary>
		/// Returns true when the event is empty or no entry matches. Matching compares Method and
		/// Target, so two delegate objects built from the same instance method on the same object
		/// count as one handler.
		/// </summary>
		public bool IsNotPropertyChangedHandlerRegistered(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
				foreach (Delegate d in PropertyChanged.GetInvocationList())
					if (d.Method == handler.Method && d.Target == handler.Target)
						return false;
			return true;
		}
		#endregion

		#endregion

		#region Field members
		/// <summary>
		/// When true, SetChanged drops every notification.
		/// </summary>
		protected bool _bSupressChangedEvent;
		#endregion

		#region Reflections methods & properties
		/// <summary>
		/// The base has no model type and returns null; the generic subclass overrides this to read
		/// the attribute from TModel.
		/// </summary>
		public virtual Solribex.UI.DisplayAttribute ModelDisplayAttribute
		{
			get { return null; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Only Loaded is hooked here; the handler subscription and the focus/unload cycle start in
		/// ViewModel_Loaded.
		/// </summary>
		public BaseViewModel()
		{
			this.Loaded += ViewModel_Loaded;
		} 
		#endregion

		#region UI Event Handlers / Triggers
		/// <summary>
		/// Runs once per instance, because it detaches itself from Loaded. It subscribes
		/// ViewModel_PropertyChanged and arms GotFocus and Unloaded for the cycle that follows.
		/// </summary>
		public virtual void ViewModel_Loaded(object sender, RoutedEventArgs e)
		{
			RegisterOnPropertyChanged(ViewModel_PropertyChanged);
			this.GotFocus += ViewModel_GotFocus;
			this.Loaded -= ViewModel_Loaded;
			this.Unloaded += ViewModel_Unloaded;
		}

		/// <summary>
		/// Restores the subscription removed by ViewModel_Unloaded, then swaps itself out for
		/// Unloaded so the next unload can remove it again.
		/// </summary>
		public virtual void ViewModel_GotFocus(object sender, RoutedEventArgs e)
		{
			RegisterOnPropertyChanged(ViewModel_PropertyChanged);
			this.GotFocus -= ViewModel_GotFocus;
			this.Unloaded += ViewModel_Unloaded;
		}

		/// <summary>
		/// Drops the own-event subscription while the control is out of the tree and arms GotFocus
		/// so the subscription comes back when the control is used again.
		/// </summary>
		public virtual void ViewModel_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterOnPropertyChanged(ViewModel_PropertyChanged);
			this.GotFocus += ViewModel_GotFocus;
			this.Unloaded -= ViewModel_Unloaded;
		}

		/// <summary>
		/// Empty hook for subclasses. It receives this control's own PropertyChanged events and, in
		/// the generic class, those of SelectedModelInfo.
		/// </summary>
		public virtual void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Empty here; the generic subclasses override these click handlers with insert and delete
		/// logic.
		/// </summary>
		public virtual void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		public virtual void Delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}
		#endregion
	}
	/// <summary>
	/// Adds a typed ModelInfo and a wrapped TModel and routes insert and delete through the
	/// ModelInfo. TModel must derive from TModelKey.
	/// </summary>
	public class BaseViewModel<TModel, TModelKey> : BaseViewModel
		where TModel : class, TModelKey, new()
		where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, Solribex.Data.DbReadable, new()
	{
		#region Dependency Property static methods

		public static void SelectedModelInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback is static and shared by all instances, so the owning view model is
			// recovered from d.
			BaseViewModel<TModel, TModelKey> viewModel = d as BaseViewModel<TModel, TModelKey>;

			// Whenever a non-null ModelInfo is assigned, its change notifications are routed into
			// this view model's ViewModel_PropertyChanged.
			if (viewModel != null)
				if (viewModel.SelectedModelInfo != null)
					viewModel.SelectedModelInfo.RegisterOnPropertyChanged(viewModel.ViewModel_PropertyChanged);
		}

		public static object CoerceSelectedModelInfo(DependencyObject d, object baseValue)
		{
			// Pass-through coercion for both dependency properties.
			return baseValue;
		}

		public static void SelectedModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public static object CoerceSelectedModel(DependencyObject d, object baseValue)
		{
			return baseValue;
		}
		#endregion

		#region Dependency Properties
		public static readonly DependencyProperty SelectedModelInfoProperty = DependencyProperty.Register("SelectedModelInfo", typeof(Controller.ModelInfo<TModel, TModelKey>), typeof(BaseViewModel<TModel, TModelKey>), new FrameworkPropertyMetadata(null, SelectedModelInfoChanged, CoerceSelectedModelInfo));
		public static readonly DependencyProperty SelectedModelProperty = DependencyProperty.Register("SelectedModel", typeof(Controller.BaseItemWrapper<TModel>), typeof(BaseViewModel<TModel, TModelKey>), new FrameworkPropertyMetadata(null, SelectedModelChanged, CoerceSelectedModel));
		#endregion

		#region CLR Getters/Setters
		public Controller.ModelInfo<TModel, TModelKey> SelectedModelInfo
		{
			get { return (Controller.ModelInfo<TModel, TModelKey>)GetValue(SelectedModelInfoProperty); }
			set { SetValue(SelectedModelInfoProperty, value); }
		}
		public Controller.BaseItemWrapper<TModel> SelectedModel
		{
			get { return (Controller.BaseItemWrapper<TModel>)GetValue(SelectedModelProperty); }
			set { SetValue(SelectedModelProperty, value); }
		}
		#endregion

		#region Reflection methods & properties
		private Solribex.UI.DisplayAttribute _oModelDisplayAttribute;

		public override Solribex.UI.DisplayAttribute ModelDisplayAttribute
		{
			get
			{
				// The attribute lookup result is cached only when non-null; if TModel has no
				// DisplayAttribute, every get repeats the lookup and returns null.
				if (_oModelDisplayAttribute == null)
					_oModelDisplayAttribute = Solribex.Reflection.AttributeExplorer.QueryFirstOrNull<Solribex.UI.DisplayAttribute>(typeof(TModel));
				return _oModelDisplayAttribute;
			}
		}
		#endregion

		#region Constructors
		public BaseViewModel()
			: base()
		{
		}

		public BaseViewModel(Controller.ModelInfo modelInfo)
			: this()
		{
			// The cast throws InvalidCastException unless modelInfo is a ModelInfo<TModel,
			// TModelKey>. Assigning it fires SelectedModelInfoChanged, which subscribes this view
			// model to it.
			this.SelectedModelInfo = (Controller.ModelInfo<TModel, TModelKey>)modelInfo;
			// Subscribes right away rather than waiting for Loaded; the duplicate check stops
			// Loaded from adding it a second time.
			this.RegisterOnPropertyChanged(ViewModel_PropertyChanged);
		}

		public BaseViewModel(Controller.ModelInfo selectedModelInfo, TModel selectedModel)
			: this(selectedModelInfo)
		{
			// A null model is replaced by a new TModel, so the wrapper always holds an instance.
			this.SelectedModel = new Controller.BaseItemWrapper<TModel>(selectedModel ?? new TModel());
		}
		#endregion
		#region UI Event Handlers / Triggers
		public override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Notifications named HasParents or Parents are dropped before reaching the base
			// handler.
			if (e.PropertyName == "HasParents" || e.PropertyName == "Parents")
				return;

			base.ViewModel_PropertyChanged(sender, e);
		}

		protected virtual bool InsertModel()
		{
			// Passes the wrapped instance. Throws NullReferenceException if SelectedModelInfo or
			// SelectedModel was never set.
			return SelectedModelInfo.Insert(SelectedModel.ModelInstance);
		}

		public virtual bool DeleteModel()
		{
			return SelectedModelInfo.Delete(SelectedModel.ModelInstance);
		}

		public override void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Success and failure are reported with the same information icon; only the text
			// differs.
			if (InsertModel())
				MessageBox.Show(StringTable.Insert_Success, Internationalization.StringTable.InsertButton_ToolTip, MessageBoxButton.OK, MessageBoxImage.Information);
			else
				MessageBox.Show(StringTable.Insert_Fail, Internationalization.StringTable.InsertButton_ToolTip, MessageBoxButton.OK, MessageBoxImage.Information);	
		}

		public override void Delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Deletion happens only when the user answers Yes; No just closes the prompt.
			if (MessageBox.Show(Internationalization.StringTable.DeleteModel_MessageBox_Text, Internationalization.StringTable.DeleteModel_MessageBox_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				if (DeleteModel())
					MessageBox.Show(StringTable.Delete_Success, Internationalization.StringTable.DeleteModel_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Information);
				else
					MessageBox.Show(StringTable.Delete_Fail, Internationalization.StringTable.DeleteModel_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
		#endregion
	}
	/// <summary>
	/// Adds edit mode, required-field checks and update on a cloned instance, and raises a
	/// cancel-or-confirm event for listeners.
	/// </summary>
	public class EditableViewModel<TModel, TModelKey> : BaseViewModel<TModel, TModelKey>, IEditableViewModel
		where TModel : class, TModelKey, new()
		where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, Solribex.Data.DbReadable, new()
	{
		#region Constructors
		public EditableViewModel()
			: base()
		{
			// SelectedModelInfo is still null here, so the fallback EditableItemWrapper wrapping a
			// new TModel is always used.
			this.CreateItemWrapper(null);
		}

		public EditableViewModel(Controller.ModelInfo selectedModelInfo)
			: base(selectedModelInfo)
		{
			// The base constructor set SelectedModelInfo without a model, so here the by-name
			// wrapper lookup can succeed.
			this.CreateItemWrapper(null);
		}

		public EditableViewModel(Controller.ModelInfo selectedModelInfo, TModel selectedModel)
			: base(selectedModelInfo, selectedModel)
		{
			// Replaces the plain BaseItemWrapper set by the base constructor with an editable
			// wrapper. When selectedModel is null, base and this line each create their own new
			// TModel.
			this.CreateItemWrapper(selectedModel ?? new TModel());
		}

		public EditableViewModel(bool isNew, bool isEdit)
			: base()
		{
			// SelectedModelInfo is null here, so the fallback wrapper is built and isNew and
			// isEdit are not passed on.
			this.CreateItemWrapper(null, isNew, isEdit);
		}

		public EditableViewModel(Controller.ModelInfo selectedModelInfo, TModel selectedModel, bool isNew, bool isEdit)
			: base(selectedModelInfo, selectedModel)
		{
			// selectedModel may be null; CreateItemWrapper substitutes a new TModel.
			this.CreateItemWrapper(selectedModel, isNew, isEdit);
		}
		#endregion

		#region Field members
		protected Solribex.Desktop.Controls.AdornedControl _oModelAdornedControl;
		protected List<Solribex.Reflection.PropertyInfoAndAttribute<Solribex.UI.DisplayAttribute>> _lNotNullFields = new List<Solribex.Reflection.PropertyInfoAndAttribute<Solribex.UI.DisplayAttribute>>();
		#endregion

		#region Events delegates methods & properties

		private event Solribex.Controller.CancelOrConfirmEditModelEventHandler CancelOrConfirmEditModelEvent;

		public void OnCancelOrConfirmEditModel(object sender)
		{
			// The sender passed in, not this control, becomes the handler argument; the handlers
			// in this class pass this.
			if (CancelOrConfirmEditModelEvent != null)
				CancelOrConfirmEditModelEvent(sender);
		}

		public void RegisterOnCancelOrConfirmEditModel(Controller.CancelOrConfirmEditModelEventHandler handler)
		{
			// Same duplicate-guarded registration as RegisterOnPropertyChanged, applied to the
			// cancel-or-confirm event.
			if (CancelOrConfirmEditModelEvent == null)
				this.CancelOrConfirmEditModelEvent += handler;
			else if (IsNotCancelOrConfirmEditModelHandlerRegistered(handler))
				CancelOrConfirmEditModelEvent += handler;
		}

		public void UnregisterOnCancelOrConfirmEditModel(Controller.CancelOrConfirmEditModelEventHandler handler)
		{
			// Iterates a snapshot of the invocation list, so removal during the loop is safe for
			// the iteration.
			if (CancelOrConfirmEditModelEvent != null)
				foreach (Delegate d in CancelOrConfirmEditModelEvent.GetInvocationList())
					if (d.Method == handler.Method && d.Target == handler.Target)
						CancelOrConfirmEditModelEvent -= handler;
		}

		public bool IsNotCancelOrConfirmEditModelHandlerRegistered(Controller.CancelOrConfirmEditModelEventHandler handler)
		{
			if (CancelOrConfirmEditModelEvent != null)
				foreach (Delegate d in CancelOrConfirmEditModelEvent.GetInvocationList())
					if (d.Method == handler.Method && d.Target == handler.Target)
						return false;
			return true;
		}
		#endregion

		#region CLR Getters/Setters
		public Solribex.Desktop.Controls.AdornedControl ModelAdornedControl
		{
			get { return _oModelAdornedControl; }
			set { _oModelAdornedControl = value; }
		}
		#endregion

        #region Interface Satisfiers
        public Solribex.Controller.IEditableItemWrapper EditableModel
        {
            // Returns null when SelectedModel is not an IEditableItemWrapper, e.g. the plain
            // BaseItemWrapper set by the generic constructor.
            get { return this.SelectedModel as Solribex.Controller.IEditableItemWrapper; }
        } 
        #endregion

		#region Item wrapper creation
		protected virtual void CreateItemWrapper(TModel selectedModel)
		{
			// The wrapper type is looked up by name in a separate assembly, built from the wrapper
			// interface's namespace plus ".GIC" and the model name. If that type cannot be found,
			// or SelectedModelInfo is not set yet, the generic EditableItemWrapper is used instead.
			Type desiredType = SelectedModelInfo == null ? null : Type.GetType(string.Format("{0}.GIC.{1}ItemWrapper, {0}.GIC", typeof(Solribex.Controller.IEditableItemWrapper).Namespace, SelectedModelInfo.ModelName));
			// For namespace N and ModelName "Customer", the name resolved is
			// "N.GIC.CustomerItemWrapper, N.GIC". A found type needs a constructor taking one
			// TModel; if it is not a BaseItemWrapper<TModel>, the as-cast leaves SelectedModel
			// null.
			if (desiredType == null)
				SelectedModel = new Controller.EditableItemWrapper<TModel>(selectedModel ?? new TModel());
			else
				SelectedModel = System.Activator.CreateInstance(desiredType, new object[] { selectedModel ?? new TModel() }) as Controller.BaseItemWrapper<TModel>;
		}

		protected virtual void CreateItemWrapper(TModel selectedModel, bool isNew, bool isEdit)
		{
			// Same lookup as the one-argument overload, but a found type needs a (TModel, bool,
			// bool) constructor. The fallback wrapper ignores isNew and isEdit.
			Type desiredType = SelectedModelInfo == null ? null : Type.GetType(string.Format("{0}.GIC.{1}ItemWrapper, {0}.GIC", typeof(Solribex.Controller.IEditableItemWrapper).Namespace, SelectedModelInfo.ModelName));
			if (desiredType == null)
				SelectedModel = new Controller.EditableItemWrapper<TModel>(selectedModel ?? new TModel());
			else
				SelectedModel = System.Activator.CreateInstance(desiredType, new object[] { selectedModel ?? new TModel(), isNew, isEdit }) as Controller.BaseItemWrapper<TModel>;
		}
		#endregion

		#region UI Event Handlers / Triggers
		public override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Repeats the base filter; both layers drop HasParents and Parents notifications.
			if (e.PropertyName == "HasParents" || e.PropertyName == "Parents")
				return;

			base.ViewModel_PropertyChanged(sender, e);
		}
		#endregion

		#region Methods
		public virtual void EnableEditMode(object sender)
		{
			((Controller.EditableItemWrapper<TModel>)this.SelectedModel).IsEdit = true;
		}

		public virtual void DisableEditMode(object sender)
		{
			((Controller.EditableItemWrapper<TModel>)this.SelectedModel).IsEdit = false;
		}

		protected override bool InsertModel()
		{
			return base.InsertModel();
		}

		public virtual bool UpdateModel()
		{
			// Update receives the wrapper's clone, not ModelInstance, so edits stay on the clone
			// until the store accepts them. A clone that is not a TModel reaches Update as null.
			bool success = SelectedModelInfo.Update(((Solribex.Controller.IEditableItemWrapper)(this.SelectedModel)).ClonedInstance as TModel);
			// On failure the wrapper stays in edit mode with the clone intact, so the user can
			// retry or cancel.
			if (success)
			{
				((Controller.EditableItemWrapper<TModel>)this.SelectedModel).IsEdit = false;
				((Controller.EditableItemWrapper<TModel>)this.SelectedModel).RefreshModelInstance();
			}
			return success;
		}

		public virtual void Edit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.EnableEditMode(sender);
		}

		public virtual void Cancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.DisableEditMode(sender);
			// Raised after leaving edit mode so bindings re-read SelectedModel and show the
			// uncommitted values again.
			this.SetChanged("SelectedModel");
			// Listeners hear about a cancel every time, but about a confirm only when the update
			// succeeds.
			this.OnCancelOrConfirmEditModel(this);
		}

		public virtual void Confirm_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (UpdateModel() == true)
			{
				MessageBox.Show(StringTable.Update_Success, StringTable.UpdateModel_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Information);
				this.OnCancelOrConfirmEditModel(this);
			}
			else
			{
				MessageBox.Show(StringTable.Update_Fail, StringTable.UpdateModel_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		protected bool ValidateNotNullFields()
		{
			// Here true means a field failed; the method returns the negation.
			bool result = false;
			foreach (var field in _lNotNullFields)
			{
				// The value is read from the EditableModel wrapper, so each stored PropertyInfo
				// must belong to the wrapper's type, not TModel.
				object fieldValue = field.Property.GetValue(this.EditableModel);
				// The ColumnAttribute is looked up on the model type's property of the same name,
				// to detect integer primary keys.
				var fieldColumnAttribute = Solribex.Reflection.AttributeExplorer.QueryPropertyByName<Solribex.Data.ColumnAttribute>(SelectedModelInfo.ModelType, field.Property.Name);

				// A field fails if it is null, an empty string, or an int primary key not above
				// zero. For example, key 0 fails and key 5 passes; a non-key int 0 passes.
				result = (fieldValue == null) || ((field.Property.PropertyType == typeof(string)) && (string.IsNullOrEmpty(fieldValue.ToString()))) || ((fieldColumnAttribute != null) && (fieldColumnAttribute.Attribute.PrimaryKey) && (fieldColumnAttribute.Property.PropertyType == typeof(int)) && (int.Parse(fieldValue.ToString()) <= 0));
				if (result)
				{
					// Only the first failing field is reported, using its localized display name;
					// the loop stops there.
					MessageBox.Show(string.Format(StringTable.NotNullPropertyError_Caption, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(field.Attribute)), StringTable.Error_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
					break;
				}
			}
			// An empty _lNotNullFields leaves result false, so validation passes.
			return !result;
		}

		protected virtual void CleanForm()
		{
		}

		public override void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// When validation fails, its message box has already been shown and no insert is
			// tried.
			if (ValidateNotNullFields())
			{
				if (InsertModel())
				{
					// Answering Yes calls CleanForm, which does nothing unless a subclass
					// overrides it.
					if (MessageBox.Show(StringTable.Insert_Success, Solribex.Internationalization.StringTable.InsertButton_ToolTip, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
						CleanForm();
					// After a successful insert the clone is discarded and the form gets a fresh TModel.
					this.EditableModel.DisposeClone();
					this.EditableModel.ModelInstance = new TModel();
				}
				else
				{
					MessageBox.Show(StringTable.Insert_Fail, Internationalization.StringTable.InsertButton_ToolTip, MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			// The layout is refreshed whether validation, insertion or neither succeeded.
			this.UpdateLayout();
		}
		#endregion
	}
}
